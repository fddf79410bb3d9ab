// Stand-in for the kit that wraps the Windows Media Format SDK (its reader and writer COM objects),
// a part of Windows that can't be had here. The types and settings are kept; opening a reader or
// writer fails as it does on a machine without the Windows Media Format runtime.
using System;
using System.Drawing;
using TELTATRO.CoreKit;

namespace TELTATRO.WindowsMediaFormatKit
{
	/// <summary>Named by a using alias in 027 (RecorderController.3.cs); no member of it is used.</summary>
	public static class Configuration
	{
	}

	public class SampleReadEventArgs : EventArgs
	{
		/// <summary>The sample's pixels, bottom row first.</summary>
		public IntPtr Sample { get; private set; }
		public int SampleSize { get; private set; }
		/// <summary>The sample's time in 100-nanosecond units.</summary>
		public ulong SampleTime { get; private set; }
	}

	public delegate void SampleReadEventHandler(object sender, SampleReadEventArgs e);

	public class WindowsMediaReader : IDisposable
	{
		public event SampleReadEventHandler SampleRead;

		public Size? VideoSize { get; private set; }
		public int? BitCount { get; private set; }

		public void Open(IUrl file)
		{
			throw new NotSupportedException("The Windows Media Format runtime is not available, so " + file + " can't be read.");
		}

		public void Start()
		{
			throw new NotSupportedException("The Windows Media Format runtime is not available.");
		}

		public void Stop()
		{
		}

		public void Dispose()
		{
		}
	}

	public abstract class VideoWindowsMediaWriter : IDisposable
	{
		protected VideoWindowsMediaWriter(IUrl file, string codec)
		{
			throw new NotSupportedException("The Windows Media Format runtime is not available, so no " + codec + " video can be written to " + file + ".");
		}

		public int BitRate { get; set; }
		/// <summary>In 100-nanosecond units.</summary>
		public long AvgTimePerFrame { get; set; }
		/// <summary>In milliseconds.</summary>
		public int BufferWindow { get; set; }

		public void WriteSample(Bitmap bitmap, double timeMS)
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Screen video (MSS2), the codec of the player format's animations.</summary>
	public class Mss2VideoWindowsMediaWriter : VideoWindowsMediaWriter
	{
		public Mss2VideoWindowsMediaWriter(IUrl file)
			: base(file, "MSS2")
		{
		}
	}

	/// <summary>Windows Media Video 9 (WMV3).</summary>
	public class Wmv3VideoWindowsMediaWriter : VideoWindowsMediaWriter
	{
		public Wmv3VideoWindowsMediaWriter(IUrl file)
			: base(file, "WMV3")
		{
		}
	}
}
