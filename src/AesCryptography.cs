/*
 * Encrypts and decrypts save data with AES in CBC mode, using the fixed key and IV below.
 */
using System.Security.Cryptography;
using System.Text;

//セーブデータの暗号化（AES-256-CBC）
public class AesCryptography
{
	private static readonly byte[] Key = Encoding.ASCII.GetBytes("Tamasii-Kaze-Save-Key-0123456789");	//32バイト
	private static readonly byte[] IV = Encoding.ASCII.GetBytes("Kaze-Tama-IV-016");	//16バイト

	public byte[] Encrypt(byte[] src)
	{
		using (var aes = Aes.Create()) {
			aes.Key = Key;
			// EncryptCbc pads with PKCS7 by default, so the output is the input rounded up to the
			// next 16 bytes; for example, 20 bytes become 32.
			return aes.EncryptCbc(src, IV);
		}
	}

	//壊れたデータは FormatException（呼び出し側で初期化される）
	public byte[] Decrypt(byte[] src)
	{
		using (var aes = Aes.Create()) {
			aes.Key = Key;
			try {
				return aes.DecryptCbc(src, IV);
			} catch (CryptographicException e) {
				throw new System.FormatException(e.Message, e);
			}
		}
	}
}
