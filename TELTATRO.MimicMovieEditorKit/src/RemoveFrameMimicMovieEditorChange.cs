/*
 * Removes a set of frames from their movie as an undoable change, and on undo puts them back
 * before the frame that followed them. With realign set, both Do and Undo strip padding first and
 * realign the frames afterwards. The movie used for realigning and for choosing the current frame
 * is taken from the first listed frame.
 */
using System.Collections.Generic;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieEditorKit {

///<summary>
///</summary>
public class RemoveFrameMimicMovieEditorChange : MimicMovieEditorChange {
    readonly IList<MimicFrameFile> mRemoveFrames;
    readonly bool mRealign;

    /// <summary>
    /// Frame the removed frames are re-inserted before; null means they were last in their list.
    /// </summary>
    MimicFrameFile mUndoTarget;

    ///<summary>
    ///</summary>
    public RemoveFrameMimicMovieEditorChange(IList<MimicFrameFile> removeFrames) : this( removeFrames, false ) { }

    ///<summary>
    ///</summary>
    public RemoveFrameMimicMovieEditorChange(IList<MimicFrameFile> removeFrames, bool realign) {
        mRemoveFrames = removeFrames;
        mRealign = realign;
    }

    ///<summary>
    ///</summary>
    public override void Do() {
        // An empty list makes both Do and Undo do nothing.
        if ( mRemoveFrames.Count == 0 ) return;
        MimicMovieFile mimicMovieFile = mRemoveFrames[ 0 ].Movie;
        if ( mRealign ) {
            mimicMovieFile.RemovePaddedness();
        }
        int index = 0;
        int iEnd = mRemoveFrames.Count;
        // The loop walks backwards, so index ends as the first listed frame's position. The undo
        // target is the frame after the last listed frame, captured once and kept for redo.
        for ( int i = iEnd - 1; i >= 0; i-- ) {
            MimicFrameFile frame = mRemoveFrames[ i ];
            index = frame.FrameIndex;
            if ( mUndoTarget == null ) { mUndoTarget = frame.NextFrame; }
            frame.Movie.RemoveFrame( frame );
        }
        if ( mRealign ) {
            mimicMovieFile.TryRealignFrames( true );
        }
        // Clamped to the remaining frames: removing frames 3 and 4 of five leaves three, so index
        // 3 becomes 2; an emptied list gives 0.
        if ( index >= mRemoveFrames[ 0 ].FrameList.Count ) { index = System.Math.Max( 0, mRemoveFrames[ 0 ].FrameList.Count - 1 ); }
        mimicMovieFile.CurrentFrame = index;
    }

    ///<summary>
    ///</summary>
    public override void Undo() {
        if ( mRemoveFrames.Count == 0 ) return;
        MimicMovieFile mimicMovieFile = mRemoveFrames[ 0 ].Movie;
        if ( mRealign ) {
            mimicMovieFile.RemovePaddedness();
        }
        // Inserting each frame in list order before the same target rebuilds their original order.
        foreach ( MimicFrameFile frame in mRemoveFrames ) {
            // Master frames that were last in their list go back at its end (a null target
            // would put them among the normal frames).
            if ( mUndoTarget == null && frame.Type == MimicFrameFileType.Master ) {
                mimicMovieFile.InsertFrame( mimicMovieFile.MasterFrames[ mimicMovieFile.MasterFrames.Count - 1 ], InsertWhere.AfterSibling, frame );
            }
            else {
                mimicMovieFile.InsertFrame( mUndoTarget, InsertWhere.AsChildBeforeTarget, frame );
            }
        }
        if ( mRealign ) {
            mimicMovieFile.TryRealignFrames( true );
        }
        // The first restored frame becomes current.
        mimicMovieFile.CurrentFrameElement = mRemoveFrames[ 0 ];
    }
}

} // namespace
