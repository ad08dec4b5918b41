/*
 * Holds one shared table of translated strings for the current language code and pushes them into
 * UI objects. ChangeCode reloads the table from the [Language] rows for the new code and then
 * raises a static refresh request. Every live component has subscribed to that request and answers
 * it by writing each translation into the objects registered with it. As a designer extender, each
 * component keeps its own per-object maps: the translation key, an optional target property name
 * and an object key used for reverse lookup.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using IxraFen.Database;

namespace IxraFen.Language
{
	/// <summary>
	/// 다중언어
	/// </summary>
	[ProvideProperty("ObjectKey", typeof(object))]
	[ProvideProperty("LanguagePropertyName", typeof(object))]
	[ProvideProperty("LanguageCode", typeof(object))]
	public class MultiLanguage : Component, IExtenderProvider
	{
		/// <summary>
		/// Static, so the code and the loaded strings are shared by every component, and changing
		/// them affects all forms at once.
		/// </summary>
		private static string CurrentCode = "en";
		public static Dictionary<string, string> LanguageCollection = new Dictionary<string, string>();

		/// <summary>
		/// Raised with the key and fallback text whenever a lookup finds no translation. The empty
		/// starting handler lets it be invoked with no subscribers.
		/// </summary>
		public static event Action<KeyValuePair<string, string>> OnMissingLanguage = new Action<KeyValuePair<string, string>>((e) =>
		{
		});

		/// <summary>
		/// 언어 새로고침 요청
		/// </summary>
		private static event EventHandler OnLanguageRefreshRequest = new EventHandler((sender, e) =>
		{
		});

		/// <summary>
		/// 언어 코드 변경
		/// </summary>
		public static void ChangeCode(string pCode, DBController pDBController)
		{
			// Passing the current code again does nothing, so no reload or refresh happens.
			if (CurrentCode != pCode)
			{
				CurrentCode = pCode;

				LoadLanguage(pDBController);
				CallRefreshRequest();
			}
		}

		/// <summary>
		/// 현재 언어코드
		/// </summary>
		public static string GetCurrentCode()
		{
			return CurrentCode;
		}
		/// <summary>
		/// 언어팩 가져오기
		/// </summary>
		public static string GetLanguage(string pKey, string pDefault = "")
		{
			string newValue = pDefault;

			// A null or empty key never matches and is reported as missing, returning pDefault.
			if (!String.IsNullOrEmpty(pKey) && LanguageCollection.ContainsKey(pKey))
			{
				newValue = LanguageCollection[pKey];
			}
			else
			{
				OnMissingLanguage(new KeyValuePair<string, string>(pKey, pDefault));
			}

			return newValue;
		}

		/// <summary>
		/// 언어 새로고침 요청
		/// </summary>
		public static void CallRefreshRequest()
		{
			OnLanguageRefreshRequest(null, new EventArgs());
		}

		/// <summary>
		/// 언어 로드
		/// </summary>
		public static void LoadLanguage(DBController pDBController)
		{
			// The collection is cleared only after the query returns, so a failing query leaves
			// the previous strings in place.
			string code = (CurrentCode == null ? null : CurrentCode.Replace("'", "''"));
			DataTable dt = pDBController.Fill(string.Format("select * from [Language] where LNG_Code='{0}' order by LNG_Key", code));

			LanguageCollection.Clear();
			foreach (DataRow row in dt.Rows)
			{
				// If two rows share a key, the row read later overwrites the earlier one.
				LanguageCollection[row["LNG_Key"].ToString()] = row["LNG_String1"].ToString();
			}
		}

		#region >>> Property

		#region LanguageCode
		/// <summary>
		/// Maps each extended object to the key looked up in LanguageCollection. Only objects
		/// present here are touched by Refresh.
		/// </summary>
		private Dictionary<object, string> _LanguageCodeList = new Dictionary<object, string>();
		[DefaultValue("")]
		[Category("Language")]
		public string GetLanguageCode(object clientObject)
		{
			if (_LanguageCodeList.ContainsKey(clientObject))
			{
				return _LanguageCodeList[clientObject];
			}
			else
			{
				return "";
			}
		}
		[Category("Language")]
		public void SetLanguageCode(object clientObject, string key)
		{
			// A null or empty value removes the object's entry, so clearing the property in the
			// designer unregisters it.
			if (string.IsNullOrEmpty(key))
			{
				if (_LanguageCodeList.ContainsKey(clientObject)) _LanguageCodeList.Remove(clientObject);
			}
			else
				_LanguageCodeList[clientObject] = key;
		}
		#endregion LanguageCode

		#region LanguagePropertyName
		/// <summary>
		/// Optional name of the property to write. When it is absent, Refresh falls back to Text
		/// and then Caption.
		/// </summary>
		private Dictionary<object, string> _LanguagePropertyNameList = new Dictionary<object, string>();
		[DefaultValue("")]
		[Category("Language")]
		public string GetLanguagePropertyName(object clientObject)
		{
			if (_LanguagePropertyNameList.ContainsKey(clientObject))
			{
				return _LanguagePropertyNameList[clientObject];
			}
			else
			{
				return "";
			}
		}
		[Category("Language")]
		public void SetLanguagePropertyName(object clientObject, string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				if (_LanguagePropertyNameList.ContainsKey(clientObject)) _LanguagePropertyNameList.Remove(clientObject);
			}
			else
				_LanguagePropertyNameList[clientObject] = key;
		}
		#endregion #LanguagePropertyName

		#region    ObjectKey
		public object GetObjectKeyByKey(string pKey)
		{
			// Returns null unless some value equals pKey exactly. After that check the match
			// ignores case, so with keys that differ only in case, the first one in enumeration
			// order wins.
			if (_LanguageObjectKeyList.ContainsValue(pKey))
			{
				var _ObjectKeys = from _ObjectKey in _LanguageObjectKeyList
														 where String.Compare(pKey, _ObjectKey.Value, true) == 0
														 select _ObjectKey.Key;

				if (_ObjectKeys.Count() > 0) return _ObjectKeys.First();
			}

			return null;
		}

		private Dictionary<object, string> _LanguageObjectKeyList = new Dictionary<object, string>();
		[Category("Language")]
		[DefaultValue("")]
		public string GetObjectKey(object clientObject)
		{
			if (_LanguageObjectKeyList.ContainsKey(clientObject))
			{
				return _LanguageObjectKeyList[clientObject];
			}
			else
			{
				return "";
			}
		}
		[Category("Language")]
		public void SetObjectKey(object clientObject, string key)
		{
			if (string.IsNullOrEmpty(key))
			{
				if (_LanguageObjectKeyList.ContainsKey(clientObject)) _LanguageObjectKeyList.Remove(clientObject);
			}
			else
				_LanguageObjectKeyList[clientObject] = key;
		}
		#endregion ObjectKey
		#endregion Property

		/// <summary>
		/// Kept in a field because removing a handler needs the same delegate instance that was
		/// added; a fresh lambda would not match.
		/// </summary>
		private EventHandler _RefreshRequestHandler;
		public MultiLanguage()
		{
			// The handler on the shared static event is taken off again when this is disposed.
			_RefreshRequestHandler = (sender, e) => { Refresh(); };
			OnLanguageRefreshRequest += _RefreshRequestHandler;
		}

		/// <summary>
		/// Placed on a form, the component joins the form's components and is disposed with it.
		/// </summary>
		public MultiLanguage(IContainer pContainer) : this()
		{
			pContainer.Add(this);
		}

		protected override void Dispose(bool disposing)
		{
			OnLanguageRefreshRequest -= _RefreshRequestHandler;
			base.Dispose(disposing);
		}

		#region IExtenderProvider 멤버

		public bool CanExtend(object extendee)
		{
			// Only objects with a Text or Caption property get the language properties in the
			// designer.
			PropertyInfo _propertyInfo = extendee.GetType().GetProperty("Text");
			if (_propertyInfo == null)
			{
				_propertyInfo = extendee.GetType().GetProperty("Caption");
			}

			return (_propertyInfo != null);
		}

		#endregion IExtenderProvider 멤버

		/// <summary>
		/// 언어 새로고침
		/// </summary>
		public void Refresh()
		{
			foreach (object _obj in _LanguageCodeList.Keys)
			{
				string _key = _LanguageCodeList[_obj];
				PropertyInfo _propertyInfo = null;

				// Errors for one object are caught so the remaining objects are still processed.
				// Such errors include a target property of another type or a null current value.
				try
				{
					if (_LanguagePropertyNameList.ContainsKey(_obj) && !String.IsNullOrEmpty(_LanguagePropertyNameList[_obj]))
					{
						_propertyInfo = _obj.GetType().GetProperty(_LanguagePropertyNameList[_obj]);
					}
					else
					{
						_propertyInfo = _obj.GetType().GetProperty("Text");
						if (_propertyInfo == null)
						{
							_propertyInfo = _obj.GetType().GetProperty("Caption");
						}
					}

					// An object whose key has no translation keeps its text, and that text is
					// reported as the fallback through OnMissingLanguage.
					if (LanguageCollection.ContainsKey(_key))
					{
						string _value = LanguageCollection[_key];

						if (_propertyInfo != null)
						{
							_propertyInfo.SetValue(_obj, _value, null);
						}
					}
					else
					{
						if (_propertyInfo != null)
						{
							OnMissingLanguage(new KeyValuePair<string, string>(_key, _propertyInfo.GetValue(_obj, null).ToString()));
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
