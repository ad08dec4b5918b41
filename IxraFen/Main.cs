using System.ComponentModel;

namespace IxraFen
{
	/// <summary>
	/// 시즌 워크샵
	/// </summary>
	public static class Main
	{
		private static bool _Registered = false;
		/// <summary>
		/// 라이센스 정보
		/// </summary>
		[Browsable(false)]
		public static bool IsReady
		{
			get
			{
				return _Registered;
			}
		}

		/// <summary>
		/// 업데이트
		/// </summary>
		public static void Update(string pInfo)
		{
			// IsReady is true only after an exact, case-sensitive match; any other value,
			// including null, makes it false.
			_Registered = (pInfo == "REGISTRATION_KEY_PLACEHOLDER");
		}
	}
}
