using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// A bitmap that knows whether it has been disposed. One read from a stream holds its own
	/// pixels, so the stream may be closed at once.
	/// </summary>
	public class CustomBitmap : IDisposable
	{
		Bitmap mBitmap;
		bool mDisposed;

		public CustomBitmap(Bitmap bitmap)
		{
			mBitmap = bitmap;
		}

		public static CustomBitmap FromStream(Stream stream)
		{
			using (Image image = Image.FromStream(stream))
				return new CustomBitmap(new Bitmap(image));
		}

		public Bitmap Bitmap
		{
			get { return mBitmap; }
		}

		public bool IsDisposed
		{
			get { return mDisposed; }
		}

		public void Save(string path, ImageFormat format)
		{
			mBitmap.Save(path, format);
		}

		public void Dispose()
		{
			if (mDisposed)
				return;
			mDisposed = true;
			if (mBitmap != null)
				mBitmap.Dispose();
		}
	}
}
