/*
 * Holds an ordered list of sample ranges and treats the first one as the primary range, which the
 * playback and edit checks inspect. Its IPropertyHolder members store nothing: SetProperty ignores
 * its arguments and TryGetProperty always hands back the default it is given.
 */
using System.Collections;
using System.Collections.Generic;

using TELTATRO.CoreKit;

namespace TELTATRO.SoundKit
{
    public class Selection : IPropertyHolder, IEnumerable
    {
   
        #region Properties

        public void SetProperty(PropertyPath path, object value)
        { }

        public object TryGetProperty(PropertyPath path, object defaultValue)
        {
            return defaultValue;
      
        }

        public int Count
        {
            get { return mRanges.Count; }
        }

        public bool HasPlayableRange
        {
            // A selection counts as playable only when its primary range has a Length above 1; any
            // other ranges are not consulted.
            get { return (PrimaryRange != null && PrimaryRange.Length > 1); }
        }

        public Range PrimaryRange
        {
            get
            {
                if (mRanges.Count             == 0)
                {
                    return null;
                }
                return mRanges[0];
            }
        }

        public bool CanCopy
        {
            // Copy, cut and delete are all allowed whenever at least one range exists, whatever
            // its length.
            get { return (PrimaryRange != null); }
        }
        public bool CanCut
        {
            get { return (PrimaryRange != null); }
        }
        public bool CanDelete
        {
            get { return (PrimaryRange != null); }
        }
        #endregion Properties

        #region Fields
        List<Range>    mRanges         = new List<Range>();
        #endregion Fields

        #region Public methods

        public Selection()
        { }

        public Selection(Selection other)
        {
            foreach (Range range in other)
            {
                // Builds new Range objects from the start and end samples, so a Clone shares no
                // ranges with its source. The Range constructor, by contrast, stores the instance
                // it is given.
                mRanges.Add(new Range(range.StartSample, range.EndSample));
            }
        }
        public Selection(Range range)
        {
            mRanges.Add(range);
        }
        public Selection(int start)
        {
            mRanges.Add(new Range(start, start));
        }
        public Selection(int start, int end)
        {
            mRanges.Add(new Range(start, end));
        }

        public Selection Clone()
        {
            return new Selection(this);
        }

        public Range this[int index]
        {
            get { return mRanges[index]; }
            set { mRanges[index] = value; }
        }

        public void Add(Range node)
        {
            mRanges.Add(node);
        }

        public bool EqualTo(Selection sel)
        {
            if (sel == null)
            {
                return false;
            }

            int count = sel.Count;
            if (count != Count)
                return false;

            for (int i = 0; i < count; ++i)
            {
                // Ranges are compared pairwise in order with Range's != operator, so the same
                // ranges in a different order make the selections unequal.
                if (this[i] != sel[i])
                    return false;
            }

            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return mRanges.GetEnumerator();
        }
        #endregion Public methods
    }
}
