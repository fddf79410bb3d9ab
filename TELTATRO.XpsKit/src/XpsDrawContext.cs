// Draws the pages of an XPS document with WPF: each page is a DrawingVisual that the writer
// (XpsDocumentWriterWrapper) serializes when the page is closed. WPF doesn't run under Mono, so
// this is built here and checked by reading. Units are WPF's 1/96 inch, the layout's pixels.
// XPS output carries no hyperlinks: the visuals writer has no place for them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Pen = System.Drawing.Pen;
using Rectangle = System.Drawing.Rectangle;
using W = System.Windows.Media;

namespace TELTATRO.XpsKit
{
	/// <summary>
	/// Draws one page at a time. OpenFixedPage starts a DrawingVisual and its DrawingContext, the
	/// drawing calls render into it, and CloseFixedPage pops what was pushed, closes the context
	/// and hands the visual and its size to the writer. Drawing calls work only between these two,
	/// while mDC is set. GDI+ pens, brushes, paths and fonts are converted to WPF objects on each
	/// call. Transforms and clips are pushed on the context and counted, so Save and Restore can
	/// pop back.
	/// </summary>
	public class XpsDrawContext : DrawInnerContext, IDrawContext
	{
		private readonly XpsDocumentWriterWrapper mWrapper;
		private DrawingVisual mVisual;
		private DrawingContext mDC;
		/// <summary>
		/// The page size, kept from OpenFixedPage for the print ticket that CloseFixedPage writes.
		/// </summary>
		private double mWidth;
		private double mHeight;
		/// <summary>Transforms and clips pushed on the page; Save records the count, Restore pops back to it.</summary>
		private int mPushes;
		private TextRenderingHint mTextRenderingHint;

		public XpsDrawContext(XpsDocumentWriterWrapper wrapper)
		{
			mWrapper = wrapper;
		}

		public void OpenFixedPage(double width, double height)
		{
			mWidth = width;
			mHeight = height;
			mVisual = new DrawingVisual();
			mDC = mVisual.RenderOpen();
			mPushes = 0;
		}

		public void CloseFixedPage()
		{
			// Every remaining transform and clip is popped first, so each push is matched before
			// the context closes and the visual is written.
			PopTo(0);
			mDC.Close();
			mWrapper.WritePage(mVisual, mWidth, mHeight);
			mDC = null;
			mVisual = null;
		}

		private void PopTo(int count)
		{
			while (mPushes > count)
			{
				mDC.Pop();
				mPushes--;
			}
		}

		#region Conversions

		private static W.Color ToColor(Color color)
		{
			return W.Color.FromArgb(color.A, color.R, color.G, color.B);
		}

		private static BitmapSource ToBitmapSource(Image image)
		{
			// The image goes through PNG in memory. OnLoad reads the pixels while the frame is
			// created, so the stream is not needed afterwards.
			MemoryStream stream = new MemoryStream();
			image.Save(stream, ImageFormat.Png);
			stream.Position = 0;
			return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
		}

		/// <summary>Solid and hatch brushes give their colour, gradients their two end colours, textures a tiled image.</summary>
		private static W.Brush ToBrush(Brush brush)
		{
			if (brush is SolidBrush)
			{
				return new SolidColorBrush(ToColor(((SolidBrush)brush).Color));
			}
			if (brush is System.Drawing.Drawing2D.LinearGradientBrush)
			{
				System.Drawing.Drawing2D.LinearGradientBrush gradient = (System.Drawing.Drawing2D.LinearGradientBrush)brush;
				RectangleF r = gradient.Rectangle;
				W.LinearGradientBrush result = new W.LinearGradientBrush(ToColor(gradient.LinearColors[0]), ToColor(gradient.LinearColors[1]),
					new System.Windows.Point(r.Left, r.Top), new System.Windows.Point(r.Right, r.Top));
				// Absolute mapping puts the end points in page units. Both points share the
				// rectangle's top, so the gradient always runs horizontally from the left edge to
				// the right edge.
				result.MappingMode = BrushMappingMode.Absolute;
				return result;
			}
			if (brush is TextureBrush)
			{
				Image image = ((TextureBrush)brush).Image;
				ImageBrush result = new ImageBrush(ToBitmapSource(image));
				result.TileMode = TileMode.Tile;
				result.ViewportUnits = BrushMappingMode.Absolute;
				// Each tile is the image's pixel size, laid out from the page origin.
				result.Viewport = new Rect(0, 0, image.Width, image.Height);
				return result;
			}
			if (brush is HatchBrush)
			{
				return new SolidColorBrush(ToColor(((HatchBrush)brush).ForegroundColor));
			}
			return W.Brushes.Black;
		}

