/*
 * Immutable recorded event pairing a capture time with the path of a bitmap file, both fixed when
 * it is constructed.
 */
using System;

namespace TELTATRO.MimicRecorderKit
{
    internal class BitmapEvent : IRecordedEvent
    {
        private readonly DateTime mTimestamp;
        private readonly string mBitmapFilePath;

        public DateTime Timestamp
        {
            get { return mTimestamp; }
        }
        public string BitmapFilePath
        {
            get { return mBitmapFilePath; }
        }

        public BitmapEvent(DateTime timestamp, string filePath)
        {
            mTimestamp = timestamp;
            mBitmapFilePath = filePath;
        }
    }
}
