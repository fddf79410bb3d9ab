/*
 * A print document that carries the frames to print and a cursor over them. The constructor turns
 * the printer settings' page range into zero-based frame indices, clamped to the list for page
 * ranges. Callers read FrameIndex, advance it with IncrementFrameIndex until it passes ToFrame,
 * and call ResetFrameIndex to restart from the first frame of the range.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using TELTATRO.MimicProjectKit;
using System;

namespace TELTATRO.MimicMovieEditorKit
{
    public class MimicMovieEditorPrintDocument : PrintDocument
    {
        public MimicMovieEditorPrintDocument(IList<MimicFrameFile> frameFiles, int currentFrameIndex, PrinterSettings printerSettings)
        {
            int firstValidIndex = 0;
            // For an empty list this is -1, so "all pages" gives the range 0 to -1 and no frame
            // lies in it.
            int lastValidIndex = frameFiles.Count - 1;

            mFrameFiles = frameFiles;

            switch (printerSettings.PrintRange)
            {
                case PrintRange.CurrentPage:
                    // The current frame's index is used as given, without clamping.
                    mFrameIndex = currentFrameIndex;
                    mToFrame = currentFrameIndex;
                    break;
                case PrintRange.AllPages:
                    mFrameIndex = firstValidIndex;
                    mToFrame = lastValidIndex;
                    break;
                case PrintRange.SomePages:
                    // Pages are one-based and frames zero-based: pages 3 to 5 give frames 2 to 4,
                    // and with six frames a ToPage of 10 is clamped to frame 5.
                    mFrameIndex = Math.Max(printerSettings.FromPage - 1, firstValidIndex);
                    mToFrame = Math.Min(printerSettings.ToPage - 1, lastValidIndex);
                    break;
                case PrintRange.Selection:
                    throw new NotImplementedException("Printing a selection of frames is not yet implemented in Mimic.");
            }
            // The start of the range is remembered so ResetFrameIndex can return to it after
            // printing advances the cursor.
            mFromFrame = mFrameIndex;
        }

        #region Properties

        public IList<MimicFrameFile> FrameFiles
        {
            get
            {
                return mFrameFiles;
            }
        }
        public int ToFrame
        {
            get
            {
                return mToFrame;
            }
        }
        public int FrameIndex
        {
            get
            {
                return mFrameIndex;
            }
        }

        #endregion

        #region Methods

        public void ResetFrameIndex()
        {
            // Goes back to the first frame of the requested range.
            mFrameIndex = mFromFrame;
        }

        public void IncrementFrameIndex()
        {
            mFrameIndex++;
        }

        #endregion

        #region Private Member Variables

        private IList<MimicFrameFile> mFrameFiles;
        private int mToFrame;
        private int mFrameIndex;
        private int mFromFrame;

        #endregion
    }
}
