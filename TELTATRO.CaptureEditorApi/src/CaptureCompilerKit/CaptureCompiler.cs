using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureCompilerKit
{
	/// <summary>
	/// Turns an annotated capture into output files in TargetFolder named after TargetName. The
	/// view (Renderer) draws the picture; the layers give the shapes' links.
	/// </summary>
	public abstract class CaptureCompiler
	{
		public ExecContext ExecContext { get; set; }
		public IUrl TargetFolder { get; set; }
		public string TargetName { get; set; }
		public LayerCollection Layers { get; set; }
		public IDrawContextRenderable Renderer { get; set; }
		public ProfileFile Profile { get; set; }

		/// <summary>The files Compile writes, so that they can be checked out first.</summary>
		public abstract UrlList ComputeFilesToGenerate();
		public abstract void Compile();
	}

	/// <summary>
	/// A web page of the capture: the picture (in the profile's export format, else PNG) and an
	/// HTML page showing it, with an image map whose areas are the shapes that link somewhere
	/// (their href, alt, title and target attributes).
	/// </summary>
	public class HtmlCaptureCompiler : CaptureCompiler
	{
		string ImageFormat
		{
			get
			{
				string f = Profile != null ? Profile.ExportFormat : null;
				return string.IsNullOrEmpty(f) || f == "xps" || f == "hdp" ? "png" : f;
			}
		}

		IUrl PageUrl { get { return TargetFolder.AddFile(TargetName, "htm"); } }
		IUrl ImageUrl { get { return TargetFolder.AddFile(TargetName, ImageFormat); } }

		public override UrlList ComputeFilesToGenerate()
		{
			UrlList list = new UrlList();
			list.Add(PageUrl);
			list.Add(ImageUrl);
			return list;
		}

		public override void Compile()
		{
			if (ExecContext != null)
				ExecContext.ThrowOnAborted();
			Directory.CreateDirectory(TargetFolder.ToFileSystemPath());
			Size size;
			using (BitmapPainter painter = new BitmapPainter(Layers, Renderer, null, PageUrl, null))
			using (Bitmap bitmap = painter.CreateBitmap())
			{
				size = bitmap.Size;
				Capture.SaveBitmap(null, bitmap, ImageUrl);
			}

			StringBuilder areas = new StringBuilder();
			if (Layers != null)
			{
				foreach (ShapeCollection layer in Layers)
				{
					if (layer.IsHidden)
						continue;
					foreach (Shape s in layer)
						AddArea(areas, s);
				}
			}
			string name = HttpUtility.HtmlAttributeEncode(TargetName);
			StringBuilder page = new StringBuilder();
			page.AppendLine("<!DOCTYPE html>");
			page.AppendLine("<html>");
			page.AppendFormat("<head><meta charset=\"utf-8\"><title>{0}</title></head>", HttpUtility.HtmlEncode(TargetName)).AppendLine();
			page.AppendLine("<body>");
			page.AppendFormat("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" alt=\"{3}\" usemap=\"#{3}-map\" style=\"border:0\">",
				HttpUtility.HtmlAttributeEncode(ImageUrl.Name), size.Width, size.Height, name).AppendLine();
			page.AppendFormat("<map name=\"{0}-map\">", name).AppendLine();
			page.Append(areas);
			page.AppendLine("</map>");
			page.AppendLine("</body>");
			page.AppendLine("</html>");
			File.WriteAllText(PageUrl.ToFileSystemPath(), page.ToString(), new UTF8Encoding(false));
		}

		static void AddArea(StringBuilder areas, Shape s)
		{
			string href = s.GetSourceAttributeString("href", null);
			if (string.IsNullOrEmpty(href))
				return;
			Rectangle r = Rectangle.Round(s.DefiningRectangle);
			areas.AppendFormat("<area shape=\"rect\" coords=\"{0},{1},{2},{3}\" href=\"{4}\"", r.Left, r.Top, r.Right, r.Bottom, HttpUtility.HtmlAttributeEncode(href));
			foreach (string a in new[] { "alt", "title", "target" })
			{
				string v = s.GetSourceAttributeString(a, null);
				if (!string.IsNullOrEmpty(v))
					areas.AppendFormat(" {0}=\"{1}\"", a, HttpUtility.HtmlAttributeEncode(v));
			}
			areas.AppendLine(">");
		}
	}

	/// <summary>
	/// Paints a capture into a new bitmap: the view (renderer) when there is one, else the image
	/// shape (with its effects) and the layers over it, which are the overlay's own when none are
	/// given; variables then resolve against the source and target files, and the trial mark is
	/// drawn while the program runs as a trial.
	/// </summary>
	public class BitmapPainter : IDisposable
	{
		readonly IDrawContextRenderable mRenderer;
		readonly IUrl mSourceUrl;
		readonly IUrl mTargetUrl;
		readonly ImageShape mImageShape;
		LayerCollection mLayers;
		bool mOwnsLayers;

		public BitmapPainter(LayerCollection layers, IDrawContextRenderable renderer, IUrl sourceUrl, IUrl targetUrl, ImageShape imageShape)
		{
			mLayers = layers;
			mRenderer = renderer;
			mSourceUrl = sourceUrl;
			mTargetUrl = targetUrl;
			mImageShape = imageShape;
			if (mLayers == null && mImageShape != null)
			{
				XmlNode overlay = mImageShape.XmlSource.ParentNode;
				if (overlay != null && overlay.SelectSingleNode("Shapes") != null)
				{
					mLayers = new LayerCollection(null);
					mLayers.Load(overlay);
					mOwnsLayers = true;
				}
			}
		}

		public Bitmap CreateBitmap()
		{
			// A view renders itself (picture, layers and, in a trial, the trial mark).
			if (mRenderer != null)
				return mRenderer.CreateBitmap();
			Size size = ImageSize();
			Bitmap bitmap = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
			IUrl oldSource = null, oldTarget = null;
			if (mLayers != null)
			{
				oldSource = mLayers.VariableFormatter.SourceUrl;
				oldTarget = mLayers.VariableFormatter.TargetUrl;
				if (mSourceUrl != null)
					mLayers.VariableFormatter.SourceUrl = mSourceUrl;
				if (mTargetUrl != null)
					mLayers.VariableFormatter.TargetUrl = mTargetUrl;
			}
			try
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					DrawContext dc = new DrawContext(g);
					ShapeCollection.InitGraphics(dc);
					ShapePaintEventArgs se = new ShapePaintEventArgs(dc);
					se.BitmapDrawing = true;
					if (mImageShape != null)
					{
						se.Image = mImageShape.ProcessedImage;
						mImageShape.OnPaint(se);
					}
					if (mLayers != null)
						mLayers.Draw(se);
					if (GlobalVariables.InTrial)
						ImageShape.MarkTrial(dc, size);
				}
			}
			finally
			{
				if (mLayers != null)
				{
					mLayers.VariableFormatter.SourceUrl = oldSource;
					mLayers.VariableFormatter.TargetUrl = oldTarget;
				}
			}
			return bitmap;
		}

		Size ImageSize()
		{
			if (mImageShape == null)
				return new Size(1, 1);
			RectangleF r = mImageShape.DefiningRectangle;
			return new Size((int)Math.Ceiling(r.Right), (int)Math.Ceiling(r.Bottom));
		}

		public void Dispose()
		{
			if (mOwnsLayers)
				mLayers.Dispose();
			mLayers = null;
		}
	}

	/// <summary>
	/// The capture compiler's parser of shape text; EditorShapePreviewControl.cs names it through
	/// an alias and calls nothing on it.
	/// </summary>
	public static class Parser
	{
	}
}
