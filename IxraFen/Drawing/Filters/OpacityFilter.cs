/*
 * Holds an opacity from 0 to 100 that is never painted into a bitmap. Apply(DrawItem) writes it to
 * the item's Opacity, or writes 100 when the filter is disabled, and Apply(Bitmap) returns the
 * image untouched.
 */
using System.Drawing;

namespace IxraFen.Drawing.Filters {
	[System.Serializable]
	public class OpacityFilter : DrawFilter {

		//min = 0 / 100 = max
		public int Value = 0;

		//min = 0 / 100 = max
		private int BaseValue = 0;

		public OpacityFilter(int pValue) {
			Name = "opacity";
			Accumulated = false;

			Value = pValue;
		}

		public override void ChangeValue(params object[] pValues) {
			if(pValues != null && pValues.Length >= 1) {
				Value = (int)pValues[0];
			}
		}

		/// <summary>
		/// Unlike the hue and lightness filters, this replaces the value rather than adding to a
		/// base, and clamps it to 0..100, so 130 becomes 100.
		/// </summary>
		public override void AddFilterValue(DrawFilter pFilter) {
			Value = (pFilter as OpacityFilter).Value;
			if(Value < 0) Value = 0;
			if(Value > 100) Value = 100;
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as OpacityFilter).Value;
			if(Value < 0) Value = 0;
			if(Value > 100) Value = 100;
		}

		public override void Apply(DrawItem pDrawItem) {
			if(Enabled) {
				pDrawItem.Opacity = Value;
			} else {
				pDrawItem.Opacity = 100;
			}
		}

		public override Bitmap Apply(Bitmap pImage) {
			return pImage;
		}

		public override DrawFilter Clone() {
			OpacityFilter lNew = new OpacityFilter(Value); //we do not want to copy the Enabled value

			return lNew;
		}

		public override void KeepTempValue() {
			BaseValue = Value;
		}

		public override void CleanTempValue() {
			BaseValue = 0;
		}

	}
}
