/*
 * Draws a blurred drop shadow beneath an item. Apply(DrawItem) builds a shadow bitmap of the item
 * in the shadow colour, flips it like the item and caches it. A later ApplyBeforeFilter blurs that
 * cached bitmap and draws it at Opacity into a new lower layer, shifted by Offset times the
 * drawing scale. Offset is derived from Angle and Distance, so every path that changes them calls
 * RefreshOffset.
 */
using System.Drawing;
using AForge.Imaging.Filters;
using System;

namespace IxraFen.Drawing.Filters {
	[System.Serializable]
	public class ShadowFilter : DrawFilter {
		public Color Value = Color.Empty;

		private Color BaseValue = Color.Empty;

		public int Opacity = 50;

		public PointF Offset = new PointF(-20, -20);
		public int Angle = 90;
		public int Distance = 10;
		public int Size = 10;

		/// <summary>
		/// Not serialized, so after deserialization it is null until Apply(DrawItem) runs, and
		/// ApplyBeforeFilter draws nothing until then.
		/// </summary>
		[System.NonSerialized]
		private Bitmap _ShadowImage = null;

		public ShadowFilter(Color pValue, int pOpacity, int pAngle, int pDistance) {
			Name = "shadow";
			Accumulated = false;

			Value = pValue;
			Opacity = pOpacity;
			Angle = pAngle;
			Distance = pDistance;
			RefreshOffset();
		}

		/// <summary>
		/// Converts polar to Cartesian: Angle 90 with Distance 10 gives about (0, 10), which moves
		/// the shadow down in screen coordinates, and Angle 0 gives (10, 0).
		/// </summary>
		private void RefreshOffset() {
			double angle = Angle * Math.PI / 180;
			Offset = new PointF(Distance * (float)Math.Cos(angle), Distance * (float)Math.Sin(angle));
		}

		public override void ChangeValue(params object[] pValues) {
			if (pValues != null && pValues.Length >= 1) {
				Value = (Color)pValues[0];
			}
		}
		
		public override void AddFilterValue(DrawFilter pFilter) {
			Value = (pFilter as ShadowFilter).Value;
			Opacity = (pFilter as ShadowFilter).Opacity;
			Angle = (pFilter as ShadowFilter).Angle;
			Distance = (pFilter as ShadowFilter).Distance;
			RefreshOffset();
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as ShadowFilter).Value;
			Opacity = (pFilter as ShadowFilter).Opacity;
			Angle = (pFilter as ShadowFilter).Angle;
			Distance = (pFilter as ShadowFilter).Distance;
			RefreshOffset();
		}

		public override void Apply(DrawItem pDrawItem) {
			if(Enabled) {
				_ShadowImage = FlipFilter.FlipLikeItem(pDrawItem, pDrawItem.GetShadowImage(Value, true, 0, 0));
			}
			base.Apply(pDrawItem);
		}

		public override void ApplyBeforeFilter(Bitmap pImage, Graphics pGraphics, RectangleF pArea, float pScale, System.Collections.Generic.List<DrawItem.DrawImageLayer> pLayerList) {
			if(Enabled) {
				if(_ShadowImage == null) return;

				DrawItem.DrawImageLayer tLayer = new DrawItem.DrawImageLayer();
				tLayer.Type = DrawItem.ImageLayerType.Lower;
				tLayer.Index = DrawItem.LAYER_INDEX_SHADOW;
				pLayerList.Add(tLayer);

				RectangleF lSource = new RectangleF(0, 0, pImage.Width, pImage.Height);

				// The layer grows by the scaled offset on each axis. With Offset (0, 10) and scale
				// 2, a 100x80 image gets a 100x100 layer placed 20 pixels down.
				tLayer.Image = new Bitmap(pImage.Width + Convert.ToInt32(Math.Abs(Offset.X * pScale)), pImage.Height + Convert.ToInt32(Math.Abs(Offset.Y * pScale)), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				tLayer.Location = new PointF(Offset.X * pScale, Offset.Y * pScale);

				using(Graphics g = Graphics.FromImage(tLayer.Image)) {
					Bitmap lShadowImage = _ShadowImage;
					new Blur().ApplyInPlace(lShadowImage);
					// The shadow is stretched into a rectangle the size of pImage, and the
					// ImageAttributes from DrawItem apply Opacity.
					g.DrawImage(lShadowImage, Rectangle.Round(lSource), 0, 0, lShadowImage.Width, lShadowImage.Height, GraphicsUnit.Pixel, DrawItem.GetImageAttribute(Opacity));
				}
			}
		}

		public override Bitmap Apply(Bitmap pImage) {
			return pImage;
		}

		public override DrawFilter Clone() {
			ShadowFilter lNew = new ShadowFilter(Value, Opacity, Angle, Distance); //we do not want to copy the Enabled value

			return lNew;
		}

		public override void KeepTempValue() {
			BaseValue = Value;
		}

		public override void CleanTempValue() {
			BaseValue = Color.Empty;
		}
	}
}