		private static W.Pen ToPen(Pen pen)
		{
			W.Pen result = new W.Pen(new SolidColorBrush(ToColor(pen.Color)), pen.Width);
			// Solid and any other GDI+ dash style keep WPF's default solid line.
			switch (pen.DashStyle)
			{
				case DashStyle.Dash: result.DashStyle = DashStyles.Dash; break;
				case DashStyle.Dot: result.DashStyle = DashStyles.Dot; break;
				case DashStyle.DashDot: result.DashStyle = DashStyles.DashDot; break;
				case DashStyle.DashDotDot: result.DashStyle = DashStyles.DashDotDot; break;
			}
			return result;
		}

		private static Rect ToRect(RectangleF r)
		{
			return new Rect(r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>A GDI+ path as WPF geometry: its figures of lines and Bézier curves, with its fill mode.</summary>
		private static StreamGeometry ToGeometry(GraphicsPath path)
		{
			StreamGeometry geometry = new StreamGeometry();
			// Winding maps to Nonzero and Alternate to EvenOdd; an empty path still returns a
			// geometry with that rule.
			geometry.FillRule = path.FillMode == FillMode.Winding ? FillRule.Nonzero : FillRule.EvenOdd;
			if (path.PointCount == 0)
			{
				return geometry;
			}
			PointF[] points = path.PathPoints;
			byte[] types = path.PathTypes;
			using (StreamGeometryContext context = geometry.Open())
			{
				for (int i = 0; i < points.Length; i++)
				{
					System.Windows.Point p = new System.Windows.Point(points[i].X, points[i].Y);
					// The low three bits give the GDI+ point type. 0 starts a figure, and 3 begins
					// a Bézier whose two control points and end point are consumed together.
					// Anything else is drawn as a line, including a curve point with fewer than
					// three points left.
					int type = types[i] & 0x07;
					if (type == 0)
					{
						context.BeginFigure(p, true, false);
					}
					else if (type == 3 && i + 2 < points.Length)
					{
						context.BezierTo(p, new System.Windows.Point(points[i + 1].X, points[i + 1].Y), new System.Windows.Point(points[i + 2].X, points[i + 2].Y), true, false);
						i += 2;
					}
					else
					{
						context.LineTo(p, true, false);
					}
					if ((types[i] & 0x80) != 0)
					{
						context.Close();
					}
				}
			}
			return geometry;
		}

		private static FormattedText ToText(string text, Font font, Brush brush)
		{
			// Only the family name, bold and italic are carried. The size is converted from points
			// to 1/96 inch, so 12 pt becomes 16.
			Typeface typeface = new Typeface(new W.FontFamily(font.FontFamily.Name), font.Italic ? FontStyles.Italic : FontStyles.Normal,
				font.Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
			FormattedText result = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface,
				font.SizeInPoints * 96.0 / 72.0, ToBrush(brush), 1.0);
			if (font.Underline)
			{
				result.SetTextDecorations(TextDecorations.Underline);
			}
			if (font.Strikeout)
			{
				result.SetTextDecorations(TextDecorations.Strikethrough);
			}
			return result;
		}

		#endregion

		#region IDrawContext Members

		public TextRenderingHint TextRenderingHint
		{
			get { return mTextRenderingHint; }
			set { mTextRenderingHint = value; }
		}

		public void Commit()
		{
		}

		public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			BitmapSource source = ToBitmapSource(image);
			// The image is cropped only when srcRect is not the whole image: a 100×50 image with
			// srcRect (0, 0, 100, 50) is drawn uncropped.
			if (srcRect.X != 0 || srcRect.Y != 0 || srcRect.Width != image.Width || srcRect.Height != image.Height)
			{
				source = new CroppedBitmap(source, new Int32Rect(srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height));
			}
			mDC.DrawImage(source, new Rect(destRect.X, destRect.Y, destRect.Width, destRect.Height));
		}

		public void DrawImage(CustomImage image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			if (image.Image != null)
			{
				DrawImage(image.Image, destRect, srcRect, srcUnit, imageAttr);
			}
			else
			{
				// Without a bitmap, the image draws itself through its XAML renderer, which is
				// given OuterContext rather than this context.
				image.XamlRenderer.DrawImage(OuterContext, destRect, srcRect, srcUnit, imageAttr);
			}
		}


		public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat sfmt)
		{
			// The point is the top-left corner of the text's layout box.
			mDC.DrawText(ToText(text, font, brush), new System.Windows.Point(x, y));
		}


		/// <summary>Wraps the text in the rectangle, aligned as the format says.</summary>
		public void DrawString(string text, Font font, Brush brush, RectangleF layoutRect, StringFormat sfmt)
		{
			FormattedText formatted = ToText(text, font, brush);
			// The limits are clamped so that a zero or negative rectangle still gives a limit of
			// 1.
			formatted.MaxTextWidth = Math.Max(layoutRect.Width, 1);
			formatted.MaxTextHeight = Math.Max(layoutRect.Height, 1);
			formatted.TextAlignment = sfmt.Alignment == StringAlignment.Center ? TextAlignment.Center : sfmt.Alignment == StringAlignment.Far ? TextAlignment.Right : TextAlignment.Left;
			double y = layoutRect.Y;
			// Vertical placement uses the height of the wrapped text: with a rectangle 100 high
			// and text 20 high, Center adds 40 and Far adds 80.
			if (sfmt.LineAlignment == StringAlignment.Center)
			{
				y += (layoutRect.Height - formatted.Height) / 2;
			}
			else if (sfmt.LineAlignment == StringAlignment.Far)
			{
				y += layoutRect.Height - formatted.Height;
			}
			mDC.DrawText(formatted, new System.Windows.Point(layoutRect.X, y));
		}

