using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Dalretro.Audio;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundEditorApi;
using TELTATRO.SoundKit;

namespace TELTATRO.SoundEditorKit
{
	public class RecordingDialog : Dialog
	{
		#region Fields

		#region Controls

		private System.ComponentModel.IContainer components;
		private Button mCancel;
		private Button mOK;
		private SoundLevelMeter mSoundLevelMeter;
		// The label mTime displays the recording time in seconds.
		private Button mRecordButton;
		private Button mPauseButton;
		private Button mStopButton;
		private Label mTime;

		private GroupBox mSampleRate;
		private RadioButton m11Khz;
		private RadioButton m22Khz;

		private RadioButton m44Khz;

		private ComboBox mInputSources;
		private Label label1;
		private Label label4;
		private TextBox mSoundName;

		#endregion Controls

		#region Vars

		private SoundFile mSoundFile;
		private RecorderEx mRecorder;
		private MemoryStream mMemoryStream;

		// Declared and defined the variable mTimeFormat for the recording time statistics.
		private string mTimeFormat = S.Get(20, "Record time: {0} seconds");

		// Declares the necessary format tags and formats.
		private List<FormatTagDetails>	mFormatTags	= new	List<FormatTagDetails>();
		private List<FormatDetails>		mFormats	= new	List<FormatDetails>();

		// Declared the required and necessary format tags.
		private int mSelectedFormatTag;
		private int mSelectedFormat;

		// Declared the variables mSamplesPerSec and mBitsPerSample with the default values of the required and necessary encoding frequency and bits per sample.
		private uint mSamplesPerSec = 44100;
		private ushort mBitsPerSample = 16;

		// Declared the variable mNewSound and wrote a property to support creating a new sound file.
		private bool mNewSound;

		// Declared the file name scheme variables mNeedsFileName and mFileName.
		private bool mNeedsFileName;
		private string mFileName;

		public SoundFile SoundFile
		{
			get	{ return mSoundFile; }
		}

		// Added an interface for public access to mSamplesPerSec to support setting the encoding frequency according to the selected radio button.
		public uint SamplesPerSecond
		{
			get { return mSamplesPerSec; }
			set { mSamplesPerSec = value; }
		}
		// Added an interface for public access to mBitsPerSample to support setting the encoding of bits per sample.
		public ushort BitsPerSample
		{
			get { return mBitsPerSample; }
			set { mBitsPerSample = value; }
		}

		// Added an interface for public access to the file name entered in mSoundName.
		public string SoundName
		{
			get { return mSoundName.Text; }
		}
		// Added an interface for public access to support possibility when the program starts creation of a new sound.
		public bool NewSound
		{
			get { return mNewSound; }
			set { mNewSound = value; }
		}
		// Added an interface for public access to support a proper file name according to empty or non empty 'mSoundName' and 'mFileName'.
		public bool NeedsFileName
		{
			get { return mNeedsFileName; }
			set { mNeedsFileName = value; }
		}
		// Added interfaces for public access (FileName) to support setting the file name according to the right parameters.
		public string FileName
		{
			get { return mFileName; }
			set { mFileName = value; }
		}

		#endregion Vars

		#region Constructors

		public RecordingDialog()
		{
			InitializeComponent();

			// Register the Help System-ID.
			HelpSystemCSHID = "Record_Dialog";
		}

		#endregion Constructors
		#endregion Fields
		#region Methods

		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			mCancel.Text = SharedStrings.DialogCancel;
			mOK.Text = SharedStrings.DialogOK;

			// Added internationalization possibility for the control buttons.
			mRecordButton.Text = S.Get(22, "Record");
			mPauseButton.Text = S.Get(23, "Pause");
			mStopButton.Text = S.Get(24, "Stop");

			// Added internationalization options for mSampleRate.
			mSampleRate.Text = S.Get(25, "Encoding Frequency");
			m11Khz.Text = S.Get(26, "11.025 kHz");
			m22Khz.Text = S.Get(27, "22.050 kHz");
			m44Khz.Text = S.Get(28, "44.100 kHz");

