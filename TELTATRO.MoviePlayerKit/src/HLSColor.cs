using System;
using System.Drawing;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>A colour as hue, luminance and saturation, to derive lighter and darker shades (3D borders, timeline bars).</summary>
	public class HLSColor
	{
		float mHue, mLuminance, mSaturation;
		readonly int mAlpha;

		public HLSColor(Color c)
		{
			mAlpha = c.A;
			mHue = c.GetHue();
			mLuminance = c.GetBrightness();
			mSaturation = c.GetSaturation();
		}

		/// <summary>Luminance moves towards black by the fraction.</summary>
		public void Darker(float fraction)
		{
			mLuminance = Math.Max(0, mLuminance * (1 - fraction));
		}

		/// <summary>Luminance moves towards white by the fraction.</summary>
		public void Lighter(float fraction)
		{
			mLuminance = Math.Min(1, mLuminance + (1 - mLuminance) * fraction);
		}

		public Color ToColor()
		{
			double c = (1 - Math.Abs(2 * mLuminance - 1)) * mSaturation;
			double h = mHue / 60.0;
			double x = c * (1 - Math.Abs(h % 2 - 1));
			double r = 0, g = 0, b = 0;
			if (h < 1) { r = c; g = x; }
			else if (h < 2) { r = x; g = c; }
			else if (h < 3) { g = c; b = x; }
			else if (h < 4) { g = x; b = c; }
			else if (h < 5) { r = x; b = c; }
			else { r = c; b = x; }
			double m = mLuminance - c / 2;
			Func<double, int> to = v => (int)Math.Round(Math.Min(Math.Max(v + m, 0), 1) * 255);
			return Color.FromArgb(mAlpha, to(r), to(g), to(b));
		}
	}
}
