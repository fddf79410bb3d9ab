/*
 * Undoable change that removes the listed sounds from the movie's sound manager. Do keeps an
 * in-memory copy of each sound it finds. It then walks the movie XML, clearing matching
 * SoundEffect attributes and recording each node's old value. Undo restores the sounds and writes
 * those values back. Both saved collections are cleared at the start of Do, so repeating it does
 * not restore stale entries.
 */
using System.Collections.Generic;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using System.Xml;
using TELTATRO.XmlKit;
using System.Media;

namespace TELTATRO.MimicMovieEditorKit
{
	public class RemoveSoundEditorChange : MimicMovieEditorChange
	{
		private UrlList mRemoveList;
		private List<Sound> mSaved = new List<Sound>();
		private Dictionary<XmlNode, string> mUsers = new Dictionary<XmlNode, string>();

		public RemoveSoundEditorChange(UrlList removeThese) {
			mRemoveList = removeThese;
		}

		public override void Do() {
			MimicMovieEditor editor = (MimicMovieEditor)Operation.Originator;
			if (mSaved != null) mSaved.Clear();
			if (mRemoveList == null) return;

			// RemoveSound is called for every listed name, even when FindSound found nothing.
			foreach (Url url in mRemoveList) {
				Sound sound = editor.Movie.SoundManager.FindSound(url.Name);
				if (sound != null) {
					mSaved.Add(sound.ToMemorySound());
				}
				editor.Movie.SoundManager.RemoveSound(url.Name);
			}

			// Only references using the "movie" scheme whose name matches a removed sound are
			// cleared, on the movie, frame and shape elements of the whole tree; a sound placed in a
			// frame keeps its name and shows as missing.
			mUsers.Clear();
			SaveUsers(editor.Movie.Root);
		}

		/// <summary>
		/// Recursive depth-first walk over every node. A matching node is recorded with its
		/// original string before its attribute is set to null, so Undo can put it back. A sound
		/// with the same name under another scheme is kept.
		/// </summary>
		private void SaveUsers(XmlNode root) {
			if (root.Name == "MimicMovie" ||
				root.Name == "Frame" ||
				root.Name == "Shape") {
				string val = XmlNodeWrapper.GetAttributeString(root, "SoundEffect", null);
				if (val != null) {
					IUrl url = new Url(val);
					foreach (Url rurl in mRemoveList) {
						if (rurl.Name == url.Name && url.Scheme == "movie") {
							mUsers[root] = val;
							XmlNodeWrapper.SetAttribute(root, "SoundEffect", null);
							break;
						}
					}
				}	
			}

			foreach (XmlNode child in root.ChildNodes) {
				SaveUsers(child);
			}
		}

		public override void Undo() {
			MimicMovieEditor editor = (MimicMovieEditor)Operation.Originator;
			if (mSaved != null) {
				foreach (Sound sound in mSaved) {
					editor.Movie.SoundManager.RestoreSound(sound);
				}
			}

			foreach (XmlNode val in mUsers.Keys) {
				string url = mUsers[val];
				XmlNodeWrapper.SetAttribute(val, "SoundEffect", url);
			}

		}

	}
}
