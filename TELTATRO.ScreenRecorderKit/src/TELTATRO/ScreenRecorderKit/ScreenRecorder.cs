/*
 * Wraps a Windows Media Encoder recording session. The constructor refuses to build an instance
 * unless the encoder is reported working, then sets default bit rate, buffer size, frame rate,
 * sharpness and an empty record area. The native encoder and profile pointers start null and are
 * created on first access through their properties. Disposal runs through Clear.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using TELTATRO.CoreKit;

namespace TELTATRO.ScreenRecorderKit
{
	public enum ScreenRecorderState
	{
		Pausing = 7,
		Preprocess = 6,
		Stopped = 5,
		Stopping = 4,
		Paused = 3,
		Running = 2,
		Starting = 1,
	}

	/// <summary>
	/// ScreenRecorder class.
	/// </summary>
	public partial class ScreenRecorder : IDisposable
	{
		/// <summary>
		/// ScreenRecorder constructor.
		/// </summary>
		public unsafe ScreenRecorder()
		{
			// Construction fails early, so no instance exists without a working encoder.
			if (!GlobalVariables.IsWindowsMediaEncoderWorking)
			{
				throw new Exception("Windows Media Encoder is not working. Use TELTATRO.WindowsMediaEncoderKit to install WME and/or its Vista hotfix.");
			}

			this.mDuration = 0;

			this.mEncoder = null;
			this.mProfile = null;

			this.OutputFileName = string.Empty;

			this.BitRate = 250000;
			this.BufferSize = 3000;
			this.FrameRate = 15;
			this.ImageSharpness = 100;

			this.RecordArea = Rectangle.Empty;
		}

		private int mDuration;

		private unsafe IWMEncoder2* mEncoder;

		private unsafe IWMEncProfile2* mProfile;

		private Rectangle mRecordArea;

		#region Properties

		/// <summary>
		/// Movie duration. Gets updated when recording is running.
		/// </summary>
		public int Duration
		{
			get
			{
				// Only in the Stopped state is the stored value returned; every other state asks
				// GetDuration on each read.
				if (this.State == ScreenRecorderState.Stopped)
				{
					return this.mDuration;
				}

				return this.GetDuration();
			}

			private set
			{
				this.mDuration = value;
			}
		}

		/// <summary>
		/// Record area.
		/// If Width or Height are odd, they are incremented by one. This is implied by the chroma downsampling that takes place.
		/// </summary>
		public Rectangle RecordArea
		{
			get
			{
				return this.mRecordArea;
			}
			set
			{
				// Odd sizes are rounded up to even, so a 641 by 479 area is stored as 642 by 480.
				if ((value.Width % 2) == 1)
				{
					value.Width++;
				}
				if ((value.Height % 2) == 1)
				{
					value.Height++;
				}
				this.mRecordArea = value;
			}
		}

		private unsafe IWMEncoder2* Encoder
		{
			get
			{
				// A null pointer means the encoder is not yet created, so the first read calls
				// InitEncoder and later reads reuse the pointer.
				if (this.mEncoder == null)
				{
					this.InitEncoder();
				}
				return this.mEncoder;
			}
		}

		private unsafe IWMEncProfile2* Profile
		{
			get
			{
				if (this.mProfile == null)
				{
					this.InitProfile();
				}
				return this.mProfile;
			}
		}

		public int BitRate { get; set; }

		public int BufferSize { get; set; }

		public int FrameRate { get; set; }

		public int ImageSharpness { get; set; }

		public string OutputFileName { get; set; }

		#endregion

		private void Dummy()
		{
			this.Clear();
		}

		static int ToFourCC(string s)
		{
			if (s.Length != 4)
			{
				throw new ArgumentException("code must be four characters.", "code");
			}
			// Characters are read in reverse and each is written as two hex digits, so the first
			// character lands in the low byte: "WMV3" gives 0x33564D57.
			return int.Parse(Convert.ToUInt32(s[3]).ToString("x2") + Convert.ToUInt32(s[2]).ToString("x2") + Convert.ToUInt32(s[1]).ToString("x2") + Convert.ToUInt32(s[0]).ToString("x2"), System.Globalization.NumberStyles.AllowHexSpecifier);
		}

		#region IDisposable Members

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposeManagedResources)
		{
			// Clear runs only on the explicit Dispose path, not when a finalizer passes false.
			if (disposeManagedResources)
			{
				this.Clear();
			}
		}

		/// <summary>
		/// Disposes of any resources used by the instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		private void DoNothing()
		{
		}
	}
}
