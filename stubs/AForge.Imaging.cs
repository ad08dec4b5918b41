// Stand-in for AForge.Imaging, which no registry serves here: only the members the project calls,
// each doing its pixel work on 32bpp ARGB bitmaps.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    public static class Image
    {
        /// <summary>
        /// A copy of the bitmap in the given pixel format. No Graphics is made on the copy, so
        /// libgdiplus can still turn and flip it in place (RotateFlip).
        /// </summary>
        public static Bitmap Clone(Bitmap source, PixelFormat format)
        {
            return source.Clone(new Rectangle(0, 0, source.Width, source.Height), format);
        }

        /// <summary>
        /// Reads the bitmap as ARGB pixels, lets pAction change them, and writes them back.
        /// </summary>
        internal static void Process(Bitmap image, Action<int[], int, int> pAction)
        {
            Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
            BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                int[] pixels = new int[image.Width * image.Height];
                for (int y = 0; y < image.Height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * image.Width, image.Width);
                pAction(pixels, image.Width, image.Height);
                for (int y = 0; y < image.Height; y++)
                    Marshal.Copy(pixels, y * image.Width, data.Scan0 + y * data.Stride, image.Width);
            }
            finally
            {
                image.UnlockBits(data);
            }
        }

        internal static void ProcessEach(Bitmap image, Func<Color, Color> pFunc)
        {
            Process(image, (pixels, width, height) =>
            {
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = pFunc(Color.FromArgb(pixels[i])).ToArgb();
            });
        }

        internal static int Clamp(double value)
        {
            return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
        }

        /// <summary>
        /// A colour from hue (degrees), saturation and lightness (0..1), with the given alpha.
        /// </summary>
        internal static Color FromHsl(int alpha, double hue, double saturation, double lightness)
        {
            double c = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            double h = ((hue % 360) + 360) % 360 / 60;
            double x = c * (1 - Math.Abs(h % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (h < 1) { r = c; g = x; }
            else if (h < 2) { r = x; g = c; }
            else if (h < 3) { g = c; b = x; }
            else if (h < 4) { g = x; b = c; }
            else if (h < 5) { r = x; b = c; }
            else { r = c; b = x; }
            double m = lightness - c / 2;
            return Color.FromArgb(alpha, Clamp((r + m) * 255), Clamp((g + m) * 255), Clamp((b + m) * 255));
        }
    }
}

namespace AForge.Imaging.Filters
{
    using Image = AForge.Imaging.Image;

    /// <summary>
    /// Turns the hue of every pixel by the given degrees (-180..180).
    /// </summary>
    public class HueModifier
    {
        private int _Hue;
        public HueModifier(int hue) { _Hue = hue; }

        public void ApplyInPlace(Bitmap image)
        {
            Image.ProcessEach(image, c => Image.FromHsl(c.A, c.GetHue() + _Hue, c.GetSaturation(), c.GetBrightness()));
        }
    }

    /// <summary>
    /// Adds the given amount (-255..255) to the red, green and blue channels.
    /// </summary>
    public class BrightnessCorrection
    {
        private int _Adjust;
        public BrightnessCorrection(int adjustValue) { _Adjust = adjustValue; }

        public void ApplyInPlace(Bitmap image)
        {
            Image.ProcessEach(image, c => Color.FromArgb(c.A, Image.Clamp(c.R + _Adjust), Image.Clamp(c.G + _Adjust), Image.Clamp(c.B + _Adjust)));
        }
    }

    /// <summary>
    /// Changes the saturation by the given share (-1..1): -1 gives grey, 0 leaves it.
    /// </summary>
    public class SaturationCorrection
    {
        private float _Adjust;
        public SaturationCorrection(float adjustValue) { _Adjust = adjustValue; }

        public void ApplyInPlace(Bitmap image)
        {
            Image.ProcessEach(image, c => Image.FromHsl(c.A, c.GetHue(), Math.Min(1, c.GetSaturation() * (1 + _Adjust)), c.GetBrightness()));
        }
    }

    /// <summary>
    /// Keeps in each colour channel only the bits that the overlay's pixel also has; alpha stays.
    /// </summary>
    public class Intersect
    {
        private Bitmap _Overlay;
        public Intersect(Bitmap overlayImage) { _Overlay = overlayImage; }

        public void ApplyInPlace(Bitmap image)
        {
            int[] overlay = null;
            Image.Process(_Overlay, (pixels, width, height) => overlay = (int[])pixels.Clone());
            Image.Process(image, (pixels, width, height) =>
            {
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = (pixels[i] & (overlay[i] | unchecked((int)0xFF000000)));
            });
        }
    }

    /// <summary>
    /// Softens the picture, alpha included, with a 5×5 weighted kernel.
    /// </summary>
    public class Blur
    {
        private static readonly int[] Weights = { 1, 2, 3, 2, 1 };

        public void ApplyInPlace(Bitmap image)
        {
            Image.Process(image, (pixels, width, height) =>
            {
                int[] source = (int[])pixels.Clone();
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        double a = 0, r = 0, g = 0, b = 0, total = 0;
                        for (int dy = -2; dy <= 2; dy++)
                            for (int dx = -2; dx <= 2; dx++)
                            {
                                int sx = x + dx, sy = y + dy;
                                if (sx < 0 || sy < 0 || sx >= width || sy >= height) continue;
                                Color c = Color.FromArgb(source[sy * width + sx]);
                                int w = Weights[dx + 2] * Weights[dy + 2];
                                a += c.A * w;
                                r += c.R * c.A * w;
                                g += c.G * c.A * w;
                                b += c.B * c.A * w;
                                total += w;
                            }
                        pixels[y * width + x] = a == 0 ? 0 : Color.FromArgb(Image.Clamp(a / total), Image.Clamp(r / a), Image.Clamp(g / a), Image.Clamp(b / a)).ToArgb();
                    }
            });
        }
    }
}
