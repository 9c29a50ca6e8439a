// Stand-in for the maker's engine library (SkyVuEngine.Core.Crypto): encryption of the game network's payloads.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SkyVuEngine.Core.Crypto
{
	/// <summary>
	/// AES-256 (CBC, PKCS7) with a key shared by the client and the service. Encrypt gives base64 of a
	/// fresh random IV followed by the cipher text, so the same text never encrypts twice the same way,
	/// and the output holds no quote or backslash. Decrypt also takes the URL form the proxy writes,
	/// with '_' for '+' and '!' for '/'.
	/// </summary>
	public class StandardEncryption
	{
		private const string SharedSecret = "SkyVuNetwork StandardEncryption v1";
		private const int IvLength = 16;

		private static readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes(SharedSecret));

		public string Encrypt(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				aes.GenerateIV();
				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);

				byte[] output = new byte[IvLength + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, output, 0, IvLength);
				Buffer.BlockCopy(cipher, 0, output, IvLength, cipher.Length);
				return Convert.ToBase64String(output);
			}
		}

		/// <summary>
		/// Throws FormatException or CryptographicException for text that Encrypt did not write.
		/// </summary>
		public string Decrypt(string text)
		{
			byte[] input = Convert.FromBase64String(text.Replace('_', '+').Replace('!', '/'));
			if (input.Length <= IvLength)
			{
				throw new CryptographicException("The text is too short to hold an encrypted payload.");
			}

			byte[] iv = new byte[IvLength];
			byte[] cipher = new byte[input.Length - IvLength];
			Buffer.BlockCopy(input, 0, iv, 0, IvLength);
			Buffer.BlockCopy(input, IvLength, cipher, 0, cipher.Length);

			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7));
			}
		}
	}
}
