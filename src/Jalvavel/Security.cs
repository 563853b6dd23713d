/*
 * Packages text with a reversible character roll and a salted SHA-1 check, and separately offers
 * DES encryption with Base64 output. Encode rolls each printable ASCII character by a
 * position-dependent amount from GetXorTbl. It then prefixes the result with a header and a hash
 * of the salt plus the rolled text. Decode checks that hash and rolls back; text without the
 * header passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Jalvavel;

namespace Jalvavel
{
	public class Security
	{
		private static System.Text.ASCIIEncoding mAscii = new System.Text.ASCIIEncoding();
		private static SHA1Managed mSha1 = new SHA1Managed();

		private const string EncodedHeader = "EvBinaryData";
		public static string ConfigSalt { get { return "CONFIG_SALT_PLACEHOLDER"; } }

		private static int[] xorTbl1 = {0};
		private static int[] xorTbl3 = {0};
		private static int[] xorTbl2 = {0};
		/// <summary>
		/// Joins the tables in the order tbl1, the local array, tbl2, tbl3. Encoding and decoding
		/// both call this, so the order and contents must match on both sides.
		/// </summary>
		private static int[] GetXorTbl()
		{
			int[] xor = {0};
			int[] arr = new int[xorTbl1.Length + xor.Length + xorTbl2.Length + xorTbl3.Length];
			Array.Copy(xorTbl1, arr, xorTbl1.Length);
			Array.Copy(xor, 0, arr, xorTbl1.Length, xor.Length);
			Array.Copy(xorTbl2, 0, arr, (xorTbl1.Length + xor.Length), xorTbl2.Length);
			Array.Copy(xorTbl3, 0, arr, (xorTbl1.Length + xor.Length + xorTbl2.Length), xorTbl3.Length);
			return arr;
		}
		
		/// <summary>
		/// The output is the header, 40 lowercase hex hash characters, '|', then the rolled text.
		/// </summary>
		public static string Encode(string str, string salt)
		{
			string structXor = GetXor(str, true);
			
			string hash = ComputeHash(strToBytes(structXor), strToBytes(salt));

			var sb = new StringBuilder(2048);
			sb.Append(EncodedHeader);
			sb.Append(hash);
			sb.Append('|');
			sb.Append(structXor);
			return sb.ToString();
		}
		
		public static string Decode(string str, string salt, bool ignore_hash_check)
		{
			if (IsEncoded(str))
			{
				// The hex hash never contains '|', so the first one found is the separator even if
				// the rolled text holds more.
				int hashEnd = str.IndexOf('|');
				if (hashEnd != -1)
				{
					int startHashFrom = EncodedHeader.Length;
					string packageHash = str.Substring(startHashFrom, hashEnd - startHashFrom);
					int xorStrStart = hashEnd + 1;
					string packageXorStr = str.Substring(xorStrStart, str.Length - xorStrStart);
					string computedHash = ComputeHash(strToBytes(packageXorStr), strToBytes(salt));
					// With the header present, a bad hash yields an empty string unless
					// ignore_hash_check is set, while a missing separator returns the input
					// unchanged.
					if (computedHash == packageHash || ignore_hash_check)
					{
						str = GetXor(packageXorStr, false);
					}
					else
					{
						Debug.LogWarning("Security: decode hash match failed for string: " + str + " LENGTH " + str.Length);
						// get rid of this packet, it's invalid.
						str = string.Empty;
					}
				}
				else
				{
					Debug.LogWarning("Security: couldn't find hash end in: " + str);
				}
			}
			return str;
		}

		public static bool IsEncoded(string str)
		{
			bool encoded = false;
			if (str.Length >= EncodedHeader.Length)
			{
				string encodedStart = str.Substring(0, EncodedHeader.Length);
				encoded = encodedStart == EncodedHeader;
			}
			return encoded;
		}

		public static string GetXor(string str, bool encode)
		{
		    int[] xorTbl = GetXorTbl();
			var result = new char[str.Length];
			if (encode)
			{
				for (int i = 0; i < str.Length; i++)
				{
					// Table entry i mod its length sets the roll for character i, and decoding
					// applies the negated entry at the same position, so character positions must
					// not shift in between.
					result[i] = rollChar(str[i], xorTbl[i % xorTbl.Length]);
				}
			}
			else
			{
				for (int i = 0; i < str.Length; i++)
				{
					result[i] = rollChar(str[i], -xorTbl[i % xorTbl.Length]);
				}
			}

			return new string(result);
		}

		public static string ComputeHash(byte[] str, byte[] salt)
		{
			// copy hash input
			var hashInput = new byte[str.Length + salt.Length];
			salt.CopyTo(hashInput, 0);
			str.CopyTo(hashInput, salt.Length);

			// hash
			byte[] hash = mSha1.ComputeHash(hashInput);
			var sb = new StringBuilder(hash.Length);
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Non-ASCII characters become '?', so the hash sees them only as that byte.
		/// </summary>
		public static byte[] strToBytes(string str)
		{
			return mAscii.GetBytes(str);
		}

		/// <summary>
		/// Only printable ASCII 32..126 (95 characters) wraps; other characters pass through
		/// unchanged. Example: '~' (126) rolled by 3 gives 94+3 = 97, mod 95 = 2, so '"' (34);
		/// rolling '"' by -3 gives -1, lifted to 94, back to '~'.
		/// </summary>
		private static char rollChar(char character, int roll)	
		{
			int ASCII_SPACE = (int)' ';
			int ASCII_DELETE = (int)'\x7F';
			// only roll valid characters
			if ((character >= ASCII_SPACE) && (character < ASCII_DELETE))
			{
				// get the ascii number.
				int charVal = (int)(character);

				// subtract it back to zero.
				charVal -= ASCII_SPACE;

				// add it along the roll
				charVal += roll; // no need to mod yet

				// negative here is possible because of negative roll lengths
				// this is fixed by making the negative adjust by a factor of 127-' '
				// to keep it in range. 
				while (charVal < 0)
				{
					charVal += 95;
				}

				// mod to make it rollover along the valid characters
				charVal %= 95;

				// bring it back to the 'space' offset. 
				charVal += ASCII_SPACE;

				// cast back to the char
				character = (char)(byte)charVal;

				// return the char
				return character;
			}

			// otherwise, just send the character back, as it's not valid for roll.
			return character;
		}
		
		
		public static string Encrypt(string inputString, string encryptKey)
		{
			MemoryStream mStream = null;
			try
			{
				byte[] keyArray = new byte[0];			
				byte[] saltBytes = new byte[] {0, 0, 0, 0, 0, 0, 0, 0};
				// DES takes an 8-byte key, so a key whose UTF-8 form has another length makes
				// CreateEncryptor throw, which is logged and rethrown. The fixed saltBytes array
				// is the IV, so equal input and key always give equal output.
				keyArray = UTF8Encoding.UTF8.GetBytes(encryptKey);
				byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(inputString);
				var cryptoProvider = new DESCryptoServiceProvider();				
				mStream = new MemoryStream();
				var cStream = new CryptoStream(mStream, cryptoProvider.CreateEncryptor(keyArray, saltBytes), CryptoStreamMode.Write);
				cStream.Write(toEncryptArray, 0, toEncryptArray.Length);				
				cStream.FlushFinalBlock();				
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				throw;
			}
			return Convert.ToBase64String(mStream.ToArray());
		}
		
		public static string Decrypt(string inputString, string encryptKey)
		{
			MemoryStream mStream = null;
			
			try
			{
				byte[] keyArray = new byte[0];		
				byte[] saltBytes = new byte[] {0, 0, 0, 0, 0, 0, 0, 0};
				keyArray = UTF8Encoding.UTF8.GetBytes(encryptKey);
				byte[] toEncryptArray = new byte[inputString.Length];
				// Invalid Base64 or a wrong key throws here or at FlushFinalBlock, and the error
				// is logged and rethrown instead of returning partial text.
				toEncryptArray = Convert.FromBase64String(inputString);
				var cryptoProvider = new DESCryptoServiceProvider();
				mStream = new MemoryStream();
				var cStream = new CryptoStream(mStream, cryptoProvider.CreateDecryptor(keyArray, saltBytes), CryptoStreamMode.Write);
				cStream.Write(toEncryptArray, 0, toEncryptArray.Length);
				cStream.FlushFinalBlock();				
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				throw;
			}
			
			UTF8Encoding enc = new UTF8Encoding();
			return enc.GetString(mStream.ToArray());
		}
	}
}
