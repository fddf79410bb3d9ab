// Stand-in for the kit that wraps the Windows Media Format SDK (its reader and writer COM objects),
// a part of Windows that can't be had here. The reader and the writer do their work through
// ffmpeg, found as 024's FFMPEGProcess finds it (the user's FFmpegEncoder setting, else
// resources:SkinCompiler/ffmpeg_vpx.exe, which hands over to Debian's ffmpeg).
// ffmpeg decodes MSS2 and WMV3 but encodes neither: both writers write Windows Media Video 8
// (ffmpeg's wmv2) in the same ASF (.wmv) file, padded to an even size, which wmv2 needs. The
// samples are laid on frames AvgTimePerFrame apart; BitRate is handed on, BufferWindow is not
// (ffmpeg's wmv2 takes a buffer only with a maximum rate).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using TELTATRO.CoreKit;

namespace TELTATRO.WindowsMediaFormatKit
{
	/// <summary>Named by a using alias in 027 (RecorderController.3.cs); no member of it is used.</summary>
	public static class Configuration
	{
	}

	public class SampleReadEventArgs : EventArgs
	{
		internal SampleReadEventArgs(IntPtr sample, int sampleSize, ulong sampleTime)
		{
			Sample = sample;
			SampleSize = sampleSize;
			SampleTime = sampleTime;
		}

		/// <summary>The sample's pixels, bottom row first.</summary>
		public IntPtr Sample { get; private set; }
		public int SampleSize { get; private set; }
		/// <summary>The sample's time in 100-nanosecond units.</summary>
		public ulong SampleTime { get; private set; }
	}

	public delegate void SampleReadEventHandler(object sender, SampleReadEventArgs e);

	internal static class FFmpeg
	{
		public static Process Start(string arguments, bool readOutput, DataReceivedEventHandler errorLine)
		{
			string path = null;
			using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\TorbeTra Software\Mimic\UI"))
			{
				if (key != null)
					path = key.GetValue("FFmpegEncoder", null) as string;
			}
			if (string.IsNullOrWhiteSpace(path))
				path = new Url("resources:SkinCompiler/ffmpeg_vpx.exe").ToFileSystemPath();
			Process process = new Process();
			process.StartInfo = new ProcessStartInfo(path, arguments);
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.RedirectStandardInput = !readOutput;
			process.StartInfo.RedirectStandardOutput = readOutput;
			process.StartInfo.RedirectStandardError = true;
			process.ErrorDataReceived += errorLine;
			process.Start();
			process.BeginErrorReadLine();
			return process;
		}
	}

	/// <summary>
	/// Open decodes the file's video (one ffmpeg process) up to its first frame, which gives the
	/// size; Start raises SampleRead on a thread of its own for each frame, as 32-bit pixels.
	/// </summary>
	public class WindowsMediaReader : IDisposable
	{
		// The showinfo filter's line for each frame: its time in seconds and its size.
		private static readonly Regex FrameInfo = new Regex(@"\bn:\s*\d+\s+pts:\s*\S+\s+pts_time:(?<time>\S+).*\bs:(?<width>\d+)x(?<height>\d+)");

		private Process mProcess;
		private Thread mThread;
		private readonly Queue<ulong> mTimes = new Queue<ulong>();
		private bool mErrorEnded;
		private volatile bool mStopping;
		private readonly StringBuilder mErrors = new StringBuilder();

		public event SampleReadEventHandler SampleRead;

		public Size? VideoSize { get; private set; }
		public int? BitCount { get; private set; }

		public void Open(IUrl file)
		{
			mProcess = FFmpeg.Start("-nostdin -hide_banner -nostats -i \"" + file.ToFileSystemPath() + "\" -map 0:v:0 -vf showinfo,vflip -fps_mode passthrough -pix_fmt bgra -f rawvideo pipe:1", true, OnErrorLine);
			lock (mTimes)
			{
				while (VideoSize == null && !mErrorEnded)
					Monitor.Wait(mTimes);
				if (VideoSize == null)
					throw new IOException("No video can be read from " + file.ToUIString() + ":\n" + mErrors);
			}
		}

