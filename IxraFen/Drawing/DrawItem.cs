/*
 * Holds one item for a drawing canvas, either a bitmap or an SVG, with its area, opacity, filters
 * and caption settings, and paints it onto a Graphics. An SVG is parsed into four separate
 * documents: one kept at its cropped original size, one resized to the area for drawing, and one
 * each for shadow and stroke images. Every document is cropped to the bounds of its path.
 * DrawImage runs the filters once and caches the result with extra layer images, and any change to
 * size, filters or the shape flag drops that cache through RefreshStaticImage. DrawScale scales
 * the area for a while and restores it when disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Svg;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;

namespace IxraFen.Drawing
{
    /// <summary>
    /// Binary serialization keeps the bitmap as BMP bytes in Source and the SVG as text in
    /// SVGSource. The decoded bitmap and the SVG documents are NonSerialized, so ResolveImage has
    /// to rebuild them after deserializing.
    /// </summary>
    [Serializable]
    public class DrawItem
    {
        public long SourceAutoID = -1;
        /// <summary>
        /// Written by SetImage and decoded again by ResolveImage.
        /// </summary>
        public byte[] Source = null;
        [NonSerialized]
        public Bitmap SourceImage = null;
        [NonSerialized]
        private SvgDocument SVGOriDocument = null;//保留原始大小
        [NonSerialized]
        private SvgDocument SVGDocument = null;//會縮放
        [NonSerialized]
        private SvgDocument SVGShadowDocument = null;
        [NonSerialized]
        private SvgDocument SVGStrokeDocument = null;
        [NonSerialized]
        public string SVGFile = "";
        /// <summary>
        /// The raw SVG text. It is kept so the documents can be rebuilt without the original file.
        /// </summary>
        public string SVGSource = "";
        private string _GUID;
        /// <summary>
        /// Writing _Area directly, or through AreaX and AreaY, never clears the cached render. The
        /// Area, AreaWidth and AreaHeight setters clear it when the size changes.
        /// </summary>
        public RectangleF _Area = RectangleF.Empty;
        public int Angle = 0;
        public int Opacity = 100;
        /// <summary>
        /// DrawImage runs these in list order. AddFilter merges a non-accumulated filter into an
        /// existing one of the same Name instead of adding a second.
        /// </summary>
        public List<DrawFilter> Filters = new List<DrawFilter>();
        public string Group = "";
        public int GroupIndex = -1;
        private bool _Scaling;
        private bool _ShowBorder;
        private Color _BackColor;
        public bool Visible = true;
        public bool IsSVG = false;
        private string _Text;
        private string _Description;
        public bool _IsShape = false;
        private bool _AllowClick;
        [NonSerialized]
        public string SearchTag = "";
        [NonSerialized]
        public bool Sizing = false;
        [NonSerialized]
        public bool Selected = false;
        [NonSerialized]
        public Bitmap SVGStaticImage = null;
        /// <summary>
        /// Holds the images the filter hooks produce. They are drawn below or above the main image
        /// and are cleared together with SVGStaticImage.
        /// </summary>
        public List<DrawImageLayer> SVGStaticImageList = new List<DrawImageLayer>();
        [NonSerialized]
        public bool Scaled = false;
        /// <summary>
        /// Passed to the filter hooks in DrawImage. DrawScale sets it to its factor and puts it
        /// back to 1.
        /// </summary>
        public float FilterScale = 1;
        [NonSerialized]
        public bool _NoDraw = false;
        /// <summary>
        /// DrawLayer draws higher indices first within a type. A layer at 900 used as Index is
        /// therefore painted beneath one at 800.
        /// </summary>
        public const int LAYER_INDEX_SHADOW = 900;
        public const int LAYER_INDEX_EDGE = 800;

        /// <summary>
        /// Each constructor gives the item a fresh GUID string.
        /// </summary>
        public DrawItem()
        {
            GUID = System.Guid.NewGuid().ToString();
        }

        public DrawItem(Bitmap pImage)
        {
            GUID = System.Guid.NewGuid().ToString();
            // Copies the pixels into Source and sizes the area to the bitmap.
            SetImage(pImage);
        }

        public DrawItem(Image pImage)
        {
            GUID = System.Guid.NewGuid().ToString();
            SetImage(pImage);
        }

        /// <summary>
        /// Opens the file four times so each document can be resized or recoloured on its own. The
        /// area starts at the cropped size of the path.
        /// </summary>
        public DrawItem(string pFile)
        {
            GUID = System.Guid.NewGuid().ToString();
            SVGFile = pFile;
            // Kept as text for serialization and for ResolveImage.
            SVGSource = System.IO.File.ReadAllText(pFile);
            this.SVGOriDocument = SvgDocument.Open(pFile);
            this.SVGDocument = SvgDocument.Open(pFile);
            this.SVGShadowDocument = SvgDocument.Open(pFile);
            this.SVGStrokeDocument = SvgDocument.Open(pFile);
            // Cropping has to happen before Width and Height are read below, because AdjustViewBox
            // resets them to the path bounds.
            AdjustViewBox(this.SVGOriDocument);
            AdjustViewBox(this.SVGDocument);
            AdjustViewBox(this.SVGShadowDocument);
            AdjustViewBox(this.SVGStrokeDocument);
            // Each setter clears the cache, which is still empty at this point.
            this.AreaWidth = (float)this.SVGDocument.Width;
            this.AreaHeight = (float)this.SVGDocument.Height;
            this.IsSVG = true;
        }

        /// <summary>
        /// Accumulated filters are appended every time, so several of them can stack. Any other
        /// filter either adds its values to, or is copied into, the first filter of the same Name.
        /// That list entry is returned instead of pFilter, so the caller edits the instance that is
        /// actually applied.
        /// </summary>
        public DrawFilter AddFilter(DrawFilter pFilter,bool pAddFilterValue=false)
        {
            var vNewFilter = pFilter;
            if (pFilter.Accumulated)
            {
                this.Filters.Add(pFilter);
            }
            else
            {
                // Set once a same-named filter has absorbed pFilter. pFilter itself is then not
                // added.
                bool vNeedAdd = false;
                foreach (var vFilter in this.Filters)
                {
                    if (vFilter.Name == pFilter.Name)
                    {
                        if (pAddFilterValue)
                            vFilter.AddFilterValue(pFilter);
                        else
                            vFilter.CopyFilter(pFilter);
                        vNewFilter = vFilter;
                        vNeedAdd = true;
                        break;
                    }
                }
                if (!vNeedAdd)
                {
                    this.Filters.Add(pFilter);
                }
            }
            // Drops the cached render so the next DrawImage applies the changed filter list.
            RefreshStaticImage();
            return vNewFilter;
        }

        /// <summary>
        /// Resizes pArea to the SVG's height-to-width ratio; a bitmap item gets pArea back
        /// unchanged. Side and corner handles keep the width and derive the height, while Top,
        /// Bottom, None and Center keep the height and derive the width.
        /// </summary>
        public RectangleF KeepRatio(RectangleF pArea, DrawCanvas.Direction pDirection)
        {
            var vNewArea = pArea;
            if (this.SVGDocument != null)
            {
                float vHeightPercent = 1;
                // Example: a 200x100 document gives 0.5, so a width of 100 yields a height of 50.
                vHeightPercent = (float)this.SVGDocument.Height / (float)this.SVGDocument.Width;
                if (pDirection == DrawCanvas.Direction.Left ||
                  pDirection == DrawCanvas.Direction.Right ||
                  pDirection == DrawCanvas.Direction.BottomLeft ||
                  pDirection == DrawCanvas.Direction.BottomRight ||
                  pDirection == DrawCanvas.Direction.TopLeft ||
                  pDirection == DrawCanvas.Direction.TopRight
                  )
                {
                    vNewArea.Size = new SizeF(vNewArea.Width, vNewArea.Width * vHeightPercent);
                }
                else
                {
                    vNewArea.Size = new SizeF(vNewArea.Height / vHeightPercent, vNewArea.Height);
                }
                // A positive difference means the derived side grew, a negative one that it
                // shrank. Subtracting it from X or Y keeps the right or bottom edge in place, and
                // cases that leave X and Y alone keep the top-left corner fixed.
                float vDifW = vNewArea.Size.Width - pArea.Size.Width;
                float vDifH = vNewArea.Size.Height - pArea.Size.Height;

                switch (pDirection)
                {
                    case DrawCanvas.Direction.None:
                        break;
                    case DrawCanvas.Direction.Left:
                        vNewArea.X -= vDifW;
                        break;
                    case DrawCanvas.Direction.Right:
                        vNewArea.X -= vDifW;
                        break;
                    case DrawCanvas.Direction.Top:
                        vNewArea.Y -= vDifH;
                        break;
                    case DrawCanvas.Direction.Bottom:
                        vNewArea.Y -= vDifH;
                        break;
                    // Example: area (10,20,100,80) with ratio 0.5 becomes 100x50, so vDifH is -30.
                    // Y moves to 50 and the bottom edge stays at 100.
                    case DrawCanvas.Direction.TopLeft:
                        vNewArea.Y -= vDifH;
                        break;
                    case DrawCanvas.Direction.TopRight:
                        vNewArea.Y -= vDifH;
                        break;
                    case DrawCanvas.Direction.BottomLeft:
                        vNewArea.X -= vDifW;
                        break;
                    case DrawCanvas.Direction.BottomRight:
                        break;
                    case DrawCanvas.Direction.Center:
                        break;
                    default:
                        break;
                }
            }
            return vNewArea;
        }

        /// <summary>
        /// Intended for a using block. The returned object scales the area now and undoes it on
        /// Dispose.
        /// </summary>
        public DrawScale Scale(float pScale)
        {
            return new DrawScale(this, pScale);
        }

        /// <summary>
        /// Multiplies the item's position and size by Scale for its lifetime; for example, factor 2
        /// turns (10,20,30,40) into (20,40,60,80). If the item is already Scaled, nothing changes
        /// and Dispose restores nothing, so only the outermost DrawScale has an effect.
        /// </summary>
        public class DrawScale :IDisposable
        {
            public DrawItem Item = null;
            public float Scale = 1;
            private RectangleF OriginalArea = RectangleF.Empty;
            private RectangleF ScaledOriginalArea = RectangleF.Empty;
            private RectangleF ScaledArea = RectangleF.Empty;
            private bool _NeedReset = false;
            private float _Percent = 1;

            public DrawScale(DrawItem pItem, float pScale)
            {
                this.Item = pItem;
                this.Scale = pScale;
                _Percent = this.Scale;
                this.OriginalArea = this.Item.GetArea();
                this.ScaledArea = this.Item.GetArea();
                if (this.Item.Scaled)
                {
                    _NeedReset = false;
                }
                else
                {
                    AdjustDrawItem();
                }
            }

            private void AdjustDrawItem()
            {
                // A factor of 1 changes nothing and leaves _NeedReset false, so Dispose does
                // nothing either.
                if (this.Scale == 1)
                    return;

                ScaledArea.Width *= _Percent;
                ScaledArea.Height *= _Percent;
                ScaledArea.X *= _Percent;
                ScaledArea.Y *= _Percent;

                // Scaling stops the Area setter from dropping the cache. An existing cached render
                // is then stretched into the scaled area instead of being rebuilt.
                this.Item.Scaling = true;
                this.Item.Area = ScaledArea;
                this.Item.Scaled = true;
                ScaledOriginalArea = this.Item.Area;
                this.Item.Scaling = false;

                this.Item.FilterScale = Scale;

                _NeedReset = true;
            }

            /// <summary>
            /// Divides the current area instead of restoring OriginalArea. A move made while scaled
            /// is therefore kept, scaled back down.
            /// </summary>
            private void ResetDrawItem()
            {
                if (_NeedReset)
                {
                    // Cleared first so a later DrawScale on this item can take effect again.
                    this.Item.Scaled = false;
                    var vArea = this.Item.GetArea();
                    vArea.Width /= _Percent ;
                    vArea.Height /= _Percent;
                    vArea.X /= _Percent;
                    vArea.Y /= _Percent;
                    this.Item.Scaling = true;
                    this.Item.Area= vArea;
                    this.Item.Scaling = false;
                    this.Item.FilterScale = 1;
                }
            }

            public void Dispose()
            {
                ResetDrawItem();
            }
        }

        /// <summary>
        /// Opacity is a percentage that becomes the alpha multiplier, so 50 gives 0.5. The other
        /// channels pass through because a new ColorMatrix starts as the identity. Each call
        /// returns a new ImageAttributes.
        /// </summary>
        public static ImageAttributes GetImageAttribute(int pOpacity)
        {
            ColorMatrix vColor_Matrix = new ColorMatrix();
            vColor_Matrix.Matrix33 = (float)pOpacity / 100;
            ImageAttributes vImage_Attributes = new ImageAttributes();
            vImage_Attributes.SetColorMatrix(vColor_Matrix);
            return vImage_Attributes;
        }

        /// <summary>
        /// Loads SVG text through the file constructor by way of pTempFile. A failure while writing
        /// or parsing is swallowed and gives null. If only the delete fails, the loaded item is
        /// still returned and the file stays behind.
        /// </summary>
        public static DrawItem GetDrawItemFromContent(string pContent, string pTempFile)
        {
            DrawItem vItem = null;
            try
            {
                File.WriteAllText(pTempFile, pContent);
                vItem = new DrawItem(pTempFile);
                File.Delete(pTempFile);
            }
            catch (Exception) { }
            return vItem;
        }


        /// <summary>
        /// Releases the decoded bitmap when the item is collected.
        /// </summary>
        ~DrawItem()
        {
            if (SourceImage != null)
                SourceImage.Dispose();
        }

        /// <summary>
        /// Position only, so the cached render is kept; it depends on size alone.
        /// </summary>
        public float AreaX
        {
            set
            {
                _Area.X = value;
            }
        }

        public float AreaY
        {
            set
            {
                _Area.Y = value;
            }
        }

        /// <summary>
        /// Drops the cache unless a DrawScale is in progress.
        /// </summary>
        public float AreaWidth
        {
            set
            {
                _Area.Width = value;
                if (!Scaling)
                    RefreshStaticImage();
            }
        }

        public float AreaHeight
        {
            set
            {
                _Area.Height = value;
                if (!Scaling)
                    RefreshStaticImage();
            }
        }

        public RectangleF Area
        {
            get
            {
                return _Area;
            }
            // Only a change of width or height drops the cached render. A pure move keeps it.
            set
            {
                if (_Area.Width != value.Width || _Area.Height != value.Height)
                {
                    _Area = value;
                    if (!Scaling)
                        RefreshStaticImage();
                }
                else
                {
                    _Area = value;
                }
            }
        }

        public string GUID { get => _GUID; set => _GUID = value; }
        public bool Scaling { get => _Scaling; set => _Scaling = value; }
        public bool ShowBorder { get => _ShowBorder; set => _ShowBorder = value; }
        public Color BackColor { get => _BackColor; set => _BackColor = value; }
        public string Text { get => _Text; set => _Text = value; }
        public string Description { get => _Description; set => _Description = value; }
        public bool IsShape
        {
            get
            {
                return _IsShape;
            }
            set
            {
                // Marking the item as a shape immediately recolours the draw copy, and the cached
                // image is rebuilt so the change shows.
                _IsShape = value;
                InitSVG();
                RefreshStaticImage();
            }
        }
        public bool AllowClick { get => _AllowClick; set => _AllowClick = value; }

        /// <summary>
        /// Clears the flag that IsNoDraw reports.
        /// </summary>
        public void InitDraw()
        {
            _NoDraw = false;
        }

        /// <summary>
        /// Recolours every visible element of the shadow document to pColor; transparent fills and
        /// strokes stay transparent. It draws at the original size, or at pWidth x pHeight when
        /// pUseOriginalSize is false and both are positive, or else at the current draw size. Each
        /// call returns a new bitmap from Draw.
        /// </summary>
        public Bitmap GetShadowImage(Color pColor, bool pUseOriginalSize = true, int pWidth = 0, int pHeight = 0)
        {
            foreach (var vElement in this.SVGShadowDocument.Children)
            {
                UpdateColor(vElement, pColor);
            }
            if (pUseOriginalSize)
            {
                this.SVGShadowDocument.Width = this.SVGOriDocument.Width;
                this.SVGShadowDocument.Height = this.SVGOriDocument.Height;
            }
            else if (!pUseOriginalSize && pWidth > 0 && pHeight > 0)
            {
                this.SVGShadowDocument.Width = pWidth;
                this.SVGShadowDocument.Height = pHeight;
            }
            else
            {
                this.SVGShadowDocument.Width = this.SVGDocument.Width;
                this.SVGShadowDocument.Height = this.SVGDocument.Height;
            }
            return SVGShadowDocument.Draw();
        }

        /// <summary>
        /// The outline is drawn in pColor, pStrokeSize wide, at the original size, an explicit
        /// positive width and height, or else the current draw size. The bitmap is 2 pixels larger
        /// than that size, and the path is shifted by the viewBox origin and scaled to the size, so
        /// the outline lines up with the cropped drawing.
        /// </summary>
        public Bitmap GetStrokeImage(Color pColor, bool pUseOriginalSize = true, float pWidth = 0, float pHeight = 0, int pStrokeSize = 3)
        {
            SizeF vSize = new SizeF(this.SVGDocument.Width, this.SVGDocument.Height);
            if (pUseOriginalSize)
                vSize = new SizeF(this.SVGOriDocument.Width, this.SVGOriDocument.Height);
            else if (pWidth > 0 && pHeight > 0)
                vSize = new SizeF(pWidth, pHeight);
            Bitmap vNewBitmap = new Bitmap(Convert.ToInt32(vSize.Width + 2), Convert.ToInt32(vSize.Height + 2));
            using (Graphics vG = Graphics.FromImage(vNewBitmap))
            {
                Matrix vM = new Matrix();
                // With the default prepend order the translation acts first, so a point maps to (p
                // - min) * scale. For example, viewBox MinX 4 and width 50 drawn 100 wide sends x
                // 4 to 0 and x 54 to 100.
                vM.Scale(vSize.Width / this.SVGDocument.ViewBox.Width, vSize.Height / this.SVGDocument.ViewBox.Height);
                vM.Translate(-this.SVGDocument.ViewBox.MinX, -this.SVGDocument.ViewBox.MinY);
                // The transform is applied to a clone, leaving the path returned by the document
                // as it was.
                var vPath = this.SVGDocument.Path.Clone() as GraphicsPath;
                vPath.Transform(vM);
                vG.InterpolationMode = InterpolationMode.HighQualityBicubic;
                vG.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                vG.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen vPen = new Pen(pColor, pStrokeSize))
                    vG.DrawPath(vPen, vPath);
                vPath.Dispose();
                vM.Dispose();
            }
            return vNewBitmap;
        }

        /// <summary>
        /// Crops the document to the bounding box of its path plus a margin of 1 on each side, and
        /// sets Width and Height to that box so it renders 1:1. For example, points spanning x
        /// 10..60 and y 5..25 give viewBox (9,4,52,22) and a size of 52x22.
        /// </summary>
        private void AdjustViewBox(SvgDocument pDoc)
        {
            PointF vMinPoint = new PointF(pDoc.Width, pDoc.Height);
            PointF vMaxPoint = new PointF(0, 0);
            PointF vViewBoxPoint = new PointF(0, 0);
            foreach (var vPoint in pDoc.Path.PathPoints)
            {
                if (vPoint.X > vMaxPoint.X)
                    vMaxPoint.X = vPoint.X;
                if (vPoint.Y > vMaxPoint.Y)
                    vMaxPoint.Y = vPoint.Y;

                if (vPoint.X < vMinPoint.X)
                    vMinPoint.X = vPoint.X;
                if (vPoint.Y < vMinPoint.Y)
                    vMinPoint.Y = vPoint.Y;
            }
            pDoc.ViewBox = new SvgViewBox(vMinPoint.X - 1, vMinPoint.Y - 1, vMaxPoint.X - vMinPoint.X + 2, vMaxPoint.Y - vMinPoint.Y + 2);
            pDoc.Width = pDoc.ViewBox.Width;
            pDoc.Height = pDoc.ViewBox.Height;
        }

        /// <summary>
        /// Turns the draw document red when the item is a shape. The original, shadow and stroke
        /// documents keep their colours.
        /// </summary>
        private void InitSVG()
        {
            if (this.SVGDocument != null)
            {
                if (IsShape)
                {
                    foreach (var vElement in this.SVGDocument.Children)
                    {
                        UpdateColor(vElement, Color.Red);
                    }
                }
            }
        }

        /// <summary>
        /// Recolours in the same way as UpdateColor, and also collects the path of each visual
        /// element, parent before children, into pPathList.
        /// </summary>
        private void UpdateStroke(SvgElement element, Color replaceColor, int pSize, List<GraphicsPath> pPathList)
        {
            if (element is SvgVisualElement)
            {
                if (!Equals((element as SvgVisualElement).Fill, new SvgColourServer(Color.Transparent)))
                    (element as SvgVisualElement).Fill = new SvgColourServer(replaceColor);
                if (!Equals((element as SvgVisualElement).Stroke, new SvgColourServer(Color.Transparent)))
                    (element as SvgVisualElement).Stroke = new SvgColourServer(replaceColor);

                pPathList.Add((element as SvgVisualElement).Path(null));
            }
            foreach (var vChildElement in element.Children)
            {
                UpdateStroke(vChildElement, replaceColor, pSize, pPathList);
            }
        }

        /// <summary>
        /// Walks the whole element tree and sets fill and stroke to replaceColor. Any that equal a
        /// transparent colour server are skipped, so see-through parts stay see-through.
        /// </summary>
        private void UpdateColor(SvgElement element, Color replaceColor)
        {
            if (element is SvgVisualElement)
            {
                if (!Equals((element as SvgVisualElement).Fill, new SvgColourServer(Color.Transparent)))
                    (element as SvgVisualElement).Fill = new SvgColourServer(replaceColor);
                if (!Equals((element as SvgVisualElement).Stroke, new SvgColourServer(Color.Transparent)))
                    (element as SvgVisualElement).Stroke = new SvgColourServer(replaceColor);
            }
            foreach (var vChildElement in element.Children)
            {
                UpdateColor(vChildElement, replaceColor);
            }
        }

        /// <summary>
        /// Renders the original document with its height set to pSize and the width following the
        /// aspect ratio, then puts the size back. For example, 200x100 with pSize 64 renders
        /// 128x64, and 100x200 renders 32x64. Without an SVG, a blank pSize square is returned.
        /// </summary>
        public Bitmap GetSVGImage(int pSize)
        {
            Bitmap vSVGImage = new Bitmap(pSize, pSize);
            if (this.SVGOriDocument != null)
            {
                int vWidth = (int)this.SVGOriDocument.Width;
                int vHeight = (int)this.SVGOriDocument.Height;
                float vPercent = 1;
                if (vWidth >= vHeight)
                {
                    vPercent = (float)vWidth / vHeight;
                    this.SVGOriDocument.Height = pSize;
                    this.SVGOriDocument.Width = pSize * vPercent;
                }
                else if (vWidth < vHeight)
                {
                    vPercent = (float)vHeight / vWidth;
                    this.SVGOriDocument.Height = pSize;
                    this.SVGOriDocument.Width = pSize / vPercent;
                }
                // Falls back to pSize when a computed side is not positive.
                if (this.SVGOriDocument.Width <= 0)
                    this.SVGOriDocument.Width = pSize;
                if (this.SVGOriDocument.Height <= 0)
                    this.SVGOriDocument.Height = pSize;
                // The blank placeholder is disposed before it is replaced by the render.
                vSVGImage.Dispose();
                vSVGImage = this.SVGOriDocument.Draw();
                this.SVGOriDocument.Width = vWidth;
                this.SVGOriDocument.Height = vHeight;
            }
            return vSVGImage;
        }

        public RectangleF GetArea()
        {
            return Area;
        }

        public bool IsNoDraw()
        {
            return _NoDraw;
        }

        /// <summary>
        /// Drops the bitmap and the draw document, so DrawImage then paints only the caption box if
        /// ShowBorder is set. SVGSource and the other three documents are left as they are.
        /// </summary>
        public void ClearImage()
        {
            if (SourceImage != null)
                SourceImage.Dispose();
            Source = null;
            SourceImage = null;
            SVGFile = "";
            SVGDocument = null;
            IsSVG = false;
        }

        /// <summary>
        /// Works on a new Bitmap copied from pImage, so the item holds its own copy.
        /// </summary>
        public void SetImage(Image pImage)
        {
            Bitmap vBtm = new Bitmap(pImage);
            SetImage(vBtm);
        }

        /// <summary>
        /// Keeps pImage itself as SourceImage and also stores its BMP bytes for serialization. The
        /// area is then sized to the bitmap at its current position.
        /// </summary>
        public void SetImage(Bitmap pImage)
        {
            SourceImage = pImage;
            using (var vStream = new MemoryStream(1024))
            {
                pImage.Save(vStream, System.Drawing.Imaging.ImageFormat.Bmp);
                Source = vStream.ToArray();
            }
            RestoreArea();
        }

        /// <summary>
        /// Goes through the Area setter, so a size change also drops the cache.
        /// </summary>
        public void RestoreArea()
        {
            if (SourceImage != null)
            {
                Area = new RectangleF(Area.X, Area.Y, SourceImage.Width, SourceImage.Height);
            }
        }

        /// <summary>
        /// Does not call InitSVG, so a shape's red recolouring is not reapplied to the rebuilt draw
        /// document.
        /// </summary>
        public void ResolveImage()
        {
            if (Source != null)
            {
                // GDI+ reads from the stream for as long as the bitmap lives, so it is not closed.
                SourceImage = new Bitmap(new MemoryStream(Source));
            }
            // The SVG documents are rebuilt from SVGSource and cropped as the file constructor
            // does; the restored area is kept.
            if (!string.IsNullOrEmpty(SVGSource))
            {
                this.SVGOriDocument = OpenSVG(SVGSource);
                this.SVGDocument = OpenSVG(SVGSource);
                this.SVGShadowDocument = OpenSVG(SVGSource);
                this.SVGStrokeDocument = OpenSVG(SVGSource);
            }
        }

        /// <summary>
        /// Parses from text instead of a file and crops in the same way as the file constructor.
        /// </summary>
        private SvgDocument OpenSVG(string pSource)
        {
            SvgDocument vDoc = SvgDocument.FromSvg<SvgDocument>(pSource);
            AdjustViewBox(vDoc);
            return vDoc;
        }

        /// <summary>
        /// Disposes and forgets the cached render and its layers; the next DrawImage rebuilds both.
        /// </summary>
        public void RefreshStaticImage()
        {
            if (SVGStaticImage != null)
                SVGStaticImage.Dispose();
            SVGStaticImage = null;
            ClearStaticImageList();
        }

        /// <summary>
        /// Lower layers are painted before the main image and Upper layers after it.
        /// </summary>
        public enum ImageLayerType
        {
            Lower = 00,
            Upper = 01
        }

        /// <summary>
        /// Each layer bitmap is disposed before the list is emptied.
        /// </summary>
        private void ClearStaticImageList()
        {
            foreach (var vLayer in SVGStaticImageList)
            {
                if (vLayer.Image != null)
                    vLayer.Image.Dispose();
            }
            SVGStaticImageList.Clear();
        }

        [Serializable]
        public class DrawImageLayer
        {
            public Bitmap Image = null;
            public PointF Location = PointF.Empty;
            public int Index = 0;
            public ImageLayerType Type = ImageLayerType.Lower;
        }

        /// <summary>
        /// Draws in the item's own area.
        /// </summary>
        public void DrawImage(Graphics g)
        {
            DrawImage(g, RectangleF.Empty);
        }

        public void DrawImage(Graphics g, RectangleF pCustomDrawArea)
        {
            // A custom area, when given, takes the place of the item's own.
            RectangleF vArea = pCustomDrawArea != RectangleF.Empty ? pCustomDrawArea : this._Area;
            var vSVGDocument = this.SVGDocument;
            if (vSVGDocument != null)
            {
                // A custom area renders at that size instead of the item's own. The cached image
                // is still reused if present, even when it was built at a different size, and is
                // then stretched to the area.
                if (pCustomDrawArea != RectangleF.Empty)
                {
                    vSVGDocument.Height = pCustomDrawArea.Height;
                    vSVGDocument.Width = pCustomDrawArea.Width;
                }
                else
                {
                    vSVGDocument.Height = _Area.Height;
                    vSVGDocument.Width = _Area.Width;
                }
                // On a cache miss, each filter's Apply(this) first edits the document, which is
                // then rendered and copied to 32bpp ARGB. Next come the before-hooks, the image
                // Apply chain (each output feeds the next filter) and the after-hooks, all in list
                // order; the hooks may add layers.
                if (this.SVGStaticImage == null)
                {
                    ClearStaticImageList();
                    this.Filters.ForEach(_Filter => _Filter.Apply(this));
                    var vDrawnImage = vSVGDocument.Draw();
                    var vTempImage = AForge.Imaging.Image.Clone(vDrawnImage, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    // The 32bpp copy is used from here on, so the raw render is released.
                    vDrawnImage.Dispose();
                    this.Filters.ForEach(_Filter => _Filter.ApplyBeforeFilter(vTempImage, g, vArea, FilterScale, this.SVGStaticImageList));
                    this.Filters.ForEach(_Filter => vTempImage = _Filter.Apply(vTempImage));
                    this.Filters.ForEach(_Filter => _Filter.ApplyAfterFilter(vTempImage, g, vArea, FilterScale, this.SVGStaticImageList));

                    DrawLayer(g, ImageLayerType.Lower, vArea);
                    // The source rectangle is the area's size in pixels, and alpha is scaled by
                    // Opacity.
                    g.DrawImage(vTempImage, Rectangle.Round(vArea), 0, 0, vArea.Width, vArea.Height, GraphicsUnit.Pixel, GetImageAttribute(this.Opacity));
                    this.Filters.ForEach(_Filter => _Filter.ApplyAfterDrawImage(vTempImage, g, vArea, FilterScale, this.SVGStaticImageList));
                    DrawLayer(g, ImageLayerType.Upper, vArea);

                    // The filtered image stays with the item until RefreshStaticImage disposes it.
                    this.SVGStaticImage = vTempImage;
                }
                else
                {
                    // On a cache hit no filter or hook runs. The whole cached image is scaled into
                    // the area.
                    DrawLayer(g, ImageLayerType.Lower, vArea);
                    g.DrawImage(this.SVGStaticImage, Rectangle.Round(vArea), 0, 0, this.SVGStaticImage.Width, this.SVGStaticImage.Height, GraphicsUnit.Pixel, GetImageAttribute(this.Opacity));
                    DrawLayer(g, ImageLayerType.Upper, vArea);
                }
            }
            else if (this.SourceImage != null)
            {
                // An item made from a bitmap has no SVG document and draws its picture instead.
                g.DrawImage(this.SourceImage, Rectangle.Round(vArea), 0, 0, this.SourceImage.Width, this.SourceImage.Height, GraphicsUnit.Pixel, GetImageAttribute(this.Opacity));
            }
            // The caption box is filled over whatever was drawn above, in the same area. It uses
            // white when no BackColor is set and appends Description on a second line.
            if (this.ShowBorder)
            {
                // Color.Empty means no background was chosen.
                if (this.BackColor == Color.Empty)
                {
                    g.FillRectangle(new SolidBrush(Color.White), vArea.Left, vArea.Top, vArea.Width, vArea.Height);
                }
                else
                {
                    g.FillRectangle(new SolidBrush(this.BackColor), vArea.Left, vArea.Top, vArea.Width, vArea.Height);
                }
                if (!string.IsNullOrEmpty(this.Text))
                {
                    StringFormat vFormat = new StringFormat();
                    vFormat.Alignment = StringAlignment.Center;
                    vFormat.LineAlignment = StringAlignment.Center;
                    var vStr = this.Text;
                    if (!string.IsNullOrEmpty(this.Description))
                        vStr += "\r\n" + this.Description;
                    // Centred both ways in the area, in Tahoma 12 black.
                    g.DrawString(vStr, new Font("Tahoma", 12), new SolidBrush(Color.Black), vArea, vFormat);
                }
                // The outline is drawn last, so it stays visible over the fill and text.
                g.DrawRectangle(new Pen(Color.Black), Rectangle.Round(vArea));
            }
        }

        /// <summary>
        /// Draws the layers of one type, highest Index first, so lower indices end up on top. Each
        /// one is placed at the area's top-left plus its Location.
        /// </summary>
        private void DrawLayer(Graphics g, ImageLayerType pType, RectangleF pArea)
        {
            var vLayerList = this.SVGStaticImageList.OrderByDescending(_Layer => _Layer.Index).Where(_Layer => _Layer.Type == pType).ToList();
            foreach (var vLayer in vLayerList)
            {
                g.DrawImage(vLayer.Image, new PointF(pArea.X + vLayer.Location.X, pArea.Y + vLayer.Location.Y));
            }
        }
    }
}
