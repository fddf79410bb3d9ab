using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	public enum PreviewShapeType
	{
		None,
		Rectangle,
		Oval
	}

	// Images read from files (resources:, applanguage: or plain paths), each read once.
	public class ExternalImageManager
	{
		private static ExternalImageManager smShared = new ExternalImageManager();
		private Dictionary<string, Image> mImages = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);

		public static ExternalImageManager Shared
		{
			get { return smShared; }
		}

		// The image of the file; null when there is none. The image is shared: don't dispose it.
		public Image GetImage(IUrl url)
		{
			if (url == null)
			{
				return null;
			}
			string key = url.ToString();
			Image image;
			lock (mImages)
			{
				if (mImages.TryGetValue(key, out image))
				{
					return image;
				}
			}
			try
			{
				string path = url.ToFileSystemPath();
				image = File.Exists(path) ? Image.FromStream(new MemoryStream(File.ReadAllBytes(path))) : null;
			}
			catch (Exception)
			{
				image = null;
			}
			lock (mImages)
			{
				mImages[key] = image;
			}
			return image;
		}

		// An image list of the square images of a strip bitmap (its lower-left color is clear).
		public ImageList GetImageList(IUrl url)
		{
			ImageList list = new ImageList();
			list.ColorDepth = ColorDepth.Depth32Bit;
			Image image = GetImage(url);
			if (image == null)
			{
				return list;
			}
			list.ImageSize = new Size(image.Height, image.Height);
			list.Images.AddStrip(GetTransparentImage(image));
			return list;
		}

		// A copy where the color of the lower-left pixel (the bitmap's background) is clear.
		public Image GetTransparentImage(Image image)
		{
			if (image == null)
			{
				return null;
			}
			Bitmap bm = new Bitmap(image);
			if (!Image.IsAlphaPixelFormat(image.PixelFormat))
			{
				bm.MakeTransparent(bm.GetPixel(0, bm.Height - 1));
			}
			return bm;
		}

		// The small icon the system shows for files of the url's type.
		public Image GetSmallImageForExtension(IUrl url)
		{
			string ext = string.IsNullOrEmpty(url.Extension) ? "" : url.Extension.ToLowerInvariant();
			string key = "ext:" + ext;
			Image image;
			lock (mImages)
			{
				if (mImages.TryGetValue(key, out image))
				{
					return image;
				}
			}
			try
			{
				string path = url.ToFileSystemPath();
				using (Icon icon = File.Exists(path) ? Icon.ExtractAssociatedIcon(path) : null)
				{
					image = icon != null ? new Bitmap(icon.ToBitmap(), 16, 16) : null;
				}
			}
			catch (Exception)
			{
				image = null;
			}
			if (image == null)
			{
				return null;
			}
			lock (mImages)
			{
				mImages[key] = image;
			}
			return image;
		}

		// A preview of the size filled with the texture image, in the shape.
		public Bitmap GetTexturePreview(IUrl url, Size size, PreviewShapeType shape)
		{
			Bitmap bm = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			Image texture = GetImage(url);
			if (texture == null)
			{
				return bm;
			}
			using (Graphics g = Graphics.FromImage(bm))
			using (TextureBrush brush = new TextureBrush(texture, WrapMode.Tile))
			using (GraphicsPath path = new GraphicsPath())
			{
				Rectangle r = new Rectangle(0, 0, bm.Width, bm.Height);
				if (shape == PreviewShapeType.Oval)
				{
					path.AddEllipse(r);
				}
				else
				{
					path.AddRectangle(r);
				}
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.FillPath(brush, path);
			}
			return bm;
		}
	}

	// The colors of the program's menus, strips and panes.
	public class ColorTable : ProfessionalColorTable
	{
	}

	// What the windows of the program share: images, colors, the tool tip.
	public class ApplicationResources
	{
		private static ApplicationResources smShared = new ApplicationResources();
		private ColorTable mColorTable = new ColorTable();
		private ToolTip mToolTip;
		private bool mUseAltHotState = true;

		public static ApplicationResources Shared
		{
			get { return smShared; }
		}

		public ExternalImageManager ExternalImageManager
		{
			get { return ExternalImageManager.Shared; }
		}

		// Where backgrounds and other drawing load their images from.
		public ExternalImageManager ResourcesManager
		{
			get { return ExternalImageManager.Shared; }
		}

		public ColorTable ColorTable
		{
			get { return mColorTable; }
		}

		// Whether hot (dragged, blinking) items switch between two looks.
		public bool UseAltHotState
		{
			get { return mUseAltHotState; }
			set { mUseAltHotState = value; }
		}

		public ToolTip ToolTip
		{
			get
			{
				if (mToolTip == null)
				{
					mToolTip = new ToolTip();
				}
				return mToolTip;
			}
		}

		// The icon embedded beside the type (resource "<namespace>.<name>", or any resource
		// ending in the name); null when the assembly has none.
		public Icon GetSharedIcon(Type type, string name)
		{
			Assembly assembly = type.Assembly;
			Stream stream = assembly.GetManifestResourceStream(type, name);
			if (stream == null)
			{
				foreach (string resource in assembly.GetManifestResourceNames())
				{
					if (resource.EndsWith("." + name, StringComparison.OrdinalIgnoreCase) || resource.EndsWith("." + name + ".ico", StringComparison.OrdinalIgnoreCase))
					{
						stream = assembly.GetManifestResourceStream(resource);
						break;
					}
				}
			}
			if (stream == null)
			{
				return null;
			}
			using (stream)
			{
				return new Icon(stream);
			}
		}
	}
}
