/*
 * Holds only a timestamp, fixed at construction and exposed read-only through IRecordedEvent.
 */
using System;


namespace TELTATRO.MimicRecorderKit {
	
	
	internal class VideoStartEvent : IRecordedEvent {
		
		private readonly DateTime mTimestamp;
		public DateTime Timestamp {
			get { return this.mTimestamp; }
		}
		
		
		public VideoStartEvent(DateTime timestamp) {
			this.mTimestamp = timestamp;
		}
	}
}
