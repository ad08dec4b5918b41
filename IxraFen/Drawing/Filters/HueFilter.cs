/*
 * Shifts an image's hue by Value through AForge's HueModifier, and skips the work when Value is
 * zero or the filter is disabled. AddFilterValue adds a change onto the base saved by
 * KeepTempValue.
 */
using System.Drawing;
using AForge.Imaging.Filters;

namespace IxraFen.Drawing.Filters {
	[System.Serializable]
	public class HueFilter : DrawFilter {
		public int Value = 0;

		private int BaseValue = 0;

		public HueFilter(int pValue) {
			Name = "hue";
			Accumulated = false;

			Value = pValue;
		}

		public override void ChangeValue(params object[] pValues) {
			if(pValues != null && pValues.Length >= 1) {
				Value = (int)pValues[0];
			}
		}

		public override void AddFilterValue(DrawFilter pFilter) {
			// The sum is wrapped into -180..180: a base of 150 plus 60 gives 210, which is stored
			// as -150, and a sum of -200 becomes 160.
			int lResult = BaseValue + (pFilter as HueFilter).Value;
			if(lResult == 0)
				Value = 0;
			else if(lResult > 180)
				Value = -1 * (360 - (lResult));
			else if(lResult < -180)
				Value = 360 + lResult;
			else
				Value = lResult;
		}

		public override void CopyFilter(DrawFilter pFilter) {
			Value = (pFilter as HueFilter).Value;
		}

		public override Bitmap Apply(Bitmap pImage) {
			if(Enabled) {
				if(Value != 0) new HueModifier(Value).ApplyInPlace(pImage);
			}

			return pImage;
		}

		public override DrawFilter Clone() {
			HueFilter lNew = new HueFilter(Value); //we do not want to copy the Enabled value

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
