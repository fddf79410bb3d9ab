/*
 * Toggles a frame's removed mark in a compared movie version and then realigns that version's
 * frames. Undo just runs Do again.
 */
using System;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieEditorKit {

///<summary>
///</summary>
public class ToggleMarkAsRemovedFrameMimicMovieEditorChange : MimicMovieEditorChange {
    readonly MimicMovieFile mNewVersion;
    readonly MimicFrameFile mRemovedFrame;

    ///<summary>
    ///</summary>
    public ToggleMarkAsRemovedFrameMimicMovieEditorChange(MimicFrameFile removedFrame, MimicMovieFile newVersionMovieReferringToTheRemovedFramesMovie) {
        mRemovedFrame = removedFrame;
        mNewVersion = newVersionMovieReferringToTheRemovedFramesMovie;
        // The new version's old version must be the removed frame's movie, or the constructor
        // throws ArgumentException.
        if ( mNewVersion.AquireOldVersion() != mRemovedFrame.Movie ) { throw new ArgumentException(); }
    }

    ///<summary>
    ///</summary>
    public override void Do() {
        // A frame already marked removed has its diff mark cleared instead of its flag set.
        if ( mRemovedFrame.IsRemoved ) {
            mRemovedFrame.DiffMark = null;
        }
        else {
            mRemovedFrame.IsRemoved = true;
        }
        mNewVersion.TryRealignFrames( true );
            // Incremented on every toggle, in either direction.
            mNewVersion.ShapesChangeCount++;
    }

    ///<summary>
    ///</summary>
    public override void Undo() { Do(); }
}

} // namespace