		private void OnErrorLine(object sender, DataReceivedEventArgs e)
		{
			lock (mTimes)
			{
				Match m = e.Data == null ? Match.Empty : FrameInfo.Match(e.Data);
				if (m.Success)
				{
					double seconds;
					double.TryParse(m.Groups["time"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
					mTimes.Enqueue((ulong)Math.Round(Math.Max(0, seconds) * 10000000));
					if (VideoSize == null)
					{
						VideoSize = new Size(int.Parse(m.Groups["width"].Value), int.Parse(m.Groups["height"].Value));
						BitCount = 32;
					}
				}
				else if (e.Data == null)
					mErrorEnded = true;
				else if (!e.Data.StartsWith("[Parsed_showinfo"))
					mErrors.AppendLine(e.Data);
				Monitor.PulseAll(mTimes);
			}
		}

		public void Start()
		{
			mThread = new Thread(ReadSamples);
			mThread.IsBackground = true;
			mThread.Start();
		}

		private void ReadSamples()
		{
			Size size = VideoSize.Value;
			byte[] frame = new byte[size.Width * size.Height * 4];
			GCHandle pinned = GCHandle.Alloc(frame, GCHandleType.Pinned);
			try
			{
				Stream output = mProcess.StandardOutput.BaseStream;
				while (!mStopping)
				{
					int read = 0;
					int n = 1;
					while (read < frame.Length && (n = output.Read(frame, read, frame.Length - read)) > 0)
						read += n;
					if (read < frame.Length)
						return;
					ulong time;
					lock (mTimes)
					{
						while (mTimes.Count == 0 && !mErrorEnded)
							Monitor.Wait(mTimes);
						if (mTimes.Count == 0)
							return;
						time = mTimes.Dequeue();
					}
					SampleReadEventHandler handler = SampleRead;
					if (handler != null && !mStopping)
						handler(this, new SampleReadEventArgs(pinned.AddrOfPinnedObject(), frame.Length, time));
				}
			}
			finally
			{
				pinned.Free();
			}
		}

		public void Stop()
		{
			mStopping = true;
			if (mProcess == null)
				return;
			try
			{
				if (!mProcess.HasExited)
					mProcess.Kill();
			}
			catch (InvalidOperationException)
			{
				// it ended meanwhile
			}
			if (mThread != null && mThread != Thread.CurrentThread)
				mThread.Join();
			mThread = null;
		}

		public void Dispose()
		{
			Stop();
			if (mProcess != null)
			{
				mProcess.WaitForExit();
				mProcess.Dispose();
				mProcess = null;
			}
		}
	}

	/// <summary>
	/// The first sample starts one ffmpeg process that writes the file; each sample shows from its
	/// time (on the frame nearest it, after the frame of the sample before) to the next sample.
	/// Dispose ends the file with the last sample.
	/// </summary>
	public abstract class VideoWindowsMediaWriter : IDisposable
	{
		private readonly IUrl mFile;
		private readonly string mCodec;
		private Process mProcess;
		private Bitmap mCanvas;
		private byte[] mPending;
		private long mFrames;
		private readonly StringBuilder mErrors = new StringBuilder();

		protected VideoWindowsMediaWriter(IUrl file, string codec)
		{
			mFile = file;
			mCodec = codec;
		}

		public int BitRate { get; set; }
		/// <summary>In 100-nanosecond units.</summary>
		public long AvgTimePerFrame { get; set; }
		/// <summary>In milliseconds.</summary>
		public int BufferWindow { get; set; }

		public void WriteSample(Bitmap bitmap, double timeMS)
		{
			// A frame time the caller left unset is taken as 10 frames a second.
			long timePerFrame = AvgTimePerFrame > 0 ? AvgTimePerFrame : 1000000;
			if (mProcess == null)
			{
				mProcess = FFmpeg.Start("-hide_banner -loglevel error -f rawvideo -pix_fmt bgra -s " + bitmap.Width + "x" + bitmap.Height +
					" -framerate 10000000/" + timePerFrame + " -i pipe:0 -vf pad=ceil(iw/2)*2:ceil(ih/2)*2 -c:v wmv2" +
					(BitRate > 0 ? " -b:v " + BitRate : "") + " -f asf -y \"" + mFile.ToFileSystemPath() + "\"", false,
					delegate(object sender, DataReceivedEventArgs e) { lock (mErrors) mErrors.AppendLine(e.Data); });
				mCanvas = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
			}
			long frame = (long)Math.Round(timeMS * 10000 / timePerFrame);
			if (mPending != null)
			{
				do
					WriteFrame(mPending);
				while (mFrames < frame);
			}
			mPending = Pixels(bitmap);
		}

		private byte[] Pixels(Bitmap bitmap)
		{
			using (Graphics g = Graphics.FromImage(mCanvas))
			{
				g.CompositingMode = CompositingMode.SourceCopy;
				g.DrawImage(bitmap, new Rectangle(0, 0, mCanvas.Width, mCanvas.Height));
			}
			BitmapData data = mCanvas.LockBits(new Rectangle(Point.Empty, mCanvas.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte[] pixels = new byte[mCanvas.Width * mCanvas.Height * 4];
				for (int y = 0; y < mCanvas.Height; y++)
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * mCanvas.Width * 4, mCanvas.Width * 4);
				return pixels;
			}
			finally
			{
				mCanvas.UnlockBits(data);
			}
		}

		private void WriteFrame(byte[] pixels)
		{
			try
			{
				mProcess.StandardInput.BaseStream.Write(pixels, 0, pixels.Length);
			}
			catch (IOException)
			{
				mProcess.WaitForExit();
				throw Failure();
			}
			mFrames++;
		}

		private Exception Failure()
		{
			lock (mErrors)
				return new IOException("The " + mCodec + " video " + mFile.ToUIString() + " could not be written:\n" + mErrors);
		}

		public void Dispose()
		{
			if (mProcess == null)
				return;
			try
			{
				if (mPending != null)
					WriteFrame(mPending);
				mProcess.StandardInput.Close();
				mProcess.WaitForExit();
				if (mProcess.ExitCode != 0)
					throw Failure();
			}
			finally
			{
				mProcess.Dispose();
				mProcess = null;
				mCanvas.Dispose();
			}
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
