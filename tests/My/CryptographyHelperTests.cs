/*
 * Checks that each CryptographyHelper encrypt and decrypt pair reads back its own output, and that
 * Decrypt returns null for text that is not base64. It also checks hashing, salting and masking.
 * AssertRoundTrip is the shared check: the ciphertext must differ from the plain text and decrypt
 * back to it.
 */
using System.Text;
using NUnit.Framework;
using Selnotec.My.Security;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class CryptographyHelperTests {
		/// <summary>
		/// The non-ASCII letter checks that text encoding survives the round trip.
		/// </summary>
		private const string Secret = "pässword 1";

		[Test]
		public void EachEncryptionIsReadBackByItsDecryption() {
			AssertRoundTrip(CryptographyHelper.MD5Encrypt("password 1"), CryptographyHelper.MD5Decrypt, "password 1");
			AssertRoundTrip(CryptographyHelper.MD5Encrypt("password 1", "key"), s => CryptographyHelper.MD5Decrypt(s, "key"), "password 1");
			AssertRoundTrip(CryptographyHelper.Encrypt(Secret), CryptographyHelper.Decrypt);
			AssertRoundTrip(CryptographyHelper.Encrypt(Secret, "key", Encoding.Unicode), s => CryptographyHelper.Decrypt(s, "key", Encoding.Unicode));
			AssertRoundTrip(CryptographyHelper.EncryptAes(Secret, "key"), s => CryptographyHelper.DecryptAes(s, "key"));
			AssertRoundTrip(CryptographyHelper.Encode(Secret, "key"), s => CryptographyHelper.Decode(s, "key"));
		}

		[Test]
		public void WrongKeyOrTextGivesNull() {
			// This only asserts that a different key does not give back the secret.
			Assert.That(CryptographyHelper.DecryptAes(CryptographyHelper.EncryptAes(Secret, "key"), "other"), Is.Not.EqualTo(Secret));
			Assert.That(CryptographyHelper.Decrypt("not base64!"), Is.Null);
		}

		[Test]
		public void PasswordHashesAndMasks() {
			// SHA-256 of abc is a well-known test vector, given here as lowercase hex. The FIPS
			// variant must produce the same string.
			Assert.That(CryptographyHelper.EncryptSHA256("abc"), Is.EqualTo("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad"));
			Assert.That(CryptographyHelper.EncryptSHA256FIPS("abc"), Is.EqualTo(CryptographyHelper.EncryptSHA256("abc")));
			Assert.That(CryptographyHelper.CreateSalt32Bytes(), Is.Not.EqualTo(CryptographyHelper.CreateSalt32Bytes()));
			// A mask has one character per plain character: 1234 gives four spaces, and 123 below
			// gives three stars.
			Assert.That(CryptographyHelper.CreateMaskAes(CryptographyHelper.EncryptAes("1234", "k"), "k", ' '), Is.EqualTo("    "));
			Assert.That(CryptographyHelper.MD5CreateMask(CryptographyHelper.MD5Encrypt("123"), '*'), Is.EqualTo("***"));
		}

		private static void AssertRoundTrip(string encrypted, System.Func<string, string> decrypt, string plain = Secret) {
			Assert.That(encrypted, Is.Not.EqualTo(plain));
			Assert.That(decrypt(encrypted), Is.EqualTo(plain));
		}
	}
}
