/*
 * Routes all drawing of shapes, views and pages through one DrawContext, which forwards each call
 * to an IDrawContext target; GdiDrawContext is the target that draws with a GDI+ Graphics.
 * Creating a DrawContext sets the target's OuterContext back to it. The GDI+ target later hands
 * that context to a XamlRenderer, so vector images draw through the same context as everything
 * else. The DrawContext overloads turn Point arrays, integer rectangles, ellipses and whole-image
 * draws into the few primitives the interface offers. Save and Restore pass an opaque state object
 * that only the target which made it can read back. Small helpers give a font's ascender in
 * pixels, sort characters into CJK scripts, and load an XPS writer at run time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Reflection;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// What a drawing target does: the screen or a bitmap (GDI+), or a PDF page.
	public interface IDrawContext
	{
		/// <summary>
		/// GdiDrawContext gets this property and OuterContext from its DrawInnerContext base class,
		/// whose public properties implement these interface members.
		/// </summary>
		Stack<IUrl> HyperlinkStack { get; set; }
		DrawContext OuterContext { get; set; }
		TextRenderingHint TextRenderingHint { get; set; }
		void Commit();
		IDrawContextState Save();
		void Restore(IDrawContextState state);
		void TranslateTransform(float x, float y);
		void RotateTransform(double a);
		void RotateTransformAt(double a, double cx, double cy);
		void ScaleTransform(float x, float y);
		void SetClip(GraphicsPath path);
		void IntersectClip(GraphicsPath path);
		void IntersectClip(RectangleF rect);
		void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat sfmt);
		void DrawString(string text, Font font, Brush brush, RectangleF layoutRect, StringFormat sfmt);
		/// <summary>
		/// widths holds one advance per character of text; GdiDrawContext measures any character
		/// that has no entry.
		/// </summary>
		void DrawGlyphs(string text, Font font, Brush brush, float x, float y, float[] widths);
		SizeF MeasureString(string text, Font font);
		void DrawPath(Pen pen, GraphicsPath path);
		void FillPath(Brush brush, GraphicsPath path);
		RectangleF GetBounds(Region region);
		void DrawLine(Pen pen, float x1, float y1, float x2, float y2);
		void DrawLines(Pen pen, PointF[] lines);
		void DrawCurve(Pen pen, PointF[] pts);
		void DrawRectangle(Pen pen, RectangleF r);
		void FillRectangle(Brush brush, RectangleF r);
		void FillPolygon(Brush brush, PointF[] points);
		void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr);
		void DrawImage(CustomImage image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr);
	}

	// What Save gives and Restore takes back.
	public interface IDrawContextState
	{
	}

	// Something that draws itself into a DrawContext (e.g. for export).
	public interface IDrawContextRenderable
	{
		Size DrawingSize { get; }
		void DrawInto(DrawContext g);
		Bitmap CreateBitmap();
	}

	// Writes a renderable as an XPS document (found at run time, see DrawContext.LoadXpsSaver).
	public interface IXpsSaver
	{
		void Save(IDrawContextRenderable renderable, IUrl url);
	}

	// The shared state of a drawing target.
	public class DrawInnerContext
	{
		/// <summary>
		/// Each target starts with its own empty stack; the setter swaps in a whole stack rather
		/// than copying its entries.
		/// </summary>
		private Stack<IUrl> mHyperlinkStack = new Stack<IUrl>();
		private DrawContext mOuterContext;
		private ExecContext mExecContext;

		// The links the text drawn now belongs to (a PDF page makes them clickable).
		public Stack<IUrl> HyperlinkStack
		{
			get { return mHyperlinkStack; }
			set { mHyperlinkStack = value; }
		}

		public DrawContext OuterContext
		{
			get { return mOuterContext; }
			set { mOuterContext = value; }
		}

		public ExecContext ExecContext
		{
			get { return mExecContext; }
			set { mExecContext = value; }
		}

		// The script a character is written in, for the CJK fonts of a PDF page (Han ideographs
		// count as Simplified Chinese unless xml:lang says otherwise).
		protected static LanguageSet GetLanguageSet(char c)
		{
			// The tests run in order, so the first range that matches decides: 'あ' (0x3042) gives
			// Japanese, '가' (0xAC00) gives Korean, and '中' (0x4E2D) reaches the third test and
			// gives SimplifiedChinese.
			if ((c >= 0x3040 && c <= 0x30FF) || (c >= 0x31F0 && c <= 0x31FF) || (c >= 0xFF66 && c <= 0xFF9F))
				return LanguageSet.Japanese;
			if ((c >= 0x1100 && c <= 0x11FF) || (c >= 0x3130 && c <= 0x318F) || (c >= 0xAC00 && c <= 0xD7AF))
				return LanguageSet.Korean;
			if ((c >= 0x3400 && c <= 0x4DBF) || (c >= 0x4E00 && c <= 0x9FFF) || (c >= 0xF900 && c <= 0xFAFF))
				return LanguageSet.SimplifiedChinese;
			// Everything else gives Default, including each half of a surrogate pair, because a
			// char here is a single UTF-16 unit.
			return LanguageSet.Default;
		}
	}

	public enum LanguageSet
	{
		Default,
		Japanese,
		Korean,
		SimplifiedChinese,
		/// <summary>
		/// GetLanguageSet never returns this value; it sends every Han character to
		/// SimplifiedChinese.
		/// </summary>
		TraditionalChinese
	}

	public static class CustomFont
	{
		// The height above the baseline, in pixels (96 per inch).
		public static float GetAscender(Font font)
		{
			FontFamily f = font.FontFamily;
			// Points become pixels at 96/72, then the result is scaled by the family's cell ascent
			// over its em height. Example: 12 pt gives 16 px, and with an ascent of 1854 in an em
			// of 2048 the result is about 14.5 px.
			return font.SizeInPoints * 96f / 72f * f.GetCellAscent(font.Style) / f.GetEmHeight(font.Style);
		}
	}

	// An image given as a bitmap or drawn by a vector renderer.
	public class CustomImage
	{
		private Image mImage;
		private XamlRenderer mXamlRenderer;

		public Image Image
		{
			get { return mImage; }
			set { mImage = value; }
		}

		public XamlRenderer XamlRenderer
		{
			get { return mXamlRenderer; }
			set { mXamlRenderer = value; }
		}
	}

	// Draws a vector (XAML) image into a draw context.
	public abstract class XamlRenderer
	{
		public abstract void DrawImage(DrawContext dc, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr);
	}

	// The target of a link to a place in the document (the Tag of a hyperlink url).
	public class BookmarkInfo
	{
		public string Name { get; set; }
		public string ParentName { get; set; }
		public int? PageIndex { get; set; }
		public PointF PagePosition { get; set; }
		public SizeF Size { get; set; }
	}

	// Where shapes, views and pages draw: forwards to an IDrawContext (GDI+ for a Graphics).
	public class DrawContext
	{
		private IDrawContext mInner;
		private bool mPrinting;
		private StringList mUsedBookmarks = new StringList();
		private Stack<string> mLanguageStack = new Stack<string>();

		public DrawContext(Graphics g) : this(new GdiDrawContext(g), true)
		{
		}

		public DrawContext(PaintEventArgs e) : this(e.Graphics)
		{
		}

		public DrawContext(IDrawContext inner) : this(inner, true)
		{
		}

		// ownsInner: the context is the only user of the target (as every caller makes it).
		public DrawContext(IDrawContext inner, bool ownsInner)
		{
			mInner = inner;
			// The back link is how GdiDrawContext.DrawImage reaches this context when it hands a
			// vector image to its XamlRenderer.
			inner.OuterContext = this;
		}

		public IDrawContext Inner
		{
			get { return mInner; }
		}

		// The GDI+ graphics under the context; null for a target that is not GDI+ (e.g. PDF).
		public Graphics InnerGraphics
		{
			get
			{
				GdiDrawContext gdi = mInner as GdiDrawContext;
				// The only GDI+ case is a GdiDrawContext target; any other IDrawContext gives
				// null, so callers must check before using raw GDI+ calls.
				return gdi != null ? gdi.Graphics : null;
			}
		}

		// Set while drawing for print or export: on-screen helpers (grid, page breaks) are left out.
		public bool Printing
		{
			get { return mPrinting; }
			set { mPrinting = value; }
		}

		public StringList UsedBookmarks
		{
			get { return mUsedBookmarks; }
		}

		// The languages (xml:lang) of the text drawn now, innermost on top.
		public Stack<string> LanguageStack
		{
			get { return mLanguageStack; }
		}

		public TextRenderingHint TextRenderingHint
		{
			get { return mInner.TextRenderingHint; }
			set { mInner.TextRenderingHint = value; }
		}

		public static IXpsSaver LoadXpsSaver()
		{
			// The assembly is loaded by name at call time; Assembly.Load throws if it cannot be
			// found, before the search below begins.
			Assembly assembly = Assembly.Load("TELTATRO.XpsKit");
			foreach (Type type in assembly.GetTypes())
			{
				// The interface itself counts as abstract, so the filter keeps only concrete
				// classes that implement it.
				if (typeof(IXpsSaver).IsAssignableFrom(type) && !type.IsAbstract)
				{
					// The first type that matches is created through its parameterless
					// constructor; any further writers in the assembly are ignored.
					return (IXpsSaver)Activator.CreateInstance(type);
				}
			}
			// Reached only when the assembly loaded but has no concrete IXpsSaver.
			throw new InvalidOperationException("No XPS writer is installed.");
		}

		public void Commit()
		{
			mInner.Commit();
		}

		public IDrawContextState Save()
		{
			return mInner.Save();
		}

		public void Restore(IDrawContextState state)
		{
			mInner.Restore(state);
		}

		public void TranslateTransform(float x, float y)
		{
			mInner.TranslateTransform(x, y);
		}

		public void RotateTransform(double a)
		{
			mInner.RotateTransform(a);
		}

		public void RotateTransformAt(double a, double cx, double cy)
		{
			mInner.RotateTransformAt(a, cx, cy);
		}

		public void ScaleTransform(float x, float y)
		{
			mInner.ScaleTransform(x, y);
		}

		public void SetClip(GraphicsPath path)
		{
			mInner.SetClip(path);
		}

		public void IntersectClip(GraphicsPath path)
		{
			mInner.IntersectClip(path);
		}

		public void IntersectClip(RectangleF rect)
		{
			mInner.IntersectClip(rect);
		}

		public void IntersectClip(Rectangle rect)
		{
			// The interface takes only RectangleF, so an integer rectangle is converted first.
			mInner.IntersectClip(GraphicsHelper.ToRectangleF(rect));
		}

		public void DrawString(string text, Font font, Brush brush, float x, float y)
		{
			// Overloads without a StringFormat all use StringFormat.GenericDefault.
			mInner.DrawString(text, font, brush, x, y, StringFormat.GenericDefault);
		}

		public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat sfmt)
		{
			mInner.DrawString(text, font, brush, x, y, sfmt);
		}

		public void DrawString(string text, Font font, Brush brush, PointF p)
		{
			mInner.DrawString(text, font, brush, p.X, p.Y, StringFormat.GenericDefault);
		}

		public void DrawString(string text, Font font, Brush brush, RectangleF layoutRect)
		{
			mInner.DrawString(text, font, brush, layoutRect, StringFormat.GenericDefault);
		}

		public void DrawString(string text, Font font, Brush brush, RectangleF layoutRect, StringFormat sfmt)
		{
			mInner.DrawString(text, font, brush, layoutRect, sfmt);
		}

		public void DrawGlyphs(string text, Font font, Brush brush, float x, float y, float[] widths)
		{
			mInner.DrawGlyphs(text, font, brush, x, y, widths);
		}

		public SizeF MeasureString(string text, Font font)
		{
			return mInner.MeasureString(text, font);
		}

		public void DrawPath(Pen pen, GraphicsPath path)
		{
			mInner.DrawPath(pen, path);
		}

		public void FillPath(Brush brush, GraphicsPath path)
		{
			mInner.FillPath(brush, path);
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			mInner.DrawLine(pen, x1, y1, x2, y2);
		}

		public void DrawLine(Pen pen, Point p1, Point p2)
		{
			mInner.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		public void DrawLine(Pen pen, PointF p1, PointF p2)
		{
			mInner.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		public void DrawLines(Pen pen, PointF[] points)
		{
			mInner.DrawLines(pen, points);
		}

		public void DrawLines(Pen pen, Point[] points)
		{
			// The interface takes only PointF arrays; each Point converts exactly, because integer
			// coordinates fit in a float.
			mInner.DrawLines(pen, Array.ConvertAll(points, p => (PointF)p));
		}

		public void DrawCurve(Pen pen, PointF[] points)
		{
			mInner.DrawCurve(pen, points);
		}

		public void DrawCurve(Pen pen, Point[] points)
		{
			mInner.DrawCurve(pen, Array.ConvertAll(points, p => (PointF)p));
		}

		public void DrawRectangle(Pen pen, Rectangle r)
		{
			mInner.DrawRectangle(pen, r);
		}

		public void DrawRectangle(Pen pen, RectangleF r)
		{
			mInner.DrawRectangle(pen, r);
		}

		public void DrawRectangle(Pen pen, float x, float y, float width, float height)
		{
			// Builds the RectangleF from loose coordinates, because the interface takes only
			// rectangles.
			mInner.DrawRectangle(pen, new RectangleF(x, y, width, height));
		}

		public void FillRectangle(Brush brush, Rectangle r)
		{
			mInner.FillRectangle(brush, r);
		}

		public void FillRectangle(Brush brush, RectangleF r)
		{
			mInner.FillRectangle(brush, r);
		}

		public void FillRectangle(Brush brush, float x, float y, float width, float height)
		{
			mInner.FillRectangle(brush, new RectangleF(x, y, width, height));
		}

		public void FillPolygon(Brush brush, PointF[] points)
		{
			mInner.FillPolygon(brush, points);
		}

		public void FillPolygon(Brush brush, Point[] points)
		{
			mInner.FillPolygon(brush, Array.ConvertAll(points, p => (PointF)p));
		}

		public void DrawEllipse(Pen pen, RectangleF r)
		{
			// The interface has no ellipse primitive, so the ellipse becomes a temporary path that
			// is disposed right after it is drawn.
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddEllipse(r);
				mInner.DrawPath(pen, path);
			}
		}

		public void DrawEllipse(Pen pen, float x, float y, float width, float height)
		{
			DrawEllipse(pen, new RectangleF(x, y, width, height));
		}

		public void FillEllipse(Brush brush, RectangleF r)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddEllipse(r);
				mInner.FillPath(brush, path);
			}
		}

		public void FillEllipse(Brush brush, float x, float y, float width, float height)
		{
			FillEllipse(brush, new RectangleF(x, y, width, height));
		}

		public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			mInner.DrawImage(image, destRect, srcRect, srcUnit, imageAttr);
		}

		public void DrawImage(Image image, Rectangle destRect, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			mInner.DrawImage(image, destRect, new Rectangle(srcX, srcY, srcWidth, srcHeight), srcUnit, imageAttr);
		}

		public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit)
		{
			mInner.DrawImage(image, destRect, srcRect, srcUnit, null);
		}

		public void DrawImage(Image image, Rectangle destRect)
		{
			// The whole image is the source, measured in pixels, so the full bitmap is stretched
			// into destRect.
			mInner.DrawImage(image, destRect, new Rectangle(Point.Empty, image.Size), GraphicsUnit.Pixel, null);
		}

		public void DrawImage(Image image, RectangleF destRect)
		{
			// The interface draws images only into integer rectangles, so GraphicsHelper converts
			// the float rectangle first.
			DrawImage(image, GraphicsHelper.ToRectangle(destRect));
		}

		public void DrawImage(Image image, int x, int y, int width, int height)
		{
			DrawImage(image, new Rectangle(x, y, width, height));
		}

		// At the point, in its pixel size.
		public void DrawImage(Image image, int x, int y)
		{
			// Uses the image's own pixel width and height, so the image is not scaled.
			DrawImage(image, new Rectangle(x, y, image.Width, image.Height));
		}

		public void DrawImage(Image image, Point p)
		{
			DrawImage(image, p.X, p.Y);
		}

		public void DrawImage(CustomImage image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			mInner.DrawImage(image, destRect, srcRect, srcUnit, imageAttr);
		}
	}

	// The GDI+ target: a Graphics of the screen, a bitmap or a printer page.
	internal class GdiDrawContext : DrawInnerContext, IDrawContext
	{
		private Graphics mGraphics;

		public GdiDrawContext(Graphics g)
		{
			// The class keeps the Graphics but never disposes it.
			mGraphics = g;
		}

		public Graphics Graphics
		{
			get { return mGraphics; }
		}

		private class State : IDrawContextState
		{
			public GraphicsState GraphicsState;
		}

		public TextRenderingHint TextRenderingHint
		{
			get { return mGraphics.TextRenderingHint; }
			set { mGraphics.TextRenderingHint = value; }
		}

		public void Commit()
		{
			mGraphics.Flush();
		}

		public IDrawContextState Save()
		{
			// Wraps the GDI+ GraphicsState so that callers see only the opaque IDrawContextState.
			return new State { GraphicsState = mGraphics.Save() };
		}

		public void Restore(IDrawContextState state)
		{
			// The cast throws if the state came from another kind of target. Under GDI+ rules,
			// restoring a state also drops any states saved after it, so nested Save and Restore
			// calls must unwind in order.
			mGraphics.Restore(((State)state).GraphicsState);
		}

		public void TranslateTransform(float x, float y) { mGraphics.TranslateTransform(x, y); }
		public void RotateTransform(double a) { mGraphics.RotateTransform((float)a); }

		public void RotateTransformAt(double a, double cx, double cy)
		{
			// GDI+ prepends each transform, so moving to the centre, rotating and moving back
			// rotates about (cx, cy). Example: 90° about (10, 10) takes (20, 10) to (10, 20).
			mGraphics.TranslateTransform((float)cx, (float)cy);
			mGraphics.RotateTransform((float)a);
			mGraphics.TranslateTransform((float)-cx, (float)-cy);
		}

		public void ScaleTransform(float x, float y) { mGraphics.ScaleTransform(x, y); }
		public void SetClip(GraphicsPath path) { mGraphics.SetClip(path); }
		/// <summary>
		/// Graphics.IntersectClip has no overload for a path, so SetClip with CombineMode.Intersect
		/// does the same job.
		/// </summary>
		public void IntersectClip(GraphicsPath path) { mGraphics.SetClip(path, CombineMode.Intersect); }
		public void IntersectClip(RectangleF rect) { mGraphics.IntersectClip(rect); }
		public void DrawString(string text, Font font, Brush brush, float x, float y, StringFormat sfmt) { mGraphics.DrawString(text, font, brush, x, y, sfmt); }
		public void DrawString(string text, Font font, Brush brush, RectangleF layoutRect, StringFormat sfmt) { mGraphics.DrawString(text, font, brush, layoutRect, sfmt); }

		// Each glyph at its own advance.
		public void DrawGlyphs(string text, Font font, Brush brush, float x, float y, float[] widths)
		{
			// Draws one char at a time, each at its own x, with typographic format so that no
			// extra padding shifts the glyphs.
			for (int n = 0; n < text.Length; ++n)
			{
				mGraphics.DrawString(text[n].ToString(), font, brush, x, y, StringFormat.GenericTypographic);
				// Example: for "AB" with widths {7}, A is drawn at x and B at x + 7. B has no
				// width entry, so its advance is measured instead.
				x += widths != null && n < widths.Length ? widths[n] : mGraphics.MeasureString(text[n].ToString(), font, PointF.Empty, StringFormat.GenericTypographic).Width;
			}
		}

		public SizeF MeasureString(string text, Font font) { return mGraphics.MeasureString(text, font); }
		public void DrawPath(Pen pen, GraphicsPath path) { mGraphics.DrawPath(pen, path); }
		public void FillPath(Brush brush, GraphicsPath path) { mGraphics.FillPath(brush, path); }
		/// <summary>
		/// The bounds are computed under this Graphics' current transform.
		/// </summary>
		public RectangleF GetBounds(Region region) { return region.GetBounds(mGraphics); }
		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2) { mGraphics.DrawLine(pen, x1, y1, x2, y2); }
		public void DrawLines(Pen pen, PointF[] lines) { mGraphics.DrawLines(pen, lines); }
		public void DrawCurve(Pen pen, PointF[] pts) { mGraphics.DrawCurve(pen, pts); }
		/// <summary>
		/// Graphics.DrawRectangle has no RectangleF overload, so the rectangle is passed as four
		/// floats.
		/// </summary>
		public void DrawRectangle(Pen pen, RectangleF r) { mGraphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height); }
		public void FillRectangle(Brush brush, RectangleF r) { mGraphics.FillRectangle(brush, r); }
		public void FillPolygon(Brush brush, PointF[] points) { mGraphics.FillPolygon(brush, points); }

		public void DrawImage(Image image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			mGraphics.DrawImage(image, destRect, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, srcUnit, imageAttr);
		}

		public void DrawImage(CustomImage image, Rectangle destRect, Rectangle srcRect, GraphicsUnit srcUnit, ImageAttributes imageAttr)
		{
			// A bitmap wins over a vector renderer; an image that has neither draws nothing.
			if (image.Image != null)
			{
				DrawImage(image.Image, destRect, srcRect, srcUnit, imageAttr);
			}
			else if (image.XamlRenderer != null)
			{
				// The renderer gets the outer DrawContext set by the DrawContext constructor, so
				// its drawing goes back through the same wrapper.
				image.XamlRenderer.DrawImage(OuterContext, destRect, srcRect, srcUnit, imageAttr);
			}
		}
	}
}
