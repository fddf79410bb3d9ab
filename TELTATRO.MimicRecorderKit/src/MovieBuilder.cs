/*
 * Turns a time-ordered transcript of recorded events into frames and shapes inside a movie file.
 * BuildMovie walks the events once and keeps mutable state: the current frame and its start time,
 * the last mouse location and time, and when typing began. Bitmap events open new frames, while
 * clicks and typing add hot rectangles, cursors, input boxes and bubbles to the current frame.
 * Before a frame is left behind, or when recording ends, FinalizeCurrentFrame fixes its duration,
 * adds a static cursor, times its bubble and turns absolute shape times into fractions of the
 * frame. Audio and video recordings are moved to temporary files and attached to the movie or to
 * the current frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using Point=System.Drawing.Point;
using Rectangle=System.Drawing.Rectangle;
using Size=System.Drawing.Size;

namespace TELTATRO.MimicRecorderKit
{
	class MovieBuilder
	{
		/// <summary>
		/// Per-run state: the transcript, the destination movie and the shape factory are set once
		/// in the constructor, while the Current* properties below are reset by Initialize and
		/// updated event by event.
		/// </summary>
		private IEnumerable<IRecordedEvent> mTranscript;
		private MimicMovieFile mMovie;
		private CreateShapeDelegate mCreateShape;
		private Options mOptions;
		/// <summary>
		/// Serves as two thresholds: a video shorter than this counts as a click rather than a
		/// drag, and no frame is given a shorter TimeSpan.
		/// </summary>
		private const int smMinimumMouseDragDuration = 500; // milliseconds
		private static int MinimumMouseDragDuration => smMinimumMouseDragDuration;
		private static string ClickText => smClickText;
		private static readonly string smClickText = "Click";
		private static string DragText => smDragText;
		private static readonly string smDragText = "Drag";

		private IEnumerable<IRecordedEvent> Transcript => mTranscript;
		private MimicMovieFile Movie => mMovie;
		private Rectangle MovieRectangle => Movie.InnerRectangle;
		private CreateShapeDelegate CreateShape => mCreateShape;
		private bool MustAddBubbles => mOptions.AddBubbles;
		private DateTime CurrentFrameStart { get { return mCurrentFrameStart; } set { mCurrentFrameStart = value; } }
		private DateTime mCurrentFrameStart;
		private MimicFrameFile CurrentFrame { get { return mCurrentFrame; } set { mCurrentFrame = value; } }
		private MimicFrameFile mCurrentFrame;
		private Point CurrentMouseLocation { get { return mCurrentMouseLocation; } set { mCurrentMouseLocation = value; } }
		private Point mCurrentMouseLocation;
		private DateTime CurrentMouseTimeStamp { get { return mCurrentMouseTimeStamp; } set { mCurrentMouseTimeStamp = value; } }
		private DateTime mCurrentMouseTimeStamp;
		private DateTime CurrentTypingStartTimeStamp { get { return mCurrentTypingStartTimeStamp; } set { mCurrentTypingStartTimeStamp = value; } }
		private DateTime mCurrentTypingStartTimeStamp;
		/// <summary>
		/// True when the current frame already holds a shape whose Type is "Cursor". BuildMovie
		/// uses this to decide whether a new click needs a fresh frame.
		/// </summary>
		private bool CurrentFrameContainsCursor
		{
			get
			{
				var frame = CurrentFrame;
				if( frame == null )
					return false;

				var shapes = frame.AquireInnerShapes();
				if( shapes == null )
					return false;

				foreach( XmlNode shape in shapes.ChildNodes )
					if( XmlNodeWrapper.GetAttributeString(shape, "Type") == "Cursor" )
						return true;

				return false;
			}
		}


		public MovieBuilder(IEnumerable<IRecordedEvent> source, MimicMovieFile destination, CreateShapeDelegate createShape, Options options)
		{
			mTranscript = source;
			mMovie = destination;
			mCreateShape = createShape;
			// Stores a read-only copy, so setting AddBubbles on the builder's options throws.
			mOptions = options.ToReadOnly();
		}

		public void BuildMovie()
		{
			Initialize();

			// True between a VideoStartEvent and its VideoEndEvent. While it is set, every event
			// except audio, recording end and video end is skipped, so the bitmaps and mouse input
			// captured during the video add no frames or shapes.
			var mustDiscardBitmaps = false;

			foreach( var recordEvent in Transcript )
			{
				// done
				if( recordEvent is RecordingEndEvent )
				{
					FinalizeCurrentFrame(recordEvent.Timestamp);
					break;
				}

				// Audio is handled even while a video is running. Only the first audio that moves
				// successfully becomes the movie's SoundEffect; later files are still moved and
				// registered as temporary files.
				if( recordEvent is AudioEndEvent )
				{
					var e = (AudioEndEvent)recordEvent;
					var url = TryMoveFile(e.AudioFilePath);
					if( url != null )
					{
						var movieRootNode = new XmlNodeWrapper(Movie.Root);
						if( String.IsNullOrEmpty(movieRootNode.GetAttributeString("SoundEffect")) )
						{
							movieRootNode.SetAttribute("EnableSoundEffect", true);
							movieRootNode.SetAttribute("SoundEffect", url);
						}
					}
					continue;
				}

				if( recordEvent is VideoEndEvent || !mustDiscardBitmaps )
				{
					if( recordEvent is VideoStartEvent )
					{
						mustDiscardBitmaps = true;
					}
					
					else if( recordEvent is VideoEndEvent )
					{
						mustDiscardBitmaps = false;
						
						var e = (VideoEndEvent)recordEvent;
						// A drag shorter than 500 ms keeps no video: the preceding frame's "Drag"
						// bubble is relabelled "Click". A longer one sets the current frame's
						// TimeSpan to the video's duration, and SetCurrentFrameTimeSpan later
						// keeps any positive value.
						if( e.Duration < MinimumMouseDragDuration )
						{
							ReplacePreviousFrameDragText();
						}
						else
						{
							var url = TryMoveFile(e.VideoFilePath);
							if( url != null )
							{
								var currentFrameNode = new XmlNodeWrapper(CurrentFrame.Root);
								currentFrameNode.SetAttribute("TimeSpan", e.Duration);
								currentFrameNode.SetAttribute("Video", url);
							}
						}
					}

					else if( recordEvent is BitmapEvent )
					{
						var e = (BitmapEvent)recordEvent;
						
						// If the bitmap cannot be moved, no frame is opened and later shapes go to
						// the frame already in progress.
						var url = TryMoveFile(e.BitmapFilePath);
						if( url != null )
						{
							// The previous frame ends at the new bitmap's timestamp, so its
							// TimeSpan covers the time until this bitmap was captured.
							FinalizeCurrentFrame(e.Timestamp);
							CurrentFrame = Movie.AddFrame(url);
							CurrentFrame.SetProperty(new PropertyPath("prop", "EnableSoundEffect"), true);
							CurrentFrame.SetProperty(new PropertyPath("prop", "StopPreviousSound"), false);
							CurrentFrameStart = e.Timestamp;
						}
					}

					else if( recordEvent is MouseEvent )
					{
						var e = (MouseEvent)recordEvent;
						// Mouse events outside the movie area are ignored completely and do not
						// update the last known mouse location.
						if( MovieRectangle.Contains(e.Location) )
						{
							if( e.EventType == MouseEvent.Type.LeftDown || e.EventType == MouseEvent.Type.RightDown || e.EventType == MouseEvent.Type.LeftClick || e.EventType == MouseEvent.Type.RightClick || e.EventType == MouseEvent.Type.LeftDoubleClick )
							{
								// The current frame already has a cursor from an earlier click, so
								// it is closed at the previous mouse time. A new frame that reuses
								// the previous bitmap is opened, and the new click gets its own
								// frame.
								if( CurrentFrameContainsCursor )
								{
									FinalizeCurrentFrame(CurrentMouseTimeStamp);
									var frames = XmlNodeWrapper.AquireChild(Movie.Root, "Frames");
									var frame = new MimicFrameFile(Movie);
									Movie.NormalFrames.Add(frame);
									var frameNode = XmlNodeWrapper.AddChild(frames, "Frame");
									XmlNodeWrapper.SetAttribute(frameNode, "UsePreviousBitmap", true);
									XmlNodeWrapper.SetAttribute(frameNode, "EnableSoundEffect", true);
									XmlNodeWrapper.SetAttribute(frameNode, "StopPreviousSound", false);
									frame.LoadNode(frameNode);
									CurrentFrame = frame;
									CurrentFrameStart = CurrentMouseTimeStamp;
								}
								AddClick(e);
							}
							// Stored after AddClick so that the click's cursor animates from the
							// previous location to this one.
							CurrentMouseLocation = e.Location;
							CurrentMouseTimeStamp = e.Timestamp;
						}
					}

					else if( recordEvent is TypingStartEvent )
					{
						CurrentTypingStartTimeStamp = recordEvent.Timestamp;
					}

					else if( recordEvent is TypingEndEvent )
					{
						AddTyping((TypingEndEvent)recordEvent);
					}
				}
			}
		}

		/// <summary>
		/// Resets per-run state. The default DateTime values serve as "not set" markers, which
		/// SetCurrentFrameTimeSpan rejects.
		/// </summary>
		private void Initialize()
		{
			CurrentFrameStart = new DateTime();
			CurrentFrame = null;
			CurrentMouseLocation = Point.Empty;
			CurrentMouseTimeStamp = new DateTime();
			CurrentTypingStartTimeStamp = new DateTime();
		}

		/// <summary>
		/// The order matters: the TimeSpan must exist before RelativizeCurrentFrameShapeTimeSpans
		/// divides by it, and the cursor and bubble timing are adjusted while shape times are still
		/// absolute.
		/// </summary>
		private void FinalizeCurrentFrame(DateTime end)
		{
			SetCurrentFrameTimeSpan(end);
			EnsureCurrentFrameHasCursor();
			AdjustCurrentFrameBubble();
			RelativizeCurrentFrameShapeTimeSpans();
		}

		/// <summary>
		/// A frame with a positive TimeSpan, for example one set from a video duration, is left
		/// unchanged. Otherwise the span is the rounded time from frame start to end, raised to at
		/// least 500 ms, so a 320 ms frame is stored as 500. It throws if either time is unset or
		/// if the start is not before the end.
		/// </summary>
		private void SetCurrentFrameTimeSpan(DateTime end)
		{
			var frame = CurrentFrame;
			if( frame == null )
				return;
			
			var frameNode = new XmlNodeWrapper(CurrentFrame.Root);
			var milliseconds = frameNode.GetAttributeInt("TimeSpan", -1);
			if( milliseconds > 0 )
				return;

			var start = CurrentFrameStart;
			if( start == new DateTime() || end == new DateTime() || start >= end )
				throw new ArgumentException();

			var totalMilliseconds = (end - start).TotalMilliseconds;
			var roundedTotalMilliseconds = (int)Math.Round(totalMilliseconds);
			var adjustedTotalMilliseconds = Math.Max(roundedTotalMilliseconds, MinimumMouseDragDuration);
			frameNode.SetAttribute("TimeSpan", adjustedTotalMilliseconds);
		}

		/// <summary>
		/// Adds a static cursor at the last mouse location unless the frame has a Video attribute
		/// or already holds a Cursor, InputBox or TypingBox shape. A mouse location of Point.Empty
		/// means no position is known, so a real position at the movie origin is treated the same
		/// way.
		/// </summary>
		private void EnsureCurrentFrameHasCursor()
		{
			var frame = CurrentFrame;
			if( frame == null )
				return;

			if( XmlNodeWrapper.GetAttributeString(frame.Root, "Video") != null )
				return;
			
			var shapes = frame.AquireInnerShapes();
			foreach( XmlNode shape in shapes )
			{
				var type = XmlNodeWrapper.GetAttributeString(shape, "Type");
				if( type == "Cursor" )
					return;
				if( type == "InputBox" || type == "TypingBox" )
					return;
			}
			
			if( CurrentMouseLocation != Point.Empty )
				AddCursorShape(ScreenToMovie(CurrentMouseLocation));
		}

		/// <summary>
		/// Uses the last Bubble together with the last TypingBox, or the last Cursor that has an
		/// animation end point, and gives the bubble a fade-in timed against that shape. Nothing
		/// changes unless both exist, the shape has absolute start and end times, it ends at least
		/// 2000 ms after the frame starts, and it starts at least 500 ms after.
		/// </summary>
		private void AdjustCurrentFrameBubble()
		{
			// get bubble & shape
			var frame = CurrentFrame;
			if( frame == null )
				return;

			XmlNode bubble = null;
			XmlNode shape = null;
			var shapes = frame.AquireInnerShapes();
			foreach( XmlNode e in shapes )
			{
				switch( XmlNodeWrapper.GetAttributeString(e, "Type") )
				{
					case "Bubble":
						bubble = e;
						break;
					case "TypingBox":
						shape = e;
						break;
					case "Cursor":
						if( XmlNodeWrapper.GetAttributeString(e, "AnimationEndX") != null && XmlNodeWrapper.GetAttributeString(e, "AnimationEndY") != null )
							shape = e;
						break;
				}
			}

			if( bubble == null || shape == null )
				return;

			// get dates
			var shapeStart = XmlNodeWrapper.GetAttributeDateTime(shape, "StartTimeAbsolute", DateTime.MinValue);
			if( shapeStart.Equals(DateTime.MinValue) )
				return;
				
			var shapeEnd = XmlNodeWrapper.GetAttributeDateTime(shape, "EndTimeAbsolute", DateTime.MinValue);
			if( shapeEnd.Equals(DateTime.MinValue) )
				return;
			
			var frameStart = CurrentFrameStart;

			// ensure bubble must be adjusted
			{
				var shapeDuration = (shapeEnd - frameStart);
				if( shapeDuration.TotalMilliseconds < 2000 )
					return;

				var shapeDelay = (shapeStart - frameStart).TotalMilliseconds;
				if( shapeDelay < 500 )
					return;
			}

			// get start & duration
			DateTime bubbleStart;
			double bubbleDurationInSeconds;
			{
				var shapeDelay = (shapeStart - frameStart).TotalMilliseconds;
				// Worked cases: a delay of 1500 ms starts the bubble 500 ms into the frame; a
				// delay of 800 ms starts it at 300 ms, 500 ms before the shape. Both use a 0.5 s
				// fade. The last branch is reached only when the delay is exactly 500 ms, which
				// gives a 0.5 s fade from the frame start.
				if( shapeDelay > 1000 )
				{
					bubbleStart = frameStart + TimeSpan.FromMilliseconds(500);
					bubbleDurationInSeconds = 0.5;
				}
				else if( shapeDelay > 500 )
				{
					bubbleStart = shapeStart - TimeSpan.FromMilliseconds(500);
					bubbleDurationInSeconds = 0.5;
				}
				else
				{
					bubbleStart = frameStart;
					bubbleDurationInSeconds = (double)shapeDelay / 1000.0;
				}
			}

			var bubbleNode = new XmlNodeWrapper(bubble);
			bubbleNode.SetAttribute("TimeSpanned", true);
			bubbleNode.SetAttribute("StartTimeAbsolute", bubbleStart);
			bubbleNode.SetAttribute("InAnimation", "Fade(Duration=" + Value.GetStringValue(bubbleDurationInSeconds) + ")");
		}

		/// <summary>
		/// Converts StartTimeAbsolute and EndTimeAbsolute into StartTime and EndTime fractions of
		/// the frame's TimeSpan, then removes the absolute attributes. Shapes marked TimeSpanned
		/// false, such as the static cursor, are left as they are.
		/// </summary>
		private void RelativizeCurrentFrameShapeTimeSpans()
		{
			var frame = CurrentFrame;
			if( frame == null )
				return;

			var shapes = frame.AquireInnerShapes();
			if( shapes.ChildNodes.Count <= 0 )
				return;
			
			var frameTimeSpanInMilliseconds = CurrentFrameStart;
			var timeSpanInMilliseconds = XmlNodeWrapper.GetAttributeInt(frame.Root, "TimeSpan", -1);
			var fullSpan = new TimeSpan(0, 0, 0, 0, timeSpanInMilliseconds);
			var frameEnd = frameTimeSpanInMilliseconds + fullSpan;
			if( timeSpanInMilliseconds < 0 )
				throw new InvalidOperationException();

			
			foreach( XmlNode shape in shapes )
			{
				var shouldBeTimeSpanned = XmlNodeWrapper.GetAttributeBool(shape, "TimeSpanned", true);
				if( shouldBeTimeSpanned )
				{
					var absoluteStart = XmlNodeWrapper.GetAttributeDateTime(shape, "StartTimeAbsolute");
					// A missing start becomes the frame start and a missing end becomes the frame
					// end, so an untimed shape spans the whole frame.
					if( absoluteStart.Equals(DateTime.MinValue) )
						absoluteStart = frameTimeSpanInMilliseconds;

					var absoluteEnd = XmlNodeWrapper.GetAttributeDateTime(shape, "EndTimeAbsolute");
					if( absoluteEnd.Equals(DateTime.MinValue) )
						absoluteEnd = frameEnd;

					// Example: with a TimeSpan of 2000 ms, a shape running from 500 to 2500 ms
					// gets a start of 0.25 and an end of 1.25, which is clamped to 1. The start is
					// kept within 0 to 0.99 and the end within 0.01 to 1, so every shape is
					// visible for some part of the frame.
					var startSpan = absoluteStart - frameTimeSpanInMilliseconds;
					var startRatio = startSpan.TotalMilliseconds / fullSpan.TotalMilliseconds;
					startRatio = Math.Max(startRatio, 0);
					startRatio = Math.Min(startRatio, 0.99);

					var endSpan = absoluteEnd - frameTimeSpanInMilliseconds;
					var endRatio = endSpan.TotalMilliseconds / fullSpan.TotalMilliseconds;
					endRatio = Math.Max(endRatio, 0.01);
					endRatio = Math.Min(endRatio, 1);

					XmlNodeWrapper.SetAttribute(shape, "StartTime", startRatio);
					XmlNodeWrapper.SetAttribute(shape, "EndTime", endRatio);
					XmlNodeWrapper.RemoveAttribute(shape, "StartTimeAbsolute");
					XmlNodeWrapper.RemoveAttribute(shape, "EndTimeAbsolute");
				}
			}
		}

		/// <summary>
		/// Relabels bubbles in the frame before the current one, and leaves it alone if that frame
		/// has a Video attribute. Every occurrence of "Drag" in a bubble's text becomes "Click",
		/// and "Right-Drag" becomes "Right-Click".
		/// </summary>
		private void ReplacePreviousFrameDragText()
		{
			// get previous frame
			var frame = CurrentFrame;
			if( frame == null )
				return;

			var previousFrame = frame.PreviousFrame;
			if( previousFrame == null )
				return;

			if( XmlNodeWrapper.GetAttributeString(previousFrame.Root, "Video") != null )
				return;

			var shapes = previousFrame.AquireInnerShapes();
			if( shapes == null )
				return;
			
			foreach( XmlNode shape in shapes )
			{
				var type = XmlNodeWrapper.GetAttributeString(shape, "Type");
				if( type != "Bubble" )
					continue;

				shape.InnerText = shape.InnerText.Replace(DragText, ClickText);
			}
		}

		/// <summary>
		/// Adds three shapes for one mouse press or click: a hot rectangle, a cursor animated from
		/// the previous mouse location to this one, and a bubble. Like the other Add* methods, it
		/// expects a bitmap to have opened CurrentFrame already.
		/// </summary>
		private void AddClick(MouseEvent e)
		{
			var frame = CurrentFrame;
			var pointStart = ScreenToMovie(CurrentMouseLocation);
			var pointEnd = ScreenToMovie(e.Location);
			// The default target is a 48 by 48 square centred on the click, so a click at
			// (200,150) gives (176,126,48,48). A hot item rectangle takes priority and is shifted
			// by the client rectangle's origin, and failing that the whole client rectangle is
			// used.
			var hotRect = new Rectangle(0, 0, 48, 48);
			hotRect.X = pointEnd.X - hotRect.Width / 2;
			hotRect.Y = pointEnd.Y - hotRect.Height / 2;
			if( e.Focus.HotItemRectangle != Rectangle.Empty )
			{
				hotRect = e.Focus.HotItemRectangle;
				if( e.Focus.ClientRectangle != Rectangle.Empty )
				{
					hotRect.X += e.Focus.ClientRectangle.X;
					hotRect.Y += e.Focus.ClientRectangle.Y;
				}
				hotRect = ScreenToMovie(hotRect);
			}
			else if( e.Focus.ClientRectangle != Rectangle.Empty )
			{
				hotRect = ScreenToMovie(e.Focus.ClientRectangle);
			}
			AddHotRectangleShape(hotRect);
			AddCursorShape(pointStart, pointEnd);
			string bubbleText =
				e.EventType == MouseEvent.Type.LeftDown ? DragText :
				e.EventType == MouseEvent.Type.RightDown ? "Right-Drag" :
				e.EventType == MouseEvent.Type.LeftClick ? ClickText :
				e.EventType == MouseEvent.Type.RightClick ? "Right-Click" :
				e.EventType == MouseEvent.Type.LeftDoubleClick ? "Double-Click" :
				null;
			string contextText = null;
			// Hot item text is preferred to the window text. Text longer than 40 characters is cut
			// to 40 and followed by "...", giving a bubble such as: Click "OK".
			if( !String.IsNullOrEmpty(e.Focus.HotItemText) )
				contextText = e.Focus.HotItemText;
			else if( !String.IsNullOrEmpty(e.Focus.Text) )
				contextText = e.Focus.Text;
			if( !String.IsNullOrEmpty(contextText) )
			{
				if( contextText.Length > 40 )
					contextText = contextText.Substring(0, 40) + "...";
				bubbleText += " \"" + contextText + "\"";
			}
			AddBubbleShape(bubbleText, pointEnd);
		}

		/// <summary>
		/// The typing box records when typing started and ended, which lets
		/// AdjustCurrentFrameBubble time the bubble. The input box expects the typed text as its
		/// correct entry. A bubble pointing at the rectangle's centre is added only when some text
		/// was typed.
		/// </summary>
		private void AddTyping(TypingEndEvent e)
		{
			var rectangle = ScreenToMovie(e.Rectangle);
			AddTypingBoxShape(e.Text, rectangle, CurrentTypingStartTimeStamp, e.Timestamp, e.Font);
			AddInputBoxShape(e.Text, rectangle);

			if( !String.IsNullOrEmpty(e.Text) )
			{
				string bubbleText = "Enter \"" + e.Text + "\"";
				Point hotspot = GetCenter(rectangle);
				AddBubbleShape(bubbleText, hotspot);
			}
		}

		/// <summary>
		/// Moves the file to a new temporary URL with the same extension and registers it with the
		/// movie. Any failure returns null, and callers then skip the event's file.
		/// </summary>
		private IUrl TryMoveFile(string sourceFile)
		{
			try
			{
				IUrl source = new Url(sourceFile);
				var destinationFile = Url.GenerateTemporary(source.Extension);
				FileSystem.Shared.MoveFile(source, destinationFile);
				Movie.TempUrlList.Add(destinationFile);
				return destinationFile;
			}
			catch { }
			return null;
		}

		/// <summary>
		/// Both overloads only subtract the movie rectangle's origin; sizes are not scaled.
		/// </summary>
		private Point ScreenToMovie(Point screenPoint)
		{
			Rectangle movieRectangle = MovieRectangle;
			Point point = screenPoint;
			point.X -= movieRectangle.X;
			point.Y -= movieRectangle.Y;
			return point;
		}

		protected Rectangle ScreenToMovie(Rectangle screenRectangle)
		{
			Rectangle movieRectangle = MovieRectangle;
			Rectangle resultZero = screenRectangle;
			resultZero.X -= movieRectangle.X;
			resultZero.Y -= movieRectangle.Y;
			return resultZero;
		}
		/// <summary>
		/// Rounds the midpoint, so (10,20,100,40) gives (60,40).
		/// </summary>
		private Point GetCenter(RectangleF r)
		{
			return new Point(
				(int)Math.Round(r.X + r.Width / 2f),
				(int)Math.Round(r.Y + r.Height / 2f)
			);
		}

		private void AddHotRectangleShape(Rectangle hotRectangle)
		{
			var frame = CurrentFrame;
			var hotNode = XmlNodeWrapper.AddChild(frame.AquireInnerShapes(), "Shape");
			var hotWrapper = new XmlNodeWrapper(hotNode);
			hotWrapper.SetAttribute("Type", "Rectangle");
			hotWrapper.SetAttribute("PaddingLeft", 0);
			hotWrapper.SetAttribute("PaddingBottom", 0);
			hotWrapper.SetAttribute("PaddingRight", 0);
			hotWrapper.SetAttribute("PaddingTop", 0);
			hotWrapper.SetAttribute("LineWidth", "0");
			hotWrapper.SetAttribute("PaddingLeft", "0");
			hotWrapper.SetAttribute("PaddingRight", "0");
			hotWrapper.SetAttribute("PaddingTop", "0");
			hotWrapper.SetAttribute("PaddingBottom", "0");
			hotWrapper.SetAttribute("Width", hotRectangle.Width);
			hotWrapper.SetAttribute("Height", hotRectangle.Height);
			hotWrapper.SetAttribute("X", hotRectangle.X);
			hotWrapper.SetAttribute("Y", hotRectangle.Y);
			RecorderController.AddTargetsAndConditions(hotNode);
		}

		/// <summary>
		/// The cursor starts centred on the start point, with its 32 by 32 size offset by 16, and
		/// its animation ends at the end point. The XML is read while the factory shape is still
		/// undisposed and is then appended to the frame as markup.
		/// </summary>
		private void AddCursorShape(Point start, Point end)
		{
			var frame = CurrentFrame;
			// create
			XmlNode cursor = null;
			using( var shape = CreateShape("Cursor") )
			{
				cursor = shape.XmlSource;
			}
			var wrapper = new XmlNodeWrapper(cursor);
			var size = new Size(32, 32);
			wrapper.SetAttribute("Transparency", 1);
			wrapper.SetAttribute("Width", size.Width);
			wrapper.SetAttribute("Height", size.Height);
			wrapper.SetAttribute("X", start.X - size.Width / 2);
			wrapper.SetAttribute("Y", start.Y - size.Height / 2);
			wrapper.SetAttribute("AnimationEndX", end.X);
			wrapper.SetAttribute("AnimationEndY", end.Y);
			RecorderController.AddTargetsAndConditions(cursor);
			XmlNodeWrapper.AppendChildren(frame.AquireInnerShapes(), cursor.OuterXml);
		}

		private void AddCursorShape(Point start)
		{
			var frame = CurrentFrame;
			// create
			XmlNode cursor = null;
			using( var shape = CreateShape("Cursor") )
			{
				cursor = shape.XmlSource;
			}
			var wrapper = new XmlNodeWrapper(cursor);
			var size = new Size(32, 32);
			wrapper.SetAttribute("Width", size.Width);
			wrapper.SetAttribute("Height", size.Height);
			wrapper.SetAttribute("X", start.X - size.Width / 2);
			wrapper.SetAttribute("Y", start.Y - size.Height / 2);
			// Marked as not time-spanned, so relativizing leaves it unchanged and it stays visible
			// for the whole frame.
			wrapper.SetAttribute("TimeSpanned", false);
			RecorderController.AddTargetsAndConditions(cursor);
			XmlNodeWrapper.AppendChildren(frame.AquireInnerShapes(), cursor.OuterXml);
		}

		private void AddTypingBoxShape(string typedText, Rectangle rectangle, DateTime typingStart, DateTime typingEnd, FontInfo font)
		{
			var frame = CurrentFrame;
			// create
			XmlNode typingInputBox = null;
			using( var shape = CreateShape("TypingBox") )
			{
				typingInputBox = shape.XmlSource;
			}
			var wrapper = new XmlNodeWrapper(typingInputBox);
			wrapper.SetAttribute("PaddingLeft", "0");
			wrapper.SetAttribute("PaddingRight", "0");
			wrapper.SetAttribute("PaddingTop", "0");
			wrapper.SetAttribute("PaddingBottom", "0");
			wrapper.SetAttribute("X", rectangle.X);
			wrapper.SetAttribute("Y", rectangle.Y);
			wrapper.SetAttribute("Width", rectangle.Width);
			wrapper.SetAttribute("Height", rectangle.Height);
			// These absolute times are consumed by AdjustCurrentFrameBubble and then converted to
			// fractions by RelativizeCurrentFrameShapeTimeSpans.
			wrapper.SetAttribute("StartTimeAbsolute", typingStart);
			wrapper.SetAttribute("EndTimeAbsolute", typingEnd);
			if( !String.IsNullOrEmpty(font.Name) )
				wrapper.SetAttribute("FontFamily", font.Name);
			if( font.SizeInPoints > 0 )
				wrapper.SetAttribute("FontSize", font.SizeInPoints + "pt");
			if( font.Italic )
				wrapper.SetAttribute("FontStyle", "italic");
			if( font.Bold )
				wrapper.SetAttribute("FontWeight", "bold");
			if( !String.IsNullOrEmpty(typedText) )
				wrapper.SetAttribute("TypedText", typedText);
			RecorderController.AddTargetsAndConditions(typingInputBox);
			XmlNodeWrapper.AppendChildren(frame.AquireInnerShapes(), typingInputBox.OuterXml);
		}

		private void AddInputBoxShape(string typedText, Rectangle rectangle)
		{
			var frame = CurrentFrame;
			XmlNode inputNode = XmlNodeWrapper.AddChild(frame.AquireInnerShapes(), "Shape");
			XmlNodeWrapper inputWrapper = new XmlNodeWrapper(inputNode);
			inputWrapper.SetAttribute("Type", "InputBox");
			inputWrapper.SetAttribute("LineWidth", "0");
			inputWrapper.SetAttribute("PaddingLeft", "0");
			inputWrapper.SetAttribute("PaddingRight", "0");
			inputWrapper.SetAttribute("PaddingTop", "0");
			inputWrapper.SetAttribute("PaddingBottom", "0");
			inputWrapper.SetAttribute("X", rectangle.X);
			inputWrapper.SetAttribute("Y", rectangle.Y);
			inputWrapper.SetAttribute("Width", rectangle.Width);
			inputWrapper.SetAttribute("Height", rectangle.Height);
			inputWrapper.SetAttribute("InputCorrectEntries", typedText);
			RecorderController.AddTargetsAndConditions(inputNode);
		}

		/// <summary>
		/// Does nothing unless the options enable bubbles. The bubble is placed 60 px from the
		/// hotspot on its roomier side. For example, with a hotspot at (700,100) in an 800 by 600
		/// movie, it goes to the left, ending 60 px before the hotspot, and 60 px below it at Y
		/// 160.
		/// </summary>
		private void AddBubbleShape(string text, Point hotspot)
		{
			if( !MustAddBubbles )
				return;

			XmlNode bubble = null;
			using( var shape = (BubbleShape)CreateShape("Bubble") )
			{
				bubble = shape.XmlSource;
				bubble.InnerText = text;
				var bubbleWrapper = new XmlNodeWrapper(bubble);
				bubbleWrapper.SetAttribute("Type", "Bubble");
				bubbleWrapper.SetAttribute("PaddingLeft", "0");
				bubbleWrapper.SetAttribute("PaddingRight", "0");
				bubbleWrapper.SetAttribute("PaddingTop", "0");
				bubbleWrapper.SetAttribute("PaddingBottom", "0");
				bubbleWrapper.SetAttribute("Width", 100);
				bubbleWrapper.SetAttribute("Height", 100);
				// Reinit follows the placeholder 100 by 100 size so that FitRectangleToText
				// measures from it. It is called again after X and Y are written and before
				// DefiningRectangle is read.
				shape.Reinit();
				shape.FitRectangleToText();
				Rectangle movieRectangle = MovieRectangle;
				int yTop = hotspot.Y;
				int yBottom = movieRectangle.Height - hotspot.Y;
				int xLeft = hotspot.X;
				int xRight = movieRectangle.Width - hotspot.X;
				const int margin = 60;
				if( xLeft > xRight ) // if grossly to the right
				{
					double xLocationAsDouble = hotspot.X - margin - shape.TextBounds.Width - margin;
					int xLocation = (int)Math.Round(xLocationAsDouble);
					bubbleWrapper.SetAttribute("X", xLocation);
				}
				else
				{
					bubbleWrapper.SetAttribute("X", hotspot.X + margin);
				}
				if( yTop > yBottom ) // if grossly down
				{
					double yLocationAsDouble = hotspot.Y - margin - shape.TextBounds.Height;
					int yLocation = (int)Math.Round(yLocationAsDouble);
					bubbleWrapper.SetAttribute("Y", yLocation);
				}
				else
				{
					bubbleWrapper.SetAttribute("Y", hotspot.Y + margin);
				}
				shape.Reinit();
				Point center = GetCenter(shape.DefiningRectangle);
				// The tip lies 70% of the way from the bubble's centre toward the hotspot, so it
				// points at the target without reaching it.
				double tipX = center.X + (hotspot.X - center.X) * 0.7;
				bubbleWrapper.SetAttribute("TipX", (int)Math.Round(tipX));
				double tipY = center.Y + (hotspot.Y - center.Y) * 0.7;
				bubbleWrapper.SetAttribute("TipY", (int)Math.Round(tipY));
			}
			RecorderController.AddTargetsAndConditions(bubble);
			var frame = CurrentFrame;
			XmlNodeWrapper.AppendChildren(frame.AquireInnerShapes(), bubble.OuterXml);
		}

		/// <summary>
		/// A writable value unless it was produced by ToReadOnly, in which case setting AddBubbles
		/// throws InvalidOperationException.
		/// </summary>
		internal struct Options
		{
			public bool AddBubbles {
				get { return mAddBubbles; }
				set {
					if( IsReadOnly )
						throw new InvalidOperationException();
					mAddBubbles = value;
				}
			}
			private bool mAddBubbles;
			private readonly bool mIsReadOnly;
			private bool IsReadOnly => mIsReadOnly;

			private Options(Options source)
			{
				mIsReadOnly = true;
				mAddBubbles = source.mAddBubbles;
			}

			public Options ToReadOnly()
			{
				return new Options(this);
			}
		}

		/// <summary>
		/// Factory for shapes by type name. AddBubbleShape casts the result for "Bubble" to
		/// BubbleShape.
		/// </summary>
		internal delegate Shape CreateShapeDelegate(string shapeType);
	}
}
