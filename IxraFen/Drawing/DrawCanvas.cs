/*
 * Implements a WinForms user control that keeps an ordered list of DrawItem objects, paints them
 * over a board rectangle centred in the control, and lets the user select, move, resize and create
 * items with the mouse and arrow keys. The mouse handlers share gesture state: MouseDown sets the
 * press point, the grabbed handle, the band flag and the selection list, MouseMove updates them,
 * and MouseUp acts on them before ClearMoveAction resets them. Hit tests, painting and moves read
 * each item's area inside a Scale(CanvasScale) scope, while items created from a drag are stored
 * with their coordinates divided by CanvasScale. Each paint also draws the items into a separate
 * board bitmap, which GetBoardImage returns, and rebuilds MaxCanvasSize. Changes ask for repaints
 * through InvalidateOptimized, which StopInvalidate can suspend.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace IxraFen.Drawing
{
    public partial class DrawCanvas : UserControl
    {
        #region Create Type enum

        /// <summary>
        /// Chooses what a drag band creates in CreateUnitFromSelectedArea. Single adds one item
        /// covering the band. Grid splits the band into GridColumnRowCount rows and columns of
        /// items that share one group name.
        /// </summary>
        public enum CreateType
        {
            Single,
            Grid,
        }

        #endregion Create Type enum

        #region Direction enum

        /// <summary>
        /// Names the eight resize handles built by GenerateNodes and the step directions used by
        /// MoveNode. None means no handle is under the pointer. Center is a no-op in every switch
        /// in this class.
        /// </summary>
        public enum Direction
        {
            None,
            Left,
            Right,
            Top,
            Bottom,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            Center
        }
        #endregion Direction enum

        #region SelectionType enum

        /// <summary>
        /// Selection makes a drag band select items. Any other value makes the band create items on
        /// mouse up, and GetDefaultCursor looks that value up in CursorCollection. The shape values
        /// are not told apart anywhere else in this class.
        /// </summary>
        public enum SelectionType
        {
            Selection,
            Rectangle,
            Oval,
            Triangle,
            Grid,
            Line,
        }

        #endregion SelectionType enum

        #region Mode enum

        /// <summary>
        /// Design allows editing and draws the board shadow, fill and frame. Click only reports
        /// clickable items through ItemSelected. Readonly ignores presses. SelectOnly has no branch
        /// of its own: the mouse handlers treat it like Design, but DrawBoardImage skips the board
        /// decoration for it as it does for every mode other than Design.
        /// </summary>
        public enum Mode
        {
            Design,
            Click,
            Readonly,
            SelectOnly,
        }

        #endregion Mode enum

        /// <summary>
        /// Colour of the checkerboard squares and of the board frame. RefreshBoardBrush bakes it
        /// into the brush, so a later change reaches the checker pattern only after that method
        /// runs again, although the frame picks it up on the next paint.
        /// </summary>
        private Color _BoardLineColor;

        public Color BoardLineColor
        {
            get { return _BoardLineColor; }
            set { _BoardLineColor = value; }
        }

        #region ItemSelectedEventArgs
        /// <summary>
        /// Carries the clicked item and the original mouse arguments to ItemSelected handlers, so a
        /// handler can read the button and position.
        /// </summary>
        public class ItemSelectedArgs : EventArgs
        {
            public DrawItem Item = null;
            public MouseEventArgs Args = null;

            public ItemSelectedArgs(DrawItem pItem, MouseEventArgs e)
            {
                Item = pItem;
                Args = e;
            }
        }
        #endregion

        /// <summary>
        /// Each event starts with an empty delegate, so Invoke can be called without a null check
        /// even when nobody subscribes. UnitSelected is raised from mouse down, move and up and
        /// from DeleteSelectedUnit.
        /// </summary>
        public event EventHandler UnitSelected = delegate { };
        /// <summary>
        /// Raised only by CreateUnitFromSelectedArea, including when the band was too small to
        /// create anything.
        /// </summary>
        public event EventHandler UnitCountChanged = delegate { };
        public event EventHandler PaintFinished = delegate { };
        /// <summary>
        /// Raised on mouse up after a handle drag, once the group grids have been laid out again.
        /// </summary>
        public event EventHandler ItemSizeChanged = delegate { };
        /// <summary>
        /// Raised once per drag that moved the selection, on mouse up; arrow-key moves through
        /// MoveNode do not raise it.
        /// </summary>
        public event EventHandler ItemLocationChanged = delegate { };
        /// <summary>
        /// Raised only by the Shift+wheel zoom. A direct call to ScaleCanvas or a write to
        /// CanvasScale does not raise it.
        /// </summary>
        public event EventHandler ScaleChanged = delegate { };
        /// <summary>
        /// Raised only in Click mode, from MouseDown, when the topmost item under the pointer has
        /// AllowClick set.
        /// </summary>
        public event EventHandler<ItemSelectedArgs> ItemSelected = delegate { };



        private DrawCanvas.Mode _CurrentMode;

        public DrawCanvas.Mode CanvasMode
        {
            get { return _CurrentMode; }
            set { _CurrentMode = value; }
        }


        /// <summary>
        /// Rebuilt at the start of every paint, so a value set from outside lasts only until the
        /// next paint.
        /// </summary>
        private SizeF _MaxCanvasSize;
        /// <summary>
        /// 花布中所有物件所形成的最大範圍，用圖片下載
        /// </summary>
        public SizeF MaxCanvasSize
        {
            get { return _MaxCanvasSize; }
            set { _MaxCanvasSize = value; }
        }

        /// <summary>
        /// Turns on buffered user painting that redraws on resize and can take focus, sets the
        /// design defaults, and attaches the wheel handler that is not in the designer file.
        /// </summary>
        public DrawCanvas()
        {
            InitializeComponent();

            // Double buffering, with all painting done in WM_PAINT, keeps the full-control repaint
            // from flickering while items are dragged.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // Selectable is needed for the Focus call in MouseDown to take effect, so arrow keys
            // reach DrawCanvas_PreviewKeyDown.
            this.SetStyle(ControlStyles.Selectable, true);

            BoardLineColor = Color.LightGray;

            CanvasMode = Mode.Design;

            MaxCanvasSize = SizeF.Empty;

            // Must run after BoardLineColor is assigned, because the brush is painted in that
            // colour. A size of 16 gives a 32 by 32 tile with 16-pixel squares.
            RefreshBoardBrush(16);

            this.MouseWheel += new MouseEventHandler(OnDrawCanvasMouseWheel);
        }

        #region OnDrawCanvasMouseWheel
        /// <summary>
        /// DrawCanvas mouse wheel
        /// </summary>
        private void OnDrawCanvasMouseWheel(object sender, MouseEventArgs e)
        {
            // Shift+wheel zooms in steps of 0.1. Any other wheel turn scrolls the control inside
            // its parent: vertically, or horizontally while only Control is held.
            int posY = this.Location.Y;
            int posX = this.Location.X;
            float newScale = 0;
            Point newPoint;
            if (Control.ModifierKeys == Keys.Shift)
            {
                newScale = this.CanvasScale;
                if (e.Delta > 0)
                    newScale = this.CanvasScale + 0.1f;
                else
                    newScale = this.CanvasScale - 0.1f;

                // Rounding to one decimal keeps repeated 0.1 steps from gathering float error, so
                // the scale stays on the 0.1 grid that the range check below relies on.
                newScale = (float)Math.Round(newScale, 1);

                // A step is accepted only inside (0, 4]. At 0.1 another notch down gives 0.0 and
                // is ignored; at 4.0 another notch up gives 4.1 and is ignored.
                if (newScale > 0 && (newScale <= 4f))
                {
                    // Item images are rebuilt before the scale changes. ScaleCanvas then resizes
                    // and repositions the control, and only after that is ScaleChanged raised.
                    RefreshAllStaticImage();
                    ScaleCanvas(newScale, false);
                    ScaleChanged.Invoke(this, new EventArgs());
                }
            }
            else
            {
                // Half the wheel delta is used as pixels, so a standard notch of 120 moves the
                // control by 60. A positive delta moves it down or right, bringing the content
                // above or to the left into view, and CheckCanvasLocation then clamps the result.
                if (Control.ModifierKeys == Keys.Control) posX = this.Location.X + e.Delta / 2;
                else posY = this.Location.Y + e.Delta / 2;

                newPoint = new Point(posX, posY);

                this.Location = CheckCanvasLocation(newPoint);
            }
        }//private void OnDrawCanvasMouseWheel(object sender, MouseEventArgs e)
        #endregion OnDrawCanvasMouseWheel


        #region 屬性

        /// <summary>
        /// Holds the cursor for each creation SelectionType. Callers fill it. A type with no entry
        /// falls back to the default arrow in GetDefaultCursor.
        /// </summary>
        private Dictionary<SelectionType, Cursor> _CursorCollection = new Dictionary<SelectionType, Cursor>();

        public Dictionary<SelectionType, Cursor> CursorCollection
        {
            get { return this._CursorCollection; }
        }

        /// <summary>
        /// Drawing item collection 
        /// </summary>
        private List<DrawItem> _UnitMasterCollection = new List<DrawItem>();

        /// <summary>
        /// Drawing item collection 
        /// </summary>
        public List<DrawItem> DrawItems
        {
            // Returns the live list, not a copy. Its order is the paint order, so later items are
            // drawn on top, and hit tests scan it in reverse so the topmost item wins. Adding or
            // removing through it skips AddUnit and RemoveUnit.
            get { return this._UnitMasterCollection; }
        }

        /// <summary>
        /// Selected unit collection
        /// </summary>
        private List<DrawItem> _SelectedUnitMasterCollection = new List<DrawItem>();

        /// <summary>
        /// Selected unit collection
        /// </summary>
        public List<DrawItem> SelectedDrawItems
        {
            // The live selection list. Paint sets each item's Selected flag from membership in it,
            // so changes made through it show on the next repaint, although the selection box
            // updates only after RefreshSelectedArea.
            get { return this._SelectedUnitMasterCollection; }
        }

        /// <summary>
        /// Bounding box of the selection in control pixels at the current scale, grown by
        /// _SelectGapSize on every side, or Empty when nothing is selected. Paint draws it with its
        /// handles, and GetNodeDirection tests the handles against it.
        /// </summary>
        private RectangleF _SelectedArea = Rectangle.Empty;

        /// <summary>
        /// True from a press in an editing mode until ClearMoveAction on mouse up. MouseMove uses
        /// it to choose between dragging and merely updating the hover cursor.
        /// </summary>
        private bool _MouseDown = false;

        // 是否正在改變大小
        private bool _Sizing = false;
        /// <summary>
        /// The handle grabbed at mouse down. While _Sizing is true, every move resizes toward it
        /// through ChangeNodeSize.
        /// </summary>
        private Direction _SizingDirection = Direction.None;
        /// <summary>
        /// Pointer position at the previous drag step, not at the press. MouseMove moves items by
        /// the difference from it and then overwrites it, so each event applies only the increment
        /// since the last one.
        /// </summary>
        private PointF _DownPoint = Point.Empty;
        /// <summary>
        /// Rubber band in control pixels. It is rebuilt from _DownPoint and the pointer on every
        /// move and is Empty unless a band drag is in progress.
        /// </summary>
        private RectangleF _DownPointRect = Rectangle.Empty;
        /// <summary>
        /// Set when a press leaves the selection empty. The drag then draws a band that either
        /// selects items or, for a creation type, creates them on mouse up.
        /// </summary>
        private bool _DownSelecting = false;

        /// <summary>
        /// Margin in pixels added around the selection box. ChangeNodeSize takes it back into
        /// account when it maps the pointer onto each item's edge.
        /// </summary>
        private int _SelectGapSize = 2;
        /// <summary>
        /// Smallest width and height a created or resized item may take, in the same units as the
        /// pointer coordinates they are compared with.
        /// </summary>
        private Size _UnitMinSize = new Size(10, 10);

        private CreateType _UnitCreateType = CreateType.Single;
        /// <summary>
        /// 新增物件模式
        /// </summary>
        public CreateType UnitCreateType
        {
            get { return _UnitCreateType; }
            set { _UnitCreateType = value; }
        }

        private SelectionType _CursorSelection = SelectionType.Selection;
        /// <summary>
        /// 游標選取模式
        /// </summary>
        public SelectionType CursorSelection
        {
            get { return _CursorSelection; }
            set { _CursorSelection = value; }
        }

        public Size UnitMinSize
        {
            get { return _UnitMinSize; }
            set { _UnitMinSize = value; }
        }

        /// <summary>
        /// 表格行列數
        /// </summary>
        public class ColumnRowCount
        {
            /// <summary>
            /// The defaults give a 5 by 5 grid, so one Grid drag creates 25 items.
            /// </summary>
            public int RowCount = 5;
            public int ColumnCount = 5;
            public ColumnRowCount()
            {
            }
        }
        private ColumnRowCount _GridColumnRowCount = new ColumnRowCount();
        public ColumnRowCount GridColumnRowCount
        {
            get { return _GridColumnRowCount; }
            set { _GridColumnRowCount = value; }
        }

        // 方格排列的編號
        private Int32 _GroupIndex = 1;

        /// <summary>
        /// 畫版的尺寸
        /// </summary>
        public Size BoardSize
        {
            // Reads through to Background.BoardSize. SizeF.ToSize truncates, so a board of 500.7
            // by 400.2 reads back as 500 by 400.
            get
            {
                return this.Background.BoardSize.ToSize();
            }
            set { this.Background.BoardSize = value; }
        }

        /// <summary>
        /// When false, the board bitmap is not filled before items are drawn into it, so only the
        /// items appear in the exported image.
        /// </summary>
        private bool _BoardImageDrawBackground = true;
        /// <summary>
        /// 繪製畫布時，是否要畫出畫布的顏色
        /// </summary>
        public bool BoardImageDrawBackground
        {
            get { return _BoardImageDrawBackground; }
            set { _BoardImageDrawBackground = value; }
        }

        /// <summary>
        /// Color.Empty selects the default fill for the board bitmap: white when there is no
        /// checker brush, otherwise the checker pattern.
        /// </summary>
        private Color _BoardImageBackColor = Color.Empty;

        /// <summary>
        /// 繪製畫布時，若使用畫布的顏色，可指定一個顏色
        /// </summary>
        public Color BoardImageBackColor
        {
            get { return _BoardImageBackColor; }
            set { _BoardImageBackColor = value; }
        }

        /// <summary>
        /// 畫布的相關資料
        /// </summary>
        public class BackgroundInfo
        {
            /// <summary>
            /// 複製一份
            /// </summary>
            /// <returns></returns>
            public BackgroundInfo Clone()
            {
                // Copies every field. All of them are value types, so the copy shares no state
                // with the original.
                return new BackgroundInfo()
                {
                    BoardSize = this.BoardSize,
                    Unit = this.Unit,
                    BackColor = this.BackColor,
                    ShowBackgroundOnly = this.ShowBackgroundOnly,
                    Resolution = this.Resolution
                };
            }

            /// <summary>
            /// 取得轉換單位後的尺寸
            /// </summary>
            /// <returns></returns>
            public SizeF GetConvertedBoardSize()
            {
                // Treats BoardSize as pixels and converts it with Resolution, which is in pixels
                // per inch. Inch divides by Resolution, and Millimeter first multiplies by 25.4.
                // With the default 72, a 500 by 400 board is about 6.94 by 5.56 inches, or 176.4
                // by 141.1 mm. Every other unit returns the size unchanged.
                SizeF objResult = this.BoardSize;
                switch (Unit)
                {
                    case GraphicsUnit.Display:
                        break;
                    case GraphicsUnit.Document:
                        break;
                    case GraphicsUnit.Inch:
                        objResult.Width = objResult.Width / Resolution;
                        objResult.Height = objResult.Height / Resolution;
                        break;
                    case GraphicsUnit.Millimeter:
                        objResult.Width = (25.4f * objResult.Width) / Resolution;
                        objResult.Height = (25.4f * objResult.Height) / Resolution;
                        break;
                    case GraphicsUnit.Pixel:
                        break;
                    case GraphicsUnit.Point:
                        break;
                    case GraphicsUnit.World:
                        break;
                }

                return objResult;
            }

            /// <summary>
            /// 畫布的尺寸
            /// </summary>
            public SizeF BoardSize = new SizeF(500, 400);

            /// <summary>
            /// 尺寸的單位
            /// </summary>
            public GraphicsUnit Unit = GraphicsUnit.Pixel;

            /// <summary>
            /// 畫布的背景色
            /// </summary>
            public Color BackColor = Color.Empty;

            /// <summary>
            /// 是否只繪製畫布
            /// </summary>
            public bool ShowBackgroundOnly = false;

            /// <summary>
            /// 每英吋所對應的畫素數目
            /// </summary>
            public float Resolution = 72;
        }

        /// <summary>
        /// Replacing the whole object also replaces the board size, the board colour and the
        /// board-only flag, since BoardSize and ShowBoardOnly read through it.
        /// </summary>
        private BackgroundInfo _Background = new BackgroundInfo();

        /// <summary>
        /// 畫布的相關資料
        /// </summary>
        public BackgroundInfo Background
        {
            get { return this._Background; }
            set { this._Background = value; }
        }

        /// <summary>
        /// Zoom factor applied to item areas whenever they are drawn, hit-tested or moved. Writing
        /// it through CanvasScale also rebuilds the selection box.
        /// </summary>
        private float _Scale = 1.0f;

        public float CanvasScale
        {
            get { return this._Scale; }
            set
            {
                this._Scale = value;

                // The selection box is stored in scaled pixels, so it has to be rebuilt whenever
                // the scale changes, or its handles would no longer line up with the items.
                RefreshSelectedArea();

                InvalidateOptimized();
            }
        }

        /// <summary>
        /// 是否只繪製畫布
        /// </summary>
        public bool ShowBoardOnly
        {
            get { return this.Background.ShowBackgroundOnly; }
            set
            {
                this.Background.ShowBackgroundOnly = value;

                InvalidateOptimized();
            }
        }

        /// <summary>
        /// Asks each item to rebuild its cached image. The wheel zoom calls this just before it
        /// rescales.
        /// </summary>
        public void RefreshAllStaticImage()
        {
            _UnitMasterCollection.ForEach(_Unit =>
            {
                _Unit.RefreshStaticImage();
            });
        }

        public void ScaleCanvas(float pScale, bool pCenter = false)
        {

            // Sets the scale, which rebuilds the selection box, and then sizes the control from
            // the screen it is on: 1.2 times the screen plus 200 pixels, times the scale. On a
            // 1920 by 1080 screen at scale 1.0 that gives 2504 by 1496.
            CanvasScale = pScale;
            RectangleF objBound = Screen.FromControl(this).Bounds;
            // The old size is kept so that the non-centred case can shift the location by half of
            // the growth.
            Size objSize = this.Size;
            int i_gapSize = 200;
            this.Size = new Size(Convert.ToInt32((objBound.Width * 1.2 + i_gapSize) * pScale), Convert.ToInt32((objBound.Height * 1.2 + i_gapSize) * pScale));

            Point objLocation = this.Location;

            if (pCenter)
            {
                // Centres the control in its parent, so a parent must be set. CheckCanvasLocation
                // below also reads the parent.
                objLocation = new Point((this.Parent.Width - this.Width) / 2, (this.Parent.Height - this.Height) / 2);
            }
            else
            {
                // Moving by half of the size change keeps the control's centre where it was.
                // Growing from 2504 to 5008 wide moves X by -1252.
                objLocation.X = objLocation.X + (objSize.Width - this.Size.Width) / 2;
                objLocation.Y = objLocation.Y + (objSize.Height - this.Size.Height) / 2;
            }
            this.Location = CheckCanvasLocation(objLocation);
        }

        #region DrawShadowImage
        public void DrawShadowImage(Graphics pGraphic, Rectangle pArea, Color pColor, float pPercent)
        {
            // Fills a bitmap the size of the area with one colour and draws it through a colour
            // matrix. Matrix33 scales alpha by pPercent, so 0.1 draws the colour at one tenth
            // opacity over what is already there.
            Bitmap bitmapShadow = new Bitmap(pArea.Width, pArea.Height);
            using (Graphics graphic = Graphics.FromImage(bitmapShadow))
            {
                graphic.FillRectangle(new SolidBrush(pColor), 0, 0, bitmapShadow.Width, bitmapShadow.Height);
            }
            var imageAttributes = new ImageAttributes();
            var colorMatrix = new ColorMatrix();
            colorMatrix.Matrix33 = pPercent;
            imageAttributes.SetColorMatrix(colorMatrix);

            pGraphic.DrawImage(bitmapShadow, pArea,
                0, 0, bitmapShadow.Width, bitmapShadow.Height,
                GraphicsUnit.Pixel, imageAttributes);

            bitmapShadow.Dispose();
        }
        #endregion DrawShadowImage

        #region RefreshBoardBrush
        public void RefreshBoardBrush(int pSize)
        {

            // Builds a tile twice pSize square that is white, with its top-left and bottom-right
            // quarters in BoardLineColor. As a texture brush the tile repeats into a checkerboard
            // of pSize squares.
            Bitmap bitmapTemp = new Bitmap(pSize * 2, pSize * 2);
            using (Graphics graphicTemp = Graphics.FromImage(bitmapTemp))
            {
                graphicTemp.FillRectangle(new SolidBrush(Color.White), 0, 0, bitmapTemp.Width, bitmapTemp.Height);
                graphicTemp.FillRectangle(new SolidBrush(BoardLineColor), 0, 0, bitmapTemp.Width / 2, bitmapTemp.Height / 2);
                graphicTemp.FillRectangle(new SolidBrush(BoardLineColor), bitmapTemp.Width / 2, bitmapTemp.Height / 2, bitmapTemp.Width / 2, bitmapTemp.Height / 2);
            }
            _BoardBackgroundBrush = new TextureBrush(bitmapTemp);
            bitmapTemp.Dispose();
        }
        #endregion RefreshBoardBrush
        /// <summary>
        /// Null only until the constructor calls RefreshBoardBrush. DrawBoardImage still has a
        /// separate branch for null.
        /// </summary>
        TextureBrush _BoardBackgroundBrush = null;

        /// <summary>
        /// 取得繪製完成的花布
        /// </summary>
        /// <returns></returns>
        public Bitmap GetBoardImage()
        {
            // Returns the bitmap from the last paint, or null before the first paint. The next
            // paint disposes it and makes a new one, so a caller that keeps the returned object
            // across a repaint is holding a disposed bitmap.
            return this._BoardImage;
        }

        private bool _StopInvalidate = false;
        /// <summary>
        /// While true, InvalidateOptimized does nothing, so a batch of changes causes no repaints.
        /// Setting it back to false asks for one repaint of the visible area.
        /// </summary>
        public bool StopInvalidate
        {
            get
            {
                return _StopInvalidate;
            }
            set
            {
                _StopInvalidate = value;
                if (!_StopInvalidate)
                    InvalidateOptimized(false);
            }
        }

        /// <summary>
        /// In this mode a left drag pans the control inside its parent instead of editing items.
        /// The setter resets the drag state and the cursor.
        /// </summary>
        private bool _ControlMovingMode = false;
        /// <summary>
        /// 是否使用移動介面控制項
        /// </summary>
        public bool ControlMovingMode
        {
            get { return _ControlMovingMode; }
            set
            {
                _ControlMovingMode = value;
                ControlMovingMouseDown = false;
                ControlMovingLocation = Point.Empty;
                this.Cursor = GetDefaultCursor();
            }
        }

        private bool _ControlMovingMouseDown = false;
        /// <summary>
        /// 正在進行移動介面控制項的MouseDown
        /// </summary>
        public bool ControlMovingMouseDown
        {
            get { return _ControlMovingMouseDown; }
            set { _ControlMovingMouseDown = value; }
        }

        /// <summary>
        /// Pointer position at the press, in control coordinates. Because the control moves along
        /// with the drag, the pointer stays near this point in control coordinates for the whole
        /// pan.
        /// </summary>
        private Point _ControlMovingLocation = Point.Empty;
        /// <summary>
        /// 記錄開始移動時的滑鼠位置
        /// </summary>
        public Point ControlMovingLocation
        {
            get { return _ControlMovingLocation; }
            set { _ControlMovingLocation = value; }
        }

        #endregion 屬性

        #region 函式
        private Cursor GetDefaultCursor()
        {
            // Pan mode shows SizeAll. Selection mode, and any creation type with no registered
            // cursor, show the default arrow.
            if (ControlMovingMode)
            {
                return Cursors.SizeAll;
            }
            else
            {
                switch (CursorSelection)
                {
                    case SelectionType.Selection:
                        break;
                    default:
                        if (_CursorCollection.ContainsKey(CursorSelection))
                            return _CursorCollection[CursorSelection];
                        else
                            return Cursors.Default;
                }//switch (CursorSelection)

                return Cursors.Default;
            }

        }

        #region AddUnit
        public void AddUnit(DrawItem pUnit, bool pPlaceCenter = true)
        {
            // With centring, the item's size is measured at the current scale and AreaX and AreaY
            // are set within the same scale scope, so that the item lands in the middle of the
            // control.
            if (pPlaceCenter)
            {
                using (pUnit.Scale(CanvasScale))
                {
                    pUnit.AreaX = (this.Width - pUnit.GetArea().Width) / 2;
                    pUnit.AreaY = (this.Height - pUnit.GetArea().Height) / 2;
                }
            }

            // Appended at the end, so the item paints above all existing ones and wins hit tests
            // over them.
            _UnitMasterCollection.Add(pUnit);
        }
        #endregion AddUnit

        /// <summary>
        /// Clears both lists but leaves the cached selection box as it is. It does not repaint or
        /// raise an event, and neither does RemoveUnit.
        /// </summary>
        public void RemoveAllUnit()
        {
            _UnitMasterCollection.Clear();
            _SelectedUnitMasterCollection.Clear();
        }

        public void RemoveUnit(DrawItem pUnit)
        {
            if (_UnitMasterCollection.Contains(pUnit))
                _UnitMasterCollection.Remove(pUnit);

            if (_SelectedUnitMasterCollection.Contains(pUnit))
                _SelectedUnitMasterCollection.Remove(pUnit);

        }

        public void RemoveSelectedUnit()
        {
            // Iterates a copy because RemoveUnit removes items from the selection list itself.
            _SelectedUnitMasterCollection.ToList().ForEach(_Unit =>
            {
                RemoveUnit(_Unit);
            });
        }

        public List<DrawItem> GetUnitCollection()
        {
            // Returns the same live list as DrawItems.
            return _UnitMasterCollection;
        }


        /// <summary>
        /// 電子花布的板畫
        /// </summary>
        private Bitmap _BoardImage = null;

        #region DrawBoardImage
        /// <summary>
        /// 畫花布
        /// </summary>
        /// <param name="pTargetGraphic">Graphic of the Drawing canvas</param>
        /// <param name="pBoardRect">背景的範圍</param>
        /// <returns></returns>
        private Graphics DrawBoardImage(Graphics pTargetGraphic, RectangleF pBoardRect)
        {
            // Disposes the previous paint's bitmap and creates one the size of the board
            // rectangle. The returned Graphics draws into that bitmap, and the caller disposes it
            // after drawing the items.
            if (_BoardImage != null)
                _BoardImage.Dispose();

            // Convert.ToInt32 rounds a float to the nearest integer. A 500 by 400 board at scale
            // 1.5 gives a 750 by 600 bitmap.
            _BoardImage = new Bitmap(Convert.ToInt32(pBoardRect.Width), Convert.ToInt32(pBoardRect.Height));

            Graphics g_Target = Graphics.FromImage(_BoardImage);

            // Only Design mode draws the shadow, the on-screen board fill and frame, and the
            // bitmap background. In every other mode nothing is drawn under the items here, and
            // the bitmap starts unfilled.
            if (CanvasMode == Mode.Design)
            {
                // The shadow is the board rectangle moved 3 pixels right and down and made 3
                // pixels larger. It is drawn first, so the board fill covers all of it except a
                // strip along the right and bottom edges.
                Rectangle _shadowRect = new Rectangle(Convert.ToInt32(pBoardRect.X) + 3, Convert.ToInt32(pBoardRect.Y + 3), Convert.ToInt32(pBoardRect.Width) + 3, Convert.ToInt32(pBoardRect.Height) + 3);
                DrawShadowImage(pTargetGraphic, _shadowRect, Color.Black, .1f);

                if (_BoardBackgroundBrush == null)
                {
                    // With no checker brush, the screen gets the solid Background.BackColor, and
                    // the bitmap gets white or BoardImageBackColor.
                    pTargetGraphic.FillRectangle(new SolidBrush(this.Background.BackColor), pBoardRect);

                    if (BoardImageDrawBackground)
                    {
                        if (BoardImageBackColor == Color.Empty)
                            g_Target.FillRectangle(new SolidBrush(Color.White), new RectangleF(0, 0, _BoardImage.Width, _BoardImage.Height));
                        else
                            g_Target.FillRectangle(new SolidBrush(BoardImageBackColor), new RectangleF(0, 0, _BoardImage.Width, _BoardImage.Height));
                    }
                }
                else
                {
                    // An unset or transparent board colour shows the checker pattern on screen.
                    // Any other colour is filled solid.
                    if (this.Background.BackColor == Color.Empty || this.Background.BackColor == Color.Transparent)
                    {
                        pTargetGraphic.FillRectangle(_BoardBackgroundBrush, pBoardRect);
                    }
                    else
                    {
                        pTargetGraphic.FillRectangle(new SolidBrush(this.Background.BackColor), pBoardRect);
                    }

                    if (BoardImageDrawBackground)
                    {
                        // The bitmap fill follows BoardImageBackColor, not Background.BackColor,
                        // so the exported image and the screen can show different backgrounds.
                        if (BoardImageBackColor == Color.Empty)
                            g_Target.FillRectangle(_BoardBackgroundBrush, new RectangleF(0, 0, _BoardImage.Width, _BoardImage.Height));
                        else
                            g_Target.FillRectangle(new SolidBrush(BoardImageBackColor), new RectangleF(0, 0, _BoardImage.Width, _BoardImage.Height));
                    }
                }
                pTargetGraphic.DrawRectangle(new Pen(BoardLineColor), pBoardRect.X, pBoardRect.Y, pBoardRect.Width, pBoardRect.Height);

            }//if (CanvasMode == Mode.Design)

            return g_Target;
        }//private Graphics DrawBoardImage(Graphics pTargetGraphic, RectangleF pBoardRect)
        #endregion DrawBoardImage


        /// <summary>
        /// Paints the board, then each visible item twice: onto the screen when it meets the
        /// visible region, and into the board bitmap at board-relative coordinates. After that it
        /// draws the selection box with its handles, the drag band, and a dashed frame for each
        /// item of a multi-selection, and finally raises PaintFinished.
        /// </summary>
        private void DrawCanvas_Paint(object sender, PaintEventArgs e)
        {
            // MaxCanvasSize is rebuilt from scratch on every paint. It holds the extent of all drawn
            // items together, measured from the board's top-left corner.
            MaxCanvasSize = SizeF.Empty;

            // High-quality interpolation and anti-aliasing smooth scaled item images and shape
            // edges.
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            Graphics TargetGraphic = e.Graphics;

            // The default is the whole control. When the control is larger than its parent in both
            // width and height, GetRedrawArea narrows it to the part showing through the parent,
            // so items off screen are not drawn to the screen.
            RectangleF _RedrawRect = GetRedrawArea(new RectangleF(0, 0, Width, Height));

            // The current clip is saved so it can be restored after the board-only clip below.
            Region _TargetGraphicClip = TargetGraphic.Clip;

            TargetGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            TargetGraphic.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            TargetGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // The board is centred in the control at BoardSize times the scale. A 500 by 400 board
            // at scale 1.0 in a 2504 by 1496 control sits at (1002, 548).
            RectangleF _BoardRect = new RectangleF((this.Width - BoardSize.Width * CanvasScale) / 2, (this.Height - BoardSize.Height * CanvasScale) / 2, BoardSize.Width * CanvasScale, BoardSize.Height * CanvasScale);

            Graphics _BoardTargetBitmapGraphic = DrawBoardImage(TargetGraphic, _BoardRect);

            // With the board alone shown, items are clipped to the board while they are drawn.
            if (ShowBoardOnly)
                TargetGraphic.IntersectClip(_BoardRect);

            // A first pass runs InitDraw on every item at the current scale, before any item is
            // drawn in the second pass.
            _UnitMasterCollection.ForEach(_Unit =>
            {
                using (_Unit.Scale(this.CanvasScale))
                    _Unit.InitDraw();
            });
            _UnitMasterCollection.ForEach(_Unit =>
            {
                using (_Unit.Scale(this.CanvasScale))
                {
                    // The Selected flag is synchronised from the selection list on every paint.
                    _Unit.Selected = _SelectedUnitMasterCollection.Contains(_Unit);

                    if (_Unit.Visible && _Unit.IsNoDraw() == false)
                    {
                        // Ungrouped items, and grouped items that are not in the middle of a
                        // resize, are drawn at their own area. A grouped item that is being
                        // resized goes to the else branch, which draws a grid preview of its
                        // group.
                        if (String.IsNullOrEmpty(_Unit.Group) || _Unit.Sizing == false)
                        {
                            //必須重繪到螢幕上的畫面，另外再畫到Board上
                            if (_RedrawRect.IntersectsWith(_Unit.Area))
                                _Unit.DrawImage(TargetGraphic);

                            // The board copy uses the scaled area shifted by the board origin, so
                            // the bitmap holds items in board coordinates. An item left of or
                            // above the board gets a negative position there and is cut off at the
                            // bitmap edge.
                            _Unit.DrawImage(_BoardTargetBitmapGraphic, new RectangleF(_Unit.GetArea().X - _BoardRect.X, _Unit.GetArea().Y - _BoardRect.Y, _Unit.GetArea().Width, _Unit.GetArea().Height));

                            // Grows the extent to the item's right and bottom measured from the
                            // board origin. An item whose Right is 1300 on a board starting at X
                            // 1002 raises the width to 298 if nothing so far reached further.
                            this.MaxCanvasSize = new SizeF(Math.Max(this.MaxCanvasSize.Width, _Unit.Area.Right - _BoardRect.X), Math.Max(this.MaxCanvasSize.Height, _Unit.Area.Bottom - _BoardRect.Y));
                        }
                        else if (String.IsNullOrEmpty(_Unit.Group) == false && _Unit.Sizing == true)
                        {

                            int _RowCount = 0;
                            int _ColCount = 0;
                            // GetGroupRect gives the bounding box of the selected group members
                            // and the number of distinct row tops and column lefts. Those counts
                            // size the preview cells.
                            RectangleF _GroupRect = GetGroupRect(_Unit, ref _RowCount, ref _ColCount);

                            // A 300 by 200 group box with 3 columns and 2 rows gives preview cells
                            // of 100 by 100.
                            float _UnitWidth = _GroupRect.Width / _ColCount;
                            float _UnitHeight = _GroupRect.Height / _RowCount;
                            float _NewX = _GroupRect.Left;
                            float _NewY = _GroupRect.Top;

                            // Selected members of the same group, compared without case and
                            // ordered by GroupIndex, fill the cells row by row.
                            var _ColUnit = _SelectedUnitMasterCollection.Where(_UnitItem => String.Compare(_Unit.Group, _UnitItem.Group, true) == 0)
                               .OrderBy(_UnitItem => _UnitItem.GroupIndex);

                            List<DrawItem> _GroupUnitCollection = _ColUnit.ToList();
                            if (_GroupUnitCollection.Count > 0)
                            {
                                int _UnitIndex = 0;
                                for (int _RowIndex = 0; _RowIndex < _RowCount; _RowIndex++)
                                {
                                    _NewX = _GroupRect.Left;
                                    for (int _ColIndex = 0; _ColIndex < _ColCount; _ColIndex++)
                                    {
                                        // When there are more cells than members, the remaining
                                        // cells stay empty.
                                        if (_UnitIndex < _GroupUnitCollection.Count)
                                        {
                                            // The preview is drawn only on screen. It does not go
                                            // into the board bitmap or into MaxCanvasSize.
                                            _GroupUnitCollection[_UnitIndex].DrawImage(TargetGraphic, new RectangleF(_NewX, _NewY, _UnitWidth, _UnitHeight));

                                            _UnitIndex++;
                                        }

                                        _NewX += _UnitWidth;
                                    }//for (Int32 _ColIndex = 0; _ColIndex < _ColCount; _ColIndex++)
                                    _NewY += _UnitHeight;
                                }//for (Int32 _RowIndex = 0; _RowIndex < _RowCount; _RowIndex++)



                            }//if (_GroupUnitCollection.Count > 0)
                        }
                    }
                }
            });

            // Disposes only the Graphics over the board bitmap. The bitmap itself stays in
            // _BoardImage for GetBoardImage.
            _BoardTargetBitmapGraphic.Dispose();

            if (ShowBoardOnly)
                TargetGraphic.Clip = _TargetGraphicClip;

            //有作選取動作時框線(選單筆或多筆)
            if (_SelectedArea != Rectangle.Empty)
            {
                // The selection box is drawn as a dotted 2-pixel green frame.
                Pen _Pen = new Pen(Color.LightGreen, 2);
                _Pen.DashStyle = DashStyle.Dot;

                TargetGraphic.DrawRectangle(_Pen, _SelectedArea.X, _SelectedArea.Y, _SelectedArea.Width, _SelectedArea.Height);
                // The handles come from the same GenerateNodes call that GetNodeDirection uses, so
                // what is drawn matches what can be grabbed.
                GenerateNodes(_SelectedArea).Values.ToList().ForEach(_Rect =>
                {
                    TargetGraphic.FillRectangle(new SolidBrush(Color.LawnGreen), _Rect);
                    TargetGraphic.DrawRectangle(new Pen(Color.Green), _Rect.X, _Rect.Y, _Rect.Width, _Rect.Height);
                });
            }//if (_SelectedArea != Rectangle.Empty)

            //按著滑鼠左鍵畫區域時，顯示該區域的範圍
            if (_MouseDown && _DownPointRect != Rectangle.Empty)
            {
                // The rubber band is drawn as a 1-pixel dashed grey frame, only while the mouse is
                // held.
                Pen _Pen = new Pen(Color.DarkGray, 1);
                _Pen.DashStyle = DashStyle.Dash;

                TargetGraphic.DrawRectangle(_Pen, _DownPointRect.X, _DownPointRect.Y, _DownPointRect.Width, _DownPointRect.Height);
            }//if (_MouseDown && _DownPointRect != Rectangle.Empty)

            // With two or more items selected, each one also gets its own dashed frame at its
            // scaled area. A _GapSize of 0 puts the frame exactly on the area.
            if (_SelectedUnitMasterCollection.Count > 1)
            {
                _SelectedUnitMasterCollection.ForEach(_Unit =>
                {
                    int _GapSize = 0;
                    Pen _Pen = new Pen(Color.FromArgb(102, 102, 102), 1);
                    // The dash pattern is 5 units drawn and 10 skipped, in multiples of the pen
                    // width.
                    _Pen.DashPattern = new float[2] { 5, 10 };
                    using (_Unit.Scale(this.CanvasScale))
                        TargetGraphic.DrawRectangle(_Pen, _Unit.GetArea().X - _GapSize, _Unit.GetArea().Y - _GapSize, _Unit.GetArea().Width + _GapSize * 2, _Unit.GetArea().Height + _GapSize * 2);
                });
            }//if (_SelectedUnitMasterCollection.Count > 1)
            // Raised after every paint, including the partial repaints asked for by
            // InvalidateOptimized.
            PaintFinished.Invoke(this, new EventArgs());
        }//private void DrawCanvas_Paint(object sender, PaintEventArgs e)

        #region GenerateNodes
        /// <summary>
        /// 產生四個角落與四邊中心的轉換點
        /// </summary>
        /// <param name="pArea"></param>
        /// <returns></returns>
        private Dictionary<Direction, RectangleF> GenerateNodes(RectangleF pArea)
        {
            // Each handle is a 6 by 6 square inside the box. Corner handles sit flush in their
            // corners, and edge handles are centred on their side. For a box at (10, 10) of 100 by
            // 50, Top is at (57, 10) and Right is at (104, 32).
            int _NodeSize = 6;
            Dictionary<Direction, RectangleF> _Collection = new Dictionary<Direction, RectangleF>();

            _Collection[Direction.Top] = new RectangleF(pArea.X + (pArea.Width - _NodeSize) / 2, pArea.Y, _NodeSize, _NodeSize);
            _Collection[Direction.Bottom] = new RectangleF(pArea.X + (pArea.Width - _NodeSize) / 2, pArea.Y + pArea.Height - _NodeSize, _NodeSize, _NodeSize);
            _Collection[Direction.Left] = new RectangleF(pArea.X, pArea.Y + (pArea.Height - _NodeSize) / 2, _NodeSize, _NodeSize);
            _Collection[Direction.Right] = new RectangleF(pArea.X + pArea.Width - _NodeSize, pArea.Y + (pArea.Height - _NodeSize) / 2, _NodeSize, _NodeSize);

            _Collection[Direction.TopLeft] = new RectangleF(pArea.X, pArea.Y, _NodeSize, _NodeSize);
            _Collection[Direction.BottomLeft] = new RectangleF(pArea.X, pArea.Y + pArea.Height - _NodeSize, _NodeSize, _NodeSize);
            _Collection[Direction.TopRight] = new RectangleF(pArea.X + pArea.Width - _NodeSize, pArea.Y, _NodeSize, _NodeSize);
            _Collection[Direction.BottomRight] = new RectangleF(pArea.X + pArea.Width - _NodeSize, pArea.Y + pArea.Height - _NodeSize, _NodeSize, _NodeSize);
            return _Collection;
        }//private Dictionary<Direction, RectangleF> GenerateNodes(RectangleF pArea)
        #endregion GenerateNodes


        /// <summary>
        /// 取得所有已選取的物件
        /// </summary>
        /// <returns></returns>
        public List<DrawItem> GetSelectedUnit()
        {
            // Returns a shallow copy of the selection list, so the caller can iterate it while the
            // canvas changes the selection.
            return _SelectedUnitMasterCollection.ToList();
        }

        /// <summary>
        /// Returns the selection in drawing order, the order of each item's position in DrawItems.
        /// The items are keyed by their index as text, and the keys are parsed back with int.Parse
        /// for sorting, so 10 sorts after 9 and not after 1.
        /// </summary>
        public List<DrawItem> GetSortedSelectedUnit()
        {
            //目前使用者選取的element，依照elementCollection中的順序重新輸出
            Dictionary<String, DrawItem> _SortedSelectedList = new Dictionary<String, DrawItem>();
            _SelectedUnitMasterCollection.ForEach(_Unit =>
            {
                Int32 _Index = _UnitMasterCollection.IndexOf(_Unit);
                _SortedSelectedList[_Index.ToString()] = _Unit;
            });
            var _NewSelectedList =
                from _Unit in _SortedSelectedList
                orderby int.Parse(_Unit.Key)
                select _Unit.Value;
            return _NewSelectedList.ToList<DrawItem>();
        }


        /// <summary>
        /// 透過滑鼠左鍵選取物件
        /// </summary>
        /// <returns></returns>
        public DrawItem GetHitTest(Point pPoint)
        {
            //目前所選取到的元件
            RectangleF _MouseOverCheckArea = new RectangleF(pPoint.X, pPoint.Y, 1, 1);

            // Scans a reversed copy so the item drawn last, which is on top, is found first.
            // Returns null when no scaled area meets the 1 by 1 square at the point.
            List<DrawItem> _Items = _UnitMasterCollection.ToList();
            _Items.Reverse();

            foreach (DrawItem _Unit in _Items)
            {
                using (_Unit.Scale(this.CanvasScale))
                {
                    if (_MouseOverCheckArea.IntersectsWith(_Unit.GetArea()))
                    {
                        return _Unit;
                    }
                }
            }

            return null;
        }//public DrawItem GetHitTest(Point pPoint)


        #region GetNodeDirection
        /// <summary>
        /// 取得目前滑鼠所在位置是否可改變大小
        /// </summary>
        private Direction GetNodeDirection(PointF pPoint)
        {
            // Returns the handle whose square meets the pointer's 1 by 1 square, or None when
            // nothing is selected or no handle is hit. Where handles overlap, as on a very small
            // box, the first match in dictionary enumeration wins.
            Direction _Direction = Direction.None;
            if (_SelectedArea != Rectangle.Empty)
            {
                RectangleF _MouseOverCheckArea = new RectangleF(pPoint.X, pPoint.Y, 1, 1);
                Dictionary<Direction, RectangleF> _Collection = GenerateNodes(_SelectedArea);
                foreach (Direction _D in _Collection.Keys.ToList())
                {
                    if (_MouseOverCheckArea.IntersectsWith(_Collection[_D]))
                    {
                        _Direction = _D;
                        break;
                    }//if (_MouseOverCheckArea.IntersectsWith(_Collection[_D]))
                }//foreach (Direction _D in _Collection.Keys)
            }//if (_SelectedArea != Rectangle.Empty)

            return _Direction;
        }//private Direction GetNodeDirection(PointF pPoint)
        #endregion GetNodeDirection

        #region ChangeDirectionCursor
        private void ChangeDirectionCursor(Direction pDirection)
        {
            // The cursor is reset to the default first, so None and Center leave the mode's
            // cursor. Pan mode keeps SizeAll whatever handle is under the pointer.
            this.Cursor = GetDefaultCursor();

            if (ControlMovingMode)
                return;

            switch (pDirection)
            {
                case Direction.None:
                    break;
                case Direction.Left:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case Direction.Right:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case Direction.Top:
                    this.Cursor = Cursors.SizeNS;
                    break;
                case Direction.Bottom:
                    this.Cursor = Cursors.SizeNS;
                    break;
                // Diagonal cursors pair opposite corners: TopLeft and BottomRight use NWSE, and
                // TopRight and BottomLeft use NESW.
                case Direction.TopLeft:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case Direction.TopRight:
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case Direction.BottomLeft:
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case Direction.BottomRight:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case Direction.Center:
                    break;
                default:
                    break;
            }
        }//private void ChangeDirectionCursor(Direction pDirection)
        #endregion ChangeDirectionCursor

        #region ResizeNode
        /// <summary>
        /// 變動一個物件的範圍(圖形形狀)
        /// </summary>
        /// <param name="pDirection"></param>
        /// <param name="pArea">item原本的大小</param>
        /// <param name="pNewPoint">拖曳的位置</param>
        /// <returns></returns>
        private RectangleF ResizeNode(Direction pDirection, RectangleF pArea, PointF pNewPoint, SizeF pMinSize, ref bool pMinWidth, ref bool pMinHeight)
        {
            // Moves the edges named by pDirection to the pointer and leaves the others where they
            // are. _ReWidth and _ReHeight are the pointer's offset from the original left and top.
            // Dragging Left on an item at X 100, width 50, to X 90 gives -10, so the width becomes
            // 60 and X becomes 90. Dragging Right to X 180 gives a width of 80.
            RectangleF _Area = pArea;

            //假設大小改為滑鼠位置大小
            float _ReWidth = pNewPoint.X - _Area.X;
            float _ReHeight = pNewPoint.Y - _Area.Y;

            switch (pDirection)
            {
                case Direction.None:
                    break;
                case Direction.Left:
                    _Area.Width -= _ReWidth;
                    _Area.X += _ReWidth;
                    break;
                case Direction.Right:
                    _Area.Width = _ReWidth;
                    break;
                case Direction.Top:
                    _Area.Height -= _ReHeight;
                    _Area.Y += _ReHeight;
                    break;
                case Direction.Bottom:
                    _Area.Height = _ReHeight;
                    break;
                case Direction.TopLeft:
                    _Area.Width -= _ReWidth;
                    _Area.Height -= _ReHeight;
                    _Area.Y += _ReHeight;
                    _Area.X += _ReWidth;
                    break;
                case Direction.TopRight:
                    _Area.Width = _ReWidth;
                    _Area.Height -= _ReHeight;
                    _Area.Y += _ReHeight;
                    break;
                case Direction.BottomLeft:
                    _Area.Width -= _ReWidth;
                    _Area.Height = _ReHeight;
                    _Area.X += _ReWidth;
                    break;
                case Direction.BottomRight:
                    _Area.Width = _ReWidth;
                    _Area.Height = _ReHeight;
                    break;
                case Direction.Center:
                    break;
                default:
                    break;
            }

            // A zero minimum size, as ChangeNodeSize passes for grouped items, skips the clamp.
            // When a side ends up too small, the far edge is held: if the top moved, Y is set to
            // Bottom minus the minimum. Dragging Top of a 50-high item at Y 100 to Y 145 gives a
            // height of 5, and with a minimum of 10, Y becomes 140. The ref flags are only ever
            // set to true here, so callers start them at false.
            if (pMinSize != Size.Empty)
            {
                if (_Area.Height < pMinSize.Height)
                {
                    if (_Area.Y != pArea.Y)
                        _Area.Y = _Area.Bottom - pMinSize.Height;

                    _Area.Height = pMinSize.Height;

                    pMinHeight = true;
                }
                if (_Area.Width < pMinSize.Width)
                {
                    if (_Area.X != pArea.X)
                        _Area.X = _Area.Right - pMinSize.Width;

                    _Area.Width = pMinSize.Width;

                    pMinWidth = true;
                }
            }

            return _Area;
        }//private RectangleF ResizeNode(Direction pDirection, RectangleF pArea, PointF pNewPoint)
        #endregion ResizeNode


        public void RefreshSelectedArea()
        {
            // Recomputes the box from the current selection at the current scale and repaints.
            // Call it after any change to the selection or to item areas, or the handles will be
            // drawn and hit-tested in the old place.
            _SelectedArea = GetSelectedAreaRect(_SelectedUnitMasterCollection);
            InvalidateOptimized();
        }

        public RectangleF GetSelectedArea()
        {
            // Returns the cached box, which stays stale until RefreshSelectedArea runs again.
            return _SelectedArea;
        }


        #region GetSelectedAreaRect
        /// <summary>
        /// 取得一個集合中所有element所產生的範圍
        /// </summary>
        private RectangleF GetSelectedAreaRect(List<DrawItem> pCollection)
        {
            // Unites the scaled areas, starting from the first item, and then grows the result by
            // _SelectGapSize on every side. Items spanning 10 to 110 across and 20 to 70 down give
            // (8, 18, 104, 54). An empty list gives Empty.
            RectangleF _Result = RectangleF.Empty;
            if (pCollection.Count > 0)
            {
                using (pCollection[0].Scale(CanvasScale))
                {
                    PointF _StartPoint = new PointF(pCollection[0].GetArea().X, pCollection[0].GetArea().Y);
                    PointF _EndPoint = new PointF(pCollection[0].GetArea().Right, pCollection[0].GetArea().Bottom);
                    pCollection.ForEach(_Unit =>
                    {
                        using (_Unit.Scale(CanvasScale))
                        {
                            _StartPoint.X = Math.Min(_StartPoint.X, _Unit.GetArea().X);
                            _StartPoint.Y = Math.Min(_StartPoint.Y, _Unit.GetArea().Y);
                            _EndPoint.X = Math.Max(_EndPoint.X, _Unit.GetArea().Right);
                            _EndPoint.Y = Math.Max(_EndPoint.Y, _Unit.GetArea().Bottom);
                        }
                    });

                    _Result = new RectangleF(_StartPoint.X, _StartPoint.Y, _EndPoint.X - _StartPoint.X, _EndPoint.Y - _StartPoint.Y);

                    _Result.X -= _SelectGapSize;
                    _Result.Y -= _SelectGapSize;
                    _Result.Width += _SelectGapSize * 2;
                    _Result.Height += _SelectGapSize * 2;
                }
            }
            else
            {
                _Result = RectangleF.Empty;
            }
            return _Result;

        }//private RectangleF GetSelectedAreaRect(List<DrawItem> pCollection)
        #endregion GetSelectedAreaRect

        private void ClearMoveAction()
        {
            // Ends a mouse gesture. _SizingDirection, _DownPoint and _DownPointRect keep their
            // values, but each of them is reset by the next press or move before it is read again.
            _MouseDown = false;
            _Sizing = false;
            _DownSelecting = false;

            //通知畫面做畫面更新
            InvalidateOptimized();
        }//private void ClearMoveAction()


        /// <summary>
        /// 取消介面控制項拖動事件
        /// </summary>
        public void CancelControlMoving()
        {
            // Going through the ControlMovingMode setter also restores the default cursor.
            ControlMovingMode = false;
            ControlMovingMouseDown = false;
            ControlMovingLocation = Point.Empty;
        }

        /// <summary>
        /// mouse down(DrawCanvas)
        /// </summary>
        private void DrawCanvas_MouseDown(object sender, MouseEventArgs e)
        {
            // The checks run in this order. Readonly ignores the press, and Click mode only
            // reports a clickable hit. Pan mode records the grab point. Otherwise a handle hit
            // starts a resize, a press on a member of a multi-selection keeps the selection for
            // dragging (with Ctrl it removes the member), and anything else reselects the topmost
            // item under the pointer or starts a band.
            RectangleF _MouseOverCheckArea = new RectangleF(e.X, e.Y, 1, 1);

            if (CanvasMode == Mode.Readonly)
                return;
            if (CanvasMode == Mode.Click)
            {
                DrawItem _Unit = GetHitTest(e.Location);
                if (_Unit != null)
                    if (_Unit.AllowClick)
                        ItemSelected.Invoke(this, new ItemSelectedArgs(_Unit, e));
            }
            else
            {
                if (ControlMovingMode)
                {
                    ControlMovingMouseDown = true;
                    ControlMovingLocation = e.Location;
                }
                else
                {
                    //畫布必須要取得focus後才能使用keyboard功能
                    this.Focus();

                    // The state of the previous gesture is reset on every press, before this press
                    // decides what it does.
                    _DownSelecting = false;
                    _Sizing = false;
                    _SizingDirection = Direction.None;

                    _MouseDown = true;
                    _DownPoint = e.Location;

                    // Handles are checked first, so a press on a handle resizes even when another
                    // item lies under it. Returning here keeps the selection and raises no
                    // UnitSelected.
                    if (_SelectedArea != Rectangle.Empty)
                    {
                        Direction _Direction = GetNodeDirection(e.Location);
                        if (_Direction != Direction.None)
                        {
                            _Sizing = true;
                            _SizingDirection = _Direction;
                            return;
                        }
                    }

                    // A press on any member of a multi-selection keeps the whole selection, so
                    // MouseMove drags all of it. _HitCount is taken before the Ctrl removal below.
                    if (_SelectedUnitMasterCollection.Count >= 2)
                    {
                        int _HitCount = 0;
                        foreach (DrawItem _Unit in _SelectedUnitMasterCollection)
                        {
                            using (_Unit.Scale(this.CanvasScale))
                            {
                                if (_MouseOverCheckArea.IntersectsWith(_Unit.GetArea()))
                                    _HitCount++;
                            }
                        }
                        // Ctrl on a member removes only the first member hit. The loop breaks
                        // right after Remove, so the list is not enumerated after it changes.
                        // Because _HitCount was counted earlier, the handler still returns instead
                        // of reselecting.
                        if (_SelectedUnitMasterCollection.Count >= 2 && Control.ModifierKeys == Keys.Control)
                        {
                            foreach (DrawItem _Unit in _SelectedUnitMasterCollection)
                            {
                                using (_Unit.Scale(this.CanvasScale))
                                {
                                    if (_MouseOverCheckArea.IntersectsWith(_Unit.GetArea()))
                                    {
                                        _SelectedUnitMasterCollection.Remove(_Unit);
                                        RefreshSelectedArea();
                                        break;
                                    }
                                }
                            }
                        }

                        if (_HitCount > 0)
                            return;
                    }

                    // Without Ctrl the selection is replaced. With Ctrl the topmost hit is added
                    // to it.
                    if (Control.ModifierKeys != Keys.Control)
                        _SelectedUnitMasterCollection.Clear();

                    List<DrawItem> _RevUnitMasterCollection = _UnitMasterCollection.ToList();
                    _RevUnitMasterCollection.Reverse();
                    // Scans a reversed copy so the topmost item is picked. SelectUnitGroup then
                    // adds every other item that has its group name.
                    foreach (DrawItem _Unit in _RevUnitMasterCollection)
                    {
                        using (_Unit.Scale(this.CanvasScale))
                        {
                            if (_MouseOverCheckArea.IntersectsWith(_Unit.GetArea()))
                            {
                                if (!_SelectedUnitMasterCollection.Contains(_Unit))
                                    _SelectedUnitMasterCollection.Add(_Unit);

                                SelectUnitGroup(_Unit);

                                break;
                            }
                        }
                    }//foreach (DrawItem _Unit in _RevUnitMasterCollection)
                    RefreshSelectedArea();

                    // A band starts only when the selection ends up empty. A Ctrl press on empty
                    // space while items are selected keeps them, and the drag then moves them.
                    if (_SelectedUnitMasterCollection.Count <= 0)
                        _DownSelecting = true;

                    UnitSelected.Invoke(this, new EventArgs());
                }
            }//if (CanvasMode == Mode.Click)
        }//private void DrawCanvas_MouseDown(object sender, MouseEventArgs e)

        /// <summary>
        /// Adds to the selection, or with pDeselect removes from it, every other item whose group
        /// name matches pUnit's without regard to case. pUnit itself is left to the caller, and an
        /// item without a group name returns at once.
        /// </summary>
        private void SelectUnitGroup(DrawItem pUnit, bool pDeselect = false)
        {
            if (String.IsNullOrEmpty(pUnit.Group))
                return;
            if (!pDeselect)
            {
                // Items already selected are filtered out, so AddRange creates no duplicates.
                var _SameGroup = _UnitMasterCollection.Where(_Unit => String.Compare(pUnit.Group, _Unit.Group, true) == 0 && _Unit != pUnit && !_SelectedUnitMasterCollection.Contains(_Unit));
                if (_SameGroup.Count() > 0)
                {
                    _SelectedUnitMasterCollection.AddRange(_SameGroup.ToList());
                }//if (_SameGroup.Count() > 0)
            }
            else
            {
                //反選的做法
                var _SameDeselect = _UnitMasterCollection.Where(_Unit => String.Compare(pUnit.Group, _Unit.Group, true) == 0 && _Unit != pUnit && _SelectedUnitMasterCollection.Contains(_Unit));
                if (_SameDeselect.Count() > 0)
                {
                    // ToList materialises the query before anything is removed, because the query
                    // reads the very list being changed.
                    _SameDeselect.ToList().ForEach(_Unit =>
                    {
                        _SelectedUnitMasterCollection.Remove(_Unit);

                    });
                }//if (_SameDeselect.Count() > 0)
            }
        }
        #region DrawCanvas_MouseUp

        /// <summary>
        /// drop
        /// </summary>
        private void DrawCanvas_MouseUp(object sender, MouseEventArgs e)
        {
            // Pan mode only ends the drag. Otherwise a band drawn with a creation type creates
            // items, a resize lays the group grids out again and reports the size change, a move
            // reports the location change, and the gesture state is cleared.
            if (ControlMovingMode)
            {
                ControlMovingMouseDown = false;
            }
            else
            {
                //If a new item is creating then create
                if (_DownSelecting && CursorSelection != SelectionType.Selection)
                {
                    // Items created here are not added to the selection, since band selection runs
                    // only when CursorSelection is Selection.
                    CreateUnitFromSelectedArea();
                }
                else if (_Sizing)
                {
                    // ResizeGroup snaps each resized group back into an even grid that fills its
                    // new box. The selection box is then recomputed from the new areas.
                    ResizeGroup();

                    RefreshSelectedArea();

                    ItemSizeChanged.Invoke(this, new EventArgs());
                }

                // MouseMove sets the flag on any drag of the selection and it is cleared here, so
                // ItemLocationChanged fires once per drag and not once per move event.
                if (_ItemMoved)
                {
                    _ItemMoved = false;
                    ItemLocationChanged.Invoke(this, new EventArgs());
                }

                ClearMoveAction();

                // Raised on every mouse up in an editing mode, even when nothing changed.
                UnitSelected.Invoke(this, new EventArgs());
            }
        }
        #endregion DrawCanvas_MouseUp


        private void CreateUnitFromSelectedArea()
        {
            // Works on a local copy of the band so the minimum-size clamp does not alter the
            // field. A band with zero width or height creates nothing, but UnitCountChanged is
            // still raised.
            RectangleF _DownPointRect = this._DownPointRect;

            if (_DownPointRect.Width > 0 && _DownPointRect.Height > 0)
            {
                if (UnitCreateType == CreateType.Single)
                {
                    // Single creation: a side at or below UnitMinSize is raised to it. With the
                    // default 10 by 10 minimum, a 4 by 30 band makes a 10 by 30 item.
                    if (_DownPointRect.Width <= UnitMinSize.Width)
                        _DownPointRect.Width = UnitMinSize.Width;

                    if (_DownPointRect.Height <= UnitMinSize.Height)
                        _DownPointRect.Height = UnitMinSize.Height;

                    AddUnitFromArea(_DownPointRect, "", -1);
                }//if (UnitCreateType == CreateType.Single)
                else if (UnitCreateType == CreateType.Grid)
                {
                    //繪製多個物件
                    float _UnitWidth = _DownPointRect.Width / GridColumnRowCount.ColumnCount;
                    // Cell sizes split the band evenly. A 250 by 100 band with 5 columns and 5
                    // rows gives cells of 50 by 20.
                    float _UnitHeight = _DownPointRect.Height / GridColumnRowCount.RowCount;

                    //目前的y座標
                    float _NewY = _DownPointRect.Y;
                    //目前的x座標
                    float _NewX = _DownPointRect.X;


                    //判斷物件大小
                    if (_UnitWidth <= UnitMinSize.Width)
                        _UnitWidth = UnitMinSize.Width;
                    // Cells at or below the minimum are enlarged, and because the loops step by
                    // the cell size, the grid then spills past the band. A 30-wide band with 5
                    // columns gives 6-wide cells, which are raised to 10 and span 50.
                    if (_UnitHeight <= UnitMinSize.Height)
                        _UnitHeight = UnitMinSize.Height;


                    // All cells share the current _GroupIndex as their group name and get a
                    // GroupIndex of 1, 2, 3 and so on in row-major order. ResizeGroup and the
                    // paint preview rely on that order. _GroupIndex then moves on, so the next
                    // grid forms a separate group.
                    Int32 _NewGroupIndex = _GroupIndex;
                    int _UnitIndex = 1;

                    for (Int32 _RowIndex = 0; _RowIndex < GridColumnRowCount.RowCount; _RowIndex++)
                    {
                        _NewX = _DownPointRect.Left;
                        for (Int32 _ColIndex = 0; _ColIndex < GridColumnRowCount.ColumnCount; _ColIndex++)
                        {
                            AddUnitFromArea(new RectangleF(_NewX, _NewY, _UnitWidth, _UnitHeight), _NewGroupIndex.ToString(), _UnitIndex++);
                            _NewX += _UnitWidth;
                        }//for (Int32 _ColIndex = 0; _ColIndex < GridColumnRowCount.ColumnCount; _ColIndex++)
                        _NewY += _UnitHeight;
                    }//for (Int32 _RowIndex = 0; _RowIndex < GridColumnRowCount.RowCount; _RowIndex++)

                    _GroupIndex++;
                }//else if (UnitCreateType == CreateType.Grid)
            }//if (_DownPointRect.Width > 0 && _DownPointRect.Height > 0)
            UnitCountChanged.Invoke(this, new EventArgs());
        }//private void CreateUnitFromSelectedArea()

        /// <summary>
        /// 以拖曳的範圍新增物件: the band is in screen pixels at CanvasScale, the item keeps it
        /// unscaled, and with no picture it shows as its box.
        /// </summary>
        private void AddUnitFromArea(RectangleF pArea, string pGroup, int pGroupIndex)
        {
            DrawItem _Unit = new DrawItem();
            _Unit.Area = new RectangleF(pArea.X / CanvasScale, pArea.Y / CanvasScale, pArea.Width / CanvasScale, pArea.Height / CanvasScale);
            _Unit.Group = pGroup;
            _Unit.GroupIndex = pGroupIndex;
            _Unit.ShowBorder = true;
            // Added without centring, so the item stays where the band was drawn.
            AddUnit(_Unit, false);
        }


        /// <summary>
        /// 檢查畫布的移動是否超出邊界
        /// </summary>
        /// <param name="pPoint"></param>
        /// <returns></returns>
        public Point CheckCanvasLocation(Point pPoint)
        {
            // Needs a parent. When the control is larger than the parent's client area, this keeps
            // any gap from opening at an edge: X and Y are at most 0, and the right and bottom
            // edges reach at least the client edge. A 2504-wide control in a 1000-wide client may
            // sit anywhere from X -1504 to 0.
            Rectangle _ClientRect = this.Parent.ClientRectangle;
            if (pPoint.X > 0)
                pPoint.X = 0;
            if (pPoint.Y > 0)
                pPoint.Y = 0;
            if ((this.Width + pPoint.X) < _ClientRect.Right)
                pPoint.X = _ClientRect.Width - this.Width;
            if ((this.Height + pPoint.Y) < _ClientRect.Bottom)
                pPoint.Y = _ClientRect.Height - this.Height;
            // Centring comes last, so on an axis where the control is smaller than the client area
            // it overrides the edge limits above.
            if (this.Width < _ClientRect.Width)
            {
                pPoint.X = (_ClientRect.Width - this.Width) / 2;
            }
            if (this.Height < _ClientRect.Height)
            {
                pPoint.Y = (_ClientRect.Height - this.Height) / 2;
            }
            return pPoint;
        }


        bool _ItemMoved = false;

        #region DrawCanvas_MouseMove
        /// <summary>
        /// DrawCanvas mouse move
        /// </summary>
        private void DrawCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor is reset on each move before any branch below changes it, so a cursor
            // from a finished gesture does not linger.
            Cursor = GetDefaultCursor();
            if (ControlMovingMode && ControlMovingMouseDown)
            {
                // Panning subtracts the pointer's offset from the grab point from the location. A
                // grab at (100, 100) with the pointer now at (110, 95) moves the control by (+10,
                // -5), which brings the pointer back over the grab point in control coordinates.
                Point moveLocation = new Point(this.Location.X - (ControlMovingLocation.X - e.Location.X), this.Location.Y - (ControlMovingLocation.Y - e.Location.Y));

                this.Location = CheckCanvasLocation(moveLocation);
            }
            else
            {


                // Cleared on every move, so the band exists only while _DownSelecting holds.
                _DownPointRect = Rectangle.Empty;

                if (_DownSelecting)
                {

                    // Normalises the band from the press point to the pointer, whatever the drag
                    // direction. A press at (50, 80) with the pointer at (20, 100) gives (20, 80)
                    // with a size of 30 by 20.
                    _DownPointRect = new RectangleF(0, 0, Math.Abs(e.Location.X - _DownPoint.X), Math.Abs(e.Location.Y - _DownPoint.Y));

                    if (e.Location.X > _DownPoint.X)
                        _DownPointRect.X = _DownPoint.X;
                    else
                        _DownPointRect.X = e.Location.X;

                    if (e.Location.Y > _DownPoint.Y)
                        _DownPointRect.Y = _DownPoint.Y;
                    else
                        _DownPointRect.Y = e.Location.Y;

                    // In selection mode the band selection is rebuilt on every move. Items meeting
                    // the band are added together with their group, and items that no longer meet
                    // it are dropped. A grouped item is dropped only when no selected member of
                    // its group still meets the band, and then its whole group is deselected.
                    if (CursorSelection == SelectionType.Selection)
                    {
                        _UnitMasterCollection.ForEach(_Unit =>
                        {
                            using (_Unit.Scale(this.CanvasScale))
                            {
                                if (_Unit.GetArea().IntersectsWith(_DownPointRect))
                                {
                                    if (!_SelectedUnitMasterCollection.Contains(_Unit))
                                    {
                                        _SelectedUnitMasterCollection.Add(_Unit);
                                    }

                                    SelectUnitGroup(_Unit);
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(_Unit.Group))
                                    {
                                        var _GroupIntersectionUnit = _SelectedUnitMasterCollection.Where(_GroupUnit => String.Compare(_Unit.Group, _GroupUnit.Group, true) == 0 && _GroupUnit.Area.IntersectsWith(_DownPointRect));
                                        if (_GroupIntersectionUnit.Count() <= 0)
                                        {
                                            if (_SelectedUnitMasterCollection.Contains(_Unit))
                                                _SelectedUnitMasterCollection.Remove(_Unit);
                                            SelectUnitGroup(_Unit, true);
                                        }

                                    }
                                    else
                                    {
                                        if (_SelectedUnitMasterCollection.Contains(_Unit))
                                            _SelectedUnitMasterCollection.Remove(_Unit);
                                    }
                                }
                            }
                        });
                    }

                    RefreshSelectedArea();

                    InvalidateOptimized();
                    UnitSelected.Invoke(this, new EventArgs());
                }
                else if (_MouseDown && _SelectedUnitMasterCollection.Count > 0)
                {
                    // The offset is measured since the previous move event, because _DownPoint
                    // moves to the pointer at the end of this branch. Going from (100, 100) to
                    // (104, 97) moves every selected item by (4, -3).
                    PointF _NewPoint = new PointF(e.X - _DownPoint.X, e.Y - _DownPoint.Y);

                    PointF _CurrentPoint = e.Location;
                    //移動大小
                    if (_Sizing == false)
                    {
                        {
                            // Each item's scaled area is shifted and written back inside the same
                            // Scale scope, the same way MoveNode and ChangeNodeSize write areas.
                            _SelectedUnitMasterCollection.ForEach(_Unit =>
                            {
                                using (_Unit.Scale(this.CanvasScale))
                                {
                                    RectangleF _NewUnitArea = _Unit.GetArea();
                                    _NewUnitArea.X += _NewPoint.X;
                                    _NewUnitArea.Y += _NewPoint.Y;
                                    _Unit.Area = _NewUnitArea;
                                }
                            });
                        }
                        this._ItemMoved = true;

                    }//if (_Sizing == false)
                    else
                    {
                        ChangeDirectionCursor(_SizingDirection);

                        // ChangeNodeSize returns the pointer unchanged, so _DownPoint keeps
                        // following the pointer during a resize too.
                        _CurrentPoint = ChangeNodeSize(_SizingDirection, _CurrentPoint);
                    }//if (_Sizing == false)

                    RefreshSelectedArea();

                    _DownPoint = _CurrentPoint;

                    UnitSelected.Invoke(this, new EventArgs());
                }//if (_MouseDown == true)
                else if (!_MouseDown && _SelectedUnitMasterCollection.Count > 0)
                {
                    // Hovering over a selection with no button held only changes the cursor to
                    // show which handle is under the pointer.
                    Direction _Direction = GetNodeDirection(e.Location);
                    ChangeDirectionCursor(_Direction);
                }//if (_MouseDown == false)

                // Click mode shows a hand over clickable items. This runs after the branches
                // above, so it takes precedence over the cursor they set.
                if (CanvasMode == Mode.Click)
                {
                    DrawItem _Unit = GetHitTest(e.Location);
                    if (_Unit != null)
                        if (_Unit.AllowClick)
                            this.Cursor = Cursors.Hand;
                }//if (CanvasMode == Mode.Click)
            }


        }//private void DrawCanvas_MouseMove(object sender, MouseEventArgs e)

        #endregion DrawCanvas_MouseMove

        /// <summary>
        /// Shifts each selected item's scaled area by pCount pixels in the given direction, with
        /// diagonals moving on both axes, then rebuilds the selection box. Nothing happens with an
        /// empty selection, and no event is raised. The arrow keys call it with 10.
        /// </summary>
        public void MoveNode(Direction pDirection, int pCount = 1)
        {
            if (_SelectedUnitMasterCollection.Count > 0)
            {
                _SelectedUnitMasterCollection.ForEach(_Unit =>
                {
                    using (_Unit.Scale(this.CanvasScale))
                    {
                        RectangleF _NewRect = _Unit.GetArea();
                        switch (pDirection)
                        {
                            case Direction.None:
                                break;
                            case Direction.Left:
                                _NewRect.X -= pCount;
                                break;
                            case Direction.Right:
                                _NewRect.X += pCount;
                                break;
                            case Direction.Top:
                                _NewRect.Y -= pCount;
                                break;
                            case Direction.Bottom:
                                _NewRect.Y += pCount;
                                break;
                            case Direction.TopLeft:
                                _NewRect.X -= pCount;
                                _NewRect.Y -= pCount;
                                break;
                            case Direction.TopRight:
                                _NewRect.X += pCount;
                                _NewRect.Y -= pCount;
                                break;
                            case Direction.BottomLeft:
                                _NewRect.X -= pCount;
                                _NewRect.Y += pCount;
                                break;
                            case Direction.BottomRight:
                                _NewRect.X += pCount;
                                _NewRect.Y += pCount;
                                break;
                            case Direction.Center:
                                break;
                            default:
                                break;
                        }
                        _Unit.Area = _NewRect;
                    }
                });

                RefreshSelectedArea();

                InvalidateOptimized();
            }//if (_SelectedUnitMasterCollection.Count > 0)
        }

        /// <summary>
        /// Overload for callers that need only the rectangle and not the row and column counts.
        /// </summary>
        private RectangleF GetGroupRect(DrawItem pUnit)
        {
            Int32 _RowCount = 0;
            Int32 _ColCount = 0;
            return GetGroupRect(pUnit, ref _RowCount, ref _ColCount);
        }

        /// <summary>
        /// Returns the bounding box of the selected members of pUnit's group, compared without
        /// case, and the number of distinct top values as rows and distinct left values as columns.
        /// A 3 by 2 grid of 100 by 100 cells at the origin gives (0, 0, 300, 200) with 2 rows and 3
        /// columns. With no selected member, the result is a zero rectangle at the origin and both
        /// counts are 0.
        /// </summary>
        private RectangleF GetGroupRect(DrawItem pUnit, ref Int32 pRowCount, ref Int32 pColCount)
        {
            RectangleF _Result = RectangleF.Empty;
            float _Top = 0;
            float _Left = 0;
            float _Bottom = 0;
            float _Right = 0;
            List<float> _RowCount = new List<float>();
            List<float> _ColCount = new List<float>();

            var _ColUnit = _SelectedUnitMasterCollection.Where(_Unit => String.Compare(pUnit.Group, _Unit.Group, true) == 0)
                    .OrderBy(_Unit => _Unit.GroupIndex);
            if (_ColUnit.Count() > 0)
            {
                _Top = _ColUnit.First().GetArea().Top;
                _Left = _ColUnit.First().GetArea().Left;
                _Bottom = _ColUnit.First().GetArea().Bottom;
                _Right = _ColUnit.First().GetArea().Right;

                _ColUnit.ToList().ForEach(_Unit =>
                {
                    // Tops and lefts are compared exactly, so cells that differ by a fraction of a
                    // pixel count as separate rows or columns.
                    if (!_RowCount.Contains(_Unit.GetArea().Top))
                        _RowCount.Add(_Unit.GetArea().Top);
                    if (!_ColCount.Contains(_Unit.GetArea().Left))
                        _ColCount.Add(_Unit.GetArea().Left);
                    _Top = Math.Min(_Top, _Unit.GetArea().Top);
                    _Left = Math.Min(_Left, _Unit.GetArea().Left);
                    _Bottom = Math.Max(_Bottom, _Unit.GetArea().Bottom);
                    _Right = Math.Max(_Right, _Unit.GetArea().Right);
                });
            }

            _Result = new RectangleF(_Left, _Top, _Right - _Left, _Bottom - _Top);

            pRowCount = _RowCount.Count;
            pColCount = _ColCount.Count;

            return _Result;

        }

        #region ResizeGroup
        /// <summary>
        /// 重整已分組的方格，使物件重排
        /// </summary>
        private void ResizeGroup()
        {
            // Runs on mouse up after a resize. For each group name in the selection, it takes the
            // group's bounding box, at least UnitMinSize, counts its distinct row tops and column
            // lefts, and lays the members out in GroupIndex order in equal cells, row by row. It
            // also clears each member's Sizing flag, which ends the paint preview. An empty
            // selection box skips all of this.
            RectangleF _NewRect = _SelectedArea;

            if (_NewRect == RectangleF.Empty)
                return;

            float _Top = 0;
            float _Left = 0;
            float _Bottom = 0;
            float _Right = 0;

            var _SelectedGroup = (
                                from _Unit in _SelectedUnitMasterCollection
                                where !String.IsNullOrEmpty(_Unit.Group)
                                select _Unit.Group);


            _SelectedGroup.Distinct().ToList().ForEach(_GroupName =>
            {
                var _ColUnit = _SelectedUnitMasterCollection.Where(_Unit => String.Compare(_GroupName, _Unit.Group, true) == 0)
                     .OrderBy(_Unit => _Unit.GroupIndex);
                if (_ColUnit.Count() > 0)
                {
                    _Top = _ColUnit.First().GetArea().Top;
                    _Left = _ColUnit.First().GetArea().Left;
                    _Bottom = _ColUnit.First().GetArea().Bottom;
                    _Right = _ColUnit.First().GetArea().Right;
                    List<float> _RowCount = new List<float>();
                    List<float> _ColCount = new List<float>();
                    _ColUnit.ToList().ForEach(_Unit =>
                    {
                        if (!_RowCount.Contains(_Unit.GetArea().Top))
                            _RowCount.Add(_Unit.GetArea().Top);
                        if (!_ColCount.Contains(_Unit.GetArea().Left))
                            _ColCount.Add(_Unit.GetArea().Left);
                        _Top = Math.Min(_Top, _Unit.GetArea().Top);
                        _Left = Math.Min(_Left, _Unit.GetArea().Left);
                        _Bottom = Math.Max(_Bottom, _Unit.GetArea().Bottom);
                        _Right = Math.Max(_Right, _Unit.GetArea().Right);
                    });
                    RectangleF _GroupRect = new RectangleF(_Left, _Top, _Right - _Left, _Bottom - _Top);
                    if (_GroupRect.Width < UnitMinSize.Width)
                        _GroupRect.Width = UnitMinSize.Width;
                    if (_GroupRect.Height < UnitMinSize.Height)
                        _GroupRect.Height = UnitMinSize.Height;

                    if (_RowCount.Count > 0 && _ColCount.Count > 0)
                    {
                        _Left = _GroupRect.Left;
                        _Top = _GroupRect.Top;
                        Int32 _UnitCount = 1;
                        // A 240 by 90 group box with 3 columns and 2 rows gives cells of 80 by 45.
                        // The fourth member starts the second row at the box's left edge.
                        float _Width = _GroupRect.Width / _ColCount.Count;
                        float _Height = _GroupRect.Height / _RowCount.Count;
                        _ColUnit.ToList().ForEach(_Unit =>
                        {
                            RectangleF _UnitRect = _Unit.GetArea();
                            _UnitRect.X = _Left;
                            _UnitRect.Y = _Top;
                            _UnitRect.Width = _Width;
                            _UnitRect.Height = _Height;
                            _Unit.Area = _UnitRect;
                            _Unit.Sizing = false;
                            _UnitCount++;
                            // After the last column the position wraps to the start of the next
                            // row.
                            if (_UnitCount > _ColCount.Count)
                            {
                                _UnitCount = 1;
                                _Left = _GroupRect.Left;
                                _Top += _Height;
                            }
                            else
                            {
                                _Left += _Width;
                            }//if (_UnitCount > _ColCount.Count)
                        });
                    }
                }
            });
        }//private void ResizeGroup()
        #endregion ResizeGroup




        #region ChangeNodeSize
        /// <summary>
        /// 改變大小
        /// </summary>
        private PointF ChangeNodeSize(Direction pDirection, PointF pCurrentPoint)
        {
            // With a single selection the item is resized straight to the pointer, with the
            // UnitMinSize clamp, and Shift asks the item to keep its aspect ratio. With several
            // items, the pointer is shifted for each item by that item's distance from the dragged
            // side of the selection, so each item's matching edge moves by the same amount as the
            // selection's edge.
            bool _MinHeight = false;
            bool _MinWidth = false;
            if (_SelectedUnitMasterCollection.Count == 1)
            {
                using (_SelectedUnitMasterCollection[0].Scale(this.CanvasScale))
                {
                    RectangleF _NewRect = ResizeNode(pDirection, _SelectedUnitMasterCollection[0].GetArea(), pCurrentPoint, new SizeF(UnitMinSize), ref _MinWidth, ref _MinHeight);
                    if (Control.ModifierKeys == Keys.Shift)
                        _NewRect = _SelectedUnitMasterCollection[0].KeepRatio(_NewRect, pDirection);
                    _SelectedUnitMasterCollection[0].Area = _NewRect;
                }
            }
            else
            {
                //判斷變成多個物件時，物件原本的大小
                Dictionary<DrawItem, RectangleF> _OriRectCollection = new Dictionary<DrawItem, RectangleF>();
                _SelectedUnitMasterCollection.ForEach(_Unit =>
                {
                    using (_Unit.Scale(this.CanvasScale))
                    {
                        _OriRectCollection[_Unit] = _Unit.GetArea();
                    }
                });

                _SelectedUnitMasterCollection.ForEach(_Unit =>
                {
                    //增加四個定位點座標
                    using (_Unit.Scale(this.CanvasScale))
                    {
                        PointF _NewPoint = pCurrentPoint;
                        // For a left-side drag, the pointer is shifted by the item's left minus
                        // the union's left, which is the box X plus the gap. If the union's left
                        // is 100, an item's left is 150 and the pointer is at 90, the new point is
                        // 140, so both edges move by -10.
                        if (pDirection == Direction.Left || pDirection == Direction.TopLeft || pDirection == Direction.BottomLeft)
                            _NewPoint.X = _NewPoint.X + (_Unit.GetArea().X - _SelectedArea.X - _SelectGapSize);
                        else
                            _NewPoint.X = _NewPoint.X + (_Unit.GetArea().Right - _SelectedArea.Right + (_SelectGapSize * 2));

                        if (pDirection == Direction.Top || pDirection == Direction.TopLeft || pDirection == Direction.TopRight)
                            _NewPoint.Y = _NewPoint.Y + (_Unit.GetArea().Y - _SelectedArea.Y - _SelectGapSize);
                        else
                            _NewPoint.Y = _NewPoint.Y + (_Unit.GetArea().Bottom - _SelectedArea.Bottom + (_SelectGapSize * 2));

                        // Grouped items are resized without a minimum and marked Sizing, so paint
                        // shows their group as a grid preview until ResizeGroup lays it out on
                        // mouse up.
                        if (String.IsNullOrEmpty(_Unit.Group) == false)
                        {
                            _Unit.Sizing = true;
                            RectangleF _NewRect = ResizeNode(pDirection, _Unit.GetArea(), _NewPoint, new SizeF(), ref _MinWidth, ref _MinHeight);
                            if (Control.ModifierKeys == Keys.Shift)
                                _NewRect = _Unit.KeepRatio(_NewRect, pDirection);
                            int _RowCount = 0;
                            int _ColCount = 0;
                            RectangleF _GroupRect = GetGroupRect(_Unit, ref _RowCount, ref _ColCount);

                            if (_GroupRect.Width < UnitMinSize.Width)
                                _MinWidth = true;
                            if (_GroupRect.Height < UnitMinSize.Height)
                                _MinHeight = true;
                            _Unit.Area = _NewRect;
                        }
                        else
                        {
                            RectangleF _NewRect = ResizeNode(pDirection, _Unit.GetArea(), _NewPoint, new SizeF(UnitMinSize), ref _MinWidth, ref _MinHeight);
                            if (Control.ModifierKeys == Keys.Shift)
                                _NewRect = _Unit.KeepRatio(_NewRect, pDirection);
                            _Unit.Area = _NewRect;
                        }
                    }
                });
            }
            return pCurrentPoint;
        }//private PointF ChangeNodeSize(Direction pDirection, PointF pCurrentPoint)
        #endregion ChangeNodeSize

        #region ApplyFilter
        /// <summary>
        /// Does not repaint; the caller refreshes the canvas to show the filtered items.
        /// </summary>
        public void ApplyFilter(DrawFilter pFilter)
        {
            // The filter is applied to a copy of the selection list, and each item gets its own
            // copy of the filter.
            GetSelectedUnit().ForEach(_Unit =>
            {
                _Unit.AddFilter(pFilter.Clone(), false);
            });
        }
        #endregion ApplyFilter

        #region DeleteSelectedUnit
        /// <summary>
        /// 刪除已選取的繪圖單位
        /// </summary>
        public void DeleteSelectedUnit()
        {
            // Removes the selected items from the drawing list, clears the selection, repaints
            // through RefreshSelectedArea, and raises UnitSelected, the only event raised here.
            if (_SelectedUnitMasterCollection.Count > 0)
            {
                _SelectedUnitMasterCollection.ForEach(_Unit =>
                {
                    if (_UnitMasterCollection.Contains(_Unit))
                    {
                        _UnitMasterCollection.Remove(_Unit);
                    }
                });

                _SelectedUnitMasterCollection.Clear();
                RefreshSelectedArea();

                UnitSelected.Invoke(this, new EventArgs());
            }//if (_SelectedUnitMasterCollection.Count > 0)
        }//public void DeleteSelectedUnit()
        #endregion DeleteSelectedUnit

        #endregion 函式

        #region DrawCanvas_KeyDown
        /// <summary>
        /// Wired in the designer file but empty. The arrow keys are handled in
        /// DrawCanvas_PreviewKeyDown instead.
        /// </summary>
        private void DrawCanvas_KeyDown(object sender, KeyEventArgs e)
        {
        }
        #endregion DrawCanvas_KeyDown

        #region DrawCanvas_KeyPress
        private void DrawCanvas_KeyPress(object sender, KeyPressEventArgs e)
        {

        }
        #endregion DrawCanvas_KeyPress

        #region OnPreviewKeyDown
        private void DrawCanvas_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Each arrow key moves the selection by 10 pixels. IsInputKey is set so the control
            // receives the key as input instead of the form using it to move focus.
            if (e.KeyCode == Keys.Left)
            {
                MoveNode(Direction.Left, 10);
                e.IsInputKey = true;
            }

            if (e.KeyCode == Keys.Right)
            {
                MoveNode(Direction.Right, 10);
                e.IsInputKey = true;
            }

            if (e.KeyCode == Keys.Up)
            {
                MoveNode(Direction.Top, 10);
                e.IsInputKey = true;
            }

            if (e.KeyCode == Keys.Down)
            {
                MoveNode(Direction.Bottom, 10);
                e.IsInputKey = true;
            }
        }
        #endregion OnPreviewKeyDown

        /// <summary>
        /// Overload whose Empty default makes InvalidateOptimized fall back to invalidating the
        /// whole control.
        /// </summary>
        private RectangleF GetRedrawArea() { return GetRedrawArea(RectangleF.Empty); }
        private RectangleF GetRedrawArea(RectangleF pDefault)
        {
            RectangleF _RedrawRect = pDefault;
            // The area is narrowed only when the control is larger than its parent in both width
            // and height. The visible part then starts at the negated location: at Location
            // (-1504, -500) in a 1000 by 800 parent it is (1504, 500, 1000, 800).
            if (this.Parent == null || this.Width <= this.Parent.Width || this.Height <= this.Parent.Height)
            {
            }
            else
            {
                _RedrawRect = new RectangleF(this.Location.X * -1, this.Location.Y * -1, this.Parent.Width, this.Parent.Height);
            }
            return _RedrawRect;
        }

        /// <summary>
        /// Invalidates the selection box when pSelectedAreaOnly is set and something is selected,
        /// and otherwise the visible part from GetRedrawArea. When there is no rectangle, the whole
        /// control is invalidated. Nothing happens while StopInvalidate is true.
        /// </summary>
        public void InvalidateOptimized(bool pSelectedAreaOnly = false)
        {
            if (StopInvalidate) return;

            RectangleF _InvalidateRect = RectangleF.Empty;
            if (pSelectedAreaOnly && _SelectedArea != RectangleF.Empty)
            {
                _InvalidateRect = _SelectedArea;
            }
            else
            {
                _InvalidateRect = GetRedrawArea();
            }
            if (_InvalidateRect != RectangleF.Empty)
            {
                // The rectangle is widened by 100 pixels on each side, so (1504, 500, 1000, 800)
                // becomes (1404, 400, 1200, 1000).
                _InvalidateRect = new RectangleF(_InvalidateRect.X - 100, _InvalidateRect.Y - 100, _InvalidateRect.Width + 200, _InvalidateRect.Height + 200);
                using (Region _InvalidateRegion = new Region(_InvalidateRect))
                    this.Invalidate(_InvalidateRegion);
            }
            else
            {
                this.Invalidate();
            }

        }//public void InvalidateOptimized()
    }
}//namespace
