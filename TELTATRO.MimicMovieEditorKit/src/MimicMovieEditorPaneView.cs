/*
 * Implements the movie editor's pane for one frame of a MimicMovieFile on top of
 * CaptureEditorPaneView. It adds frame-level and movie-level commands, dialogs, painting and
 * undoable property changes. Commands reach the handlers through OnCommand. During an update pass
 * each handler only sets Enabled, Visible or Value. Otherwise it performs the action, usually by
 * filling a PropertyBag and adding changes to an Operation. All data is reached through the Movie
 * property, which resolves the owning MimicMovieEditor on demand. The current frame and the movie
 * root are wrapped as alter-ego shapes in LoadExtraShapes, so property dialogs edit them like
 * ordinary shapes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.SoundKit;
using TELTATRO.MimicControlsKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.CommonDialogsKit;
using TELTATRO.MimicRecorderKit;
using TELTATRO.CaptureControllerKit;
using Application = TELTATRO.AppKit.Application;
using Selection = TELTATRO.MoviePlayerKit.Selection;

namespace TELTATRO.MimicMovieEditorKit
{
	public class MimicMovieEditorPaneView : CaptureEditorPaneView
	{
		/// <summary>
		/// The view's choice of master-frame display, starting at ShowAll. The mode commands copy
		/// it into Movie.Project.MasterFrameMode, so the project follows the view.
		/// </summary>
		MasterFrameMode mMasterFrameMode = MasterFrameMode.ShowAll;

		/// <summary>
		/// Holds only the movie alter-ego shape. RunMovieDialog rebuilds it on every call and hands
		/// it to the dialog's LazyPropertyBag.
		/// </summary>
		Selection mMovieSelection;
		/// <summary>
		/// The frame alter-ego shapes edited by the frame dialogs. It must be filled before
		/// RunFramesDialog, which reads it at once and throws if it was never set.
		/// </summary>
		Selection mFrameSelection;

		//----------------------------------------------------------------------------------------
		#region Changes

		protected override Change CreateInsertShapesChange(List<Shape> fragment, Shape target, InsertWhere where)
		{
			// Returns the movie editor's own change type instead of the base class's, so shape
			// insertions made through the base editing code are recorded with this type.
			return new InsertShapesMimicMovieEditorChange(fragment, target, where);
		}

		protected override Change CreateRemoveShapesChange(Shape src)
		{
			return new RemoveShapesMimicMovieEditorChange(src);
		}

		/// <summary>
		/// Copies frame background settings from an XML node onto the current frame's background
		/// shape. If the Bitmap file exists and lies outside the movie folder, it is first copied
		/// into that folder and the stored path is made relative to it.
		/// </summary>
		public void RunSetFrameBackgroundOperation(XmlNode src, string pretty)
		{
			string bitmapPath = XmlNodeWrapper.GetAttributeString(src, "Bitmap", null);
			if (bitmapPath != null)
			{
				// Relative paths resolve against the movie's base folder. An absolute path in the
				// attribute stays absolute.
				Url sourceImage = new Url(Movie.BaseUrl, bitmapPath);
				// Images already under Movie.BaseUrl are referenced where they are; only existing
				// outside files are copied.
				if (sourceImage.DoesFileExist() && Movie.BaseUrl != null
					&& !Movie.BaseUrl.IsPrefixOf(sourceImage))
				{
					IUrl targetImage = Movie.BaseUrl.AddFile(sourceImage.Name);
					// Avoids overwriting an existing file in the movie folder. For example, if
					// logo.png is taken, the loop tries logo1, then logo2 and so on, each with the
					// source's extension, until a free name is found.
					int counter = 1;
					while (targetImage.DoesFileExist())
					{
						targetImage = Movie.BaseUrl.AddFile(
							sourceImage.GetFileName() + counter++, sourceImage.Extension);
					}
					// If the copy fails, bitmapPath keeps the original attribute text, so the
					// frame still points at the outside file.
					if (CaptureEditor.UA.TryCopyFile(sourceImage, targetImage))
						bitmapPath = targetImage.ToRelative(Movie.BaseUrl).ToString();
				}
			}
			PropertyBag bag = new PropertyBag();
			if (bitmapPath != null)
				bag["attribute/Bitmap"] = bitmapPath;
			// Besides Bitmap, only these four attributes are carried over. Attributes missing on
			// src are not put in the bag, so the frame keeps its current values for them.
			string[] attributes = new string[] { "Border", "BorderColor", "BorderWidth", "BackgroundColor" };
			foreach (string attribute in attributes)
			{
				string value = XmlNodeWrapper.GetAttributeString(src, attribute, null);
				if (value != null)
					bag[new PropertyPath("attribute", attribute)] = value;
			}
			// All collected values go to the background shape in one RunSetShapePropertyOperation
			// call, under the given display name.
			RunSetShapePropertyOperation(BackgroundShape, bag, pretty);
		}

		public override void AddPropertyBagChange(Shape shape, Operation op, PropertyBag bag)
		{
			// For a frame alter-ego shape, time-span changes are added to the operation before the
			// ordinary property change. Other shapes go straight to the base behaviour.
			MovieFrameAlterEgoShape frameShape = shape as MovieFrameAlterEgoShape;
			if (frameShape != null)
				frameShape.TryAddShapeTimeSpansChanges(op, bag);
			base.AddPropertyBagChange(shape, op, bag);
			// Runs for every shape type, after the base change has been added to op.
			CaptureEditorPaneView.SyncWithLastFrame(shape, bag, op);
		}

		/// <summary>
		/// After the base distribution, copies the named attributes from shape to every shape of
		/// the same Type in the other normal frames. One PropertyChange is added to op for each
		/// attribute that differs. Example: a Button with BackgroundColor Red, and props holding
		/// BackgroundColor. A Button in another frame with Blue gets one change; one already Red
		/// gets none.
		/// </summary>
		public override void DistributeProperties(Shape shape, Operation op, IEnumerable<string> props)
		{
			base.DistributeProperties(shape, op, props);
			string type = shape.GetSourceAttributeString("Type", null);
			foreach (MimicFrameFile frame in Movie.NormalFrames)
			{
				// The current frame is not visited by this loop; only the XML of other frames is
				// touched here.
				if (frame == Movie.CurrentFrameElement) continue;
				// Only the direct children of the frame's shapes node are compared, so shapes
				// nested deeper are not matched.
				XmlNode shapesNode = frame.AquireInnerShapes();
				foreach (XmlNode node in shapesNode.ChildNodes)
				{
					if (node == shape.XmlSource) continue;
					string nodeType = XmlNodeWrapper.GetAttributeString(node, "Type", null);
					// C# string comparison is by value, so two shapes that both lack a Type
					// attribute (null) count as the same type and are also updated.
					if (type != nodeType) continue;
					foreach (string prop in props)
					{
						string value = shape.GetSourceAttributeString(prop, null);
						string current = XmlNodeWrapper.GetAttributeString(node, prop, null);
						// A null source value still produces a change when the target has that
						// attribute, because null and a string compare unequal.
						if (value != current)
						{
							PropertyBag bag = new PropertyBag();
							bag[new PropertyPath("attribute", prop)] = value;
							op.AddChange(new PropertyChange(new XmlNodeWrapper(node), bag));
						}
					}
				}
			}
		}

		/// <summary>
		/// Tells the root editor's other pane views that the current frame changed. Movie explorers
		/// get CurrentFrameWasChanged and project tools are invalidated. A view that implements
		/// both interfaces receives both calls.
		/// </summary>
		internal void UpdateDependentViews()
		{
			foreach (IPaneView view in MimicMovieEditor.RootEditor.PaneViews)
			{
				if (view is IMimicMovieExplorer)
					(view as IMimicMovieExplorer).CurrentFrameWasChanged();
				if (view is IMimicProjectTool)
					(view as Control).Invalidate(true);
			}
		}

		#endregion
		//----------------------------------------------------------------------------------------
		#region Editor Views

		public override string Language
		{
			get
			{
				return Movie.Language;
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
		protected override void GotoFirstSpellPart()
		{
			// Spell checking restarts at frame 0 unless the current frame is already the first one
			// (it has no PreviousFrame). CheckCurrentFrame is then called on the editor.
			if (Movie == null) return;
			if (Movie.CurrentFrameElement == null) return;
			if (Movie.CurrentFrameElement.PreviousFrame == null) return;
			Movie.CurrentFrame = 0;
            MimicMovieEditor.CheckCurrentFrame();
		}

		[SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources")]
        protected override bool GotoNextSpellPart()
        {
            if (Movie == null) return false;
            if (Movie.CurrentFrameElement == null) return false;
            // Returning false at the last frame ends the walk through frames. Otherwise the index
            // moves forward by one and the result is true.
            if (Movie.CurrentFrameElement.NextFrame == null) return false;
            Movie.CurrentFrame++;
            MimicMovieEditor.CheckCurrentFrame();
            return true;
        }

		#endregion
		//----------------------------------------------------------------------------------------
		#region Commands

		protected bool OnEditNewSoundObjectCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Needs a current frame to insert into, and is disabled while hand-drag mode is
				// active.
				cc.Enabled = (Mode != MouseMode.HandDrag  &&
					Movie != null && Movie.CurrentFrameElement != null);
				return true;
			}
			// Ends any active mouse mode before the modal dialog opens.
			CancelModes();
			using (AddSoundObjectDialog dlg = new AddSoundObjectDialog())
			{
				dlg.Movie = Movie;
				DialogResult dr = dlg.Run(this);
				// A cancelled dialog marks the command aborted but still reports it as handled.
				if (dr != DialogResult.OK)
				{
					cc.Aborted = true;
					return true;
				}
				IUrl ae = dlg.SelectedUrl;
				Operation o = StartOperation("Add Sound");

				// The Sound element is created by the movie's own XmlDocument so it can be
				// inserted into that document. It carries only the SoundEffect attribute, set to
				// the chosen URL.
				XmlNode shapeNode = Movie.Root.OwnerDocument.CreateElement("Sound");
				XmlNodeWrapper.SetAttribute(shapeNode, "SoundEffect", ae.ToString());
				InsertSoundObjectEditorChange change = new InsertSoundObjectEditorChange(Movie.CurrentFrameElement, shapeNode);
				o.AddChange(change);

				o.TryRunWithUI();
			}
			return true;
		}

		protected bool OnEditAddToLibraryCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enabled when a frame is current and the library is either not open yet
				// (execution opens the last one) or open and writable.
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null 
                    && (MimicFramesLibraryInterchange.CurrentFramesLibraryView == null 
                    || !MimicFramesLibraryInterchange.CurrentFramesLibraryView.ReadOnly));
				return true;
			}
			if (MimicFramesLibraryInterchange.CurrentFramesLibraryView == null)
			{
				//check if Frames Library is opened
                MimicFramesLibraryInterchange.OpenLastLibrary(MimicMovieEditor);
			}
			if (MimicFramesLibraryInterchange.CurrentFramesLibraryView.ReadOnly) return true;

			// Works on a deep clone, so inlining frames and images and removing Bitmap below leave
			// the live frame untouched.
			XmlNode node = Movie.CurrentFrameElement.Root.CloneNode(true);
			Movie.CurrentFrameElement.StoreInlineAFrames(node);

			// Prefers the in-memory original bitmap and falls back to loading from BitmapUrl. A
			// frame with neither is added without an inline image.
			Bitmap bitmap = Movie.CurrentFrameElement.OrigBitmap;
			if (bitmap == null && Movie.CurrentFrameElement.BitmapUrl != null) bitmap =
				Movie.CurrentFrameElement.AquireImage();
			if (bitmap != null)
				MimicFrameFile.StoreInlineImage(node, bitmap);

			//strip away attributes we don't want saved into library
			XmlNodeWrapper.RemoveAttribute(node, "Bitmap");

			// The library receives the clone's serialized XML text, not a node.
			MimicFramesLibraryInterchange.CurrentFramesLibraryView.AddToLibrary(node.OuterXml);
			return true;
		}

		protected bool OnViewSetMasterFrameModeCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Under Brand.Vball the mode selector is hidden and disabled.
				if (Branding.Name == Brand.Vball)
				{
					cc.Enabled = false;
					cc.Visible = false;
					return true;
				}
				// The selector shows the view's field. Each enabled update pass also writes that
				// field into the project.
				cc.Value = mMasterFrameMode;
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null);
				if (cc.Enabled)
				{
					Movie.Project.MasterFrameMode = mMasterFrameMode;
				}
				if (cc.LoadNewItems)
				{
					// The item list is built only when the command asks for new items. Each item
					// pairs a MasterFrameMode value with its label.
					DialogItemList items = new DialogItemList();
					items.Add(MasterFrameMode.ShowAll, "Show All Master Frames");
					items.Add(MasterFrameMode.BottomMaster, "Show Bottom Layer Master Frame");
					items.Add(MasterFrameMode.TopMaster, "Show Top Layer Master Frame");
					items.Add(MasterFrameMode.HideMasterFrames, "Hide Master Frames");
					cc.Items = items;

					//keep the width wide enough
					if (cc.Sender is ToolStripComboBox)
					{
						ToolStripComboBox box = cc.Sender as ToolStripComboBox;
						box.AutoSize = false;
						box.Width = 220;
					}
				}
				return true;
			}
			// Argument carries the chosen MasterFrameMode. Picking the current mode again does
			// nothing; otherwise the field and the project are updated and the view repaints.
			MasterFrameMode mode = (MasterFrameMode)cc.Argument;
			if (mode != mMasterFrameMode)
			{
				mMasterFrameMode = mode;
				Movie.Project.MasterFrameMode = mMasterFrameMode;
				Invalidate();
			}
			return true;
		}

		protected bool OnViewShowAllMasterFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null);
				return true;
			}
			// The four show/hide commands set the project mode first and then copy it back into
			// mMasterFrameMode, so the mode selector shows the same value on its next update.
			if (Movie.Project.MasterFrameMode != MasterFrameMode.ShowAll)
			{
				Movie.Project.MasterFrameMode = MasterFrameMode.ShowAll;
				mMasterFrameMode = Movie.Project.MasterFrameMode;
				Invalidate();
			}
			return true;
		}
		
		protected bool OnViewShowTopMasterFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null);
				return true;
			}
			if (Movie.Project.MasterFrameMode != MasterFrameMode.TopMaster)
			{
				Movie.Project.MasterFrameMode = MasterFrameMode.TopMaster;
				mMasterFrameMode = Movie.Project.MasterFrameMode;
				Invalidate();
			}
			return true;
		}
		
		protected bool OnViewShowBottomMasterFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null);
				return true;
			}
			if (Movie.Project.MasterFrameMode != MasterFrameMode.BottomMaster)
			{
				Movie.Project.MasterFrameMode = MasterFrameMode.BottomMaster;
				mMasterFrameMode = Movie.Project.MasterFrameMode;
				Invalidate();
			}
			return true;
		}

		protected bool OnViewHideMasterFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null);
				return true;
			}
			if (Movie.Project.MasterFrameMode != MasterFrameMode.HideMasterFrames)
			{
				Movie.Project.MasterFrameMode = MasterFrameMode.HideMasterFrames;
				mMasterFrameMode = Movie.Project.MasterFrameMode;
				Invalidate();
			}
			return true;
		}

		protected bool OnEditFrameClearMastersCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enabled only when the current frame has a bottom master, a top master or both.
				cc.Enabled = (Movie != null && Movie.CurrentFrameElement != null
					&& (Movie.CurrentFrameElement.BottomMasterFrame != null
					|| Movie.CurrentFrameElement.TopMasterFrame != null));
				return true;
			}
			// Both master references on the background shape become the literal "none", added as
			// one change to one operation named after the command.
			PropertyBag bag = new PropertyBag();
			bag["attribute", "TopMasterFrame"] = "none";
			bag["attribute", "BottomMasterFrame"] = "none";
			Operation op = StartOperation(cc.Command.OperationName);
			AddPropertyBagChange(BackgroundShape, op, bag);
			op.Run();

			return true;
		}

		protected bool OnMovieEditSkinCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Skin editing is offered only for temporary projects.
				cc.Enabled = (Movie != null && Movie.Project.IsTemporaryProject);
				return true;
			}
			using (MimicSkinEditorKit.MimicSkinEditor te = new MimicSkinEditorKit.MimicSkinEditor())
			{
				// The skin editor works on a temporary skin file loaded from a deep clone of the
				// movie's skin document, so Cancel leaves the movie unchanged.
				MimicSkinFile tempSkinFile = new MimicSkinFile(MimicProject.SharedTemporaryProject);
				tempSkinFile.LoadDocument(
					(XmlDocument)Movie.SkinFile.Document.CloneNode(true));
				te.SkinFile = tempSkinFile;
				DialogResult dr = Application.Shared.RunModalEditor(te, null, this);
				if (dr == DialogResult.Cancel)
				{
					cc.Aborted = true;
					return true;
				}
				// On any result other than Cancel, the whole edited skin XML is stored as the
				// background shape's prop/Skin value in one property operation.
				PropertyPath path = new PropertyPath("prop/Skin");
				RunSetShapePropertyOperation(BackgroundShape, path,
					tempSkinFile.Document.OuterXml,
					cc.Command.OperationName);
			}
			return true;
		}

		protected bool OnFileQuickPreviewMovieCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			// Previews from frame 0 with count -1. The other preview handlers start at
			// Movie.CurrentFrame and pass 0, 5 or 10.
			bool ok = QuickPreviewMovie(0, -1);
			if (!ok)
			{
				// Fails when the user declines to save or the save does not produce a file.
				cc.Aborted = true;
				return true;
			}
			return true;
		}

		protected bool OnFileQuickPreviewMovieThisFrameAndRestCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			bool ok = QuickPreviewMovie(Movie.CurrentFrame, -1);
			if (!ok)
			{
				cc.Aborted = true;
				return true;
			}
			return true;
		}

		protected bool OnFileQuickPreviewMovieThisFrameAndFiveMoreCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			bool ok = QuickPreviewMovie(Movie.CurrentFrame, 5);
			if (!ok)
			{
				cc.Aborted = true;
				return true;
			}
			return true;
		}

		protected bool OnFileQuickPreviewMovieThisFrameAndTenMoreCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			bool ok = QuickPreviewMovie(Movie.CurrentFrame, 10);
			if (!ok)
			{
				cc.Aborted = true;
				return true;
			}
			return true;
		}

		protected bool OnFileQuickPreviewMovieThisFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			bool ok = QuickPreviewMovie(Movie.CurrentFrame, 0);
			if (!ok)
			{
				cc.Aborted = true;
				return true;
			}
			return true;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		protected bool QuickPreviewMovie(int index, int count)
		{
			// Previewing needs the movie saved to disk. The user is asked to confirm, and the Save
			// command runs. If there is still no existing file afterwards, false is returned and
			// no player opens.
			if (Movie.SourceUrl == null || !Movie.SourceUrl.DoesFileExist())
			{
				MimicMovieEditor.UA.Format("The movie needs to be saved before you can preview it.");
				if (!MimicMovieEditor.UA.ConfirmOKCancel()) return false;
				CommandRouter.TryInvoke(MimicMovieEditor, MimicMovieEditor, new FileSaveCommand());
				if (Movie.SourceUrl == null || !Movie.SourceUrl.DoesFileExist()) return false;
			}
			// The preview runs on a deep clone of the movie document. Its wrapper is attached to
			// the URL's Tag, and that URL is what the player is opened with.
			Url url = Movie.SourceUrl.ToUrl();
			XmlDocumentWrapper wdoc = new XmlDocumentWrapper(
				(XmlDocument)Movie.Document.CloneNode(true));
			wdoc.SourceUrl = url;
			url.Tag = wdoc;
			// Condition tags are applied and master frames merged into the clone, so the player
			// sees resolved content while the editor's document stays unchanged.
			ConditionApplyer applyer = new ConditionApplyer(Movie.ConditionTagExpression);
			applyer.ApplyConditions(wdoc.Document);

			MimicMovieFile.MergeMasterFrames(wdoc.Document.DocumentElement);

			MimicMovieFile movieFile = new MimicMovieFile(Movie.Project);
			movieFile.LoadDocument(wdoc.Document);
			// After pseudo-frames are removed, each normal frame gets absolute shape positions and
			// flattened shapes. Its variables are filled in by the movie's formatter for that
			// frame.
			movieFile.RemovePseudoFrames();
			foreach (MimicFrameFile file in movieFile.NormalFrames)
			{
				file.ShapesCollection.AbsolutizeShapesPositions();
                file.ShapesCollection.FlattenShapes();
				VariableFormatter formatter = movieFile.GetFormatter(file);
				formatter.SetVariables(file.Root);
			}

			using (MoviePlayer editor = new MoviePlayer())
			{
				editor.HelpSystemCSHID = "TorbeTra_Movie_Player";
				// index is the starting frame. count is passed to the player unchanged, and its
				// meaning is up to MoviePlayer.
				editor.StartFrameIndex = index;
				editor.PlayFrameCount = count;
				Application.Shared.RunModalEditor(editor, url);
			}
			return true;
		}

		protected bool OnInsertCaptureRegionCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = Mode != MouseMode.HandDrag;
				return true;
			}
			CancelModes();
			IUrl aImageUrl = null;
			try
			{
				Rectangle rect;
				// The user picks a screen rectangle, with Movie.InnerRectangle passed to Pick.
				// Cancelling aborts the command before any temporary file exists.
				using (ScreenRegionForm form = RecorderController.CreateScreenRegionForm(false))
				{
					bool ok = form.Pick(Movie.InnerRectangle);
					if (!ok)
					{
						cc.Aborted = true;
						return true;
					}
					rect = form.Rectangle;
				}
				// The capture is saved as a temporary PNG and added as an image at the picked
				// rectangle. A null capture marks the command failed.
				using(Bitmap bitmap = CaptureController.CaptureScreenRectangle(rect))
				{
					if (bitmap == null)
					{
						cc.Failed = true;
						return true;
					}
					aImageUrl = Url.GenerateTemporary("png");
					bitmap.Save(aImageUrl.ToFileSystemPath());
					RunAddImageFromFile(aImageUrl, rect, false);
				}
			}
			finally
			{
				// Deletes the temporary PNG whether the add succeeded or threw. On the early
				// returns aImageUrl is still null, so nothing is deleted.
				if (aImageUrl != null) FileSystem.Shared.DeleteFile(aImageUrl);
			}
			return true;
		}
		#endregion
		//----------------------------------------------------------------------------------------
		#region Events

		public override void UpdateUI()
		{
			base.UpdateUI();
		}

		/// <summary>
		/// The menu depends on whether a shape is selected. With nothing selected on a normal frame
		/// it offers background copy/paste, the master-frame commands, add to library and frame
		/// properties. With a shape selected it offers grouping, look, trajectory and shape
		/// properties.
		/// </summary>
		protected override void BuildContextMenu(ContextMenuStrip menu)
		{
			new EditToggleHandModeCommand().AddTo(this, menu);
			if (SelectedShape != null)
			{
				Command.AddSeparatorTo(menu);
				new EditShapeMakeGroupCommand().AddTo(this, menu);
				new EditShapeUngroupCommand().AddTo(this, menu);
				new EditAddToPaletteCommand().AddTo(this, menu);
			}

			Command.AddSeparatorTo(menu);
			if (SelectedShape != null)
				new EditCutCommand().AddTo(this, menu);
			new EditCopyCommand().AddTo(this, menu);
			new EditPasteCommand().AddTo(this, menu);
			new EditDeleteCommand().AddTo(this, menu);

			if (SelectedShape == null)
			{
				Command.AddSeparatorTo(menu);
				new EditFrameCopyBackgroundCommand().AddTo(this, menu);
				new EditFramePasteBackgroundCommand().AddTo(this, menu);
			}

			Command.AddSeparatorTo(menu);
			new EditSelectAllCommand().AddTo(this, menu);
			if (SelectedShape != null)
			{
				Command.AddSeparatorTo(menu);
				new EditShapeUseDefaultLookCommand().AddTo(this, menu);
				new EditShapeSetDefaultLookCommand().AddTo(this, menu);
				new EditShapeMakeAllLookTheSameCommand().AddTo(this, menu);

				Command.AddSeparatorTo(menu);
				// The continuity toggle appears only for cursor ovals.
				if (SelectedShape is CursorOvalShape)
				{
					new EditToggleCursorContinuityCommand().AddTo(this, menu);
				}
				new EditAnimationTrajectoryModeCommand().AddTo(this, menu);
				new EditShapeResetTrajectoryCommand().AddTo(this, menu);
			}

			Command.AddSeparatorTo(menu);
			// Rollover-caption and format commands appear only for shapes that can capture an
			// area.
			if (SelectedShape != null && SelectedShape.CanCaptureArea)
			{
				Command.AddSeparatorTo(menu);
				new EditAddRolloverCaptionCommand().AddTo(this, menu);
				new EditPickRolloverCaptionCommand().AddTo(this, menu);
				Command.AddSeparatorTo(menu);
				new MenuFormatAlignCommand().AddTo(this, menu);
				new MenuFormatOrderCommand().AddTo(this, menu);
				new MenuFormatMakeSameCommand().AddTo(this, menu);
			}
			if (SelectedShape == null)
			{
				// Master-frame commands are offered only while a normal frame is being edited.
				if (Movie != null && Movie.CurrentFrameListType == MimicFrameFileType.NormalFrame)
				{
					Command.AddSeparatorTo(menu);
					new EditAddMasterFrameCommand().AddTo(this, menu);
					new EditFramePickMastersCommand().AddTo(this, menu);
					new EditFrameClearMastersCommand().AddTo(this, menu);
					new EditFrameEditBottomMasterCommand().AddTo(this, menu);
					new EditFrameEditTopMasterCommand().AddTo(this, menu);
				}
				Command.AddSeparatorTo(menu);
				new EditAddToLibraryCommand().AddTo(this, menu);

			}
			if (SelectedShape != null
				&& SelectedShape.SupportsText)
			{
				Command.AddSeparatorTo(menu);
				new EditTextCommand().AddTo(this, menu);
			}
			Command.AddSeparatorTo(menu);
			if (SelectedShape != null)
				new EditPropertiesCommand().AddTo(this, menu);
			else
				new EditFramePropertiesCommand().AddTo(this, menu);
		}

		public override bool OnCommand(CommandContext cc)
		{
			// Checks command types in a fixed order; the first match handles the command and
			// anything unmatched goes to the base class. Movie and File properties share one
			// handler, and the select variant of quick preview uses the full-movie preview.
			if (cc.Command is EditNewSoundObjectCommand)
				return OnEditNewSoundObjectCommand(cc);
			if (cc.Command is EditAddToLibraryCommand)
				return OnEditAddToLibraryCommand(cc);
			if (cc.Command is ViewSetMasterFrameModeCommand)
				return OnViewSetMasterFrameModeCommand(cc);
			if (cc.Command is ViewShowAllMasterFrameCommand)
				return OnViewShowAllMasterFrameCommand(cc);
			if (cc.Command is ViewShowTopMasterFrameCommand)
				return OnViewShowTopMasterFrameCommand(cc);
			if (cc.Command is ViewShowBottomMasterFrameCommand)
				return OnViewShowBottomMasterFrameCommand(cc);
			if (cc.Command is ViewHideMasterFrameCommand)
				return OnViewHideMasterFrameCommand(cc);
			if (cc.Command is EditFrameClearMastersCommand)
				return OnEditFrameClearMastersCommand(cc);
			if (cc.Command is MoviePropertiesCommand
				|| cc.Command is FilePropertiesCommand)
				return OnFilePropertiesCommand(cc);
			if (cc.Command is MovieEditSkinCommand)
				return OnMovieEditSkinCommand(cc);
			if (cc.Command is EditFramePropertiesCommand)
				return OnEditFramePropertiesCommand(cc);
			if (cc.Command is EditAddMasterFrameCommand)
				return OnEditAddMasterFrameCommand(cc);
			if (cc.Command is EditFramePickMastersCommand)
				return OnEditFramePickMastersCommand(cc);
			if (cc.Command is FileQuickPreviewMovieCommand
				|| cc.Command is FileQuickPreviewMovieSelectCommand)
				return OnFileQuickPreviewMovieCommand(cc);
			if (cc.Command is FileQuickPreviewMovieThisFrameCommand)
				return OnFileQuickPreviewMovieThisFrameCommand(cc);
			if (cc.Command is FileQuickPreviewMovieThisFrameAndRestCommand)
				return OnFileQuickPreviewMovieThisFrameAndRestCommand(cc);
			if (cc.Command is FileQuickPreviewMovieThisFrameAndFiveMoreCommand)
				return OnFileQuickPreviewMovieThisFrameAndFiveMoreCommand(cc);
			if (cc.Command is FileQuickPreviewMovieThisFrameAndTenMoreCommand)
				return OnFileQuickPreviewMovieThisFrameAndTenMoreCommand(cc);
			if (cc.Command is InsertCaptureRegionCommand)
				return OnInsertCaptureRegionCommand(cc);
			
			return base.OnCommand(cc);
		}

		#endregion
		//----------------------------------------------------------------------------------------
		#region Properties

		MimicMovieEditor mMimicMovieEditor;
		/// <summary>
		/// Returns the explicitly set editor if there is one. Otherwise it asks the command router
		/// on every access, without caching. Movie and most handlers depend on this resolving to a
		/// MimicMovieEditor.
		/// </summary>
		public MimicMovieEditor MimicMovieEditor
		{
			get
			{
				if (mMimicMovieEditor == null)
					return CommandRouter.FindEditor(this) as MimicMovieEditor;
				return mMimicMovieEditor;
			}
			set
			{
				mMimicMovieEditor = value;
			}
		}

		public MimicMovieFile Movie
		{
			get
			{
				return MimicMovieEditor.Movie;
			}
		}

		/// <summary>
		/// The bottom and top layers are the current frame's master frames, or null without a
		/// current frame. Assigning either throws, because the value always comes from the frame.
		/// </summary>
		public override ICaptureEditorPaneViewLayer BottomLayer
		{
			get
			{
				if (Movie != null && Movie.CurrentFrameElement != null)
					return Movie.CurrentFrameElement.BottomMasterFrame;
				else
					return null;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}

		public override ICaptureEditorPaneViewLayer TopLayer
		{
			get
			{
				if (Movie != null && Movie.CurrentFrameElement != null)
					return Movie.CurrentFrameElement.TopMasterFrame;
				return null;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}
		#endregion
		//----------------------------------------------------------------------------------------
		#region Movie specific views

		MovieEditorAlterEgoShape mMovieAlterEgoShape;
		
		/// <summary>
		/// Turns off automatic growth of the image size. Double-clicking the background runs the
		/// frame properties command.
		/// </summary>
		public MimicMovieEditorPaneView()
			: base()
		{
			Settings.AllowAutoGrowImageSize = false;
			BackgroundDoubleClickCommand = new EditFramePropertiesCommand();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// On focus, the frames library targets this editor, and the project records this movie
			// and editor as current.
			MimicFramesLibraryInterchange.CurrentEditor = MimicMovieEditor;
			if (Movie != null && Movie.Project != null)
			{
				Movie.Project.CurrentMovie = Movie;
				Movie.Project.CurrentEditableMovie = Movie;
				Movie.Project.CurrentMovieEditor = MimicMovieEditor;
			}
		}

		public override void OnEditorClosed(Editor e)
		{
			base.OnEditorClosed(e);
			// Clears the project's current-movie fields only when they still point at this movie,
			// so closing an editor that is not current does not clear another editor's
			// registration.
			if (e == MimicMovieEditor && Movie != null
				&& Movie.Project != null && Movie.Project.CurrentEditableMovie == Movie)
			{
				Movie.Project.CurrentMovie = null;
				Movie.Project.CurrentEditableMovie = null;
				Movie.Project.CurrentMovieEditor = null;
			}
		}

		public override void OnShapeCollectionChanged(object sender)
		{
			base.OnShapeCollectionChanged(sender);
			// Collection changes bump counters on both the movie and the editor; shape changes
			// below bump only the movie's counter.
			Movie.ShapeCollectionChangeCount++;
			MimicMovieEditor.ShapeCollectionChangeCount++;
		}

		public override void OnShapesChanged(object sender)
		{
			base.OnShapesChanged(sender);
			Movie.ShapesChangeCount++;
		}

		protected override void SyncSelection()
		{
			if (MimicMovieEditor.CurrentTimeLine == null) return;
			CustomXmlNodeList mst = new CustomXmlNodeList();
			foreach (Shape shape in Selection) mst.Add(shape.XmlSource);
		}

		/// <summary>
		/// Reloads the source frame data file and associated image.
		/// </summary>
		protected override void Reload()
		{
			Invalidate();
			// The canvas is always the movie's inner size. PendingReload is reset before Load gets
			// the frame's inherited bitmap, and the view is invalidated before and after.
			ImageSize = new Size(Movie.InnerWidth, Movie.InnerHeight);
			PendingReload = 0;
			Load(Movie.CurrentFrameElement.GetInheritedBitmap(),
				ImageSize, true, Root);

			Invalidate();
		}

		protected override void LoadExtraShapes()
		{
			// Two temporary shapes are added: one for the current frame, used as BackgroundShape,
			// and one for the movie root, which RunMovieDialog edits.
			BackgroundShape = new MovieFrameAlterEgoShape(
				MimicMovieEditor.Movie.CurrentFrameElement);
			TempShapes.Add(BackgroundShape);
			mMovieAlterEgoShape = new MovieEditorAlterEgoShape(MimicMovieEditor.Movie.Root);
			TempShapes.Add(mMovieAlterEgoShape);
		}

		public override IConditionTagProvider GetConditionTagProvider()
		{
			return Movie;
		}
		protected override ConditionApplyer CreateConditionApplyer()
		{
			return new ConditionApplyer(Movie.ConditionTagExpression);
		}

		public override string GetLinkedProject()
		{
			return Movie.GetLinkedProject();
		}
		public override void InitSelectVariableDialog(List<VariablesFile> files)
		{
			// The variable picker lists the shape formatter's sets plus a set named System, loaded
			// from an application-language file.
			files.AddRange(Shapes.VariableFormatter.VariableSets);
			VariablesFile file = new VariablesFile();
			file.Load(new Url("applanguage:Misc/Mimic.mcvar"));
			file.Name = "System";
			files.Add(file);
		}

		public override void LoadVariables()
		{
			// Rebuilds the formatter's sources on every call. The sets are cleared, then the
			// movie's variables are added, then the project's (not for temporary projects), then
			// the linked project's sets if one is linked.
			Collections.VariableFormatter.SourceUrl = CaptureEditor.CurrentUrl;
			Collections.VariableFormatter.TargetUrl = CaptureEditor.CurrentUrl;
			Collections.VariableFormatter.VariableSets.Clear();
			Collections.VariableFormatter.VariableSource = Movie.CurrentFrameElement;
			Collections.VariableFormatter.VariableSets.Add(Movie.VariablesFile);
			if (!Movie.Project.IsTemporaryProject)
			{
				Collections.VariableFormatter.VariableSets.Add(
					Movie.Project.VariablesFile);
			}
			string s = GetLinkedProject();
			if (s != null)
			{
				Collections.VariableFormatter.AddProjectSets(s);
			}
		}

		protected override bool OnEditNewRectangleBlurredCommand(CommandContext cc)
		{
			// Effect rectangles are not allowed on master frames. The handler claims the command,
			// disables it during updates and does nothing on execution. The four overrides below
			// do the same.
			if (Movie.CurrentFrameListType == MimicFrameFileType.MasterFrame)
			{
				if (cc.InUpdate) cc.Enabled = false;
				return true;
			}
			return base.OnEditNewRectangleBlurredCommand(cc);
		}

		protected override bool OnEditNewRectangleBlurredInsideCommand(CommandContext cc)
		{
			if (Movie.CurrentFrameListType == MimicFrameFileType.MasterFrame)
			{
				if (cc.InUpdate) cc.Enabled = false;
				return true;
			}
			return base.OnEditNewRectangleBlurredInsideCommand(cc);
		}

		protected override bool OnEditNewRectangleShadedCommand(CommandContext cc)
		{
			if (Movie.CurrentFrameListType == MimicFrameFileType.MasterFrame)
			{
				if (cc.InUpdate) cc.Enabled = false;
				return true;
			}
			return base.OnEditNewRectangleShadedCommand(cc);
		}

		protected override bool OnEditNewRectangleGrayScaledCommand(CommandContext cc)
		{
			if (Movie.CurrentFrameListType == MimicFrameFileType.MasterFrame)
			{
				if (cc.InUpdate) cc.Enabled = false;
				return true;
			}
			return base.OnEditNewRectangleGrayScaledCommand(cc);
		}

		protected override bool OnEditNewRectangleZoomedCommand(CommandContext cc)
		{
			if (Movie.CurrentFrameListType == MimicFrameFileType.MasterFrame)
			{
				if (cc.InUpdate) cc.Enabled = false;
				return true;
			}
			return base.OnEditNewRectangleZoomedCommand(cc);
		}

		protected override void AddBlurEffectDialogPage(PropertiesDialog dialog)
		{
			// The blur page (and the zoom page below) is offered only on normal frames.
			if (Movie.CurrentFrameListType == MimicFrameFileType.NormalFrame)
				base.AddBlurEffectDialogPage(dialog);
		}

		protected override void AddZoomEffectDialogPage(PropertiesDialog dialog)
		{
			if (Movie.CurrentFrameListType == MimicFrameFileType.NormalFrame)
				base.AddZoomEffectDialogPage(dialog);
		}

		#endregion
		//----------------------------------------------------------------------------------------
		#region Dialog
		protected override void LoadPropertiesDialog(PropertiesDialog dialog)
		{
			// Passed to each shape time-span page. It is true when the selection holds anything
			// besides normal-frame shapes.
			bool showTimeLine = !Selection.ContainsOnlyNormalFrameShapes();

			SelectConditionTagsDialogPage cond = GetSelectConditionTagsDialogPage();

			// Each known shape type gets a fixed list of pages ending with the condition-tag page
			// built above. For example, a Cursor gets cursor, appearance, rectangle, time span,
			// animations, Action, End Action, sound and conditions.
			if (Value.EqualStringValue(Selection.ShapeType, "Cursor"))
			{
				dialog.HelpSystemCSHID = "Cursor_Properties_Dialog";
				dialog.AddPage(new CursorDialogPage());
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new ShapeTimeSpanDialogPage(showTimeLine));
				dialog.AddPage(new ShapeAnimationsDialogPage());

				ButtonDialogPage actionPage = new ButtonDialogPage();
				dialog.AddPage(actionPage, "Action", "Action");

				ButtonDialogPage endActionPage = new ButtonDialogPage();
				dialog.AddPage(endActionPage, "EndAction", "End Action");
				endActionPage.DoubleClickCheckBox.Visible = false;
				// This page edits EndAction instead of the default action attribute, and its
				// double-click checkbox is hidden.
				endActionPage.Attribute = "EndAction";

				dialog.AddPage(new SoundEffectsDialogPage());
				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "Button"))
			{
				dialog.HelpSystemCSHID = "Button_Properties_Dialog";
				dialog.AddPage(new ButtonDialogPage());
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new ShapeTimeSpanDialogPage(showTimeLine));
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new ShadowDialogPage());
				dialog.AddPage(new TextDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new MouseHoverDialogPage("Hover"), "Mouse Hover", "Mouse Hover");
				dialog.AddPage(new MouseHoverDialogPage("Pressed"), "Mouse Pressed", "Mouse Pressed");
				dialog.AddPage(new SoundEffectsDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "Animation"))
			{
				dialog.HelpSystemCSHID = "Animation_Properties_Dialog";
				dialog.AddPage(new ShapeTimeSpanDialogPage(showTimeLine));
				dialog.AddPage(new AnimationShapeDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "InputBox"))
			{
				dialog.HelpSystemCSHID = "Input_Box_Properties_Dialog";
				dialog.AddPage(new InputBoxDialogPage());
				ButtonDialogPage successActionPage = new ButtonDialogPage();
				dialog.AddPage(successActionPage, "Action", "Success Action");
				successActionPage.DoubleClickCheckBox.Visible = false;
				ButtonDialogPage failureActionPage = new ButtonDialogPage();
				dialog.AddPage(failureActionPage, "FailureAction", "Failure Action");
				failureActionPage.DoubleClickCheckBox.Visible = false;
				// The second action page writes FailureAction. Its blurb points to the Input Box
				// tab for the attempt count.
				failureActionPage.Attribute = "FailureAction";
				failureActionPage.FailureActionBlurb = "See 'Input Box' tab to set the number of incorrect\r\n" +
					"attempts that will trigger the failure action.";
				dialog.AddPage(new AppearanceDialogPage());

				dialog.AddPage(new ShapeTimeSpanDialogPage(showTimeLine));
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new TextDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new SoundEffectsDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "InputSuccessCaption"))
			{
				dialog.HelpSystemCSHID = "Success_Caption_Properties_Dialog";
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new ShadowDialogPage());
				dialog.AddPage(new TextFontDialogPage());
				dialog.AddPage(new TextRichDialogPage());
				// Success and failure captions use the message time-span page; hint and rollover
				// captions below have no time-span page at all.
				dialog.AddPage(new ShapeMessageTimeSpanDialogPage());
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new BubbleShapeDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "InputFailureCaption"))
			{
				dialog.HelpSystemCSHID = "Failure_Caption_Properties_Dialog";
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new ShadowDialogPage());
				dialog.AddPage(new TextFontDialogPage());
				dialog.AddPage(new TextRichDialogPage());
				dialog.AddPage(new ShapeMessageTimeSpanDialogPage());
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new BubbleShapeDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "InputHintCaption"))
			{
				dialog.HelpSystemCSHID = "Hint_Caption_Properties_Dialog";
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new ShadowDialogPage());
				dialog.AddPage(new TextFontDialogPage());
				dialog.AddPage(new TextRichDialogPage());
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new BubbleShapeDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "RolloverCaption"))
			{
				dialog.HelpSystemCSHID = "Rollover_Caption_Properties_Dialog";
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new ShadowDialogPage());
				dialog.AddPage(new TextFontDialogPage());
				dialog.AddPage(new TextRichDialogPage());
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));
				dialog.AddPage(new BubbleShapeDialogPage());

				dialog.AddPage(cond);
			}
			else if (Value.EqualStringValue(Selection.ShapeType, "TypingBox"))
			{
				dialog.HelpSystemCSHID = "Typing_Box_Properties_Dialog";
				dialog.AddPage(new TypingBoxDialogPage());
				dialog.AddPage(new AppearanceDialogPage());
				dialog.AddPage(new ShapeTimeSpanDialogPage(showTimeLine));
				dialog.AddPage(new ShapeAnimationsDialogPage());
				dialog.AddPage(new TextFontDialogPage());

				dialog.AddPage(new RectangleShapeDialogPage(Selection.ShapeType.ToString()));


				dialog.AddPage(cond);
			}
			else
			{
				// Any other type gets the base pages plus time span and animations, with the
				// animations page told whether the type is Group. Every type except Polyline (any
				// letter case) also gets an Action page.
				base.LoadPropertiesDialog(dialog);

				dialog.AddPage(new ShapeTimeSpanDialogPage(showTimeLine));
				dialog.AddPage(new ShapeAnimationsDialogPage(
					Value.EqualStringValue(Selection.ShapeType, "Group")));

				if (!Value.EqualNoCaseStringValue(Selection.ShapeType, "Polyline"))
				{
					ButtonDialogPage actionPage = new ButtonDialogPage();
					dialog.AddPage(actionPage, "Action", "Action");
				}
			}
		}

		protected bool OnEditFramePropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				if (Branding.Name == Brand.Vball)
				{
					cc.Enabled = false;
					cc.Visible = false;
					return true;
				}
				cc.Enabled = true;
				return true;
			}
			// The brand check is repeated on execution, so a direct invocation also does nothing
			// under Brand.Vball.
			if (Branding.Name == Brand.Vball) return true;
			// The frame dialog edits only the current frame, through its background shape.
			mFrameSelection = new Selection();
			mFrameSelection.Add(BackgroundShape);
			CaptureEditor.BringEditorToFront();
			RunFramesDialog(this);
			return true;
		}

		protected virtual bool OnEditAddMasterFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = Movie != null
					&& Movie.CurrentFrameListType == MimicFrameFileType.NormalFrame
					&& Movie.CurrentFrameElement != null;
				return true;
			}
			// The master frame is made from a deep copy of the current frame, with image paths
			// stored as absolute in the copy, and is added as a MasterFrame.
			XmlNode node = Movie.CurrentFrameElement.Root.CloneNode(true);
			Movie.CurrentFrameElement.StoreAbsoluteImagePaths(node);
			MimicMovieEditor.RunAddFrameOperation(node.OuterXml, MimicFrameFileType.MasterFrame);
			return true;
		}

		protected bool OnEditFramePickMastersCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = (Movie != null
					&& Movie.CurrentFrameListType == MimicFrameFileType.NormalFrame
					&& Movie.CurrentFrameElement != null);
				return true;
			}
			mFrameSelection = new Selection();
			mFrameSelection.Add(BackgroundShape);
			CaptureEditor.BringEditorToFront();
			RunMasterFramesDialog(this);
			return true;
		}

		protected bool RunMasterFramesDialog(Control refw)
		{
			return RunFramesDialog(refw, true);
		}

		protected bool RunFramesDialog(Control refw)
		{
			return RunFramesDialog(refw, false);
		}

		protected bool RunFramesDialog(Control refw, bool onlyShowMasterFramesPage)
		{
			// onlyNormalFrames selects the help id and title, decides on the transition, sound,
			// image-effect and master-picker pages, and video frames drop the background page.
			bool onlyNormalFrames=mFrameSelection.ContainsOnlyNormalFrameShapes();
			bool hasVideoFrames=mFrameSelection.ContainsVideoFrames();
			PropertiesDialog dialog = new PropertiesDialog();
			dialog.InitLocalizedStrings();
			dialog.PropertyBag = new LazyPropertyBag(mFrameSelection);
			if (onlyShowMasterFramesPage)
			{
				dialog.Text = "Pick Master Frames";
				dialog.HelpSystemCSHID = "Pick_Master_Frames_Dialog";
			}
			else
			{
				dialog.HelpSystemCSHID = onlyNormalFrames ? 
					"Frame_Properties_Dialog"
					: "Master_Frame_Properties_Dialog";
				// Several frames share a plain title. A single frame uses its Name attribute, or
				// else its 1-based position among siblings: an unnamed third frame gives Frame
				// Properties (3).
				if (mFrameSelection.Count > 1)
				{
					dialog.Text = "Frame Properties"; ;
				}
				else
				{
					string title =
					onlyNormalFrames ?
						"Frame Properties ({0})"
						: "Master Frame Properties ({0})";

					string s = XmlNodeWrapper.GetAttributeString(mFrameSelection.PrimaryShape.XmlSource,
						"Name", null);

					if (s == null)
					{
						int n = XmlNodeWrapper.GetChildIndex(mFrameSelection.PrimaryShape.XmlSource);
						s = Value.GetStringValue(n + 1);
					}
					dialog.Text = string.Format(title, s);
				}
				dialog.ButtonBar.ExtraButton.Visible = true;
				dialog.ButtonBar.ExtraButton.Text = "Movie Properties...";
				dialog.ButtonBar.ExtraButton.Size = new System.Drawing.Size(125, 25);
				dialog.ButtonBar.ExtraButton.Click += new System.EventHandler(
					ExtraButton_Click);
				dialog.AddPage(new FrameDialogPage());
				if (!hasVideoFrames)
					dialog.AddPage(new FrameBackgroundDialogPage());
				if (onlyNormalFrames)
				{
					dialog.AddPage(new FrameTransitionDialogPage(hasVideoFrames));
					dialog.AddPage(new SoundEffectsDialogPage());
					ImageEffectsDialogPage imgPge=new ImageEffectsDialogPage();
					imgPge.ForFrame = true;
					dialog.AddPage(imgPge);
				}
				if (Movie.CurrentFrameElement.HasAnimation
					&& mFrameSelection.Count == 1)
				{
					dialog.AddPage(new FrameAnimationDialogPage());
				}
				dialog.AddPage(GetSelectConditionTagsDialogPage());
			}
			// The master-frame picker page is added only for normal frames. In pick mode it is the
			// only page added.
			if (onlyNormalFrames)
			{
				dialog.AddPage(new MasterFrameDialogPage(Movie.MasterFrames));
			}
			// DialogSelection points at the frame selection while the dialog runs and is restored
			// afterwards.
			Selection sel = DialogSelection;
			DialogSelection = mFrameSelection;
			using (dialog)
			{
				dialog.Run(this);
			}
			DialogSelection = sel;
			return true;
		}

		void ExtraButton_Click(object sender, EventArgs e)
		{
			// Opens Movie Properties over the frame dialog's top-level window instead of over this
			// view.
			Control ctl = (Control)sender;
			RunMovieDialog(ctl.TopLevelControl);
		}

		protected override bool OnFilePropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				if (Branding.Name == Brand.Vball)
				{
					cc.Enabled = false;
					cc.Visible = false;
					return true;
				}
				cc.Enabled = true;
				return true;
			}
			if (Branding.Name == Brand.Vball) return true;
			RunMovieDialog(this);
			return true;
		}

		public void RunFramePropertiesDialog(IList<MimicFrameFile> files, Control refw)
		{
			// The current frame reuses the existing BackgroundShape. Every other frame gets a
			// fresh alter-ego shape, initialized before it joins the selection.
			mFrameSelection = new Selection();
			foreach (MimicFrameFile file in files)
			{
				if (file == Movie.CurrentFrameElement)
				{
					mFrameSelection.Add(BackgroundShape);
				}
				else
				{
					Shape aux = new MovieFrameAlterEgoShape(file);
					aux.Init();
					mFrameSelection.Add(aux);
				}
			}
			RunFramesDialog(refw);
		}

		public DialogResult RunMovieDialog(Control parent)
		{
			// The movie dialog edits mMovieAlterEgoShape and returns the dialog's result.
			// DialogSelection is swapped for the run and then restored.
			mMovieSelection = new Selection();
			mMovieSelection.Add(mMovieAlterEgoShape);
			PropertiesDialog dialog = new PropertiesDialog();
			dialog.InitLocalizedStrings();
			dialog.Text = "Movie Properties";
			dialog.HelpSystemCSHID = "Movie_Properties_Dialog";
			dialog.PropertyBag = new LazyPropertyBag(mMovieSelection);
			dialog.AddPage(new MovieDialogPage());
			dialog.AddPage(new MovieRectangleDialogPage(Movie.OutputType));
			if (Movie.Project.IsTemporaryProject)
				dialog.AddPage(new MovieOutputDialogPage());

			MasterFrameDialogPage masterFrameDialogPage = new MasterFrameDialogPage(
				Movie.MasterFrames);
			masterFrameDialogPage.SettingMovieLevelMasterFrame = true;
			dialog.AddPage(masterFrameDialogPage);
			ButtonDialogPage endActionPage = new ButtonDialogPage();
			dialog.AddPage(endActionPage, "EndAction", "End Action");
			endActionPage.DoubleClickCheckBox.Visible = false;
			endActionPage.Attribute = "EndAction";
			endActionPage.FailureActionBlurb = "Select an action that will activate when the movie ends.";

			// showTransitions becomes true as soon as any normal frame has video.
			bool showTransitions = false;
			if (Movie != null && Movie.NormalFrames != null)
			{
				foreach (MimicFrameFile frame in Movie.NormalFrames)
				{
					if (frame.HasVideo)
					{
						showTransitions = true;
						break;
					}
				}
			}
			dialog.AddPage(new MovieTransitionDialogPage(showTransitions));
			dialog.AddPage(new ImageEffectsDialogPage());
			SoundEffectsDialogPage soundEffectsPage = new SoundEffectsDialogPage();
			soundEffectsPage.EnableSoundText += " (Audio that is set in this dialog will be applied across the entire movie.)";
			dialog.AddPage(soundEffectsPage);
			dialog.AddPage(new XmlLanguageDialogPage());

			dialog.AddPage(new VariablesDialogPage());
			// Temporary projects get the condition, expression and targets pages, fed with the
			// movie's own tag set plus linked ones; other projects get only the tag selection
			// page.
			if (Movie.Project.IsTemporaryProject)
			{
				dialog.AddPage(new ConditionsDialogPage());
				ConditionalExpressionDialogPage cedp =
					new ConditionalExpressionDialogPage(Movie.ConditionTagSetFile.Name);
				foreach (ConditionTagSetFile set in Movie.LinkedProjectConditionTagSetFiles)
				{
					cedp.ForeignFiles.Add(set);
				}
				dialog.AddPage(cedp);

				TargetsDialogPage targetsPage = new TargetsDialogPage();
				targetsPage.SourceUrl = CaptureEditor.CurrentUrl;
				targetsPage.OutputFolder = Movie.OutputFolder;
				targetsPage.CreateTargetPropertiesDialog = delegate() { return new MovieTargetPropertiesDialog(); };
				targetsPage.LocalConditionTagSetFileName = Movie.ConditionTagSetFile.Name;
				foreach (ConditionTagSetFile set in Movie.LinkedProjectConditionTagSetFiles)
				{
					targetsPage.ForeignConditionTagSetFiles.Add(set);
				}
				dialog.AddPage(targetsPage);
			}
			else
			{
				dialog.AddPage(GetSelectConditionTagsDialogPage());
			}
			dialog.AddPage(new ProjectDialogPage());
			Selection sel = DialogSelection;
			DialogSelection = mMovieSelection;
			DialogResult dr = DialogResult.OK;
			using (dialog)
			{
				dr = dialog.Run(this);
			}
			DialogSelection = sel;
			return dr;
		}

		protected override SelectConditionTagsDialogPage GetSelectConditionTagsDialogPage()
		{
			SelectConditionTagsDialogPage page = new SelectConditionTagsDialogPage();
			page.HelpSystemCSHID = null;
			// Temporary projects offer the movie's own condition tag set; other projects offer the
			// project's set. Linked-project sets follow in both cases.
			if (Movie.Project.IsTemporaryProject)
			{
				page.ForeignFiles.Add(Movie.ConditionTagSetFile);
				foreach (ConditionTagSetFile set in Movie.LinkedProjectConditionTagSetFiles)
				{
					page.ForeignFiles.Add(set);
				}
			}
			else
			{
				page.ForeignFiles.Add(Movie.Project.ConditionTagSetFile);
				foreach (ConditionTagSetFile set in Movie.Project.LinkedProjectConditionTagSetFiles)
				{
					page.ForeignFiles.Add(set);
				}
			}
			return page;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The background gradient is bluish (51,89,127) for master frames and gray
			// (100,100,100) for normal frames. It runs from a 20% lighter shade at top-left to the
			// base color at bottom-right.
			Color col = Color.FromArgb(51, 89, 127);
			if (Movie.CurrentFrameListType == MimicFrameFileType.MasterFrame)
			{
				col = Color.FromArgb(51, 89, 127);
			}
			else
			{
				col = Color.FromArgb(100, 100, 100);
			}

			HLSColor lighterColor = new HLSColor(col);
			lighterColor.Lighter(0.2f);

			using (Brush br = new LinearGradientBrush(ClientRectangle.Location,
				new Point(ClientRectangle.Right, ClientRectangle.Bottom),
				lighterColor.ToColor(), col))
			{
				e.Graphics.FillRectangle(br, ClientRectangle);
			}
			base.OnPaint(e);
		}

		protected override void PaintBackgroundOverlay(DrawContext g)
		{
			base.PaintBackgroundOverlay(g);
			if (Movie == null) return;
			if (Movie.CurrentFrameElement == null) return;
			if (Movie.CurrentFrameElement.HasAnimation)
			{
				// Animated frames get a 48x48 orange badge at (5,5) with the icon centered in it.
				// For a 16x16 icon, ix = 5 + (24 - 8) = 21.
				int x = 5;
				int y = 5;
				Rectangle badge = new Rectangle(x, y, 48, 48);
				g.FillEllipse(Brushes.Orange, badge);
				g.DrawEllipse(Pens.Black, badge);
				
				Image bmp =
					ExternalImageManager.Shared.GetImage(
					new Url("resources:Images/CaptureEditor/AnimationShapeImage.bmp"));
				int ix = x + (badge.Width / 2 - bmp.Width / 2);
				int iy = y + (badge.Height / 2 - bmp.Height / 2);
				GraphicsHelper.DrawTransparentImage(g, bmp, ix, iy);
			}
		}


		#endregion
		//----------------------------------------------------------------------------------------
		#region Value Type List

		public override object GetValueTypeList(string type)
		{
			// Frame and section name lists come from the movie and project; other list types go to
			// the base class.
			if (type == "FrameName")
			{
				return Movie.CollectFrameNames();
			}
			else if (type == "SectionName")
			{
				return Movie.Project.CollectSectionNames();
			}
			return base.GetValueTypeList(type);
		}

		#endregion
	}
}
