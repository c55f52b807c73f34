/*
 * Writes MessagePack values to a stream, each number in its smallest form (big-endian).
 */
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace MsgPack
{
	/// <summary>
	/// Arrays and maps get only a header with the count, so the caller must then write that many
	/// elements or key-value pairs.
	/// </summary>
	public class MsgPackWriter
	{
		private Stream strm;
		/// <summary>
		/// One type byte plus at most eight value bytes, reused by every WriteHead call.
		/// </summary>
		private byte[] tmp = new byte[9];

		public MsgPackWriter( Stream s )
		{
			strm = s;
		}

		/// <summary>
		/// Narrow types are widened, so only the ulong and long overloads choose the encoded size.
		/// </summary>
		public void Write( byte x ) { Write( ( ulong )x ); }
		public void Write( ushort x ) { Write( ( ulong )x ); }
		public void Write( uint x ) { Write( ( ulong )x ); }
		public void Write( sbyte x ) { Write( ( long )x ); }
		public void Write( short x ) { Write( ( long )x ); }
		public void Write( int x ) { Write( ( long )x ); }

		public void Write( ulong x )
		{
			if ( x < 0x80 )
			{
				strm.WriteByte( ( byte )x );
			}
			else if ( x <= byte.MaxValue )
			{
				WriteHead( TypePrefixes.UInt8, x, 1 );
			}
			else if ( x <= ushort.MaxValue )
			{
				// Example: 300 becomes 0xcd 0x01 0x2c.
				WriteHead( TypePrefixes.UInt16, x, 2 );
			}
			else if ( x <= uint.MaxValue )
			{
				WriteHead( TypePrefixes.UInt32, x, 4 );
			}
			else
			{
				WriteHead( TypePrefixes.UInt64, x, 8 );
			}
		}

		public void Write( long x )
		{
			if ( x >= 0 )
			{
				// Non-negative values take the unsigned path, so 200 is written as UInt8 rather
				// than Int16.
				Write( ( ulong )x );
			}
			else if ( x >= -32 )
			{
				// -32 to -1 fit in one byte: the cast gives 0xe0 to 0xff, the negative fixnum
				// range.
				strm.WriteByte( ( byte )x );
			}
			else if ( x >= sbyte.MinValue )
			{
				WriteHead( TypePrefixes.Int8, ( ulong )x, 1 );
			}
			else if ( x >= short.MinValue )
			{
				WriteHead( TypePrefixes.Int16, ( ulong )x, 2 );
			}
			else if ( x >= int.MinValue )
			{
				WriteHead( TypePrefixes.Int32, ( ulong )x, 4 );
			}
			else
			{
				WriteHead( TypePrefixes.Int64, ( ulong )x, 8 );
			}
		}

		public void Write( float x )
		{
			WriteHead( TypePrefixes.Float, ( uint )System.BitConverter.SingleToInt32Bits( x ), 4 );
		}

		public void Write( double x )
		{
			WriteHead( TypePrefixes.Double, ( ulong )System.BitConverter.DoubleToInt64Bits( x ), 8 );
		}

		public void Write( bool x )
		{
			strm.WriteByte( ( byte )( x ? TypePrefixes.True : TypePrefixes.False ) );
		}

		public void WriteNil()
		{
			strm.WriteByte( ( byte )TypePrefixes.Nil );
		}

		/// <summary>
		/// A string is written as raw bytes in UTF-8.
		/// </summary>
		public void Write( string s )
		{
			var b = Encoding.UTF8.GetBytes( s );
			// The length counts UTF-8 bytes, not characters: a single あ is 3 bytes.
			WriteLength( TypePrefixes.FixRaw, 31, TypePrefixes.Raw16, TypePrefixes.Raw32, b.Length );
			strm.Write( b, 0, b.Length );
		}

		public void WriteArrayHeader( int n )
		{
			WriteLength( TypePrefixes.FixArray, 15, TypePrefixes.Array16, TypePrefixes.Array32, n );
		}

		public void WriteMapHeader( int n )
		{
			WriteLength( TypePrefixes.FixMap, 15, TypePrefixes.Map16, TypePrefixes.Map32, n );
		}

		private void WriteLength( TypePrefixes fix, int fixMax, TypePrefixes t16, TypePrefixes t32, int n )
		{
			if ( n <= fixMax )
			{
				// The count goes into the low bits of the fix byte, so an array of 3 is the single
				// byte 0x93.
				strm.WriteByte( ( byte )( ( int )fix | n ) );
			}
			else if ( n <= ushort.MaxValue )
			{
				WriteHead( t16, ( ulong )n, 2 );
			}
			else
			{
				WriteHead( t32, ( ulong )n, 4 );
			}
		}

		// 型の1バイトと、その後ろに値の下位 size バイトをビッグエンディアンで
		private void WriteHead( TypePrefixes t, ulong v, int size )
		{
			tmp[0] = ( byte )t;
			// Shifting left by the unused bytes moves the low size bytes to the front of the
			// big-endian span, and only those and the type byte are written: size 2 with v 0x12c
			// gives 01 2c. Negative values keep their two's complement low bytes.
			BinaryPrimitives.WriteUInt64BigEndian( new System.Span<byte>( tmp, 1, 8 ), v << ( ( 8 - size ) * 8 ) );
			strm.Write( tmp, 0, size + 1 );
		}
	}
}
