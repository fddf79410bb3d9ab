/*
 * Immutable recorded event for the end of typing. It holds the time, the typed text, the field's
 * on-screen rectangle and its font information, all fixed by the constructor and only read
 * afterwards through the properties.
 */
using System;
using System.Drawing;

namespace TELTATRO.MimicRecorderKit
{
    internal class TypingEndEvent : IRecordedEvent
    {
        private readonly DateTime mTimestamp;
        private readonly Rectangle mRectangle;
        private readonly FontInfo mFont;
        private readonly string mText;

        public DateTime Timestamp
        {
            get { return mTimestamp; }
        }
        public string Text
        {
            get { return mText; }
        }
        public Rectangle Rectangle
        {
            get { return mRectangle; }
        }
        public FontInfo Font
        {
            get { return mFont; }
        }

        public TypingEndEvent(DateTime timestamp, string text, Rectangle rectangle, FontInfo font)
        {
            mTimestamp = timestamp;
            mText = text;
            mRectangle = rectangle;
            mFont = font;
        }
    }
}
