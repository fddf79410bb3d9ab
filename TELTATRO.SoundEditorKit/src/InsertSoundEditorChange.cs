/*
 * Undoable change that inserts a sound file's frames into the view's wave file at the start of the
 * primary selection range, then selects the inserted frames. Undo deletes that new selection, so
 * it needs Do to have run first and set mNewSelection.
 */
using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.SoundKit;

namespace TELTATRO.SoundEditorKit
{
    public class InsertSoundEditorChange : SoundEditorChange
    {
        #region Vars

        private SoundFile mSoundFile;
        private Selection mNewSelection;

        #endregion Vars

        #region Constructors

        public InsertSoundEditorChange(Selection sel, SoundFile f)
            : base(sel)
        {
            // With no playable range, an empty range at 0 makes the insertion happen at the very
            // start of the wave.
            if (!mSelection.HasPlayableRange)
                mSelection.Add(new Range(0, 0));
            mSoundFile = f;
        }

        #endregion Constructors

        #region Methods

        public override void Do()
        {
            SoundView view = this.SoundView;
            view.SoundFile.WaveFile.Insert(mSelection.PrimaryRange.NormalizedStart, mSoundFile);
            // The end is inclusive: starting at 100 with 50 inserted frames gives a selection of
            // 100 to 149.
            mNewSelection = new Selection(mSelection.PrimaryRange.NormalizedStart, mSelection.PrimaryRange.NormalizedStart + mSoundFile.WaveFile.NumFrames - 1);
            Operation.SelectionAfterDo = mNewSelection;
        }

        public override void Undo()
        {
            SoundView view = this.SoundView;
            view.SoundFile.WaveFile.DeleteSelection(mNewSelection);
        }

        #endregion Methods
    }
}
