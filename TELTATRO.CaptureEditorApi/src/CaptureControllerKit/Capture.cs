using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureControllerKit
{
	/// <summary>
	/// A screen capture: the bitmap, the screen rectangle it came from and the caption of the
	/// window captured; and the saving of captures in the format their image settings ask for.
	/// </summary>
	public class Capture
	{
		public Capture(Bitmap bitmap)
		{
			CapturedBitmap = bitmap;
			ScreenRectangle = new Rectangle(Point.Empty, bitmap.Size);
		}

		public Bitmap CapturedBitmap { get; private set; }
		public Rectangle ScreenRectangle { get; set; }
		public string WindowCaption { get; set; }

		public static void SaveBitmap(ImageShape imageShape, Image image, IUrl url)
		{
			SaveBitmap(imageShape, image, url, null);
		}

		/// <summary>
		/// Saves the image in the format of the url's extension, with the image settings of the
		/// shape (when there is one): OutputScaleFactor, DPI, EnableGrayScaleFormat and JPEGQuality.
		/// The size and format written are put in the properties when given.
		/// </summary>
		public static void SaveBitmap(ImageShape imageShape, Image image, IUrl url, PropertyBag properties)
		{
			string ext = url.Extension.ToLowerInvariant();
			float scale = imageShape != null ? Value.GetFloatValue(imageShape.GetStyleProperty("OutputScaleFactor", null), 1) : 1;
			int dpi = imageShape != null ? Value.GetIntValue(imageShape.GetStyleProperty("DPI", null), 0) : 0;
			bool gray = imageShape != null && imageShape.GetStylePropertyBool("EnableGrayScaleFormat", false);
			int w = Math.Max(1, (int)Math.Round(image.Width * (scale > 0 ? scale : 1)));
			int h = Math.Max(1, (int)Math.Round(image.Height * (scale > 0 ? scale : 1)));

			using (Bitmap bm = new Bitmap(w, h, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bm))
				{
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					if (gray)
					{
						using (ImageAttributes ia = new ImageAttributes())
						{
							ia.SetColorMatrix(new ColorMatrix(new float[][] {
								new float[] { .299f, .299f, .299f, 0, 0 }, new float[] { .587f, .587f, .587f, 0, 0 },
								new float[] { .114f, .114f, .114f, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0, 0, 0, 0, 1 } }));
							g.DrawImage(image, new Rectangle(0, 0, w, h), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
						}
					}
					else
						g.DrawImage(image, 0, 0, w, h);
				}
				if (dpi > 0)
					bm.SetResolution(dpi, dpi);
				Directory.CreateDirectory(Path.GetDirectoryName(url.ToFileSystemPath()));
				if (ext == "hdp" || ext == "wdp")
					SaveHdPhoto(bm, url);
				else if (ext == "jpg" || ext == "jpeg")
				{
					int quality = imageShape != null ? Value.GetIntValue(imageShape.GetStyleProperty("JPEGQuality", null), 90) : 90;
					ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
					using (EncoderParameters p = new EncoderParameters(1))
					{
						p.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
						bm.Save(url.ToFileSystemPath(), codec, p);
					}
				}
				else
					bm.Save(url.ToFileSystemPath(), FormatOf(ext));
			}
			if (properties != null)
			{
				properties["attribute", "Width"] = w;
				properties["attribute", "Height"] = h;
				properties["attribute", "Format"] = ext;
			}
		}

		static ImageFormat FormatOf(string ext)
		{
			switch (ext)
			{
				case "bmp": return ImageFormat.Bmp;
				case "gif": return ImageFormat.Gif;
				case "tif": case "tiff": return ImageFormat.Tiff;
				default: return ImageFormat.Png;
			}
		}

		// HD Photo is written by WPF's encoder (.NET 3); the caller checks that it is there. Kept
		// apart so that a runtime without WPF never compiles it unless asked for HD Photo.
		static void SaveHdPhoto(Bitmap bm, IUrl url)
		{
			using (MemoryStream png = new MemoryStream())
			{
				bm.Save(png, ImageFormat.Png);
				png.Position = 0;
				System.Windows.Media.Imaging.WmpBitmapEncoder encoder = new System.Windows.Media.Imaging.WmpBitmapEncoder();
				encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(png));
				using (FileStream fs = File.Create(url.ToFileSystemPath()))
					encoder.Save(fs);
			}
		}
	}
}
