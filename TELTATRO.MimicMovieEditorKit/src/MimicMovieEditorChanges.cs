/*
 * Provides two undoable editor changes for a mimic movie. The first copies movie-level state from
 * the movie's old version onto the current one. It runs a per-frame sync change for each frame not
 * marked new. For each of five children and the syncable root attributes, it stashes a clone of
 * the current content in a detached holder element and then overwrites it with the old content. It
 * also copies the old sound. Undo restores from the holder, pops the frame changes, and clears the
 * saved state. The second change swaps a sound's data and keeps a memory copy so Undo can put it
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TELTATRO.CoreKit;
using System.Xml;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.MoviePlayerKit;
using System.Drawing.Drawing2D;
using TELTATRO.AppKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.MimicControlsKit;

namespace TELTATRO.MimicMovieEditorKit
{
    /// <summary>
    /// Pairs Do and Undo around one movie: Do fills FrameChanges, SavedMovieNode and
    /// mSavedMovieSoundName, and Undo consumes and then resets all three.
    /// </summary>
    public class SyncWithOldMovieMimicMovieEditorChange : MimicMovieEditorChange
    {
        private readonly MimicMovieFile mMovie;
        /// <summary>
        /// Frame changes pushed in Do and popped in Undo, so frames are reverted last-in,
        /// first-out.
        /// </summary>
        private Stack<SyncWithOldFrameMimicMovieEditorChange> mFrameChanges;
        /// <summary>
        /// Detached element holding clones of the current children and attributes taken just before
        /// Do overwrites them.
        /// </summary>
        private XmlNodeWrapper mSavedMovieNode;
        /// <summary>
        /// Name returned by CopySoundFrom; Undo removes that sound only when this is not null.
        /// </summary>
        private string mSavedMovieSoundName;
        #region Properties
        private Stack<SyncWithOldFrameMimicMovieEditorChange> FrameChanges
        {
            get
            {
                // Created lazily, with capacity hinted by the frame count. Undo sets the field to
                // null, so the next Do starts with an empty stack.
                if (mFrameChanges == null)
                    mFrameChanges = new Stack<SyncWithOldFrameMimicMovieEditorChange>(mMovie.NormalFrames.Count);
                return mFrameChanges;
            }
            set { mFrameChanges = value; }
        }

        private XmlNodeWrapper SavedMovieNode
        {
            get
            {
                // Built from the movie's own document so that clones of its nodes can be appended
                // here. The element is never attached to the movie tree.
                if (mSavedMovieNode == null)
                    mSavedMovieNode = new XmlNodeWrapper(mMovie.Root.OwnerDocument.CreateElement("MimicMovie"));
                return mSavedMovieNode;
            }
            set { mSavedMovieNode = value; }
        }
        #endregion
        #region Constructors
        public SyncWithOldMovieMimicMovieEditorChange(MimicMovieFile movie)
        {
            mMovie = movie;
        }
        #endregion
        #region Do/Undo
        public override void Do()
        {
            try
            {
                MimicMovieFile aqOldVersion = mMovie.AquireOldVersion();

                for (int i = 0; i < mMovie.NormalFrames.Count; i++)
                {
                    MimicFrameFile frame = mMovie.NormalFrames[i];
                    // Frames with IsNew true are skipped, so no change is pushed for them and Undo
                    // leaves them alone.
                    if (frame.IsNew == false)
                    {
                        SyncWithOldFrameMimicMovieEditorChange change = new SyncWithOldFrameMimicMovieEditorChange(frame);
                        change.Do();
                        FrameChanges.Push(change);
                    }
                }
                XmlNodeWrapper newMovieNodeWrapper = new XmlNodeWrapper(mMovie.Root);
                XmlNode newMovieVariablesNode = newMovieNodeWrapper.AquireChild("Variables");
                // A missing child is added on both the current and the old root so that the clone
                // and replace steps below always have a node. This can add empty elements to the
                // old version's tree.
                if (newMovieVariablesNode == null)
                    newMovieVariablesNode = newMovieNodeWrapper.AddChild("Variables");
                XmlNodeWrapper oldMovieNodeWrapper = new XmlNodeWrapper(aqOldVersion.Root);
                XmlNode oldMovieVariablesNode = oldMovieNodeWrapper.AquireChild("Variables");
                if (oldMovieVariablesNode == null)
                    oldMovieVariablesNode = oldMovieNodeWrapper.AddChild("Variables");
                // The clone must be taken before ReplaceChildWithClone, because the replace
                // discards the current content that Undo needs to restore.
                SavedMovieNode.Node.AppendChild(newMovieVariablesNode.CloneNode(true));
                XmlNodeWrapper.ReplaceChildWithClone(newMovieVariablesNode, oldMovieVariablesNode);

                XmlNode newMovieSkinNode = newMovieNodeWrapper.AquireChild("Skin");
                if (newMovieSkinNode == null)
                    newMovieSkinNode = newMovieNodeWrapper.AddChild("Skin");
                XmlNode oldMovieSkinNode = oldMovieNodeWrapper.AquireChild("Skin");
                if (oldMovieSkinNode == null)
                    oldMovieSkinNode = oldMovieNodeWrapper.AddChild("Skin");
                SavedMovieNode.Node.AppendChild(newMovieSkinNode.CloneNode(true));
                XmlNodeWrapper.ReplaceChildWithClone(newMovieSkinNode, oldMovieSkinNode);

                #region TargetSet
                XmlNode newTargetSetNode = newMovieNodeWrapper.AquireChild("TargetSet");
                if (newTargetSetNode == null) newTargetSetNode = newMovieNodeWrapper.AddChild("TargetSet");
                XmlNode oldTargetSetNode = oldMovieNodeWrapper.AquireChild("TargetSet");
                if (oldTargetSetNode == null) oldTargetSetNode = oldMovieNodeWrapper.AddChild("TargetSet");
                SavedMovieNode.Node.AppendChild(newTargetSetNode.CloneNode(true));
                XmlNodeWrapper.ReplaceChildWithClone(newTargetSetNode, oldTargetSetNode);
                #endregion

                #region ConditionTagSet
                XmlNode newConditionTagSetNode = newMovieNodeWrapper.AquireChild("ConditionTagSet");
                if (newConditionTagSetNode == null) newConditionTagSetNode = newMovieNodeWrapper.AddChild("ConditionTagSet");
                XmlNode oldConditionTagSetNode = oldMovieNodeWrapper.AquireChild("ConditionTagSet");
                if (oldConditionTagSetNode == null) oldConditionTagSetNode = oldMovieNodeWrapper.AddChild("ConditionTagSet");
                SavedMovieNode.Node.AppendChild(newConditionTagSetNode.CloneNode(true));
                XmlNodeWrapper.ReplaceChildWithClone(newConditionTagSetNode, oldConditionTagSetNode);
                #endregion

                #region MasterFrames
                XmlNode newMasterFramesNode = newMovieNodeWrapper.AquireChild("MasterFrames");
                if (newMasterFramesNode == null) newMasterFramesNode = newMovieNodeWrapper.AddChild("MasterFrames");
                XmlNode oldMasterFramesNode = oldMovieNodeWrapper.AquireChild("MasterFrames");
                if (oldMasterFramesNode == null) oldMasterFramesNode = oldMovieNodeWrapper.AddChild("MasterFrames");
                SavedMovieNode.Node.AppendChild(newMasterFramesNode.CloneNode(true));
                XmlNodeWrapper.ReplaceChildWithClone(newMasterFramesNode, oldMasterFramesNode);
                #endregion

                #region Attributes
                //set the attributes of the new node to match the old
                XmlNodeWrapper nodeWrapper = new XmlNodeWrapper(mMovie.Root);
                
                // Walks backward because removing an attribute shifts later indexes. With three
                // attributes, removing index 2 and then 1 leaves index 0 still valid, whereas a
                // forward walk would skip one.
                for (int i = mMovie.Root.Attributes.Count - 1; i >= 0; i--)
                {
                    XmlAttribute attr = mMovie.Root.Attributes[i];
                    // Attributes listed in UnsyncableAttributes are neither saved nor removed, so
                    // they keep their current values through Do and Undo.
                    if (MimicMovieFile.UnsyncableAttributes.Contains(attr.Name) == false)
                    {
                        SavedMovieNode.SetAttribute(attr.Name, attr.Value);
                        nodeWrapper.RemoveAttribute(attr.Name);
                    }
                }
                // Enumerates the old root's collection while setting attributes on the current
                // root, so the collection being enumerated is not modified during the loop.
                foreach (XmlAttribute other in aqOldVersion.Root.Attributes)
                {
                    if (MimicMovieFile.UnsyncableAttributes.Contains(other.Name) == false)
                    {
                        nodeWrapper.SetAttribute(other.Name, other.Value);
                    }
                }
                #endregion
                // The returned name is kept so that Undo can remove exactly the sound this step
                // added.
                mSavedMovieSoundName = mMovie.SoundManager.CopySoundFrom(mMovie.Root, aqOldVersion.SoundManager);
            }
            finally
            {
                // Runs even if an earlier step throws, so a partly applied sync still bumps
                // ShapesChangeCount.
                mMovie.ShapesChangeCount++;
            }
        }

        public override void Undo()
        {
            try
            {
                // Null when Do never reached the sound copy, or when CopySoundFrom returned null.
                if(mSavedMovieSoundName!=null) 
                    mMovie.SoundManager.RemoveSound(mSavedMovieSoundName);
                XmlNodeWrapper nodeWrapper = new XmlNodeWrapper(mMovie.Root);
                // Clears the syncable attributes by the same backward walk. The holder then
                // supplies the values saved in Do, which were only syncable ones.
                for (int i = mMovie.Root.Attributes.Count - 1; i >= 0; i--)
                {
                    string attrName = mMovie.Root.Attributes[i].Name;
                    if (MimicMovieFile.UnsyncableAttributes.Contains(attrName) == false)
                    {
                        nodeWrapper.RemoveAttribute(attrName);
                    }
                }
                foreach (XmlAttribute other in SavedMovieNode.Node.Attributes)
                {
                    nodeWrapper.SetAttribute(other.Name, other.Value);
                }

                #region Master Frames
                //Master Frames
                {
                    // Children are restored in the reverse of the order Do replaced them, each
                    // from its saved clone in the holder.
                    XmlNode oldMasterFramesNode = XmlNodeWrapper.AquireChild(mMovie.Root, "MasterFrames");
                    XmlNode newMasterFramesNode = SavedMovieNode.AquireChild("MasterFrames");
                    XmlNodeWrapper.ReplaceChildWithClone(oldMasterFramesNode, newMasterFramesNode);
                #endregion

                    #region ConditionTagSet
                    //ConditionTagSet
                    XmlNode oldConditionTagSetNode = XmlNodeWrapper.AquireChild(mMovie.Root, "ConditionTagSet");
                    XmlNode newConditionTagSetNode = SavedMovieNode.AquireChild("ConditionTagSet");
                    XmlNodeWrapper.ReplaceChildWithClone(oldConditionTagSetNode, newConditionTagSetNode);
                    #endregion

                    #region TargetSet
                    //TargetSet
                    XmlNode oldTargetSetNode = XmlNodeWrapper.AquireChild(mMovie.Root, "TargetSet");
                    XmlNode newTargetSetNode = SavedMovieNode.AquireChild("TargetSet");
                    XmlNodeWrapper.ReplaceChildWithClone(oldTargetSetNode, newTargetSetNode);
                    #endregion

                    #region Skin
                    //Skin
                    XmlNode oldMovieSkinNode = XmlNodeWrapper.AquireChild(mMovie.Root, "Skin");
                    XmlNode newMovieSkinNode = SavedMovieNode.AquireChild("Skin");
                    XmlNodeWrapper.ReplaceChildWithClone(oldMovieSkinNode, newMovieSkinNode);
                    #endregion

                    #region Variables
                    //Movie Variables
                    XmlNode oldMovieVariablesNode = XmlNodeWrapper.AquireChild(mMovie.Root, "Variables");
                    XmlNode newMovieVariablesNode = SavedMovieNode.AquireChild("Variables");
                    XmlNodeWrapper.ReplaceChildWithClone(oldMovieVariablesNode, newMovieVariablesNode);
                    #endregion

                    #region Frames
                    //Undo all the frames in reverse order of insertion
                    while (FrameChanges.Count > 0)
                    {
                        // Popping undoes the most recently synced frame first, mirroring the push
                        // order in Do.
                        SyncWithOldFrameMimicMovieEditorChange change = FrameChanges.Pop();
                        change.Undo();
                    }
                    #endregion
                }
            }
            finally
            {
                // Clearing the holder, stack and sound name makes a later Do start fresh; the lazy
                // getters rebuild the holder and stack on demand.
                SavedMovieNode = null;
                FrameChanges = null;
                mSavedMovieSoundName = null;
                mMovie.ShapesChangeCount++;
            }
        }
#endregion
    }
    /// <summary>
    /// Replaces the data of a sound found by name in the editor's movie and restores the earlier
    /// data on Undo.
    /// </summary>
    public class EditSoundEditorChange : MimicMovieEditorChange
    {
        /// <summary>
        /// Data written into the sound on every Do.
        /// </summary>
        private byte[] mNewSoundData;
        private IUrl mSound;
        /// <summary>
        /// Memory copy of the sound as it was before the first Do.
        /// </summary>
        private Sound mSaved;
        public EditSoundEditorChange(byte[] snd, IUrl name)
        {
            mNewSoundData = snd;
            mSound = name;
        }
        public override void Do()
        {
            // The change's originating operation must come from a MimicMovieEditor; otherwise the
            // cast throws.
            MimicMovieEditor editor = (MimicMovieEditor) this.Operation.Originator;
            Sound potato = editor.Movie.SoundManager.FindSound(mSound.Name);
            // Only the first Do takes the snapshot. A redo after Undo keeps that original copy
            // rather than capturing the data Do wrote.
            if (mSaved == null)
                mSaved = potato.ToMemorySound();

            potato.SetSound(mNewSoundData);
        }

        public override void Undo()
        {
            MimicMovieEditor editor = (MimicMovieEditor) this.Operation.Originator;
            Sound potato = editor.Movie.SoundManager.FindSound(mSound.Name);
            // Writes the snapshot back into the same named sound object, looked up again by name.
            potato.SetSound(mSaved);
        }
    }
}
