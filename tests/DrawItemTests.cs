/*
 * Checks DrawItem drawing and state. It covers an SVG motif cropped and drawn at its area, bitmap
 * items, opacity, and thumbnails. It also covers keeping the aspect ratio, temporary scaling, and
 * the colour, flip, shadow and stroke filters. Recolouring as a shape, merging repeated filters,
 * and saving and restoring through Serial are tested too. NewMotif makes an item from the Motif
 * SVG with a fresh temp file path and moves it. Draw paints an item onto a new transparent bitmap,
 * so pixel checks read canvas coordinates. At the default position (10, 10) the blue bar runs
 * along the top, and the red block's bottom lies near y 61.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using IxraFen.Drawing;
using IxraFen.Drawing.Filters;
using IxraFen.General;
using Xunit;

public class DrawItemTests
{
    // A blue bar across the top and a red block under its left end: 100×50, drawn 103×53 once
    // the viewBox is cropped to the path with its margin.
    public const string Motif = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"120\" height=\"80\">"
        + "<rect x=\"0\" y=\"0\" width=\"100\" height=\"20\" fill=\"#3060c0\"/>"
        + "<rect x=\"0\" y=\"20\" width=\"30\" height=\"30\" fill=\"#c03030\"/></svg>";

    public static DrawItem NewMotif(float pX = 10, float pY = 10)
    {
        // The area is reset after loading so the item keeps its cropped 103 × 53 size but moves to
        // the requested corner.
        DrawItem item = DrawItem.GetDrawItemFromContent(Motif, Path.GetTempFileName());
        item.Area = new RectangleF(pX, pY, item.Area.Width, item.Area.Height);
        return item;
    }

    /// <summary>
    /// Draws the item on a transparent board and returns it.
    /// </summary>
    public static Bitmap Draw(DrawItem pItem, int pWidth = 260, int pHeight = 160)
    {
        Bitmap board = new Bitmap(pWidth, pHeight);
        using (Graphics g = Graphics.FromImage(board)) pItem.DrawImage(g);
        return board;
    }

    /// <summary>
    /// Samples the middle of the blue bar: 50 right and 10 down from the item's corner.
    /// </summary>
    static Color Bar(Bitmap pBoard, DrawItem pItem) { return pBoard.GetPixel((int)pItem.Area.X + 50, (int)pItem.Area.Y + 10); }

    [Fact]
    public void SvgItemIsDrawnAtItsAreaWithItsOpacity()
    {
        DrawItem item = NewMotif();
        Assert.True(item.IsSVG);
        Assert.Equal(new SizeF(103, 53), item.Area.Size);
        Bitmap board = Draw(item);
        // Only the colour is compared, with alpha forced to 255. The bar's fill #3060c0 is (48,
        // 96, 192).
        Assert.Equal(Color.FromArgb(48, 96, 192), Color.FromArgb(Bar(board, item).ToArgb() | unchecked((int)0xFF000000)));
        // (25, 46) lies inside the red block, whose fill has red 192.
        Assert.Equal(192, board.GetPixel(25, 46).R);
        Assert.Equal(0, board.GetPixel(5, 5).A);
        // (90, 46) lies under the bar but right of the red block, where the motif has nothing.
        Assert.Equal(0, board.GetPixel(90, 46).A);

        item.Opacity = 50;
        // Opacity 50 halves the alpha to about 128, hence the range 120..135.
        Assert.InRange(Bar(Draw(item), item).A, 120, 135);
    }

    [Fact]
    public void ThumbnailKeepRatioAndScale()
    {
        DrawItem item = NewMotif();
        Bitmap thumb = item.GetSVGImage(26);
        // The thumbnail keeps the 103:53 ratio, so a height of 26 gives a width of about 26 × 103
        // / 53 ≈ 50.5.
        Assert.Equal(26, thumb.Height);
        Assert.InRange(thumb.Width, 50, 52);

        RectangleF kept = item.KeepRatio(new RectangleF(0, 0, 206, 10), DrawCanvas.Direction.Right);
        // Dragged to the right, the width of 206 wins and the height follows the ratio: 206 × 53 /
        // 103 = 106.
        Assert.Equal(106, kept.Height, 1);

        using (item.Scale(2))
            Assert.Equal(new RectangleF(20, 20, 206, 106), item.GetArea());
        Assert.Equal(new RectangleF(10, 10, 103, 53), item.GetArea());

        // Drawn inside a zoom, the picture cached at the item's own size fills the zoomed area.
        Draw(item);
        using (item.Scale(2))
        {
            Bitmap zoomed = Draw(item);
            // At scale 2 the item covers (20, 20) to about (226, 126). (200, 30) falls in the blue
            // bar and (40, 110) in the red block.
            Assert.Equal(192, zoomed.GetPixel(200, 30).B);
            Assert.Equal(192, zoomed.GetPixel(40, 110).R);
        }
    }

    [Fact]
    public void BitmapItemIsDrawn()
    {
        Bitmap picture = new Bitmap(20, 10);
        using (Graphics g = Graphics.FromImage(picture)) g.Clear(Color.Lime);
        DrawItem item = new DrawItem(picture);
        // A bitmap item takes its picture's size, 20 × 10.
        Assert.Equal(new SizeF(20, 10), item.Area.Size);
        item.Area = new RectangleF(30, 40, 20, 10);

        Bitmap board = Draw(item);
        // (35, 45) lies inside the area 30..50 × 40..50, and (25, 45) lies just left of it.
        Assert.Equal(Color.Lime.ToArgb(), board.GetPixel(35, 45).ToArgb());
        Assert.Equal(0, board.GetPixel(25, 45).A);
    }

    [Fact]
    public void ColourFiltersChangeTheDrawnPixels()
    {
        DrawItem item = NewMotif();
        item.AddFilter(new HueFilter(180));
        Color hue = Bar(Draw(item), item);
        // The bar's hue is 220°, and turned by 180 it becomes 40°, where red is the largest
        // channel.
        Assert.True(hue.R > hue.B, hue.ToString());

        item = NewMotif();
        item.AddFilter(new SaturationFilter(-100));
        Color grey = Bar(Draw(item), item);
        // Saturation −100 leaves grey, with all three channels equal.
        Assert.Equal(grey.R, grey.G);
        Assert.Equal(grey.G, grey.B);

        item = NewMotif();
        item.AddFilter(new LightnessFilter(50));
        Color light = Bar(Draw(item), item);
        // Lightness 50 adds 50 to each channel: (48, 96, 192) becomes (98, 146, 242).
        Assert.Equal(Color.FromArgb(255, 98, 146, 242), light);

        item = NewMotif();
        item.AddFilter(new OpacityFilter(50));
        Assert.InRange(Bar(Draw(item), item).A, 120, 135);

        item = NewMotif();
        item.AddFilter(new MakeMaskFilter());
        Bitmap board = Draw(item);
        // The mask turns every drawn pixel black, bar and block alike, and leaves empty pixels
        // transparent.
        Assert.Equal(Color.Black.ToArgb(), Bar(board, item).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), board.GetPixel(25, 46).ToArgb());
        Assert.Equal(0, board.GetPixel(90, 46).A);
    }

    [Fact]
    public void FlipMirrorsTheItem()
    {
        DrawItem item = NewMotif();
        item.AddFilter(new FlipFilter(RotateFlipType.RotateNoneFlipX));
        Bitmap board = Draw(item);
        // Mirrored within its own area, the red block moves from the left end, x 25, to the right
        // end, x 97.
        Assert.Equal(0, board.GetPixel(25, 46).A);
        Assert.Equal(192, board.GetPixel(97, 46).R);
    }

    [Fact]
    public void ShadowFallsBelowTheItemAndFollowsItsFlip()
    {
        DrawItem item = NewMotif();
        item.AddFilter(new ShadowFilter(Color.Black, 100, 90, 10));
        Bitmap board = Draw(item);
        // The red block ends at y 61; its shadow lies 10 pixels lower.
        Assert.True(board.GetPixel(25, 66).A > 100);
        // (97, 66) lies below the bar's right end, where nothing casts a shadow that low.
        Assert.Equal(0, board.GetPixel(97, 66).A);

        item = NewMotif();
        item.AddFilter(new FlipFilter(RotateFlipType.RotateNoneFlipX));
        // With the flip added first, the shadow follows the block to the right end.
        item.AddFilter(new ShadowFilter(Color.Black, 100, 90, 10));
        board = Draw(item);
        Assert.True(board.GetPixel(97, 66).A > 100);
        Assert.Equal(0, board.GetPixel(25, 66).A);
    }

    [Fact]
    public void StrokeIsDrawnInItsColourAtTheItemsSize()
    {
        DrawItem item = NewMotif();
        item.Area = new RectangleF(10, 10, 206, 106);
        item.AddFilter(new StrokeFilter(Color.Lime, 100, 0, 0));
        Bitmap board = Draw(item);
        // The bar's right edge lies at x 10 + 202; the stroke reaches past it.
        Color edge = board.GetPixel(213, 30);
        // Green far outweighs red and blue just past the bar's edge, so the stroke is drawn in its
        // own colour.
        Assert.True(edge.G > 200 && edge.R < 60 && edge.B < 60, edge.ToString());

        // Flipped, the red block stands at the right and the stroke goes round it there.
        item.AddFilter(new FlipFilter(RotateFlipType.RotateNoneFlipX));
        board = Draw(item);
        Assert.Equal(Color.Lime.ToArgb(), board.GetPixel(152, 90).ToArgb());
        // (74, 90) is where the stroke ran beside the unflipped block, and it is empty once the
        // block has moved right.
        Assert.Equal(0, board.GetPixel(74, 90).A);
    }

    [Fact]
    public void IsShapeRecoloursAnItemAlreadyDrawn()
    {
        DrawItem item = NewMotif();
        // The first Draw caches a picture, so the next check shows that setting IsShape replaces
        // it rather than reusing it.
        Assert.Equal(48, Bar(Draw(item), item).R);
        item.IsShape = true;
        Assert.Equal(Color.Red.ToArgb(), Bar(Draw(item), item).ToArgb());
    }

    [Fact]
    public void CopiedFilterValuesReplaceAndDoNotAdd()
    {
        DrawItem item = NewMotif();
        item.AddFilter(new LightnessFilter(50));
        item.AddFilter(new LightnessFilter(50));
        item.AddFilter(new SaturationFilter(30));
        item.AddFilter(new SaturationFilter(30));
        // Repeats of the same type replace each other: two filters remain, at 50 and 30, not 100
        // and 60.
        Assert.Equal(2, item.Filters.Count);
        Assert.Equal(50, ((LightnessFilter)item.Filters[0]).Value);
        Assert.Equal(30, ((SaturationFilter)item.Filters[1]).Value);

        // The adding path sums onto the value kept by KeepTempValue and stays in range.
        item.Filters[0].KeepTempValue();
        item.AddFilter(new LightnessFilter(250), true);
        // The kept 50 plus 250 gives 300, which is clamped to 255.
        Assert.Equal(255, ((LightnessFilter)item.Filters[0]).Value);
    }

    [Fact]
    public void ItemsWithFiltersAndLayersAreSavedAndRestored()
    {
        DrawItem motif = NewMotif();
        motif.AddFilter(new ShadowFilter(Color.Black, 50, 90, 10));
        motif.AddFilter(new HueFilter(90));
        motif.AddFilter(new StrokeFilter(Color.Lime, 100, 0, 0));
        // Drawing fills SVGStaticImageList, so the save below includes drawn layers.
        Draw(motif);
        Assert.NotEmpty(motif.SVGStaticImageList);
        Bitmap picture = new Bitmap(4, 4);
        picture.SetPixel(1, 1, Color.Lime);
        DrawItem bitmapItem = new DrawItem(picture);

        string saved = Serial.Serialize(new List<DrawItem> { motif, bitmapItem });
        Assert.NotEqual("", saved);
        List<DrawItem> restored = Serial.Deserialize<List<DrawItem>>(saved, null);

        Assert.Equal(2, restored.Count);
        Assert.Equal(motif.Area, restored[0].Area);
        Assert.IsType<ShadowFilter>(restored[0].Filters[0]);
        Assert.Equal(90, ((HueFilter)restored[0].Filters[1]).Value);
        // The restored item keeps as many layers as the saved one.
        Assert.Equal(motif.SVGStaticImageList.Count, restored[0].SVGStaticImageList.Count);
        // The restored item is resolved before drawing, and it then draws the same bar colour as
        // the original.
        restored[0].ResolveImage();
        Assert.Equal(Bar(Draw(motif), motif), Bar(Draw(restored[0]), restored[0]));

        // A filter change drops the drawn layers, and the item is still saved.
        motif.AddFilter(new HueFilter(30));
        Assert.NotEqual("", Serial.Serialize(motif));
        // A restored bitmap item has no SourceImage until ResolveImage rebuilds it, and then its
        // lime pixel at (1, 1) is back.
        Assert.Null(restored[1].SourceImage);
        restored[1].ResolveImage();
        Assert.Equal(Color.Lime.ToArgb(), restored[1].SourceImage.GetPixel(1, 1).ToArgb());
    }
}
