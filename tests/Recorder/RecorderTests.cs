/*
 * Hand-built recordings go through the same steps the recorder's commit uses. Events with
 * timestamps offset from a fixed start go into a Transcript, which is processed and then read back
 * as a space-separated string of event kinds, or handed to MovieBuilder so the frames it writes
 * can be checked. A live Recorder is also driven on a shown form, with window messages sent
 * straight to its message filter. The countdown window is timed as well. Screenshots and other
 * files live in a folder made for each test instance and deleted with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicRecorderKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using Xunit;

namespace Tests
{
	/// <remarks>
	/// Every shape MovieBuilder adds (cursor, hot area, callout, typing and input box) takes its
	/// conditions from RecorderController.AddTargetsAndConditions, and Mono can't load
	/// RecorderController (its mRecordingActionsWindow is a WPF window). So the clicks and typing
	/// are followed here into the processed transcript, and MovieBuilder through the frames it
	/// makes without shapes: screenshots, clips and the audio.
	/// </remarks>
	public class RecorderTests : IDisposable
	{
		/// <summary>
		/// The recorded screen area: every screenshot is this size, the built movie takes it as its
		/// inner rectangle, and the countdown window is placed relative to its corner.
		/// </summary>
		static readonly Rectangle Area = new Rectangle(100, 100, 400, 300);
		/// <summary>
		/// Fixed base time, so each event is given as milliseconds after it and timestamps compare
		/// exactly.
		/// </summary>
		static readonly DateTime T0 = new DateTime(2020, 1, 1, 10, 0, 0);
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder under the
		/// temp path.
		/// </summary>
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));

		public RecorderTests()
		{
			Directory.CreateDirectory(mFolder);
		}

		public void Dispose()
		{
			// Recursive, so screenshots and any files the builder leaves in the folder, such as
			// 2500.png, go with it.
			Directory.Delete(mFolder, true);
		}

		static DateTime At(int ms)
		{
			return T0.AddMilliseconds(ms);
		}

		string File(string name)
		{
			string file = Path.Combine(mFolder, name);
			// Three bytes are enough: the tests only check whether these files are moved away or
			// stay where they are, never their content.
			System.IO.File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
			return file;
		}

		BitmapEvent Shot(int ms)
		{
			// Named by its time, so a test can later look for a given screenshot's file, for
			// example 2500.png.
			string file = Path.Combine(mFolder, ms + ".png");
			using (Bitmap bm = new Bitmap(Area.Width, Area.Height))
				bm.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			return new BitmapEvent(At(ms), file);
		}

		static WindowInfo Button(string caption)
		{
			// This rectangle lies inside Area and holds the click point (150, 120) used with it.
			return new WindowInfo("Button", IntPtr.Zero, caption, new Rectangle(130, 110, 60, 24), null, Rectangle.Empty);
		}

		static WindowInfo Edit(string text)
		{
			// Processing copies the edit's rectangle onto the typing box, which the first test
			// checks against TypingEndEvent.Rectangle.
			return new WindowInfo("Edit", IntPtr.Zero, text, new Rectangle(200, 300, 120, 20), null, Rectangle.Empty);
		}

		static MouseEvent Mouse(int ms, MouseEvent.Type type, int x, int y, WindowInfo focus)
		{
			return new MouseEvent(At(ms), type, new Point(x, y), focus);
		}

		/// <summary>As RecorderController.CommitRecording processes it.</summary>
		static Transcript Process(IEnumerable<IRecordedEvent> events, bool typingIntoShapes)
		{
			Transcript transcript = new Transcript(10);
			transcript.AddRange(events);
			Transcript.ProcessOptions options = new Transcript.ProcessOptions();
			// Double clicks are always merged here; the flag decides whether typing becomes a box
			// or a clip, and every call in this class passes true.
			options.ConvertDoubleClicks = true;
			options.ConvertTypingIntoShapes = typingIntoShapes;
			transcript.Process(options.ToReadOnly());
			return transcript;
		}

		static string Kinds(IEnumerable<IRecordedEvent> events)
		{
			// Mouse events are named by their EventType and other events by class name without
			// "Event", so a TypingEndEvent shows as TypingEnd and a BitmapEvent as Bitmap.
			return string.Join(" ", events.Select(e => e is MouseEvent ? ((MouseEvent)e).EventType.ToString() : e.GetType().Name.Replace("Event", "")));
		}

		static MimicMovieFile Build(Transcript transcript)
		{
			MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
			movie.InnerRectangle = Area;
			MovieBuilder.Options options = new MovieBuilder.Options();
			options.AddBubbles = true;
			// Each shape type is created with its default look; AddBubbles is on, but the
			// transcript built here carries no clicks or typing.
			new MovieBuilder(transcript, movie, type => Shape.CreateDefaultShape(type), options.ToReadOnly()).BuildMovie();
			return movie;
		}

		static int TimeSpan(MimicFrameFile frame)
		{
			// Returns -1 when a frame has no TimeSpan attribute, so a missing value cannot match
			// any of the expected spans.
			return XmlNodeWrapper.GetAttributeInt(frame.Root, "TimeSpan", -1);
		}

		[Fact]
		public void ProcessingPairsClicksAndTurnsTypingIntoABox()
		{
			// The second press comes a quarter of the system double-click time later, capped at
			// 100 ms. With a 500 ms setting that is min(125, 100) = 100, so the second press lands
			// at 3400 ms.
			int dbl = Math.Min(SystemInformation.DoubleClickTime / 4, 100);
			// The shot at 4000 ms and the end event are listed first, yet they come out last:
			// processing orders events by time.
			IRecordedEvent[] events =
			{
				Shot(4000),
				new RecordingEndEvent(At(4500)),
				Shot(0),
				Mouse(1000, MouseEvent.Type.LeftDown, 150, 120, Button("OK")),
				Mouse(1100, MouseEvent.Type.LeftUp, 150, 120, Button("OK")),
				Shot(1700),
				new KeyUpEvent(At(2000), Keys.A, Edit("a")),
				new KeyUpEvent(At(2600), Keys.B, Edit("ab")),
				Shot(2700),
				new KeyUpEvent(At(3200), Keys.C, Edit("abc")),
				Mouse(3300, MouseEvent.Type.LeftDown, 300, 200, WindowInfo.Default),
				Mouse(3310, MouseEvent.Type.LeftUp, 300, 200, WindowInfo.Default),
				Mouse(3300 + dbl, MouseEvent.Type.LeftDown, 301, 200, WindowInfo.Default),
				Mouse(3310 + dbl, MouseEvent.Type.LeftUp, 301, 200, WindowInfo.Default),
				// A press, a move and the release elsewhere stay a drag.
				Mouse(3600, MouseEvent.Type.RightDown, 200, 150, WindowInfo.Default),
				Mouse(3650, MouseEvent.Type.RightUp, 200, 150, WindowInfo.Default),
				Mouse(3700, MouseEvent.Type.LeftDown, 200, 150, Button("A")),
				Mouse(3750, MouseEvent.Type.MoveStart, 220, 150, Button("A")),
				Mouse(3800, MouseEvent.Type.LeftUp, 260, 150, Button("B")),
			};
			Transcript transcript = Process(events, true);
			// Four screenshots go in but three come out. The one at 2700 ms falls inside the
			// typing run from 2000 to 3200 ms and is dropped. The key-ups before and after it
			// merge into one TypingStart and TypingEnd pair.
			Assert.Equal("Bitmap LeftClick Bitmap TypingStart TypingEnd LeftDoubleClick RightClick LeftDown MoveStart LeftUp Bitmap RecordingEnd", Kinds(transcript));
			TypingEndEvent typing = transcript.OfType<TypingEndEvent>().Single();
			Assert.Equal("abc", typing.Text);
			Assert.Equal(new Rectangle(200, 300, 120, 20), typing.Rectangle);
			// The run lasts from its first key to the event after its last one.
			Assert.Equal(At(2000), transcript.OfType<TypingStartEvent>().Single().Timestamp);
			// 3300 ms is the left press that follows the last key at 3200 ms.
			Assert.Equal(At(3300), typing.Timestamp);
			// The merged double click keeps the second press's point, (301, 200), not the first's.
			Assert.Equal(new Point(301, 200), transcript.OfType<MouseEvent>().Single(e => e.EventType == MouseEvent.Type.LeftDoubleClick).Location);
			// The click made from the first press and release keeps that press's focus caption.
			Assert.Equal("OK", transcript.OfType<MouseEvent>().First().Focus.Text);
			// Processing runs once.
			transcript.Process(new Transcript.ProcessOptions().ToReadOnly());
			// Still twelve events, the number of kinds in the string checked above.
			Assert.Equal(12, transcript.Count);

			// Typing as the recording starts is a run too; outside an edit field it becomes a video
			// clip of the screenshots around it, a Windows Media (ASF) file.
			Assert.Equal("Bitmap TypingStart TypingEnd Bitmap RecordingEnd", Kinds(Process(new IRecordedEvent[] { Shot(0), new KeyUpEvent(At(100), Keys.A, Edit("x")), Shot(400), new RecordingEndEvent(At(500)) }, true)));
			// The same key, but the focus is a button, not an edit field.
			transcript = Process(new IRecordedEvent[] { Shot(0), new KeyUpEvent(At(100), Keys.A, Button("x")), Shot(400), new RecordingEndEvent(At(500)) }, true);
			Assert.Equal("Bitmap VideoEnd Bitmap RecordingEnd", Kinds(transcript));
			VideoEndEvent clip = transcript.OfType<VideoEndEvent>().Single();
			// 400 ms, the span between the screenshots at 0 and 400 ms around the key.
			Assert.Equal(400, clip.Duration);
			Assert.Equal(new byte[] { 0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11 }, System.IO.File.ReadAllBytes(clip.VideoFilePath).Take(8));
			System.IO.File.Delete(clip.VideoFilePath);
		}

		[Fact]
		public void ScreenshotsClipsAndAudioBecomeFrames()
		{
			string clip = File("clip.wmv"), shortClip = File("short.wmv"), voice = File("voice.wav"), other = File("other.wav");
			IRecordedEvent[] events =
			{
				Shot(0),
				Shot(2000),
				new VideoStartEvent(At(2001)),
				Shot(2500),
				new VideoEndEvent(At(4000), clip, 1999),
				Shot(4100),
				Shot(4200),
				new VideoStartEvent(At(5000)),
				new VideoEndEvent(At(5200), shortClip, 200),
				new AudioEndEvent(At(6000), voice),
				new AudioEndEvent(At(6001), other),
				new RecordingEndEvent(At(7000)),
			};
			MimicMovieFile movie = Build(Process(events, true));

			// A frame per screenshot, none for the one taken during the clip; 500 ms at least.
			Assert.Equal(4, movie.NormalFrames.Count);
			// Worked through, frame by frame. The shot at 0 lasts until the shot at 2000 (2000
			// ms). The shot at 2000 carries the clip and takes its 1999 ms. The shot at 2500 falls
			// inside the clip and gets no frame. The shot at 4100 would last only 100 ms until
			// 4200 and is raised to 500. The shot at 4200 lasts to the end at 7000 (2800 ms).
			Assert.Equal(new[] { 2000, 1999, 500, 2800 }, movie.NormalFrames.Select(TimeSpan));
			Assert.True(System.IO.File.Exists(Path.Combine(mFolder, "2500.png")));
			// The screenshot behind a frame is moved into the movie, so 2000.png is gone while the
			// unused 2500.png stays.
			Assert.False(System.IO.File.Exists(Path.Combine(mFolder, "2000.png")));
			// The clip plays on the frame of its first screenshot, moved into a file of the movie; a
			// clip under 500 ms is left out.
			string video = XmlNodeWrapper.GetAttributeString(movie.NormalFrames[1].Root, "Video");
			Assert.Contains(movie.TempUrlList, u => u.ToString() == video);
			Assert.False(System.IO.File.Exists(clip));
			// The 200 ms clip is left out, so its file stays and the last frame has no Video
			// attribute.
			Assert.True(System.IO.File.Exists(shortClip));
			Assert.Null(XmlNodeWrapper.GetAttributeString(movie.NormalFrames[3].Root, "Video"));
			// The first audio becomes the movie's sound; frames keep the sound playing.
			Assert.True(XmlNodeWrapper.GetAttributeBool(movie.Root, "EnableSoundEffect", false));
			Assert.Contains(movie.TempUrlList, u => u.ToString() == XmlNodeWrapper.GetAttributeString(movie.Root, "SoundEffect"));
			Assert.False(System.IO.File.Exists(voice));
			Assert.Equal(4 + 1 + 2, movie.TempUrlList.Count);
			Assert.All(movie.NormalFrames, f => Assert.Empty(f.AquireInnerShapes().ChildNodes.Cast<XmlNode>()));
		}

		[Fact]
		public void RecorderWritesWhatTheUserDoesUntilStop()
		{
			// A real form is shown so its controls have window handles for the messages and there
			// is something on screen to capture.
			using (Form form = new Form())
			{
				Button ok = new Button { Text = "OK", Bounds = new Rectangle(10, 10, 80, 24) };
				TextBox name = new TextBox { Bounds = new Rectangle(10, 50, 150, 20) };
				form.Controls.Add(ok);
				form.Controls.Add(name);
				form.StartPosition = FormStartPosition.Manual;
				form.Bounds = new Rectangle(20, 20, 300, 200);
				form.Show();

				Recorder.Options options = new Recorder.Options();
				// A 320 by 240 area, the size the first screenshot is checked to have.
				options.RecordArea = new Rectangle(0, 0, 320, 240);
				options.ModeString = "auto";
				options.RecordMouse = true;
				options.MouseDelay = 600;
				options.KeyboardDelay = 200;
				Recorder recorder = new Recorder(options, null);
				// Builds a window message for the control with the key in wParam and hands it
				// straight to the recorder's message filter, in place of real input.
				Action<Control, int, Keys> send = (c, msg, key) =>
				{
					Message m = Message.Create(c.Handle, msg, (IntPtr)(int)key, IntPtr.Zero);
					recorder.PreFilterMessage(ref m);
				};

				// Sent before Record, this press must not show up: the recorded transcript starts
				// with a screenshot.
				send(ok, 0x201, Keys.None); // nothing before Record
				recorder.Record();
				send(ok, 0x201, Keys.None);
				send(ok, 0x202, Keys.None);
				// The screenshot after the click is due; the first key takes it.
				foreach (string text in new[] { "a", "ab", "abc" })
				{
					// The text is set before each key-up, so the edit's focus carries "a", "ab"
					// and "abc" in turn, and processing ends with "abc".
					name.Text = text;
					send(name, 0x101, (Keys)char.ToUpper(text[text.Length - 1]));
				}
				recorder.Pause();
				// The press and release sent while paused are not recorded.
				send(ok, 0x201, Keys.None);
				send(ok, 0x202, Keys.None);
				recorder.Record();
				recorder.Stop();
				// A second Stop does not throw; Record after Stop does.
				recorder.Stop();
				Assert.Throws<InvalidOperationException>(() => recorder.Record());

				Transcript transcript = recorder.GetRecordedTranscript();
				// Unprocessed, the press and release stay separate and each key is its own KeyUp;
				// only processing pairs and merges them.
				Assert.Equal("Bitmap LeftDown LeftUp Bitmap KeyUp KeyUp KeyUp Bitmap Bitmap RecordingEnd", Kinds(transcript));
				string[] shots = transcript.OfType<BitmapEvent>().Select(e => e.BitmapFilePath).ToArray();
				using (Image shot = Image.FromFile(shots[0]))
					Assert.Equal(new Size(320, 240), shot.Size);
				Assert.Equal("OK", transcript.OfType<MouseEvent>().First().Focus.Text);

				// Processed, the click and the typing into the edit field are ready for the builder.
				Assert.Equal("Bitmap LeftClick Bitmap TypingStart TypingEnd Bitmap RecordingEnd", Kinds(Process(recorder.GetRecordedTranscript(), true)));
				Assert.Equal("abc", Process(recorder.GetRecordedTranscript(), true).OfType<TypingEndEvent>().Single().Text);

				// Aborted or committed, the recorder leaves no screenshot behind.
				recorder.Dispose();
				Assert.All(shots, f => Assert.False(System.IO.File.Exists(f)));
			}
		}

		[Fact]
		public void CountdownCallsTimeUpAfterThreeSeconds()
		{
			using (TimerWindow timer = new TimerWindow())
			{
				System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
				long upAt = -1;
				timer.TimeUp = () => upAt = watch.ElapsedMilliseconds;
				// Shown over Area, the window sits at Area's corner plus (152, 102), that is at
				// (252, 202).
				timer.Show(Area);
				Assert.Equal(new Point(Area.X + 152, Area.Y + 102), timer.Location);
				// Pumps the message queue so the window's countdown can run on this thread. After
				// 6000 ms it gives up, leaving upAt at -1, which then fails the range check.
				while (upAt < 0 && watch.ElapsedMilliseconds < 6000)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				timer.StopAndHide();
				// Accepts 2900 to 4500 ms around the three seconds.
				Assert.InRange(upAt, 2900, 4500);
				Assert.False(timer.Visible);
			}
		}
	}
}
