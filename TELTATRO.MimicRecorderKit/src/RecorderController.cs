/*
 * Drives screen recording and prepares the recorded movie for an editor. The constructor opens the
 * shared registry's "Capture" area, builds a recording-actions window and a countdown timer, and
 * wires the timer's expiry to the step that starts the recorder. The options dialog feeds accepted
 * values back through ReadBag. Save asks for a location until it gets one that is usable. The
 * static helpers rewrite movie and project XML: SetFramesTimeSpan sets a TimeSpanned flag on each
 * frame, and AddTargetsAndConditions seeds the Demo and Practice condition tags, targets and shape
 * actions.
 */
namespace TELTATRO.MimicRecorderKit
{
	using TELTATRO.AppKit;
	using TELTATRO.CaptureControllerKit;
	using TELTATRO.CoreKit;
	using System;
	using System.Windows.Input;
	using System.Windows.Forms;
	using System.Windows.Controls;
	using System.Drawing;
	using TELTATRO.MimicProjectKit;
	using TELTATRO.XmlConditionsKit;
	using TELTATRO.WindowsMediaFormatKit;
	using TELTATRO.XmlKit;
	using System.Windows;
	using System.Xml;

	public partial class RecorderController : ResponderController, IDisposable
	{
		/// <summary>
		/// Starts Idle and is set back to Idle when starting the recorder throws.
		/// </summary>
		private RecorderControllerState mState = RecorderControllerState.Idle;
		private event EventHandler RecordingDone;
		private Editor mEditor;
		private Registry mRegistry;
		private ScreenRegionForm mScreenRegionForm;
		private readonly TimerWindow mTimerWindow;
		private readonly RecordingActionsWindow mRecordingActionsWindow;
		/// <summary>
		/// Owned by this controller and released in Dispose.
		/// </summary>
		private Recorder mRecorder;
		private MimicProject mProject;
		private MimicMovieFile mMovie;
		private bool mRecordingNewFrames;
		public const string DisableAudioRecording = "(No Audio)";

		public RecorderControllerState State
		{
			get
			{
				return this.mState;
			}
			private set
			{
				this.mState = value;
			}
		}

		public TELTATRO.MimicProjectKit.MimicMovieFile RecordedMovie
		{
			get { return this.mMovie; }
			private set { this.mMovie = value; }
		}

		public MimicProject Project
		{
			get { return this.mProject; }
			set { this.mProject = value; }
		}

		public Registry Registry
		{
			get { return this.mRegistry; }
		}

		public int FramesPerSecond
		{
			// Read from this controller's attributes, with 10 used as the fallback value passed to
			// the lookup.
			get { return this.LookupAttributeInt("FramesPerSecond", 10); }
		}

		public RecorderController(Editor e)
			: base(e)
		{
			this.mEditor = e;
			// Capture settings live in their own "Capture" area of the shared registry.
			this.mRegistry = new Registry(TELTATRO.CoreKit.Registry.Shared, "Capture");
			this.mRecordingActionsWindow = new RecordingActionsWindow(e);
			this.mTimerWindow = new TimerWindow();
			// Recording never starts directly: it starts only when the countdown runs out and
			// calls StartRecorderAfterCountDown.
			this.mTimerWindow.TimeUp = new Action(this.StartRecorderAfterCountDown);
		}

		public void Dispose()
		{
			// The field is cleared after disposal, so a second Dispose call does nothing.
			if (this.mRecorder != null)
			{
				this.mRecorder.Dispose();
				this.mRecorder = null;
			}
		}

		/// <summary>
		/// Only the control window depends on the recording flag; both kinds of form use the same
		/// RecordingScreenRegionControlContext factory.
		/// </summary>
		public static ScreenRegionForm CreateScreenRegionForm(bool recording)
		{
			System.Windows.Window screenRegionControlWindow;
			if (recording == true)
			{
				screenRegionControlWindow = new RecordingScreenRegionControlWindow();
			}
			else
			{
				screenRegionControlWindow = new ScreenshotScreenRegionControlWindow();
			}

			return new ScreenRegionForm(screenRegionControlWindow, (d, r) => new RecordingScreenRegionControlContext(d, r));
		}

