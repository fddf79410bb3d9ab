/*
 * Undoable change that inserts a run of frames into the movie of the first frame, starting at a
 * given position, and on undo removes them and restores the frame that was selected before.
 */
using System.Collections.Generic;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
    public class InsertPseudoFrameMovieSyncEditorChange : MovieSyncEditorChange
    {
        private List<MimicFrameFile> mNewFrames;
        private int mIndex;
        private MimicFrameFile mSaveSelected;
        public InsertPseudoFrameMovieSyncEditorChange(List<MimicFrameFile> newFrames, int target)
        {
            mNewFrames = newFrames;
            mIndex = target;
        }
        public override void Do()
        {
            MimicFrameFile frame = null;
            mSaveSelected = mNewFrames[0].Movie.CurrentFrameElement;
            int i = mIndex;
            foreach (MimicFrameFile child in mNewFrames)
            {
                // The index grows with each insert, so with target 3 and three frames they land at
                // 3, 4 and 5 in list order.
                mNewFrames[0].Movie.InsertFrameAt(i++, child);
                frame = child;
            }
            mNewFrames[0].Movie.CurrentFrameElement = frame;
        }
        public override void Undo()
        {
            foreach (MimicFrameFile child in mNewFrames)
            {
                mNewFrames[0].Movie.RemoveFrame(child);
            }
            mNewFrames[0].Movie.CurrentFrameElement = mSaveSelected;
        }
    }
}
