/*
 * Packs an object's public instance fields as a MessagePack map of field name to value, and
 * unpacks such a map into a new T by field name (names it does not have are skipped). Field
 * types: bool, int, ulong, double, decimal (written as its invariant text), string, arrays of
 * these. Malformed input is a FormatException.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace MsgPack
{
	public class ObjectPacker
	{
		public byte[] Pack( object o )
		{
			using ( var strm = new MemoryStream() )
			{
				var writer = new MsgPackWriter( strm );
				var fields = o.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance );
				writer.WriteMapHeader( fields.Length );
				foreach ( var f in fields )
				{
					writer.Write( f.Name );
					PackValue( writer, f.GetValue( o ) );
				}
				return strm.ToArray();
			}
		}

		private void PackValue( MsgPackWriter writer, object v )
		{
			switch ( v )
			{
				case null: writer.WriteNil(); break;
				case bool b: writer.Write( b ); break;
				case int i: writer.Write( i ); break;
				case ulong u: writer.Write( u ); break;
				case double d: writer.Write( d ); break;
				case decimal m: writer.Write( m.ToString( CultureInfo.InvariantCulture ) ); break;
				case string s: writer.Write( s ); break;
				case System.Array a:
					writer.WriteArrayHeader( a.Length );
					foreach ( var e in a )
					{
						PackValue( writer, e );
					}
					break;
				default: throw new System.NotSupportedException( v.GetType().Name );
			}
		}

		public T Unpack<T>( byte[] buf ) where T : new()
		{
			object o = new T();
			try
			{
				var map = new BoxingPacker().Unpack( buf ) as IDictionary<object, object>;
				if ( map == null )
				{
					throw new System.FormatException( "not a MessagePack map" );
				}
				foreach ( var kv in map )
				{
					var f = typeof( T ).GetField( Encoding.UTF8.GetString( ( byte[] )kv.Key ), BindingFlags.Public | BindingFlags.Instance );
					if ( f != null )
					{
						f.SetValue( o, ToField( kv.Value, f.FieldType ) );
					}
				}
			}
			// 型の合わない値・重複キーなども形式エラー扱い
			catch ( System.Exception e ) when ( e is System.InvalidCastException || e is System.OverflowException || e is System.ArgumentException )
			{
				throw new System.FormatException( e.Message, e );
			}
			return ( T )o;
		}

		private object ToField( object v, System.Type t )
		{
			if ( v == null )
			{
				return null;
			}
			if ( t == typeof( string ) )
			{
				return Encoding.UTF8.GetString( ( byte[] )v );
			}
			if ( t == typeof( decimal ) )
			{
				return decimal.Parse( Encoding.UTF8.GetString( ( byte[] )v ), NumberStyles.Number, CultureInfo.InvariantCulture );
			}
			if ( t.IsArray )
			{
				var src = ( object[] )v;
				var a = System.Array.CreateInstance( t.GetElementType(), src.Length );
				for ( int i = 0; i < src.Length; i++ )
				{
					a.SetValue( ToField( src[i], t.GetElementType() ), i );
				}
				return a;
			}
			return System.Convert.ChangeType( v, t, CultureInfo.InvariantCulture );
		}
	}
}
