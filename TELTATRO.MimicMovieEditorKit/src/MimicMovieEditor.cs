using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicRecorderKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.MimicMovieEditorKit
{
	/// <summary>
	/// The editor of one movie (.mimov). Its pane view (MimicMovieEditorPaneView) edits the
	/// movie's current frame; the frame commands of the menus and of the frame explorers come here
	/// and run as undoable operations on the movie.
	/// </summary>
	public class MimicMovieEditor : TELTATRO.CaptureEditorKit.CaptureEditor, IMimicMovieEditor, IPasteboardOwner, IUIUpdateConsumer
	{
		const string FrameFormat = "MimicFrame";
		const string FrameBackgroundFormat = "MimicFrameBackground";

		MimicProject mProject;
		MimicMovieFile mMovie;
		IMimicTimeLine mCurrentTimeLine;
		int mShapeCollectionChangeCount;
		// The frame (and its Shapes element) the pane view shows.
		MimicFrameFile mShownFrame;
		XmlNode mShownShapes;
		readonly Dictionary<string, string> mCopied = new Dictionary<string, string>();
		// Operations after which the movie is realigned with its old version (MovieSync).
		readonly List<Operation> mRealignOperations = new List<Operation>();

		public MimicMovieEditor(MimicProject project)
		{
			mProject = project;
			HelpSystemCSHID = "Movie_Editor";
		}

		#region Properties

		public MimicProject Project
		{
			get { return mProject; }
		}

		public MimicMovieFile Movie
		{
			get { return mMovie; }
		}

		public IResponder EditorView
		{
			get { return CaptureEditorPaneView; }
		}

		public MimicMovieEditorPaneView MimicMovieEditorPaneView
		{
			get { return CaptureEditorPaneView as MimicMovieEditorPaneView; }
		}

		public IMimicTimeLine CurrentTimeLine
		{
			get { return mCurrentTimeLine; }
			set { mCurrentTimeLine = value; }
		}

		public int ShapeCollectionChangeCount
		{
			get { return mShapeCollectionChangeCount; }
			set { mShapeCollectionChangeCount = value; }
		}

		public override string RegistryRoot
		{
			get { return "MimicMovieEditor"; }
		}

		public override string TypeLabel
		{
			get { return "Movie Editor"; }
		}

		#endregion

		#region Open, save, close

		public override CaptureEditorPaneView CreateCaptureEditorPaneView()
		{
			MimicMovieEditorPaneView view = new MimicMovieEditorPaneView();
			view.MimicMovieEditor = this;
			return view;
		}

		protected override void InitOpenFileDialog(OpenFileDialog dlg)
		{
			dlg.Filter = "";
			Dialog.AddFilterExtensionList(dlg, "Mimic Movie", MimicMovieFile.Extension);
			dlg.RestoreDirectory = true;
		}

		protected override void InitSaveFileDialog(SaveFileDialog dlg)
		{
			dlg.Filter = "";
			Dialog.AddFilterExtensionList(dlg, "Mimic Movie", MimicMovieFile.Extension);
			dlg.RestoreDirectory = true;
		}

		/// <summary>
		/// A url that carries its movie in Tag opens that movie; any other is the project's movie
		/// of that file.
		/// </summary>
		protected override void Open1(IUrl url)
		{
			MimicMovieFile movie = url.Tag as MimicMovieFile;
			if (movie == null)
			{
				if (mProject == null)
					mProject = MimicProject.SharedTemporaryProject;
				movie = mProject.AquireMovie(url);
			}
			Open(movie);
		}

		public void Open(MimicMovieFile doc)
		{
			mMovie = doc;
			if (mProject == null)
				mProject = doc.Project;
			doc.Editor = this;
			doc.Project.CurrentMovie = doc;
			doc.Project.CurrentEditableMovie = doc;
			doc.Project.CurrentMovieEditor = this;
			mShownFrame = null;
			mShownShapes = null;
			CheckCurrentFrame();
		}

		// The frame elements hold the whole document: nothing to check on the pane's shapes.
		protected override bool ValidateInput()
		{
			return true;
		}

		public override bool SaveTo(IUrl url)
		{
			if (mMovie.SourceUrl != null && mMovie.SourceUrl.EqualsPlain(url) && url.DoesFileExist())
				mMovie.Save();
			else
				mMovie.SaveAs(new Url(url.ToString()));
			return url.DoesFileExist();
		}

		/// <summary>
		/// The movie stays in its project after the editor closes: changes that were not saved
		/// are dropped by reading the file again.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (mMovie != null && mMovie.Editor == this)
			{
				mMovie.Editor = null;
				if (Modified > 0 && mMovie.SourceUrl != null && mMovie.SourceUrl.DoesFileExist())
					mMovie.Load(mMovie.SourceUrl);
			}
			base.OnFormClosed(e);
		}

		#endregion

		#region Current frame

		/// <summary>
		/// Shows the movie's current frame in the pane view when it is not the one shown (another
		/// view or an operation changed it), and tells the frame explorers.
		/// </summary>
		public void CheckCurrentFrame()
		{
			if (mMovie == null)
				return;
			MimicFrameFile frame = mMovie.CurrentFrameElement;
			MimicMovieEditorPaneView view = MimicMovieEditorPaneView;
			if (frame == null || view == null || (frame == mShownFrame && frame.Shapes == mShownShapes))
				return;
			mShownFrame = frame;
			mShownShapes = frame.Shapes;
			Open(frame.GetInheritedBitmap(), new Size(mMovie.InnerWidth, mMovie.InnerHeight), frame.Shapes);
			view.UpdateDependentViews();
		}

		// Polled a few times a second: the explorers change the current frame directly.
		public void InitiateUpdate()
		{
			CheckCurrentFrame();
		}

		public override void OnAfterDoOperation(Operation op)
		{
			AfterOperation(op);
			if (CaptureEditorPaneView != null)
				base.OnAfterDoOperation(op);
			CheckCurrentFrame();
		}

		public override void OnAfterUndoOperation(Operation op)
		{
			AfterOperation(op);
			if (CaptureEditorPaneView != null)
				base.OnAfterUndoOperation(op);
			CheckCurrentFrame();
		}

		void AfterOperation(Operation op)
		{
			if (mRealignOperations.Contains(op))
				mMovie.TryRealignFrames(true);
		}

		/// <summary>Makes the frame at the index of the current list current.</summary>
		public void GotoFrame(int index)
		{
			if (index < 0 || index >= mMovie.CurrentFrameList.Count)
				return;
			mMovie.CurrentFrame = index;
			CheckCurrentFrame();
		}

		#endregion

		#region Frame operations

		/// <summary>
		/// Adds the frames of the xml (Frame elements) as normal or master frames: after the
		/// current frame, or at the end of the master frames. The list they went to becomes the
		/// current list.
		/// </summary>
		public void RunAddFrameOperation(string xml, MimicFrameFileType destination)
		{
			if (mMovie.CurrentFrameListType != destination)
			{
				mMovie.CurrentFrameListType = destination;
				if (destination == MimicFrameFileType.Master)
					mMovie.CurrentFrame = mMovie.MasterFrames.Count - 1;
			}
			RunInsertFramesOperation(ParseFrames(xml), destination == MimicFrameFileType.Master ? "Add Master Frame" : "Add Frame");
		}

		/// <summary>
		/// Inserts the frame elements after the current frame (of the current list) as one
		/// undoable operation; the last one inserted becomes current.
		/// </summary>
		public Operation RunInsertFramesOperation(IList<XmlNode> nodes, string name)
		{
			List<MimicFrameFile> frames = new List<MimicFrameFile>();
			foreach (XmlNode node in nodes)
			{
				MimicFrameFile frame = new MimicFrameFile(mMovie);
				frame.LoadNode(node);
				frames.Add(frame);
			}
			return RunInsertFramesOperation(frames, name);
		}

		Operation RunInsertFramesOperation(List<MimicFrameFile> frames, string name)
		{
			if (frames.Count == 0)
				return null;
			Operation op = StartOperation(name);
			op.AddChange(new InsertFrameMimicMovieEditorChange(frames, mMovie.CurrentFrameElement, InsertWhere.After));
			op.Run();
			return op;
		}

		/// <summary>The Frame elements of the xml, made in the movie's document.</summary>
		public List<XmlNode> ParseFrames(string xml)
		{
			List<XmlNode> nodes = new List<XmlNode>();
			if (string.IsNullOrEmpty(xml))
				return nodes;
			foreach (XmlNode node in XmlDocumentWrapper.Parse(mMovie.Document, xml).ChildNodes)
			{
				if (node.Name == "Frame")
					nodes.Add(node);
			}
			return nodes;
		}

		XmlNode NewFrameNode()
		{
			return mMovie.Document.CreateElement("Frame");
		}

		public Operation RunInsertBlankFrameOperation(string name)
		{
			return RunInsertFramesOperation(new XmlNode[] { NewFrameNode() }, name);
		}

		/// <summary>A new frame that shows the picture of the current frame.</summary>
		public Operation RunInsertSameBitmapFrameOperation(string name)
		{
			XmlNode node = NewFrameNode();
			XmlNodeWrapper.SetAttribute(node, "UsePreviousBitmap", true);
			return RunInsertFramesOperation(new XmlNode[] { node }, name);
		}

		/// <summary>
		/// A copy of the current frame after it. The copy gets no name (frame names are link
		/// targets) and no old-version marks.
		/// </summary>
		public Operation RunDuplicateFrameOperation(string name)
		{
			MimicFrameFile frame = mMovie.CurrentFrameElement;
			XmlNode node = frame.Root.CloneNode(true);
			frame.StoreAbsoluteImagePaths(node);
			foreach (string attribute in new string[] { "Name", "OldIndex", "DiffMark" })
				XmlNodeWrapper.RemoveAttribute(node, attribute);
			return RunInsertFramesOperation(new XmlNode[] { node }, name);
		}

		public void RunRemoveFramesOperation(IList<MimicFrameFile> files)
		{
			RunRemoveFramesOperation(files, false);
		}

		public void RunRemoveFramesOperation(IList<MimicFrameFile> files, bool realign)
		{
			if (files.Count == 0)
				return;
			Operation op = StartOperation(files.Count == 1 ? "Remove Frame" : "Remove Frames");
			op.AddChange(new RemoveFrameMimicMovieEditorChange(new List<MimicFrameFile>(files), realign));
			op.Run();
		}

		/// <summary>
		/// Moves the frame to the index of its list (in the old or the new movie). With
		/// alignWithOldMovie the movie is realigned with its old version after the move and after
		/// its undo.
		/// </summary>
		public void RunMoveFrameOperation(MimicFrameFile file, int newIndex, bool alignWithOldMovie)
		{
			List<MimicFrameFile> rest = new List<MimicFrameFile>(file.FrameList);
			int oldIndex = rest.IndexOf(file);
			rest.Remove(file);
			newIndex = Math.Max(0, Math.Min(newIndex, rest.Count));
			if (newIndex == oldIndex || rest.Count == 0)
				return;
			// After the removal the frame goes before the frame now at the index, or after the last.
			MimicFrameFile target = newIndex < rest.Count ? rest[newIndex] : rest[rest.Count - 1];
			InsertWhere where = newIndex < rest.Count ? InsertWhere.Before : InsertWhere.After;
			Operation op = StartOperation("Move Frame");
			op.AddChange(new RemoveFrameMimicMovieEditorChange(new List<MimicFrameFile> { file }));
			op.AddChange(new InsertFrameMimicMovieEditorChange(new List<MimicFrameFile> { file }, target, where));
			if (alignWithOldMovie)
				mRealignOperations.Add(op);
			op.Run();
		}

		/// <summary>Puts the frames (with absolute image paths) on the pasteboard as frame XML.</summary>
		public void CopyFrames(IList<MimicFrameFile> frames, Pasteboard pboard)
		{
			System.Text.StringBuilder xml = new System.Text.StringBuilder();
			foreach (MimicFrameFile frame in frames)
			{
				XmlNode node = frame.Root.CloneNode(true);
				frame.StoreAbsoluteImagePaths(node);
				xml.Append(node.OuterXml);
			}
			Declare(pboard, FrameFormat, xml.ToString());
		}

		public Operation RunPasteFramesOperation(string name)
		{
			return RunInsertFramesOperation(ParseFrames(Pasteboard.Shared.GetData(FrameFormat) as string), name);
		}

		/// <summary>The background of the current frame (image, border, colour) goes on the pasteboard.</summary>
		public void CopyFrameBackground()
		{
			MimicFrameFile frame = mMovie.CurrentFrameElement;
			XmlNode node = NewFrameNode();
			IUrl bitmap = frame.GetBitmapUrl();
			if (bitmap != null)
				XmlNodeWrapper.SetAttribute(node, "Bitmap", bitmap.ToString());
			foreach (string attribute in new string[] { "Border", "BorderColor", "BorderWidth", "BackgroundColor" })
				XmlNodeWrapper.SetAttribute(node, attribute, XmlNodeWrapper.GetAttributeString(frame.Root, attribute, null));
			Declare(Pasteboard.Shared, FrameBackgroundFormat, node.OuterXml);
		}

		void Declare(Pasteboard pboard, string format, string xml)
		{
			pboard.Clear();
			mCopied.Clear();
			mCopied[format] = xml;
			mCopied["text"] = xml;
			pboard.Declare(this, "text");
			pboard.Declare(this, format);
		}

		public object ProvideData(string format)
		{
			string xml;
			return mCopied.TryGetValue(format, out xml) ? xml : null;
		}

		public void OnLostPasteboard(Pasteboard pb)
		{
			mCopied.Clear();
		}

		public void RunFramePropertiesDialog(IList<MimicFrameFile> files, Control refw)
		{
			MimicMovieEditorPaneView.RunFramePropertiesDialog(files, refw);
		}

		/// <summary>Marks the current frame of the movie as new (not in the old version).</summary>
		public void RunMarkAsNewOperation(string name)
		{
			Operation op = StartOperation(name);
			op.AddChange(new PropertyChange(new XmlNodeWrapper(mMovie.CurrentFrameElement.Root), "attribute/DiffMark", "New"));
			mRealignOperations.Add(op);
			op.Run();
		}

		public void RunMarkAsRemovedOperation(MimicFrameFile oldFrame, string name)
		{
			Operation op = StartOperation(name);
			op.AddChange(new ToggleMarkAsRemovedFrameMimicMovieEditorChange(oldFrame, mMovie));
			op.Run();
		}

		/// <summary>Copies a frame of the old version after the current frame of the movie.</summary>
		public void RunInsertFromOldMovieOperation(MimicFrameFile oldFrame, string name)
		{
			RunInsertFramesOperation(new List<MimicFrameFile> { oldFrame }, name);
		}

		public void RunSyncWithOldFrameOperation(string name)
		{
			Operation op = StartOperation(name);
			op.AddChange(new SyncWithOldFrameMimicMovieEditorChange(mMovie.CurrentFrameElement));
			op.Run();
		}

		public void RunSyncWithOldMovieOperation(string name)
		{
			Operation op = StartOperation(name);
			op.AddChange(new SyncWithOldMovieMimicMovieEditorChange(mMovie));
			op.Run();
		}

		// Whether the frame has a counterpart in the old version to sync with.
		bool CanSyncWithOldFrame(MimicFrameFile frame)
		{
			return frame != null && !frame.IsNew && !frame.IsPseudo && mMovie.AquireOldVersion() != null;
		}

		#endregion

		#region Frame commands

		bool HasFrame
		{
			get { return mMovie != null && mMovie.CurrentFrameElement != null; }
		}

		protected bool OnEditFrameInsertBlankCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null;
				return true;
			}
			RunInsertBlankFrameOperation(cc.Command.OperationName);
			return true;
		}

		protected bool OnEditFrameInsertSameBitmapCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			RunInsertSameBitmapFrameOperation(cc.Command.OperationName);
			return true;
		}

		protected bool OnEditFrameDuplicateCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			RunDuplicateFrameOperation(cc.Command.OperationName);
			return true;
		}

		protected bool OnEditFrameRemoveCommand(CommandContext cc)
		{
			// At least one frame stays in the list.
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame && mMovie.CurrentFrameList.Count > 1;
				return true;
			}
			RunRemoveFramesOperation(new MimicFrameFile[] { mMovie.CurrentFrameElement });
			return true;
		}

		protected bool OnEditFrameCopyCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			CopyFrames(new MimicFrameFile[] { mMovie.CurrentFrameElement }, Pasteboard.Shared);
			return true;
		}

		protected bool OnEditFramePasteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null && Pasteboard.Shared.Contains(FrameFormat);
				return true;
			}
			RunPasteFramesOperation(cc.Command.OperationName);
			return true;
		}

		protected bool OnEditFrameMoveUpCommand(CommandContext cc)
		{
			return MoveFrame(cc, HasFrame ? mMovie.CurrentFrameElement : null, -1, false);
		}

		protected bool OnEditFrameMoveDownCommand(CommandContext cc)
		{
			return MoveFrame(cc, HasFrame ? mMovie.CurrentFrameElement : null, 1, false);
		}

		protected bool OnEditFrameMoveUpInNewMovieCommand(CommandContext cc)
		{
			return MoveFrame(cc, HasFrame ? mMovie.CurrentFrameElement : null, -1, true);
		}

		protected bool OnEditFrameMoveDownInNewMovieCommand(CommandContext cc)
		{
			return MoveFrame(cc, HasFrame ? mMovie.CurrentFrameElement : null, 1, true);
		}

		protected bool OnEditFrameMoveUpInOldMovieCommand(CommandContext cc)
		{
			return MoveFrame(cc, OldFrame, -1, true);
		}

		protected bool OnEditFrameMoveDownInOldMovieCommand(CommandContext cc)
		{
			return MoveFrame(cc, OldFrame, 1, true);
		}

		bool MoveFrame(CommandContext cc, MimicFrameFile frame, int delta, bool align)
		{
			int index = frame != null ? frame.FrameIndex + delta : -1;
			if (cc.InUpdate)
			{
				cc.Enabled = frame != null && index >= 0 && index < frame.FrameList.Count;
				return true;
			}
			RunMoveFrameOperation(frame, index, align);
			return true;
		}

		// The frame selected in the old version (its explorer sets its current frame).
		MimicFrameFile OldFrame
		{
			get
			{
				MimicMovieFile old = mMovie != null ? mMovie.AquireOldVersion() : null;
				return old != null ? old.CurrentFrameElement : null;
			}
		}

		protected bool OnViewFramesGotoFirstCommand(CommandContext cc)
		{
			return Goto(cc, 0);
		}

		protected bool OnViewFramesGotoLastCommand(CommandContext cc)
		{
			return Goto(cc, mMovie != null ? mMovie.CurrentFrameList.Count - 1 : -1);
		}

		protected bool OnViewFramesGotoNextCommand(CommandContext cc)
		{
			return Goto(cc, mMovie != null ? mMovie.CurrentFrame + 1 : -1);
		}

		protected bool OnViewFramesGotoPreviousCommand(CommandContext cc)
		{
			return Goto(cc, mMovie != null ? mMovie.CurrentFrame - 1 : -1);
		}

		bool Goto(CommandContext cc, int index)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame && index >= 0 && index < mMovie.CurrentFrameList.Count && index != mMovie.CurrentFrame;
				return true;
			}
			GotoFrame(index);
			return true;
		}

		protected bool OnViewFramesGoBackCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null && mMovie.CanGoBack;
				return true;
			}
			mMovie.GoBack();
			CheckCurrentFrame();
			return true;
		}

		protected bool OnViewFramesShowCurrentCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			BringEditorToFront();
			MimicMovieEditorPaneView.UpdateDependentViews();
			return true;
		}

		protected bool OnEditFrameEditBottomMasterCommand(CommandContext cc)
		{
			return EditMaster(cc, HasFrame ? mMovie.CurrentFrameElement.BottomMasterFrame : null);
		}

		protected bool OnEditFrameEditTopMasterCommand(CommandContext cc)
		{
			return EditMaster(cc, HasFrame ? mMovie.CurrentFrameElement.TopMasterFrame : null);
		}

		// Shows the master frame of the current frame in the editor.
		bool EditMaster(CommandContext cc, MimicFrameFile master)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = master != null;
				return true;
			}
			mMovie.CurrentFrameListType = MimicFrameFileType.Master;
			mMovie.CurrentFrameElement = master;
			CheckCurrentFrame();
			return true;
		}

		protected bool OnEditFrameCopyBackgroundCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			CopyFrameBackground();
			return true;
		}

		protected bool OnEditFramePasteBackgroundCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame && MimicMovieEditorPaneView != null && Pasteboard.Shared.Contains(FrameBackgroundFormat);
				return true;
			}
			XmlNode src = ParseFrames(Pasteboard.Shared.GetData(FrameBackgroundFormat) as string)[0];
			MimicMovieEditorPaneView.RunSetFrameBackgroundOperation(src, cc.Command.OperationName);
			return true;
		}

		/// <summary>A screen region, picked by the user, becomes a new frame after the current one.</summary>
		protected bool OnEditFrameCaptureNewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null;
				return true;
			}
			Rectangle rect;
			using (ScreenRegionForm form = RecorderController.CreateScreenRegionForm(false))
			{
				if (!form.Pick(mMovie.InnerRectangle))
				{
					cc.Aborted = true;
					return true;
				}
				rect = form.Rectangle;
			}
			Bitmap bitmap = CaptureController.CaptureScreenRectangle(rect);
			if (bitmap == null)
			{
				cc.Failed = true;
				return true;
			}
			MimicFrameFile frame = new MimicFrameFile(mMovie);
			frame.LoadNode(NewFrameNode());
			frame.OrigBitmap = bitmap;
			RunInsertFramesOperation(new List<MimicFrameFile> { frame }, cc.Command.OperationName);
			return true;
		}

		/// <summary>
		/// Records more frames over the movie's rectangle with the program's recorder; when the
		/// recording ends they go after the current frame.
		/// </summary>
		protected bool OnEditFrameRecordNewCommand(CommandContext cc)
		{
			RecorderController recorder = null;
			foreach (IResponderController controller in RootEditor.ResponderControllers)
			{
				if (controller is RecorderController)
					recorder = (RecorderController)controller;
			}
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null && recorder != null && recorder.State == RecorderControllerState.Idle;
				return true;
			}
			string name = cc.Command.OperationName;
			if (!recorder.RecordMoreFrames(mMovie.InnerRectangle, delegate { InsertRecordedFrames(recorder.RecordedMovie, name); }))
				cc.Aborted = true;
			return true;
		}

		/// <summary>
		/// Slides of a presentation become frames after the current one: the converter works on a
		/// copy of the saved movie file (the slide pictures go beside it), and the frames it added
		/// are inserted from there.
		/// </summary>
		protected bool OnEditFrameInsertFromPowerPointCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame && mMovie.CurrentFrameListType == MimicFrameFileType.Normal;
				return true;
			}
			if ((HasChangesToSave() || mMovie.SourceUrl == null || !mMovie.SourceUrl.DoesFileExist()) && !Save())
			{
				cc.Aborted = true;
				return true;
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(mMovie.SourceUrl.ToFileSystemPath());
			int count = XmlNodeWrapper.AquireChild(doc.DocumentElement, "Frames").ChildNodes.Count;
			int index = mMovie.CurrentFrameElement.NonPseudoFrameIndex + 1;
			TELTATRO.PowerPointConverterKit.PowerPointConversionArgs args;
			using (TELTATRO.PowerPointConverterKit.ImportPowerPointWizardDialog wizard = new TELTATRO.PowerPointConverterKit.ImportPowerPointWizardDialog())
			{
				wizard.HelpSystemCSHID = "Import_PowerPoint_Wizard";
				wizard.TargetMovie = doc.DocumentElement;
				wizard.InsertIndex = index;
				if (wizard.Run(this) != DialogResult.OK)
				{
					cc.Aborted = true;
					return true;
				}
				args = wizard.Args;
			}
			using (TELTATRO.PowerPointConverterKit.ImportPowerPointProgressDialog progress = new TELTATRO.PowerPointConverterKit.ImportPowerPointProgressDialog())
			{
				progress.Args = args;
				progress.Run(this);
			}
			MimicMovieFile converted = new MimicMovieFile(mProject);
			converted.SourceUrl = mMovie.SourceUrl;
			converted.LoadDocument(doc);
			int added = converted.NormalFrames.Count - count;
			if (added <= 0)
			{
				cc.Failed = true;
				return true;
			}
			RunInsertFramesOperation(new List<MimicFrameFile>(converted.NormalFrames).GetRange(index, added), cc.Command.OperationName);
			return true;
		}

		/// <summary>
		/// The frames of a recording (in a movie of its own) go after the current frame; their
		/// pictures, which are only in temporary files, are carried in the inserted frames.
		/// </summary>
		public void InsertRecordedFrames(MimicMovieFile recorded, string name)
		{
			if (recorded == null || recorded.NormalFrames.Count == 0)
				return;
			foreach (MimicFrameFile frame in recorded.NormalFrames)
			{
				IUrl picture = frame.GetBitmapUrl();
				if (frame.BitmapUrl == null && picture != null)
					XmlNodeWrapper.SetAttribute(frame.Root, "Bitmap", picture.ToString());
			}
			RunInsertFramesOperation(new List<MimicFrameFile>(recorded.NormalFrames), name);
		}

		#endregion

		#region Movie sync commands

		protected bool OnEditFrameMarkAsNewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame && mMovie.AquireOldVersion() != null
					&& !mMovie.CurrentFrameElement.IsNew && !mMovie.CurrentFrameElement.IsPseudo;
				return true;
			}
			RunMarkAsNewOperation(cc.Command.OperationName);
			return true;
		}

		protected bool OnEditFrameMarkAsRemovedCommand(CommandContext cc)
		{
			MimicFrameFile old = OldFrame;
			if (cc.InUpdate)
			{
				cc.Enabled = old != null && !old.IsPseudo;
				cc.Checked = old != null && old.IsRemoved;
				return true;
			}
			RunMarkAsRemovedOperation(old, cc.Command.OperationName);
			return true;
		}

		protected bool OnEditFrameInsertFromOldToNewMovieCommand(CommandContext cc)
		{
			MimicFrameFile old = OldFrame;
			if (cc.InUpdate)
			{
				cc.Enabled = old != null && !old.IsPseudo && HasFrame;
				return true;
			}
			RunInsertFromOldMovieOperation(old, cc.Command.OperationName);
			return true;
		}

		protected bool OnEditSyncWithOldFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame && CanSyncWithOldFrame(mMovie.CurrentFrameElement);
				return true;
			}
			RunSyncWithOldFrameOperation(cc.Command.OperationName);
			return true;
		}

		protected bool OnEditSyncWithOldMovieCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null && mMovie.AquireOldVersion() != null;
				return true;
			}
			RunSyncWithOldMovieOperation(cc.Command.OperationName);
			return true;
		}

		/// <summary>Plays the selected frame of the old version in the movie player.</summary>
		protected bool OnViewOldVersionFrameCommand(CommandContext cc)
		{
			MimicFrameFile old = OldFrame;
			if (cc.InUpdate)
			{
				cc.Enabled = old != null && !old.IsPseudo && old.Movie.SourceUrl != null;
				return true;
			}
			using (MoviePlayer player = new MoviePlayer())
			{
				player.HelpSystemCSHID = "TorbeTra_Movie_Player";
				player.StartFrameIndex = old.NonPseudoFrameIndex;
				player.PlayFrameCount = 0;
				Application.Shared.RunModalEditor(player, old.Movie.SourceUrl, this);
			}
			return true;
		}

		/// <summary>
		/// Picks another old version for the movie: the movie is saved, the file takes the new
		/// old version, and the movie opens again from the file.
		/// </summary>
		protected bool OnFileChangeOldVersionCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mMovie != null;
				return true;
			}
			if (HasChangesToSave() && !Save())
			{
				cc.Aborted = true;
				return true;
			}
			IUrl url = mMovie.SourceUrl;
			using (SelectOldMovieDialog dialog = new SelectOldMovieDialog())
			{
				dialog.NewMovie = url.ToFileSystemPath();
				if (dialog.Run(this) != DialogResult.OK)
				{
					cc.Aborted = true;
					return true;
				}
				MimicMovieFile.SetOldVersion(url, dialog.OldMovie);
			}
			Editor root = RootEditor;
			mMovie.Project.ReleaseMovie(mMovie);
			root.OpenContainedEditor(url);
			return true;
		}

		#endregion

		#region Printing

		// Prints the frames of the current list in the range picked in the print dialog.
		protected new bool OnFilePrintCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			ClearUI();
			using (PrintDialog dlg = new PrintDialog())
			{
				int count = mMovie.CurrentFrameList.Count;
				dlg.UseEXDialog = true;
				dlg.AllowSomePages = true;
				dlg.AllowCurrentPage = true;
				dlg.PrinterSettings = new PrinterSettings();
				dlg.PrinterSettings.MinimumPage = 1;
				dlg.PrinterSettings.MaximumPage = count;
				dlg.PrinterSettings.FromPage = 1;
				dlg.PrinterSettings.ToPage = count;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					cc.Aborted = true;
					return true;
				}
				using (PrintDocument doc = NewPrintDocument(dlg.PrinterSettings))
					doc.Print();
			}
			return true;
		}

		protected new bool OnFilePrintPreviewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = HasFrame;
				return true;
			}
			ClearUI();
			using (PrintDocument doc = NewPrintDocument(new PrinterSettings()))
			using (PrintPreviewDialog dlg = new PrintPreviewDialog())
			{
				dlg.Document = doc;
				dlg.ShowDialog(this);
			}
			return true;
		}

		MimicMovieEditorPrintDocument NewPrintDocument(PrinterSettings settings)
		{
			MimicMovieEditorPrintDocument doc = new MimicMovieEditorPrintDocument(mMovie.CurrentFrameList, mMovie.CurrentFrame, settings);
			doc.PrinterSettings = settings;
			doc.DocumentName = ComputeTitleFile();
			doc.DefaultPageSettings = AquirePageSettings();
			doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
			{
				e.HasMorePages = PrintNextFrame(doc, e.Graphics, e.MarginBounds);
			};
			// A preview prints the document a second time when its Print button is used.
			doc.EndPrint += delegate { doc.ResetFrameIndex(); };
			return doc;
		}

		/// <summary>
		/// Draws the next frame of the document's range into the bounds (keeping the movie's
		/// proportions); true while frames remain.
		/// </summary>
		public bool PrintNextFrame(MimicMovieEditorPrintDocument doc, Graphics g, Rectangle bounds)
		{
			if (doc.FrameIndex > doc.ToFrame)
				return false;
			MimicFrameFile frame = doc.FrameFiles[doc.FrameIndex];
			float scale = Math.Min((float)bounds.Width / Math.Max(1, mMovie.InnerWidth), (float)bounds.Height / Math.Max(1, mMovie.InnerHeight));
			Rectangle r = new Rectangle(bounds.X, bounds.Y, (int)(mMovie.InnerWidth * scale), (int)(mMovie.InnerHeight * scale));
			frame.Draw(new DrawContext(g), r);
			doc.IncrementFrameIndex();
			return doc.FrameIndex <= doc.ToFrame;
		}

		#endregion

		/// <summary>
		/// The frame explorers hand their commands to the editor: what the editor itself does not
		/// handle goes on to its pane view (frame and movie properties, master frames …).
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (base.OnCommand(cc))
				return true;
			return CaptureEditorPaneView != null && CaptureEditorPaneView.OnCommand(cc);
		}
	}
}
