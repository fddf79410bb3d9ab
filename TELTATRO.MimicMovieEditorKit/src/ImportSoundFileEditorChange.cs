/*
 * Undoable change that adds a sound to the movie's sound manager, from either a file URL or raw
 * bytes, under the name taken from the second URL. For a file source, Do first test-loads it, so
 * an unreadable file fails with a message before anything changes. Do also keeps an in-memory copy
 * of any sound already under that name; Undo removes the new sound and restores that copy.
 */
using System;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

using TELTATRO.MimicSkinEditorKit;
using TELTATRO.SoundEditorKit;
using TELTATRO.SoundKit;

using TELTATRO.MimicMovieEditorKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicMovieEditorKit
{
	public class ImportSoundFileEditorChange : MimicMovieEditorChange
	{
		private byte[] mNewSoundData;
		private IUrl mNewSound;
		private IUrl mNewSoundName;
		private Sound mSaved;

		public ImportSoundFileEditorChange(IUrl snd, IUrl name) {
			mNewSound = snd;
			mNewSoundName = name;
		}

		public ImportSoundFileEditorChange(byte[] snd, IUrl name) {
			mNewSoundData = snd;
			mNewSoundName = name;
		}
			

		public override void Do() {
			if (mNewSound != null) {
				try
				{
					SoundFile file = new SoundFile();
					file.Load(mNewSound);
				}
				catch
				{
					// The original exception is dropped; callers see only this message.
					throw new Exception("The sound file is incompatible with TorbeTra Mimic. It might be encoded in an unrecognized encoding, or contain corrupt data.");
				}
			}

			SoundManager manager = GetSoundManager();
			Sound prev = manager.FindSound(mNewSoundName.Name);
			if (prev != null) {
				mSaved = prev.ToMemorySound();
			}
			if (mNewSoundData != null) {
				manager.AddSound(mNewSoundData, mNewSoundName);
			}
			else {
				manager.AddSound(mNewSound, mNewSoundName);
			}
		}


		public override void Undo() {
			SoundManager manager = GetSoundManager();
			manager.RemoveSound(mNewSoundName.Name);
			if (mSaved != null) {
				manager.RestoreSound(mSaved);
			}
		}

		/// <summary>
		/// The originator is either the editor or a pane view; anything else fails the second cast.
		/// </summary>
		private SoundManager GetSoundManager() {
			if(Operation.Originator is MimicMovieEditor)
			{
				MimicMovieEditor editor = (MimicMovieEditor)Operation.Originator;
				return editor.Movie.SoundManager;
			}
			else
			{
				MimicMovieEditorPaneView view = (MimicMovieEditorPaneView)Operation.Originator;
				return view.Movie.SoundManager;
			}
		}
	}
}
