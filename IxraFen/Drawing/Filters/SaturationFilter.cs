/*
 * Holds an integer saturation Value and, when enabled and non-zero, applies SaturationCorrection
 * to the bitmap in place. During live edits, KeepTempValue saves BaseValue, AddFilterValue adds
 * the incoming value to that saved base, and CleanTempValue sets it back to 0.
 */
using System.Drawing;
using AForge.Imaging.Filters;

namespace IxraFen.Drawing.Filters
{
	[System.Serializable]
	public class SaturationFilter : DrawFilter {
		public int Value = 0;

		private int BaseValue = 0;

		public SaturationFilter(int pValue) {
			Name = "saturation";
			Accumulated = false;

			Value = pValue;
		}

		public override void ChangeValue(params object[] pValues) {
			if(pValues != null && pValues.Length >= 1) {
				Value = (int)pValues[0];
			}
		}

		public override void AddFilterValue(DrawFilter pFilter) {
			// The value adds to BaseValue and is clamped to -100 to 100, then divided by 100 for
			// SaturationCorrection.
			Value = (BaseValue + (pFilter as SaturationFilter).Value);
			if(Value < -100) Value = -100;
			if(Value > 100) Value = 100;
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as SaturationFilter).Value;
			if(Value < -100) Value = -100;
			if(Value > 100) Value = 100;
		}

		public override Bitmap Apply(Bitmap pImage) {
			if(Enabled) {
				// Example: a Value of 40 becomes SaturationCorrection(0.4f). A Value of 0 skips
				// the correction, and the same bitmap is returned unchanged.
				if(Value != 0) new SaturationCorrection(Value / 100f).ApplyInPlace(pImage);
			}

			return pImage;
		}

		public override DrawFilter Clone() {
			SaturationFilter lNew = new SaturationFilter(Value); //we do not want to copy the Enabled value

			return lNew;
		}

		public override void KeepTempValue() {
			// Saving the current value as the base lets each later AddFilterValue start from it
			// rather than from the last result.
			BaseValue = Value;
		}

		public override void CleanTempValue() {
			BaseValue = 0;
		}
	}
}
