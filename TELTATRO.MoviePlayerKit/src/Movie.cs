using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>
	/// A movie in the player's format (.mcmovie): a &lt;Movie&gt; document of &lt;Frame&gt;
	/// elements with their shapes and sounds; frame pictures are composite images whose parts
	/// are shared between frames.
	/// </summary>
	public class Movie : IDisposable
	{
		readonly XmlDocument mDocument = new XmlDocument();
		readonly List<MovieFrame> mFrames = new List<MovieFrame>();
		readonly CompositeImageManager mImages = new CompositeImageManager();

		public Movie()
		{
			mDocument.AppendChild(mDocument.CreateElement("Movie"));
		}

		public XmlDocument Document { get { return mDocument; } }
		public XmlNode Root { get { return mDocument.DocumentElement; } }
		public List<MovieFrame> Frames { get { return mFrames; } }
		public CompositeImageManager CompositeImageManager { get { return mImages; } }
		public IUrl SourceUrl { get; set; }

		public string Title
		{
			get { return Shape.GetAttr(Root, "Title", ""); }
			set { Shape.SetAttr(Root, "Title", value); }
		}

		int Attr(string name, int def) { return (int)Math.Round(Shape.GetFloat(Root, name, def)); }

		public int InnerWidth { get { return Attr("Width", 800); } }
		public int InnerHeight { get { return Attr("Height", 600); } }

		public Size InnerSize
		{
			get { return new Size(InnerWidth, InnerHeight); }
			set
			{
				Shape.SetAttr(Root, "Width", value.Width.ToString());
				Shape.SetAttr(Root, "Height", value.Height.ToString());
			}
		}

		int BorderWidth
		{
			get
			{
				string b = Shape.GetAttr(Root, "Border", "none");
				return b == "none" ? 0 : Attr("BorderWidth", 0);
			}
		}

		/// <summary>Where the frame pictures start inside the movie: past the border.</summary>
		public Point ImageOffset { get { return new Point(BorderWidth, BorderWidth); } }
		public int OuterWidth { get { return InnerWidth + 2 * BorderWidth; } }
		public int OuterHeight { get { return InnerHeight + 2 * BorderWidth; } }
		public Size OuterSize { get { return new Size(OuterWidth, OuterHeight); } }

		public bool SoundEnabled { get { return Value.GetBooleanValue(Shape.GetAttr(Root, "EnableSoundEffect", null), false); } }

		// The movie's sound as written ("system:…", "movie:…" or a path); null when none.
		public string SoundUrl
		{
			get
			{
				string s = Shape.GetAttr(Root, "SoundEffect", null);
				return string.IsNullOrEmpty(s) ? null : s;
			}
		}

		/// <summary>Copies the source movie's root attributes (size, border, actions, sound …).</summary>
		public void SetRootProperties(XmlNode sourceRoot)
		{
			foreach (XmlAttribute a in sourceRoot.Attributes)
				((XmlElement)Root).SetAttribute(a.Name, a.Value);
		}

		/// <summary>Adds a copy of the frame element (or the element itself when it is already the movie's).</summary>
		public MovieFrame AddFrame(XmlNode frameRoot)
		{
			XmlNode node = frameRoot.OwnerDocument == mDocument ? frameRoot : mDocument.ImportNode(frameRoot, true);
			if (node.ParentNode != Root)
				Root.AppendChild(node);
			MovieFrame frame = new MovieFrame(this, node);
			mFrames.Add(frame);
			return frame;
		}

		/// <summary>The frame a GotoFrame argument names: a one-based number, "next"/"previous" from current, or a frame Name.</summary>
		public MovieFrame ResolveFrameLink(string arg)
		{
			if (string.IsNullOrEmpty(arg))
				return null;
			int n;
			if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
				return n >= 1 && n <= mFrames.Count ? mFrames[n - 1] : null;
			foreach (MovieFrame f in mFrames)
			{
				if (Shape.GetAttr(f.Root, "Name", null) == arg)
					return f;
			}
			return null;
		}

		/// <summary>
		/// Writes the movie: the document with each frame's CompositeImage index, and the parts
		/// either embedded as base64 &lt;Part&gt; elements (single file) or as files in the resource folder.
		/// </summary>
		public void Save(IUrl url, bool singleFile, IUrl resourceFolder)
		{
			foreach (string name in new[] { "Parts", "CompositeImages" })
			{
				XmlNode old = Root.SelectSingleNode(name);
				if (old != null)
					Root.RemoveChild(old);
			}
			XmlNode parts;
			if (mImages.Images.Count > 0)
			{
				XmlNode list = Root.AppendChild(mDocument.CreateElement("CompositeImages"));
				foreach (CompositeImage ci in mImages.Images)
				{
					XmlElement c = mDocument.CreateElement("CompositeImage");
					c.SetAttribute("Index", ci.Index.ToString());
					c.SetAttribute("Width", ci.Size.Width.ToString());
					c.SetAttribute("Height", ci.Size.Height.ToString());
					c.SetAttribute("Parts", string.Join(",", ci.Parts.ConvertAll(i => i.ToString()).ToArray()));
					list.AppendChild(c);
				}
			}
			if (mImages.PartCount > 0)
			{
				parts = Root.AppendChild(mDocument.CreateElement("Parts"));
				for (int i = 0; i < mImages.PartCount; i++)
				{
					XmlElement p = mDocument.CreateElement("Part");
					p.SetAttribute("Index", i.ToString());
					if (singleFile)
						p.InnerText = Convert.ToBase64String(mImages.GetPartData(i));
					else
					{
						IUrl file = resourceFolder.AddFile(i.ToString(), mImages.OutputFileExtension);
						File.WriteAllBytes(file.ToFileSystemPath(), mImages.GetPartData(i));
						p.SetAttribute("Source", "Data/" + file.Name);
					}
					parts.AppendChild(p);
				}
			}
			mDocument.Save(url.ToFileSystemPath());
			SourceUrl = url;
		}

		public void Dispose()
		{
			foreach (MovieFrame f in mFrames)
				f.Uncache();
			mImages.Dispose();
		}
	}

	/// <summary>A frame of a Movie: its element, its shapes (loaded when asked for), sounds and picture.</summary>
	public class MovieFrame
	{
		readonly Movie mMovie;
		readonly XmlNode mRoot;
		ShapeCollection mShapes;
		CompositeImage mImage;

		public MovieFrame(Movie movie, XmlNode root)
		{
			mMovie = movie;
			mRoot = root;
		}

		public Movie Movie { get { return mMovie; } }
		public XmlNode Root { get { return mRoot; } }
		public int FrameIndex { get { return mMovie.Frames.IndexOf(this); } }

		public MovieFrame PreviousFrame
		{
			get
			{
				int i = FrameIndex;
				return i > 0 ? mMovie.Frames[i - 1] : null;
			}
		}

		/// <summary>The shapes of the frame's first layer (Shapes/Shapes).</summary>
		public ShapeCollection Shapes
		{
			get
			{
				if (mShapes == null)
				{
					XmlNode layer = mRoot.SelectSingleNode("Shapes/Shapes");
					mShapes = new ShapeCollection(null, new Rectangle(Point.Empty, mMovie.InnerSize), layer, layer != null);
				}
				return mShapes;
			}
		}

		public Shape BackgroundShape
		{
			get
			{
				MovieAlterEgoShape s = new MovieAlterEgoShape(mRoot);
				s.Init();
				return s;
			}
		}

		/// <summary>Drops the loaded shapes; they are read again when asked for.</summary>
		public void Uncache()
		{
			if (mShapes != null)
				mShapes.Dispose();
			mShapes = null;
		}

		public void ReloadNow()
		{
			Uncache();
			ShapeCollection s = Shapes;
		}

		public CompositeImage CompositeImage
		{
			get { return mImage; }
			set
			{
				mImage = value;
				Shape.SetAttr(mRoot, "CompositeImage", value == null ? null : value.Index.ToString());
			}
		}

		/// <summary>The prerendered picture of the frame (HTML5 output reads it).</summary>
		public IUrl ImageUrl
		{
			get
			{
				string s = Shape.GetAttr(mRoot, "ImageUrl", null);
				return s == null ? null : new Url(s);
			}
			set { Shape.SetAttr(mRoot, "ImageUrl", value == null ? null : value.ToString()); }
		}

		/// <summary>The frame's length in milliseconds (TimeSpan).</summary>
		public int TimeLength { get { return (int)Math.Round(Shape.GetFloat(mRoot, "TimeSpan", 10000)); } }

		/// <summary>False when the frame waits for the viewer (it has an input box or a button to click).</summary>
		public bool TimeSpanned { get { return Value.GetBooleanValue(Shape.GetAttr(mRoot, "TimeSpanned", null), true); } }

		public bool UsePreviousBitmap { get { return Value.GetBooleanValue(Shape.GetAttr(mRoot, "UsePreviousBitmap", null), false); } }
		public bool StopPreviousSound { get { return Value.GetBooleanValue(Shape.GetAttr(mRoot, "StopPreviousSound", null), false); } }
		public bool EnableSoundEffect { get { return Value.GetBooleanValue(Shape.GetAttr(mRoot, "EnableSoundEffect", null), false); } }
		public string Video { get { return Shape.GetAttr(mRoot, "Video", null); } }

		public string SoundEffect
		{
			get
			{
				string s = Shape.GetAttr(mRoot, "SoundEffect", null);
				return string.IsNullOrEmpty(s) ? null : s;
			}
		}

		public List<SoundObject> Sounds
		{
			get
			{
				List<SoundObject> list = new List<SoundObject>();
				XmlNode snds = mRoot.SelectSingleNode("Sounds");
				if (snds != null)
				{
					foreach (XmlNode n in snds.ChildNodes)
					{
						if (n.NodeType == XmlNodeType.Element)
							list.Add(new SoundObject(n));
					}
				}
				return list;
			}
		}

		/// <summary>The transition into this frame (Transition attribute), or null.</summary>
		public FrameTransition CreateTransition()
		{
			return FrameTransition.Create(this, Shape.GetAttr(mRoot, "Transition", null));
		}
	}

	/// <summary>
	/// An effect given as a call, "Name(Key=Value;…)" (the form StringHelpers.ToFunctionCall
	/// writes). Its arguments are its properties, so dialogs edit them through a property bag.
	/// </summary>
	public class Effect : IPropertyHolder
	{
		protected readonly Dictionary<string, string> mArgs = new Dictionary<string, string>();

		public string Name { get; protected set; }

		protected static string Parse(string function, Dictionary<string, string> args)
		{
			if (string.IsNullOrEmpty(function))
				return null;
			int open = function.IndexOf('(');
			string name = (open < 0 ? function : function.Substring(0, open)).Trim();
			if (open >= 0)
			{
				string inner = function.Substring(open + 1).TrimEnd().TrimEnd(')');
				foreach (string part in inner.Split(';', ','))
				{
					int eq = part.IndexOf('=');
					if (eq > 0)
						args[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
				}
			}
			return name;
		}

		protected string Arg(string key, string def)
		{
			string v;
			return mArgs.TryGetValue(key, out v) ? v : def;
		}

		protected double ArgDouble(string key, double def)
		{
			return Value.GetDoubleValue(Arg(key, null), def);
		}

		public string Direction { get { return Arg("Direction", "LeftToRight"); } }

		/// <summary>Milliseconds: Duration is in seconds.</summary>
		public int DurationMS { get { return (int)Math.Round(ArgDouble("Duration", 1) * 1000); } }

		public void SetProperty(PropertyPath path, object value)
		{
			if (value == null)
				mArgs.Remove(path.Last);
			else
				mArgs[path.Last] = Value.GetStringValue(value);
		}

		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			string v;
			return mArgs.TryGetValue(path.Last, out v) ? v : defaultValue;
		}
	}

	/// <summary>A shape effect: in (Fade, Reveal), out, or over time (Move, Shake).</summary>
	public class Animation : Effect
	{
		/// <summary>The animation a call names; null for none.</summary>
		public static Animation Create(string function)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			string name = Parse(function, args);
			Animation a;
			switch (name)
			{
				case null: case "": case "none": case "None": return null;
				case "Fade": a = new FadeAnimation(); break;
				case "Reveal": a = new RevealAnimation(); break;
				case "Move": a = new MoveAnimation(); break;
				case "Shake": a = new ShakeAnimation(); break;
				default: a = new Animation(); break;
			}
			a.Name = name;
			foreach (KeyValuePair<string, string> kv in args)
				a.mArgs[kv.Key] = kv.Value;
			return a;
		}
	}

	public class FadeAnimation : Animation { }
	public class RevealAnimation : Animation { }
	public class MoveAnimation : Animation { }

	/// <summary>Shakes the shape DeltaX/DeltaY pixels back and forth.</summary>
	public class ShakeAnimation : Animation
	{
		int mDeltaX, mDeltaY;

		/// <summary>Reads the offsets for the start of the shake.</summary>
		public void StartIn()
		{
			mDeltaX = (int)ArgDouble("DeltaX", 5);
			mDeltaY = (int)ArgDouble("DeltaY", 0);
		}

		public int DeltaX { get { return mDeltaX; } }
		public int DeltaY { get { return mDeltaY; } }
	}

	/// <summary>The change from the previous frame to a frame: Fade, Slide, Push.</summary>
	public class FrameTransition : Effect
	{
		public MovieFrame Frame { get; private set; }

		public static FrameTransition Create(MovieFrame frame, string function)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			string name = Parse(function, args);
			FrameTransition t;
			switch (name)
			{
				case null: case "": case "none": case "None": return null;
				case "Fade": t = new FadeFrameTransition(); break;
				case "Slide": t = new SlideFrameTransition(); break;
				case "Push": t = new PushFrameTransition(); break;
				default: t = new FrameTransition(); break;
			}
			t.Name = name;
			t.Frame = frame;
			foreach (KeyValuePair<string, string> kv in args)
				t.mArgs[kv.Key] = kv.Value;
			return t;
		}
	}

	public class FadeFrameTransition : FrameTransition { }
	public class SlideFrameTransition : FrameTransition { }
	public class PushFrameTransition : FrameTransition { }

	/// <summary>A frame picture as tiles (parts) of the manager, row by row; equal tiles are stored once.</summary>
	public class CompositeImage
	{
		readonly CompositeImageManager mManager;

		internal CompositeImage(CompositeImageManager manager, int index, Size size, List<int> parts, string extension)
		{
			mManager = manager;
			Index = index;
			Size = size;
			Parts = parts;
			OutputFileExtension = extension;
		}

		public int Index { get; private set; }
		public Size Size { get; private set; }
		public List<int> Parts { get; private set; }
		public string OutputFileExtension { get; private set; }

		/// <summary>The whole picture again, from its parts laid out row by row.</summary>
		public Bitmap AquireImage()
		{
			Bitmap bm = new Bitmap(Math.Max(Size.Width, 1), Math.Max(Size.Height, 1));
			using (Graphics g = Graphics.FromImage(bm))
			{
				int x = 0, y = 0;
				foreach (int p in Parts)
				{
					using (Image part = mManager.CreatePart(p))
					{
						g.DrawImage(part, x, y, part.Width, part.Height);
						x += part.Width;
						if (x >= Size.Width)
						{
							x = 0;
							y += part.Height;
						}
					}
				}
			}
			return bm;
		}
	}

	/// <summary>
	/// Splits frame pictures into tiles, the compression factor of them across and down (the
	/// compiler keeps a tile about 100 pixels or more), and keeps each distinct tile once, as JPEG
	/// at the quality: frames that share parts of their picture store those parts once.
	/// </summary>
	public class CompositeImageManager : IDisposable
	{
		readonly List<byte[]> mParts = new List<byte[]>();
		readonly List<Size> mPartSizes = new List<Size>();
		readonly Dictionary<string, int> mByHash = new Dictionary<string, int>();
		readonly List<CompositeImage> mImages = new List<CompositeImage>();
		int mTilesSplit;

		public ExecContext ExecContext { get; set; }
		public IUrl TempImageFolder { get; set; }
		public string OutputFileExtension { get { return "jpg"; } }
		public int PartCount { get { return mParts.Count; } }
		public List<CompositeImage> Images { get { return mImages; } }
		public byte[] GetPartData(int part) { return mParts[part]; }

		/// <summary>A bitmap in memory (not bound to a file or stream) with the image's pixels.</summary>
		public static Bitmap AssureMemoryImage(Image image)
		{
			if (image == null)
				return null;
			Bitmap bm = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bm))
				g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
			return bm;
		}

		public CompositeImage SplitImage(Image image, int quality, int compression)
		{
			List<int> parts = new List<int>();
			int c = Math.Max(compression, 1), tw = (image.Width + c - 1) / c, th = (image.Height + c - 1) / c;
			using (SHA1 sha = SHA1.Create())
			using (Bitmap src = AssureMemoryImage(image))
			{
				for (int y = 0; y < src.Height; y += th)
				{
					for (int x = 0; x < src.Width; x += tw)
					{
						Rectangle r = new Rectangle(x, y, Math.Min(tw, src.Width - x), Math.Min(th, src.Height - y));
						using (Bitmap tile = src.Clone(r, PixelFormat.Format32bppArgb))
						{
							string key = Convert.ToBase64String(sha.ComputeHash(Pixels(tile)));
							int index;
							if (!mByHash.TryGetValue(key, out index))
							{
								index = mParts.Count;
								mParts.Add(Encode(tile, quality));
								mPartSizes.Add(r.Size);
								mByHash[key] = index;
							}
							parts.Add(index);
							mTilesSplit++;
						}
					}
				}
			}
			CompositeImage ci = new CompositeImage(this, mImages.Count, image.Size, parts, OutputFileExtension);
			mImages.Add(ci);
			return ci;
		}

		static byte[] Pixels(Bitmap bm)
		{
			BitmapData d = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte[] b = new byte[bm.Width * 4 * bm.Height];
				for (int y = 0; y < bm.Height; y++)
					System.Runtime.InteropServices.Marshal.Copy(d.Scan0 + y * d.Stride, b, y * bm.Width * 4, bm.Width * 4);
				return b;
			}
			finally
			{
				bm.UnlockBits(d);
			}
		}

		static byte[] Encode(Bitmap tile, int quality)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				ImageCodecInfo jpeg = null;
				foreach (ImageCodecInfo ci in ImageCodecInfo.GetImageEncoders())
				{
					if (ci.FormatID == ImageFormat.Jpeg.Guid)
						jpeg = ci;
				}
				EncoderParameters ep = new EncoderParameters(1);
				ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Math.Min(Math.Max(quality, 1), 100));
				if (jpeg != null)
					tile.Save(ms, jpeg, ep);
				else
					tile.Save(ms, ImageFormat.Jpeg);
				return ms.ToArray();
			}
		}

		/// <summary>The part at its full tile size.</summary>
		public Image CreatePart(int part)
		{
			using (MemoryStream ms = new MemoryStream(mParts[part]))
			using (Image stored = Image.FromStream(ms))
				return new Bitmap(stored, mPartSizes[part]);
		}

		/// <summary>Tiles split per tile stored: how much sharing saved.</summary>
		public float ComputeCompression()
		{
			return mParts.Count == 0 ? 1 : (float)mTilesSplit / mParts.Count;
		}

		/// <summary>Writes every part as "index.jpg" into the folder.</summary>
		public void DumpParts(IUrl folder)
		{
			Directory.CreateDirectory(folder.ToFileSystemPath());
			for (int i = 0; i < mParts.Count; i++)
				File.WriteAllBytes(folder.AddFile(i.ToString(), OutputFileExtension).ToFileSystemPath(), mParts[i]);
		}

		public void Dispose()
		{
			mParts.Clear();
			mPartSizes.Clear();
			mByHash.Clear();
		}
	}
}
