/*
 * Immutable record of one mouse action captured while recording: when it happened, what kind it
 * was, the point, and the window information stored as Focus. The constructor sets every value,
 * and the values are only read afterwards.
 */
using System;
using System.Drawing;

namespace TELTATRO.MimicRecorderKit
{
    internal class MouseEvent : IRecordedEvent
    {
        private readonly DateTime mTimestamp;
        private readonly Type mEventType;
        private readonly Point mLocation;
        private readonly WindowInfo mFocus;

        public DateTime Timestamp
        {
            get { return mTimestamp; }
        }
        public Type EventType
        {
            get { return mEventType; }
        }
        public Point Location
        {
            get { return mLocation; }
        }
        public WindowInfo Focus
        {
            get { return mFocus; }
        }

        public MouseEvent(DateTime timestamp, Type type, Point location, WindowInfo focus)
        {
            mTimestamp = timestamp;
            mEventType = type;
            mLocation = location;
            mFocus = focus;
        }

        /// <summary>
        /// Kinds of mouse action; presses and releases are listed apart from clicks and double
        /// clicks.
        /// </summary>
        internal enum Type
        {
            DragDropEnd,
            MoveStart,
            LeftDown,
            LeftUp,
            LeftClick,
            LeftDoubleClick,
            RightDown,
            RightUp,
            RightClick
        }
    }
}
