using System.Collections.Generic;
using System.Drawing;

namespace IxraFen.Drawing.Filters {
	/// <summary>
	/// Flipping happens to the drawn bitmap after the other filters, through ApplyAfterFilter, and
	/// not through Apply.
	/// </summary>
	[System.Serializable]
	public class FlipFilter : DrawFilter {
		public RotateFlipType Value = RotateFlipType.RotateNoneFlipNone;

		private RotateFlipType BaseValue = RotateFlipType.RotateNoneFlipNone;

		public FlipFilter(RotateFlipType pValue) {
			Name = "flip";
			Accumulated = false;

			Value = pValue;
		}

		public override void ChangeValue(params object[] pValues) {
			if(pValues != null && pValues.Length >= 1) {
				Value = (RotateFlipType)pValues[0];
			}
		}

		/// <summary>
		/// A flip replaces the current value instead of adding to it.
		/// </summary>
		public override void AddFilterValue(DrawFilter pFilter) {
			Value = (pFilter as FlipFilter).Value;
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as FlipFilter).Value;
		}

		public override void ApplyAfterFilter(Bitmap pImage, Graphics pGraphics, RectangleF pArea, float pScale, List<DrawItem.DrawImageLayer> pLayerList) {
			pImage.RotateFlip(Value);
		}

		/// <summary>
		/// A 32bpp ARGB copy of a layer image, as DrawImage takes of its own drawing, flipped in
		/// place like the item by each of its FlipFilters. The fresh image it is given is disposed
		/// once copied.
		/// </summary>
		public static Bitmap FlipLikeItem(DrawItem pDrawItem, Bitmap pImage) {
			Bitmap lImage = AForge.Imaging.Image.Clone(pImage, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			pImage.Dispose();
			pDrawItem.Filters.ForEach(_Filter => {
				if(_Filter is FlipFilter) {
					(_Filter as FlipFilter).ApplyAfterFilter(lImage, null, RectangleF.Empty, 1.0f, null);
				}
			});
			return lImage;
		}

		public override DrawFilter Clone() {
			FlipFilter lNew = new FlipFilter(Value); //we do not want to copy the Enabled value

			return lNew;
		}

		public override void KeepTempValue() {
			BaseValue = Value;
		}

		public override void CleanTempValue() {
			BaseValue = RotateFlipType.RotateNoneFlipNone;
		}
	}
}
