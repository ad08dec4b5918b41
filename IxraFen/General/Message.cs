/*
 * Shows a message box whose text is looked up among the loaded language strings. The product name
 * is the caption, and the buttons and icon follow the message type.
 */
using System.Windows.Forms;
using IxraFen.Language;

namespace IxraFen.General
{
	/// <summary>
	/// 메시지
	/// </summary>
	public static class Message
	{
		/// <summary>
		/// 메시지 타입
		/// </summary>
		public enum MessageType
		{
			Info = 0,
			Error,
			Question
		}

		public static string MessageCaption = "";

		static Message()
		{
			MessageCaption = Application.ProductName;
		}

		/// <summary>
		/// 메시지 표시
		/// </summary>
		public static DialogResult ShowMessage(string pMessage, MessageType pType = MessageType.Info, string pLanguageKey = "")
		{
			// With the default empty key, the given message is shown as it is, and GetLanguage
			// still reports it as a missing translation.
			string dnMessage = MultiLanguage.GetLanguage(pLanguageKey, pMessage);
			MessageBoxButtons dnButtons = MessageBoxButtons.OK;
			MessageBoxIcon dnIcon = MessageBoxIcon.Asterisk;

			switch (pType)
			{
				case MessageType.Info:
					dnButtons = MessageBoxButtons.OK;
					dnIcon = MessageBoxIcon.Asterisk;
					break;
				case MessageType.Error:
					dnButtons = MessageBoxButtons.OK;
					dnIcon = MessageBoxIcon.Hand;
					break;
				case MessageType.Question:
					// Only the question type offers Cancel, so callers check for DialogResult.OK
					// to see whether the user agreed.
					dnButtons = MessageBoxButtons.OKCancel;
					dnIcon = MessageBoxIcon.Question;
					break;
				default:
					break;
			}

			DialogResult dnResult = MessageBox.Show(dnMessage, MessageCaption, dnButtons, dnIcon);

			return dnResult;
		}
	}
}
