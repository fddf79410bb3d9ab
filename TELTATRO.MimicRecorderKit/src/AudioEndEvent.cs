using System;

namespace TELTATRO.MimicRecorderKit
{
    /// <summary>Notification that we're detected that the user has ended an audio recording session.</summary>
    class AudioEndEvent : IRecordedEvent
    {
        readonly DateTime mTimestamp;
        readonly string mAudioFilePath;

        public DateTime Timestamp { get { return mTimestamp; } }

        public string AudioFilePath { get { return mAudioFilePath; } }

        /// <summary>
        /// The file path is stored as given, so it stays valid only while that audio file remains
        /// where it was recorded.
        /// </summary>
        public AudioEndEvent(DateTime timestamp, string filePath) {
            mTimestamp = timestamp;
            mAudioFilePath = filePath;
        }
    }
}
