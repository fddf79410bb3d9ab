/*
 * Records audio from a chosen input device into an in-memory SoundFile inside a dialog whose
 * layout is trimmed at start. OnDialogInit hides the advanced settings box, shifts controls up,
 * creates the recorder and attaches its Open, Data and Close handlers. OnDialogVisible then fills
 * the input source, format tag and format lists and selects the stereo format matching the chosen
 * rate and sample size. The Record, Pause and Stop buttons drive the recorder; OnOpen starts a new
 * SoundFile from the recorder's format bytes, and OnData appends each chunk, updates the time
 * label and feeds the level meter. Format list items hold unmanaged format handles, which are
 * freed before each reload of the list and on Dispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TELTATRO.AppKit;
using TELTATRO.SoundKit;
using TELTATRO.SoundEditorApi;
using A = Dalretro.Audio;
using IO = System.IO;

namespace TELTATRO.SoundEditorKit
{
	/// <summary>
	/// Callers set the rate, size, NewSound, NeedsFileName and FileName properties before the
	/// dialog initializes, because OnDialogInit and OnDialogVisible read them.
	/// </summary>
	public class RecordingDialogAdvanced : Dialog
	{
		public RecordingDialogAdvanced()
		{
			InitializeComponent();
			HelpSystemCSHID = "Recording_Dialog";
		}

		/// <summary>
		/// {0} receives elapsed seconds as a decimal: 0 when the dialog becomes visible, then a new
		/// value from OnData for each chunk.
		/// </summary>
		private string mTimeFormat = S.Get(20, "Record time: {0} seconds");

		/// <summary>
		/// Null until the recorder raises Open, and each Open replaces it with a new empty file.
		/// </summary>
		public SoundFile SoundFile { get { return mSoundFile; } }

		/// <summary>
		/// Read when the dialog becomes visible to check a rate button; only 44100, 22050 and 11025
		/// have one, and OnUpdateUI overwrites the value from whichever rate button is checked.
		/// </summary>
		public uint SamplesPerSecond { get { return mSamplesPerSec; } set { mSamplesPerSec = value; } }
		public ushort BitsPerSample { get { return mBitsPerSample; } set { mBitsPerSample = value; } }
		public string SoundName { get { return mSoundName.Text; } }
		public bool NewSound { get { return mNewSound; } set { mNewSound = value; } }
		/// <summary>
		/// When true the name field starts with FileName and is validated on OK; when false the
		/// field and its label are hidden.
		/// </summary>
		public bool NeedsFileName { get { return mNeedsFileName; } set { mNeedsFileName = value; } }
		public string FileName { get { return mFileName; } set { mFileName = value; } }

		override public void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();

			mCancel.Text = SharedStrings.DialogCancel;
			mOK.Text = SharedStrings.DialogOK;
			mRecordButton.Text = S.Get(33, "Record");
			mPauseButton.Text = S.Get(34, "Pause");
			mStopButton.Text = S.Get(35, "Stop");
			mSampleRate.Text = S.Get(36, "Encoding Frequency");
			m11Khz.Text = S.Get(50, "11.025 kHz");
			m22Khz.Text = S.Get(53, "22.050 kHz");
			m44Khz.Text = S.Get(55, "44.100 kHz");
			mSampleSize.Text = S.Get(56, "Sample Size");
			m8Bit.Text = S.Get(57, "8 bit");
			m16Bit.Text = S.Get(58, "16 bit");
			label3.Text = S.Get(59, "Audio quality:");
			label2.Text = S.Get(60, "Audio format:");
			mAdvancedSettings.Text = S.Get(61, "Advanced Settings");
			label1.Text = S.Get(62, "Input source:");
			mSoundLevelMeter.Text = S.Get(63, "soundLevelMeter1");
			label4.Text = S.Get(64, "Sound name:");

			Text = S.Get(65, "Record");
		}

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				// Fields are set to null after disposing so a second Dispose call skips them.
				if (mRecorder != null)
				{
					mRecorder.Dispose();
					mRecorder = null;
				}

				if (mSoundLevelMeter != null)
				{
					mSoundLevelMeter.Dispose();
					mSoundLevelMeter = null;
				}

				// The recorder's Format was set from one of these handles, and the recorder is
				// disposed above before they are freed.
				DisposeFormatHandles();

			}

			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Stop runs even if the base handler cancels the close, and it only acts when the recorder
		/// is not Stopped.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Ensure resources are deallocated.
			Stop();
		}

		/// <summary>
		/// Returns true for the three transport buttons to mark the click handled; any other
		/// control goes to the base Dialog.
		/// </summary>
		protected override bool OnControlClicked(Control c)
		{
			if (c == mRecordButton)
			{
				Record();
				return true;
			}
			else if (c == mPauseButton)
			{
				Pause();
				return true;
			}
			else if (c == mStopButton)
			{
				Stop();
				return true;
			}

			return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// Existing sounds keep their format, so rate and size can only be chosen for a new
			// sound.
			if (!mNewSound)
			{
				mSampleRate.Enabled = false;
				mSampleSize.Enabled = false;
			}

			mAdvancedSettings.Visible = false;
			// The 3 and 12 pixels are the gap around the hidden group box, so the dialog shrinks
			// by its height plus 15.
			ShiftControlsUp(mAdvancedSettings.Height + 3 + 12);

			// Each shift also shrinks the form. With designer values the first shift is 126 + 15 =
			// 141, moving label1 from 202 to 61, so hiding the name shifts a further 61 - 13 = 48
			// pixels.
			if (mNeedsFileName)
				mSoundName.Text = mFileName;
			else
			{
				label4.Visible = false;
				mSoundName.Visible = false;
				// Shifting by the gap between the two labels removes the space the name field
				// used.
				ShiftControlsUp(label1.Top - label4.Top);
			}

			// Only Record is enabled until recording starts; Record, Pause and Stop then switch
			// the three buttons between them.
			mPauseButton.Enabled = false;
			mStopButton.Enabled = false;

			// Create the recorder
			mRecorder = new A.RecorderEx();
			// OnData appends to mSoundFile, so it relies on OnOpen having created that file first.
			mRecorder.Close += new EventHandler(OnClose);
			mRecorder.Data += new A.RecorderEx.DataEventHandler(OnData);
			mRecorder.Open += new EventHandler(OnOpen);

			// Set the icons
			Image image = ExternalImageManager.Shared.GetTransparentImage(new EditRecordCommand().Image);
			mRecordButton.Image = image;
			mRecordButton.ImageAlign = ContentAlignment.MiddleLeft;

			image = ExternalImageManager.Shared.GetTransparentImage(new ViewPlayCommand().CheckedImage);
			mPauseButton.Image = image;
			mPauseButton.ImageAlign = ContentAlignment.MiddleLeft;

			image = ExternalImageManager.Shared.GetTransparentImage(new ViewStopPlayingCommand().Image);
			mStopButton.Image = image;
			mStopButton.ImageAlign = ContentAlignment.MiddleLeft;
		}

		/// <summary>
		/// The lists are filled here, after OnDialogInit created the recorder, because selecting an
		/// input source sets mRecorder.RecorderID through OnSelectedIndexChanged.
		/// </summary>
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);

			mTime.Text = String.Format(mTimeFormat, 0);

			LoadRecorders();
			LoadFormatTags();

			// select default format from the dialog
			if (mSamplesPerSec == 44100)
				m44Khz.Checked = true;
			else if (mSamplesPerSec == 22050)
				m22Khz.Checked = true;
			else if (mSamplesPerSec == 11025)
				m11Khz.Checked = true;

			if (mBitsPerSample == 16)
				m16Bit.Checked = true;
			else if (mBitsPerSample == 8)
				m8Bit.Checked = true;

			// PickFormat must follow LoadFormatTags because it searches the format list that
			// LoadFormats fills.
			PickFormat();
		}

		protected override void OnSelectedIndexChanged(Control c)
		{
			if (c == mInputSources)
				mRecorder.RecorderID = (mInputSources.SelectedIndex - 1/*-1 = Wave Mapper*/);

			// Because of this if/else chain, an input source change also reaches the base handler,
			// while format tag and format changes do not.
			if (c == mFormatTags)
				LoadFormats();
			else if (c == mFormats)
			{
				// The result is cast to the FormatDetails that LoadFormats stored as the item
				// value.
				A.FormatDetails fd = (A.FormatDetails)GetControl(mFormats);
				mRecorder.Format = fd.FormatHandle;
			}

			else
				base.OnSelectedIndexChanged(c);
		}

		protected override void OnUpdateUI(Control c)
		{
			// OK needs a sound file, which only exists once the recorder has opened.
			mOK.Enabled = (mSoundFile != null);

			// This runs on every UI update and re-selects the format each time, so the recorder
			// format always follows the radio buttons.
			if (m44Khz.Checked)
			{
				mSamplesPerSec = 44100;
				PickFormat();
			}
			else if (m22Khz.Checked)
			{
				mSamplesPerSec = 22050;
				PickFormat();
			}
			else if (m11Khz.Checked)
			{
				mSamplesPerSec = 11025;
				PickFormat();
			}

			// With both groups checked, PickFormat runs twice per update: switching from 16 to 8
			// bit at 44 kHz first searches with 44100 and the old 16, then with 44100 and 8.
			if (m16Bit.Checked)
			{
				mBitsPerSample = 16;
				PickFormat();
			}
			else if (m8Bit.Checked)
			{
				mBitsPerSample = 8;
				PickFormat();
			}
			
			base.OnUpdateUI(c);
		}

		/// <summary>
		/// A failed name check cancels and returns before the base checks run.
		/// </summary>
		protected override void OnValidateInput(CancelEventArgs e)
		{
			// The name is checked only while the field is visible, that is, when a file name is
			// needed.
			if (mSoundName.Visible && !ValidateFileName(mSoundName, S.Get(54, "Sound name"), false))
			{
				e.Cancel = true;
				return;
			}

			base.OnValidateInput(e);
		}

		/// <summary>
		/// Every format item owns an unmanaged WAVEFORMATEX block; this must run before the list is
		/// cleared or those handles are lost.
		/// </summary>
		private void DisposeFormatHandles()
		{
			// Free the allocated memory for the WAVEFORMATEX structures.
			if (mFormats != null && mFormats.Items != null)
			{
				for (int i = 0; i < mFormats.Items.Count; i++)
				{
					// Each item is a DialogItem whose Value is the FormatDetails added by
					// LoadFormats, and zero handles are skipped.
					IntPtr pWfx = ((A.FormatDetails)(mFormats.Items[i] as DialogItem).Value).FormatHandle;
					if (pWfx != IntPtr.Zero)
						Marshal.FreeHGlobal(pWfx);
				}
			}
		}

		private void LoadFormats()
		{
			// Handles are freed before ClearList because afterwards the items holding them are
			// gone.
			DisposeFormatHandles();

			ClearList(mFormats);

			// The tag list must already have a selection; LoadFormatTags selects one before it
			// calls here.
			A.FormatTagDetails ftd = (A.FormatTagDetails)GetControl(mFormatTags);
			int formatTag = ftd.FormatTag;
			A.FormatDetails[] fds = A.AudioCompressionManager.GetFormatList(formatTag);

			foreach (A.FormatDetails fd in fds)
				AddList(mFormats, fd, fd.ToString());

			// An empty list is left with no selection, and PickFormat then finds no match in it.
			if (mFormats.Items.Count > 0)
				SelectItemAt(mFormats, 0);
		}

		private void LoadFormatTags()
		{
			int pcmFormatTagIndex = 0;

			ClearList(mFormatTags);

			A.FormatTagDetails[] fds = A.AudioCompressionManager.GetFormatTagList();

			// The PCM tag is remembered so it is selected by default; if none matches, the first
			// tag is used.
			foreach (A.FormatTagDetails ftd in fds)
			{
				AddList(mFormatTags, ftd, ftd.ToString());
				if (ftd.FormatTag == (int)A.WaveFormatTag.PCM)
					pcmFormatTagIndex = mFormatTags.Items.Count - 1;
			}

			// LoadFormats is called directly so the format list is filled even if selecting index
			// 0 raises no change event.
			if (mFormatTags.Items.Count > 0)
			{
				SelectItemAt(mFormatTags, pcmFormatTagIndex);
				LoadFormats();
			}
		}

		private void LoadRecorders()
		{
			int n = A.RecorderEx.RecorderCount;

			ClearList(mInputSources);

			// With no devices the list stays empty and RecorderID is not set from it.
			if (n > 0)
			{
				// -1 == Wave Mapper.
				for (int recorder = -1; recorder < n; recorder++)
					AddList(mInputSources, A.RecorderEx.GetRecorderName(recorder));

				SelectItemAt(mInputSources, 0);
			}
		}

		/// <summary>
		/// Only stereo formats are accepted; with no stereo match for the chosen rate and size an
		/// exception is thrown rather than keeping the previous selection.
		/// </summary>
		private void PickFormat()
		{
			int index = -1;

			for (int i = 0; i < mFormats.Items.Count; i++)
			{
				A.FormatDetails fd = (A.FormatDetails)(mFormats.Items[i] as DialogItem).Value;
				A.WaveFormat wf = A.AudioCompressionManager.GetWaveFormat(fd.FormatHandle);
				// The first match in list order wins, so several entries with the same rate, size
				// and two channels all resolve to the earliest.
				if (wf.nSamplesPerSec == mSamplesPerSec
					&& wf.wBitsPerSample == mBitsPerSample
					&& wf.nChannels == 2)
				{
					index = i;
					break;
				}
			}

			if (index == -1)
				throw new Exception(S.Get(21, "The chosen settings are not valid."));

			// Selecting the item raises OnSelectedIndexChanged, which hands that format handle to
			// the recorder.
			SelectItemAt(mFormats, index);
		}

		private void Record()
		{
			// The buttons switch to the recording state before StartRecord, leaving only Pause and
			// Stop pressable.
			mRecordButton.Enabled = false;
			mPauseButton.Enabled = true;
			mStopButton.Enabled = true;

			// Start the recording process
			mRecorder.StartRecord();
		}

		private void Pause()
		{
			// Pause and Stop do nothing while the device is inactive, so calling Stop from
			// OnClosing with no recording is harmless.
			if (mRecorder.State != A.DeviceState.Stopped)
			{
				// After a pause only Record and Stop are enabled, and Record calls StartRecord
				// again.
				mRecordButton.Enabled = true;
				mPauseButton.Enabled = false;
				mStopButton.Enabled = true;

				// Pause / resume the recording process
				mRecorder.PauseRecord();
			}
		}

		private void Stop()
		{
			if (mRecorder.State != A.DeviceState.Stopped)
			{
				// After Stop, Record is the only enabled transport button.
				mRecordButton.Enabled = true;
				mPauseButton.Enabled = false;
				mStopButton.Enabled = false;

				// Stop the recording process
				mRecorder.StopRecord();
			}
		}

		private void OnClose(object sender, EventArgs e)
		{
			// Clearing the meter data when the device closes stops it drawing the last chunk.
			mSoundLevelMeter.Data = null;
		}

		private void OnData(object sender, A.DataEventArgs e)
		{
			// Append to our wave file
			byte[] data = e.Data;

			// Each chunk is wrapped in its own WaveFile with a copy of the current format block so
			// Insert sees matching formats; inserting at NumFrames appends to the end.
			FmtBlock fb = mSoundFile.WaveFile.FormatBlock.Clone();

			// The new WaveFile pairs this chunk's raw bytes with the cloned format block.
			WaveFile wf = new WaveFile(fb, data);
			SoundFile sf = new SoundFile(wf);

			mSoundFile.Insert(mSoundFile.WaveFile.NumFrames, sf);

			long lengthInFrames = mRecorder.GetPosition(A.TimeFormat.Milliseconds);
			
			// While the device is running the accumulated sound duration is shown instead of the
			// device position; both are in milliseconds, so 2500 shows as 2.5 seconds.
			if(mRecorder.State == A.DeviceState.InProgress)
				lengthInFrames = mSoundFile.DurationInMS;
			// The decimal cast keeps the fraction, so 1234 ms shows as 1.234 seconds where integer
			// division would give 1.
			mTime.Text = String.Format(mTimeFormat, (decimal)lengthInFrames / 1000);

			// The buffer is reduced to one value per pixel of the meter width, so a 287-pixel
			// meter receives 287 samples per chunk.
			short[] data1 = A.AudioCompressionManager.RecalculateData(mRecorder.Format, data, mSoundLevelMeter.ClientRectangle.Width);

			// The meter holds only the latest chunk's values; OnClose resets it to null.
			mSoundLevelMeter.Data = data1;
		}

		private void OnOpen(object sender, EventArgs e)
		{
			// create new wave file
			if (mMemoryStream != null)
				mMemoryStream.Dispose();

			mMemoryStream = new IO.MemoryStream();

			// The sound file takes its format from the bytes the recorder actually opened with, so
			// data appended in OnData matches it.
			FmtBlock fb = new FmtBlock();
			fb.ReadFromFormatBytes(mRecorder.FormatBytes());
			// Any earlier audio in mSoundFile is dropped here, so afterwards SoundFile holds only
			// data received since the latest Open.
			mSoundFile = new SoundFile(new WaveFile(fb));
		}

		/// <summary>
		/// Moves the controls below the removed area up by height and shrinks the form by the same
		/// amount; the OK, Cancel and transport buttons are bottom-anchored and follow the form's
		/// lower edge.
		/// </summary>
		private void ShiftControlsUp(int height)
		{
			label1.Top -= height;
			mInputSources.Top -= height;
			mSampleRate.Top -= height;
			mSampleSize.Top -= height;

			// Anchors are pinned to the bottom while the height shrinks so the time label and
			// meter move up with the form instead of shrinking, then restored.
			mTime.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			mSoundLevelMeter.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// MinimumSize is lowered before Height so the smaller height is not clamped to the old
			// minimum; with the designer minimum of 535 and a 141 shift it becomes 394.
			MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - height);
			Height -= height;
			mTime.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			mSoundLevelMeter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			
			mSampleSize.Visible = false;
			// The sample size box is hidden here, so the rate box widens to the form width less a
			// 32-pixel margin.
			mSampleRate.Width = Width - 32;
			mSampleRate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// These designer positions are the starting layout that OnDialogInit shifts up and
		/// shrinks.
		/// </summary>
		private void InitializeComponent()
		{
			this.mCancel = new System.Windows.Forms.Button();
			this.mOK = new System.Windows.Forms.Button();
			this.mRecordButton = new System.Windows.Forms.Button();
			this.mPauseButton = new System.Windows.Forms.Button();
			this.mStopButton = new System.Windows.Forms.Button();
			this.mTime = new System.Windows.Forms.Label();
			this.mSampleRate = new System.Windows.Forms.GroupBox();
			this.m11Khz = new System.Windows.Forms.RadioButton();
			this.m22Khz = new System.Windows.Forms.RadioButton();
			this.m44Khz = new System.Windows.Forms.RadioButton();
			this.mSampleSize = new System.Windows.Forms.GroupBox();
			this.m8Bit = new System.Windows.Forms.RadioButton();
			this.m16Bit = new System.Windows.Forms.RadioButton();
			this.mFormats = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.mFormatTags = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
            this.mAdvancedSettings = new System.Windows.Forms.GroupBox();
			this.mInputSources = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mSoundLevelMeter = new Dalretro.Audio.SoundLevelMeter();
			this.label4 = new System.Windows.Forms.Label();
			this.mSoundName = new System.Windows.Forms.TextBox();
			this.mSampleRate.SuspendLayout();
			this.mSampleSize.SuspendLayout();
			this.mAdvancedSettings.SuspendLayout();
			this.SuspendLayout();
			this.mCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(224, 524);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 26);
			this.mCancel.TabIndex = 13;
			this.mCancel.Text = "Cancel";
			this.mOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(143, 524);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 26);
			this.mOK.TabIndex = 12;
			this.mOK.Text = "OK";
			this.mRecordButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.mRecordButton.Location = new System.Drawing.Point(62, 492);
			this.mRecordButton.Name = "mRecordButton";
			this.mRecordButton.Size = new System.Drawing.Size(75, 26);
			this.mRecordButton.TabIndex = 9;
			this.mRecordButton.Text = "Record";
			this.mRecordButton.UseVisualStyleBackColor = true;
			this.mPauseButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.mPauseButton.Location = new System.Drawing.Point(143, 492);
			this.mPauseButton.Name = "mPauseButton";
			this.mPauseButton.Size = new System.Drawing.Size(75, 26);
			this.mPauseButton.TabIndex = 10;
			this.mPauseButton.Text = "Pause";
			this.mPauseButton.UseVisualStyleBackColor = true;
			this.mStopButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.mStopButton.Location = new System.Drawing.Point(224, 492);
			this.mStopButton.Name = "mStopButton";
			this.mStopButton.Size = new System.Drawing.Size(75, 26);
			this.mStopButton.TabIndex = 11;
			this.mStopButton.Text = "Stop";
			this.mStopButton.UseVisualStyleBackColor = true;
			this.mTime.AutoSize = true;
			this.mTime.Location = new System.Drawing.Point(12, 371);
			this.mTime.Name = "mTime";
			this.mTime.Size = new System.Drawing.Size(0, 13);
			this.mTime.TabIndex = 7;
			this.mSampleRate.Controls.Add(this.m11Khz);
			this.mSampleRate.Controls.Add(this.m22Khz);
			this.mSampleRate.Controls.Add(this.m44Khz);
			this.mSampleRate.Location = new System.Drawing.Point(12, 253);
			this.mSampleRate.Name = "mSampleRate";
			this.mSampleRate.Size = new System.Drawing.Size(141, 106);
			this.mSampleRate.TabIndex = 4;
			this.mSampleRate.TabStop = false;
			this.mSampleRate.Text = "Encoding Frequency";
			this.m11Khz.AutoSize = true;
			this.m11Khz.Location = new System.Drawing.Point(15, 74);
			this.m11Khz.Name = "m11Khz";
			this.m11Khz.Size = new System.Drawing.Size(80, 17);
			this.m11Khz.TabIndex = 2;
			this.m11Khz.TabStop = true;
			this.m11Khz.Text = "11.025 kHz";
			this.m11Khz.UseVisualStyleBackColor = true;
			this.m22Khz.AutoSize = true;
			this.m22Khz.Location = new System.Drawing.Point(15, 51);
			this.m22Khz.Name = "m22Khz";
			this.m22Khz.Size = new System.Drawing.Size(80, 17);
			this.m22Khz.TabIndex = 1;
			this.m22Khz.TabStop = true;
			this.m22Khz.Text = "22.050 kHz";
			this.m22Khz.UseVisualStyleBackColor = true;
			this.m44Khz.AutoSize = true;
			this.m44Khz.Location = new System.Drawing.Point(15, 28);
			this.m44Khz.Name = "m44Khz";
			this.m44Khz.Size = new System.Drawing.Size(80, 17);
			this.m44Khz.TabIndex = 0;
			this.m44Khz.TabStop = true;
			this.m44Khz.Text = "44.100 kHz";
			this.m44Khz.UseVisualStyleBackColor = true;
			this.mSampleSize.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.mSampleSize.Controls.Add(this.m8Bit);
			this.mSampleSize.Controls.Add(this.m16Bit);
			this.mSampleSize.Location = new System.Drawing.Point(159, 253);
			this.mSampleSize.Name = "mSampleSize";
			this.mSampleSize.Size = new System.Drawing.Size(140, 106);
			this.mSampleSize.TabIndex = 6;
			this.mSampleSize.TabStop = false;
			this.mSampleSize.Text = "Sample Size";
			this.m8Bit.AutoSize = true;
			this.m8Bit.Location = new System.Drawing.Point(15, 52);
			this.m8Bit.Name = "m8Bit";
			this.m8Bit.Size = new System.Drawing.Size(45, 17);
			this.m8Bit.TabIndex = 1;
			this.m8Bit.TabStop = true;
			this.m8Bit.Text = "8 bit";
			this.m8Bit.UseVisualStyleBackColor = true;
			this.m16Bit.AutoSize = true;
			this.m16Bit.Location = new System.Drawing.Point(15, 28);
			this.m16Bit.Name = "m16Bit";
			this.m16Bit.Size = new System.Drawing.Size(51, 17);
			this.m16Bit.TabIndex = 0;
			this.m16Bit.TabStop = true;
			this.m16Bit.Text = "16 bit";
			this.m16Bit.UseVisualStyleBackColor = true;
			this.mFormats.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.mFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mFormats.FormattingEnabled = true;
			this.mFormats.Location = new System.Drawing.Point(12, 90);
			this.mFormats.Name = "mFormats";
			this.mFormats.Size = new System.Drawing.Size(257, 21);
			this.mFormats.TabIndex = 3;
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 74);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(70, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Audio quality:";
			this.mFormatTags.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.mFormatTags.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mFormatTags.FormattingEnabled = true;
			this.mFormatTags.Location = new System.Drawing.Point(12, 41);
			this.mFormatTags.Name = "mFormatTags";
			this.mFormatTags.Size = new System.Drawing.Size(257, 21);
			this.mFormatTags.TabIndex = 1;
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 25);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(69, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Audio format:";
            this.mAdvancedSettings.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.mAdvancedSettings.Controls.Add(this.mFormatTags);
			this.mAdvancedSettings.Controls.Add(this.mFormats);
			this.mAdvancedSettings.Controls.Add(this.label2);
			this.mAdvancedSettings.Controls.Add(this.label3);
            this.mAdvancedSettings.Location = new System.Drawing.Point(12, 64);
            this.mAdvancedSettings.Name = "mAdvancedSettings";
            this.mAdvancedSettings.Size = new System.Drawing.Size(287, 126);
            this.mAdvancedSettings.TabIndex = 5;
            this.mAdvancedSettings.TabStop = false;
            this.mAdvancedSettings.Text = "Advanced Settings";
			this.mInputSources.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.mInputSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mInputSources.FormattingEnabled = true;
			this.mInputSources.Location = new System.Drawing.Point(12, 218);
			this.mInputSources.Name = "mInputSources";
			this.mInputSources.Size = new System.Drawing.Size(287, 21);
			this.mInputSources.TabIndex = 2;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 202);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(69, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Input source:";
			this.mSoundLevelMeter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
			this.mSoundLevelMeter.BackColor = System.Drawing.Color.Black;
            this.mSoundLevelMeter.ForeColor = System.Drawing.Color.Lime;
			this.mSoundLevelMeter.Location = new System.Drawing.Point(12, 387);
			this.mSoundLevelMeter.Name = "mSoundLevelMeter";
			this.mSoundLevelMeter.OwnerDraw = false;
			this.mSoundLevelMeter.Size = new System.Drawing.Size(287, 99);
			this.mSoundLevelMeter.TabIndex = 8;
			this.mSoundLevelMeter.Text = "soundLevelMeter1";
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 13);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(70, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Sound name:";
			this.mSoundName.Location = new System.Drawing.Point(12, 29);
			this.mSoundName.Name = "mSoundName";
			this.mSoundName.Size = new System.Drawing.Size(287, 20);
			this.mSoundName.TabIndex = 3;
			this.ClientSize = new System.Drawing.Size(311, 562);
			this.Controls.Add(this.mSoundName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.mInputSources);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mAdvancedSettings);
			this.Controls.Add(this.mSampleSize);
			this.Controls.Add(this.mSampleRate);
			this.Controls.Add(this.mStopButton);
			this.Controls.Add(this.mPauseButton);
			this.Controls.Add(this.mRecordButton);
			this.Controls.Add(this.mSoundLevelMeter);
			this.Controls.Add(this.mTime);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(319, 535);
			this.Name = "RecordingDialogAdvanced";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Record";
			this.mSampleRate.ResumeLayout(false);
			this.mSampleRate.PerformLayout();
			this.mSampleSize.ResumeLayout(false);
			this.mSampleSize.PerformLayout();
            this.mAdvancedSettings.ResumeLayout(false);
            this.mAdvancedSettings.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Implementation

		private IContainer components;
		private Button mCancel;
		private Button mOK;
		private Dalretro.Audio.SoundLevelMeter mSoundLevelMeter;
		private Button mRecordButton;
		private Button mPauseButton;
		private Button mStopButton;
		private Label mTime;
		private GroupBox mSampleRate;
		private RadioButton m11Khz;
		private RadioButton m22Khz;
		private RadioButton m44Khz;
		private GroupBox mSampleSize;
		private RadioButton m8Bit;
		private RadioButton m16Bit;
		private ComboBox mFormats;
		private Label label3;
		private ComboBox mFormatTags;
		private Label label2;
        private GroupBox mAdvancedSettings;
		private ComboBox mInputSources;
		private Label label1;
		private Label label4;
		private TextBox mSoundName;

		private SoundFile mSoundFile = null;
        private A.RecorderEx mRecorder = null;
        
        /// <summary>
        /// The defaults 16 and 44100 check the 16 bit and 44.100 kHz buttons unless the caller sets
        /// other values.
        /// </summary>
        private ushort mBitsPerSample = 16;
		private uint mSamplesPerSec = 44100;//Default

		private IO.MemoryStream mMemoryStream = null;

		/// <summary>
		/// By default OnDialogInit disables the rate and size groups; setting NewSound to true
		/// keeps them enabled.
		/// </summary>
		private bool mNewSound = false;
		private bool mNeedsFileName = false;

		private string mFileName = null;

		#endregion //Implementation
	}
}
