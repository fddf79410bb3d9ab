using System.Drawing;

namespace TELTATRO.CssKit
{
	/// <summary>A CSS colour; Empty stands for "not set".</summary>
	public class CssColor
	{
		private Color mColor;

		public CssColor(Color color)
		{
			mColor = color;
		}

		public Color Color
		{
			get { return mColor; }
		}

		public bool IsEmpty
		{
			get { return mColor.IsEmpty; }
		}

		public static implicit operator CssColor(Color color)
		{
			return new CssColor(color);
		}

		public static implicit operator Color(CssColor color)
		{
			return color == null ? Color.Empty : color.mColor;
		}

		/// <summary>#rrggbb, or "" when empty.</summary>
		public override string ToString()
		{
			return mColor.IsEmpty ? "" : string.Format("#{0:x2}{1:x2}{2:x2}", mColor.R, mColor.G, mColor.B);
		}
	}

	/// <summary>The CSS border styles, plus _3D (a raised frame).</summary>
	public enum CssBorderStyle
	{
		None,
		Solid,
		Dotted,
		Dashed,
		Double,
		Groove,
		Ridge,
		Inset,
		Outset,
		_3D
	}

	public enum CssBackgroundRepeat
	{
		Repeat,
		RepeatX,
		RepeatY,
		NoRepeat
	}
}