		/// <summary>
		/// Needs mRecorder to be set before the countdown ends, since RecordArea and Record are
		/// used without a null check.
		/// </summary>
		private void StartRecorderAfterCountDown()
		{
			try
			{
				mTimerWindow.StopAndHide();
				// The actions window is placed over the record area before Record is called.
				mRecordingActionsWindow.Show(this.mRecorder.RecordArea);

				mRecorder.Record();
			}
			catch(Exception e)
			{
				// Undoes the start sequence, returns the state to Idle and shows the error message
				// to the user.
				mRecordingActionsWindow.Hide();
				UnhideAfterRecord();
				this.State = RecorderControllerState.Idle;
				mEditor.UA.ReportException(e.Message);
			}
		}

		private void OpenOptionsDialog()
		{
			using (RecordingOptionsDialog dialog = new RecordingOptionsDialog())
			{
				dialog.TopMost = true;
				PropertyBag acceptedBag = new PropertyBag();
				// Current values are read lazily through this controller, while edits go to a
				// separate bag that is applied only when the dialog is accepted.
				LazyPropertyBag lazyBag = new LazyPropertyBag(this);
				dialog.PropertyBag = lazyBag;
				dialog.AcceptPropertyBag = acceptedBag;

				DialogResult r = dialog.Run(this.mEditor);

				// A cancelled dialog leaves every setting unchanged, because ReadBag is skipped.
				if (r == DialogResult.Cancel)
					return;

				ReadBag(acceptedBag);
			}
		}

		/// <summary>
		/// Keeps showing the dialog until it gets a usable location, and returns null if the user
		/// cancels.
		/// </summary>
		private IUrl Save(MimicMovieFile movie)
		{
			IUrl movieFile = null;
			while (true)
			{
				using (SaveFileDialog dialog = new SaveFileDialog())
				{
					dialog.Title = "Save New Mimic Movie As";
					Dialog.AddFilterExtension(dialog, "Mimic Movie Files", "mimov");
					// The named restore and store calls carry the dialog's state from one use to
					// the next.
					Dialog.RestoreNamedFileDialog(dialog, "SaveMovieDialog");
					DialogResult r = dialog.ShowDialog();
					Dialog.StoreNamedFileDialog(dialog, "SaveMovieDialog");

					if (r == DialogResult.Cancel)
						return null;

					movieFile = new Url(dialog.FileName);
					IUrl folder = movieFile.ToFolder();

					// A file chosen outside a .mimovf folder is moved into a new folder named
					// after it: for a title T the result is T.mimovf containing T.mimov.
					if (folder.Extension != "mimovf")
					{
						string fileTitle = movieFile.GetFileName();
						folder = folder.AddFolder(fileTitle + ".mimovf");
						movieFile = folder.AddFile(fileTitle, "mimov");

						// An existing folder with that name is rejected and the dialog opens
						// again.
						if (folder.DoesDirectoryExist())
						{
							base.UA.ReportWarning(String.Format("The specified folder \"{0}\" already exists. Please choose a different name.", folder.Name));
							continue;
						}

						break;
					}
					else
					{
						// A file chosen inside a .mimovf folder would put one movie folder inside
						// another, so that choice is rejected.
						base.UA.ReportWarning("Saving a Mimic Movie file within another Mimic Movie folder is prohibited." +
							"\n\nPlease choose another location to save your Mimic movie.");
						continue;
					}
				}
			}

			// Reached only through the break, so movieFile is always the adjusted path.
			movie.SaveAs(movieFile);
			return movieFile;
		}

