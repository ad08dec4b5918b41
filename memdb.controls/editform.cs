/*
 * Hosts one content control above a bottom bar of buttons and labels, with optional search, footer
 * and extra panels. Callers queue labels and buttons with AddLabel and AddButton, and nothing
 * appears until RefreshButton rebuilds the bar from those lists. RefreshButton also builds the
 * shortcut table that KeyDown uses. Each click handler gets a ButtonClickArgs carrying the form's
 * current content, extra and search controls, read at click time. The Add methods for content,
 * extra, search and footer each replace whatever the target panel held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace memdb.controls
{
    public partial class editform : Form
    {
        /// <summary>
        /// Static, so it applies to every form: while true, a button added without a click handler
        /// is dropped from the bar unless it is a buttonspace.
        /// </summary>
        public static bool HideNoFunction = true;
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        string _Key;

        /// <summary>
        /// Lists keep insertion order, which RefreshButton turns into on-screen order; the shortcut
        /// map is rebuilt from them on each refresh.
        /// </summary>
        List<button> _ButtonList = new List<button>();
        List<Label> _LabelList = new List<Label>();
        Dictionary<Keys, button> _ShortcutList = new Dictionary<Keys, button>();
        bool _SearchPanelVisible = true;
        public editform()
        {
            InitializeComponent();
            Key = "";
        }

        public void HideButtonPanel()
        {
            aButtonPanel.Visible = false;
        }

        #region 表單設定
        public DockStyle ButtonPanelDockStyle
        {
            get { return aButtonPanel.Dock; }
            set
            {
                // The search panel follows the button bar's dock so the two stay stacked on the
                // same edge.
                aButtonPanel.Dock = value;
                aSearchPanel.Dock = value;
                if (aButtonPanel.Dock == DockStyle.Bottom) aButtonPanel.BorderStyle = BorderStyle.FixedSingle;
                else aButtonPanel.BorderStyle = BorderStyle.None;
            }
        }

        public bool SearchPanelVisible 
        {
            get
            {
                return _SearchPanelVisible;
            }

            set
            {
                _SearchPanelVisible = value;
                aSearchPanel.Visible = _SearchPanelVisible;
                // Toggling the panel can move focus, so it is handed back to the content control.
                if (aControlPanel.Controls.Count > 0) aControlPanel.Controls[0].Focus();
            }
        }
        
        /// <summary>
        /// 清除 aExtraPanel 右側控制區
        /// </summary>
        public void ClearExtra()
        {
            aExtraPanel.Controls.Clear();
            aExtraPanel.Visible = false;
        }

        /// <summary>
        /// 加入控制元件吃顯示在右側
        /// </summary>
        public void AddExtra(Control pControl)
        {
            aExtraPanel.Controls.Clear();
            aExtraPanel.Controls.Add(pControl);
            pControl.Dock = DockStyle.Fill;
            aExtraPanel.Dock = DockStyle.Fill;
            aExtraPanel.Visible = true;
        }

        /// <summary>
        /// 清除底部 aSearchPanel 查詢控制區
        /// </summary>
        public void ClearSearch()
        {
            aSearchPanel.Controls.Clear();
            aSearchPanel.Visible = false;
        }

        /// <summary>
        /// 加入查詢控制元件吃
        /// </summary>
        public void AddSearch(Control pControl)
        {
            aSearchPanel.Controls.Clear();
            aSearchPanel.Controls.Add(pControl);
            // The height is read before the control is docked to Fill, so the panel takes the
            // control's design height.
            aSearchPanel.Height = pControl.Height;
            pControl.Dock = DockStyle.Fill;
            aSearchPanel.Visible = true;
        }

        /// <summary>
        /// 將控制元件加入主表單 aFooterPanel
        /// </summary>
        public void AddFooter(Control pControl)
        {
            aFooterPanel.Controls.Clear();
            aFooterPanel.Controls.Add(pControl);
            aFooterPanel.Height = pControl.Height;
            pControl.Dock = DockStyle.Fill;
            aFooterPanel.Visible = true;
        }

        /// <summary>
        /// 將表單內容，透過填入元件，放置入表單內
        /// </summary>
        /// <param name="pControl">要填入的元件</param>
        /// <param name="pAutoSizeForm">是否 Autosize Form Control Size and aButtonPanel Size</param>
        public void AddContent(Control pControl, bool pAutoSizeForm = false)
        {
            if (pAutoSizeForm)
            {
                // Sizes the client area to the content plus the button bar and any visible search
                // and footer panels, e.g. 500x300 content with a 70-high bar gives 500x370. The
                // content's size is read before it is docked to Fill.
                ClientSize = new Size(pControl.Width, pControl.Height + aButtonPanel.Height + (aSearchPanel.Visible ? aSearchPanel.Height : 0) + (aFooterPanel.Visible ? aFooterPanel.Height : 0));
            }
            // Only one content control is kept; it is the one passed as the first value of
            // ButtonClickArgs.
            aControlPanel.Controls.Clear();
            aControlPanel.Controls.Add(pControl);
            pControl.Dock = DockStyle.Fill;
        }
        #endregion

        #region 表單按鈕元件加入管理
        /// <summary>
        /// 加入表單按鈕列 Lable 標題
        /// </summary>
        public Label AddLabel(string pCaption, bool pAlignLeft = true)
        {
            Label _Label = new Label();
            _Label.Text = pCaption;
            _Label.TextAlign = ContentAlignment.MiddleCenter;
            _Label.AutoSize = false;
            // Uses the form's font family at a fixed 15 point bold, independent of the form's own
            // size.
            _Label.Font = new System.Drawing.Font(this.Font.FontFamily, 15, FontStyle.Bold);
            _Label.Dock = pAlignLeft ? DockStyle.Left : DockStyle.Right;
            // The label is only queued; it appears after RefreshButton.
            _LabelList.Add(_Label);
            return _Label;
        }

        /// <summary>
        /// 將表單功能按鈕加至控制按鈕列 aButtonPanel 上.pClickEvent 功能必須使用 System.EventHandler<ButtonClickArgs> 格式登入
        /// </summary>
        public button AddButton(string pCaption, string pImageKey, Keys pShortcutKey, bool pAlignLeft = true,  EventHandler<ButtonClickArgs> pClickEvent = null, EventArgs pArgs = null, bool pSecurity = true, string pKey = "")
        {
            button _Button = new button();
            _Button.Caption = pCaption;
            _Button.ShortcutKey = pShortcutKey;
            // The dock side decides which end of the bar the button joins when RefreshButton lays
            // it out.
            _Button.Dock = pAlignLeft ? DockStyle.Left : DockStyle.Right;
            AddButton(_Button, pImageKey, pClickEvent, pArgs, pSecurity, pKey);
            return _Button;
        }
        
        /// <summary>
        /// 將表單功能加至控制按鈕列 aButtonPanel 上.pClickEvent 功能必須使用 System.EventHandler<ButtonClickArgs> 格式登入
        /// </summary>
        public void AddButton(button pButton, string pImageKey, EventHandler<ButtonClickArgs> pClickEvent = null, EventArgs pArgs = null, bool pSecurity = true, string pKey = "")
        {
            pButton.Key = pKey;
            // The white list is checked first, so a key present in both uses the white image; a
            // key in neither leaves the button without an image.
            if (aWhiteImageCollection.Images.ContainsKey(pImageKey))
            {
                pButton.ImageList = aWhiteImageCollection;
                pButton.ImageIndex = aWhiteImageCollection.Images.IndexOfKey(pImageKey);
            }
            else if (aRedImageCollection.Images.ContainsKey(pImageKey))
            {
                pButton.ImageList = aRedImageCollection;
                pButton.ImageIndex = aRedImageCollection.Images.IndexOfKey(pImageKey);
            }
            _ButtonList.Add(pButton);
            if (pClickEvent != null)
            {
                // Each call adds another subscription, so passing the same button twice with a
                // handler makes one click run both.
                pButton.Click += (x, y) =>
                {
                    // Panel contents are read when clicked, so controls swapped in later by
                    // AddExtra or AddSearch are what the handler receives.
                    Control useExtra = null, useSearch = null;
                    if (aExtraPanel.Controls.Count > 0) useExtra = aExtraPanel.Controls[0];
                    if (aSearchPanel.Controls.Count > 0) useSearch = aSearchPanel.Controls[0];
                    if (aControlPanel.Controls.Count > 0) pClickEvent(pButton, new ButtonClickArgs(aControlPanel.Controls[0], useExtra, useSearch, this, pButton, pArgs, null));
                    else pClickEvent(pButton, new ButtonClickArgs(null, useExtra, useSearch, this, pButton, pArgs, null));
                };
                // With a handler, pSecurity alone decides whether the button starts enabled.
                pButton.Enabled = pSecurity;
            }
            else
            {
                pButton.Enabled = false; //沒有 Click 事件塞入就把按鈕關掉
                if (HideNoFunction)
                {
                    // The button was just appended, so this removes it again; with HideNoFunction
                    // false it stays on the bar, disabled.
                    if (!(pButton is buttonspace)) _ButtonList.Remove(pButton); //按鈕沒給功能就不放了
                }
            }
        }

        /// <summary>
        /// 排列按鈕列上的功能按鈕
        /// </summary>
        public void RefreshButton()
        {
            // Rebuilds the bar from scratch, so it must run after every batch of AddLabel and
            // AddButton calls. Docking runs in reverse z-order, and left items are brought to the
            // front while right items are sent to the back. Left labels L1 then L2 and buttons A
            // then B therefore read L1 L2 A B from the left edge. On the right side, labels sit
            // inside the buttons.
            aButtonPanel.Controls.Clear();
            _ShortcutList.Clear();
            _LabelList.ForEach((_Label) =>
            {
                _Label.Width = _Label.GetPreferredSize(aButtonPanel.Size).Width; //算 label 的大小
                aButtonPanel.Controls.Add(_Label);
                if (_Label.Dock == DockStyle.Left) _Label.BringToFront();
                else _Label.SendToBack();
            });
            _ButtonList.ForEach((_button) =>
            {
                // Every button is at least 100 wide and grows to its preferred width, measured
                // against the form's size.
                _button.Width = 100;
                int W = _button.GetPreferredSize(Size).Width;
                if (W > _button.Width) _button.Width = W;
                _button.Font = aButtonPanel.Font;
                aButtonPanel.Controls.Add(_button);
                if (_button.Dock == DockStyle.Left) _button.BringToFront();
                else _button.SendToBack();
                // Only buttons enabled at refresh time with a shortcut are registered; if two
                // share a key, the later one wins.
                if ((_button.Enabled) && (_button.ShortcutKey != Keys.None)) _ShortcutList[_button.ShortcutKey] = _button; 
            });
            // The extra panel sits in the bar too and, added last and docked to Fill, takes the
            // room between the left and the right buttons.
            aButtonPanel.Controls.Add(aExtraPanel);
            aExtraPanel.BringToFront();
        }

        private void editform_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees keys before the focused control. Only KeyCode is
            // matched, so Ctrl+F5 also fires the F5 button.
            if (_ShortcutList.ContainsKey(e.KeyCode))
            {
                _ShortcutList[e.KeyCode].PerformClick();
                e.Handled = true;
            }
        }

        private void editform_Shown(object sender, EventArgs e)
        {
            // Content gets focus first, and a search panel that was never filled is hidden on
            // first show.
            if (aControlPanel.Controls.Count > 0)
            {
                aControlPanel.Controls[0].Focus();
            }
            if (aSearchPanel.Controls.Count <= 0) aSearchPanel.Visible = false;

            main.AddHighlight(this, Controls);
        }
        #endregion
    }
}
