using System.Drawing;
using System.IO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureControllerKit
{
	/// <summary>
	/// The image work that needs the .NET 3 libraries (WPF): reading HD Photo. Everything else is
	/// read with GDI+.
	/// </summary>
	public static class Net3BridgeClient
	{
		/// <summary>Throws, naming the feature, when the .NET 3 libraries cannot be loaded.</summary>
		public static void CheckNet3(string feature)
		{
			if (!GlobalVariables.IsDotNetThreeAvailable)
				throw new AppKitException(string.Format("{0} needs the .NET Framework 3.0 libraries (WPF), which are not available.", feature));
		}

		/// <summary>The image of the file, read into memory so that the file stays free.</summary>
		public static Image LoadImage(IUrl url)
		{
			byte[] data = File.ReadAllBytes(url.ToFileSystemPath());
			if (url.HasExtensionIn("hdp;wdp"))
			{
				CheckNet3("Open Microsoft HD Photo Image");
				return LoadHdPhoto(data);
			}
			return Image.FromStream(new MemoryStream(data));
		}

		// Kept apart so that a runtime without WPF never compiles it unless an HD Photo is opened.
		static Image LoadHdPhoto(byte[] data)
		{
			System.Windows.Media.Imaging.BitmapDecoder decoder = new System.Windows.Media.Imaging.WmpBitmapDecoder(new MemoryStream(data),
				System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
			System.Windows.Media.Imaging.PngBitmapEncoder png = new System.Windows.Media.Imaging.PngBitmapEncoder();
			png.Frames.Add(decoder.Frames[0]);
			MemoryStream ms = new MemoryStream();
			png.Save(ms);
			ms.Position = 0;
			return Image.FromStream(ms);
		}
	}
}
