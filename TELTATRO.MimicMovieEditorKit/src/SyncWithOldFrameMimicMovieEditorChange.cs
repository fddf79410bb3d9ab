/*
 * Replaces a frame's content with the matching frame from the movie's old version as an undoable
 * change. Do finds the old frame by OldFrameIndex and moves the current sounds and inner shapes
 * nodes and the syncable root attributes into a detached Frame element. It then copies in the old
 * frame's versions and copies referenced sounds over from the old sound manager, recording their
 * new names. Undo removes those sounds, restores attributes and child nodes from the stash, and
 * clears both lazy stores. Both paths end by bumping the movie's shape change count and the editor
 * view's pending reload count.
 */
using System;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieEditorKit
{
	public class SyncWithOldFrameMimicMovieEditorChange : MimicMovieEditorChange
	{
		private readonly MimicFrameFile mFrame;
		private XmlNodeWrapper mSavedFrameNode;
		private StringList mAddedSounds;

		private XmlNodeWrapper SavedFrameNode
		{
			get
			{
				if (mSavedFrameNode == null)
				{
					mSavedFrameNode = new XmlNodeWrapper(
						mFrame.Root.OwnerDocument.CreateElement("Frame"));
				}
				return mSavedFrameNode;
			}
			set { mSavedFrameNode = value; }
		}

		private StringList AddedSounds
		{
			get
			{
				if (mAddedSounds == null)
				{
					// Capacity of one entry per shape plus one for the frame root itself.
					int capacity = mFrame.Shapes.ChildNodes.Count + 1;
					mAddedSounds = new StringList(capacity);
				}
				return mAddedSounds;
			}
			set { mAddedSounds = value; }
		}

		public SyncWithOldFrameMimicMovieEditorChange(MimicFrameFile frame)
		{
			// Throws for a new frame, or when the movie has no old version to sync from.
			if (frame.IsNew || frame.Movie.AquireOldVersion() == null)
			{
				throw new ArgumentException();
			}
			mFrame = frame;
		}

		private void AddSound(XmlNode node)
		{
			SoundManager targetSoundManager = mFrame.Movie.SoundManager;
			SoundManager oldSoundManager = mFrame.Movie.AquireOldVersion().SoundManager;
			// Only non-null names from CopySoundFrom are recorded, and Undo removes exactly these.
			string newSoundName = targetSoundManager.CopySoundFrom(node, oldSoundManager);
			if (newSoundName != null)
			{
				AddedSounds.Add(newSoundName);
			}
		}

		public override void Do()
		{
			if (mFrame.IsPseudo)
			{
				return;
			}
			try
			{
				MimicMovieFile oldVersion = mFrame.Movie.AquireOldVersion();
				// Pseudo frames are stripped before indexing; if OldFrameIndex is past the end, Do
				// returns with nothing stashed, and the finally block still runs.
				oldVersion.RemovePseudoFrames();
				if (mFrame.OldFrameIndex >= oldVersion.NormalFrames.Count)
				{
					return;
				}
				MimicFrameFile oldFrame = oldVersion.NormalFrames[mFrame.OldFrameIndex];
				// Creating the saved node here marks that Undo has a snapshot to restore from.
				XmlNode savedNode = SavedFrameNode.Node;
				XmlNode thisSoundsNode = mFrame.AquireSounds();
				XmlNode oldSoundsNode = oldFrame.AquireSounds();
				if (oldSoundsNode.InnerXml != thisSoundsNode.InnerXml)
				{
					// The stash shares the frame's document, so AppendChild moves the current node
					// out of the frame before the old copy is appended.
					SavedFrameNode.Node.AppendChild(thisSoundsNode);
					XmlNodeWrapper.AppendChildWithClone(
						mFrame.Root, oldSoundsNode);
				}

				XmlNode thisShapesNode = mFrame.AquireInnerShapes();
				XmlNode oldShapesNode = oldFrame.AquireInnerShapes();
				if (thisShapesNode.InnerXml != oldShapesNode.InnerXml)
				{
					// The old node belongs to the old version's document, so it is imported before
					// being prepended to Shapes.
					SavedFrameNode.Node.AppendChild(thisShapesNode);
					XmlNode node = mFrame.Shapes.OwnerDocument.ImportNode(
						oldShapesNode, true);
					mFrame.Shapes.PrependChild(node);
				}

				XmlNodeWrapper.ReplaceChildWithClone(mFrame.Shapes, mFrame.Shapes);
				XmlNodeWrapper wrapper = new XmlNodeWrapper(mFrame.Root);
				// Walks backward because removing an attribute shifts later indices; each syncable
				// attribute is copied to the stash before it is removed.
				for (int i = mFrame.Root.Attributes.Count - 1; i >= 0; i--)
				{
					XmlAttribute attribute = mFrame.Root.Attributes[i];
					if (!MimicFrameFile.UnsyncableAttributes.Contains(attribute.Name))
					{
						SavedFrameNode.SetAttribute(attribute.Name, attribute.Value);
						wrapper.RemoveAttribute(attribute.Name);
					}
				}
				foreach (XmlAttribute attribute in oldFrame.SyncableAttributes)
				{
					if (!MimicFrameFile.UnsyncableAttributes.Contains(attribute.Name))
					{
						wrapper.SetAttribute(attribute.Name, attribute.Value);
					}
				}
				mFrame.Reload();

				// The sound copy runs after Reload and covers the frame root, each shape and, when
				// present, each frame sound.
				AddSound(mFrame.Root);
				foreach (XmlNode node in mFrame.Shapes.ChildNodes)
				{
					AddSound(node);
				}
				if (mFrame.Sounds != null)
				{
					foreach (XmlNode node in mFrame.Sounds.ChildNodes)
					{
						AddSound(node);
					}
				}
			}
			finally
			{
				// Runs on early return and on exceptions alike, so the movie and view are always
				// told to refresh.
				mFrame.Movie.TryRealignFrames(true);
				mFrame.Movie.ShapesChangeCount++;
				IMimicMovieEditor editor = mFrame.Movie.Editor;
				if (editor != null)
				{
					MimicMovieEditorPaneView view = (editor.EditorView as MimicMovieEditorPaneView);
					if (view != null)
					{
						view.PendingReload++;
					}
				}
			}
		}

		public override void Undo()
		{
			if (mFrame.IsPseudo)
			{
				return;
			}
			try
			{
				// If Do recorded nothing, the getter yields an empty list and no sounds are
				// removed.
				foreach (string name in AddedSounds)
				{
					mFrame.Movie.SoundManager.RemoveSound(name);
				}

				XmlNodeWrapper wrapper = new XmlNodeWrapper(mFrame.Root);
				for (int i = mFrame.Root.Attributes.Count - 1; i >= 0; i--)
				{
					string name = mFrame.Root.Attributes[i].Name;
					// The field is tested directly rather than through the property, so when Do
					// stashed nothing the current attributes stay in place.
					if (mSavedFrameNode != null && !MimicFrameFile.UnsyncableAttributes.Contains(name))
					{
						wrapper.RemoveAttribute(name);
					}
				}
				foreach (XmlAttribute attribute in SavedFrameNode.Node.Attributes)
				{
					wrapper.SetAttribute(attribute.Name, attribute.Value);
				}

				// A stashed node exists only if Do found the sounds differed and moved the current
				// one in.
				XmlNode newSoundsNode = SavedFrameNode.LookupChild("Sounds");
				if (newSoundsNode != null)
				{
					XmlNode soundsNode = mFrame.AquireSounds();
					XmlNodeWrapper.ReplaceChildWithClone(soundsNode, newSoundsNode);
				}

				XmlNode newShapesNode = SavedFrameNode.LookupChild("Shapes");
				if (newShapesNode != null)
				{
					XmlNode shapesNode = mFrame.AquireInnerShapes();
					XmlNodeWrapper.ReplaceChildWithClone(shapesNode, newShapesNode);
				}
				XmlNodeWrapper.ReplaceChildWithClone(mFrame.Shapes, mFrame.Shapes);
			}
			finally
			{
				// Clearing both stores makes a later Do start from a fresh stash and sound list.
				this.SavedFrameNode = null;
				this.AddedSounds = null;
				mFrame.Reload();

				mFrame.Movie.ShapesChangeCount++;
				IMimicMovieEditor editor = mFrame.Movie.Editor;
				if (editor != null)
				{
					MimicMovieEditorPaneView view = (editor.EditorView as MimicMovieEditorPaneView);
					if (view != null)
					{
						view.PendingReload++;
					}
				}
			}
		}
	}
}
