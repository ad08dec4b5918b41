/*
 * Lays out a grid of menu buttons on a panel and sends key presses to them. Callers queue buttons
 * with AddButton or AddButtonSpace, which pick an icon from one of two image lists and wrap the
 * click handler. Nothing appears until RefreshButton places the queued buttons row by row, adds
 * the real ones to the panel and rebuilds the shortcut map that menuform_KeyDown reads.
 * ClearButton empties both the queue and that map, and ShowForm sets the title and path label
 * before showing the form under a parent.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace memdb.controls
{
    public partial class menuform : Form
    {
        public menuform()
        {
            this.InitializeComponent();
            this.ButtonWidth = 180;
            this.ButtonHeight = 90;
            this.LeftMargin = 0;
            this.RowSpace = 120;
            // ColumnCount drives both row wrapping in RefreshButton and centring in
            // getLeftPosition.
            this.ColumnCount = 3;
            this.Key = "";
        }

        public int ColumnCount
        {
            get => this._ColumnCount;
            set => this._ColumnCount = value;
        }

        public void ShowPath()
        {
            this.aPath.Visible = true;
        }

        public string PathCaption
        {
            get
            {
                return this.aPath.Text;
            }
            set
            {
                this.aPath.Text = value;
            }
        }

        public string Title
        {
            get
            {
                return this.aTitle.Text;
            }
            set
            {
                this.aTitle.Text = value;
                // Setting base.Text as well keeps the window caption the same as the title label.
                base.Text = value;
            }
        }

        public void ClearButton()
        {
            // The cleared buttons are disposed, which also takes them off the panel.
            this._ButtonList.ForEach(_button => _button.Dispose());
            this._ButtonList.Clear();
            this._ShortcutList.Clear();
        }

        public void AddButtonSpace(int pCount)
        {
            for (int i = 0; i < pCount; i++)
            {
                // A null handler sends each spacer down the disabled branch, so it takes a grid
                // cell but is never put on the panel.
                this.AddButton(new buttonspace(), "", null, null, true, "");
            }
        }

        public button AddButton(string pCaption, string pImageKey, Keys pShortcutKey, int pWidthCount = 1, EventHandler<ButtonClickArgs> pClickEvent = null, EventArgs pArgs = null, bool pSecurity = true, string pKey = "")
        {
            button _button = new button();
            _button.Caption = pCaption;
            _button.ShortcutKey = pShortcutKey;
            _button.WidthCount = pWidthCount;
            // If pClickEvent is null and HideNoFunction is true, a new buttonspace is queued in
            // place of this button, so the returned button is never shown.
            this.AddButton(_button, pImageKey, pClickEvent, pArgs, pSecurity, pKey);
            return _button;
        }

        public void AddButton(button pButton, string pImageKey, EventHandler<ButtonClickArgs> pClickEvent = null, EventArgs pArgs = null, bool pSecurity = true, string pKey = "")
        {
            pButton.Key = pKey;
            // The white list is checked first, so a key found in both lists uses the white image;
            // an unknown key leaves the image unset.
            if (this.aWhiteImageCollection.Images.ContainsKey(pImageKey))
            {
                pButton.ImageList = this.aWhiteImageCollection;
                pButton.ImageIndex = this.aWhiteImageCollection.Images.IndexOfKey(pImageKey);
            }
            else if (this.aRedImageCollection.Images.ContainsKey(pImageKey))
            {
                pButton.ImageList = this.aRedImageCollection;
                pButton.ImageIndex = this.aRedImageCollection.Images.IndexOfKey(pImageKey);
            }
            if (pClickEvent != null)
            {
                pButton.Click += delegate (object sender, EventArgs e)
                {
                    this.Cursor = Cursors.WaitCursor;
                    pClickEvent(pButton, new ButtonClickArgs(null, null, null, this, pButton, pArgs, null));
                    this.Cursor = Cursors.Default;
                };
                // pSecurity only affects buttons that have a handler; buttons without one are
                // always disabled.
                pButton.Enabled = pSecurity;
            }
            else
            {
                pButton.Enabled = false;
                if (menuform.HideNoFunction && !(pButton is buttonspace))
                {
                    // The passed button is swapped for a spacer, so its cell stays empty but keeps
                    // its place in the grid.
                    pButton = new buttonspace();
                    pButton.Key = pKey;
                }
            }
            this._ButtonList.Add(pButton);
        }

        private int getLeftPosition()
        {
            // Centres the full row including 20 px gaps, e.g. width 675: (675 - (180 + 20) * 3) /
            // 2 = 37, plus LeftMargin.
            return this.LeftMargin + (this.aButtonPanel.ClientSize.Width - (this.ButtonWidth + 20) * this.ColumnCount) / 2;
        }

        public void RefreshButton()
        {
            this.aButtonPanel.Controls.Clear();
            this._ShortcutList.Clear();
            // An empty list skips layout, which also keeps Last() below from running on an empty
            // list.
            if (this._ButtonList.Count > 0)
            {
                int _Index = 0;
                int _X = this.getLeftPosition();
                int _Y = 30;
                this._ButtonList.ForEach(delegate (button _button)
                {
                    // Wraps when the button would overflow the row, e.g. 3 columns, index 2,
                    // WidthCount 2 gives 4 > 3. The _Index > 0 test lets an over-wide button sit
                    // alone on a row.
                    if (_Index > 0 && _Index + _button.WidthCount > this.ColumnCount)
                    {
                        _Index = 0;
                        _X = this.getLeftPosition();
                        _Y += this.RowSpace;
                    }
                    _button.Location = new System.Drawing.Point(_X, _Y);
                    _button.Height = this.ButtonHeight;
                    if (_button.WidthCount == 1)
                    {
                        _button.Width = this.ButtonWidth;
                    }
                    else
                    {
                        // A wide button covers WidthCount cells plus the gaps between them, e.g. 2
                        // → 180 * 2 + 20 = 380. It takes as many column slots as it covers.
                        _button.Width = this.ButtonWidth * _button.WidthCount + 20 * (_button.WidthCount - 1);
                    }
                    _X += _button.Width + 20;
                    // Spacers get a position and advance _X but are not added to the panel.
                    if (!(_button is buttonspace))
                    {
                        this.aButtonPanel.Controls.Add(_button);
                        if (_button.Enabled && _button.ShortcutKey != Keys.None)
                        {
                            // The indexer lets a later button with the same key replace an earlier
                            // one; disabled buttons get no shortcut.
                            this._ShortcutList[_button.ShortcutKey] = _button;
                        }
                    }
                    _Index += _button.WidthCount;
                });
                // The form only grows, never shrinks, to fit the last button plus the title and a
                // 20 px margin.
                int height = this.aTitle.Height + this._ButtonList.Last().Bottom + 20;
                if (height > base.ClientSize.Height)
                {
                    base.ClientSize = new System.Drawing.Size(base.ClientSize.Width, height);
                }
            }
        }

        private void menuform_KeyDown(object sender, KeyEventArgs e)
        {
            if (this._ShortcutList.ContainsKey(e.KeyCode))
            {
                this._ShortcutList[e.KeyCode].PerformClick();
            }
        }
        public void ShowForm(Form pParent, string pTitle, string pPath = "")
        {
            PathCaption = pPath;
            // The path label is only made visible here and is never hidden again.
            if (!string.IsNullOrEmpty(pPath)) ShowPath();
            Title = pTitle;

            this.Show(pParent);
        }
    }
}
