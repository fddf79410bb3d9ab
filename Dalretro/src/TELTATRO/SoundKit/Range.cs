using System;

namespace TELTATRO.SoundKit
{
    /// <summary>
    /// A run of frames from StartSample to EndSample, both included; while the mouse drags, the
    /// start may lie after the end until Normalize puts them in order.
    /// </summary>
    public class Range
    {
        int mStartSample;
        int mEndSample;

        public Range(int start, int end)
        {
            mStartSample = start;
            mEndSample = end;
        }

        public int StartSample
        {
            get { return mStartSample; }
            set { mStartSample = value; }
        }

        public int EndSample
        {
            get { return mEndSample; }
            set { mEndSample = value; }
        }

        public int NormalizedStart
        {
            get { return Math.Min(mStartSample, mEndSample); }
        }

        public int NormalizedEnd
        {
            get { return Math.Max(mStartSample, mEndSample); }
        }

        /// <summary>
        /// The number of frames; a range of one frame (a click) has length 1.
        /// </summary>
        public int Length
        {
            get { return NormalizedEnd - NormalizedStart + 1; }
        }

        public void Normalize()
        {
            int start = NormalizedStart;
            mEndSample = NormalizedEnd;
            mStartSample = start;
        }
    }
}
