/*
 * Records on-screen activity into a movie and keeps the recorder settings. Settings go through
 * TryGetProperty and SetProperty to registry keys, falling back to GetDefaultValue. The
 * File-New-Record handlers pick a window or region and call RecordRegion, which builds a new
 * Recorder and moves State from Idle through PickingRegion to Recording. The Start command then
 * doubles as stop: it ends the recording and calls CommitRecording, which turns the transcript
 * into a movie and saves it. The handlers share mRecorder, mScreenRegionForm, mRecordingNewFrames,
 * RecordingDone and State. CommitRecording must run before mRecorder is disposed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using TELTATRO;
using WmeWrapper = Audio.WindowsMediaEncoderKit.WindowsMediaEncoderWrapper;
using TELTATRO.CaptureControllerKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;


namespace TELTATRO.MimicRecorderKit
{
	public partial class RecorderController :
		ResponderController,
		IDisposable,
		IPropertyHolder,
		IResponderController
	{
		/// <summary>
		/// Gets the EmbeddedSkin child of the given root through AquireChild. It then sets the
		/// enable flag, two fixed background colours and a pipe-separated button list, overwriting
		/// those attributes on every call.
		/// </summary>
		private static void AddDefaultEmbeddedSkin(System.Xml.XmlNode node)
		{
			System.Xml.XmlNode skinNode = XmlNodeWrapper.AquireChild(node, "EmbeddedSkin");
			XmlNodeWrapper skin = new XmlNodeWrapper(skinNode);

			skin.SetAttribute("Enable", true);
			skin.SetAttribute("BackgroundColor", "#f7f7f7");
			skin.SetAttribute("BackgroundColorAlt", "#c2c2c2");
			skin.SetAttribute("Buttons", @"Progress|Pause|First|Back|Forward|Volume");
		}

		/// <summary>
		/// Gives the target, movie or project its Skin element when it has none; the skin's own
		/// defaults (toolbar at the top, centred progress bar) then apply.
		/// </summary>
		private static void AddDefaultSkin(System.Xml.XmlNode node)
		{
			XmlNodeWrapper.AquireChild(node, "Skin");
		}

		/// <summary>
		/// Rebuilds a shape from the XML stored under "Default" plus type. For example, "Bubble"
		/// reads DefaultBubble, which falls back to the default bubble XML from GetDefaultValue
		/// when the registry has no entry. MovieBuilder receives this method as its
		/// CreateShapeDelegate.
		/// </summary>
		public Shape CreateShape(string type)
		{
			string prop="Default"+type;
			string shapeXml = (string)this.LookupAttribute(prop);
			return Shape.CreateShape(shapeXml);
		}

		/// <summary>
		/// Supplies the fallback setting used when the registry has no value. Values are strings
		/// because TryGetProperty passes them on as the default to Registry.GetString. Any name not
		/// listed returns the caller's default, converted by Value.GetStringValue.
		/// </summary>
		protected virtual string GetDefaultValue(string prop,object defValue)
		{
			if(prop=="EnableSoundEffects")
				return "true";
			else if(prop=="EnableCursors")
				return "true";
			else if(prop=="EnableBubbles")
				return "true";
			else if(prop=="EnableTypingBoxes")
				return "false";
			else if(prop=="RecordingMode")
				return "Auto";
			else if(prop=="AudioInput")
				return DisableAudioRecording;
			else if(prop=="FramesPerSecond")
				return "5";
			else if(prop=="CaptureDelay")
				return "600";
			else if(prop=="DefaultBubble")
			{
				// The default shapes are returned as outer XML so that CreateShape can rebuild
				// them with Shape.CreateShape.
				Shape shape = Shape.CreateDefaultShape("Bubble");
				return shape.XmlSource.OuterXml;
			}
			else if(prop=="DefaultCursor")
			{
				Shape shape = Shape.CreateDefaultShape("Cursor");
				return shape.XmlSource.OuterXml;
			}
			else if(prop=="DefaultTypingBox")
			{
				Shape shape = Shape.CreateDefaultShape("TypingBox");
				return shape.XmlSource.OuterXml;
			}
			else
				return Value.GetStringValue(defValue);
		}

		/// <summary>
		/// Reads under the "attribute" prefix with a null default, so a name missing from the
		/// registry yields GetDefaultValue(prop, null).
		/// </summary>
		public object LookupAttribute(string prop)
		{
			PropertyPath path = new PropertyPath("attribute",prop);
			return this.TryGetProperty(path,null);
		}

		/// <summary>
		/// The typed lookups hand the stored or default string to a Value converter, with def as
		/// its fallback.
		/// </summary>
		public bool LookupAttributeBool(string prop,bool def)
		{
			PropertyPath path = new PropertyPath("attribute",prop);
			return Value.GetBooleanValue(this.TryGetProperty(path,null),def);
		}
		public int  LookupAttributeInt(string prop,int def)
		{
			PropertyPath path = new PropertyPath("attribute",prop);
			return Value.GetIntValue(this.TryGetProperty(path,null),def);
		}

		public string LookupAttributeString(string prop,string def)
		{
			PropertyPath path = new PropertyPath("attribute",prop);
			return Value.GetStringValue(this.TryGetProperty(path,null),def);
		}

		/// <summary>
		/// Applies the bag entries in order. A path that SetProperty rejects throws and stops the
		/// entries after it from being applied.
		/// </summary>
		public void ReadBag(PropertyBag bag)
		{
			foreach(PropertyPath path in bag)
				this.SetProperty(path,bag[path]);
		}
		
		/// <summary>
		/// Accepts only "attribute" and "iattribute" paths that have a second segment. The value is
		/// stored as a string under that second segment alone, so both prefixes write the same key.
		/// For example, attribute/FramesPerSecond set to 10 stores "10" under FramesPerSecond.
		/// </summary>
		public virtual void SetProperty(PropertyPath path,object value)
		{
			string first = path.TryGetAt(0);
			string second=null;
			if(first=="attribute" || first=="iattribute")
				second=path.TryGetAt(1);
			if(second==null)
				throw new ArgumentException("Not a property of RecorderController: "+path);
			else
				Registry.Set(path.TryGetAt(1),Value.GetStringValue(value));
		}

		/// <summary>
		/// Five prefixes are readable, and all of them read the registry key named by the second
		/// segment. "ndattribute" returns null when the key is absent; the other prefixes fall back
		/// to GetDefaultValue. An unknown prefix, or a missing second segment, returns defaultValue
		/// unchanged.
		/// </summary>
		public virtual object TryGetProperty(PropertyPath path,object defaultValue)
		{
			string first = path.TryGetAt(0);
			string second=null;
			if(first=="attribute" || first=="iattribute" || first=="nattribute" || first=="ndattribute" || first=="pattribute")
				second=path.TryGetAt(1);
			if(second==null)
				return defaultValue;
			else
			{
				if(first=="ndattribute")
					return Registry.GetString(path.TryGetAt(1),null);
				else
					return Registry.GetString(path.TryGetAt(1),GetDefaultValue(second,defaultValue));
			}
		}

		/// <summary>
		/// Runs only when HideOnCapture is set (default true) and an editor exists. It minimizes
		/// the root editor window so the editor is out of the way of the capture.
		/// </summary>
		public void HideOnRecord()
		{
			if(Registry.GetBool("HideOnCapture",true))
			{
				if(base.Editor!=null)
				{
					base.Editor.RootEditor.MinimizeWindow();

					//In screenshots with the magnifier, sometimes the magnifier still appears
					//This sleep time is the only way I've seen to improve this situation
					if( CaptureController.ShowMagnifier )
						System.Threading.Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// Reads the region saved by StoreRectangle under LastRecord. It returns Rectangle.Empty
		/// when there is none, and OnFileNewRecordRegionCommand then centres a default region.
		/// </summary>
		public Rectangle RestoreRectangle()
		{
			string rstr = Registry.GetString("LastRecord",null);
			if(rstr==null)
				return Rectangle.Empty;
			else
				return GraphicsHelper.ParseRectangle(rstr);
		}

		public void StoreRectangle(Rectangle r)
		{
			Registry.Set("LastRecord",GraphicsHelper.FormatRectangle(r));
		}

		/// <summary>
		/// Disposes and clears the region form, which also disables the snap-to-window command's
		/// update. It restores the editor window only under the same HideOnCapture setting that
		/// HideOnRecord checks.
		/// </summary>
		public void UnhideAfterRecord()
		{
			if(mScreenRegionForm!=null)
			{
				mScreenRegionForm.Dispose();
				mScreenRegionForm=null;
			}

			if(Registry.GetBool("HideOnCapture",true))
				if(base.Editor!=null)
					base.Editor.RootEditor.SetWindowState(FormWindowState.Normal);
		}

		/// <summary>
		/// Retries up to five times with 200 ms gaps, about one second in all, until the foreground
		/// window reports a non-zero width and height. After the last try it returns whatever it
		/// got, possibly a zero size.
		/// </summary>
		private Rectangle GetForegroundWindowRectangle()
		{
			Rectangle rect = Win32Wrapper.GetForegroundWindowRectangle();
			for(int i=0;i<5;++i)
			{
				if(rect.Width!=0 && rect.Height!=0)
					break;
				System.Threading.Thread.Sleep(200);
				rect = Win32Wrapper.GetForegroundWindowRectangle();
			}
			return rect;
		}

		/// <summary>
		/// Reads the transcript and RecordArea from mRecorder, so the caller must invoke it after
		/// Stop and before Dispose.
		/// </summary>
		private void CommitRecording()
		{
			Transcript transcript = mRecorder.GetRecordedTranscript();

			Transcript.ProcessOptions processOptions = new Transcript.ProcessOptions();
			// Double clicks are always converted. Typed text becomes shapes only when
			// EnableTypingBoxes is set, which defaults to false.
			processOptions.ConvertDoubleClicks=true;
			processOptions.ConvertTypingIntoShapes = this.LookupAttributeBool("EnableTypingBoxes",false);
			transcript.Process(processOptions.ToReadOnly());

			MimicProject project = mProject;
			// With no project, the movie goes into the shared temporary project, which leads to
			// the save-dialog branch below.
			if(project==null)
				project = MimicProject.SharedTemporaryProject;
			MimicMovieFile movie = new MimicMovieFile(project);
			int width = mRecorder.RecordArea.Width;
			int height = mRecorder.RecordArea.Height;
			// Odd sizes are rounded up to even while the origin is kept. For example, an 801x601
			// area becomes an 802x602 inner rectangle.
			if(mRecorder.RecordArea.Width % 2 != 0)
				width++;
			if(mRecorder.RecordArea.Height % 2 != 0)
				height++;
			movie.InnerRectangle = new Rectangle(mRecorder.RecordArea.X,mRecorder.RecordArea.Y,width,height);

			MovieBuilder.Options builderOptions = new MovieBuilder.Options();
			builderOptions.AddBubbles=this.LookupAttributeBool("EnableBubbles",true);
			
			MovieBuilder mb = new MovieBuilder(transcript,movie,new MovieBuilder.CreateShapeDelegate(CreateShape),builderOptions.ToReadOnly());
			mb.BuildMovie();

			// RecordedMovie is set and RecordingDone is raised, with null event args, before any
			// frame check. When appending frames, the method ends right after, with no prompt or
			// save.
			this.RecordedMovie = movie;

			if(this.RecordingDone!=null)
				RecordingDone.DynamicInvoke(new object[] { this, null });
			if(mRecordingNewFrames)
				return;
			UserAssistent ua = new UserAssistent();
			// An empty recording only produces a message; nothing is saved or opened.
			if(movie.NormalFrames.Count==0)
			{
				ua.Format("No frames were captured. No new movie will be created");
				ua.ConfirmOK();
				return;
			}
			// Temporary project: frame timing, targets and skins go on the movie's own root,
			// output is set to html5, and the user then picks a location.
			if(movie.Project.IsTemporaryProject)
			{
				SetFramesTimeSpan(movie);
				AddTargetsAndConditions(movie.Root);
				AddDefaultSkin(movie.Root);

				AddDefaultEmbeddedSkin(movie.Root);
				XmlNodeWrapper.SetAttribute(movie.Root,"OutputType","html5");

				IUrl source=null;
				// The dialog reopens after each rejected location, with a warning. Cancel leaves
				// the method without saving anything.
				while(true)
				{
					using( SaveFileDialog dialog = new SaveFileDialog())
					{
						Dialog.AddFilterExtension(dialog,"Mimic Movie Files","mimov");
						Dialog.RestoreNamedFileDialog(dialog,"SaveMovieDialog");
						DialogResult diaResult = dialog.ShowDialog();
						Dialog.StoreNamedFileDialog(dialog,"SaveMovieDialog");

						if( diaResult == DialogResult.Cancel )
							return;

						source=new Url(dialog.FileName);
					}

					IUrl parentFolder = source.ToFolder();

					//This should explicitly never happen.  
					//We used to only try this test in non-temporary projects.  The problem with this is that 
					//a temporary project can still be associated with a already existing item with the same name.
					if( parentFolder.Extension == "mimovf" )
					{
						this.UA.ReportWarning("Saving a Mimic Movie file within another Mimic Movie folder is prohibited."
							+ "\n\nPlease choose another location to save your Mimic movie.");
						continue;
					}

					// Each movie gets its own folder. For example, name demo chosen in folder X
					// becomes X/demo.mimovf/demo with the mimov extension.
					string name = source.GetFileName();
					parentFolder = parentFolder.AddFolder(name + ".mimovf");
					source = parentFolder.AddFile(name,"mimov");

					string invalidFileNameChars = "?\\/:*\"<>'|%#";
					// The name is checked against these characters before the folder-existence
					// test. The warning lists the same set.
					if( name.IndexOfAny(invalidFileNameChars.ToCharArray()) >= 0 )
					{
						this.UA.ReportWarning(string.Format("File name cannot contain any of these characters {0}", invalidFileNameChars));
						continue;
					}

					// An existing movie folder is refused rather than overwritten.
					if( parentFolder.DoesDirectoryExist() )
					{
						this.UA.ReportWarning(string.Format("The specified folder \"{0}\" already exists. Please choose a different name.", parentFolder.Name));
						continue;
					}

					//If we made it here then it's time to make everything and break out of the infinite loop
					break;
				}

				// The movie is saved, added to its project, and then opened in the editor through
				// the command router.
				movie.SaveAs(source);
				movie.Project.AddMovie(movie);
				FileOpenThisFileCommand fotf = new FileOpenThisFileCommand(movie.SourceUrl);
				CommandRouter.TryInvoke(this.mEditor,this,fotf);
			}
			else
			{
				#region use the TemporaryMovie dialog
				// Saved project: the user accepts or rejects the movie. On accept, the defaults go
				// on the project root instead of the movie root, and the project is saved and
				// reloaded before the open command runs. On reject, the movie is disposed.
				using(AcceptRecordedMovieDialog dialog = new AcceptRecordedMovieDialog())
				{
					dialog.Movie=movie;
					DialogResult diaResult = dialog.Run(this.mEditor);
					if( diaResult == DialogResult.OK )
					{
						// The URL is taken, and tagged with the movie object, before the project
						// is saved and reloaded.
						Url newMovieUrl = movie.SourceUrl.ToUrl();
						newMovieUrl.Tag = movie;
						SetFramesTimeSpan(movie);
						AddTargetsAndConditions(movie.Project.Root);
						AddDefaultSkin(movie.Project.Root);
						AddDefaultEmbeddedSkin(movie.Project.Root);
						movie.Project.AddMovie(movie);
						movie.Project.Save();
						movie.Project.ReloadDocument();
						FileOpenThisFileCommand fotf = new FileOpenThisFileCommand(newMovieUrl);
						CommandRouter.TryInvoke(this.mEditor,this,fotf);
					}
					else
					{
						movie.Dispose();
						return;
					}
				}
				#endregion use the TemporaryMovie dialog
			}
		}

		/// <summary>
		/// Shows, at the mouse position, a menu with snap-to-window, snap-window-to-rectangle, a
		/// separator and the options command.
		/// </summary>
		private void OnOptionsMenu()
		{
			ContextMenuStrip menuStrip = Command.NewContextMenuStrip(mEditor);
			new RecordSnapToWindowCommand().AddTo(mEditor,menuStrip);
			new RecordSnapWindowToRectangleCommand().AddTo(mEditor,menuStrip);
			Command.AddSeparatorTo(menuStrip);
			new RecordOptionsCommand().AddTo(mEditor,menuStrip);
			menuStrip.Show(Control.MousePosition);
		}

		/// <summary>
		/// Records one application and works like the window handler, except the picker is limited
		/// to SelectTopLevelType.AssignableTo. The update pass enables it only when Idle. With a
		/// saved project, the user must save a dirty editor first, or the command is aborted.
		/// </summary>
		public bool OnFileNewRecordApplicationCommand(CommandContext cc)
		{
			if( cc.InUpdate )
			{
				cc.Enabled = (this.State == RecorderControllerState.Idle);
				return true;
			}

			Editor editor = cc.Handler as Editor;
			if( editor != null 
				&& this.mProject != null 
				&& !this.mProject.IsTemporaryProject
				&& !editor.RootEditor.TrySaveDirtyContainedEditor(this.mProject.SourceUrl)
			)
			{
				cc.Aborted = true;
				return true;
			}

			Rectangle rect = Rectangle.Empty;
			try
			{
				// State is PickingRegion while the picker is open. The finally block resets it to
				// Idle only if it is still PickingRegion, so a recording that RecordRegion moved
				// to Recording stays in that state.
				this.State = RecorderControllerState.PickingRegion;

				using(SelectTopLevelWindowsDialog dialog = new SelectTopLevelWindowsDialog())
				{
					dialog.AssureLocalizedStrings();
					dialog.Message = "Select an application to record";
					dialog.RunForType = SelectTopLevelType.AssignableTo;
					dialog.HelpSystemCSHID="Select_Window";

					DialogResult result = dialog.Run(mScreenRegionForm);
					if( result == DialogResult.Cancel || dialog.SelectedWindow == null)
					{
						cc.Aborted=true;
						return true;
					}

					//Make sure the window is shown
					WindowProxy proxy = dialog.SelectedWindow;
					proxy.Show();

					//Wait for it to un-minimize if it was minimized
					WaitForWindow(proxy);

					//For lack of a better way to do this...
					Win32Wrapper.ForceSetForegroundWindow(proxy.hWnd);
					// The window rectangle is stored at once. RecordRegion then stores it again
					// after the user has adjusted it.
					rect = GetForegroundWindowRectangle();
					this.StoreRectangle(rect);

					bool recorded = this.RecordRegion(proxy,rect);
					// When recording starts, the chosen window is activated so it has focus for
					// the recording.
					cc.Aborted=!recorded;
					if(recorded)
						proxy.Activate();
				}
			}
			finally
			{
				if( this.State == RecorderControllerState.PickingRegion )
					this.State = RecorderControllerState.Idle;
			}

			return true;
		}

		public bool OnFileNewRecordFullScreenCommand(CommandContext cc)
		{
			if( cc.InUpdate )
			{
				cc.Enabled = (this.State == RecorderControllerState.Idle);
				return true;
			}

			Editor editor = cc.Handler as Editor;
			if( editor != null 
				&& this.mProject != null 
				&& !this.mProject.IsTemporaryProject
				&& !editor.RootEditor.TrySaveDirtyContainedEditor(this.mProject.SourceUrl)
			)
			{
				cc.Aborted = true;
				return true;
			}

			// Uses the bounds of the screen showing the editor. storeRect is false, so the
			// full-screen bounds never replace the LastRecord region. The three-argument overload
			// is called directly, so the append flag and callback are cleared here.
			Rectangle rect = Screen.FromControl(this.mEditor).Bounds;
			this.mRecordingNewFrames = false;
			this.RecordingDone = null;
			bool recorded = this.RecordRegion(null,rect,false);
			cc.Aborted = !recorded;
			return true;
		}

		public bool OnFileNewRecordRegionCommand(CommandContext cc)
		{
			if( cc.InUpdate )
			{
				cc.Enabled = (this.State == RecorderControllerState.Idle);
				return true;
			}

			Editor editor = cc.Handler as Editor;
			if( editor != null 
				&& this.mProject != null 
				&& !this.mProject.IsTemporaryProject
				&& !editor.RootEditor.TrySaveDirtyContainedEditor(this.mProject.SourceUrl)
			)
			{
				cc.Aborted = true;
				return true;
			}

			// With no stored region, uses 70% of the screen, centred. For example, a 1920x1080
			// screen gives 1344x756 at (288,162).
			Rectangle rect = this.RestoreRectangle();
			if( rect.IsEmpty )
			{
				Rectangle parentRect = Screen.FromControl(this.mEditor).Bounds;
				rect = new Rectangle(0,0,(int)(parentRect.Width*.7),(int)(parentRect.Height*.7));
				rect.X=parentRect.Width/2 - rect.Width/2;
				rect.Y=parentRect.Height/2 - rect.Height/2;
			}

			bool recorded = this.RecordRegion(null,rect);

			cc.Aborted=!recorded;
			return true;
		}

		public bool OnFileNewRecordWindowCommand(CommandContext cc)
		{
			if( cc.InUpdate )
			{
				cc.Enabled = (this.State == RecorderControllerState.Idle);
				return true;
			}

			Editor editor = cc.Handler as Editor;
			if( editor != null 
				&& this.mProject != null 
				&& !this.mProject.IsTemporaryProject
				&& !editor.RootEditor.TrySaveDirtyContainedEditor(this.mProject.SourceUrl)
			)
			{
				cc.Aborted = true;
				return true;
			}

			Rectangle rect = Rectangle.Empty;
			try
			{
				this.State = RecorderControllerState.PickingRegion;

				using(SelectTopLevelWindowsDialog dialog = new SelectTopLevelWindowsDialog())
				{
					dialog.AssureLocalizedStrings();
					dialog.Message = "Select a window to record";
					dialog.HelpSystemCSHID="Select_Window";

					DialogResult result = dialog.Run(mScreenRegionForm);
					if( result == DialogResult.Cancel || dialog.SelectedWindow == null)
					{
						cc.Aborted=true;
						return true;
					}

					//Make sure the window is shown
					WindowProxy proxy = dialog.SelectedWindow;
					proxy.Show();

					//Wait for it to un-minimize if it was minimized
					WaitForWindow(proxy);

					//For lack of a better way to do this...
					Win32Wrapper.ForceSetForegroundWindow(proxy.hWnd);
					rect = GetForegroundWindowRectangle();
					this.StoreRectangle(rect);

					bool recorded = this.RecordRegion(proxy,rect);
					cc.Aborted=!recorded;
					if(recorded)
						proxy.Activate();
				}
			}
			finally
			{
				if( this.State == RecorderControllerState.PickingRegion )
					this.State = RecorderControllerState.Idle;
			}

			return true;
		}

		/// <summary>
		/// Appends frames: with mRecordingNewFrames set, CommitRecording only sets RecordedMovie
		/// and invokes recordingDone. The rectangle is not stored.
		/// </summary>
		public bool RecordMoreFrames(Rectangle rect,EventHandler recordingDone)
		{
			this.mRecordingNewFrames = true;
			this.RecordingDone = recordingDone;
			return this.RecordRegion(null,rect,false);
		}

		/// <returns>True if rectangle picked</returns>
		protected bool RecordRegion(WindowProxy proxy,Rectangle rect)
		{
			// Starts a recording for a new movie: clears the append flag and the callback, and
			// stores the picked region.
			this.mRecordingNewFrames = false;
			this.RecordingDone = null;
			return this.RecordRegion(proxy,rect,true);
		}

		/// <summary>
		/// Returns true only when the hotfix is not needed. When it is needed, the installer is
		/// started with a message and false is returned, so this recording does not start. Any
		/// exception also gives false.
		/// </summary>
		protected bool EnsureWmeHotfixIsInstalled()
		{
			try
			{
				if( !GlobalVariables.IsWindowsMediaEncoderVistaHotfixNeeded )
					return true;

				WmeWrapper.InstallWmeVistaHotfix("Windows Media Encoder Hotfix is needed to record full-motion video. You must run the downloaded file in Administator mode (right-click the file and click \"Run as Administrator\")" );
				return false;
			}
			catch
			{
				return false;
			}
		}	

		/// <summary>
		/// Steps in order: hotfix check, hide the editor, PickingRegion, a fresh region form, user
		/// confirmation, an optional store, a new Recorder built from the settings, Recording, then
		/// the timer window. A cancel or an exception restores the editor and returns to Idle. A
		/// failed hotfix check returns before anything is hidden or any state changes.
		/// </summary>
		protected bool RecordRegion(WindowProxy proxy,Rectangle rect,bool storeRect)
		{
			if( !EnsureWmeHotfixIsInstalled() )
				return false;

			this.HideOnRecord();
			this.State = RecorderControllerState.PickingRegion;

			try
			{
				// Any earlier region form is disposed first. Its Options button opens the options
				// dialog while the user is picking.
				if(mScreenRegionForm!=null)
					mScreenRegionForm.Dispose();
				mScreenRegionForm = CreateScreenRegionForm(true);
				mScreenRegionForm.HideButtonOnOk = true;
				mScreenRegionForm.OptionsClicked += delegate() { this.OpenOptionsDialog(); };
				
				bool ok = mScreenRegionForm.Pick(rect);
				// The rectangle is read back from the form, so the user's adjustments are used.
				rect = mScreenRegionForm.Rectangle;
				
				if(!ok)
				{
					this.UnhideAfterRecord();
					this.State = RecorderControllerState.Idle;
					return false;
				}

				if(storeRect)
					this.StoreRectangle(rect);

				if(mRecorder!=null)
				{
					mRecorder.Dispose();
				}

				Recorder.Options recorderOptions = new Recorder.Options();
				recorderOptions.RecordArea = rect;
				recorderOptions.ModeString = this.LookupAttributeString("RecordingMode", "Auto");
				recorderOptions.AudioInputId = this.GetAudioInputId();
				recorderOptions.PlaySoundEffects = LookupAttributeBool("EnableSoundEffects",true);

				// RecordMouse is set only in Auto mode; other modes keep the Recorder.Options
				// default, which also gates drag-and-drop and MouseDelay. Auto mode uses a 200 ms
				// keyboard delay, and CaptureDelay defaults to 600 ms.
				if(recorderOptions.Mode == RecordingMode.Auto)
				{
					recorderOptions.RecordMouse=LookupAttributeBool("EnableCursors",true);
					recorderOptions.KeyboardDelay=200;
				}
				if(recorderOptions.RecordMouse)
				{
					recorderOptions.RecordDragAndDrop = LookupAttributeBool("EnableAnimationRecording",true);
					recorderOptions.MouseDelay=LookupAttributeInt("CaptureDelay",600);
				}
				mRecorder = new Recorder(recorderOptions,this.mEditor);

				//By doing it this way, we ensure the mRecording is created before the toolbar things start asking for information about it
				this.State = RecorderControllerState.Recording;

				mTimerWindow.Show(rect);
			}
			catch(Exception ex)
			{
				this.UnhideAfterRecord();
				this.mEditor.UA.ReportException(ex.Message);
				if(this.State==RecorderControllerState.PickingRegion)
					this.State=RecorderControllerState.Idle;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Finds the audio device whose name matches the AudioInput setting, trying ids from -1
		/// through count-1. Int32.MinValue means no audio and is returned when audio is disabled,
		/// no recorders exist, or no name matches.
		/// </summary>
		private int GetAudioInputId()
		{
			string s = this.LookupAttributeString("AudioInput",DisableAudioRecording);
			if(s!=DisableAudioRecording)
			{
				int count = Dalretro.Audio.RecorderEx.RecorderCount;
				if(count>0)
				{
					for(int id=-1;id<count;++id)
					{
						if(s==Dalretro.Audio.RecorderEx.GetRecorderName(id))
							return id;
					}
				}
			}

			return Int32.MinValue;
		}

		/// <summary>
		/// Polls up to 20 times at 100 ms, about two seconds, while the window's X is at or below
		/// -32000. It then returns either way.
		/// </summary>
		public static void WaitForWindow(WindowProxy w)
		{
			int count = 20;
			while(count-->0 && w.GetRectangle().X<=-32000)
				System.Threading.Thread.Sleep(100);
		}

		// Called when user click "Record->Start recording"
		protected bool OnRecordStartCommand(CommandContext cc)
		{
			// The update pass always shows this command checked, and enables it only while
			// Recording or Paused.
			if(cc.InUpdate)
			{
				cc.Enabled=(this.State==RecorderControllerState.Recording || this.State==RecorderControllerState.Paused);
				cc.Checked=true;
				return true;
			}
			// During a recording, this command stops it. State goes to Idle first, the timer and
			// actions windows are hidden, and the editor is restored. With no recorder, the editor
			// is restored and an exception is thrown.
			if( this.State == RecorderControllerState.Recording || this.State == RecorderControllerState.Paused)
			{
				this.State = RecorderControllerState.Idle;
				mTimerWindow.StopAndHide();
				if(mRecorder!=null)
				{
					mRecorder.Stop();
					mRecordingActionsWindow.Hide();
					this.UnhideAfterRecord();
					// CommitRecording must precede Dispose because it reads mRecorder. The editor
					// is restored first, so the save dialogs appear over a normal window.
					this.CommitRecording();
					mRecorder.Dispose();
					mRecorder = null;
				}
				else
				{
					this.UnhideAfterRecord();
					throw new InvalidOperationException();
				}
			}
			else if(mRecorder!=null)
			{
				// Outside a recording, an existing recorder is started directly.
				this.State = RecorderControllerState.Recording;
				mRecorder.Record();
			}
			return true;
		}

		// Called when user click "Record->Pause recording"
		protected bool OnRecordPauseCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled=(this.State==RecorderControllerState.Recording || this.State==RecorderControllerState.Paused);
				cc.Checked=(this.State==RecorderControllerState.Paused);
				return true;
			}
			// Switches between Recording and Paused and keeps the actions window's paused flag in
			// step. Other states do nothing.
			if(mRecorder!=null)
			{
				if(this.State==RecorderControllerState.Paused)
				{
					this.State=RecorderControllerState.Recording;
					mRecorder.Record();
					mRecordingActionsWindow.IsPaused=false;
				}
				else if(this.State==RecorderControllerState.Recording)
				{
					this.State=RecorderControllerState.Paused;
					mRecorder.Pause();
					mRecordingActionsWindow.IsPaused=true;
				}
			}
			return true;
		}

		protected bool OnRecordAbortCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled=(this.State==RecorderControllerState.Recording || this.State==RecorderControllerState.Paused);
				return true;
			}
			// Discards the recording: stops and disposes any recorder without calling
			// CommitRecording, hides the windows and returns to Idle. It also works when mRecorder
			// is null.
			if(mRecorder!=null)
			{
				mRecorder.Stop();
				mRecorder.Dispose();
				mRecorder=null;
			}
			mTimerWindow.StopAndHide();
			mRecordingActionsWindow.Hide();
			this.UnhideAfterRecord();
			this.State = RecorderControllerState.Idle;
			return true;
		}

		protected bool OnRecordAnimationStartCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				// Enabled only while Recording and when the recorder can record animation. The
				// check mark mirrors manual animation recording.
				if(mRecorder==null)
				{
					cc.Checked=false;
					cc.Enabled=false;
				}
				else
				{
					cc.Enabled=(this.State==RecorderControllerState.Recording && this.mRecorder.CanRecordAnimation);
					cc.Checked=this.mRecorder.IsManuallyRecordingAnimation;
				}
				return true;
			}
			// With no recorder, the command is marked as failed.
			if(mRecorder!=null)
				mRecorder.TryToggleAnimationRecording();
			else
				cc.Failed=true;
			return true;
		}

		#region ICommandTarget Members

		public bool OnCommand(CommandContext cc)
		{
			// Dispatches on the command's type and returns false for any other type.
			// FileNewRecordMovieCommand goes to the region handler, the same as
			// FileNewRecordRegionCommand.
			if( cc.Command is RecordStartCommand )
				return this.OnRecordStartCommand(cc);
			else if( cc.Command is RecordPauseCommand )
				return this.OnRecordPauseCommand(cc);
			else if( cc.Command is RecordAbortCommand )
				return this.OnRecordAbortCommand(cc);
			else if( cc.Command is RecordAnimationStartCommand )
				return this.OnRecordAnimationStartCommand(cc);
			else if( cc.Command is RecordSnapWindowToRectangleCommand )
				return this.OnRecordSnapWindowToRectangleCommand(cc);
			else if( cc.Command is RecordSnapToWindowCommand )
				return this.OnRecordSnapToWindowCommand(cc);
			else if( cc.Command is RecordOptionsCommand )
				return this.OnRecordOptionsCommand(cc);
			else if( cc.Command is FileNewRecordMovieCommand )
				return this.OnFileNewRecordRegionCommand(cc);
			else if(cc.Command is FileNewRecordWindowCommand)
				return this.OnFileNewRecordWindowCommand(cc);
			else if(cc.Command is FileNewRecordRegionCommand)
				return this.OnFileNewRecordRegionCommand(cc);
			else if(cc.Command is FileNewRecordFullScreenCommand)
				return this.OnFileNewRecordFullScreenCommand(cc);
			else if(cc.Command is FileNewRecordApplicationCommand)
				return this.OnFileNewRecordApplicationCommand(cc);
			else if(cc.Command is FileNewMovieFromCaptureRegionCommand)
				return this.OnFileNewMovieFromCaptureRegionCommand(cc);
			else if(cc.Command is FileNewMovieFromFileCommand)
				return this.OnFileNewMovieFromFileCommand(cc);
			else if(cc.Command is ViewHideOnRecordCommand)
				return this.OnViewHideOnRecordCommand(cc);

			return false;
		}

		public bool OnViewHideOnRecordCommand(CommandContext cc)
		{
			if(cc.InUpdate)
			{
				cc.Enabled=true;
				// The update pass shows the current HideOnCapture value, which defaults to true.
				// Execution stores the negation of cc.Checked, flipping the setting shown by the
				// last update.
				cc.Checked=Registry.GetBool("HideOnCapture",true);
				return true;
			}
			Registry.Set("HideOnCapture",!cc.Checked);
			return true;

		}

		public bool OnRecordOptionsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// The caption is shortened when the item sits under a MenuNewRecordMovieCommand
				// menu.
				if ((cc.SenderItem != null) && (cc.SenderItem.OwnerItem != null) && (cc.SenderItem.OwnerItem.Tag is MenuNewRecordMovieCommand))
					cc.Caption = "Options...";
				else 
					cc.Caption = "Recording Options...";
				cc.Enabled = true;
				return true;
			}
			using (RecordingOptionsDialog roDialog = new RecordingOptionsDialog())
			{
				roDialog.TopMost = true;
				// The dialog reads current values lazily through this controller and writes
				// accepted changes to a separate bag. The controller applies that bag through
				// ReadBag unless the dialog is cancelled.
				PropertyBag acceptBag = new PropertyBag();
				LazyPropertyBag bag = new LazyPropertyBag(this);
				roDialog.PropertyBag = bag;
				roDialog.AcceptPropertyBag = acceptBag;

				DialogResult diaResult = roDialog.Run(mEditor);
				if (diaResult == DialogResult.Cancel)
				{
					cc.Aborted = true;
					return true;
				}
				else this.ReadBag(acceptBag);
			}
			return true;
		}

		public bool OnRecordSnapToWindowCommand(CommandContext cc)
		{
			if( cc.InUpdate )
			{
				// Enabled only while a region form exists, that is, between RecordRegion and
				// UnhideAfterRecord. The picker is parented on that form, and the region is
				// resized to the chosen window's rectangle.
				cc.Enabled = (this.mScreenRegionForm!=null);
				return true;
			}

			using(SelectTopLevelWindowsDialog dialog = new SelectTopLevelWindowsDialog())
			{
				dialog.AssureLocalizedStrings();
				dialog.Message = "Select a window to snap screen rectangle to";
				dialog.HelpSystemCSHID="Select_Window";

				DialogResult result = dialog.Run(mScreenRegionForm);
				if( result == DialogResult.Cancel || dialog.SelectedWindow == null)
				{
					cc.Aborted=true;
					return true;
				}

				WindowProxy proxy = dialog.SelectedWindow;
				this.mScreenRegionForm.SetRectangle(proxy.GetRectangle());
			}

			return true;
		}
		#endregion

	}
}
