/*
 * Combines an image in place with an all-black image of the same size through AForge's Intersect.
 * It carries no value, so its value and temp-value methods do nothing, and a disabled filter
 * returns the image unchanged.
 */
using System.Drawing;
using AForge.Imaging.Filters;

namespace IxraFen.Drawing.Filters {
	[System.Serializable]
	public class MakeMaskFilter : DrawFilter {
		public MakeMaskFilter() {
			Name = "makemask";
			Accumulated = false;
		}

		public override void ChangeValue(params object[] pValues) {
		}

		public override void AddFilterValue(DrawFilter pFilter) {
		}

		public override void CopyFilter(DrawFilter pFilter) {
		}

		public override Bitmap Apply(Bitmap pImage) {
			if(Enabled) {
				Bitmap lBlank = new Bitmap(pImage.Width, pImage.Height);
				// The blank bitmap is cloned into 32bpp ARGB so the overlay has a fixed pixel
				// format. The plain blank is disposed at once, and the clone is filled black and
				// disposed after the intersect.
				Bitmap lImageSource = AForge.Imaging.Image.Clone(lBlank, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				lBlank.Dispose();
				using(Graphics g = Graphics.FromImage(lImageSource)) {
					g.FillRectangle(new SolidBrush(Color.Black), new Rectangle(0, 0, lImageSource.Width, lImageSource.Height));
				}

				new Intersect(lImageSource).ApplyInPlace(pImage);
				lImageSource.Dispose();
			}
			return pImage;
		}

		public override DrawFilter Clone() {
			MakeMaskFilter lNew = new MakeMaskFilter(); //we do not want to copy the Enabled value

			return lNew;
		}

		public override void KeepTempValue() {
			//none
		}

		public override void CleanTempValue() {
			//none
		}
	}
}
