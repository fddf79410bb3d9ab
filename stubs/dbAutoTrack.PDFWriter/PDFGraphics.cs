// Stand-in for the drawing part of the commercial library dbAutoTrack.PDFWriter, with the members
// that 010 PdfKit uses. Each call is handed on to a PDFsharp XGraphics on the page. Coordinates are
// points from the top left of the page; link rectangles are given in page space (not through the
// current transform), as PdfKit computes them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace dbAutoTrack.PDFWriter.Graphics
{
	public enum GraphicsMode { Fill, Stroke, FillStroke }

	public enum SizeMode { ForceDimensions }

	public class PDFColor
	{
		public static readonly PDFColor Black = new PDFColor(System.Drawing.Color.Black);

		private readonly XColor mColor;

		protected PDFColor(Color color)
		{
			mColor = XColor.FromArgb(color.A, color.R, color.G, color.B);
		}

		internal XColor Color
		{
			get { return mColor; }
		}
	}

	public class RGBColor : PDFColor
	{
		public RGBColor(Color color)
			: base(color)
		{
		}
	}

	public class PDFGraphics
	{
		private readonly Page mPage;
		private XGraphics mGraphics;
		private readonly Stack<XGraphicsState> mStates = new Stack<XGraphicsState>();

		internal PDFGraphics(Page page)
		{
			mPage = page;
		}

		private XGraphics G
		{
			get
			{
				if (mGraphics == null)
				{
					mGraphics = XGraphics.FromPdfPage(mPage.PdfPage);
				}
				return mGraphics;
			}
		}

		internal void Finish()
		{
			if (mGraphics != null)
			{
				mGraphics.Dispose();
				mGraphics = null;
			}
		}

		private static XPen ToPen(float width, LineStyle style, PDFColor color)
		{
			if (style == LineStyle.Empty)
			{
				return null;
			}
			XPen pen = new XPen(color.Color, width);
			if (style == LineStyle.Dashed)
			{
				pen.DashStyle = XDashStyle.Dash;
			}
			else if (style == LineStyle.Dotted)
			{
				pen.DashStyle = XDashStyle.Dot;
			}
			else if (style == LineStyle.Beveled)
			{
				pen.LineJoin = XLineJoin.Bevel;
			}
			return pen;
		}

		private static XPoint[] ToPoints(PointF[] points)
		{
			XPoint[] result = new XPoint[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				result[i] = new XPoint(points[i].X, points[i].Y);
			}
			return result;
		}

		public void SetScaleTransform(float x, float y, float scaleX, float scaleY)
		{
			G.ScaleAtTransform(scaleX, scaleY, new XPoint(x, y));
		}

		public void SetTranslateTransform(float x, float y)
		{
			G.TranslateTransform(x, y);
		}

		/// <summary>Turns by the angle in degrees about (x, y), counterclockwise as angles go in PDF.</summary>
		public void SetRotateTransform(float x, float y, float angle)
		{
			G.RotateAtTransform(-angle, new XPoint(x, y));
		}

		public void SaveState()
		{
			mStates.Push(G.Save());
		}

		public void RestoreState()
		{
			G.Restore(mStates.Pop());
		}

		public void ClipRectangle(float x, float y, float width, float height)
		{
			G.IntersectClip(new XRect(x, y, width, height));
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width, LineStyle style, PDFColor color)
		{
			XPen pen = ToPen(width, style, color);
			if (pen != null)
			{
				G.DrawLine(pen, x1, y1, x2, y2);
			}
		}

		public void DrawLines(PointF[] points, float width, LineStyle style, PDFColor color, bool close)
		{
			XPen pen = ToPen(width, style, color);
			if (pen == null || points.Length < 2)
			{
				return;
			}
			if (close)
			{
				G.DrawPolygon(pen, ToPoints(points));
			}
			else
			{
				G.DrawLines(pen, ToPoints(points));
			}
		}

		public void DrawRectangle(float x, float y, float width, float height, PDFColor color)
		{
			G.DrawRectangle(new XPen(color.Color, 1), x, y, width, height);
		}

		public void DrawRectangle(float x, float y, float width, float height, LineStyle style, PDFColor lineColor, PDFColor fillColor, GraphicsMode mode)
		{
			XPen pen = mode == GraphicsMode.Fill ? null : ToPen(1, style, lineColor);
			XBrush brush = mode == GraphicsMode.Stroke ? null : new XSolidBrush(fillColor.Color);
			if (pen != null || brush != null)
			{
				G.DrawRectangle(pen, brush, x, y, width, height);
			}
		}

		public void DrawPolygon(PointF[] points, float width, LineStyle style, PDFColor lineColor, PDFColor fillColor, GraphicsMode mode)
		{
			XPen pen = mode == GraphicsMode.Fill ? null : ToPen(width, style, lineColor);
			XBrush brush = mode == GraphicsMode.Stroke ? null : new XSolidBrush(fillColor.Color);
			if (points.Length > 2 && (pen != null || brush != null))
			{
				G.DrawPolygon(pen, brush, ToPoints(points), XFillMode.Winding);
			}
		}

		/// <summary>Draws the text with its baseline at y.</summary>
		public void DrawString(float x, float y, string text, PDFColor color, PDFFont font, float size)
		{
			DrawString(x, y, null, text, color, font, size);
		}

		/// <summary>
		/// Draws the text with its baseline at y. With widths, each character is placed at the sum
		/// of the widths before it, so the layout's own glyph advances are kept.
		/// </summary>
		public void DrawString(float x, float y, float[] widths, string text, PDFColor color, PDFFont font, float size)
		{
			XFont xfont = font.GetFont(size);
			XBrush brush = new XSolidBrush(color.Color);
			if (widths == null)
			{
				G.DrawString(text, xfont, brush, x, y, XStringFormats.BaseLineLeft);
				return;
			}
			for (int i = 0; i < text.Length && i < widths.Length; i++)
			{
				G.DrawString(text[i].ToString(), xfont, brush, x, y, XStringFormats.BaseLineLeft);
				x += widths[i];
			}
		}

		/// <summary>The image is copied into the PDF when it is drawn, so nothing is held for release.</summary>
		public void PrepareImageForAutoRelease(Image image)
		{
		}

		public void DrawImage(Image image, float x, float y, float width, float height)
		{
			G.DrawImage(ToXImage(image), x, y, width, height);
		}

		/// <summary>Callers pass null for options.</summary>
		public void DrawImage(Image image, float x, float y, float width, float height, SizeMode mode, object options)
		{
			DrawImage(image, x, y, width, height);
		}

		/// <summary>
		/// Each image is converted once per document; JPEG data stays JPEG, anything else goes as
		/// PNG.
		/// </summary>
		private XImage ToXImage(Image image)
		{
			Dictionary<Image, XImage> images = mPage.Document.Images;
			XImage result;
			if (!images.TryGetValue(image, out result))
			{
				MemoryStream stream = new MemoryStream();
				image.Save(stream, image.RawFormat.Guid == ImageFormat.Jpeg.Guid ? ImageFormat.Jpeg : ImageFormat.Png);
				stream.Position = 0;
				result = XImage.FromStream(stream);
				images[image] = result;
			}
			return result;
		}

		private PdfRectangle ToPdfRectangle(float x, float y, float width, float height)
		{
			return new PdfRectangle(new XRect(x, mPage.Height - y - height, width, height));
		}

		public void DrawLinkToPage(Destination destination, float x, float y, float width, float height)
		{
			int pageNumber = 1 + destination.Page.Document.Pages.IndexOf(destination.Page);
			XPoint target = new XPoint(destination.Left, destination.Page.Height - destination.Top);
			mPage.PdfPage.AddDocumentLink(ToPdfRectangle(x, y, width, height), pageNumber, target);
		}

		public void DrawLinkToURI(string uri, float x, float y, float width, float height)
		{
			mPage.PdfPage.AddWebLink(ToPdfRectangle(x, y, width, height), uri);
		}
	}
}
