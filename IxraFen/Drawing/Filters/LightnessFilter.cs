/*
 * Brightens or darkens an image by Value with AForge's BrightnessCorrection. The value is kept
 * within -255..255 on every add or copy, and AddFilterValue offsets from the base saved by
 * KeepTempValue, which CleanTempValue resets to zero.
 */
using System.Drawing;
using AForge.Imaging.Filters;

namespace IxraFen.Drawing.Filters {
	[System.Serializable]
	public class LightnessFilter : DrawFilter {
		public int Value = 0;

		private int BaseValue = 0;

		public LightnessFilter(int pValue) {
			Name = "lightness";
			Accumulated = false;

			Value = pValue;
		}

		public override void ChangeValue(params object[] pValues) {
			if(pValues != null && pValues.Length >= 1) {
				Value = (int)pValues[0];
			}
		}

		public override void AddFilterValue(DrawFilter pFilter) {
			// A base of 200 plus a change of 100 gives 300, which is clamped to 255.
			Value = (BaseValue + (pFilter as LightnessFilter).Value);
			if(Value < -255) Value = -255;
			if(Value > 255) Value = 255;
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as LightnessFilter).Value;
			if(Value < -255) Value = -255;
			if(Value > 255) Value = 255;
		}

		public override Bitmap Apply(Bitmap pImage) {
			if(Enabled) {
				// A value of zero means no change, so the in-place pass is skipped.
				if(Value != 0) new BrightnessCorrection(Value).ApplyInPlace(pImage);
			}

			return pImage;
		}

		public override DrawFilter Clone() {
			LightnessFilter lNew = new LightnessFilter(Value); //we do not want to copy the Enabled value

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
