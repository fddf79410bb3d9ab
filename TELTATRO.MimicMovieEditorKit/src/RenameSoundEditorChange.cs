/*
 * Renames a movie sound as an undoable change and rewrites the SoundEffect references that point
 * at it. Do first walks the movie XML and collects the nodes whose SoundEffect names the old sound
 * under the movie scheme. It then renames the sound in the sound manager and points those nodes at
 * "movie:" plus the new name. Undo reverses the rename and rewrites the same collected nodes, so
 * it relies on Do having run first.
 */
using System.Collections.Generic;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieEditorKit
{
	public class RenameSoundEditorChange : MimicMovieEditorChange
	{
		private string mOldName;
		private string mNewName;
		/// <summary>
		/// Keyed by node, so walking the tree again on a redo records each referencing element
		/// once; the stored values are never read back.
		/// </summary>
		private Dictionary<XmlNode, string> mUsers =
			new Dictionary<XmlNode, string>();

		public RenameSoundEditorChange(string oldName, string newName)
		{
			this.mOldName = oldName;
			this.mNewName = newName;
		}

		public override void Do()
		{
			MimicMovieEditor editor = (MimicMovieEditor)Operation.Originator;

			SaveUsers(editor.Movie.Root);

			editor.Movie.SoundManager.RenameSound(mOldName, mNewName);
			foreach (XmlNode node in mUsers.Keys)
			{
				XmlNodeWrapper.SetAttributeString(node, "SoundEffect",
					"movie:" + mNewName);
			}
		}

		private void SaveUsers(XmlNode root)
		{
			// Movie, frame, shape and frame sound elements carry a SoundEffect; the whole tree is
			// walked recursively.
			if (root.Name == "MimicMovie" || root.Name == "Frame" || root.Name == "Shape" || root.Name == "Sound")
			{
				string url = XmlNodeWrapper.GetAttributeString(root, "SoundEffect", null);
				if (url != null)
				{
					Url u = new Url(url);
					if (mOldName == u.Name && u.Scheme == "movie")
					{
						mUsers[root] = this.mOldName;
					}
				}
			}
			foreach (XmlNode child in root.ChildNodes)
			{
				SaveUsers(child);
			}
		}

		public override void Undo()
		{
			MimicMovieEditor editor = (MimicMovieEditor)Operation.Originator;

			editor.Movie.SoundManager.RenameSound(mNewName, mOldName);
			foreach (XmlNode node in mUsers.Keys)
			{
				XmlNodeWrapper.SetAttributeString(node, "SoundEffect",
					"movie:" + mOldName);
			}
		}
	}
}
