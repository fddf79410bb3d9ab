/*
 * Recorded event that carries only the time at which recording ended, set once in the constructor.
 */
using System;

namespace TELTATRO.MimicRecorderKit
{
    internal class RecordingEndEvent : IRecordedEvent
    {
        private readonly DateTime mTimestamp;

        public DateTime Timestamp
        {
            get { return mTimestamp; }
        }

        public RecordingEndEvent(DateTime timestamp)
        {
            mTimestamp = timestamp;
        }
    }
}