			// Added input and output handling of controls label1 and mSoundLevelMeter.
			label1.Text = S.Get(29, "Input source:");
			mSoundLevelMeter.Text = S.Get(30, "soundLevelMeter1");

			// Added input and output handling of control label4 and the dialog title.
			label4.Text = S.Get(31, "Sound name:");
			this.Text = S.Get(32, "Record");
		}

		#region Base Class Overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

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

				// Free the format handles.
				DisposeFormatHandles();
			}
			base.Dispose(disposing);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Stop does nothing when the recorder is already stopped, so closing an idle dialog is
			// harmless.
			base.OnClosing(e);
			// Added Stop() call to stop sound recording during the closing of the 'Record' dialog.
			Stop();
		}

		protected override bool OnControlClicked(Control c)
		{
			// Added recording dialog control handling for the start recording button.
			if (c == mRecordButton)
			{
				Record();
				return true;
			}
			// Added recording dialog control handling for the pause recording button.
			if (c == mPauseButton)
			{
				Pause();
				return true;
			}
			// Added recording dialog control handling for the stop recording button.
			if (c == mStopButton)
			{
				Stop();
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);

			// Added sample rate usage in case of command 'New Sound'.
			if (!mNewSound)
			{
				mSampleRate.Enabled = false;
			}

			// Added the handling of all controls if mNeedsFileName is 'TRUE'.
			if (mNeedsFileName)
			{
				mSoundName.Text = mFileName;
			}
			else
			{
				label4.Enabled = false;
				label4.Visible = false;
				mSoundName.Enabled = false;
				mSoundName.Visible = false;
			}
			
			mPauseButton.Enabled = false;
			mStopButton.Enabled = false;

			// Initialized individual Recorder properties and methods.
			mRecorder = new RecorderEx();
			mRecorder.Close += new EventHandler(OnClose);
			mRecorder.Data += new RecorderEx.DataEventHandler(OnData);
			mRecorder.Open += new EventHandler(OnOpen);

			// Declared Image variable and define new command in Recording dialog: control mRecordButton.
			Image record	= TELTATRO.AppKit.ExternalImageManager.Shared.GetTransparentImage(new EditRecordCommand().Image);
			
			// Defined control properties of mRecordButton.
			mRecordButton.Image = record;
			mRecordButton.ImageAlign = ContentAlignment.MiddleLeft;

			// Declared Image variable and define new command in Recording dialog: control mPauseButton.
			Image pause		= TELTATRO.AppKit.ExternalImageManager.Shared.GetTransparentImage(new ViewPlayCommand().CheckedImage);
			
			// Defined control properties of mPauseButton.
			mPauseButton.Image = pause;
			mPauseButton.ImageAlign = ContentAlignment.MiddleLeft;

			// Declared Image variable and define new command in Recording dialog: control mStopButton.
			Image stop		= TELTATRO.AppKit.ExternalImageManager.Shared.GetTransparentImage(new ViewStopPlayingCommand().Image);
			
			// Defined control properties of mStopButton.
			mStopButton.Image = stop;
			mStopButton.ImageAlign = ContentAlignment.MiddleLeft;
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			
			// Define and add the variable mTimeFormat for statistics about the recording time for the 'Record' dialog.
			mTime.Text = string.Format(mTimeFormat, 0);
			
			// Defined the 'LoadRecorders' and 'LoadFormatTags' calls during the dialog visibility option.
			LoadRecorders();
			LoadFormatTags();
			
			// Added the Radio Button handling for the variable mSamplesPerSec.
			if (mSamplesPerSec == 44100)
				m44Khz.Checked = true;
			else if (mSamplesPerSec == 22050)
				m22Khz.Checked = true;
			else if (mSamplesPerSec == 11025)
				m11Khz.Checked = true;

			// Defined control picking of the proper and necessary format tags during the dialog visibility option.
			PickFormat();

			// Defined the mRecorder switch case of no mic found, cancel recording process.
			if (RecorderEx.RecorderCount <= 0)
			{
				UA.ConfirmOK(S.Get(70, "No mic found."));
				CloseDialog(DialogResult.Abort);
			}
		}

		protected override void OnSelectedIndexChanged(Control c)
		{
			// Added mInputSources selection function: mRecorder, Registry.
			if (c == mInputSources)
			{
				// Item 0 of the list holds the name for recorder index -1, so the list index minus
				// one is the recorder ID. The chosen name is stored under "AudioInput" so
				// LoadRecorders can reselect it on the next open.
				mRecorder.RecorderID = mInputSources.SelectedIndex - 1;
				using (Registry r = new Registry(Registry.Shared, "Capture"))
					r.Set("AudioInput", mInputSources.Text);
			}

			base.OnSelectedIndexChanged(c);
		}

		// Added handling of the dialog update UI, especially the OK button and the sample rate.
		protected override void OnUpdateUI(Control c)
		{
			// OK stays disabled until OnOpen has created mSoundFile, so the dialog can't be
			// accepted before recording has begun.
			mOK.Enabled = (mSoundFile != null);

			// Update the sample rate from the selected radio button.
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

			base.OnUpdateUI(c);
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			// Added the file name scheme call of mSoundName and ValidateFileName in case of the variables mNeedsFileName, mSoundName and mFileName.
			if (mSoundName.Enabled)
			{
				if (!ValidateFileName(mSoundName, S.Get(52, "Sound name"), false))
				{
					e.Cancel = true;
					return;
				}
			}
			base.OnValidateInput(e);
		}

		#endregion Base Class Overrides

			// Added the method call for local format list variable disposing.
		private void DisposeFormatHandles()
		{
			if (mFormats != null)
			{
				for (int i = 0; i < mFormats.Count; i++)
				{
					IntPtr h = mFormats[i].FormatHandle;
					if (h != IntPtr.Zero)
					{
						Marshal.FreeHGlobal(h);
					}
				}
			}
		}

		/// <summary>
		/// Any handles from the previous list are freed before the list is cleared, so no handle is
		/// left behind when the format tag changes. mSelectedFormat is left unchanged when the new
		/// list is empty.
		/// </summary>
		private void LoadFormats()
		{
			FormatTagDetails tag = mFormatTags[mSelectedFormatTag];
			int handle = tag.FormatTag;
			FormatDetails[] details = AudioCompressionManager.GetFormatList(handle);
			DisposeFormatHandles();
			mFormats.Clear();
			foreach (FormatDetails d in details)
				mFormats.Add(d);

			if (mFormats.Count > 0)
				mSelectedFormat = 0;
		}

		private void LoadFormatTags()
		{
			int i = 0;
			mFormatTags.Clear();
			foreach (FormatTagDetails d in AudioCompressionManager.GetFormatTagList())
			{
				mFormatTags.Add(d);
				// PCM
				if (d.FormatTag == 1)
				{
					mSelectedFormatTag = i;
				}
				i++;
			}

			if (mFormatTags.Count > 0)
			{
				LoadFormats();
			}
		}
			/// <summary>
			/// Define and initialize method LoadRecorders() for Input Source
			/// selection / Mic Source combo box control. Get and open selected
			/// audio recorder processing.
			/// </summary>
		private void LoadRecorders()
		{
			int ct = RecorderEx.RecorderCount;
			string input;
			int selected = 0;
			using (Registry r = new Registry(Registry.Shared, "Capture"))
				input = r.GetString("AudioInput", null);
			ClearList(mInputSources);
			// With no recorders the list stays empty; OnDialogVisible then reports that no mic was
			// found and closes the dialog.
			if (ct > 0)
			{
				// The loop starts at -1 so the first entry is the recorder with ID -1, and list
				// index i + 1 maps back to ID i. The list therefore has ct + 1 entries, and the
				// range check below is against that count.
				for (int i = -1; i < ct; i++)
				{
					AddList(mInputSources, RecorderEx.GetRecorderName(i));
					// If no name matches the stored input, or nothing was stored, selected stays 0
					// and the first entry is chosen.
					if (RecorderEx.GetRecorderName(i) == input) // selected
					{
						selected = i + 1;
					}
				}
				if (selected >= 0 && selected < ct + 1)
					SelectItemAt(mInputSources, selected);
				else
					SelectItemAt(mInputSources, 0);
			}
		}

		/// <summary>
		/// Picks the first format in mFormats whose rate and bit depth match mSamplesPerSec and
		/// mBitsPerSample and that has two channels, and sets it on the recorder. For example,
		/// 22050 Hz at 16 bits needs a stereo 22050 Hz 16-bit entry. With no match it throws and
		/// the recorder format is left as it was.
		/// </summary>
		private void PickFormat()
		{
			int format = -1;
			for (int i = 0; i < mFormats.Count; i++)
			{
				FormatDetails d = mFormats[i];
				WaveFormat wf = AudioCompressionManager.GetWaveFormat(d.FormatHandle);
				if ((wf.nSamplesPerSec == mSamplesPerSec)
					&& (wf.wBitsPerSample == mBitsPerSample)
					&& (wf.nChannels == 2))
				{
					format = i;
					break;
				}
			}
			
			if (format == -1)
			{
				throw new Exception(S.Get(21, "The chosen settings are not valid."));
			}
			mSelectedFormat = format;
			mRecorder.Format = mFormats[mSelectedFormat].FormatHandle;
		}

			/// <summary>
			/// 	Define and initialize method Record() for start sound
			/// 	recording trigger function.
			/// </summary>
		private void Record()
		{
			mRecordButton.Enabled = false;
			mPauseButton.Enabled = true;
			mStopButton.Enabled = true;
			mRecorder.StartRecord();
		}

			/// <summary>
			/// 	Define and initialize method Pause() for pause sound
			/// 	recording function.
			/// </summary>
		private void Pause()
		{
			// Pause and Stop are ignored once the recorder is stopped.
			if (mRecorder.State != DeviceState.Stopped)
			{
				mRecordButton.Enabled = true;
				mPauseButton.Enabled = false;
				mStopButton.Enabled = true;
				mRecorder.PauseRecord();
			}
		}

			/// <summary>
			/// 	Define and initialize method Stop() for stop sound
			/// 	recording function.
			/// </summary>
		private void Stop()
		{
			if (mRecorder.State != DeviceState.Stopped)
			{
				mRecordButton.Enabled = true;
				mPauseButton.Enabled = false;
				mStopButton.Enabled = false;
				mRecorder.StopRecord();
			}
		}

			/// <summary>
			/// 	Clears the sound level meter when the recorder closes.
			/// </summary>
			/// <param name="sender">Object</param>
			/// <param name="e">EventArgs</param>
		private void OnClose(object sender, EventArgs e)
		{
			if (mSoundLevelMeter != null)
				mSoundLevelMeter.Data = null;
		}

			/// <summary>
			/// 	Appends the recorded data to the sound file and updates the
			/// 	recording time and the sound level meter.
			/// </summary>
			/// <param name="sender">Object</param>
			/// <param name="e">DataEventArgs</param>
		private void OnData(object sender, DataEventArgs e)
		{
			//svar faktiska skrivningen här
			byte[] data = e.Data;
			// Each block is wrapped in a WaveFile with a clone of the sound's own format block and
			// appended after the last frame, so every block must be in that same format.
			WaveFile waveFile = new WaveFile(mSoundFile.WaveFile.FormatBlock.Clone(), data);
			SoundFile file = new SoundFile(waveFile);
			mSoundFile.Insert(mSoundFile.WaveFile.NumFrames, file);

			long time = 0;
			if ((mRecorder == null) || (mSoundLevelMeter == null))
				return;

			// While the recorder is in the Recording state, the duration of the audio appended so
			// far replaces the device position as the displayed time.
			time = mRecorder.GetPosition(TimeFormat.Milliseconds);

			if ((mRecorder != null) && (mRecorder.State == DeviceState.InProgress))
			{
				time = mSoundFile.DurationInMS;
			}

			// The value is in milliseconds, so 2500 ms is shown as 2.5 seconds.
			mTime.Text = string.Format(mTimeFormat, (decimal)time / 1000);
			// The data is reduced to one value per pixel of the meter's width.
			short[] meterData = AudioCompressionManager.RecalculateData(mRecorder.Format, data, this.mSoundLevelMeter.ClientRectangle.Width);
			mSoundLevelMeter.Data = meterData;
		}

		private void OnOpen(object sender, EventArgs e)
		{
			//nestan bara kopiering från föregående exempels onrecord2:
			if (mMemoryStream != null)
				mMemoryStream.Dispose();

			//skapa alla objekt som behövs för att spela in, öppna och ex starta ett filkanalobjekt(filestream)
			mMemoryStream = new MemoryStream();
			FmtBlock fmtBlock = new FmtBlock();
			fmtBlock.ReadFromFormatBytes(mRecorder.FormatBytes());
			// Spelinformation till fmt-chunk
			mSoundFile = new SoundFile(new WaveFile(fmtBlock));

			//skapade objektet ska nu sparas för ev uppspelning
			//spara nu inte media-header och data stegen för att vi vet inte än hur lång inspelningen blev.
		}
		#endregion Methods
		#region Initialization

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
			this.mInputSources = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.mSoundLevelMeter = new Dalretro.Audio.SoundLevelMeter();
			this.label4 = new System.Windows.Forms.Label();
			this.mSoundName = new System.Windows.Forms.TextBox();
			this.mSampleRate.SuspendLayout();
			this.SuspendLayout();
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(224, 344);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 26);
			this.mCancel.TabIndex = 11;
			this.mCancel.Text = "Cancel";
			// 
			// mOK
			// 
			this.mOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(143, 344);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 26);
			this.mOK.TabIndex = 10;
			this.mOK.Text = "OK";
			// 
			// mRecordButton
			// 
			this.mRecordButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.mRecordButton.Location = new System.Drawing.Point(62, 312);
			this.mRecordButton.Name = "mRecordButton";
			this.mRecordButton.Size = new System.Drawing.Size(75, 26);
			this.mRecordButton.TabIndex = 7;
			this.mRecordButton.Text = "Record";
			this.mRecordButton.UseVisualStyleBackColor = true;
			// 
			// mPauseButton
			// 
			this.mPauseButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.mPauseButton.Location = new System.Drawing.Point(143, 312);
			this.mPauseButton.Name = "mPauseButton";
			this.mPauseButton.Size = new System.Drawing.Size(75, 26);
			this.mPauseButton.TabIndex = 8;
			this.mPauseButton.Text = "Pause";
			this.mPauseButton.UseVisualStyleBackColor = true;
			// 
			// mStopButton
			// 
			this.mStopButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.mStopButton.Location = new System.Drawing.Point(224, 312);
			this.mStopButton.Name = "mStopButton";
			this.mStopButton.Size = new System.Drawing.Size(75, 26);
			this.mStopButton.TabIndex = 9;
			this.mStopButton.Text = "Stop";
			this.mStopButton.UseVisualStyleBackColor = true;
			// 
			// mTime
			// 
			this.mTime.AutoSize = true;
			this.mTime.Location = new System.Drawing.Point(12, 231);
			this.mTime.Name = "mTime";
			this.mTime.Size = new System.Drawing.Size(0, 13);
			this.mTime.TabIndex = 5;
			// 
			// mSampleRate
			// 
			this.mSampleRate.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
						| AnchorStyles.Right)));
			this.mSampleRate.Controls.Add(this.m11Khz);
			this.mSampleRate.Controls.Add(this.m22Khz);
			this.mSampleRate.Controls.Add(this.m44Khz);
			this.mSampleRate.Location = new System.Drawing.Point(13, 65);
			this.mSampleRate.Name = "mSampleRate";
			this.mSampleRate.Size = new System.Drawing.Size(287, 106);
			this.mSampleRate.TabIndex = 4;
			this.mSampleRate.TabStop = false;
			this.mSampleRate.Text = "Encoding Frequency";
			// 
			// m11Khz
			// 
			this.m11Khz.AutoSize = true;
			this.m11Khz.Location = new System.Drawing.Point(15, 74);
			this.m11Khz.Name = "m11Khz";
			this.m11Khz.Size = new System.Drawing.Size(80, 17);
			this.m11Khz.TabIndex = 2;
			this.m11Khz.TabStop = true;
			this.m11Khz.Text = "11.025 kHz";
			this.m11Khz.UseVisualStyleBackColor = true;
			// 
			// m22Khz
			// 
			this.m22Khz.AutoSize = true;
			this.m22Khz.Location = new System.Drawing.Point(15, 51);
			this.m22Khz.Name = "m22Khz";
			this.m22Khz.Size = new System.Drawing.Size(80, 17);
			this.m22Khz.TabIndex = 1;
			this.m22Khz.TabStop = true;
			this.m22Khz.Text = "22.050 kHz";
			this.m22Khz.UseVisualStyleBackColor = true;
			// 
			// m44Khz
			// 
			this.m44Khz.AutoSize = true;
			this.m44Khz.Location = new System.Drawing.Point(15, 28);
			this.m44Khz.Name = "m44Khz";
			this.m44Khz.Size = new System.Drawing.Size(80, 17);
			this.m44Khz.TabIndex = 0;
			this.m44Khz.TabStop = true;
			this.m44Khz.Text = "44.100 kHz";
			this.m44Khz.UseVisualStyleBackColor = true;
			// 
			// mInputSources
			// 
			this.mInputSources.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
						| AnchorStyles.Right)));
			this.mInputSources.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mInputSources.FormattingEnabled = true;
			this.mInputSources.Location = new System.Drawing.Point(13, 29);
			this.mInputSources.Name = "mInputSources";
			this.mInputSources.Size = new System.Drawing.Size(287, 21);
			this.mInputSources.TabIndex = 3;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(69, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Input source:";
			// 
			// mSoundLevelMeter
			// 
			this.mSoundLevelMeter.Anchor = ((AnchorStyles) ((((AnchorStyles.Top | AnchorStyles.Bottom) 
						| AnchorStyles.Left) 
						| AnchorStyles.Right)));
			this.mSoundLevelMeter.BackColor = System.Drawing.Color.Black;
			this.mSoundLevelMeter.ForeColor = System.Drawing.Color.Lime;
			this.mSoundLevelMeter.Location = new System.Drawing.Point(13, 177);
			this.mSoundLevelMeter.Name = "mSoundLevelMeter";
			this.mSoundLevelMeter.OwnerDraw = false;
			this.mSoundLevelMeter.Size = new System.Drawing.Size(287, 129);
			this.mSoundLevelMeter.TabIndex = 6;
			this.mSoundLevelMeter.Text = "soundLevelMeter1";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 13);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(70, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Sound name:";
			this.label4.Visible = false;
			// 
			// mSoundName
			// 
			this.mSoundName.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
						| AnchorStyles.Right)));
			this.mSoundName.Location = new System.Drawing.Point(12, 29);
			this.mSoundName.Name = "mSoundName";
			this.mSoundName.Size = new System.Drawing.Size(287, 20);
			this.mSoundName.TabIndex = 1;
			this.mSoundName.Visible = false;
			// 
			// RecordingDialog
			// 
			this.ClientSize = new System.Drawing.Size(311, 383);
			this.Controls.Add(this.mSoundName);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.mInputSources);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mSampleRate);
			this.Controls.Add(this.mStopButton);
			this.Controls.Add(this.mPauseButton);
			this.Controls.Add(this.mRecordButton);
			this.Controls.Add(this.mSoundLevelMeter);
			this.Controls.Add(this.mTime);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(319, 410);
			this.Name = "RecordingDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Record";
			this.mSampleRate.ResumeLayout(false);
			this.mSampleRate.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion Initialization
	}
}
