/*
 * Immutable recorded event marking the end of a video capture, holding its time, the video file
 * path and an integer duration.
 */
using System;

namespace TELTATRO.MimicRecorderKit
{
    internal class VideoEndEvent : IRecordedEvent
    {
        private readonly DateTime mTimestamp;
        private readonly int mDuration;
        private readonly string mVideoFilePath;

        public DateTime Timestamp
        {
            get { return mTimestamp; }
        }
        public int Duration
        {
            get { return mDuration; }
        }
        public string VideoFilePath
        {
            get { return mVideoFilePath; }
        }

        /// <summary>
        /// The argument order is the timestamp, then the file path, then the duration.
        /// </summary>
        public VideoEndEvent(DateTime timestamp, string filePath, int duration)
        {
            mTimestamp = timestamp;
            mVideoFilePath = filePath;
            mDuration = duration;
        }
    }
}