		/// <summary>
		/// A frame gets TimeSpanned true unless some cursor oval with a trajectory has Action or
		/// EndAction set to GotoNext. Such a frame is advanced by the cursor instead.
		/// </summary>
		private static void SetFramesTimeSpan(TELTATRO.MimicProjectKit.MimicMovieFile movie)
		{
			foreach (MimicFrameFile frame in movie.NormalFrames)
			{
				// The shapes collection must exist before it can be iterated.
				frame.AquireShapesCollection();
				bool timeSpan = true;
				foreach (TELTATRO.MoviePlayerKit.Shape shape in frame.ShapesCollection)
				{
					if (shape is TELTATRO.MoviePlayerKit.CursorOvalShape)
					{
						TELTATRO.MoviePlayerKit.CursorOvalShape cursorOvalShape = (TELTATRO.MoviePlayerKit.CursorOvalShape)shape;
						// The trajectory has to be initialised before TrajectoryCurve can be
						// checked; shapes without a curve never clear the flag.
						cursorOvalShape.InitTrajectory();
						if (cursorOvalShape.TrajectoryCurve != null)
						{
							string type = shape.GetSourceAttributeString("Action", null);
							if (type == "GotoNext")
							{
								timeSpan = false;
								break;
							}

							type = shape.GetSourceAttributeString("EndAction", null);
							if (type == "GotoNext")
							{
								timeSpan = false;
								break;
							}
						}
					}
				}

				XmlNodeWrapper.SetAttribute(frame.Root, "TimeSpanned", timeSpan);
			}
		}

		/// <summary>
		/// Collects tag names by recursion. A tag reference gives its own token, a binary operator
		/// joins both sides without duplicates, and any other node gives an empty list. For
		/// example, "A or B or A" gives [A, B].
		/// </summary>
		private static StringList GetConditionTags(TELTATRO.XmlConditionsKit.Node source)
		{
			TELTATRO.XmlConditionsKit.TagReferenceNode t = source as TELTATRO.XmlConditionsKit.TagReferenceNode;
			StringList l = new StringList();
			if (t != null)
			{
				l.Add(t.Token.Text);
				return l;
			}

			TELTATRO.XmlConditionsKit.BinaryOperatorNode b = source as TELTATRO.XmlConditionsKit.BinaryOperatorNode;
			if (b != null)
			{
				l.AddUnique(GetConditionTags(b.Operand1));
				l.AddUnique(GetConditionTags(b.Operand2));
			}

			return l;
		}

		/// <summary>
		/// An existing expression is kept; the default is written only when the attribute is
		/// absent.
		/// </summary>
		private static void SetConditionTagExpression(System.Xml.XmlNode node)
		{
			string expression = XmlNodeWrapper.GetAttributeString(node, "ConditionTagExpression", null);
			if (expression == null)
			{
				XmlNodeWrapper.SetAttribute(node, "ConditionTagExpression", "include[Movie.Demo or Collection.Demo] exclude[Movie.Practice or Collection.Practice]");
			}
		}

