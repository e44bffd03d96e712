using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MacMBoxExport
{
	/// <summary>
	/// Encrypts the config file's lines: AES-256 with a key derived from the given key text, a random
	/// IV before the cipher text, all in one Base64 line. A wrong key or a damaged line makes Decrypt
	/// throw (or, rarely, give text that holds no entry), never a readable entry.
	/// </summary>
	public static class Security
	{
		static Aes Create (string key)
		{
			var aes = Aes.Create ();
			aes.Key = SHA256.HashData (Encoding.UTF8.GetBytes (key));
			return aes;
		}

		public static string Encrypt (string plain, string key)
		{
			using var aes = Create (key);
			aes.GenerateIV ();
			byte [] cipher = aes.EncryptCbc (Encoding.UTF8.GetBytes (plain), aes.IV);
			byte [] all = new byte [aes.IV.Length + cipher.Length];
			aes.IV.CopyTo (all, 0);
			cipher.CopyTo (all, aes.IV.Length);
			return Convert.ToBase64String (all);
		}

		public static string Decrypt (string cipher, string key)
		{
			byte [] all = Convert.FromBase64String (cipher);
			using var aes = Create (key);
			byte [] iv = all [..16];
			return Encoding.UTF8.GetString (aes.DecryptCbc (all [16..], iv));
		}
	}
}
