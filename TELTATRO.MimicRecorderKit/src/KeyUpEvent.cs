/*
 * Immutable record of a key release: when it happened, which key, and the window information
 * captured for the focus at that moment.
 */
using System;
using System.Windows.Forms;

namespace TELTATRO.MimicRecorderKit
{
	class KeyUpEvent : IRecordedEvent
	{
		private readonly DateTime mTimestamp;
		private readonly Keys mKey;
		private readonly WindowInfo mFocus;
		public DateTime Timestamp => mTimestamp;
		public Keys Key => mKey;
		public WindowInfo Focus => mFocus;

		public KeyUpEvent(DateTime timestamp, Keys key, WindowInfo focus)
		{
			mTimestamp = timestamp;
			mKey = key;
			mFocus = focus;
		}
	}
}
