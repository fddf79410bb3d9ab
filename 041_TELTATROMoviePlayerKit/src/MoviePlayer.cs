using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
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
			foreach (Shape s in frame.Shapes)
			{
				if (s.Hidden || s.ConditionallyHidden)
					continue;
				if (shapeTimeMS >= 0 && s.TimeSpanned && (shapeTimeMS < s.ComputedStartTime || shapeTimeMS > s.ComputedEndTime))
					continue;
				s.OnPaint(se);
			}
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
				if (url.Scheme == "resources")
					return ExternalImageManager.Shared.GetImage(url);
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
	/// shapes showing during their time spans when animations are enabled.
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
			MovieRenderer.DrawFrame(e.Graphics, mMovie.Frames[index], mPictures[index], EnableAnimations ? mTime : -1);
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
			Controls.Add(mView);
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
			ClientSize = mMovie.InnerSize;
			ShowFrame();
		}

		/// <summary>Reads the movie document and composes each frame's picture from its parts.</summary>
		void LoadMovie(IUrl url)
		{
			// A quick preview hands its prepared copy of a .mimov in the url's Tag.
			XmlDocumentWrapper prepared = url.Tag as XmlDocumentWrapper;
			XmlDocument doc = prepared != null ? prepared.Document : new XmlDocument();
			if (prepared == null)
				doc.Load(url.ToFileSystemPath());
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
				mPictures.Add(picture ?? MovieRenderer.LoadBitmap(frame));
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
