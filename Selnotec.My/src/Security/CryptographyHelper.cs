using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Selnotec.My.Security {
	/// <summary>
	/// Encryption, hashing and masking of passwords and other secrets.
	/// </summary>
	/// <remarks>
	/// "DES" forms (Encrypt, MD5Encrypt): Triple DES in ECB mode with the MD5 hash of the key as key; the same
	/// text and key always give the same result. MD5Encrypt reads text and key as ASCII, Encrypt as UTF-8 unless
	/// told otherwise. "AES" forms (EncryptAes, Encode): AES-256 in CBC mode with the SHA-256 hash of the key
	/// as key and a random IV written before the cipher text. All results are Base64; every Decrypt returns null
	/// when the text cannot be decrypted with the key.
	/// </remarks>
	public static class CryptographyHelper {
		#region Fields
		/// <summary>
		/// Key of the forms called without one.
		/// </summary>
		private const string DefaultKey = "Selnotec.My.Security.CryptographyHelper";
		#endregion

		#region DES
		public static string MD5Encrypt(string text) {
			return Encrypt(text, DefaultKey, Encoding.ASCII);
		}

		public static string MD5Encrypt(string text, string key) {
			return Encrypt(text, key, Encoding.ASCII);
		}

		public static string MD5Decrypt(string text) {
			return Decrypt(text, DefaultKey, Encoding.ASCII);
		}

		public static string MD5Decrypt(string text, string key) {
			return Decrypt(text, key, Encoding.ASCII);
		}

		public static string Encrypt(string text) {
			return Encrypt(text, DefaultKey, Encoding.UTF8);
		}

		public static string Decrypt(string text) {
			return Decrypt(text, DefaultKey, Encoding.UTF8);
		}

		public static string Decrypt(string text, string key) {
			return Decrypt(text, key, Encoding.UTF8);
		}

		public static string Encrypt(string text, string key, Encoding encoding) {
			if (text == null) {
				return null;
			}
			using (TripleDES des = CreateTripleDes(key, encoding))
			using (ICryptoTransform encryptor = des.CreateEncryptor()) {
				byte[] data = encoding.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
			}
		}

		public static string Decrypt(string text, string key, Encoding encoding) {
			if (text == null) {
				return null;
			}
			try {
				using (TripleDES des = CreateTripleDes(key, encoding))
				using (ICryptoTransform decryptor = des.CreateDecryptor()) {
					byte[] data = Convert.FromBase64String(text);
					return encoding.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
				}
			} catch (FormatException) {
				return null;
			} catch (CryptographicException) {
				return null;
			}
		}

		private static TripleDES CreateTripleDes(string key, Encoding encoding) {
			TripleDES des = TripleDES.Create();
			using (MD5 md5 = MD5.Create()) {
				des.Key = md5.ComputeHash(encoding.GetBytes(key ?? string.Empty));
			}
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;
			return des;
		}
		#endregion

		#region AES
		public static string EncryptAes(string text, string key) {
			if (text == null) {
				return null;
			}
			using (Aes aes = CreateAes(key)) {
				aes.GenerateIV();
				using (ICryptoTransform encryptor = aes.CreateEncryptor()) {
					byte[] data = Encoding.UTF8.GetBytes(text);
					byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
					byte[] result = new byte[aes.IV.Length + cipher.Length];
					Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
					Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
					return Convert.ToBase64String(result);
				}
			}
		}

		public static string DecryptAes(string text, string key) {
			if (text == null) {
				return null;
			}
			try {
				byte[] data = Convert.FromBase64String(text);
				using (Aes aes = CreateAes(key)) {
					int ivLength = aes.BlockSize / 8;
					if (data.Length < ivLength) {
						return null;
					}
					byte[] iv = new byte[ivLength];
					Buffer.BlockCopy(data, 0, iv, 0, ivLength);
					aes.IV = iv;
					using (ICryptoTransform decryptor = aes.CreateDecryptor()) {
						return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength));
					}
				}
			} catch (FormatException) {
				return null;
			} catch (CryptographicException) {
				return null;
			}
		}

		/// <summary>
		/// Encrypts a value that goes out to the browser or to a form application and comes back.
		/// </summary>
		public static string Encode(string text, string key) {
			return EncryptAes(text, key);
		}

		/// <summary>
		/// Reads back a value written by <see cref="Encode"/>.
		/// </summary>
		public static string Decode(string text, string key) {
			return DecryptAes(text, key);
		}

		private static Aes CreateAes(string key) {
			Aes aes = Aes.Create();
			using (SHA256 sha = SHA256.Create()) {
				aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
			}
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			return aes;
		}
		#endregion

		#region Hashes
		/// <summary>
		/// The SHA-256 hash of the UTF-8 text, as 64 lower-case hexadecimal digits.
		/// </summary>
		public static string EncryptSHA256(string text) {
			using (SHA256 sha = new SHA256Managed()) {
				return ToHexa(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
			}
		}

		/// <summary>
		/// Same hash as <see cref="EncryptSHA256"/>, through the FIPS-validated implementation.
		/// </summary>
		public static string EncryptSHA256FIPS(string text) {
			using (SHA256 sha = new SHA256CryptoServiceProvider()) {
				return ToHexa(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
			}
		}

		/// <summary>
		/// 32 random bytes, as Base64.
		/// </summary>
		public static string CreateSalt32Bytes() {
			byte[] salt = new byte[32];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
				random.GetBytes(salt);
			}
			return Convert.ToBase64String(salt);
		}

		private static string ToHexa(byte[] data) {
			StringBuilder result = new StringBuilder(data.Length * 2);
			foreach (byte b in data) {
				result.Append(b.ToString("x2"));
			}
			return result.ToString();
		}
		#endregion

		#region Masks
		/// <summary>
		/// As many mask characters as the text has characters; empty for a null text.
		/// </summary>
		public static string CreateMask(string text, char maskCharacter) {
			return new string(maskCharacter, text == null ? 0 : text.Length);
		}

		/// <summary>
		/// The mask of a password stored by <see cref="MD5Encrypt(string)"/>.
		/// </summary>
		public static string MD5CreateMask(string encryptedText, char maskCharacter) {
			return CreateMask(MD5Decrypt(encryptedText), maskCharacter);
		}

		public static string MD5CreateMask(string encryptedText, string key, char maskCharacter) {
			return CreateMask(MD5Decrypt(encryptedText, key), maskCharacter);
		}

		public static string CreateMaskAes(string encryptedText, string key, char maskCharacter) {
			return CreateMask(DecryptAes(encryptedText, key), maskCharacter);
		}
		#endregion
	}
}
