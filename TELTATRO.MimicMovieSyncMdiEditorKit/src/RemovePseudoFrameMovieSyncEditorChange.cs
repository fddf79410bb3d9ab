/*
 * Undoable change that removes a run of frames from their movie and selects a neighbouring frame.
 * Do keeps an anchor for undo: the previous frame of the first listed frame that has one, read
 * just before that frame is removed, to reinsert after; or else the movie's first normal frame, to
 * reinsert before. Undo puts the frames back at that anchor and selects the last one.
 */
using System.Collections.Generic;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
    public class RemovePseudoFrameMovieSyncEditorChange : MovieSyncEditorChange
    {
        private List<MimicFrameFile> mFrames;
        private MimicFrameFile mTargetNode;
        private InsertWhere mWhere;
        public RemovePseudoFrameMovieSyncEditorChange(List<MimicFrameFile> newFrames)
        {
            mFrames = newFrames;
        }
        public override void Do()
        {
            MimicMovieFile file = mFrames[0].Movie;
            foreach (MimicFrameFile frame in mFrames)
            {
                if ((null == mTargetNode) && (null != frame.PreviousFrame))
                {
                    mTargetNode = frame.PreviousFrame;
                    mWhere = InsertWhere.After;
                }
                file.RemoveFrame(frame);
            }
            if (null == mTargetNode)
            {
                // Reached when no removed frame had a previous frame, for example when the run
                // starts at the movie's first frame.
                mTargetNode = file.NormalFrames[0];
                mWhere = InsertWhere.Before;
            }
            if (null != mTargetNode)
            {
                mTargetNode.Movie.CurrentFrameElement = mTargetNode;
            }
        }
        public override void Undo()
        {
            MimicFrameFile frame = null;
            MimicFrameFile target = mTargetNode;
            foreach (MimicFrameFile child in mFrames)
            {
                // Each frame goes in before the anchor, or after the frame put back before it, so
                // the run keeps its list order.
                mTargetNode.Movie.InsertFrame(target, mWhere, child);
                frame = child;
                if (mWhere == InsertWhere.After)
                    target = child;
            }
            mTargetNode.Movie.CurrentFrameElement = frame;
        }
    }
}
