/*
 * Exercises DrawCanvas through simulated mouse, key and paint events. The tests cover selecting by
 * click, band and group, moving by mouse and arrow keys, and resizing by handle. They also cover
 * making single items and grids with the drawing tool, painting the board image, zooming and
 * panning, click and read-only modes, and filtering the selection. Box adds a plain item with a
 * given area and group, and Drag sends down, move and up at two points, so a drag to its own start
 * point acts as a click. Four tests host the canvas in a form, and the sorting, paint, click-mode
 * and filter tests use it unhosted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxraFen.Drawing;
using IxraFen.Drawing.Filters;
using Xunit;

public class DrawCanvasTests
{
    static DrawItem Box(DrawCanvas pCanvas, float pX, float pY, float pWidth, float pHeight, string pGroup = "")
    {
        DrawItem item = new DrawItem();
        item.Area = new RectangleF(pX, pY, pWidth, pHeight);
        item.Group = pGroup;
        pCanvas.AddUnit(item, false);
        return item;
    }

    /// <summary>
    /// Down at the first point, move and up at the second, with no steps between, so the whole
    /// offset arrives in one move.
    /// </summary>
    static void Drag(DrawCanvas pCanvas, int pX1, int pY1, int pX2, int pY2)
    {
        Ui.Mouse(pCanvas, "OnMouseDown", pX1, pY1);
        Ui.Mouse(pCanvas, "OnMouseMove", pX2, pY2);
        Ui.Mouse(pCanvas, "OnMouseUp", pX2, pY2);
    }

    [Fact]
    public void ClickBandAndGroupSelectThenDragArrowsResizeAndDelete()
    {
        DrawCanvas canvas = new DrawCanvas();
        using (Form form = Ui.Host(canvas))
        {
            DrawItem a = Box(canvas, 20, 20, 50, 40);
            DrawItem b = Box(canvas, 100, 100, 30, 30);
            DrawItem g1 = Box(canvas, 200, 20, 20, 20, "g");
            DrawItem g2 = Box(canvas, 230, 20, 20, 20, "G");

            // (30, 30) lies inside a's 20..70 × 20..60, so the click selects a alone.
            Drag(canvas, 30, 30, 30, 30);
            Assert.Equal(new[] { a }, canvas.SelectedDrawItems);
            // g1 and g2 have the groups "g" and "G", differing only in case, yet clicking g1
            // selects both. They are ordered by X because the test does not fix the selection
            // order.
            Drag(canvas, 210, 30, 210, 30);
            Assert.Equal(new[] { g1, g2 }, canvas.SelectedDrawItems.OrderBy(i => i.Area.X));
            // The band from (5, 5) to (150, 150) wholly holds a and b and misses the boxes at x
            // 200 and beyond.
            Drag(canvas, 5, 5, 150, 150);
            Assert.Equal(new[] { a, b }, canvas.SelectedDrawItems);

            bool moved = false;
            canvas.ItemLocationChanged += (s, e) => moved = true;
            // A click on empty canvas clears the selection, then a click on a selects it alone, so
            // the next drag moves only a.
            Drag(canvas, 300, 250, 300, 250);
            Drag(canvas, 30, 30, 30, 30);
            // The drag offset (5, 8) moves a from (20, 20) to (25, 28) and raises
            // ItemLocationChanged.
            Drag(canvas, 30, 30, 35, 38);
            Assert.True(moved);
            Assert.Equal(new PointF(25, 28), a.Area.Location);

            // Each arrow key moves the selection 10 pixels: Left takes x from 25 to 15 and Down
            // takes y from 28 to 38.
            Ui.Call(canvas, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Left));
            Ui.Call(canvas, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Down));
            Assert.Equal(new PointF(15, 38), a.Area.Location);

            // The right handle sits in the middle of the frame's right side, 2 pixels out.
            Drag(canvas, 64, 58, 100, 58);
            // Resizing puts the right side at the pointer: 100 − 15 = 85 wide, while x, y and the
            // height of 40 stay.
            Assert.Equal(new RectangleF(15, 38, 85, 40), a.Area);

            // Deleting removes a and empties the selection. RemoveUnit then takes b, leaving g1
            // and g2.
            canvas.DeleteSelectedUnit();
            Assert.DoesNotContain(a, canvas.DrawItems);
            Assert.Empty(canvas.SelectedDrawItems);
            canvas.RemoveUnit(b);
            Assert.Equal(2, canvas.DrawItems.Count);
        }
    }

    [Fact]
    public void DrawingToolCreatesOneItemOrAGridFromTheBand()
    {
        DrawCanvas canvas = new DrawCanvas();
        using (Form form = Ui.Host(canvas))
        {
            int reported = 0;
            // The handler reads DrawItems when the event fires, so reported shows the count after
            // each change.
            canvas.UnitCountChanged += (s, e) => reported = canvas.DrawItems.Count;
            canvas.CursorSelection = DrawCanvas.SelectionType.Rectangle;
            // At scale 2 the screen band (20, 20)–(60, 50) becomes the item area (10, 10, 20, 15):
            // every screen value is halved.
            canvas.CanvasScale = 2;
            Drag(canvas, 20, 20, 60, 50);
            Assert.Equal(1, reported);
            Assert.Equal(new RectangleF(10, 10, 20, 15), canvas.DrawItems[0].Area);
            Assert.True(canvas.DrawItems[0].ShowBorder);

            canvas.CanvasScale = 1;
            // The scale is reset and the canvas emptied so the grid's cell sizes and item indexes
            // start clean.
            canvas.RemoveAllUnit();
            canvas.UnitCreateType = DrawCanvas.CreateType.Grid;
            canvas.GridColumnRowCount = new DrawCanvas.ColumnRowCount { RowCount = 2, ColumnCount = 3 };
            // The 150 × 100 band splits into 3 columns and 2 rows of 50 × 50 cells, stored row by
            // row. Cell 2 sits at x 10 + 50 = 60, and cell 4 opens the second row at y 60.
            Drag(canvas, 10, 10, 160, 110);
            Assert.Equal(6, reported);
            Assert.All(canvas.DrawItems, i => Assert.Equal("1", i.Group));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, canvas.DrawItems.Select(i => i.GroupIndex));
            Assert.Equal(new RectangleF(60, 10, 50, 50), canvas.DrawItems[1].Area);
            Assert.Equal(new RectangleF(10, 60, 50, 50), canvas.DrawItems[3].Area);

            // The next grid gets the next group number.
            Drag(canvas, 200, 10, 260, 70);
            // The second grid fills indexes 6 to 11, and its last cell carries group "2".
            Assert.Equal("2", canvas.DrawItems[11].Group);
        }
    }

    [Fact]
    public void GroupResizeLaysOutColumnsByWidthAndRowsByHeight()
    {
        DrawCanvas canvas = new DrawCanvas();
        using (Form form = Ui.Host(canvas))
        {
            form.Text = "host";
            canvas.CursorSelection = DrawCanvas.SelectionType.Rectangle;
            canvas.UnitCreateType = DrawCanvas.CreateType.Grid;
            canvas.GridColumnRowCount = new DrawCanvas.ColumnRowCount { RowCount = 2, ColumnCount = 3 };
            Drag(canvas, 10, 10, 160, 110);
            canvas.CursorSelection = DrawCanvas.SelectionType.Selection;
            // Clicking one cell selects the whole grid, because all six share one group.
            Drag(canvas, 30, 30, 30, 30);
            Assert.Equal(6, canvas.SelectedDrawItems.Count);

            // Bottom-right handle of the frame (8, 8, 154, 104), dragged 30 pixels out.
            Drag(canvas, 159, 109, 189, 139);
            List<DrawItem> items = canvas.DrawItems;
            float width = items[0].Area.Width, height = items[0].Area.Height;
            // The frame grows by 30 each way, so each column is about (150 + 30) / 3 = 60 wide and
            // each row (100 + 30) / 2 = 65 high.
            Assert.InRange(width, 55, 65);
            Assert.InRange(height, 60, 70);
            Assert.All(items, i => Assert.Equal(new SizeF(width, height), i.Area.Size));
            // Cells still abut after the resize: each column starts where the one before it ends,
            // and each row likewise.
            Assert.Equal(items[0].Area.Right, items[1].Area.X, 2);
            Assert.Equal(items[0].Area.Bottom, items[3].Area.Y, 2);
            // The host form's title is unchanged by the group resize.
            Assert.Equal("host", form.Text);
        }
    }

    [Fact]
    public void SortedSelectionFollowsTheCanvasOrder()
    {
        DrawCanvas canvas = new DrawCanvas();
        for (int i = 0; i < 11; i++) Box(canvas, i * 10, 0, 5, 5);
        // Selected out of order, 10 then 2, the sorted list follows the items' positions in
        // DrawItems.
        canvas.SelectedDrawItems.Add(canvas.DrawItems[10]);
        canvas.SelectedDrawItems.Add(canvas.DrawItems[2]);
        Assert.Equal(new[] { canvas.DrawItems[2], canvas.DrawItems[10] }, canvas.GetSortedSelectedUnit());
    }

    [Fact]
    public void PaintMakesTheBoardImageAndTheExtentOfAllItems()
    {
        DrawCanvas canvas = new DrawCanvas();
        canvas.Size = new Size(500, 400);
        Bitmap picture = new Bitmap(50, 40);
        using (Graphics g = Graphics.FromImage(picture)) g.Clear(Color.Lime);
        DrawItem a = new DrawItem(picture);
        a.Area = new RectangleF(10, 10, 50, 40);
        canvas.AddUnit(a, false);
        Box(canvas, 100, 120, 20, 20);
        canvas.BoardImageBackColor = Color.Yellow;

        Bitmap screen = new Bitmap(500, 400);
        using (Graphics g = Graphics.FromImage(screen))
            Ui.Call(canvas, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 500, 400)));

        // The extent is the far corner of all items from the origin: the box's right 100 + 20 =
        // 120 and bottom 120 + 20 = 140.
        Assert.Equal(new SizeF(120, 140), canvas.MaxCanvasSize);
        Bitmap board = canvas.GetBoardImage();
        // The board image is as large as the canvas. (20, 20) falls on the lime picture and (300,
        // 300) on bare background.
        Assert.Equal(new Size(500, 400), board.Size);
        Assert.Equal(Color.Lime.ToArgb(), board.GetPixel(20, 20).ToArgb());
        Assert.Equal(Color.Yellow.ToArgb(), board.GetPixel(300, 300).ToArgb());
        Assert.Equal(Color.Lime.ToArgb(), screen.GetPixel(20, 20).ToArgb());

        canvas.BoardImageDrawBackground = false;
        using (Graphics g = Graphics.FromImage(screen))
            Ui.Call(canvas, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 500, 400)));
        // With the background turned off the board image is transparent where no item lies.
        Assert.Equal(0, canvas.GetBoardImage().GetPixel(300, 300).A);

        // A smaller board is centred, its corner at (70, 60); a box stands at its board position.
        canvas.BoardSize = new Size(360, 280);
        Box(canvas, 100, 100, 80, 60).ShowBorder = true;
        using (Graphics g = Graphics.FromImage(screen))
            Ui.Call(canvas, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 500, 400)));
        // The board image starts at the board corner, so the box's left border at canvas x 100
        // lands at 100 − 70 = 30, and y 70 lies within its 40..100 span.
        Assert.Equal(Color.Black.ToArgb(), canvas.GetBoardImage().GetPixel(30, 70).ToArgb());

        // With the board alone shown, the picture outside the board is cut off on the screen.
        canvas.ShowBoardOnly = true;
        screen = new Bitmap(500, 400);
        using (Graphics g = Graphics.FromImage(screen))
            Ui.Call(canvas, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, 500, 400)));
        // (20, 20) lies left of and above the board corner (70, 60), so it stays transparent,
        // while (140, 130) inside the board shows white.
        Assert.Equal(0, screen.GetPixel(20, 20).A);
        Assert.Equal(Color.White.ToArgb(), screen.GetPixel(140, 130).ToArgb());
    }

    [Fact]
    public void ZoomAndPan()
    {
        DrawCanvas canvas = new DrawCanvas();
        using (Form form = Ui.Host(canvas))
        {
            // Zooming to 1.5 grows the canvas past the host's client area, which makes the later
            // pans possible.
            canvas.ScaleCanvas(1.5f);
            Assert.Equal(1.5f, canvas.CanvasScale);
            Assert.True(canvas.Width > form.ClientSize.Width && canvas.Height > form.ClientSize.Height);
            // (−300, −300) lies within the allowed range and is kept as given.
            canvas.Location = canvas.CheckCanvasLocation(new Point(-300, -300));

            Ui.Mouse(canvas, "OnMouseWheel", 10, 10, -120);
            // One wheel step of −120 moves the canvas 60 pixels up, from y −300 to −360.
            Assert.Equal(new Point(-300, -360), canvas.Location);

            canvas.ControlMovingMode = true;
            Ui.Mouse(canvas, "OnMouseDown", 100, 100);
            Ui.Mouse(canvas, "OnMouseMove", 110, 80);
            Ui.Mouse(canvas, "OnMouseUp", 110, 80);
            // In moving mode a drag by (+10, −20) moves the canvas by the same amount: (−300,
            // −360) becomes (−290, −380).
            Assert.Equal(new Point(-290, -380), canvas.Location);

            // A pan never leaves a gap inside the host.
            Assert.Equal(Point.Empty, canvas.CheckCanvasLocation(new Point(50, 50)));
        }
    }

    [Fact]
    public void ClickModeReportsItemsAndReadonlyIgnoresThem()
    {
        DrawCanvas canvas = new DrawCanvas();
        DrawItem a = Box(canvas, 20, 20, 50, 40);
        DrawItem b = Box(canvas, 100, 20, 50, 40);
        a.AllowClick = true;
        List<DrawItem> clicked = new List<DrawItem>();
        canvas.ItemSelected += (s, e) => clicked.Add(e.Item);

        canvas.CanvasMode = DrawCanvas.Mode.Click;
        Ui.Mouse(canvas, "OnMouseDown", 30, 30);
        Ui.Mouse(canvas, "OnMouseDown", 110, 30);
        // Only a allows clicks, so the click on b is not reported, and click mode selects nothing.
        Assert.Equal(new[] { a }, clicked);
        Assert.Empty(canvas.SelectedDrawItems);

        canvas.CanvasMode = DrawCanvas.Mode.Readonly;
        Ui.Mouse(canvas, "OnMouseDown", 30, 30);
        // Read-only mode reports no click even on a, so the list still holds only the first one.
        Assert.Single(clicked);
        Assert.Empty(canvas.SelectedDrawItems);
    }

    [Fact]
    public void ApplyFilterReachesEverySelectedItem()
    {
        DrawCanvas canvas = new DrawCanvas();
        DrawItem a = DrawItemTests.NewMotif(), b = DrawItemTests.NewMotif(), c = DrawItemTests.NewMotif();
        canvas.AddUnit(a, false); canvas.AddUnit(b, false); canvas.AddUnit(c, false);
        canvas.SelectedDrawItems.AddRange(new[] { a, b });
        canvas.ApplyFilter(new LightnessFilter(50));
        // Applying the same filter twice leaves one LightnessFilter at 50 on each selected item,
        // not 100.
        canvas.ApplyFilter(new LightnessFilter(50));
        Assert.Equal(50, ((LightnessFilter)a.Filters.Single()).Value);
        Assert.Equal(50, ((LightnessFilter)b.Filters.Single()).Value);
        // c was never selected and gets no filter.
        Assert.Empty(c.Filters);

        // Each item keeps its own filter, so a later change to one item leaves the other alone.
        canvas.ApplyFilter(new HueFilter(60));
        canvas.SelectedDrawItems.Remove(b);
        canvas.ApplyFilter(new HueFilter(-120));
        // HueFilter(60) reached a and b, but −120 reached only a after b left the selection, so b
        // still holds 60.
        Assert.Equal(60, b.Filters.OfType<HueFilter>().Single().Value);
    }
}