		/// <summary>Places each character at the sum of the widths before it, as the layout measured them.</summary>
		public void DrawGlyphs(string text, Font font, Brush brush, float x, float y, float[] widths)
		{
			// Stops at the shorter of text and widths. Widths 5 and 7 from x = 10 put the first
			// two characters at 10 and 15, each drawn on its own so no kerning joins them.
			for (int i = 0; i < text.Length && i < widths.Length; i++)
			{
				mDC.DrawText(ToText(text[i].ToString(), font, brush), new System.Windows.Point(x, y));
				x += widths[i];
			}
		}

		public SizeF MeasureString(string text, Font font)
		{
			// The brush does not affect the size. Trailing spaces count, so "a " measures wider
			// than "a".
			FormattedText formatted = ToText(text, font, Brushes.Black);
			return new SizeF((float)formatted.WidthIncludingTrailingWhitespace, (float)formatted.Height);
		}

		public void DrawPath(Pen pen, GraphicsPath path)
		{
			mDC.DrawGeometry(null, ToPen(pen), ToGeometry(path));
		}

		public void FillPath(Brush brush, GraphicsPath path)
		{
			mDC.DrawGeometry(ToBrush(brush), null, ToGeometry(path));
		}

		public RectangleF GetBounds(Region region)
		{
			// Region.GetBounds needs a Graphics. A fresh one from a 1×1 bitmap has no transform,
			// so the bounds are in the region's own coordinates, not under the page's current
			// transforms.
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
			{
				return region.GetBounds(g);
			}
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			mDC.DrawLine(ToPen(pen), new System.Windows.Point(x1, y1), new System.Windows.Point(x2, y2));
		}

		public void DrawLines(Pen pen, PointF[] lines)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddLines(lines);
				DrawPath(pen, path);
			}
		}


		public void DrawCurve(Pen pen, PointF[] pts)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				// AddCurve turns the cardinal spline into Bézier segments, which ToGeometry draws
				// as curves.
				path.AddCurve(pts);
				DrawPath(pen, path);
			}
		}



		public void DrawRectangle(Pen pen, RectangleF r)
		{
			mDC.DrawRectangle(null, ToPen(pen), ToRect(r));
		}

		public void FillRectangle(Brush brush, RectangleF r)
		{
			mDC.DrawRectangle(ToBrush(brush), null, ToRect(r));
		}


		public void FillPolygon(Brush brush, PointF[] points)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddPolygon(points);
				FillPath(brush, path);
			}
		}

		public IDrawContextState Save()
		{
			// The state is just the push count. Save at 2, push three more, and Restore pops three
			// to get back to 2; a saved count at or above the current one pops nothing.
			return new XpsDrawContextState(mPushes);
		}

		public void Restore(IDrawContextState state)
		{
			// The state must come from this class's Save; any other IDrawContextState fails the
			// cast.
			PopTo(((XpsDrawContextState)state).Pushes);
		}

		private void Push(W.Transform transform)
		{
			mDC.PushTransform(transform);
			// Every push is counted so that PopTo, Restore and CloseFixedPage can undo it.
			mPushes++;
		}


		public void TranslateTransform(float x, float y)
		{
			Push(new W.TranslateTransform(x, y));
		}

		public void RotateTransform(double a)
		{
			// Angles are in degrees, clockwise on the y-down page, as in GDI+.
			Push(new W.RotateTransform(a));
		}

		public void RotateTransformAt(double a, double cx, double cy)
		{
			Push(new W.RotateTransform(a, cx, cy));
		}

		public void ScaleTransform(float x, float y)
		{
			Push(new W.ScaleTransform(x, y));
		}

		/// <summary>Clips take effect until the state saved before them is restored, as transforms do.</summary>
		public void SetClip(GraphicsPath path)
		{
			// A pushed clip intersects the clips already pushed rather than replacing them, which
			// is why IntersectClip can reuse this method.
			mDC.PushClip(ToGeometry(path));
			mPushes++;
		}

		public void IntersectClip(GraphicsPath path)
		{
			SetClip(path);
		}

		public void IntersectClip(RectangleF rect)
		{
			mDC.PushClip(new RectangleGeometry(ToRect(rect)));
			mPushes++;
		}

		#endregion
	}

	/// <summary>
	/// Holds the push count that Save captured, fixed once created.
	/// </summary>
	class XpsDrawContextState : IDrawContextState
	{
		public XpsDrawContextState(int pushes)
		{
			Pushes = pushes;
		}

		public int Pushes { get; private set; }
	}
}
