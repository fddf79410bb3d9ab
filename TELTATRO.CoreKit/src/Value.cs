using System;
using System.Globalization;

namespace TELTATRO.CoreKit
{
	/// <summary>The unit of a Value: CSS-like lengths and times.</summary>
	public enum Unit
	{
		None,
		Number,
		Pixel,
		Percentage,
		Inches,
		Point,
		EM,
		Second,
		s = Second,
		ms
	}

	/// <summary>
	/// A number with a unit ("12px", "50%", "2.5in", "3s"), and the conversions of loosely typed
	/// property values (strings, numbers, booleans) that the property bags carry.
	/// </summary>
	public class Value
	{
		float mNumber;
		Unit mUnit;

		static readonly string[] sSuffixes = { "", "", "px", "%", "in", "pt", "em", "s", "ms" };

		public Value(string text)
		{
			Parse(text);
		}

		/// <summary>Parses a value's text (a command argument or a control's value).</summary>
		public Value(object value) : this(GetStringValue(value))
		{
		}

		public Value(double number, Unit unit)
		{
			mNumber = (float)number;
			mUnit = unit;
		}

		/// <summary>Parses the value's text; a plain number takes the default unit ("10" → 10%).</summary>
		public Value(object value, Unit defaultUnit)
		{
			Parse(GetStringValue(value));
			if (mUnit == Unit.Number)
				mUnit = defaultUnit;
		}

		void Parse(string text)
		{
			mUnit = Unit.None;
			text = (text ?? "").Trim();
			int i = 0;
			while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == '-' || text[i] == '+'))
				i++;
			float n;
			if (i == 0 || !float.TryParse(text.Substring(0, i), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
				return;
			string suffix = text.Substring(i).Trim().ToLowerInvariant();
			if (suffix.Length == 0)
			{
				mNumber = n;
				mUnit = Unit.Number;
				return;
			}
			for (int k = 2; k < sSuffixes.Length; k++)
			{
				if (sSuffixes[k] == suffix)
				{
					mNumber = n;
					mUnit = (Unit)k;
					return;
				}
			}
		}

		public float NumberValue
		{
			get { return mNumber; }
			set { mNumber = value; }
		}

		public Unit Unit
		{
			get { return mUnit; }
		}

		public bool IsLength
		{
			get { return mUnit == Unit.Pixel || mUnit == Unit.Inches || mUnit == Unit.Point || mUnit == Unit.EM; }
		}

		public bool IsPercent
		{
			get { return mUnit == Unit.Percentage; }
		}

		/// <summary>The length in pixels (96 to the inch, 16 to the em); a plain number counts as pixels.</summary>
		public float GetPixelValue()
		{
			if (mUnit == Unit.EM)
				return mNumber * 16;
			if (mUnit == Unit.Inches || mUnit == Unit.Point)
				return ToUnit(Unit.Pixel).NumberValue;
			return mNumber;
		}

		// Size of one unit in inches (lengths, 96 pixels to the inch) or seconds (times).
		static double Scale(Unit unit)
		{
			switch (unit)
			{
				case Unit.Pixel: return 1.0 / 96;
				case Unit.Point: return 1.0 / 72;
				case Unit.Inches: return 1;
				case Unit.Second: return 1;
				case Unit.ms: return 0.001;
			}
			return 0;
		}

		/// <summary>The same amount in another unit of its kind (px/pt/in, s/ms); else the number as is.</summary>
		public Value ToUnit(Unit unit)
		{
			double from = Scale(mUnit), to = Scale(unit);
			bool time = mUnit == Unit.Second || mUnit == Unit.ms;
			bool toTime = unit == Unit.Second || unit == Unit.ms;
			if (from == 0 || to == 0 || time != toTime)
				return new Value(mNumber, unit);
			return new Value(Math.Round(mNumber * from / to, 4), unit);
		}

		public override string ToString()
		{
			if (mUnit == Unit.None)
				return "";
			return mNumber.ToString(CultureInfo.InvariantCulture) + sSuffixes[(int)mUnit];
		}

		#region Conversions

		public static string GetStringValue(object value)
		{
			return GetStringValue(value, null);
		}

		public static string GetStringValue(object value, string defValue)
		{
			if (value == null || value is MultiplePropertyValue)
				return defValue;
			if (value is string)
				return (string)value;
			if (value is bool)
				return (bool)value ? "true" : "false";
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}

		public static bool GetBooleanValue(object value)
		{
			return GetBooleanValue(value, false);
		}

		/// <summary>true/yes/on/1 and false/no/off/0 (any case); anything else gives the default.</summary>
		public static bool GetBooleanValue(object value, bool defValue)
		{
			if (value is bool)
				return (bool)value;
			string s = GetStringValue(value, null);
			if (s == null)
				return defValue;
			switch (s.Trim().ToLowerInvariant())
			{
				case "true": case "yes": case "on": case "1": return true;
				case "false": case "no": case "off": case "0": return false;
			}
			return defValue;
		}

		public static int GetIntValue(object value, int defValue)
		{
			if (value is int)
				return (int)value;
			double d;
			return TryGetDouble(value, out d) ? (int)Math.Round(d) : defValue;
		}

		public static float GetFloatValue(object value, float defValue)
		{
			double d;
			return TryGetDouble(value, out d) ? (float)d : defValue;
		}

		public static double GetDoubleValue(object value, double defValue)
		{
			double d;
			return TryGetDouble(value, out d) ? d : defValue;
		}

		// Numbers and numeric strings (invariant culture; a unit suffix such as "px" is ignored).
		static bool TryGetDouble(object value, out double d)
		{
			d = 0;
			if (value == null || value is MultiplePropertyValue || value is bool)
				return false;
			if (!(value is string) && value is IConvertible)
			{
				d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			string s = value.ToString().Trim();
			if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return true;
			Value v = new Value(s);
			d = v.NumberValue;
			return v.Unit != Unit.None;
		}

		public static bool EqualStringValue(object a, object b)
		{
			return string.Equals(GetStringValue(a, null), GetStringValue(b, null), StringComparison.Ordinal);
		}

		public static bool EqualNoCaseStringValue(object a, object b)
		{
			return string.Equals(GetStringValue(a, null), GetStringValue(b, null), StringComparison.OrdinalIgnoreCase);
		}

		#endregion
	}
}
