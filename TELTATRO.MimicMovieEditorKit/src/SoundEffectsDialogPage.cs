/*
 * Lets the user choose, preview, edit, record or import the audio for a movie node, and set its
 * enable, loop and stop-previous flags. Controls named sync_nattribute_ are written with
 * SetControl and then committed with RunOperation. Changes to the movie's sound library go through
 * an Operation started on the caller editor, after which SetSoundList rebuilds the list of
 * "movie:" entries. OnControlClicked routes each button to a helper, and OnUpdateUI enables
 * buttons from the current selection and the state of the shared SoundPlayer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.SoundEditorApi;
using TELTATRO.SoundEditorKit;
using TELTATRO.SoundKit;
using SoundPlayer = TELTATRO.MoviePlayerKit.SoundPlayer;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.MimicMovieEditorKit
{
	public class SoundEffectsDialogPage : TELTATRO.AppKit.Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// The three sync_nattribute_ check boxes have ThreeState set, so each can also show an
		/// indeterminate state.
		/// </summary>
		private System.Windows.Forms.CheckBox sync_nattribute_EnableSoundEffect;
		private System.Windows.Forms.ComboBox sync_nattribute_SoundEffect;
		private System.Windows.Forms.Button mImport;
		private System.Windows.Forms.Button mLibrary;
		private System.Windows.Forms.Button mPlay;
		private System.Windows.Forms.Button mStop;
		private System.Windows.Forms.Button mSystem;
		private System.Windows.Forms.CheckBox sync_nattribute_StopPreviousSound;
		private System.Windows.Forms.Button mEdit;
		private System.Windows.Forms.Button mRecord;
		private System.Windows.Forms.GroupBox mSettings;
		private System.Windows.Forms.CheckBox sync_nattribute_LoopSoundEffect;

		#region Components
		/// <summary>
		/// The designer container is released only when disposing is true, not when called from a
		/// finalizer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Every control except the enable check box is placed inside the mSettings group box,
		/// which lets OnUpdateUI disable them all at once through mSettings.
		/// </summary>
		private void InitializeComponent()
		{
			label1 = new System.Windows.Forms.Label();
			sync_nattribute_EnableSoundEffect = new System.Windows.Forms.CheckBox();
			sync_nattribute_SoundEffect = new System.Windows.Forms.ComboBox();
			mImport = new System.Windows.Forms.Button();
			mLibrary = new System.Windows.Forms.Button();
			mPlay = new System.Windows.Forms.Button();
			mStop = new System.Windows.Forms.Button();
			mSystem = new System.Windows.Forms.Button();
			sync_nattribute_StopPreviousSound = new System.Windows.Forms.CheckBox();
			mEdit = new System.Windows.Forms.Button();
			mRecord = new System.Windows.Forms.Button();
			mSettings = new System.Windows.Forms.GroupBox();
			sync_nattribute_LoopSoundEffect = new System.Windows.Forms.CheckBox();
			mSettings.SuspendLayout();
			SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(30, 40);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(37, 13);
			label1.TabIndex = 0;
			label1.Text = "Audio:";
			// 
			// sync_nattribute_EnableSoundEffect
			// 
			sync_nattribute_EnableSoundEffect.AutoSize = true;
			sync_nattribute_EnableSoundEffect.ThreeState = true;
			sync_nattribute_EnableSoundEffect.Location = new System.Drawing.Point(12, 12);
			sync_nattribute_EnableSoundEffect.Name = "sync_nattribute_EnableSoundEffect";
			sync_nattribute_EnableSoundEffect.Size = new System.Drawing.Size(89, 17);
			sync_nattribute_EnableSoundEffect.TabIndex = 0;
			sync_nattribute_EnableSoundEffect.Text = "Enable Audio";
			sync_nattribute_EnableSoundEffect.UseVisualStyleBackColor = true;
			// 
			// sync_nattribute_SoundEffect
			// 
			sync_nattribute_SoundEffect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			sync_nattribute_SoundEffect.FormattingEnabled = true;
			sync_nattribute_SoundEffect.Location = new System.Drawing.Point(108, 37);
			sync_nattribute_SoundEffect.Name = "sync_nattribute_SoundEffect";
			sync_nattribute_SoundEffect.Size = new System.Drawing.Size(370, 21);
			sync_nattribute_SoundEffect.TabIndex = 1;
			// 
			// mImport
			// 
			mImport.Location = new System.Drawing.Point(108, 177);
			mImport.Name = "mImport";
			mImport.Size = new System.Drawing.Size(182, 26);
			mImport.TabIndex = 7;
			mImport.Text = "Import Into Sound Library...";
			mImport.UseVisualStyleBackColor = true;
			// 
			// mLibrary
			// 
			mLibrary.Location = new System.Drawing.Point(108, 146);
			mLibrary.Name = "mLibrary";
			mLibrary.Size = new System.Drawing.Size(182, 26);
			mLibrary.TabIndex = 6;
			mLibrary.Text = "Pick From Movie Sound Library...";
			mLibrary.UseVisualStyleBackColor = true;
			// 
			// mPlay
			// 
			mPlay.Location = new System.Drawing.Point(108, 64);
			mPlay.Name = "mPlay";
			mPlay.Size = new System.Drawing.Size(32, 26);
			mPlay.TabIndex = 2;
			mPlay.UseVisualStyleBackColor = true;
			// 
			// mStop
			// 
			mStop.Location = new System.Drawing.Point(146, 64);
			mStop.Name = "mStop";
			mStop.Size = new System.Drawing.Size(32, 26);
			mStop.TabIndex = 3;
			mStop.UseVisualStyleBackColor = true;
			// 
			// mSystem
			// 
			mSystem.Location = new System.Drawing.Point(108, 115);
			mSystem.Name = "mSystem";
			mSystem.Size = new System.Drawing.Size(182, 26);
			mSystem.TabIndex = 5;
			mSystem.Text = "Pick Built-In Sound...";
			mSystem.UseVisualStyleBackColor = true;
			// 
			// sync_nattribute_StopPreviousSound
			// 
			sync_nattribute_StopPreviousSound.AutoSize = true;
			sync_nattribute_StopPreviousSound.ThreeState = true;
			sync_nattribute_StopPreviousSound.Location = new System.Drawing.Point(33, 270);
			sync_nattribute_StopPreviousSound.Name = "sync_nattribute_StopPreviousSound";
			sync_nattribute_StopPreviousSound.Size = new System.Drawing.Size(170, 17);
			sync_nattribute_StopPreviousSound.TabIndex = 10;
			sync_nattribute_StopPreviousSound.Text = "Stop Sound of Previous Frame";
			sync_nattribute_StopPreviousSound.UseVisualStyleBackColor = true;
			// 
			// mEdit
			// 
			mEdit.Location = new System.Drawing.Point(184, 64);
			mEdit.Name = "mEdit";
			mEdit.Size = new System.Drawing.Size(64, 26);
			mEdit.TabIndex = 4;
			mEdit.Text = "Edit...";
			mEdit.UseVisualStyleBackColor = true;
			// 
			// mRecord
			// 
			mRecord.Location = new System.Drawing.Point(108, 209);
			mRecord.Name = "mRecord";
			mRecord.Size = new System.Drawing.Size(182, 26);
			mRecord.TabIndex = 8;
			mRecord.Text = "Record a New Audio Clip...";
			mRecord.UseVisualStyleBackColor = true;
			// 
			// mSettings
			// 
			mSettings.Controls.Add(sync_nattribute_LoopSoundEffect);
			mSettings.Controls.Add(sync_nattribute_SoundEffect);
			mSettings.Controls.Add(mRecord);
			mSettings.Controls.Add(label1);
			mSettings.Controls.Add(mEdit);
			mSettings.Controls.Add(mImport);
			mSettings.Controls.Add(sync_nattribute_StopPreviousSound);
			mSettings.Controls.Add(mLibrary);
			mSettings.Controls.Add(mSystem);
			mSettings.Controls.Add(mPlay);
			mSettings.Controls.Add(mStop);
			mSettings.Location = new System.Drawing.Point(12, 44);
			mSettings.Name = "mSettings";
			mSettings.Size = new System.Drawing.Size(496, 303);
			mSettings.TabIndex = 1;
			mSettings.TabStop = false;
			mSettings.Text = "Settings";
			// 
			// sync_nattribute_LoopSoundEffect
			// 
			sync_nattribute_LoopSoundEffect.AutoSize = true;
			sync_nattribute_LoopSoundEffect.ThreeState = true;
			sync_nattribute_LoopSoundEffect.Location = new System.Drawing.Point(33, 247);
			sync_nattribute_LoopSoundEffect.Name = "sync_nattribute_LoopSoundEffect";
			sync_nattribute_LoopSoundEffect.Size = new System.Drawing.Size(84, 17);
			sync_nattribute_LoopSoundEffect.TabIndex = 9;
			sync_nattribute_LoopSoundEffect.Text = "Loop Sound";
			sync_nattribute_LoopSoundEffect.UseVisualStyleBackColor = true;
			// 
			// SoundEffectsDialogPage
			// 
			ClientSize = new System.Drawing.Size(553, 394);
			Controls.Add(mSettings);
			Controls.Add(sync_nattribute_EnableSoundEffect);
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(532, 400);
			Name = "SoundEffectsDialogPage";
			SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			Text = "Audio";
			mSettings.ResumeLayout(false);
			mSettings.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
		
		public MimicMovieFile Movie { get { return MovieEditor.Movie; } }
		/// <summary>
		/// The cast throws InvalidCastException if the caller editor is not a MimicMovieEditor.
		/// </summary>
		public MimicMovieEditor MovieEditor { get { return (MimicMovieEditor) FindCallerEditor(); } }
		
		/// <summary>
		/// Allows a host to relabel the enable check box.
		/// </summary>
		public string EnableSoundText {
			get { return sync_nattribute_EnableSoundEffect.Text; }
			set { sync_nattribute_EnableSoundEffect.Text = value; }
		}
		
		public SoundEffectsDialogPage() : base()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Playback is stopped first, then the selected sound is looked up by the name of its URL.
		/// MP3 files are loaded from the sound's play URL and need a codec; every other extension
		/// is built from the in-memory sound data. If the editor is not cancelled, the edited file
		/// is saved to bytes and applied as an "Edit Sound" operation.
		/// </summary>
		protected void EditSound()
		{
			// stop
			SoundPlayer.Shared.Stop();
			
			// sound being edited
			Url soundUrl = new Url(sync_nattribute_SoundEffect.Text);
			TELTATRO.MoviePlayerKit.Sound sound = Movie.SoundManager.FindSound(soundUrl.Name);
			
			// load sound
			SoundFile soundfile = null;
			if ( soundUrl.HasExtensionIn("mp3") ) {
				// allow MP3
				if ( SoundFile.Mp3CodecMissing ) {
					UA.ConfirmOK("An MP3 codec is needed to edit this sound.");
					return;
				}
				soundfile = new SoundFile();
				soundfile.Load(sound.GetPlayUrl());
			}
			if ( soundfile == null ) {
				soundfile = new SoundFile(sound.ToMemorySound().SoundData);
			}
			// The Tag carries the loaded file to the editor together with the URL.
			soundUrl.Tag = soundfile;

			// edit in sound editor
			using ( SoundEditor ed = new SoundEditor() ) {
				DialogResult rc = Application.Shared.RunModalEditor(ed, soundUrl);
				if ( rc == DialogResult.Cancel ) {
					return;
				}
				using ( System.IO.Stream stream = soundfile.SaveToMemory(soundUrl) ) {
					byte[] mem = new byte[stream.Length];
					stream.Read(mem, 0, (int) stream.Length);
					EditSoundEditorChange change = new EditSoundEditorChange(mem, soundUrl);
					Operation op = FindCallerEditor().StartOperation("Edit Sound");
					op.AddChange(change);
					op.TryRunWithUI();
				}
			}
		}
		
		/// <summary>
		/// Picks the first free name by counting up. For example, if AudioClip1.mp3 and
		/// AudioClip2.mp3 already exist, the loop stops at AudioClip3.mp3 and offers "AudioClip3"
		/// to the recording dialog. The extension is wav when the MP3 codec is missing.
		/// </summary>
		protected void RecordSound()
		{
			// find recorded sound name
			byte[] mem = null;
			int i = 1;
			string pat = "AudioClip";
			string ext = SoundFile.Mp3CodecMissing ? "wav" : "mp3";
			string filename = string.Format("{0}{1}.{2}", pat, i, ext);
			while ( Movie.SoundManager.FindSound(filename) != null ) {
				i++;
				filename = string.Format("{0}{1}.{2}", pat, i, ext);
			}
			string soundname = string.Format("{0}{1}", pat, i);
			IUrl soundUrl = new Url(filename);
			
			// get media
			using ( RecordingDialog dlg = new RecordingDialog() ) {
				dlg.NewSound = true;
				dlg.NeedsFileName = true;
				dlg.FileName = soundname;
				DialogResult rc = dlg.Run(this);
				if ( rc == DialogResult.Cancel || dlg.SoundFile == null ) {
					return;
				}
				// prevent name clash
				filename = string.Format("{0}.{1}", dlg.SoundName, ext);
				soundUrl = new Url(filename);
				if ( Movie.SoundManager.FindSound(soundUrl.Name) != null ) {
					soundUrl = PromptForNewName(soundUrl);
					if ( soundUrl == null ) {
						return;
					}
				}
				// save
				SoundFile soundfile = dlg.SoundFile;
				using ( System.IO.Stream stream = soundfile.SaveToMemory(soundUrl) ) {
					mem = new byte[stream.Length];
					stream.Read(mem, 0, (int) stream.Length);
				}
			}
			
			// do it
			ImportSoundFileEditorChange change = new ImportSoundFileEditorChange(mem, soundUrl);
			Operation op = FindCallerEditor().StartOperation("Record New Sound");
			op.AddChange(change);
			op.TryRunWithUI();
			// The list is rebuilt before the new "movie:" entry is selected, so the entry is
			// already present.
			SetSoundList();
			
			// use it
			Url movieSoundUrl = new Url("movie:" + soundUrl.Name);
			SetControl(sync_nattribute_EnableSoundEffect, "true");
			RunOperation(sync_nattribute_EnableSoundEffect);
			SetControl(sync_nattribute_SoundEffect, movieSoundUrl.ToString());
			RunOperation(sync_nattribute_SoundEffect);
			OnUpdateUI(sync_nattribute_SoundEffect);
		}

		/// <summary>
		/// The filter becomes "Sound Files (*.mp3;*.wav)|*.mp3;*.wav", and the last folder is
		/// restored and stored under the key "SelectSoundFile".
		/// </summary>
		protected void ImportSound()
		{
			using ( OpenFileDialog dlg = new OpenFileDialog() ) {
				string filterName = "Sound Files";
				string filterPattern = "*.mp3;*.wav";
				dlg.RestoreDirectory = true;
				dlg.Filter = "";
				dlg.Filter += string.Format("{0} ({1})|{1}", filterName, filterPattern, filterPattern);
				RestoreFileDialog(dlg, "SelectSoundFile");
				DialogResult rc = dlg.ShowDialog(this);
				StoreFileDialog(dlg, "SelectSoundFile");
				if ( rc != DialogResult.OK ) {
					return;
				}
				IUrl soundUrl = new Url(dlg.FileName);
				// sourceUrl keeps the file on disk as the source; soundUrl may be replaced by a new
				// name for the copy stored in the library.
				IUrl sourceUrl = new Url(dlg.FileName);
				if ( Movie.SoundManager.FindSound(soundUrl.Name) != null ) {
					soundUrl = PromptForNewName(soundUrl);
					if ( soundUrl == null ) {
						return;
					}
				}
				ImportSoundFileEditorChange change = new ImportSoundFileEditorChange(sourceUrl, soundUrl);
				Operation op = FindCallerEditor().StartOperation("Import Sound");
				op.AddChange(change);
				op.TryRunWithUI();
				SetSoundList();
				Url movieSoundUrl = new Url("movie:" + soundUrl.Name);
				SetControl(sync_nattribute_EnableSoundEffect, "true");
				RunOperation(sync_nattribute_EnableSoundEffect);
				SetControl(sync_nattribute_SoundEffect, movieSoundUrl.ToString());
				RunOperation(sync_nattribute_SoundEffect);
				OnUpdateUI(sync_nattribute_SoundEffect);
			}
		}

		/// <summary>
		/// The current sound is preselected only if it comes from the movie library.
		/// </summary>
		protected void ManageSounds()
		{
			using ( ManageSoundsDialog dlg = new ManageSoundsDialog() ) {
				if ( sync_nattribute_SoundEffect.Text.StartsWith("movie:") ) {
					dlg.SelectedUrl = new Url(sync_nattribute_SoundEffect.Text);
				}
				dlg.Movie = Movie;
				DialogResult rc = dlg.Run(this);
				// The list is rebuilt before the result is checked, so it is refreshed even when
				// the dialog is not accepted with OK.
				SetSoundList();
				if ( rc != DialogResult.OK ) {
					return;
				}
				if ( dlg.SelectedUrl != null ) {
					SetControl(sync_nattribute_EnableSoundEffect, "true");
					RunOperation(sync_nattribute_EnableSoundEffect);
					SetControl(sync_nattribute_SoundEffect, dlg.SelectedUrl.ToString());
					RunOperation(sync_nattribute_SoundEffect);
				}
			}
		}

		protected override void OnAcceptInput(System.EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		/// <summary>
		/// Stops any preview so it does not keep playing after the page closes.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			SoundPlayer.Shared.Stop();
			base.OnClosed(e);
		}

		/// <summary>
		/// Returns true for every button this page handles; any other control is passed to the base
		/// class.
		/// </summary>
		protected override bool OnControlClicked(System.Windows.Forms.Control c)
		{
			if ( c == mSystem ) {
				using ( PickSystemSoundDialog dlg = new PickSystemSoundDialog() ) {
					DialogResult rc = dlg.Run(this);
					if ( rc == DialogResult.Cancel ) {
						return true;
					}
					// A built-in sound is stored as the URL the dialog returns, not as a "movie:"
					// entry, so the sound list is not rebuilt.
					SetControl(sync_nattribute_EnableSoundEffect, "true");
					RunOperation(sync_nattribute_EnableSoundEffect);
					SetControl(sync_nattribute_SoundEffect, dlg.EnteredUrl.ToString());
					RunOperation(sync_nattribute_SoundEffect);
					return true;
				}
			} else if ( c == mImport ) {
				ImportSound();
				return true;
			} else if ( c == mLibrary ) {
				ManageSounds();
				return true;
			} else if ( c == mRecord ) {
				RecordSound();
				return true;
			} else if ( c == mEdit ) {
				EditSound();
				return true;
			} else if ( c == mPlay ) {
				// The Play button resolves the sound through the sound manager and passes the loop
				// flag. It then calls OnUpdateUI so the Stop button follows the new player state.
				IUrl soundUrl = new Url(GetControlString(sync_nattribute_SoundEffect));
				IUrl playUrl = Movie.SoundManager.GetPlayUrl(soundUrl);
				SoundPlayer.Shared.Play(playUrl, sync_nattribute_LoopSoundEffect.Checked, UA);
				OnUpdateUI(mPlay);
				return true;
			} else if ( c == mStop ) {
				SoundPlayer.Shared.Stop();
				OnUpdateUI(mPlay);
				return true;
			} else {
				return base.OnControlClicked(c);
			}
		}
		
		/// <summary>
		/// In preview mode, the library and images are not set up at all.
		/// </summary>
		protected override void OnDialogInit(System.EventArgs e)
		{
			base.OnDialogInit(e);
			
			if ( PreviewMode ) {
				return;
			}
			
			SetSoundList();
			
			string tag = RootDialog.PropertyBag.GetString(new PropertyPath("prop", "tag"));
			// "Stop Sound of Previous Frame" is shown only when the root dialog's prop/tag equals
			// "Frame", ignoring case.
			bool ifFrame = Value.EqualNoCaseStringValue(tag, "Frame");
			sync_nattribute_StopPreviousSound.Visible = ifFrame;
			
			// The Play and Stop images come from the sound editor's commands.
			Image playImage = new TELTATRO.SoundEditorApi.ViewPlayCommand().Image;
			mPlay.Image = ExternalImageManager.Shared.GetTransparentImage(playImage);
			mPlay.ImageAlign = ContentAlignment.MiddleCenter;
			Image stopImage = new TELTATRO.SoundEditorApi.ViewStopPlayingCommand().Image;
			mStop.Image = ExternalImageManager.Shared.GetTransparentImage(stopImage);
			mStop.ImageAlign = ContentAlignment.MiddleCenter;
		}
		
		/// <summary>
		/// Any "movie:" selection whose sound is no longer in the library is cleared, for example a
		/// deleted "movie:AudioClip3.mp3". Non-movie values such as built-in sounds are kept.
		/// </summary>
		private void SetSoundList()
		{
			ClearList(sync_nattribute_SoundEffect);
			bool found = false;
			string cur = GetControlString(sync_nattribute_SoundEffect);
			string j;
			foreach ( TELTATRO.MoviePlayerKit.Sound i in Movie.SoundManager.Sounds ) {
				j = "movie:" + i.Name;
				if ( j == cur ) {
					found = true;
				}
				AddList(sync_nattribute_SoundEffect, j);
			}
			if ( !found && cur != null && cur.StartsWith("movie:") ) {
				sync_nattribute_SoundEffect.Text = null;
			}
		}
		
		protected override void OnDialogVisible(System.EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		/// <summary>
		/// Edit is enabled only for an existing movie-scheme wav or mp3 sound. For mSettings,
		/// CheckBox.Checked is also true in the indeterminate state, so the group stays enabled
		/// then.
		/// </summary>
		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
			if ( PreviewMode ) {
				return;
			}
			
			Url soundUrl = new Url(sync_nattribute_SoundEffect.Text);
			TELTATRO.MoviePlayerKit.Sound sound = Movie.SoundManager.FindSound(soundUrl.Name);
			mPlay.Enabled = sync_nattribute_SoundEffect.Text != "";
			mStop.Enabled = !SoundPlayer.Shared.Stopped;
			mEdit.Enabled = mPlay.Enabled && soundUrl.HasExtensionIn("wav;mp3") && soundUrl.Scheme == "movie" && sound != null;
			mSettings.Enabled = sync_nattribute_EnableSoundEffect.Checked;
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}
		
		/// <summary>
		/// Returns null when the dialog is cancelled, and every caller then aborts. The name field
		/// starts with the source file's name.
		/// </summary>
		protected IUrl PromptForNewName(IUrl srcurl)
		{
			using ( PromptForNewNameDialog dlg = new PromptForNewNameDialog() ) {
				dlg.SoundManager = Movie.SoundManager;
				dlg.SourceUrl = srcurl;
				dlg.EnteredName = srcurl.Name;
				DialogResult rc = dlg.Run(this);
				if ( rc == DialogResult.Cancel ) {
					return null;
				}
				return new Url(dlg.EnteredName);
			}
		}
	}
}
