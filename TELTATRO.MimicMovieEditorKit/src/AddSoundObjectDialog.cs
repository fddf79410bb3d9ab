/*
 * Lets the user choose a sound for a frame from the movie's own sound library or from the built-in
 * system sounds, preview it through the shared sound player, import an external wav or mp3 file,
 * or record a new sound from an input device. The constructor prepares the recorder and hides the
 * recording panel when no usable recording format is found, and OnDialogInit fills the lists and
 * the device combo. Clicks are routed through OnControlClicked; after an import or a recording, an
 * editor operation adds the sound to the movie and a "movie:" URL is appended to the library list.
 * OnUpdateUI recomputes button states, images and tooltips from the player and recorder state,
 * while the recorder events build the recorded file and drive the level meter.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using CoreKit = TELTATRO.CoreKit;
using AppKit = TELTATRO.AppKit;
using CaptureEditorKit = TELTATRO.CaptureEditorKit;
using MoviePlayerKit = TELTATRO.MoviePlayerKit;
using LayiKit = TELTATRO.MimicControlsKit;
using TELTATRO.SoundKit;

namespace TELTATRO.MimicMovieEditorKit
{
   public partial class AddSoundObjectDialog : AppKit.Dialog
   {
      #region Types

      /// <summary>
      /// The numeric values double as indices into mSoundLibrarySource: OnDialogInit adds "Sound
      /// Library" first (index 0, MySound) and "System Sounds" second (index 1, FactorySound), so
      /// that AddList order must stay in step with this enum.
      /// </summary>
      private enum SoundSourceType
      {
         MySound,
         FactorySound,
      }

      #endregion

      #region Constructors

      public AddSoundObjectDialog()
      {
         // The designer controls must exist before the recording panel's visibility is set from
         // the recorder check on the next lines.
         InitializeComponent();
         mCanRecord = InitializeRecorder();
         splitContainer2.Panel2.Visible = CanRecord;
         // The player is a shared instance that outlives the dialog, so Dispose removes this
         // handler again; removal works because a new delegate for the same method and target
         // compares equal.
         MoviePlayerKit.SoundPlayer.Shared.Finished += new Action(SharedSoundPlayerFinished);
         InitializeButtons();

         this.HelpSystemCSHID = "Add_Sound_to_Frame_Dialog";
      }

      /// <summary>
      /// Button images come from existing editor commands' images run through ExternalImageManager;
      /// the four recording images are cached in fields so OnUpdateUI can swap them as the recorder
      /// moves between idle, recording and paused.
      /// </summary>
      private void InitializeButtons()
      {
         mPlay.Image = AppKit.ExternalImageManager.Shared.GetTransparentImage(new SoundEditorApi.ViewPlayCommand().Image);
         mPlay.ImageAlign = ContentAlignment.MiddleCenter;

         mStop.Image = AppKit.ExternalImageManager.Shared.GetTransparentImage(new SoundEditorApi.ViewStopPlayingCommand().Image);
         mStop.ImageAlign = ContentAlignment.MiddleCenter;

         mRecordImage = AppKit.ExternalImageManager.Shared.GetTransparentImage(new MimicMdiEditorApi.FileNewRecordMovieCommand().Image);
         mStopRecordingImage = AppKit.ExternalImageManager.Shared.GetTransparentImage(new SoundEditorApi.ViewStopPlayingCommand().Image);
         mRecordStop.Image = this.mRecordImage;
         mRecordStop.ImageAlign = ContentAlignment.MiddleCenter;

         mPauseRecordingImage = AppKit.ExternalImageManager.Shared.GetTransparentImage(new SoundEditorApi.ViewPlayCommand().CheckedImage);
         mContinueRecordingImage = AppKit.ExternalImageManager.Shared.GetTransparentImage(new SoundEditorApi.EditRecordCommand().Image);

         mPause.Image = this.mPauseRecordingImage;
         mPause.ImageAlign = ContentAlignment.MiddleCenter;
      }

      #endregion

      #region Instance Variables

      #region mMovie

      /// <summary>
      /// Must be set before the dialog initializes outside preview mode, and before play, record or
      /// import, because those paths dereference Movie.SoundManager.
      /// </summary>
      public MimicProjectKit.MimicMovieFile Movie
      {
         get { return mMovie; }
         set { mMovie = value; }
      }

      private MimicProjectKit.MimicMovieFile mMovie;

      #endregion

      #region SelectedUrl

      /// <summary>
      /// Set by OnSelectedIndexChanged to the selected list item's Url, or null when there is none;
      /// a non-null value enables Play and OK in OnUpdateUI.
      /// </summary>
      public CoreKit.IUrl SelectedUrl
      {
         get { return mSelectedUrl; }
         set { mSelectedUrl = value; }
      }

      private CoreKit.IUrl mSelectedUrl;

      #endregion

      #region mRecorder

      private Dalretro.Audio.RecorderEx Recorder
      {
         get { return this.mRecorder; }
      }

      /// <summary>
      /// Owned by this dialog and disposed in Dispose.
      /// </summary>
      private readonly Dalretro.Audio.RecorderEx mRecorder = new Dalretro.Audio.RecorderEx();

      #endregion

      #region mCanRecord

      private bool CanRecord
      {
         get { return this.mCanRecord; }
      }

      /// <summary>
      /// Fixed at construction from InitializeRecorder; when false, the recording panel is hidden
      /// and the device combo is never filled.
      /// </summary>
      private readonly bool mCanRecord;
      #endregion

      #region mNewSoundFile

      private SoundFile NewSoundFile
      {
         get
         { return this.mNewSoundFile; }
         set
         { this.mNewSoundFile = value; }
      }

      /// <summary>
      /// Replaced on every recorder Open event and grown by OnRecorderData; it holds the captured
      /// audio that is saved when recording stops.
      /// </summary>
      private SoundFile mNewSoundFile;

      #endregion

      #region mFactorySoundList

      private CoreKit.UrlList FactorySoundList
      {
         get { return this.mFactorySoundList; }
      }

      /// <summary>
      /// Filled once in OnDialogInit with "system:" URLs and shown when the source combo is on
      /// System Sounds.
      /// </summary>
      private readonly CoreKit.UrlList mFactorySoundList = new CoreKit.UrlList();

      #endregion

      #region mMovieSoundList

      private CoreKit.UrlList MovieSoundList
      {
         get { return this.mMovieSoundList; }
      }

      /// <summary>
      /// Filled in OnDialogInit with "movie:" URLs and appended to after each import or recording.
      /// </summary>
      private readonly CoreKit.UrlList mMovieSoundList = new CoreKit.UrlList();

      #endregion

      private Image mRecordImage;
      private Image mStopRecordingImage;
      private Image mPauseRecordingImage;
      private Image mContinueRecordingImage;

      #endregion

      #region Dispose

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null) components.Dispose();
            mRecorder.Dispose();
            MoviePlayerKit.SoundPlayer.Shared.Finished -= new Action(SharedSoundPlayerFinished);
         }

         base.Dispose(disposing);
      }

      #endregion

      #region private void InitializeFactorySoundList()

      /// <summary>
      /// Each mp3 directly inside resources:Sounds/MoviePlayer (Flat, so subfolders are skipped)
      /// becomes a "system:" URL of its file name, e.g. "Chime.mp3" becomes "system:Chime.mp3"; the
      /// five fixed .snd entries are then added and the whole list is sorted.
      /// </summary>
      private void InitializeFactorySoundList()
      {
         CoreKit.Url moviePlayerUrl = new CoreKit.Url("resources:Sounds/MoviePlayer");

         foreach (CoreKit.Url url in CoreKit.FileSystem.Shared.CollectFiles(moviePlayerUrl, "*.mp3", CoreKit.FileTreeOperation.Flat))
         {
            CoreKit.Url factorySoundUrl = new CoreKit.Url("system:" + url.Name);
            FactorySoundList.Add(factorySoundUrl);
         }

         FactorySoundList.Add(new CoreKit.Url("system:System Asterix.snd"));
         FactorySoundList.Add(new CoreKit.Url("system:System Beep.snd"));
         FactorySoundList.Add(new CoreKit.Url("system:System Hand.snd"));
         FactorySoundList.Add(new CoreKit.Url("system:System Exclamation.snd"));
         FactorySoundList.Add(new CoreKit.Url("system:System Question.snd"));
         FactorySoundList.Sort();
      }

      #endregion

      #region private void InitializeMovieSoundList()

      /// <summary>
      /// Only sounds whose play URL resolves to an existing file are listed, so a sound with a
      /// missing or null play URL is left out of the library list.
      /// </summary>
      private void InitializeMovieSoundList()
      {
         foreach (MoviePlayerKit.Sound sound in mMovie.SoundManager.Sounds)
         {
            CoreKit.IUrl playUrl = sound.GetPlayUrl();
            if (playUrl != null && playUrl.DoesFileExist())
            {
               MovieSoundList.Add(new CoreKit.Url("movie:" + sound.Name));
            }
         }

         MovieSoundList.Sort();
      }

      #endregion

      #region private void LoadSoundList()

      /// <summary>
      /// Any source index other than MySound, including -1 for no selection, shows the factory
      /// list; each list item carries the Url itself with its Name as display text, which is what
      /// OnSelectedIndexChanged reads back.
      /// </summary>
      private void LoadSoundList()
      {
         ClearList(mSoundList);

         CoreKit.UrlList urlList = mSoundLibrarySource.SelectedIndex == (int)SoundSourceType.MySound ? this.MovieSoundList : this.FactorySoundList;
         foreach (CoreKit.Url url in urlList)
         {
            AddList(mSoundList, url, url.Name);
         }
      }

      #endregion

      #region private void SharedSoundPlayerFinished()
      /// <summary>
      /// Called when shared playback ends; the preview buttons are reset only while a sound is
      /// selected, matching the Play enablement rule in OnUpdateUI.
      /// </summary>
      private void SharedSoundPlayerFinished()
      {
         if (mSelectedUrl != null)
         {
            mStop.Enabled = false;
            mPlay.Enabled = true;
         }
      }
      #endregion
      #region Methods

      #region OnAcceptInput

      protected override void OnAcceptInput(EventArgs e)
      {
         base.OnAcceptInput(e);
      }

      #endregion

      #region OnClosed

      /// <summary>
      /// Stops the shared player so a preview does not keep playing after the dialog closes.
      /// </summary>
      protected override void OnClosed(EventArgs e)
      {
         MoviePlayerKit.SoundPlayer.Shared.Stop();
         base.OnClosed(e);
      }

      #endregion

      #region OnControlClicked

      /// <summary>
      /// Returns true for clicks it handles fully; the mStop branch has no early return, so a Stop
      /// click also reaches the later checks and base.OnControlClicked.
      /// </summary>
      protected override bool OnControlClicked(Control c)
      {
         if (c == this.mPlay)
         {
            if (mSelectedUrl != null)
            {
               // The selected "movie:" or "system:" URL is resolved by the movie's sound manager
               // to the location actually played.
               CoreKit.IUrl url = Movie.SoundManager.GetPlayUrl(mSelectedUrl);
               MoviePlayerKit.SoundPlayer.Shared.Play(url, UA);
               this.OnUpdateUI(mPlay);
            }
            return true;
         }

         if (c == this.mStop)
         {
            if (MoviePlayerKit.SoundPlayer.Shared.Stopped == false)
            {
               MoviePlayerKit.SoundPlayer.Shared.Stop();
               this.OnUpdateUI(mPlay);
            }

         }

         // Pause toggles: a paused recorder resumes via StartRecord, a running one pauses; in any
         // other state nothing changes, but the UI is still refreshed.
         if (c == this.mPause)
         {
            if (Recorder.State == Dalretro.Audio.DeviceState.Paused)
            {
               Recorder.StartRecord();
            }
            else if (Recorder.State == Dalretro.Audio.DeviceState.InProgress)
            {
               Recorder.PauseRecord();
            }
            this.OnUpdateUI(mPause);
            return true;
         }

         // Acts as Stop while recording or paused, and as Record otherwise; stopping prompts for a
         // name and imports the captured file only when the name dialog returns OK.
         if (c == this.mRecordStop)
         {
            if (Recorder.State == Dalretro.Audio.DeviceState.InProgress || Recorder.State == Dalretro.Audio.DeviceState.Paused)
            {
               Recorder.StopRecord();

               using (PromptForNameDialog dialog = new PromptForNameDialog())
               {
                  dialog.SoundManager = Movie.SoundManager;
                  DialogResult result = dialog.Run(this);
                  if (result == DialogResult.OK)
                  {
                     byte[] data = null;

                     CoreKit.IUrl url = dialog.FileName;

                     // The inner catch retries once with a wav extension after the first save
                     // fails; the outer catch handles a failure of that retry, reporting it and
                     // leaving the dialog open with the recorder already stopped.
                     try
                     {
                        try
                        {
                           using (MemoryStream memStream = NewSoundFile.SaveToMemory(url))
                           {
                              data = new byte[memStream.Length];
                              memStream.Read(data, 0, (int)memStream.Length);
                           }
                        }
                        catch
                        {
                           //force mp3 encoding fail and change the extension to wav
                           url = url.ToExtension("wav");

                           using (MemoryStream memStream = NewSoundFile.SaveToMemory(url))
                           {
                              data = new byte[memStream.Length];
                              memStream.Read(data, 0, (int)memStream.Length);
                           }
                        }
                     }
                     catch
                     {
                        UA.ReportException("The recorded sound could not be saved.");
                        return true;
                     }

                     // The change carries the saved bytes and the final URL, which has a wav
                     // extension if the retry was used.
                     ImportSoundFileEditorChange change = new ImportSoundFileEditorChange(data, url);

                     AppKit.Operation op = FindCallerEditor().StartOperation("Record New Sound");
                     op.AddChange(change);
                     op.TryRunWithUI();

                     // MovieSoundList is not re-sorted here, so the new entry stays last; after
                     // switching to the library source and reloading, Items.Count - 1 selects
                     // exactly this new sound.
                     MovieSoundList.Add(new CoreKit.Url("movie:" + url.Name));

                     mSoundLibrarySource.SelectedIndex = 0;
                     this.LoadSoundList();
                     this.SelectItemAt(mSoundList, mSoundList.Items.Count - 1);
                  }
               }
            }
            else
            {
               // Combo index 0 is the "Select recording device" placeholder and index 1 holds
               // device ID -1, so the ID is index - 2; for example, index 3 records from device 1,
               // and index 0 never starts recording.
               int index = mAudioInput.SelectedIndex;
               if (index > 0)
               { 
                  int recorderID = index - 2;
                  Recorder.RecorderID = recorderID;
                  Recorder.StartRecord();
               }
               
            }
            OnUpdateUI(mRecordStop);
            return true;

         }

         // The "AddSound" file-dialog state is restored before showing and stored afterwards, even
         // when the user cancels.
         if (c == this.mImport)
         {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
               dialog.RestoreDirectory = true;
               AddFilterExtensionList(dialog, "Sound Files", "wav;mp3");

               RestoreNamedFileDialog(dialog, "AddSound");
               DialogResult result = dialog.ShowDialog(this);
               StoreNamedFileDialog(dialog, "AddSound");

               if (result != DialogResult.OK)
               {
                  return true;
               }

               CoreKit.IUrl srcUrl = new CoreKit.Url(dialog.FileName);
               CoreKit.IUrl dstUrl = new CoreKit.Url(dialog.FileName);
               // On a name clash the user picks a new name; Cancel aborts the import. The change
               // receives the original file path first and the possibly renamed URL second, and
               // the list entry uses the renamed URL's Name.
               if (Movie.SoundManager.FindSound(srcUrl.Name) != null)
               {
                  srcUrl = PromptForNewName(srcUrl);
                  if (srcUrl == null)
                  {
                     return true;
                  }
               }

               AppKit.Operation op = FindCallerEditor().StartOperation("Import Sound");
               ImportSoundFileEditorChange change = new ImportSoundFileEditorChange(dstUrl, srcUrl);
               op.AddChange(change);
               op.TryRunWithUI();

               MovieSoundList.Add(new CoreKit.Url("movie:" + srcUrl.Name));

               mSoundLibrarySource.SelectedIndex = 0;
               this.LoadSoundList();
               this.SelectItemAt(mSoundList, mSoundList.Items.Count - 1);

            }
            return true;
         }

         return base.OnControlClicked(c);
      }

      #endregion

      #region OnDialogInit

      /// <summary>
      /// Sets up the source combo, the sound list and the device combo, then disables all four
      /// action buttons until OnUpdateUI enables them from the current state.
      /// </summary>
      protected override void OnDialogInit(EventArgs e)
      {
         base.OnDialogInit(e);
         
         splitContainer2.IsSplitterFixed = true;

         // In preview mode both URL lists stay empty, so the sound list shows nothing.
         if (PreviewMode == false)
         {
            InitializeFactorySoundList();
            InitializeMovieSoundList();
         }

         ClearList(mSoundLibrarySource);
         AddList(mSoundLibrarySource, "Sound Library");
         AddList(mSoundLibrarySource, "System Sounds");
         mSoundLibrarySource.SelectedIndex = (int)SoundSourceType.MySound;
         mSoundList.SelectionMode = SelectionMode.One;

         mSoundList.DoubleClick +=new EventHandler(mSoundList_DoubleClick);

         this.LoadSoundList();
         if (CanRecord == true)
         {
            // The loop runs from -1 to recorderCount - 1, so the combo holds recorderCount + 2
            // entries including the placeholder; a device whose name matches the saved one maps to
            // deviceID + 2, e.g. with two devices, a match on device 0 selects index 2.
            int recorderCount = Dalretro.Audio.RecorderEx.RecorderCount;
            string savedMicrophoneName;
            int savedMicrophoneIndex = 0;
            
            // The registry default is null, so when nothing has been saved no device name matches
            // and the placeholder at index 0 stays selected.
            using(CoreKit.Registry captureRegistry = new CoreKit.Registry(CoreKit.Registry.Shared, "Capture"))
               savedMicrophoneName = captureRegistry.GetString("AudioInput", null);
            
            ClearList(mAudioInput);
            AddList(mAudioInput, "Select recording device");
            if (recorderCount > 0)
            {
               for (int deviceID = -1; deviceID < recorderCount; deviceID++)
               {
                  AddList(mAudioInput, Dalretro.Audio.RecorderEx.GetRecorderName(deviceID));
                  if (Dalretro.Audio.RecorderEx.GetRecorderName(deviceID) == savedMicrophoneName)
                     savedMicrophoneIndex = deviceID + 2;
               }
            }
            // Keeps the selection inside the combo's recorderCount + 2 entries and falls back to
            // the placeholder otherwise.
            if (savedMicrophoneIndex >= 0 && savedMicrophoneIndex < recorderCount + 2)
               SelectItemAt(mAudioInput, savedMicrophoneIndex);
            else
               SelectItemAt(mAudioInput, 0);

            ResizeWidthForAudioInputComboBox();
            
         }

         this.mPlay.Enabled = false;
         this.mStop.Enabled = false;
         this.mRecordStop.Enabled = false;
         this.mPause.Enabled = false;
      }

      /// <summary>
      /// Restarts the preview: any playing sound is stopped, then the same path as the Play button
      /// runs.
      /// </summary>
      private void mSoundList_DoubleClick(object sender, EventArgs e)
      {
         if (MoviePlayerKit.SoundPlayer.Shared.Stopped == false)
            MoviePlayerKit.SoundPlayer.Shared.Stop();
         OnControlClicked(this.mPlay);
      }
      #endregion

      #region OnDialogVisible

      protected override void OnDialogVisible(EventArgs e)
      {
         base.OnDialogVisible(e);
      }

      #endregion

      #region OnSelectedIndexChanged

      /// <summary>
      /// Selecting in the sound list returns before the base call; changing the source rebuilds the
      /// list; changing the input device stores the selected text, the placeholder included, under
      /// Capture/AudioInput so OnDialogInit can reselect it next time.
      /// </summary>
      protected override void OnSelectedIndexChanged(Control c)
      {
         if (c == mSoundList)
         {
            mSelectedUrl = null;
            CoreKit.Url url = GetControl(mSoundList) as CoreKit.Url;

            if (url != null)
            {
               mSelectedUrl = url;
            }
            return;
         }
         else if (c == mSoundLibrarySource)
         {
            this.LoadSoundList();
         }

         else if (c == mAudioInput)
         {
            using (CoreKit.Registry captureRegistry = new CoreKit.Registry(CoreKit.Registry.Shared, "Capture"))
               captureRegistry.Set("AudioInput", mAudioInput.Text);
         }

         base.OnSelectedIndexChanged(c);
      }

      #endregion

      #region OnUpdateUI

      /// <summary>
      /// While a preview is playing, Play and Stop are both enabled; otherwise a selection enables
      /// only Play; with no selection and no playback, both keep their current state. In the Paused
      /// branch OK is not touched, so it keeps the disabled value set while recording.
      /// </summary>
      protected override void OnUpdateUI(Control c)
      {
         base.OnUpdateUI(c);

         if (MoviePlayerKit.SoundPlayer.Shared.Stopped == false)
         {
            mPlay.Enabled = true;
            mStop.Enabled = true;

         }
         else if (mSelectedUrl != null)
         {
            mPlay.Enabled = true;
            mStop.Enabled = false;
         }
         if (Recorder.State == Dalretro.Audio.DeviceState.InProgress)
         {
            mAudioInput.Enabled = false;
            mRecordStop.Image = this.mStopRecordingImage;
            mRecordStop.Enabled = true;
            mToolTip.SetToolTip(mRecordStop, "Stop recording.");
            mPause.Image = this.mPauseRecordingImage;
            mPause.Enabled = true;
            this.mToolTip.SetToolTip(this.mPause, "Pause recording.");
            this.mOK.Enabled = false;
         }
         else if (Recorder.State == Dalretro.Audio.DeviceState.Paused)
         {
            mAudioInput.Enabled = false;
            mRecordStop.Image = this.mStopRecordingImage;
            mRecordStop.Enabled = true;
            mToolTip.SetToolTip(this.mRecordStop, "Stop recording.");
            mPause.Image = this.mContinueRecordingImage;
            this.mToolTip.SetToolTip(this.mPause, "Resume recording.");
            mPause.Enabled = true;
         }
         else
         {
            mAudioInput.Enabled = true;
            mRecordStop.Image = this.mRecordImage;
            // Recording can start only when a real device, not the placeholder at index 0, is
            // selected.
            mRecordStop.Enabled = (mAudioInput.SelectedIndex > 0);
            this.mToolTip.SetToolTip(this.mRecordStop, "Record a new sound and save it to the movie sound library.");
            mPause.Image = this.mPauseRecordingImage;
            mPause.Enabled = false;
            mOK.Enabled = SelectedUrl != null;
         }

      }

      #endregion

      #region private void InitializeRecorder()

      /// <summary>
      /// Looks for format tag 1 among the compression manager's tags, then for a 44100 Hz, 16-bit,
      /// two-channel format under it; it returns false when there are no tags, the tag is absent,
      /// no formats exist or none match. Every format handle except the chosen one is freed with
      /// FreeHGlobal, so only the handle passed to Recorder.Format stays allocated, and event
      /// handlers are attached only on success.
      /// </summary>
      private bool InitializeRecorder()
      {
         Dalretro.Audio.FormatTagDetails[] details = Dalretro.Audio.AudioCompressionManager.GetFormatTagList();
         if (details.Length <= 0)
         {
            return false;
         }

         int formatTag = int.MinValue;
         for (int index = 0; index < details.Length; index++)
         {
            Dalretro.Audio.FormatTagDetails detail = details[index];
            if (detail.FormatTag == 1)
            {
               formatTag = detail.FormatTag;
            }
         }

         if (formatTag == int.MinValue)
         {
            return false;
         }

         Dalretro.Audio.FormatDetails[] formats = Dalretro.Audio.AudioCompressionManager.GetFormatList(formatTag);
         if (formats.Length <= 0)
         {
            return false;
         }

         IntPtr handle = IntPtr.Zero;
         for (int index = 0; index < formats.Length; index++)
         {
            IntPtr h = formats[index].FormatHandle;
            Dalretro.Audio.WaveFormat wf = Dalretro.Audio.AudioCompressionManager.GetWaveFormat(h);
            if (wf.nSamplesPerSec == 44100 && wf.wBitsPerSample == 16 && wf.nChannels == 2)
            {
               handle = h;
               break;
            }
         }

         for (int index = 0; index < formats.Length; index++)
         {
            IntPtr h = formats[index].FormatHandle;
            if (h != IntPtr.Zero && h != handle)
            {
               System.Runtime.InteropServices.Marshal.FreeHGlobal(h);
            }
         }

         if (handle == IntPtr.Zero)
         {
            return false;
         }

         Recorder.Format = handle;
         Recorder.Open += new EventHandler(OnRecorderOpen);
         Recorder.Data += new Dalretro.Audio.RecorderEx.DataEventHandler(OnRecorderData);
         return true;
      }

      #endregion

      #region private void OnRecorderOpen(object, EventArgs)

      /// <summary>
      /// Each recording session starts a fresh, empty sound file in the recorder's current format;
      /// OnRecorderData depends on this having run, since NewSoundFile is otherwise the previous
      /// file or null.
      /// </summary>
      private void OnRecorderOpen(object sender, EventArgs e)
      {
         // ok lets create a new file
         FmtBlock fmtBlock = new FmtBlock();
         fmtBlock.ReadFromFormatBytes(Recorder.FormatBytes());
         NewSoundFile = new SoundFile(new WaveFile(fmtBlock));
      }

      #endregion

      #region private void OnRecorderData(object, Dalretro.Audio.DataEventArgs)


      /// <summary>
      /// Each captured buffer is wrapped in a WaveFile with a clone of the main file's format block
      /// and inserted at the current frame count, which appends it to the end of the recording.
      /// </summary>
      private void OnRecorderData(object sender, Dalretro.Audio.DataEventArgs e)
      {
         SoundFile mainFile = NewSoundFile;
         byte[] buffer = e.Data;

         // not exactly perfomant to make a waveFile each time we do a write
         WaveFile w = new WaveFile(mainFile.WaveFile.FormatBlock.Clone(), buffer);
         SoundFile sf = new SoundFile(w);
         mainFile.Insert(mainFile.WaveFile.NumFrames, sf);
         // The level meter receives data recalculated for its client width in pixels, so resizing
         // the meter changes how many values are produced per buffer.
         short[] data = Dalretro.Audio.AudioCompressionManager.RecalculateData(Recorder.Format, buffer,
            mSoundLevelMeter.ClientRectangle.Width);
         mSoundLevelMeter.Data = data;
      }

      #endregion

      #region private Url PromptForNewName(Url)

      /// <summary>
      /// Returns null only on Cancel; any other result builds a URL from the entered name, which is
      /// prefilled with the source file's name.
      /// </summary>
      private CoreKit.IUrl PromptForNewName(CoreKit.IUrl srcurl)
      {
         using (PromptForNewNameDialog dialog = new PromptForNewNameDialog())
         {
            dialog.SoundManager = Movie.SoundManager;
            dialog.SourceUrl = srcurl;
            dialog.EnteredName = srcurl.Name;
            DialogResult result = dialog.Run(this);
            if (result == DialogResult.Cancel)
            {
               return null;
            }
            return new CoreKit.Url(dialog.EnteredName);
         }
      }

      #endregion

      #region private void ResizeWidthForAudioInputComboBox

      /// <summary>
      /// The drop-down width becomes the larger of the combo's width and the widest item measured
      /// in its font, truncated to int; for example, a 140-pixel combo whose longest device name
      /// measures 190.6 pixels gets a 190-pixel drop-down.
      /// </summary>
      private void ResizeWidthForAudioInputComboBox()
      {
         int dropDrownWidth = mAudioInput.Size.Width;
         int width = 0;         

         using (Graphics g = mAudioInput.CreateGraphics())
         {
            foreach (AppKit.DialogItem item in mAudioInput.Items)
            {
               width = (int)g.MeasureString(item.ToString(), mAudioInput.Font).Width;
               dropDrownWidth = (width > dropDrownWidth) ? width : dropDrownWidth;
            }
         }

         mAudioInput.DropDownWidth = dropDrownWidth;
      }
      #endregion


      #endregion
   }
}
