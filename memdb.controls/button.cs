/*
 * Customises a WinForms button whose shown text is built from a caption plus an abbreviated
 * shortcut key, and whose background swaps between two shared bitmaps as the mouse enters and
 * leaves. The constructor sets a fixed look: image above text, text at the bottom, stretched
 * background and popup flat style. The caption, shortcut and key are plain stored values. The edit
 * form sets them before laying the button out.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace memdb.controls
{
    public class button : Button
    {

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }
        string _Caption;

        public Keys ShortcutKey
        {
            get { return _ShortcutKey; }
            set { _ShortcutKey = value; }
        }
        Keys _ShortcutKey;

        public int WidthCount
        {
            get { return _WidthCount; }
            set { _WidthCount = value; }
        }
        int _WidthCount;

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        string _Key;

        // Every resource read makes a new bitmap, so the two backgrounds are read once and shared.
        static readonly Bitmap _Background = Properties.Resources.button_background;
        static readonly Bitmap _BackgroundHighlight = Properties.Resources.button_background_highlight;

        public button()
        {
            InitializeComponent();

            Size = new Size(180, 110);
            this.BackgroundImage = _Background;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Font = new System.Drawing.Font("Microsoft JhengHei UI", 13F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Padding = new Padding(0, 0, 0, 0);
            this.FlatStyle = FlatStyle.Popup;
            this.TextImageRelation = TextImageRelation.ImageAboveText;
            this.TextAlign = ContentAlignment.BottomCenter;
            this.UseVisualStyleBackColor = false;
            Caption = Text;
            WidthCount = 1;
        }

        [Browsable(false)]
        public override string Text
        {
            get
            {
                // Text is computed on every read, e.g. Caption "Save" with F5 gives "Save F5", and
                // Delete is cut to three letters, giving "Save Del".
                if (ShortcutKey == Keys.None) return Caption;
                else
                {
                    string kp = ShortcutKey.ToString();
                    if (kp.Length > 3) kp = kp.Substring(0, 3);
                    return string.Format("{0} {1}", Caption, kp);
                }
            }
            // Assignments are dropped, so designer or caller writes to Text have no effect;
            // Caption and ShortcutKey are the only way to change the label, and the property is
            // hidden from the property grid.
            set
            {
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Both images are the shared static bitmaps, so switching only swaps references and
            // allocates nothing per hover.
            this.BackgroundImage = _BackgroundHighlight;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.BackgroundImage = _Background;
        }


        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
