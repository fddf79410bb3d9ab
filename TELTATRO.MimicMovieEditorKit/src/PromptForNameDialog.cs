/*
 * Collects a name for a newly recorded sound and turns it into a file name whose extension depends
 * on whether the MP3 codec is available. Checks run in order when input is validated. The base
 * check runs first. Then the trimmed text must pass the file-name validator. Last, the full name
 * with its extension must not match a sound already held by the assigned SoundManager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SoundKit;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// Asks the name of a newly recorded sound: FileName is the name with the sound's extension
	/// (mp3, or wav without an MP3 codec); a name the movie's SoundManager already has is refused.
	/// </summary>
	public class PromptForNameDialog : Dialog
	{
		SoundManager mSoundManager;
		protected Label mLabel = new Label();
		protected TextBox mName = new TextBox();
		Button mOK = new Button();
		Button mCancel = new Button();

		public PromptForNameDialog()
		{
			Text = "Sound Name";
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new System.Drawing.Size(360, 110);
			mLabel.Text = "Enter a name for the new sound:";
			mLabel.SetBounds(12, 12, 336, 32);
			mName.Name = "mName";
			mName.SetBounds(12, 46, 336, 20);
			mOK.Name = "mOK";
			mOK.Text = "OK";
			mOK.SetBounds(192, 78, 75, 23);
			mCancel.Name = "mCancel";
			mCancel.Text = "Cancel";
			mCancel.SetBounds(273, 78, 75, 23);
			Controls.AddRange(new Control[] { mLabel, mName, mOK, mCancel });
			AcceptButton = mOK;
			CancelButton = mCancel;
		}

		public SoundManager SoundManager
		{
			get { return mSoundManager; }
			set { mSoundManager = value; }
		}

		/// <summary>
		/// Virtual so a subclass can supply another extension. Here it gives "wav" when SoundFile
		/// reports the MP3 codec missing, and "mp3" otherwise.
		/// </summary>
		public virtual string Extension
		{
			get { return SoundFile.Mp3CodecMissing ? "wav" : "mp3"; }
		}

		public IUrl FileName
		{
			// The entered text is trimmed, so "  Click " becomes "Click.mp3", or "Click.wav"
			// without the codec.
			get { return new Url(mName.Text.Trim() + "." + Extension); }
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
			if (e.Cancel)
				return;
			// A name the validator rejects cancels the close, and the duplicate check is then
			// skipped.
			if (!new FileNameValidator("Name", false).TryValidateWithUI(mName.Text.Trim(), UA))
				e.Cancel = true;
			else if (mSoundManager != null && mSoundManager.FindSound(FileName.Name) != null)
			{
				// Reached only for a valid name when a SoundManager was set; the lookup uses the
				// name with the current extension.
				UA.ReportException(string.Format("The movie already has a sound named {0}.", FileName.Name));
				e.Cancel = true;
			}
		}
	}
}
