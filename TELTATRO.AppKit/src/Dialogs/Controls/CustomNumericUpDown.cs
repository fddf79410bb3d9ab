using System;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A number box that can also show "as is" (left blank) for objects whose values differ; a
	/// value typed or spun by the user replaces that.
	/// </summary>
	public class CustomNumericUpDown : NumericUpDown
	{
		private bool mAsIs;
		private bool mSetting;
		private object mMultiPropertyValue;

		/// <summary>The number, kept within Minimum and Maximum.</summary>
		public decimal DecimalValue
		{
			get { return Value; }
			set { Value = Clamp(value); }
		}

		/// <summary>The number the box holds (blank) while it shows "as is".</summary>
		public object MultiPropertyValue
		{
			get { return mMultiPropertyValue; }
			set { mMultiPropertyValue = value; }
		}

		/// <summary>What a dialog reads and sets: the number, or MultiplePropertyValue while "as is".</summary>
		public object ControlValue
		{
			get
			{
				if (mAsIs)
					return TELTATRO.CoreKit.MultiplePropertyValue.Shared;
				return Value / 1.000000000000000000000000000000000m;
			}
			set
			{
				mSetting = true;
				try
				{
					if (value is TELTATRO.CoreKit.MultiplePropertyValue)
					{
						Value = Clamp((decimal)TELTATRO.CoreKit.Value.GetDoubleValue(mMultiPropertyValue, (double)Value));
						mAsIs = true;
					}
					else
					{
						mAsIs = false;
						if (value != null)
							Value = Clamp((decimal)TELTATRO.CoreKit.Value.GetDoubleValue(value, (double)Value));
					}
					UpdateEditText();
				}
				finally
				{
					mSetting = false;
				}
			}
		}

		private decimal Clamp(decimal d)
		{
			return Math.Max(Minimum, Math.Min(Maximum, d));
		}

		protected override void OnValueChanged(EventArgs e)
		{
			if (!mSetting)
				mAsIs = false;
			base.OnValueChanged(e);
		}

		protected override void UpdateEditText()
		{
			if (mAsIs)
				Text = "";
			else
				base.UpdateEditText();
		}
	}
}
