/*
 * Reads MessagePack values from a stream one at a time: Read() takes the next format byte and its
 * number or length, and ReadValueRaw then takes a raw value's bytes. Input that ends inside a value
 * is a FormatException.
 */
using System.IO;

namespace MsgPack
{
	public class MsgPackReader
	{
		private Stream strm;
		private byte[] tmp = new byte[8];

		public TypePrefixes Type { get; private set; }
		public int ValueSigned { get; private set; }
		public long ValueSigned64 { get; private set; }
		public uint ValueUnsigned { get; private set; }
		public ulong ValueUnsigned64 { get; private set; }
		public float ValueFloat { get; private set; }
		public double ValueDouble { get; private set; }
		/// <summary>
		/// Byte count of a raw value, element count of an array, pair count of a map.
		/// </summary>
		public uint Length { get; private set; }

		public MsgPackReader( Stream s )
		{
			strm = s;
		}

		/// <summary>
		/// False at the end of the input.
		/// </summary>
		public bool Read()
		{
			int b = strm.ReadByte();
			if ( b < 0 )
			{
				return false;
			}
			if ( b < 0x80 )
			{
				Type = TypePrefixes.PositiveFixNum;
				ValueSigned = b;
			}
			else if ( b >= 0xe0 )
			{
				Type = TypePrefixes.NegativeFixNum;
				ValueSigned = ( sbyte )b;
			}
			else if ( b < 0xc0 )
			{
				// 0x80-0x8f map, 0x90-0x9f array, 0xa0-0xbf raw
				Type = b < 0x90 ? TypePrefixes.FixMap : b < 0xa0 ? TypePrefixes.FixArray : TypePrefixes.FixRaw;
				Length = ( uint )( b & ( b < 0xa0 ? 0x0f : 0x1f ) );
			}
			else
			{
				Type = ( TypePrefixes )b;
				switch ( Type )
				{
					case TypePrefixes.Int8: ValueSigned = ( sbyte )ReadBE( 1 ); break;
					case TypePrefixes.Int16: ValueSigned = ( short )ReadBE( 2 ); break;
					case TypePrefixes.Int32: ValueSigned = ( int )ReadBE( 4 ); break;
					case TypePrefixes.Int64: ValueSigned64 = ( long )ReadBE( 8 ); break;
					case TypePrefixes.UInt8: ValueUnsigned = ( uint )ReadBE( 1 ); break;
					case TypePrefixes.UInt16: ValueUnsigned = ( uint )ReadBE( 2 ); break;
					case TypePrefixes.UInt32: ValueUnsigned = ( uint )ReadBE( 4 ); break;
					case TypePrefixes.UInt64: ValueUnsigned64 = ReadBE( 8 ); break;
					case TypePrefixes.Float: ValueFloat = System.BitConverter.Int32BitsToSingle( ( int )ReadBE( 4 ) ); break;
					case TypePrefixes.Double: ValueDouble = System.BitConverter.Int64BitsToDouble( ( long )ReadBE( 8 ) ); break;
					case TypePrefixes.Raw16:
					case TypePrefixes.Array16:
					case TypePrefixes.Map16: Length = ( uint )ReadBE( 2 ); break;
					case TypePrefixes.Raw32:
					case TypePrefixes.Array32:
					case TypePrefixes.Map32: Length = ( uint )ReadBE( 4 ); break;
				}
			}
			return true;
		}

		public int ReadValueRaw( byte[] buf, int offset, int count )
		{
			if ( strm.ReadAtLeast( new System.Span<byte>( buf, offset, count ), count, false ) < count )
			{
				throw new System.FormatException( "unexpected end of MessagePack data" );
			}
			return count;
		}

		// size バイトのビッグエンディアン符号なし整数
		private ulong ReadBE( int size )
		{
			ReadValueRaw( tmp, 0, size );
			ulong v = 0;
			for ( int i = 0; i < size; i++ )
			{
				v = ( v << 8 ) | tmp[i];
			}
			return v;
		}
	}
}