		public static void AddTargetsAndConditions(System.Xml.XmlNode node)
		{
			string kConditionTagTemplate =
				@"<ConditionTag Name=""Demo"" BackgroundColor=""#00ff00"" Comment=""Play the demonstration for the viewer"" />";
			string kPracticeActionTagTemplate =
				@"<ConditionTag Name=""Practice"" BackgroundColor=""#ffff00"" Comment=""Allow the user to practice"" />";

			string kTargetTemplate =
				@"<Target Title=""Demo"" ConditionTagExpression=""include[Movie.Demo] exclude[Movie.Practice]"" />";
			string kPracticeTargetTemplate =
				@"<Target Title=""Practice"" ConditionTagExpression=""include[Movie.Practice] exclude[Movie.Demo]"" />";

			switch (node.LocalName)
			{
				case "MimicProject":
					// An empty Sections child is treated as a new project, so both tags and both
					// targets are added without checks. Every child of TargetSet then gets the
					// default skin and embedded skin.
					if (XmlNodeWrapper.AquireChild(node, "Sections").ChildNodes.Count == 0)
					{
						XmlNodeWrapper.AppendChildren(XmlNodeWrapper.AquireChild(node, "ConditionTagSet"), kConditionTagTemplate + kPracticeActionTagTemplate);
						XmlNodeWrapper.AppendChildren(XmlNodeWrapper.AquireChild(node, "TargetSet"), kTargetTemplate + kPracticeTargetTemplate);
						foreach (System.Xml.XmlNode n in XmlNodeWrapper.AquireChild(node, "TargetSet").ChildNodes)
						{
							AddDefaultSkin(n);
							AddDefaultEmbeddedSkin(n);
						}
						SetConditionTagExpression(node);
					}
					else
					{
						// Existing project: only a missing Demo or Practice tag or target is
						// added, each matched by its name or title.
						System.Xml.XmlNode cTS = XmlNodeWrapper.AquireChild(node, "ConditionTagSet");
						if (XmlNodeWrapper.LookupChildWithAttribute(cTS, "ConditionTag", "Name", "Demo") == null)
						{
							XmlNodeWrapper.AppendChildren(cTS, kConditionTagTemplate);
						}
						if (XmlNodeWrapper.LookupChildWithAttribute(cTS, "ConditionTag", "Name", "Practice") == null)
						{
							XmlNodeWrapper.AppendChildren(cTS, kPracticeActionTagTemplate);
						}

						System.Xml.XmlNode tS = XmlNodeWrapper.AquireChild(node, "TargetSet");
						if (XmlNodeWrapper.LookupChildWithAttribute(tS, "Target", "Title", "Demo") == null)
						{
							XmlNodeWrapper.AppendChildren(tS, kTargetTemplate);
							// The appended target is looked up again to get the node that was
							// actually inserted, and only the default skin is added to it.
							System.Xml.XmlNode tG = XmlNodeWrapper.LookupChildWithAttribute(tS, "Target", "Title", "Demo");
							AddDefaultSkin(tG);
						}
						if (XmlNodeWrapper.LookupChildWithAttribute(tS, "Target", "Title", "Practice") == null)
						{
							XmlNodeWrapper.AppendChildren(tS, kPracticeTargetTemplate);
							System.Xml.XmlNode tG = XmlNodeWrapper.LookupChildWithAttribute(tS, "Target", "Title", "Practice");
							AddDefaultSkin(tG);
						}

						SetConditionTagExpression(node);
					}
					break;

				case "MimicMovie":
					// For a movie, the tags and targets are appended without any check for
					// existing ones.
					XmlNodeWrapper.AppendChildren(XmlNodeWrapper.AquireChild(node, "ConditionTagSet"), kConditionTagTemplate + kPracticeActionTagTemplate);

					System.Xml.XmlNode tSS = XmlNodeWrapper.AquireChild(node, "TargetSet");
					XmlNodeWrapper.AppendChildren(tSS, kTargetTemplate + kPracticeTargetTemplate);
					foreach (System.Xml.XmlNode n in tSS.ChildNodes)
					{
						AddDefaultSkin(n);
						AddDefaultEmbeddedSkin(n);
					}

					SetConditionTagExpression(node);
					break;

				case "Shape":
					{
						// Demo shapes (Cursor, TypingBox) move on with EndAction and Practice
						// shapes (Rectangle, InputBox) move on with Action. These are the GotoNext
						// values that SetFramesTimeSpan checks. Shapes of any other type are left
						// unchanged.
						switch (XmlNodeWrapper.GetAttributeString(node, "Type", null))
						{
							case "Cursor":
							case "TypingBox":
								XmlNodeWrapper.SetAttribute(node, "Conditions", "Movie.Demo,Collection.Demo");
								XmlNodeWrapper.SetAttribute(node, "EndAction", "GotoNext");
								break;

							case "Rectangle":
							case "InputBox":
								XmlNodeWrapper.SetAttribute(node, "Conditions", "Movie.Practice,Collection.Practice");
								XmlNodeWrapper.SetAttribute(node, "Action", "GotoNext");
								break;

							case "Bubble":
								XmlNodeWrapper.SetAttribute(node, "TimeSpanned", false);
								break;
						}
					}
					break;
			}
		}
	}
}
