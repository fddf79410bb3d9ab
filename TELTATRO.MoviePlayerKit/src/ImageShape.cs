using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>
	/// A picture: base64 text of its node (Format gives the type) or an image handed in. As the
	/// background of a capture it also carries the crop, scale and the picture effects.
	/// </summary>
	public class ImageShape : RectangleShape
	{
		Image mImage;
		bool mOwnsImage;
		Image mProcessed;
		Bitmap mEffectsApplied;

		public ImageShape(XmlNode src) : base(src) { }

		public ImageShape(XmlNode src, Image image, bool ownIt) : base(src)
		{
			mImage = image;
			mOwnsImage = ownIt;
		}

		public bool IsBackground { get; set; }
		public bool IsCanvas { get; set; }
		/// <summary>Reinit is skipped while this is above zero (batch edits of the style).</summary>
		public int DisableReinit { get; set; }
		public bool EnableBlurEffect { get; set; }
		public bool EnableShadeEffect { get; set; }
		public bool EnableGrayScaleEffect { get; set; }

		/// <summary>The output medium ("print"), whose &lt;Medium&gt; attributes override the shape's.</summary>
		public string Medium { get; set; }

		public bool OwnsImage
		{
			get { return mOwnsImage; }
			set { mOwnsImage = value; }
		}

		public override bool SupportsText { get { return !IsBackground && !IsCanvas; } }
		public override bool SupportsRotation { get { return !IsBackground && !IsCanvas; } }
		public override bool IsSelectable { get { return !IsBackground && !IsCanvas && base.IsSelectable; } }
		public override bool CanCaptureArea { get { return !IsBackground && !IsCanvas; } }

		public override void SetInitialProperties() { }

		/// <summary>
		/// The picture's box; with EdgeEffect "torn" its Top/Left/Right/BottomEdgeEffect edges (all
		/// when none is set) are torn: teeth WaveLength pixels apart, cutting up to WaveHeight in.
		/// </summary>
		protected override void AddOutline(GraphicsPath path, RectangleF r)
		{
			if (!IsTorn)
			{
				path.AddRectangle(r);
				return;
			}
			string[] names = { "TopEdgeEffect", "RightEdgeEffect", "BottomEdgeEffect", "LeftEdgeEffect" };
			bool any = Array.Exists(names, e => GetSourceAttributeBool(e, false));
			PointF[] k = { new PointF(r.Left, r.Top), new PointF(r.Right, r.Top), new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom) };
			float length = Math.Max(GetFloat(mSource, "WaveLength", 20), 1), height = Math.Max(GetFloat(mSource, "WaveHeight", 6), 0);
			Random rnd = new Random(1);
			List<PointF> pts = new List<PointF>();
			for (int e = 0; e < 4; e++)
			{
				PointF a = k[e], b = k[(e + 1) % 4];
				float dx = b.X - a.X, dy = b.Y - a.Y, len = Math.Max(Math.Abs(dx) + Math.Abs(dy), 1);
				int n = !any || GetSourceAttributeBool(names[e], false) ? Math.Max((int)(len / length * 2), 1) : 1;
				for (int i = 0; i < n; i++)
				{
					// Deep and shallow teeth in turn, each a little uneven; the corners stay.
					float d = i == 0 ? 0 : height * (i % 2 == 1 ? 0.6f + 0.4f * (float)rnd.NextDouble() : 0.3f * (float)rnd.NextDouble());
					pts.Add(new PointF(a.X + dx * i / n - dy / len * d, a.Y + dy * i / n + dx / len * d));
				}
			}
			path.AddPolygon(pts.ToArray());
		}

		bool IsTorn { get { return string.Equals(GetAttr(mSource, "EdgeEffect", null), "torn", StringComparison.OrdinalIgnoreCase); } }

		public override void Reinit()
		{
			if (DisableReinit > 0)
				return;
			ReleaseProcessed();
			base.Reinit();
		}

		/// <summary>Whether crop, scale, format or effects were set on the background.</summary>
		public bool HasImageProperties
		{
			get
			{
				foreach (string a in new[] { "CropRectangle", "ImageScaleFactor", "OutputScaleFactor", "ExportFormat", "EnableGrayScaleFormat", "ColorDepth" })
				{
					if (GetAttr(mSource, a, null) != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>The picture: the one handed in, else decoded from the node's base64 text.</summary>
		public Image Image
		{
			get
			{
				if (mImage == null && mSource != null && GetAttr(mSource, "Type", null) == "Image" || mImage == null && mSource != null && mSource.Name == "OriginalImage")
				{
					string text = mSource.InnerText;
					if (!string.IsNullOrEmpty(text))
					{
						try
						{
							byte[] data = Convert.FromBase64String(text.Trim());
							// A cursor file is an icon file (type 2 in place of 1) whose entries hold
							// hot spots, which neither Bitmap nor Icon takes: read as an icon.
							if (string.Equals(GetAttr(mSource, "Format", null), "cur", StringComparison.OrdinalIgnoreCase))
							{
								data[2] = 1;
								using (Icon icon = new Icon(new MemoryStream(data)))
									mImage = icon.ToBitmap();
							}
							else
								mImage = new Bitmap(new MemoryStream(data));
							mOwnsImage = true;
						}
						catch (FormatException) { }
						catch (ArgumentException) { }
					}
				}
				return mImage;
			}
			set
			{
				// The processed copy goes first: while it is the picture itself, it must not be
				// taken for a copy of the new one (recapture undo keeps the old picture).
				ReleaseProcessed();
				if (mOwnsImage && mImage != null && mImage != value)
					mImage.Dispose();
				mImage = value;
				mOwnsImage = false;
			}
		}

		public override RectangleF DefiningRectangle
		{
			get
			{
				Image img = Image;
				float w = img == null ? 100 : img.Width, h = img == null ? 100 : img.Height;
				if (IsBackground || IsCanvas)
					return new RectangleF(0, 0, ProcessedSize.Width, ProcessedSize.Height);
				return new RectangleF(GetFloat(mSource, "X", 0), GetFloat(mSource, "Y", 0), GetFloat(mSource, "Width", w), GetFloat(mSource, "Height", h));
			}
		}

		Size ProcessedSize
		{
			get
			{
				Image img = Image;
				if (img == null)
					return new Size((int)GetFloat(mSource, "Width", 100), (int)GetFloat(mSource, "Height", 100));
				Rectangle crop = Style.ImageScaleCropEnabled ? Style.ImageScaleCropRectangle : Rectangle.Empty;
				Size s = crop.IsEmpty ? img.Size : crop.Size;
				float f = ScaleFactor;
				return new Size(Math.Max((int)Math.Round(s.Width * f), 1), Math.Max((int)Math.Round(s.Height * f), 1));
			}
		}

		float ScaleFactor
		{
			get
			{
				float f = MediumFloat("OutputScaleFactor", 0);
				if (f <= 0)
					f = Style.ImageScaleFactor;
				return f <= 0 ? 1 : f;
			}
		}

		float MediumFloat(string name, float def)
		{
			XmlNode m = Medium == null ? null : GetMediumNode(Medium, false);
			return GetFloat(m, name, GetFloat(mSource, name, def));
		}

		/// <summary>Builds (true) or releases (false) the cropped, scaled and gray-scaled picture.</summary>
		public void ProcessImage(bool on)
		{
			ReleaseProcessed();
			if (on)
				mProcessed = CreateProcessed();
		}

		/// <summary>The picture as shown: cropped, scaled, gray when EnableGrayScaleFormat is set.</summary>
		public Image ProcessedImage
		{
			get
			{
				if (mProcessed == null)
					mProcessed = CreateProcessed();
				return mProcessed;
			}
		}

		Image CreateProcessed()
		{
			Image img = Image;
			if (img == null)
				return null;
			Rectangle crop = Style.ImageScaleCropEnabled ? Style.ImageScaleCropRectangle : Rectangle.Empty;
			XmlNode m = Medium == null ? null : GetMediumNode(Medium, false);
			bool gray = Value.GetBooleanValue(GetAttr(m, "EnableGrayScaleFormat", null), GetSourceAttributeBool("EnableGrayScaleFormat", false));
			if (crop.IsEmpty && ScaleFactor == 1 && !gray)
				return img;
			Size s = ProcessedSize;
			Bitmap bm = new Bitmap(s.Width, s.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(img, new Rectangle(Point.Empty, s), crop.IsEmpty ? new Rectangle(Point.Empty, img.Size) : crop, GraphicsUnit.Pixel);
			}
			if (gray)
				ImageEffects.GrayScale(bm);
			return bm;
		}

		void ReleaseProcessed()
		{
			if (mProcessed != null && mProcessed != mImage)
				mProcessed.Dispose();
			mProcessed = null;
			if (mEffectsApplied != null)
				mEffectsApplied.Dispose();
			mEffectsApplied = null;
		}

		/// <summary>The processed picture with the whole-image effects switched on (blur, shade, gray scale).</summary>
		public Bitmap EffectsAppliedImage
		{
			get
			{
				Image p = ProcessedImage;
				if (p == null || !EnableBlurEffect && !EnableShadeEffect && !EnableGrayScaleEffect)
					return p as Bitmap;
				if (mEffectsApplied == null)
				{
					Bitmap bm = new Bitmap(p);
					if (EnableBlurEffect)
					{
						Bitmap b = ImageEffects.Blur(bm, Math.Max(Style.ImageBlurFactor, 1));
						bm.Dispose();
						bm = b;
					}
					if (EnableGrayScaleEffect)
						ImageEffects.GrayScale(bm);
					if (EnableShadeEffect)
						ImageEffects.Shade(bm, Style.ImageShadeFactor / 10f);
					mEffectsApplied = bm;
				}
				return mEffectsApplied;
			}
		}

		float mViewTransparency;

		/// <summary>A view may show the picture faded (ImageTransparency: the trajectory and preview modes).</summary>
		public override void OnPaint(ShapePaintEventArgs se)
		{
			mViewTransparency = se.ImageTransparency;
			base.OnPaint(se);
			mViewTransparency = 0;
		}

		protected internal override void Paint(Graphics g, Image image, string state, Point imagePosition)
		{
			// A background shows the whole-picture effects (blur, shade, gray scale) that shapes
			// switch on; those shapes show the plain picture inside them.
			Image img = IsBackground ? EffectsAppliedImage ?? ProcessedImage : Image;
			if (img == null)
			{
				if (IsCanvas)
					return;
				base.Paint(g, image, state, imagePosition);
				return;
			}
			RectangleF r = DefiningRectangle;
			PaintShadow(g, GraphicsPath);
			GraphicsState gs = g.Save();
			if (IsTorn)
				g.SetClip(GraphicsPath, CombineMode.Intersect);
			if (Rotation != 0)
			{
				g.TranslateTransform(r.X + r.Width / 2, r.Y + r.Height / 2);
				g.RotateTransform(Rotation);
				g.TranslateTransform(-(r.X + r.Width / 2), -(r.Y + r.Height / 2));
			}
			float t = 1 - (1 - Style.Transparency) * (1 - mViewTransparency);
			if (t > 0)
			{
				using (ImageAttributes ia = new ImageAttributes())
				{
					ColorMatrix cm = new ColorMatrix();
					cm.Matrix33 = 1 - t;
					ia.SetColorMatrix(cm);
					g.DrawImage(img, Rectangle.Round(r), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
				}
			}
			else
				g.DrawImage(img, r);
			g.Restore(gs);
			if (!IsBackground && Style.LineWidth > 0 && GetAttr(mSource, "LineWidth", null) != null)
				using (Pen pen = Style.CreatePen(""))
					g.DrawPath(pen, GraphicsPath);
		}

		/// <summary>The node's text is the picture's data, not a label: none is drawn.</summary>
		protected override void PaintText(Graphics g, string state)
		{
		}

		/// <summary>Torn edges, too, are this drawing's own.</summary>
		public override bool NeedsPrecompile()
		{
			return base.NeedsPrecompile() || IsTorn;
		}

		public override Bitmap AsTextureBitmap
		{
			get { return Image != null ? new Bitmap(Image) : base.AsTextureBitmap; }
		}

		public Bitmap AssureMemoryImage(Image image)
		{
			return CompositeImageManager.AssureMemoryImage(image);
		}

		/// <summary>The trial watermark over a rendered picture; drawn on every output while in trial.</summary>
		public static void MarkTrial(DrawContext dc, Size size)
		{
			Graphics g = dc.InnerGraphics;
			GraphicsState gs = g.Save();
			g.ResetTransform();
			string text = "Trial Version";
			float fs = Math.Max(Math.Min(size.Width, size.Height) / 10f, 8);
			using (Font font = new Font(FontFamily.GenericSansSerif, fs, FontStyle.Bold, GraphicsUnit.Pixel))
			using (Brush b = new SolidBrush(Color.FromArgb(110, Color.Red)))
			using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
			{
				g.TranslateTransform(size.Width / 2f, size.Height / 2f);
				g.RotateTransform(-(float)(Math.Atan2(size.Height, size.Width) * 180 / Math.PI));
				g.DrawString(text, font, b, new RectangleF(-size.Width, -fs, size.Width * 2, fs * 2), sf);
			}
			g.Restore(gs);
		}

		/// <summary>Renders the view (its CreateBitmap draws the trial mark while in trial) and saves it with this shape's print settings.</summary>
		public void SaveBitmap(IDrawContextRenderable view, IUrl source, IUrl target)
		{
			using (Bitmap bm = view.CreateBitmap())
				SaveBitmap(bm, target, source, false);
		}

		/// <summary>Saves the bitmap, scaled by OutputScaleFactor, in the target's format (ExportFormat, else its extension).</summary>
		public void SaveBitmap(Bitmap bitmap, IUrl target, IUrl source, bool keepSize)
		{
			string ext = (GetStyleProperty("ExportFormat", null) ?? target.Extension ?? "png").ToLowerInvariant();
			float f = keepSize ? 1 : MediumFloat("OutputScaleFactor", 1);
			Bitmap bm = bitmap;
			if (f > 0 && f != 1)
				bm = new Bitmap(bitmap, Math.Max((int)(bitmap.Width * f), 1), Math.Max((int)(bitmap.Height * f), 1));
			try
			{
				bm.Save(target.ToFileSystemPath(), FormatOf(ext));
			}
			finally
			{
				if (bm != bitmap)
					bm.Dispose();
			}
		}

		internal static ImageFormat FormatOf(string ext)
		{
			switch ((ext ?? "").TrimStart('.').ToLowerInvariant())
			{
				case "jpg": case "jpeg": return ImageFormat.Jpeg;
				case "gif": return ImageFormat.Gif;
				case "bmp": return ImageFormat.Bmp;
				case "tif": case "tiff": return ImageFormat.Tiff;
				default: return ImageFormat.Png;
			}
		}

		public override void Dispose()
		{
			ReleaseProcessed();
			if (mOwnsImage && mImage != null)
				mImage.Dispose();
			mImage = null;
			base.Dispose();
		}
	}

	/// <summary>Shapes kept as children with positions relative to the group's X/Y.</summary>
	public class GroupShape : Shape
	{
		List<Shape> mChildren;

		public GroupShape(XmlNode src) : base(src) { }

		public List<Shape> Children
		{
			get
			{
				if (mChildren == null)
				{
					mChildren = new List<Shape>();
					foreach (XmlNode n in mSource.ChildNodes)
					{
						if (n.Name == "Shape")
							mChildren.Add(CreateShape(n));
					}
				}
				return mChildren;
			}
		}

		protected override void OnInit()
		{
			mChildren = null;
		}

		public override bool SupportsText { get { return false; } }
		public override bool SupportsRotation { get { return false; } }

		public override RectangleF DefiningRectangle
		{
			get
			{
				RectangleF u = RectangleF.Empty;
				foreach (Shape s in Children)
					u = u.IsEmpty ? s.GetPathBounds() : RectangleF.Union(u, s.GetPathBounds());
				float x = GetFloat(mSource, "X", 0), y = GetFloat(mSource, "Y", 0);
				return new RectangleF(x + u.X, y + u.Y, GetFloat(mSource, "Width", u.Width), GetFloat(mSource, "Height", u.Height));
			}
		}

		protected override void AddOutline(GraphicsPath path, RectangleF r)
		{
			path.AddRectangle(r);
		}

		protected internal override void Paint(Graphics g, Image image, string state, Point imagePosition)
		{
			GraphicsState gs = g.Save();
			g.TranslateTransform(GetFloat(mSource, "X", 0), GetFloat(mSource, "Y", 0));
			foreach (Shape s in Children)
			{
				if (!s.Hidden)
					s.Paint(g, image, state, imagePosition);
			}
			g.Restore(gs);
		}
	}

	/// <summary>
	/// A frame or movie root element seen as a shape: its attributes are the frame's background,
	/// border and defaults, so property dialogs and background drawing treat it like any shape.
	/// </summary>
	public class MovieAlterEgoShape : Shape
	{
		public MovieAlterEgoShape(XmlNode src) : base(src) { }

		public override bool IsSelectable { get { return false; } }
		public override bool SupportsText { get { return false; } }
		public override bool SupportsRotation { get { return false; } }

		public override RectangleF DefiningRectangle
		{
			get { return new RectangleF(0, 0, GetFloat(mSource, "Width", 800), GetFloat(mSource, "Height", 600)); }
		}

		protected override void CreateKnobbies()
		{
			mKnobbies.Clear();
			mInsertKnobbies.Clear();
		}

		protected internal override void Paint(Graphics g, Image image, string state, Point imagePosition)
		{
			Style.DrawBackground(new DrawContext(g), Rectangle.Round(DefiningRectangle), 0);
		}
	}

	/// <summary>The alter ego of a frame of the movie being edited: changing its TimeSpanSeconds also rescales the frame's shape times.</summary>
	public class MovieFrameAlterEgoShape : MovieAlterEgoShape
	{
		readonly ICaptureEditorPaneViewLayer mFrame;

		public MovieFrameAlterEgoShape(ICaptureEditorPaneViewLayer frame) : base(frame.Root)
		{
			mFrame = frame;
		}

		public bool TryAddShapeTimeSpansChanges(Operation op, PropertyBag bag)
		{
			return mFrame.TryAddShapeTimeSpansChanges(op, bag);
		}
	}
}
