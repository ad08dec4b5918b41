/*
 * Extends any object that has a public Enabled or Visible property with two designer properties,
 * an EditType and a SecurityType, and later sets those properties by reflection to match the
 * rights a user holds. Non-default values live in two dictionaries keyed by the extended object,
 * and the defaults, All and Enabled, are never stored. Refresh walks only objects that have a
 * stored EditType. A shared static event reaches every instance that is not yet disposed, because
 * each one subscribes when constructed and unsubscribes on Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace IxraFen.Security
{
    [Flags]
    public enum SecurityType
    {
        /// <summary>
        /// None is bit 1, apart from Enabled and Visible, so an object whose stored SecurityType
        /// has neither of those bits gets no property changed by Refresh.
        /// </summary>
        None = 1,
        Enabled = 2,
        Visible = 4,
    }

    [Flags]
    public enum EditType
    {
        None = 1,
        Browse = 2,
        Add = 4,
        Edit = 8,
        Delete = 16,
        Print = 32,
        Others = 64,
        /// <summary>
        /// All is 126, every flag except None, so All and None share no bit.
        /// </summary>
        All = 2 + 4 + 8 + 16 + 32 + 64
    }

    [ProvideProperty("EditType", typeof(Object))]
    [ProvideProperty("SecurityType", typeof(Object))]
    public class UserRight :Component ,IExtenderProvider
    {
        public class UserRightRefreshRequestArgs : EventArgs
        {
            /// <summary>
            /// The constructor always overwrites this initializer, and Refresh receives the value
            /// as the user's edit type.
            /// </summary>
            public EditType Type = EditType.All;
            public UserRightRefreshRequestArgs(EditType pType)
            {
                Type = pType;
            }

        }

        /// <summary>
        /// The field starts with an empty handler, so raising it with no instance subscribed still
        /// finds a delegate. Raising it with the user's EditType refreshes every subscribed
        /// instance.
        /// </summary>
        public static EventHandler<UserRightRefreshRequestArgs> UserRightRefreshRequest = (sender, e) =>
        {

        };


        /// <summary>
        /// This holds only objects whose EditType is not All, and these keys are exactly the
        /// objects that Refresh updates.
        /// </summary>
        private Dictionary<object, EditType> _EditTypeCollection = new Dictionary<object, EditType>();

        /// <summary>
        /// This holds only objects whose SecurityType is not Enabled, and Refresh treats a missing
        /// object as Enabled.
        /// </summary>
        private Dictionary<object, SecurityType> _SecurityTypeCollection = new Dictionary<object, SecurityType>();

        /// <summary>
        /// The handler is kept so that Dispose removes the very delegate that was added; a new
        /// lambda there would not match, and the instance would stay subscribed.
        /// </summary>
        private EventHandler<UserRightRefreshRequestArgs> _RefreshRequestHandler;
        public UserRight()
        {
            // Each constructed instance adds its own handler to the shared static event, and
            // takes it off again when it is disposed.
            _RefreshRequestHandler = (sender, e) => 
            {
                Refresh(e.Type);
            };
            UserRightRefreshRequest += _RefreshRequestHandler;
        }

        /// <summary>
        /// Placed on a form, the component joins the form's components and is disposed with it.
        /// </summary>
        public UserRight(IContainer pContainer) : this()
        {
            pContainer.Add(this);
        }

        protected override void Dispose(bool disposing)
        {
            UserRightRefreshRequest -= _RefreshRequestHandler;
            base.Dispose(disposing);
        }

        #region IExtenderProvider Members

        public bool CanExtend(object extendee)
        {
            // Enabled is looked up first and Visible only when Enabled is missing, so any object
            // with either public property can be extended.
            PropertyInfo _EnabledPropertyInfo = extendee.GetType().GetProperty("Enabled");
            if (_EnabledPropertyInfo == null)
            {
                _EnabledPropertyInfo = extendee.GetType().GetProperty("Visible");
            }
            return _EnabledPropertyInfo != null;

        }

        /// <summary>
        /// DefaultValue matches the value returned for unstored objects, so the designer treats All
        /// as the unchanged state.
        /// </summary>
        [DefaultValue(EditType.All)]
        [Category("Security")]
        public EditType GetEditType(object clientObject)
        {
            if (_EditTypeCollection.ContainsKey(clientObject))
            {
                return _EditTypeCollection[clientObject];
            }
            else
            {
                return EditType.All;
            }
        }

        [Category("Security")]
        public void SetEditType(object clientObject, EditType key)
        {
            // Setting the default removes the entry rather than storing it, which also keeps the
            // object out of Refresh.
            if (key == EditType.All)
            {
                if (_EditTypeCollection.ContainsKey(clientObject))
                    _EditTypeCollection.Remove(clientObject);
            }
            else
                _EditTypeCollection[clientObject] = key;

        }


        [Category("Security")]
        [DefaultValue(SecurityType.Enabled)]
        public SecurityType GetSecurityType(object clientObject)
        {
            if (_SecurityTypeCollection.ContainsKey(clientObject))
            {
                return _SecurityTypeCollection[clientObject];
            }
            else
            {
                return SecurityType.Enabled;
            }
        }

        [Category("Security")]
        public void SetSecurityType(object clientObject, SecurityType key)
        {
            // As with EditType, the default Enabled is shown by the object's absence from the
            // dictionary.
            if (key == SecurityType.Enabled)
            {
                if (_SecurityTypeCollection.ContainsKey(clientObject))
                    _SecurityTypeCollection.Remove(clientObject);
            }
            else
            {
                _SecurityTypeCollection[clientObject] = key;
            }
        }
        #endregion

        /// <summary>
        /// 采用本方法实现权限刷新时要注意,只有 UserRight 组件中包含的控件才会被刷新.
        /// </summary>
        /// <param name="pUserEditType">The edit type granted to the current user</param>
        public void Refresh(EditType pUserEditType)
        {

            foreach(var _Object in _EditTypeCollection.Keys)
            {
                EditType _EditType = _EditTypeCollection[_Object];

                    PropertyInfo _PropertyInfo = null;

                    List<string> _PropertyNames = new List<string>();

                    // For example, SecurityType Enabled | Visible (6) adds both names, so both
                    // properties get the same result.
                    if (_SecurityTypeCollection.Keys.Contains(_Object))
                    {
                        if (_SecurityTypeCollection[_Object].HasFlag(SecurityType.Enabled))
                            _PropertyNames.Add("Enabled");
                        if (_SecurityTypeCollection[_Object].HasFlag(SecurityType.Visible))
                            _PropertyNames.Add("Visible");
                    }
                    else
                    {
                        _PropertyNames.Add("Enabled");
                    }

                    _PropertyNames.ForEach(_SecurityType => 
                    {
                        // A name that the object's type lacks yields null, and that name is
                        // skipped.
                        _PropertyInfo = _Object.GetType().GetProperty(_SecurityType);
                        if (_PropertyInfo != null)
                        {
                            bool _EnabledFlag = true;
                            // All turns every listed control on and None turns every one off,
                            // whatever the control's own EditType. Otherwise a control is on when
                            // the user holds any of the edit types it lists.
                            if (pUserEditType == EditType.All)
                                _EnabledFlag = true;
                            else
                                if (pUserEditType == EditType.None)
                                    _EnabledFlag = false;
                                else
                                _EnabledFlag = (_EditType & pUserEditType) != 0;


                            // For example, a control with EditType Add | Edit (12) and a user with
                            // Browse | Add (6) give 12 & 6 = 4, so the result is true. A user
                            // holding only Print (32) gives 0, so it is false. The property must
                            // accept a bool, or SetValue throws.
                            _PropertyInfo.SetValue(_Object, _EnabledFlag, null);
                        }
                    });
            }
        }
    }


}
