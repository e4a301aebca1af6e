/*
 * String extension helpers that hash a string's UTF-8 bytes and return hex text through
 * StringUtility.ToHexString. MD5 goes through one shared static provider. Each HMAC call builds
 * its own keyed hasher and disposes it at the end of its using block.
 */
using System.Text;
using System.Security.Cryptography;
using P31RestKit;

namespace EVDAFEN
{
	public static class HashUtility {
		static MD5CryptoServiceProvider _md5Provider = new MD5CryptoServiceProvider();
			
		public static string MD5Sum(this string pStringToHash) {
			return StringUtility.ToHexString(MD5SumBytes(pStringToHash));
		}
		
		public static byte[] MD5SumBytes(this string pStringToHash) {
			return _md5Provider.ComputeHash(Encoding.UTF8.GetBytes(pStringToHash));
		}

		public static string HMACSHA256(this string pStringToHash, string pSecret) {
			// The secret is ASCII-encoded while the message is UTF-8, so a non-ASCII secret does
			// not give the same key bytes as its UTF-8 form.
			using (HMACSHA256 shaHasher = new HMACSHA256(System.Text.Encoding.ASCII.GetBytes(pSecret))) {

				byte[] data = Encoding.UTF8.GetBytes(pStringToHash);
				if (data == null) {
					UnityEngine.Debug.LogError("UTF8.GetBytes returned null");
					return string.Empty;
				}

				byte[] hashed = shaHasher.ComputeHash(data);
				return StringUtility.ToHexString(hashed);
			}
		}

		public static string HMACSHA1(this string pStringToHash, string pSecret) {
			using (HMACSHA1 shaHasher = new HMACSHA1(System.Text.Encoding.ASCII.GetBytes(pSecret))) {

				byte[] data = Encoding.UTF8.GetBytes(pStringToHash);
				if (data == null) {
					UnityEngine.Debug.LogError("UTF8.GetBytes returned null");
					return string.Empty;
				}

				byte[] hashed = shaHasher.ComputeHash(data);
				return StringUtility.ToHexString(hashed);
			}
		}
	}
}
