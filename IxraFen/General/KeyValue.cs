/*
 * Pairs a long key with a value of any type. Its text form shows only the value.
 */
using System;
using System.Windows.Forms;

namespace IxraFen.General
{
	/// <summary>
	/// 키-값 정의
	/// </summary>
	public class KeyValue<T>
	{
		public long Key = -1;
		public T Value = default(T);

		public KeyValue(long pKey, T pValue)
		{
			this.Key = pKey;
			this.Value = pValue;
		}

		/// <summary>
		/// 문자열로 변환
		/// </summary>
		public override string ToString()
		{
			// KeyValue<int>(5, 0) displays as an empty string, because 0 is the default of int.
			return (Value == null || Value.Equals(default(T)) ? "" : Value.ToString());
		}
	}
}
