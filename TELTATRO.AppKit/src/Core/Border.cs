using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO.CssKit;

namespace TELTATRO.AppKit
{
	// One side of a border.
	public class BorderSide
	{
		public BorderSide(CssBorderStyle style, float width, CssColor color)
		{
			Style = style;
			Width = width;
			Color = color;
		}

		public CssBorderStyle Style { get; private set; }
		public float Width { get; private set; }
		public CssColor Color { get; private set; }
	}

	// A frame around a rectangle, drawn inside it (CSS border style, width and color).
	public class Border
	{
		private BorderSide mLeft;

		public Border(CssBorderStyle style, int width, CssColor color)
		{
			if (style != CssBorderStyle.None && width > 0)
			{
				mLeft = new BorderSide(style, width, color);
			}
		}

		// The side (all sides are alike); null when there is no border.
		public BorderSide Left
		{
			get { return mLeft; }
		}

		// The rectangle inside the border.
		public Rectangle ComputeInnerRectangle(Rectangle r)
		{
			if (mLeft == null)
			{
				return r;
			}
			int w = (int)mLeft.Width;
			r.Inflate(-w, -w);
			return r;
		}

		// Draws the border in the outer band of r; a border without a color of its own takes the
		// given one.
		public void Draw(DrawContext g, Rectangle r, CssColor color)
		{
			if (mLeft == null)
			{
				return;
			}
			Color c = mLeft.Color != null && !mLeft.Color.IsEmpty ? mLeft.Color.Color : (Color)color;
			float w = mLeft.Width;
			switch (mLeft.Style)
			{
				case CssBorderStyle.Double:
					Frame(g, r, w / 3, c, c, DashStyle.Solid, 0);
					Frame(g, r, w / 3, c, c, DashStyle.Solid, w * 2 / 3);
					break;
				case CssBorderStyle.Dotted:
					Frame(g, r, w, c, c, DashStyle.Dot, 0);
					break;
				case CssBorderStyle.Dashed:
					Frame(g, r, w, c, c, DashStyle.Dash, 0);
					break;
				case CssBorderStyle.Inset:
					Frame(g, r, w, ControlPaint.Dark(c), ControlPaint.Light(c), DashStyle.Solid, 0);
					break;
				case CssBorderStyle.Outset:
				case CssBorderStyle._3D:
					Frame(g, r, w, ControlPaint.Light(c), ControlPaint.Dark(c), DashStyle.Solid, 0);
					break;
				case CssBorderStyle.Groove:
					Frame(g, r, w / 2, ControlPaint.Dark(c), ControlPaint.Light(c), DashStyle.Solid, 0);
					Frame(g, r, w / 2, ControlPaint.Light(c), ControlPaint.Dark(c), DashStyle.Solid, w / 2);
					break;
				case CssBorderStyle.Ridge:
					Frame(g, r, w / 2, ControlPaint.Light(c), ControlPaint.Dark(c), DashStyle.Solid, 0);
					Frame(g, r, w / 2, ControlPaint.Dark(c), ControlPaint.Light(c), DashStyle.Solid, w / 2);
					break;
				default:
					Frame(g, r, w, c, c, DashStyle.Solid, 0);
					break;
			}
		}

		// A band of the width, inset from r: top and left in the first color, bottom and right in
		// the second.
		private static void Frame(DrawContext g, Rectangle r, float width, Color topLeft, Color bottomRight, DashStyle dash, float inset)
		{
			if (width <= 0)
			{
				return;
			}
			RectangleF b = new RectangleF(r.X + inset + width / 2, r.Y + inset + width / 2, r.Width - 2 * inset - width, r.Height - 2 * inset - width);
			using (Pen p1 = new Pen(topLeft, width))
			using (Pen p2 = new Pen(bottomRight, width))
			{
				p1.DashStyle = dash;
				p2.DashStyle = dash;
				g.DrawLine(p1, b.Left, b.Top, b.Right, b.Top);
				g.DrawLine(p1, b.Left, b.Top, b.Left, b.Bottom);
				g.DrawLine(p2, b.Left, b.Bottom, b.Right, b.Bottom);
				g.DrawLine(p2, b.Right, b.Top, b.Right, b.Bottom);
			}
		}
	}
}
