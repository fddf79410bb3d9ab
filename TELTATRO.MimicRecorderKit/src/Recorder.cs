// Stand-in part: the Windows host's global mouse and keyboard hooks. The recorder (below) sees the
// input of this program's own windows only, through a message filter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Dalretro.Audio;
using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;
using TELTATRO.WindowsMediaFormatKit;

// The tests (tests/Recorder) reach the transcript and the movie builder.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace TELTATRO.MimicRecorderKit
{
	/// <summary>
	/// How a recording takes its frames: Auto after each click and typing, with the mouse and keys;
	/// Manual when the user presses Print Screen; Video as one full-motion clip.
	/// </summary>
	public enum RecordingMode
	{
		Auto,
		Manual,
		Video
	}

	/// <summary>
	/// The capture engine. From Record to Stop it writes the transcript of what the user does:
	/// screenshots of the record area, mouse presses and releases, key releases with the window they
	/// went to, animation clips, the microphone, and the end. Pause stops the writing until Record
	/// resumes it. The recorded files stay in the temporary folder until the movie builder takes
	/// them; Dispose deletes the ones left.
	/// </summary>
	/// <remarks>
	/// Stand-in part: on Windows the mouse and keys of every program come from global hooks, a
	/// service of the Windows host. Here the recorder sees the input of this program's own windows
	/// (a message filter), which is all a program can reach without that host.
	/// </remarks>
	internal class Recorder : IMessageFilter, IDisposable
	{
		internal class Options
		{
			public Rectangle RecordArea { get; set; }
			public RecordingMode Mode { get; set; }
			/// <summary>The audio input (a RecorderEx id); Int32.MinValue records no audio.</summary>
			public int AudioInputId { get; set; } = Int32.MinValue;
			public bool PlaySoundEffects { get; set; }
			public bool RecordMouse { get; set; }
			/// <summary>Milliseconds after the last key release before the screenshot.</summary>
			public int KeyboardDelay { get; set; }
			public bool RecordDragAndDrop { get; set; }
			/// <summary>Milliseconds after a click before the screenshot, so the screen has answered it.</summary>
			public int MouseDelay { get; set; }

			/// <summary>The mode by the name the options store; an unknown name gives Auto.</summary>
			public string ModeString
			{
				get { return Mode.ToString(); }
				set
				{
					RecordingMode mode;
					Mode = Enum.TryParse(value, true, out mode) ? mode : RecordingMode.Auto;
				}
			}
		}

		private const int ClipFrameInterval = 200; // milliseconds, 5 frames a second
		private const int WM_KEYUP = 0x101, WM_SYSKEYUP = 0x105, WM_MOUSEMOVE = 0x200;
		private const int WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203;
		private const int WM_RBUTTONDOWN = 0x204, WM_RBUTTONUP = 0x205, WM_RBUTTONDBLCLK = 0x206;

		private readonly Options mOptions;
		private readonly Editor mEditor;
		private readonly List<IRecordedEvent> mEvents = new List<IRecordedEvent>();
		private readonly Timer mShotTimer = new Timer();
		private readonly Timer mClipTimer = new Timer();
		private DateTime mLastTime;
		private bool mStarted;
		private bool mPaused;
		private bool mStopped;
		private bool mShotAfterKey;
		private bool mButtonDown;
		private bool mDragging;
		private Point mButtonDownLocation;
		private VideoWindowsMediaWriter mClip;
		private IUrl mClipFile;
		private DateTime mClipStart;
		private bool mClipByUser;
		private RecorderEx mAudio;
		private MemoryStream mAudioData;

		public Recorder(Options options, Editor editor)
		{
			mOptions = options;
			mEditor = editor;
			mShotTimer.Tick += delegate { TakeScreenshot(); };
			mClipTimer.Interval = ClipFrameInterval;
			mClipTimer.Tick += delegate { WriteClipFrame(); };
		}

		public Rectangle RecordArea
		{
			get { return mOptions.RecordArea; }
		}

		/// <summary>A clip can be started by hand unless the whole recording is one.</summary>
		public bool CanRecordAnimation
		{
			get { return mOptions.Mode != RecordingMode.Video; }
		}

		public bool IsManuallyRecordingAnimation
		{
			get { return mClip != null && mClipByUser; }
		}

		private bool IsRecording
		{
			get { return mStarted && !mPaused && !mStopped; }
		}

		/// <summary>Starts the recording, or resumes it after Pause; each start takes a screenshot (in Video mode, starts a clip).</summary>
		public void Record()
		{
			if (mStopped)
				throw new InvalidOperationException("The recording has ended.");
			if (IsRecording)
				return;
			bool resuming = mStarted;
			if (mOptions.Mode == RecordingMode.Video)
				StartClip(false);
			else
				TakeScreenshot();
			mStarted = true;
			mPaused = false;
			if (!resuming)
			{
				System.Windows.Forms.Application.AddMessageFilter(this);
				StartAudio();
			}
			else if (mAudio != null)
				mAudio.StartRecord();
		}

		/// <summary>A screenshot that is due is taken first; a clip ends.</summary>
		public void Pause()
		{
			if (!IsRecording)
				return;
			FlushScreenshot();
			EndClip();
			if (mAudio != null)
				mAudio.PauseRecord();
			mPaused = true;
		}

		/// <summary>Ends the recording: the due screenshot, the clip, the audio file and the end mark.</summary>
		public void Stop()
		{
			if (mStopped)
				return;
			if (IsRecording)
				FlushScreenshot();
			EndClip();
			System.Windows.Forms.Application.RemoveMessageFilter(this);
			StopAudio();
			mEvents.Add(new RecordingEndEvent(Now()));
			mStopped = true;
		}

		public Transcript GetRecordedTranscript()
		{
			Transcript transcript = new Transcript(mEvents.Count);
			transcript.AddRange(mEvents);
			return transcript;
		}

		/// <summary>Starts a clip, or ends the one started so; false when none can be started.</summary>
		public bool TryToggleAnimationRecording()
		{
			if (IsManuallyRecordingAnimation)
			{
				EndClip();
				TakeScreenshot();
				return true;
			}
			if (mClip != null || !IsRecording || !CanRecordAnimation)
				return false;
			return TryStartClip(true);
		}

		public void Dispose()
		{
			System.Windows.Forms.Application.RemoveMessageFilter(this);
			mShotTimer.Dispose();
			mClipTimer.Dispose();
			if (mClip != null)
				mClip.Dispose();
			mClip = null;
			if (mAudio != null)
				mAudio.Dispose();
			mAudio = null;
			foreach (IRecordedEvent e in mEvents)
			{
				string file = e is BitmapEvent ? ((BitmapEvent)e).BitmapFilePath : e is AudioEndEvent ? ((AudioEndEvent)e).AudioFilePath : e is VideoEndEvent ? ((VideoEndEvent)e).VideoFilePath : null;
				if (file != null)
					FileSystem.Shared.TryDeleteFile(new Url(file));
			}
		}

		/// <summary>The time of a new event: later than every event before it, so the transcript keeps the recorded order.</summary>
		private DateTime Now()
		{
			DateTime now = DateTime.Now;
			if (now <= mLastTime)
				now = mLastTime.AddTicks(1);
			return mLastTime = now;
		}

		private void TakeScreenshot()
		{
			mShotTimer.Stop();
			DateTime time = Now();
			IUrl file = Url.GenerateTemporary("png");
			using (Bitmap bitmap = CaptureController.CaptureScreenRectangle(mOptions.RecordArea))
				bitmap.Save(file.ToFileSystemPath(), ImageFormat.Png);
			mEvents.Add(new BitmapEvent(time, file.ToFileSystemPath()));
			if (mOptions.PlaySoundEffects)
				System.Media.SystemSounds.Asterisk.Play();
		}

		/// <summary>
		/// The screenshot comes after the delay, unless a new action comes first and takes it then;
		/// while the user types, each key puts it off again.
		/// </summary>
		private void ScheduleScreenshot(int delay, bool afterKey)
		{
			mShotAfterKey = afterKey;
			if (delay <= 0)
			{
				TakeScreenshot();
				return;
			}
			mShotTimer.Stop();
			mShotTimer.Interval = delay;
			mShotTimer.Start();
		}

		private void FlushScreenshot()
		{
			if (mShotTimer.Enabled)
				TakeScreenshot();
		}

		#region Clips

		private bool TryStartClip(bool byUser)
		{
			try
			{
				StartClip(byUser);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// A clip plays on a frame of its own: the screenshot taken as it starts, after the frame
		/// with the action that started it.
		/// </summary>
		private void StartClip(bool byUser)
		{
			IUrl file = Url.GenerateTemporary("wmv");
			Rectangle area = mOptions.RecordArea;
			VideoWindowsMediaWriter clip = new Wmv3VideoWindowsMediaWriter(file);
			clip.BitRate = 32 * area.Width * area.Height * (1000 / ClipFrameInterval);
			clip.AvgTimePerFrame = 10000L * ClipFrameInterval;
			TakeScreenshot();
			mClip = clip;
			mClipFile = file;
			mClipByUser = byUser;
			mClipStart = Now();
			mEvents.Add(new VideoStartEvent(mClipStart));
			WriteClipFrame();
			mClipTimer.Start();
		}

		private void WriteClipFrame()
		{
			using (Bitmap bitmap = CaptureController.CaptureScreenRectangle(mOptions.RecordArea))
				mClip.WriteSample(bitmap, (DateTime.Now - mClipStart).TotalMilliseconds);
		}

		private void EndClip()
		{
			if (mClip == null)
				return;
			mClipTimer.Stop();
			WriteClipFrame();
			mClip.Dispose();
			mClip = null;
			DateTime end = Now();
			mEvents.Add(new VideoEndEvent(end, mClipFile.ToFileSystemPath(), (int)Math.Round((end - mClipStart).TotalMilliseconds)));
		}

		#endregion

		#region Audio

		/// <summary>Records the chosen input as 22 kHz 16-bit PCM (the first PCM format when the input has no such).</summary>
		private void StartAudio()
		{
			if (mOptions.AudioInputId == Int32.MinValue)
				return;
			FormatDetails[] formats = AudioCompressionManager.GetFormatList(1);
			if (formats.Length == 0)
				throw new InvalidOperationException("The audio input records no PCM format.");
			int pick = Math.Max(0, Array.FindIndex(formats, delegate(FormatDetails d)
			{
				WaveFormat wf = AudioCompressionManager.GetWaveFormat(d.FormatHandle);
				return wf.nSamplesPerSec == 22050 && wf.wBitsPerSample == 16;
			}));
			for (int i = 0; i < formats.Length; i++)
				if (i != pick)
					Marshal.FreeHGlobal(formats[i].FormatHandle);
			mAudioData = new MemoryStream();
			mAudio = new RecorderEx();
			mAudio.RecorderID = mOptions.AudioInputId;
			mAudio.Format = formats[pick].FormatHandle;
			mAudio.Data += delegate(object sender, DataEventArgs e) { mAudioData.Write(e.Data, 0, e.Data.Length); };
			mAudio.StartRecord();
		}

		private void StopAudio()
		{
			if (mAudio == null)
				return;
			mAudio.StopRecord();
			FmtBlock format = new FmtBlock();
			format.ReadFromFormatBytes(mAudio.FormatBytes());
			IUrl file = Url.GenerateTemporary("wav");
			new WaveFile(format, mAudioData.ToArray()).Save(file);
			mEvents.Add(new AudioEndEvent(Now(), file.ToFileSystemPath()));
			Marshal.FreeHGlobal(mAudio.Format);
			mAudio.Dispose();
			mAudio = null;
		}

		#endregion

		#region Input

		/// <summary>Records the input that reaches this program's windows; the editor's own is left out.</summary>
		public bool PreFilterMessage(ref Message m)
		{
			if (!IsRecording)
				return false;
			Control control = Control.FromHandle(m.HWnd);
			if (control != null && mEditor != null && control.TopLevelControl == mEditor.TopLevelControl)
				return false;
			switch (m.Msg)
			{
				case WM_LBUTTONDOWN:
				case WM_LBUTTONDBLCLK:
					OnButtonDown(MouseEvent.Type.LeftDown, m.HWnd);
					break;
				case WM_RBUTTONDOWN:
				case WM_RBUTTONDBLCLK:
					OnButtonDown(MouseEvent.Type.RightDown, m.HWnd);
					break;
				case WM_LBUTTONUP:
					OnButtonUp(MouseEvent.Type.LeftUp, m.HWnd);
					break;
				case WM_RBUTTONUP:
					OnButtonUp(MouseEvent.Type.RightUp, m.HWnd);
					break;
				case WM_MOUSEMOVE:
					OnMouseMove(m.HWnd);
					break;
				case WM_KEYUP:
				case WM_SYSKEYUP:
					OnKeyUp((Keys)(int)m.WParam, m.HWnd);
					break;
			}
			return false;
		}

		private void OnButtonDown(MouseEvent.Type type, IntPtr window)
		{
			if (mOptions.Mode != RecordingMode.Auto)
				return;
			// The screen as it is before this press is the frame the press belongs to.
			FlushScreenshot();
			mButtonDown = true;
			mDragging = false;
			mButtonDownLocation = Control.MousePosition;
			if (mOptions.RecordMouse)
				mEvents.Add(new MouseEvent(Now(), type, mButtonDownLocation, GetWindowInfo(window)));
		}

		private void OnButtonUp(MouseEvent.Type type, IntPtr window)
		{
			if (mOptions.Mode != RecordingMode.Auto)
				return;
			mButtonDown = false;
			if (mClip != null && !mClipByUser)
				EndClip();
			if (mOptions.RecordMouse)
				mEvents.Add(new MouseEvent(Now(), type, Control.MousePosition, GetWindowInfo(window)));
			ScheduleScreenshot(mOptions.MouseDelay, false);
		}

		/// <summary>A move past the drag distance with a button down marks a drag, and records it as a clip when asked to.</summary>
		private void OnMouseMove(IntPtr window)
		{
			if (mOptions.Mode != RecordingMode.Auto || !mButtonDown || mDragging || !mOptions.RecordMouse)
				return;
			Point p = Control.MousePosition;
			Size drag = SystemInformation.DragSize;
			if (Math.Abs(p.X - mButtonDownLocation.X) <= drag.Width && Math.Abs(p.Y - mButtonDownLocation.Y) <= drag.Height)
				return;
			mDragging = true;
			mEvents.Add(new MouseEvent(Now(), MouseEvent.Type.MoveStart, p, GetWindowInfo(window)));
			if (mOptions.RecordDragAndDrop && mClip == null)
				TryStartClip(false);
		}

		private void OnKeyUp(Keys key, IntPtr window)
		{
			if (mOptions.Mode == RecordingMode.Manual && key == Keys.PrintScreen)
				TakeScreenshot();
			if (mOptions.Mode != RecordingMode.Auto)
				return;
			if (!mShotAfterKey)
				FlushScreenshot();
			mEvents.Add(new KeyUpEvent(Now(), key, GetWindowInfo(window)));
			ScheduleScreenshot(mOptions.KeyboardDelay, true);
		}

		/// <summary>What the window shows where the user acts: an edit's text and font, a button's caption, a list's hot item, a page's active field.</summary>
		private static WindowInfo GetWindowInfo(IntPtr window)
		{
			string className = GetClassName(window);
			Rectangle client = Win32Wrapper.GetWindowClientScreenRectangle(window);
			if (EditControl.Matches(className))
			{
				EditControl edit = EditControl.TryLoad(window);
				if (edit != null)
					return new WindowInfo(className, edit.Font, edit.Text, edit.ClientRectangle, null, Rectangle.Empty);
			}
			else if (ButtonControl.Matches(className))
			{
				ButtonControl button = ButtonControl.TryLoad(window);
				if (button != null)
					return new WindowInfo(className, IntPtr.Zero, button.Text, button.ClientRectangle, null, Rectangle.Empty);
			}
			else if (ListView.Matches(className))
			{
				ListView list = ListView.TryLoad(window);
				if (list != null)
					return new WindowInfo(className, IntPtr.Zero, null, client, list.HotItemText, list.HotItemRectangle);
			}
			else if (InternetExplorer.Matches(className))
			{
				// The active field's rectangle is already on the screen.
				InternetExplorer page = InternetExplorer.TryLoad(window);
				if (page != null)
					return new WindowInfo(className, IntPtr.Zero, null, Rectangle.Empty, page.ActiveElementText, page.ActiveElementRectangle);
			}
			return new WindowInfo(className, IntPtr.Zero, Win32Wrapper.GetWindowText(window), client, null, Rectangle.Empty);
		}

		/// <summary>
		/// Stand-in: on Windows the class is the window's own (GetClassName). Here the window is one
		/// of this program's controls, named by the Windows control it wraps.
		/// </summary>
		private static string GetClassName(IntPtr window)
		{
			Control control = Control.FromHandle(window);
			if (control is TextBoxBase)
				return "Edit";
			if (control is ButtonBase)
				return "Button";
			return control == null ? "" : control.GetType().Name;
		}

		#endregion
	}
}
