/*
 * Hands out sequential numbers for each key and pattern pair, keeping the next value in a [Code]
 * table row. Each call returns the stored value and writes back one more, unless it is only
 * peeking.
 */
using System;
using IxraFen.Database;

namespace IxraFen.General
{
	/// <summary>
	/// 코드 발행
	/// </summary>
	public static class Code
	{
		/// <summary>
		/// 코드 발행
		/// </summary>
		public static long GetCode(DBController pDBController, string pKey, string pPattern, bool pPeek = false, long pDefaultValue = 1)
		{
			long value = pDefaultValue;
			string key = EscapeText(pKey);
			string pattern = EscapeText(pPattern);

			using (pDBController.Open())
			{
				long newValue = pDBController.ExecuteScalar<long>(String.Format("select COD_NextValue from [Code] where COD_Key='{0}' and COD_Pattern='{1}'", key, pattern), -1);

				// A result of -1 is treated as no row. With default 1, the first call returns 1
				// and inserts 2, and the next call returns 2 and stores 3. A peek returns the same
				// number without writing anything.
				if (newValue == -1)
				{
					if (!pPeek)
					{
						pDBController.ExecuteQuery(String.Format("insert into [Code] (COD_Key,COD_Pattern,COD_NextValue) values ('{0}','{1}',{2})", key, pattern, (value + 1)));
					}
				}
				else
				{
					value = newValue;

					if (!pPeek)
					{
						pDBController.ExecuteQuery(String.Format("update [Code] set COD_NextValue = {2} where COD_Key='{0}' and COD_Pattern='{1}'", key, pattern, (value + 1)));
					}
				}
			}

			return value;
		}

		/// <summary>
		/// SQL 문자열 리터럴용 이스케이프
		/// </summary>
		private static string EscapeText(string pText)
		{
			// Doubles single quotes so the text can sit inside a quoted SQL literal, so O'Neil
			// becomes O''Neil; null stays null.
			return (pText == null ? null : pText.Replace("'", "''"));
		}
	}
}
