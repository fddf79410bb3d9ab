using System;

namespace TELTATRO.MimicRecorderKit
{
    /// <summary>Notification that we've detected that the user has started typing something.</summary>
    class TypingStartEvent : IRecordedEvent
    {
        /// <summary>
        /// Time typing was first detected, used to place the event in the recording.
        /// </summary>
        readonly DateTime mTimestamp;

        public DateTime Timestamp { get { return mTimestamp; } }

        public TypingStartEvent(DateTime timestamp) {
            mTimestamp = timestamp;
        }
    }
}
