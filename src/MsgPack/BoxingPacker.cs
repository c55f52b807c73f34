/*
 * Converts plain .NET values to and from MessagePack bytes using MsgPackWriter and MsgPackReader.
 * Packing walks the object recursively: null becomes nil, the listed primitive types are written
 * directly, strings become UTF-8 raw bytes, IDictionary and KeyValuePair arrays become maps, and other
 * arrays become arrays; any other type is a NotSupportedException.
 * Unpacking reads one value per call and rebuilds it as boxed numbers, booleans, byte arrays for
 * raw data, object arrays and Dictionary<object, object> maps. Nested values are read by recursion
 * in stream order.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;


namespace MsgPack
{
	public class BoxingPacker
	{
		/// <summary>
		/// Holds the open KeyValuePair definition, cached once so Pack can recognize arrays of any
		/// KeyValuePair instantiation by comparing generic definitions.
		/// </summary>
		private static System.Type KeyValuePairDefinitionType;

		static BoxingPacker()
		{
			KeyValuePairDefinitionType = typeof ( KeyValuePair<object, object> ).GetGenericTypeDefinition();
		}

		public void Pack( Stream strm, object o )
		{
			var writer = new MsgPackWriter( strm );
			Pack( writer, o );
		}

		/// <summary>
		/// Packs into a fresh MemoryStream and returns its contents; a null o yields just the nil
		/// marker.
		/// </summary>
		public byte[] Pack( object o )
		{
			using ( var strm = new MemoryStream() )
			{
				Pack( strm, o );
				return strm.ToArray();
			}
		}

		private void Pack( MsgPackWriter writer, object o )
		{
			if ( o == null )
			{
				writer.WriteNil();
				return;
			}

			var oType = o.GetType();

			// Primitive types not listed here, such as char, IntPtr and UIntPtr, end in
			// NotSupportedException.
			if ( oType.IsPrimitive )
			{
				if ( oType.Equals( typeof ( int ) ) )
				{
					writer.Write( ( int )o );
				}
				else if ( oType.Equals( typeof ( uint ) ) )
				{
					writer.Write( ( uint )o );
				}
				else if ( oType.Equals( typeof ( float ) ) )
				{
					writer.Write( ( float )o );
				}
				else if ( oType.Equals( typeof ( double ) ) )
				{
					writer.Write( ( double )o );
				}
				else if ( oType.Equals( typeof ( long ) ) )
				{
					writer.Write( ( long )o );
				}
				else if ( oType.Equals( typeof ( ulong ) ) )
				{
					writer.Write( ( ulong )o );
				}
				else if ( oType.Equals( typeof ( bool ) ) )
				{
					writer.Write( ( bool )o );
				}
				else if ( oType.Equals( typeof ( byte ) ) )
				{
					writer.Write( ( byte )o );
				}
				else if ( oType.Equals( typeof ( sbyte ) ) )
				{
					writer.Write( ( sbyte )o );
				}
				else if ( oType.Equals( typeof ( short ) ) )
				{
					writer.Write( ( short )o );
				}
				else if ( oType.Equals( typeof ( ushort ) ) )
				{
					writer.Write( ( ushort )o );
				}
				else
				{
					throw new System.NotSupportedException();
				}
			}
			else
			{
				// A dictionary writes a header with its pair count, then each key followed by its
				// value.
				var d = o as System.Collections.IDictionary;
				if ( d != null )
				{
					writer.WriteMapHeader( d.Count );
					foreach ( System.Collections.DictionaryEntry entry in d )
					{
						Pack( writer, entry.Key );
						Pack( writer, entry.Value );
					}
				}
				else if ( oType.Equals( typeof ( string ) ) )
				{
					writer.Write( ( string )o );
				}
				else
				{
					if ( oType.IsArray )
					{
						var a = o as System.Array;
						var et = oType.GetElementType();
						// The element type is known only at run time, so Key and Value are read by
						// reflection. Example: two pairs give a map header of 2, then k1, v1, k2,
						// v2.
						if ( et.IsGenericType && et.GetGenericTypeDefinition().Equals( KeyValuePairDefinitionType ) )
						{
							var kProp = et.GetProperty( "Key" );
							var vProp = et.GetProperty( "Value" );
							writer.WriteMapHeader( a.Length );
							for ( int i = 0; i < a.Length; i++ )
							{
								var kv = a.GetValue( i );
								Pack( writer, kProp.GetValue( kv, null ) );
								Pack( writer, vProp.GetValue( kv, null ) );
							}
						}
						else
						{
							writer.WriteArrayHeader( a.Length );
							for ( int i = 0; i < a.Length; i++ )
							{
								Pack( writer, a.GetValue( i ) );
							}
						}
					}
					else
					{
						throw new System.NotSupportedException();
					}
				}
			}
		}

		public object Unpack( Stream strm )
		{
			var reader = new MsgPackReader( strm );
			// Passes the stream along so EnsureAvailable can check declared lengths against the
			// bytes left.
			return Unpack( reader, strm );
		}

		public object Unpack( byte[] buf, int offset, int size )
		{
			using ( var strm = new MemoryStream( buf, offset, size ) )
			{
				return Unpack( strm );
			}
		}

		public object Unpack( byte[] buf )
		{
			return Unpack( buf, 0, buf.Length );
		}

		/// <summary>
		/// Without a stream, EnsureAvailable skips every length check.
		/// </summary>
		private object Unpack( MsgPackReader reader )
		{
			return Unpack( reader, null );
		}

		/// <summary>
		/// Rejects a declared length larger than the bytes left in a seekable stream before
		/// anything is allocated for it. Non-seekable or absent streams pass unchecked. Example: a
		/// 10-byte stream at position 4 accepts counts up to 6.
		/// </summary>
		private static void EnsureAvailable( Stream strm, long count )
		{
			if ( strm != null && strm.CanSeek && count > strm.Length - strm.Position )
			{
				throw new System.FormatException();
			}
		}

		private object Unpack( MsgPackReader reader, Stream strm )
		{
			// Running out of input before a value starts is a format error.
			if ( !reader.Read() )
			{
				throw new System.FormatException();
			}
			switch ( reader.Type )
			{
				// Signed Integers
				case TypePrefixes.Int8:
				case TypePrefixes.Int16:
				case TypePrefixes.Int32:
				case TypePrefixes.NegativeFixNum:
				case TypePrefixes.PositiveFixNum:
					// The boxed result type follows the wire prefix, not the .NET type that was
					// packed.
					return reader.ValueSigned;
				case TypePrefixes.Int64:
					return reader.ValueSigned64;
				// Unsigned Integers
				case TypePrefixes.UInt8:
				case TypePrefixes.UInt16:
				case TypePrefixes.UInt32:
					return reader.ValueUnsigned;
				case TypePrefixes.UInt64:
					return reader.ValueUnsigned64;
				// Booleans
				case TypePrefixes.True:
					return true;
				case TypePrefixes.False:
					return false;
				// Floats
				case TypePrefixes.Float:
					return reader.ValueFloat;
				case TypePrefixes.Double:
					return reader.ValueDouble;
				case TypePrefixes.Nil:
					return null;
				case TypePrefixes.Raw16:
				case TypePrefixes.Raw32:
				case TypePrefixes.FixRaw:
					{
						EnsureAvailable( strm, reader.Length );
						var ret = new byte[reader.Length];
						reader.ReadValueRaw( ret, 0, ret.Length );
						return ret;
					}
				case TypePrefixes.Array16:
				case TypePrefixes.Array32:
				case TypePrefixes.FixArray:
					{
						var count = ( long )reader.Length;
						// Each element takes at least one byte, so the element count itself is
						// checked against the remaining bytes.
						EnsureAvailable( strm, count );
						var ret = new List<object>();
						for ( long i = 0; i < count; i++ )
						{
							ret.Add( Unpack( reader, strm ) );
						}
						return ret.ToArray();
					}
				case TypePrefixes.Map16:
				case TypePrefixes.Map32:
				case TypePrefixes.FixMap:
					{
						// Each pair takes at least two bytes, hence the doubled count. A duplicate
						// key makes Dictionary.Add throw, and so does a nil key; raw keys are byte
						// arrays compared by reference, so equal contents do not collide.
						EnsureAvailable( strm, ( long )reader.Length * 2 );
						IDictionary<object, object> map = new Dictionary<object, object>();
						var len = ( int )reader.Length;
						for ( int i = 0; i < len; i++ )
						{
							var key = Unpack( reader, strm );
							var val = Unpack( reader, strm );
							map.Add( key, val );
						}
						return map;
					}
				// Any prefix not handled above is a format error.
				default:
					throw new System.FormatException();
			}
		}
	}
}
