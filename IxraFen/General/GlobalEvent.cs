/*
 * Broadcasts application-wide log and error notices through one static event that any part of the
 * program can subscribe to. RaiseLog and RaiseError fill the event arguments with fixed flags and
 * hand them to RaiseEvent, which invokes every subscriber synchronously.
 */
using System;

namespace IxraFen.General
{
	/// <summary>
	/// 전역 이벤트
	/// </summary>
	public static class GlobalEvent
	{
		/// <summary>
		/// 이벤트 타입
		/// </summary>
		public enum GlobalEventType
		{
			General = 0,
			Database,
			UI,
			Design,
			User,
			Others = 999,
		}

		public class GlobalEventArgs : EventArgs
		{
			public GlobalEventType Type = GlobalEventType.General;
			public string Message = "";
			public bool IsError = false;
			public bool IsKeepLog = false;

			public GlobalEventArgs(GlobalEventType pType, string pMessage, bool pIsError, bool pIsKeepLog)
			{
				this.Type = pType;
				this.Message = pMessage;
				this.IsError = pIsError;
				this.IsKeepLog = pIsKeepLog;
			}
		}

		/// <summary>
		/// Starts with an empty handler, so RaiseEvent can invoke the event without a null check
		/// even when nobody has subscribed.
		/// </summary>
		public static event EventHandler<GlobalEventArgs> OnGlobalEvent = new EventHandler<GlobalEventArgs>((sender, e) =>
		{

		});

		/// <summary>
		/// 이벤트
		/// </summary>
		public static void RaiseLog(GlobalEventType pType, string pMessage)
		{
			GlobalEventArgs e = new GlobalEventArgs(pType, pMessage, false, true);

			RaiseEvent(e);
		}
		/// <summary>
		/// 이벤트
		/// </summary>
		public static void RaiseError(GlobalEventType pType, string pMessage)
		{
			GlobalEventArgs e = new GlobalEventArgs(pType, pMessage, true, true);

			RaiseEvent(e);
		}
		/// <summary>
		/// 이벤트
		/// </summary>
		public static void RaiseEvent(GlobalEventArgs pArgs)
		{
			// The sender is a fresh object, so handlers cannot tell callers apart by sender and
			// must rely on the arguments.
			OnGlobalEvent(new object(), pArgs);
		}
	}
}
