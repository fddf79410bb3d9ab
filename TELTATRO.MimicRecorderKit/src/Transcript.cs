/*
 * Turns an unordered list of recorded events into a cleaner sequence, once per instance. Process
 * sorts the events by timestamp. It then collapses runs of key releases in one control into either
 * a typing start/end pair or a video end event built from captured bitmaps. Next it merges each
 * button press directly followed by its release into a click, and optionally merges nearby left
 * clicks into double clicks. Every pass walks the list from the end, so inserts and removals at or
 * after the current index leave earlier, unvisited entries in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.WindowsMediaFormatKit;


namespace TELTATRO.MimicRecorderKit {
	internal class Transcript : List<IRecordedEvent> {
		
		/// <summary>
		/// Set by the first Process call; later calls return at once, even with different options.
		/// </summary>
		private bool mIsProcessed = false;
		
		private bool IsProcessed {
			get { return this.mIsProcessed; }
			set { this.mIsProcessed = value; }
		}
		

		public Transcript(int capacity) : base(capacity) {
		}

		#region Read-Only Members

		/// <summary>
		/// Options start writable; ToReadOnly returns a copy whose setters throw
		/// InvalidOperationException. A default value is writable because the flag defaults to
		/// false.
		/// </summary>
		internal struct ProcessOptions {
			
			private readonly bool mIsReadOnly;
			private bool mConvertDoubleClicks;
			private bool mConvertTypingIntoShapes;

			private bool IsReadOnly {
				get { return this.mIsReadOnly; }
			}
			public bool ConvertDoubleClicks {
				get { return this.mConvertDoubleClicks; }
				set {
					if (this.IsReadOnly) {
						throw new InvalidOperationException();
					}
					this.mConvertDoubleClicks = value;
				}
			}
			public bool ConvertTypingIntoShapes {
				get { return this.mConvertTypingIntoShapes; }
				set {
					if (this.IsReadOnly) {
						throw new InvalidOperationException();
					}
					this.mConvertTypingIntoShapes = value;
				}
			}

			private ProcessOptions(ProcessOptions source) {
				this.mIsReadOnly = true;
				this.mConvertDoubleClicks = source.mConvertDoubleClicks;
				this.mConvertTypingIntoShapes = source.mConvertTypingIntoShapes;
			}

			public ProcessOptions ToReadOnly() {
				return new ProcessOptions(this);
			}
		}

		#endregion Read-Only Members

		#region Processing

		public void Process(ProcessOptions options) {
			if (this.IsProcessed) {
				return;
			}
			this.IsProcessed = true;

			this.SortRecordedEvents();
			this.ConvertTypingEvents(options.ConvertTypingIntoShapes);
			this.ConvertClicks();
			if (options.ConvertDoubleClicks) {
				this.ConvertDoubleClicks();
			}
		}

		private void SortRecordedEvents() {
			// On equal timestamps, ordinary events come first, then BitmapEvents, then
			// RecordingEndEvent last. List.Sort is not stable, so same-ranked ties keep no
			// guaranteed order.
			this.Sort(delegate(IRecordedEvent x, IRecordedEvent y) {
				if (x.Timestamp < y.Timestamp) {
					return -1;
				}
				if (x.Timestamp > y.Timestamp) {
					return +1;
				}

				if (x is RecordingEndEvent) {
					return (y is RecordingEndEvent) ? 0 : +1;
				}
				if (y is RecordingEndEvent) {
					return -1;
				}

				if (x is BitmapEvent) {
					return (y is BitmapEvent) ? 0 : +1;
				}
				if (y is BitmapEvent) {
					return -1;
				}

				return 0;
			});
		}
		
		/// <summary>
		/// A run starts at the latest key release that is not Return or Tab. It grows backwards
		/// over earlier such releases with the same focus class name and hot item rectangle.
		/// BitmapEvents inside the run are passed over and do not end it, but any other event ends
		/// it.
		/// </summary>
		private void ConvertTypingEvents(bool convertTypingIntoShapes) {
			int lastIndex = -1;
			int firstIndex = -1;
			bool isConverting = false;
			string wndClass = null;
			Rectangle hotItemRect = new Rectangle();
			for (int index = this.Count - 1; index >= 0; index--) {
				IRecordedEvent recEvent = this[index];
				if (recEvent is BitmapEvent) {
					continue;
				}
				if (isConverting) {
					KeyUpEvent keyUpRecEvent;
					if ((recEvent is KeyUpEvent)
						&& (keyUpRecEvent = (KeyUpEvent)recEvent).Key != Keys.Return
						&& keyUpRecEvent.Key != Keys.Tab
						&& keyUpRecEvent.Focus.ClassName == wndClass
						&& keyUpRecEvent.Focus.HotItemRectangle == hotItemRect
					) {
						firstIndex = index;
						continue;
					}

					this.ConvertTypingEvent(firstIndex, lastIndex, convertTypingIntoShapes);
					isConverting = false;
					wndClass = null;
					hotItemRect = new Rectangle();
					
					// Re-examine the present index in case it's a KeyUpEvent.
					index = firstIndex;
					
					lastIndex = -1;
					firstIndex = -1;
					continue;
				}
				
				KeyUpEvent keyEvent;
				if ((recEvent is KeyUpEvent)
					&& (keyEvent = (KeyUpEvent)recEvent).Key != Keys.Return
					&& keyEvent.Key != Keys.Tab
				) {
					isConverting = true;
					lastIndex = index;
					firstIndex = index;
					wndClass = keyEvent.Focus.ClassName;
					hotItemRect = keyEvent.Focus.HotItemRectangle;
				}
			}
			// A run that reaches the start of the list is converted here.
			if (isConverting) {
				this.ConvertTypingEvent(firstIndex, lastIndex, convertTypingIntoShapes);
			}
		}

		/// <summary>
		/// The end time comes from the event right after the run, or from the last key when the run
		/// closes the list.
		/// </summary>
		private void ConvertTypingEvent(int firstIndex, int lastIndex, bool convertTypingIntoShapes) {
			DateTime start = this[firstIndex].Timestamp;
			DateTime end = (lastIndex + 1 >= this.Count) ? this[lastIndex].Timestamp : this[lastIndex + 1].Timestamp;
			WindowInfo windowInfo = (this[lastIndex] as KeyUpEvent).Focus;
			bool hasText = EditControl.Matches(windowInfo.ClassName) ||
				(InternetExplorer.Matches(windowInfo.ClassName) && !string.IsNullOrEmpty(windowInfo.HotItemText));
			// Shapes are used only for an edit control, or for an InternetExplorer class with hot
			// item text; otherwise a video is made. Both events go in at lastIndex + 1, with start
			// inserted last so it sits before end.
			if (convertTypingIntoShapes && hasText) {
				string text = windowInfo.HotItemText ?? windowInfo.Text;
				Rectangle rect = (windowInfo.HotItemRectangle == new Rectangle()) ?
					windowInfo.ClientRectangle :
					windowInfo.HotItemRectangle;

				IRecordedEvent recEvent;
				
				recEvent = new TypingEndEvent(end, text, rect, windowInfo.Font);
				this.SmartInsert(lastIndex + 1, recEvent);
				
				recEvent = new TypingStartEvent(start);
				this.SmartInsert(lastIndex + 1, recEvent);
			} else {
				IList<BitmapEvent> bitmapList = this.GetTypingBitmaps(firstIndex, lastIndex);
				double milliseconds;
				IUrl video = Transcript.CreateVideo(bitmapList, out milliseconds);

				VideoEndEvent videoEvent = new VideoEndEvent(end,
					video.ToFileSystemPath(), (int)Math.Ceiling(milliseconds)
				);
				this.SmartInsert(lastIndex + 1, videoEvent);
			}

			// Inserting after the run first keeps firstIndex..lastIndex on it. This removal also
			// drops BitmapEvents that sat inside the run.
			for (int index = lastIndex; index >= firstIndex; index--) {
				this.RemoveAt(index);
			}	
			
			// Of consecutive BitmapEvents, keep only the last one.
			int startIndex = firstIndex;
			// The new event now sits at firstIndex, so this finds the first BitmapEvent after it;
			// only that one group is thinned.
			for (; startIndex < this.Count; startIndex++) {
				if (this[startIndex] is BitmapEvent) {
					break;
				}
			}
			while (true) {
				if (startIndex + 1 >= this.Count) {
					return;
				}
				if (this[startIndex + 1] is BitmapEvent == false) {
					return;
				}
				this.RemoveAt(startIndex);
			}
		}

		/// <summary>
		/// The end frame is the first bitmap at or after the last key, else the nearest one before
		/// it. The start frame is the nearest bitmap at or before the first key, and every
		/// BitmapEvent between them is returned. Example: bitmaps at 2, 6 and 9 with keys at 4..7
		/// give [2, 6, 9]. A missing start or a shared end throws, so at least two frames come
		/// back.
		/// </summary>
		private IList<BitmapEvent> GetTypingBitmaps(int firstKeyIndex, int lastKeyIndex) {
			int finalBitmapIndex = -1;
			for (int i = lastKeyIndex; i < this.Count; i++) {
				if (this[i] is BitmapEvent) {
					finalBitmapIndex = i;
					break;
				}
			}
			if (finalBitmapIndex < 0) {
				for (int i = lastKeyIndex; i >= 0; i--) {
					if (this[i] is BitmapEvent) {
						finalBitmapIndex = i;
						break;
					}
				}
				if (finalBitmapIndex < 0) {
					// The recording must have ended before any bitmap after the text was modified.
					throw new Exception();
				}
			}

			int startBitmapIndex = -1;
			for (int i = firstKeyIndex; i >= 0; i--) {
				if (this[i] is BitmapEvent) {
					startBitmapIndex = i;
					break;
				}
			}
			if (startBitmapIndex < 0) {
				// The recording must have started after the text was modified.
				throw new Exception();
			}
			if (startBitmapIndex == finalBitmapIndex) {
				// The user couldn't possible have modified the text this quickly.
				throw new Exception();
			}

			List<BitmapEvent> bitmapList = new List<BitmapEvent>(finalBitmapIndex - startBitmapIndex + 1);
			for (int i = startBitmapIndex; i <= finalBitmapIndex; i++) {
				if (this[i] is BitmapEvent) {
					bitmapList.Add(this[i] as BitmapEvent);
				}
			}

			return bitmapList.AsReadOnly();
		}

		/// <summary>
		/// Duration spans the first to the last bitmap, and frame size is read from the first file
		/// only.
		/// </summary>
		private static IUrl CreateVideo(IList<BitmapEvent> bitmapList, out double milliseconds) {
			DateTime start = bitmapList[0].Timestamp;
			DateTime end = bitmapList[bitmapList.Count - 1].Timestamp;
			milliseconds = (end - start).TotalMilliseconds;

			Size size;
			using (Image firstBitmap = Bitmap.FromFile(bitmapList[0].BitmapFilePath)) {
				size = firstBitmap.Size;
			}
			const int bpp = 32;
			int bitsPerFrame = bpp * size.Width * size.Height;
			// Frames per second rounded up, e.g. 3 frames over 1500 ms gives 2 fps.
			// Zero milliseconds here divides to infinity before the cast.
			int framesPerSecond = (int)Math.Ceiling(bitmapList.Count * 1000.0 / milliseconds);
			// The bit rate is sized for uncompressed 32-bit frames, e.g. 640x480 at 2 fps gives
			// 32*640*480*2 = 19,660,800.
			int bitRate = bitsPerFrame * framesPerSecond;
			// Milliseconds times 10000 gives 100-nanosecond ticks: 1500 ms over 3 frames gives
			// 10000 * 1500 / 3 = 5,000,000.
			long avgTimePerFrame = 10000L * (long)Math.Ceiling(milliseconds) / bitmapList.Count;
			int bufferWindow = (int)Math.Ceiling(milliseconds);

			IUrl result = Url.GenerateTemporary("wmv");
			using (VideoWindowsMediaWriter writer = new Wmv3VideoWindowsMediaWriter(result)) {
				writer.BitRate = bitRate;
				writer.AvgTimePerFrame = avgTimePerFrame;
				writer.BufferWindow = bufferWindow;
				foreach (BitmapEvent sample in bitmapList) {
					// Frames keep their real capture gaps as offsets from the first bitmap.
					double sampleTime = (sample.Timestamp - start).TotalMilliseconds;
					using (Bitmap sampleBitmap = (Bitmap)Bitmap.FromFile(sample.BitmapFilePath)) {
						writer.WriteSample(sampleBitmap, sampleTime);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Only the event directly before a LeftUp or RightUp is checked, because the pending state
		/// clears after one step whatever that event is. It pairs if it is the matching down button
		/// and shares the release's Focus or exact location.
		/// </summary>
		private void ConvertClicks() {
			int mouseUpIndex = -1;
			MouseEvent mouseUpEvent = null;
			bool isConverting = false;
			for (int i = this.Count - 1; i >= 0; i--) {
				IRecordedEvent recEvent = this[i];
				if (isConverting) {
					MouseEvent mouseEvent;
					if (recEvent is MouseEvent) {
						mouseEvent = recEvent as MouseEvent;
						bool leftClick = (mouseEvent.EventType == MouseEvent.Type.LeftDown
							&& mouseUpEvent.EventType == MouseEvent.Type.LeftUp
							&& (mouseEvent.Focus.Equals(mouseUpEvent.Focus) || mouseEvent.Location == mouseUpEvent.Location)
						);
						bool rightClick = (mouseEvent.EventType == MouseEvent.Type.RightDown
							&& mouseUpEvent.EventType == MouseEvent.Type.RightUp
							&& (mouseEvent.Focus.Equals(mouseUpEvent.Focus) || mouseEvent.Location == mouseUpEvent.Location)
						);
						if (leftClick || rightClick) {
							this.ConvertClick(i, mouseUpIndex);
						}
					}
					isConverting = false;
				} else {
					MouseEvent mouseEvent;
					if (recEvent is MouseEvent) {
						mouseEvent = recEvent as MouseEvent;
						if (mouseEvent.EventType == MouseEvent.Type.LeftUp || mouseEvent.EventType == MouseEvent.Type.RightUp) {
							mouseUpEvent = mouseEvent;
							mouseUpIndex = i;
							isConverting = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// The click takes the release's timestamp, location and focus, and replaces the press and
		/// the release.
		/// </summary>
		private void ConvertClick(int mouseDownIndex, int mouseUpIndex) {
			MouseEvent mouseUpEvent = (MouseEvent)this[mouseUpIndex];
			MouseEvent.Type type = (mouseUpEvent.EventType == MouseEvent.Type.LeftUp) ?
				MouseEvent.Type.LeftClick :
				MouseEvent.Type.RightClick;

			this.SmartInsert(
				mouseUpIndex + 1,
				new MouseEvent(mouseUpEvent.Timestamp, type, mouseUpEvent.Location, mouseUpEvent.Focus)
			);

			for (int i = mouseUpIndex; i >= mouseDownIndex; i--) {
				this.RemoveAt(i);
			}
		}

		/// <summary>
		/// Scanning backwards finds the later of two left clicks first. An earlier click pairs with
		/// it if it is less than the system double-click time before and inside a DoubleClickSize
		/// box centred on it. Events in between don't break the pair, and clearing the candidate
		/// after a match stops a click joining two double clicks.
		/// </summary>
		private void ConvertDoubleClicks() {
			int firstClickIndex = -1;
			DateTime firstClickTime = new DateTime();
			Rectangle doubleClickArea = Rectangle.Empty;
			bool isConverting = false;
			for (int i = this.Count - 1; i >= 0; i--) {
				IRecordedEvent recEvent = this[i];
				if (recEvent is MouseEvent) {
					MouseEvent mouseEvent = recEvent as MouseEvent;
					if (mouseEvent.EventType == MouseEvent.Type.LeftClick) {
						if (isConverting) {
							if ((firstClickTime - mouseEvent.Timestamp).TotalMilliseconds <
								SystemInformation.DoubleClickTime &&
								doubleClickArea.Contains(mouseEvent.Location)
							) {
								this.ConvertDoubleClick(i, firstClickIndex);
								isConverting = false;
								continue;
							}
						}
						firstClickIndex = i;
						firstClickTime = mouseEvent.Timestamp;
						Point mouseLoc = mouseEvent.Location;
						// Example: a 4x4 size at (100, 100) gives Rectangle(98, 98, 4, 4), holding
						// x and y from 98 up to 101.
						doubleClickArea = new Rectangle(
							mouseLoc.X - SystemInformation.DoubleClickSize.Width / 2,
							mouseEvent.Location.Y - SystemInformation.DoubleClickSize.Height / 2,
							SystemInformation.DoubleClickSize.Width,
							SystemInformation.DoubleClickSize.Height
						);
						isConverting = true;
						continue;
					}
				}
			} // end of conversion loop
		}

		/// <summary>
		/// The earlier click, the later one and everything between become one LeftDoubleClick with
		/// the later click's time, location and focus.
		/// </summary>
		private void ConvertDoubleClick(int firstIndex, int secondIndex) {
			MouseEvent secondClick = (MouseEvent)this[secondIndex];

			MouseEvent dblClick = new MouseEvent(secondClick.Timestamp,
				MouseEvent.Type.LeftDoubleClick,
				secondClick.Location, secondClick.Focus
			);
			SmartInsert(secondIndex + 1, dblClick);

			for (int i = secondIndex; i >= firstIndex; i--) {
				this.RemoveAt(i);
			}
		}

		/// <summary>
		/// Appends when the index is one past the end, otherwise inserts before the item there.
		/// </summary>
		private void SmartInsert(int index, IRecordedEvent item) {
			if (index == this.Count) {
				this.Add(item);
			} else {
				this.Insert(index, item);
			}
		}

		#endregion Processing
	}
}
