/*
 * Shows every member of one enum type as a checkable item in a list, checked when the given value
 * contains that member's bits, and FlagUITypeEditor shows it as a property grid dropdown.
 * EditValue gets the editor service, fills the list from the current value, blocks while the
 * dropdown is open, then passes the checked members to ConvertEditValue. The base ConvertEditValue
 * returns null, so a subclass must override it to turn the checked list into the stored value.
 * _Loading is set while the list is filled or re-checked in code, and OnItemCheck returns early
 * during that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace IxraFen.Design
{
    /// <summary>
    /// 旗標勾選框
    /// </summary>
    public class FlagCheckBoxEditor : System.Windows.Forms.CheckedListBox
    {
        /// <summary>
        /// 設計階段的介面
        /// </summary>
        private IWindowsFormsEditorService _EditorService = null;

        /// <summary>
        /// 正在載入中
        /// </summary>
        private bool _Loading = false;

        /// <summary>
        /// 旗標勾選框
        /// </summary>
        public FlagCheckBoxEditor()
        {
            // Both constructors turn on CheckOnClick, so one click toggles a flag.
            this.CheckOnClick = true;
        }

        /// <summary>
        /// 旗標勾選框
        /// </summary>
        /// <param name="pEditor">設計階段的介面</param>
        public FlagCheckBoxEditor(IWindowsFormsEditorService pEditor) : this()
        {
            // The service is stored but not read anywhere in this class.
            this._EditorService = pEditor;
        }

        /// <summary>
        /// 初始化旗標勾選框
        /// </summary>
        /// <param name="pValue">旗標</param>
        public void Init(Enum pValue)
        {
            // 正在載入
            this._Loading = true;

            // 清除所有選項
            this.Items.Clear();

            // 顯示的內容，需要由旗標語法加入
            string[] _FlagNames = Enum.GetNames(pValue.GetType());

            // Each name is parsed back to its value, so a combined member such as one equal to A|B
            // also becomes an item. For a value of 3 with members A=1, B=2 and C=4, A and B are
            // checked and C is not. A member equal to zero is always checked, because HasFlag with
            // zero returns true.
            for (int i = 0; i < _FlagNames.Length; i++)
            {
                string _FlagName = _FlagNames[i];
                Enum _EnumValue = (Enum)Enum.Parse(pValue.GetType(), _FlagName);

                if (pValue == null)
                    this.Items.Add(_EnumValue);
                else
                    this.Items.Add(_EnumValue, pValue.HasFlag(_EnumValue)); // 產生可勾選的語法
            }


            // 正在載入結束
            this._Loading = false;
        }

        /// <summary>
        /// 當項目勾選狀態改變發生
        /// </summary>
        /// <param name="ice"></param>
        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            // The base call raises ItemCheck as usual; the loading check below skips anything
            // after it.
            base.OnItemCheck(ice);

            // 當正在載入資料時，不進行動作
            if (this._Loading)
                return;
        }

        /// <summary>
        /// 取得有勾選到的值
        /// </summary>
        /// <returns></returns>
        public List<Enum> GetValue()
        {
            List<Enum> _Checked = new List<Enum>();

            // CheckedItems lists items in display order, so the result follows the enum's name
            // order, not the order they were clicked.
            foreach (Enum _Item in this.CheckedItems)
            {
                _Checked.Add(_Item);
            }

            return _Checked;
        }

        /// <summary>
        /// 設定要勾選的旗標
        /// </summary>
        /// <param name="pValueList"></param>
        public void SetValue(List<Enum> pValueList)
        {
            this._Loading = true;
            for (int i = 0; i < this.Items.Count; i++)
            {
                Enum _Enum = ((Enum)this.Items[i]);
                // Contains compares boxed enums by type and value, so the list must hold values of
                // the same enum type as the items.
                this.SetItemChecked(i, pValueList.Contains(_Enum));
            }

            this._Loading = false;
        }

        /// <summary>
        /// 設定要勾選的旗標
        /// </summary>
        /// <param name="pValue"></param>
        public void SetValue(Enum pValue)
        {
            this._Loading = true;
            for (int i = 0; i < this.Items.Count; i++)
            {
                Enum _Enum = ((Enum)this.Items[i]);
                // HasFlag throws ArgumentException when pValue is a different enum type from the
                // items.
                this.SetItemChecked(i, pValue.HasFlag(_Enum));
            }

            this._Loading = false;
        }
    }


    /// <summary>
    /// 包含旗標勾選框的屬性編輯器
    /// </summary>
    public class FlagUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// 將按下確定的結果值轉換成要儲存在屬性上的真正資料
        /// </summary>
        /// <param name="pCheckedValue"></param>
        /// <returns></returns>
        public virtual object ConvertEditValue(List<Enum> pCheckedValue)
        {
            // Returning null here makes EditValue return null, so a subclass must override this to
            // produce the property's real value.
            return null;
        }

        /// <summary>
        /// 取得一個包含屬性集合的旗標勾選框
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService _WindowsFormsEditorService = null;

            if (provider != null)
            {
                // Outside a designer or property grid no service is found, and the value is
                // returned unchanged.
                _WindowsFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            }

            if (_WindowsFormsEditorService != null)
            {
                FlagCheckBoxEditor _FlagCheckBoxEditor = new FlagCheckBoxEditor(_WindowsFormsEditorService);
                _FlagCheckBoxEditor.Init((Enum)value);
                // DropDownControl blocks until the dropdown closes, so GetValue below reads the
                // user's final checks.
                _WindowsFormsEditorService.DropDownControl(_FlagCheckBoxEditor);

                value = this.ConvertEditValue(_FlagCheckBoxEditor.GetValue());
            }

            return value;
        }

        /// <summary>
        /// 取得展開式編輯方式
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the property grid show an arrow button that opens the list under the
            // property.
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// 是否可以自動轉換大小
        /// </summary>
        public override bool IsDropDownResizable
        {
            get
            {
                // The dropdown keeps the size of the list control and has no resize grip.
                return false;
            }
        }
    }
}
