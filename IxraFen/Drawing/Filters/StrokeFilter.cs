/*
 * Adds an outline layer beneath an item. Apply(DrawItem) builds a stroke bitmap in the stroke
 * colour at the item's area size, flips it like the item and caches it. ApplyAfterFilter then
 * hands that cached bitmap to a new lower layer at the edge index, with no offset, blur or opacity
 * applied there. Angle and Distance update Offset through RefreshOffset, as in the shadow filter.
 */
using System.Drawing;
using AForge.Imaging.Filters;
using System;
using IxraFen;

namespace IxraFen.Drawing.Filters {
	[System.Serializable]
	public class StrokeFilter : DrawFilter {
		public Color Value = Color.Black;

		private Color BaseValue = Color.Black;

		public int Opacity = 100;

		public PointF Offset = new PointF(-20, -20);
		public int Angle = 90;
		public int Distance = 10;
		public int Size = 10;

		/// <summary>
		/// Not serialized, so it stays null after deserialization until the next Apply(DrawItem),
		/// and ApplyAfterFilter adds no layer while it is null.
		/// </summary>
		[System.NonSerialized]
		private Bitmap _StrokeImage = null;

		/// <summary>
		/// Keeps the field defaults of black at opacity 100, and leaves Offset at (-20, -20)
		/// because RefreshOffset is not called here.
		/// </summary>
		public StrokeFilter() {
			Name = "stroke";
			Accumulated = false;
		}

		public StrokeFilter(Color pValue, int pOpacity, int pAngle, int pDistance) {
			Name = "stroke";
			Accumulated = false;

			Value = pValue;
			Opacity = pOpacity;
			Angle = pAngle;
			Distance = pDistance;
			RefreshOffset();
		}

		/// <summary>
		/// Uses the same conversion as the shadow filter: Angle 90 with Distance 10 gives about (0,
		/// 10).
		/// </summary>
		private void RefreshOffset() {
			double angle = Angle * Math.PI / 180;
			Offset = new PointF(Distance * (float)Math.Cos(angle), Distance * (float)Math.Sin(angle));
		}

		public override void ChangeValue(params object[] pValues) {
			if(pValues != null && pValues.Length >= 1) {
				Value = (Color)pValues[0];
			}
		}
		
		public override void AddFilterValue(DrawFilter pFilter) {
			Value = (pFilter as StrokeFilter).Value;
			Opacity = (pFilter as StrokeFilter).Opacity;
			Angle = (pFilter as StrokeFilter).Angle;
			Distance = (pFilter as StrokeFilter).Distance;
			RefreshOffset();
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as StrokeFilter).Value;
			Opacity = (pFilter as StrokeFilter).Opacity;
			Angle = (pFilter as StrokeFilter).Angle;
			Distance = (pFilter as StrokeFilter).Distance;
			RefreshOffset();
		}

		/// <summary>
		/// The stroke image is built at the item's area size each time a drawing pass runs, and
		/// flipped like the item when the item has a FlipFilter.
		/// </summary>
		public override void Apply(DrawItem pDrawItem) {
			if(Enabled) {
				// Width and height come from the item's Area, so the stroke follows the item's
				// current drawn size.
				float tWidth = pDrawItem.Area.Width, tHeight = pDrawItem.Area.Height;
				
				_StrokeImage = FlipFilter.FlipLikeItem(pDrawItem, pDrawItem.GetStrokeImage(Value, false, tWidth, tHeight, 5));
			}
			base.Apply(pDrawItem);
		}

		public override void ApplyAfterFilter(Bitmap pImage, Graphics pGraphics, RectangleF pArea, float pScale, System.Collections.Generic.List<DrawItem.DrawImageLayer> pLayerList) {
			if(Enabled) {
				if(_StrokeImage == null) return;

				DrawItem.DrawImageLayer tLayer = new DrawItem.DrawImageLayer();
				tLayer.Type = DrawItem.ImageLayerType.Lower;
				tLayer.Index = DrawItem.LAYER_INDEX_EDGE;
				pLayerList.Add(tLayer);

				// The layer takes the cached bitmap itself rather than a copy, so the filter and
				// the layer share that instance until the next Apply(DrawItem) replaces the field.
				tLayer.Image = _StrokeImage;
			}
		}

		public override Bitmap Apply(Bitmap pImage) {
			return pImage;
		}

		public override DrawFilter Clone() {
			StrokeFilter lNew = new StrokeFilter(Value, Opacity, Angle, Distance); //we do not want to copy the Enabled value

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
