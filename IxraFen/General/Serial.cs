/*
 * Produces MD5 hex digests of UTF-8 text and round-trips objects through binary serialization,
 * either as raw bytes or as Base64 text. The serialize methods return null or an empty string when
 * anything fails. The deserialize methods return the caller's default instead of throwing.
 * SerializeCopy relies on both behaviours to yield either a deep copy or the default.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IxraFen.General
{
	/// <summary>
	/// 시리얼라이즈 및 암호화복호화
	/// </summary>
	public static class Serial
	{
		/// <summary>
		/// MD5 암호화된 문자열을 가져온다.
		/// </summary>
		public static string GetMd5String(string input)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] inputBytes = Encoding.UTF8.GetBytes(input);
				byte[] hash = md5.ComputeHash(inputBytes);

				StringBuilder sb = new StringBuilder();
				// Each byte becomes two lowercase hex digits, so the 16-byte digest gives a
				// 32-character string.
				for (int i = 0; i < hash.Length; i++)
				{
					sb.Append(hash[i].ToString("x2"));
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// MD5 암호를 비교해본다.
		/// </summary>
		public static bool CheckMd5String(string input, string hash)
		{
			using (MD5 md5Hash = MD5.Create())
			{
				string hashOfInput = GetMd5String(input);
				StringComparer comparer = StringComparer.OrdinalIgnoreCase;

				// Case is ignored, so a stored digest written in uppercase hex still matches.
				if (comparer.Compare(hashOfInput, hash) == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		#region Serialize & Deserialize
		/// <summary>
		/// IFormatter를 반환하다.
		/// </summary>
		private static IFormatter GetFormatter()
		{
			return new BinaryFormatter();
		}
		/// <summary>
		/// 시리얼라이즈하다.
		/// </summary>
		public static byte[] SerializeByByte<T>(T pObject)
		{
			byte[] data = null;

			try
			{
				using (MemoryStream stream = new MemoryStream(1024))
				{
					GetFormatter().Serialize(stream, pObject);
					data = stream.ToArray();
				}
			}
			catch (Exception)
			{
			}

			return data;
		}
		/// <summary>
		/// 디시리얼라이즈하다.
		/// </summary>
		public static T DeserializeByByte<T>(byte[] pData, T pDefault)
		{
			T newObject = pDefault;

			try
			{
				using (MemoryStream stream = new MemoryStream(pData))
				{
					stream.Position = 0;
					object deserializeObject = GetFormatter().Deserialize(stream);
					if (deserializeObject != null)
					{
						// A cast to the wrong type throws inside the try, so a payload of another
						// type also yields pDefault.
						newObject = (T)deserializeObject;
					}
				}
			}
			catch (Exception)
			{
			}

			return newObject;
		}
		/// <summary>
		/// 새로운 개체를 생성하다.
		/// </summary>
		public static T SerializeCopy<T>(T pObject, T pDefault)
		{
			// If serializing fails, the null byte array makes the MemoryStream constructor throw.
			// The deserializer catches that, so the result is pDefault.
			return DeserializeByByte(SerializeByByte(pObject), pDefault);
		}


		/// <summary>
		/// 시리얼라이즈하다.
		/// </summary>
		public static string Serialize<T>(T pObject)
		{
			string data = "";

			try
			{
				using (MemoryStream stream = new MemoryStream(1024))
				{
					GetFormatter().Serialize(stream, pObject);
					data = Convert.ToBase64String(stream.ToArray());
				}
			}
			catch (Exception)
			{
			}

			return data;
		}
		/// <summary>
		/// 디시리얼라이즈하다.
		/// </summary>
		public static T Deserialize<T>(string pText, T pDefault)
		{
			T newObject = pDefault;

			try
			{
				// Text that is not valid Base64, including null, throws here and leads to
				// pDefault.
				byte[] buffer = Convert.FromBase64String(pText);
				using (MemoryStream stream = new MemoryStream(buffer))
				{
					stream.Position = 0;
					object deserializeObject = GetFormatter().Deserialize(stream);
					if (deserializeObject != null)
					{
						newObject = (T)deserializeObject;
					}
				}
			}
			catch (Exception)
			{
			}

			return newObject;
		}
		#endregion
	}
}
