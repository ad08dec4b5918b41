/*
 * Holds a user's id, login and display name plus system and enabled flags; ID starts at -1.
 */
namespace IxraFen.Security
{
	/// <summary>
	/// 사용자 정의
	/// </summary>
	public class User
	{
		public long ID = -1;
		public string Login = "";
		public string Name = "";

		public bool IsSystem = false;
		public bool Enabled = true;

		public User(long pID, string pLogin, string pName)
		{
			ID = pID;
			Login = pLogin;
			Name = pName;
		}
	}
}
