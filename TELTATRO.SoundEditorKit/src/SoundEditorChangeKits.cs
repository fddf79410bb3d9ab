/*
 * Undoable sound edits and a background MP3 conversion. RemoveSoundEditorChange and
 * InsertSilenceEditorChange save any audio they delete so Undo can put it back, and set
 * Operation.SelectionAfterDo to choose the selection after the edit. Mp3ConverterController gives
 * itself to a progress dialog, which runs DoThreadedJob. ConvertToMemory then returns the stream
 * that job stored, or null if the user cancelled.
 */
using TELTATRO.SoundKit;
using TELTATRO.CoreKit;
using System;
using System.IO;
using TELTATRO.AppKit;
using System.Windows.Forms;
using TELTATRO.SoundEditorApi;

namespace TELTATRO.SoundEditorKit
{
    public class RemoveSoundEditorChange : SoundEditorChange
    {
        #region Private Instance Fields

        /// <summary>
        /// Audio cut out by the first Do, kept so Undo can reinsert it and later redos reuse it.
        /// </summary>
        private SoundFile mSavedSound;

        #endregion

        #region Construction / Destruction

        public RemoveSoundEditorChange( Selection sel )
            : base( sel )
        {
        }
        #endregion
        #region Public Instance Methods

        public override void Do()
        {
            SoundView view = SoundView;
            // The audio is extracted only on the first Do, and before DeleteSelection, since the
            // range is gone once deleted.
            if ( mSavedSound == null )
                mSavedSound = view.SoundFile.ExtractSelection( mSelection );

            view.SoundFile.DeleteSelection( mSelection );

            // The caret and the new selection both collapse to the normalized start, where the
            // removed range began, whichever way the selection was dragged.
            view.SetCurrentFrame( mSelection.PrimaryRange.NormalizedStart );

            Operation.SelectionAfterDo = new Selection( mSelection.PrimaryRange.NormalizedStart );
        }

        public override void Undo()
        {
            SoundView view = Operation.Originator as SoundView;
            // The saved audio is reinserted at the same normalized start, so the file returns to
            // its layout before Do.
            view.SoundFile.Insert( mSelection.PrimaryRange.NormalizedStart, mSavedSound );
        }

        #endregion
    }
    public class Mp3ConverterController : Controller
    {
        private SoundFile mSoundFile;
        private MemoryStream mMemoryStream;

        public Mp3ConverterController( SoundFile soundFile )
        {
            mSoundFile = soundFile;
        }

        public MemoryStream ConvertToMemory( Control refW )
        {
            using ( ThreadProgressDialog dialog = new ThreadProgressDialog() )
            {
                dialog.AssureLocalizedStrings();
                dialog.Controller = this;
                dialog.Text = S.Get(1, "Converting to MP3" );
                // Run blocks until the threaded job ends or the user cancels. On Cancel, null is
                // returned even if the job already stored a stream.
                DialogResult res = dialog.Run( refW );
                
                if ( res == DialogResult.Cancel )
                    return null;
            }

            return mMemoryStream;
        }

        public override object DoThreadedJob( object arg )
        {
            // The result is kept in a field so ConvertToMemory can return it after the dialog has
            // closed.
            mMemoryStream = mSoundFile.ConvertToMp3();

            return mMemoryStream;
        }

    }
    public class MoveSoundEditorChange : SoundEditorChange
    {
        #region Construction / Destruction

        public MoveSoundEditorChange()
        {
        }

        #endregion

        #region Public Instance Methods

        public override void Do()
        {
            SoundView view = SoundView;
        }
        public override void Undo()
        {
            SoundView view = Operation.Originator as SoundView;
            SoundEditor editor = view.SoundEditor;
        }

        #endregion
    }
    public class InsertSilenceEditorChange : SoundEditorChange
    {
        #region Private Instance Fields

        SoundFile mSoundFile;
        SoundFile mOldSelectionSoundFile;
        int mStartFrame;
        int mDurationMS;
        int mInsertedFrameCount;

        #endregion

        #region Construction / Destruction

        public InsertSilenceEditorChange( Selection selection, SoundFile soundFile, int startFrame, int durationMS )
        {
            mSelection = selection;
            mSoundFile = soundFile;
            mStartFrame = startFrame;
            mDurationMS = durationMS;
        }

        #endregion

        #region Public Instance Methods

        public override void Do()
        {

            // A playable selection is replaced by the silence: its audio is saved and then deleted
            // before the insert.
            if ( mSelection.HasPlayableRange )
            {
                mOldSelectionSoundFile = mSoundFile.ExtractSelection( mSelection );
                mSoundFile.DeleteSelection( mSelection );

            }

            // InsertSilence reports how many frames the duration became, and Undo needs that count
            // to remove exactly the silence.
            mInsertedFrameCount = mSoundFile.WaveFile.InsertSilence( mStartFrame, mDurationMS );

            // For example, start 100 with 441 frames inserted selects 100..540. Math.Max turns
            // start 0 with no frames inserted into 0 rather than -1.
            Operation.SelectionAfterDo = new Selection( mStartFrame, Math.Max( mStartFrame + mInsertedFrameCount - 1, 0 ) );

        }

        public override void Undo()
        {
            // Undo runs in reverse order: it deletes the silence first, then reinserts the saved
            // audio at the same start frame.
            mSoundFile.DeleteSelection( new Selection( mStartFrame, mStartFrame + mInsertedFrameCount - 1 ) );
            if ( mSelection.HasPlayableRange )
            {
                mSoundFile.Insert( mStartFrame, mOldSelectionSoundFile );
            }
        }

        #endregion
    }
}
