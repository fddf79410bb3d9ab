// Holds the stand-in for the movie player window (MoviePlayer, below): a renderer that shows a
// movie's frames in order, with no sounds, videos, actions or transitions of the real player.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>Draws one frame of a movie: background, picture (its Bitmap or composite image), then its shapes.</summary>
	internal static class MovieRenderer
	{
		public static void DrawFrame(Graphics g, MovieFrame frame, Image picture, int shapeTimeMS)
		{
			DrawContext dc = new DrawContext(g);
			ShapeCollection.InitGraphics(dc);
			Rectangle r = new Rectangle(Point.Empty, frame.Movie.InnerSize);
			frame.BackgroundShape.Style.DrawBackground(dc, r, 0);
			if (picture != null)
				g.DrawImage(picture, r);
			ShapePaintEventArgs se = new ShapePaintEventArgs(dc);
			se.Image = picture;
			se.BitmapDrawing = true;
			System.Drawing.Drawing2D.Matrix m = g.Transform;
			foreach (Shape s in frame.Shapes)
			{
				if (s.Hidden || s.ConditionallyHidden)
					continue;
				if (shapeTimeMS >= 0 && s.TimeSpanned && (shapeTimeMS < s.ComputedStartTime || shapeTimeMS > s.ComputedEndTime))
					continue;
				PointF off = shapeTimeMS < 0 ? PointF.Empty : Offset(s, shapeTimeMS);
				g.Transform = m;
				g.TranslateTransform(off.X, off.Y);
				float alpha = shapeTimeMS < 0 ? 1 : Share(s, shapeTimeMS, typeof(FadeAnimation));
				float reveal = shapeTimeMS < 0 ? 1 : Share(s, shapeTimeMS, typeof(RevealAnimation));
				if (alpha >= 1 && reveal >= 1)
				{
					s.OnPaint(se);
					continue;
				}
				// A reveal shows the part of the shape its Direction has passed over.
				Rectangle d = s.GetDisplayRect();
				string dir = (s.InAnimation is RevealAnimation ? s.InAnimation : s.OutAnimation ?? s.InAnimation).Direction;
				int w = (int)(d.Width * reveal), h = (int)(d.Height * reveal);
				Rectangle part = dir == "RightToLeft" ? new Rectangle(d.Width - w, 0, w, d.Height) : dir == "TopToBottom" ? new Rectangle(0, 0, d.Width, h)
					: dir == "BottomToTop" ? new Rectangle(0, d.Height - h, d.Width, h) : new Rectangle(0, 0, w, d.Height);
				if (part.Width <= 0 || part.Height <= 0)
					continue;
				using (Bitmap bm = s.CreateAsBitmap())
				using (ImageAttributes ia = new ImageAttributes())
				{
					ia.SetColorMatrix(new ColorMatrix { Matrix33 = alpha });
					g.DrawImage(bm, new Rectangle(d.X + part.X, d.Y + part.Y, part.Width, part.Height), part.X, part.Y, part.Width, part.Height, GraphicsUnit.Pixel, ia);
				}
			}
			g.Transform = m;
		}

		/// <summary>How far a Move (along its trajectory over the shape's time) or a Shake (by DeltaX, DeltaY and back, a leg each duration) has taken the shape.</summary>
		static PointF Offset(Shape s, int time)
		{
			int t = Math.Max(time - s.ComputedStartTime, 0), span = s.ComputedEndTime - s.ComputedStartTime;
			ShakeAnimation shake = s.Animation as ShakeAnimation;
			if (shake != null && shake.DurationMS > 0)
			{
				shake.StartIn();
				float leg = 1 - Math.Abs((float)(t % (2 * shake.DurationMS)) / shake.DurationMS - 1);
				return new PointF(shake.DeltaX * leg, shake.DeltaY * leg);
			}
			if (!(s.Animation is MoveAnimation) || s.TrajectoryCurve == null)
				return PointF.Empty;
			PointF p = s.TrajectoryCurve.GetPoint(span > 0 ? Math.Min((float)t / span, 1) : 1);
			return new PointF(p.X - s.TrajectoryCurve.Start.X, p.Y - s.TrajectoryCurve.Start.Y);
		}

		/// <summary>How much of a Fade (Reveal) in or out animation has shown: its duration after the shape's start and before its end, 0..1.</summary>
		static float Share(Shape s, int time, Type kind)
		{
			float a = 1;
			if (kind.IsInstanceOfType(s.InAnimation) && s.InAnimation.DurationMS > 0)
				a = Math.Min(a, (float)(time - s.ComputedStartTime) / s.InAnimation.DurationMS);
			if (kind.IsInstanceOfType(s.OutAnimation) && s.OutAnimation.DurationMS > 0)
				a = Math.Min(a, (float)(s.ComputedEndTime - time) / s.OutAnimation.DurationMS);
			return Math.Max(a, 0);
		}

		/// <summary>The frame's Bitmap attribute as a picture (files and resources: urls).</summary>
		public static Image LoadBitmap(MovieFrame frame)
		{
			string b = Shape.GetAttr(frame.Root, "Bitmap", null);
			if (string.IsNullOrEmpty(b))
				return null;
			IUrl url = new Url(frame.Movie.SourceUrl == null ? null : frame.Movie.SourceUrl.ToFolder(), b);
			try
			{
				// A copy: the shared picture stays when the frame's picture is disposed.
				if (url.Scheme == "resources")
					return new Bitmap(ExternalImageManager.Shared.GetImage(url));
				return url.DoesFileExist() ? Image.FromFile(url.ToFileSystemPath()) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Plays a small Movie in a dialog: its frames in turn, each for its TimeLength, with the
	/// shapes showing during their time spans (fading or revealed in and out with their Fade and Reveal animations,
	/// moving or shaking with their Move and Shake animations)
	/// and the frames' transitions when animations are enabled.
	/// </summary>
	public class MoviePreviewControl : Panel
	{
		Movie mMovie;
		readonly List<Image> mPictures = new List<Image>();
		readonly Timer mTimer = new Timer();
		int mFrame;
		int mTime;
		const int Tick = 50;

		public MoviePreviewControl()
		{
			DoubleBuffered = true;
			mTimer.Interval = Tick;
			mTimer.Tick += delegate { Advance(); };
		}

		public bool EnableAnimations { get; set; }
		public bool ScaleToFit { get; set; }
		public IUrl MovieUrl { get; set; }

		public void Load(Movie movie)
		{
			mTimer.Stop();
			foreach (Image i in mPictures)
			{
				if (i != null)
					i.Dispose();
			}
			mPictures.Clear();
			mMovie = movie;
			mFrame = 0;
			mTime = 0;
			if (movie != null)
			{
				foreach (MovieFrame f in movie.Frames)
					mPictures.Add(MovieRenderer.LoadBitmap(f));
				if (EnableAnimations && movie.Frames.Count > 0)
					mTimer.Start();
			}
			Invalidate();
		}

		void Advance()
		{
			if (mMovie == null || mMovie.Frames.Count == 0)
				return;
			mTime += Tick;
			if (mTime > mMovie.Frames[mFrame].TimeLength)
			{
				mTime = 0;
				mFrame = (mFrame + 1) % mMovie.Frames.Count;
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (mMovie == null || mMovie.Frames.Count == 0)
				return;
			Size s = mMovie.InnerSize;
			float f = 1;
			if (ScaleToFit && s.Width > 0 && s.Height > 0)
				f = Math.Min((float)ClientSize.Width / s.Width, (float)ClientSize.Height / s.Height);
			e.Graphics.TranslateTransform((ClientSize.Width - s.Width * f) / 2, (ClientSize.Height - s.Height * f) / 2);
			e.Graphics.ScaleTransform(f, f);
			int index = Math.Min(mFrame, mMovie.Frames.Count - 1);
			FrameTransition tr = EnableAnimations && index > 0 ? mMovie.Frames[index].CreateTransition() : null;
			if (tr == null || mTime >= tr.DurationMS)
			{
				MovieRenderer.DrawFrame(e.Graphics, mMovie.Frames[index], mPictures[index], EnableAnimations ? mTime : -1);
				return;
			}
			// The transition into the frame: it fades in over the previous frame, slides in over
			// it, or pushes it out, in the transition's Direction.
			float p = (float)mTime / tr.DurationMS, push = tr is PushFrameTransition ? p : 0, k = tr is FadeFrameTransition ? 0 : 1 - p;
			string dir = tr.Direction;
			float ux = dir == "LeftToRight" ? 1 : dir == "RightToLeft" ? -1 : 0, uy = dir == "TopToBottom" ? 1 : dir == "BottomToTop" ? -1 : 0;
			e.Graphics.SetClip(new Rectangle(Point.Empty, s), System.Drawing.Drawing2D.CombineMode.Intersect);
			using (Bitmap from = Render(index - 1, mMovie.Frames[index - 1].TimeLength), to = Render(index, mTime))
			using (ImageAttributes ia = new ImageAttributes())
			{
				if (tr is FadeFrameTransition)
					ia.SetColorMatrix(new ColorMatrix { Matrix33 = p });
				e.Graphics.DrawImage(from, ux * push * s.Width, uy * push * s.Height, s.Width, s.Height);
				e.Graphics.DrawImage(to, new Rectangle((int)(-ux * k * s.Width), (int)(-uy * k * s.Height), s.Width, s.Height), 0, 0, s.Width, s.Height, GraphicsUnit.Pixel, ia);
			}
		}

		Bitmap Render(int index, int time)
		{
			Size s = mMovie.InnerSize;
			Bitmap bm = new Bitmap(Math.Max(s.Width, 1), Math.Max(s.Height, 1));
			using (Graphics g = Graphics.FromImage(bm))
				MovieRenderer.DrawFrame(g, mMovie.Frames[index], mPictures[index], time);
			return bm;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mTimer.Dispose();
				foreach (Image i in mPictures)
				{
					if (i != null)
						i.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>The base of property pages that show a node of a movie.</summary>
	public class MovieNodeUserControl : UserControl
	{
	}

	/// <summary>
	/// The movie player window. Stand-in renderer: it opens a .mcmovie (or the first movie of an
	/// .mcmoviesys index, or a .mimov the movie editor previews), rebuilds each frame's picture
	/// from its composite-image parts and shows the frames in order, each for its TimeLength, with
	/// their shapes; sounds, videos, actions and transitions of the real player are not played.
	/// </summary>
	public class MoviePlayer : Editor
	{
		readonly Movie mMovie = new Movie();
		readonly List<Image> mPictures = new List<Image>();
		readonly PlayerView mView;
		readonly Timer mTimer = new Timer();
		int mFrame;

		public MoviePlayer()
		{
			mView = new PlayerView(this);
			mView.Dock = DockStyle.Fill;
			CanUsePanes = false;
			EditorBody.Controls.Add(mView);
			mTimer.Tick += delegate { Next(); };
			PlayFrameCount = -1;
		}

		/// <summary>The first frame shown (zero-based) and how many more are played after it (-1: to the end).</summary>
		public int StartFrameIndex { get; set; }
		public int PlayFrameCount { get; set; }

		internal MovieFrame CurrentFrame { get { return mFrame < mMovie.Frames.Count ? mMovie.Frames[mFrame] : null; } }
		internal Image CurrentPicture { get { return mFrame < mPictures.Count ? mPictures[mFrame] : null; } }

		protected override void Open1(IUrl url)
		{
			if (url.HasExtensionIn("mcmoviesys"))
			{
				XmlDocument index = new XmlDocument();
				index.Load(url.ToFileSystemPath());
				XmlNode first = index.DocumentElement.SelectSingleNode("Section");
				if (first == null)
					return;
				url = new Url(url.ToFolder(), Shape.GetAttr(first, "Link", ""));
			}
			LoadMovie(url);
			mFrame = Math.Min(Math.Max(StartFrameIndex, 0), Math.Max(mMovie.Frames.Count - 1, 0));
			Text = mMovie.Title;
			ClientSize += mMovie.InnerSize - mView.Size;
			ShowFrame();
		}

		/// <summary>Reads the movie document and composes each frame's picture from its parts.</summary>
		void LoadMovie(IUrl url)
		{
			// A quick preview hands its prepared copy of a .mimov in the url's Tag.
			XmlDocumentWrapper prepared = url.Tag as XmlDocumentWrapper;
			XmlDocument doc = prepared != null ? prepared.Document : new XmlDocument();
			if (prepared == null)
				LoadDocument(doc, url.ToFileSystemPath());
			XmlNode root = doc.DocumentElement;
			mMovie.SetRootProperties(root);
			mMovie.SourceUrl = url;
			Dictionary<int, Image> parts = new Dictionary<int, Image>();
			foreach (XmlNode p in root.SelectNodes("Parts/Part"))
			{
				int i = (int)Shape.GetFloat(p, "Index", 0);
				string src = Shape.GetAttr(p, "Source", null);
				byte[] data = src == null ? Convert.FromBase64String(p.InnerText) : File.ReadAllBytes(new Url(url.ToFolder(), src).ToFileSystemPath());
				parts[i] = Image.FromStream(new MemoryStream(data));
			}
			Dictionary<string, XmlNode> composites = new Dictionary<string, XmlNode>();
			foreach (XmlNode c in root.SelectNodes("CompositeImages/CompositeImage"))
				composites[Shape.GetAttr(c, "Index", "")] = c;
			foreach (XmlNode f in root.SelectNodes("Frame|Frames/Frame"))
			{
				MovieFrame frame = mMovie.AddFrame(f);
				XmlNode c;
				Image picture = null;
				if (composites.TryGetValue(Shape.GetAttr(f, "CompositeImage", "-"), out c))
					picture = Compose(c, parts);
				if (picture == null && frame.UsePreviousBitmap && mPictures.Count > 0)
					picture = mPictures[mPictures.Count - 1];
				mPictures.Add(picture ?? MovieRenderer.LoadBitmap(frame));
			}
		}

		/// <summary>A compressed movie (the compiler's default) is a zip archive that holds the movie file as its one entry.</summary>
		static void LoadDocument(XmlDocument doc, string path)
		{
			using (FileStream fs = File.OpenRead(path))
			{
				bool zipped = fs.ReadByte() == 'P' && fs.ReadByte() == 'K';
				fs.Position = 0;
				if (!zipped)
				{
					doc.Load(fs);
					return;
				}
				using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Read))
				using (Stream s = zip.Entries[0].Open())
					doc.Load(s);
			}
		}

		/// <summary>The parts laid out row by row over the picture's width.</summary>
		static Image Compose(XmlNode composite, Dictionary<int, Image> parts)
		{
			int w = (int)Shape.GetFloat(composite, "Width", 1), h = (int)Shape.GetFloat(composite, "Height", 1);
			Bitmap bm = new Bitmap(Math.Max(w, 1), Math.Max(h, 1));
			using (Graphics g = Graphics.FromImage(bm))
			{
				int x = 0, y = 0;
				foreach (float f in Shape.ParseFloats(Shape.GetAttr(composite, "Parts", "")))
				{
					Image part;
					if (!parts.TryGetValue((int)f, out part))
						continue;
					g.DrawImage(part, new Rectangle(x, y, part.Width, part.Height));
					x += part.Width;
					if (x >= w)
					{
						x = 0;
						y += part.Height;
					}
				}
			}
			return bm;
		}

		void ShowFrame()
		{
			mTimer.Stop();
			mView.Invalidate();
			MovieFrame f = CurrentFrame;
			if (f != null && f.TimeSpanned)
			{
				mTimer.Interval = Math.Max(f.TimeLength, 1);
				mTimer.Start();
			}
		}

		void Next()
		{
			int last = PlayFrameCount < 0 ? mMovie.Frames.Count - 1 : Math.Min(StartFrameIndex + PlayFrameCount, mMovie.Frames.Count - 1);
			if (mFrame >= last)
			{
				mTimer.Stop();
				return;
			}
			mFrame++;
			ShowFrame();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mTimer.Dispose();
				foreach (Image i in mPictures)
				{
					if (i != null)
						i.Dispose();
				}
				mMovie.Dispose();
			}
			base.Dispose(disposing);
		}

		class PlayerView : Control
		{
			readonly MoviePlayer mPlayer;

			public PlayerView(MoviePlayer player)
			{
				mPlayer = player;
				DoubleBuffered = true;
				BackColor = Color.Black;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				MovieFrame f = mPlayer.CurrentFrame;
				if (f != null)
					MovieRenderer.DrawFrame(e.Graphics, f, mPlayer.CurrentPicture, -1);
			}
		}
	}
}
