/*
 * Implements the command handlers that the command router calls on the capture editor pane, each
 * in two phases. When cc.InUpdate is set a handler only fills in the command's enabled, checked,
 * visible or caption state; otherwise it performs the action. Most editing actions are built as an
 * Operation from StartOperation, filled with PropertyChange, insert or remove changes, and then
 * Run. The mode commands share the mMode field and call CancelModes before entering a new mode.
 * The profile and save-target commands read the "Profile" attribute on Root and load ProfileFile
 * objects from the chosen URLs.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.ControlsKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.XmlConditionsKit;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit
{
	public partial class CaptureEditorPaneView : PaneView,
																			 IShapeView,  IDialogService, ISpellCheckable, IFindAndReplaceable,
																			 ICaptureEditorView,
																			 IEditorClosedEventSink,
																			 IResponder,
																			 IPasteboardOwner,
																			 IOperationOriginator,
																			 IDrawContextRenderable,
																			 IVariableSource, IConditionTagProvider,
																			 IGradientConsumerView, ITextureConsumerView

	{
		protected bool OnEditToggleHandModeCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = mMode == MouseMode.Hand;
				return true;
			}

			// active is read before CancelModes, so the toggle is decided by the mode at entry:
			// from Hand it ends in no mode, from any other mode it ends in Hand.
			bool active = mMode != MouseMode.Hand;
			CancelModes();
			if (active) {
				mMode = MouseMode.Hand;
			}
			SetCursor();

			return true;
		}

		protected bool OnEditMaximizeCropRectangleCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				// Only visible in crop mode.
				cc.Visible = (mMode == MouseMode.Crop);
				// Only enabled if there is an original image, and it is different from the cropped image.
				cc.Enabled = false;
				// Enabled only when a stored CropRectangle exists and its size differs from the
				// image size. For example, a 640x480 image with a stored crop of 0,0,300,200
				// enables the command.
				if (Image != null && ImageShape != null) {
					string val = ImageShape.GetSourceAttributeString("CropRectangle", null);
					if (val != null) {
						Rectangle rect = GraphicsHelper.ParseRectangle(val);
						if (Image.Size != rect.Size) {
							cc.Enabled = true;
						}
					}
				}

				return true;
			}

			if (ImageShape == null || Image == null) {
				cc.Failed = true;
				return true;
			}

			// Crops to the whole image, a rectangle at the origin with the image's size.
			RunCropOperation(new Rectangle(Point.Empty, Image.Size));
			return true;
		}

		protected bool OnEditCropModeCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = (mMode == MouseMode.Crop) || (Image != null && ImageShape != null);
				cc.Checked = (mMode == MouseMode.Crop);
				return true;
			}
      
			if (mCropControl == null || ImageShape == null || Image == null) {
				cc.Failed = true;
				return true;
			}

			if (mMode == MouseMode.Crop) {
				CancelModes();
			} else {
				// AutoScrollPosition reports negative offsets, so they are negated to store the
				// positive scroll position before the crop control is shown.
				mLastAutoScrollPosition = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
				CancelModes();
				mMode = MouseMode.Crop;
				// The crop control is given the owner, position and image every time crop mode is
				// entered, so it always reflects the current image.
				mCropControl.OwnerEditor = OwnerEditor;					
				mCropControl.ImagePosition = ImagePosition;
				mCropControl.Image = Image;
				mCropControl.Visible = true;
				Invalidate();
			}

			return true;
		}

		protected bool OnEditSaveAndExitCropModeCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Visible = (mMode == MouseMode.Crop);
				return true;
			}
      
			if (mMode != MouseMode.Crop || ImageShape == null || Image == null) {
				cc.Failed = true;
				return true;
			}

			// Commits whatever rectangle the user has dragged in the crop control.
			RunCropOperation(mCropControl.Rectangle);
			return true;
		}

		private void RunCropOperation(Rectangle newCropRectangle)
		{
			// Compare the crop rectangle to the previous crop rectangle.
			string oldProps = ImageShape.GetSourceAttributeString("CropRectangle", null);
			string newProps = GraphicsHelper.FormatRectangle(newCropRectangle);
			// An unchanged rectangle creates no undo step but still leaves crop mode through
			// CancelModes below.
			if (newProps != oldProps) {
				// Build the operation.
				Operation op = StartOperation("Set Crop Rectangle");

				// Add the image shape change.
				PropertyBag propertyBag = new PropertyBag();
				propertyBag["attribute", "EnableCropRectangle"] = true;
				propertyBag["attribute", "CropRectangle"] = newProps;
				op.AddChange(new PropertyChange(ImageShape, propertyBag));

				// Handle the other shapes.
				// Note that this code must mirror the handling of shapes when resizing the base image.
				int moveImageScaleLeft = ImageShape.Style.ImageScaleCropRectangle.X - newCropRectangle.X;
				int moveImageScaleTop = ImageShape.Style.ImageScaleCropRectangle.Y - newCropRectangle.Y;
				foreach (Shape shape in Shapes) {
					IAnchorableShape anchoredShape = shape as IAnchorableShape;
					int moveShapeLeft = moveImageScaleLeft;
					if (anchoredShape != null  &&  anchoredShape.ContainsAnchor("Left")) {
						// A shape anchored on an edge keeps its position on that axis.
						moveShapeLeft = 0;
					}
					int moveShapeTop = moveImageScaleTop;
					if (anchoredShape != null  &&  anchoredShape.ContainsAnchor("Top")) {
						moveShapeTop = 0;
					}

					// Shapes with no movement on either axis add no change to the operation.
					if (moveShapeLeft != 0  ||  moveShapeTop != 0) {
						PropertyBag propertyBagShape = new PropertyBag();
						shape.Reshape(propertyBagShape, moveShapeLeft, moveShapeTop, 0, 0);
						op.AddChange(new PropertyChange(shape, propertyBagShape));
					}
				}

				// Perform the operation.
				op.Run();
			}

			// Crop mode ends in both cases, whether or not the operation ran.
			CancelModes();
		}

		protected bool OnFormatEnableLightEffectCommand(CommandContext cc)
		{
			// In read-only mode the handler returns false in both phases, reporting the command as
			// not handled.
			if (ReadOnly) {
				return false;
			}
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				cc.Checked = TELTATRO.CoreKit.Value.GetBooleanValue(Selection.EnableLightEffect, false);
				return true;
			}

			// The new value is the inverse of the checked state, as the string "True" or "False"
			// from bool.ToString.
			string tempValue = (!cc.Checked).ToString();
			// Remember as our default for new strokes.
			if (tempValue != null) {
				// The value is written to the registry before the operation runs, so new strokes
				// use it as their default.
				Registry.Shared.Set("Default/EnableLightEffect", tempValue);
			}

			RunShapeSelectionOperation("EnableLightEffect", tempValue, cc.Command.OperationName);
			return true;
		}

		protected bool OnFileSaveTargetsCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = true;
				return true;
			}

			// Show the target dialog.
			IDictionary<IUrl, IUrl> targets = null;
			string currentProfile = XmlNodeWrapper.GetAttributeString(Root, "Profile", null);
			using (SaveTargetsDialog dialog = new SaveTargetsDialog(CaptureEditor.CurrentUrl, currentProfile, LastSavedTargets)) {
				DialogResult result = dialog.Run(this);
				if (result == DialogResult.Cancel) {
					cc.Aborted = true;
					return true;
				}
				// Maps each chosen profile URL to the file URL its image is written to.
				targets = dialog.TargetsToSave;
			}
			// Remember the list for next time.
			LastSavedTargets = targets.Keys;

			// Save out images for all of the specified targets.
			{
				Dictionary<IUrl, IUrl> savedTargets = new Dictionary<IUrl, IUrl>(targets.Count);
				// overwrite carries over between loop iterations. After the user ticks the
				// checkbox, confirmOverwrite becomes false and that last answer applies to every
				// later conflict.
				bool overwrite = false;
				bool confirmOverwrite = true;
				foreach (KeyValuePair<IUrl, IUrl> pair in targets) {
					IUrl profileUrl = pair.Key;
					IUrl targetUrl = pair.Value;
					// Load and apply to the profile.
					XmlDocument doc = new XmlDocument();
					// Each target gets a fresh document wrapping a clone of Root, so applying the
					// profile never changes the editor's own XML.
					XmlDocumentWrapper.Load(doc, new Url(Root.OwnerDocument.BaseURI), "<fileProperties/>");
					XmlNodeWrapper.AppendChildWithClone(doc.DocumentElement, Root);
					XmlNode root = doc.DocumentElement.FirstChild;
					ProfileFile profile = new ProfileFile();
					profile.Load(profileUrl);
					profile.ApplyTo(root);
					if (targetUrl.DoesFileExist()) {
						if (confirmOverwrite) {
							using (CheckBoxYesNoDialog checkDialog = new CheckBoxYesNoDialog()) {
								checkDialog.Caption = "Overwrite existing file?";
								checkDialog.CheckBoxText = "Do this for all conflicts.";
								checkDialog.Message = string.Format("The following target file already exists. Overwrite existing file?\n\n{0}", targetUrl.ToFileSystemPath());
								DialogResult checkResult = checkDialog.Run(this);
								overwrite = (checkResult == DialogResult.Yes);
								confirmOverwrite = !checkDialog.CheckBoxChecked;
							}
						}
						if (!overwrite) {
							// A declined target is skipped and is not added to savedTargets.
							continue;
						}
					}

					// Render the original image in those profile settings.
					XmlNode srcNode = XmlNodeWrapper.AquireChild(root, "OriginalImage");
					// The original image is rendered as a background shape under the
					// profile-applied settings and saved straight to the target URL.
					using (ImageShape srcShape = new ImageShape(srcNode, Image, false)) {
						srcShape.IsBackground = true;
						srcShape.Init();
						using (BitmapPainter paintRun = new BitmapPainter(null, null, CaptureEditor.CurrentUrl, targetUrl, srcShape)) {
							using (Bitmap targetBitmap = paintRun.CreateBitmap()) {
								srcShape.SaveBitmap(targetBitmap, targetUrl, null, false);
							}
						}
					}
					
					savedTargets.Add(pair.Key, pair.Value);
				}

				// The result dialog appears only if at least one target was written.
				if (savedTargets.Count > 0) {
					using (SaveTargetsResultDialog resultDialog = new SaveTargetsResultDialog(savedTargets)) {
						resultDialog.Run(this);
					}
				}
			}

			return true;
		}

		protected bool OnViewImageProfileCommand(CommandContext cc)
		{
			string profile = XmlNodeWrapper.GetAttributeString(Root, "Profile", null);
			// profileUrl is built even when profile is null; both phases guard on profile or on
			// file existence before using it.
			IUrl profileUrl = new Url(profile);

			if (cc.InUpdate) {
				Color color = SystemColors.ControlText;
				StringBuilder caption = new StringBuilder("Image Profile:");
				string tempCaption = null;
				string tempToolTipText = null;
				bool enabled = false;
				if (profile == null) {
					// No space is added here, so the caption reads "Image Profile:(none)".
					caption.Append("(none)");
					tempCaption = caption.ToString();
					tempToolTipText = "The current image is not associated with a profile.";
				} else {
					caption.Append(" ").Append(profileUrl.NameWithoutExtension);
					// tempCaption is captured before "(missing)" or "(updated)" is appended, so
					// the ribbon caption omits those suffixes while the full caption keeps them.
					tempCaption = caption.ToString();
					if (!profileUrl.DoesFileExist()) {
						caption.Append(" ").Append("(missing)");
						tempToolTipText = string.Format("Profile '{0}' no longer exists.", profileUrl.NameWithoutExtension);
					} else {
						string currentProfileHash = XmlNodeWrapper.GetAttributeString(Root, "ProfileHash", null);
						ProfileFile profileFile = new ProfileFile();
						profileFile.Load(profileUrl);
						// A profile counts as updated when the hash of the current file differs
						// from the ProfileHash attribute stored on Root. The item then turns red.
						string actualProfileHash = profileFile.ComputeHash();
						if (actualProfileHash != currentProfileHash) {
							color = Color.Red;
							caption.Append(" ").Append("(updated)");
							tempToolTipText = string.Format("Profile '{0}' has changed since it was last applied to this image.", profileUrl.NameWithoutExtension);
						} else {
							tempToolTipText = string.Format("The current image is associated with profile '{0}'.", profileUrl.NameWithoutExtension);
						}
						enabled = true;
					}
				}
				cc.Enabled = enabled;
				cc.ToolTipText = tempToolTipText;
				cc.Caption = caption.ToString();
				int ribbonCaptionLength  = 30;
				// Long ribbon captions are cut to 30 characters in total. For example, a
				// 35-character caption keeps its first 27 characters and ends with "...".
				if (tempCaption.Length > ribbonCaptionLength) {
					tempCaption = tempCaption.Substring(0, ribbonCaptionLength - 3) + "...";
				}
				cc.RibbonCaption = tempCaption;
				if (cc.SenderItem != null) {
					cc.SenderItem.ForeColor = color;
				}
				return true;
			}

			if (profileUrl.DoesFileExist()) {
				// Opens the profile editor only for a profile file that still exists.
				CommandRouter.TryInvoke(this, this, new ViewOpenProfilesEditorCommand(profileUrl));
			}
			return true;
		}

		protected bool OnFileImportProfileCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = true;
				return true;
			}
			
			ProfileFile profile = null;
			try {
				ProfileShapesApplicationMode shapesMode;
				IUrl profileUrl = null;
				string currentProfile = XmlNodeWrapper.GetAttributeString(Root, "Profile", null);
				using (SelectProfileDialog dialog = new SelectProfileDialog(currentProfile)) {
					DialogResult result = dialog.Run(this);
					if (result == DialogResult.Cancel) {
						cc.Aborted = true;
						return true;
					}
					profileUrl = dialog.SelectedProfile;
					shapesMode = dialog.SelectedMode;
				}

				profile = new ProfileFile();
				profile.Load(profileUrl);

				Operation op = StartOperation(cc.Command.OperationName);
				// On success the loaded profile is not disposed here; it stays referenced by the
				// ApplyProfileChange.
				op.AddChange(new ApplyProfileChange(mRoot, profile, shapesMode));
				op.Run();
			} catch {
				// If loading or applying fails, the profile is disposed and the exception is
				// rethrown.
				if (profile != null) {
					profile.Dispose();
				}
				throw;
			}

			return true;
		}

		protected bool OnFileDetachProfileCommand(CommandContext cc)
		{
			string profile = XmlNodeWrapper.GetAttributeString(Root, "Profile", null);
			if (cc.InUpdate) {
				// Enabled only when Root has a non-empty Profile attribute.
				cc.Enabled = !string.IsNullOrEmpty(profile);
				return true;
			}

			Operation op = StartOperation(cc.Command.OperationName);
			op.AddChange(new DetachProfileChange(mRoot));
			op.Run();
			return true;
		}

		protected bool OnEditHyperlinkPropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = Selection.CanRunProperties && Selection.Count == 1 && CaptureEditor.HyperlinkProvider != null;
				return true;
			}

			// The provider returns null when nothing is picked, and then no operation is created.
			XmlNode currentData = CaptureEditor.HyperlinkProvider.PickAreaHyperlink(SelectedShape.XmlSource, this);
			if (currentData != null) {
				Operation op = StartOperation(cc.Command.OperationName);

				Shape target = SelectedShape;

				// One PropertyBag is shared by all four changes, and each step adds one more
				// attribute before the next change is built from it.
				PropertyBag propertyBag = new PropertyBag();
				string titleValue = XmlNodeWrapper.GetAttributeString(currentData, "title", null);
				propertyBag["attribute/title"] = titleValue;
				PropertyChange titlePropertyChange = new PropertyChange(target, propertyBag);
				op.AddChange(titlePropertyChange);

				string textValue = XmlNodeWrapper.GetAttributeString(currentData, "alt", null);
				propertyBag["attribute/alt"] = textValue;
				PropertyChange textPropertyChange = new PropertyChange(target, propertyBag);
				op.AddChange(textPropertyChange);

				string urlValue = XmlNodeWrapper.GetAttributeString(currentData, "href", null);
				propertyBag["attribute/href"] = urlValue;
				PropertyChange urlPropertyChange = new PropertyChange(target, propertyBag);
				op.AddChange(urlPropertyChange);

				string targetValue = XmlNodeWrapper.GetAttributeString(currentData, "target", null);
				propertyBag["attribute/target"] = targetValue;
				PropertyChange targetPropertyChange = new PropertyChange(target, propertyBag);
				op.AddChange(targetPropertyChange);

				op.Run();
			}
			return true;
		}

		protected bool OnEditShapeMakeGroupCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				// The group command is hidden and does nothing under the Bkmk brand. Otherwise it
				// needs at least two selected shapes.
				if (Branding.Name == Brand.Bkmk) {
					cc.Enabled = false;
					cc.Visible = false;
					return true;
				}
				cc.Enabled = (Selection != null  &&  Selection.Count > 1);
				return true;
			}

			if (Branding.Name == Brand.Bkmk) {
				return true;
			}

			// The group rectangle is the union of the display rectangles. For example, shapes at
			// (10,20,30x40) and (50,5,10x10) give left 10, top 5, right 60 and bottom 60, so the
			// group is (10,5,50x55).
			int top = Int32.MaxValue;
			int left = Int32.MaxValue;
			int right = Int32.MinValue;
			int bottom = Int32.MinValue;
			foreach (MoviePlayerKit.Shape shape in Selection) {
				Rectangle rect = shape.GetDisplayRect();
				top = System.Math.Min(top, rect.Top);
				left = System.Math.Min(left, rect.Left);
				right = System.Math.Max(right, rect.Right);
				bottom = System.Math.Max(bottom, rect.Bottom);
			}
			Rectangle groupRect = new Rectangle(left, top, right - left, bottom - top);

			XmlNodeWrapper outerRoot = new XmlNodeWrapper(Shapes.XmlSource.OwnerDocument.CreateElement("Shape"));
			outerRoot.SetAttribute("Type", "Group");
			outerRoot.SetAttribute("LineWidth", "0");
			outerRoot.SetAttribute("TimeSpanned", false);
			outerRoot.SetAttribute("X", groupRect.X);
			outerRoot.SetAttribute("Y", groupRect.Y);
			outerRoot.SetAttribute("Width", groupRect.Width);
			outerRoot.SetAttribute("Height", groupRect.Height);

			// Sorting by child index appends the clones in their current stacking order.
			Selection.SortOnChildIndex();
			foreach (MoviePlayerKit.Shape shape in Selection) {
				// Create a child shape, and relativize the child geometry to the group rect.
				XmlNode childRoot = shape.XmlSource.CloneNode(true);
				MoviePlayerKit.Shape.RelativizePosition(childRoot, Point.Empty, groupRect.Location);
				outerRoot.Node.AppendChild(childRoot);
			}

			// Build the operation.
			Operation op = StartOperation(cc.Command.OperationName);

			// Add the first shape.
			MoviePlayerKit.Shape primaryShape = Selection.PrimaryShape ?? Selection[0];
			List<MoviePlayerKit.Shape> newShapes = new List<MoviePlayerKit.Shape>(1);
			newShapes.Add(MoviePlayerKit.Shape.CreateShape(outerRoot.Node));
			op.AddChange(CreateInsertShapesChange(newShapes, primaryShape, InsertWhere.After));

			// Remove the old shapes.
			Selection changedShapes = Selection.Duplicate();
			foreach (MoviePlayerKit.Shape shape in changedShapes) {
				op.AddChange(CreateRemoveShapesChange(shape));
			}

			// Perform the operation.
			op.Run();
			
			return true;
		}

		protected bool OnEditShapeUngroupCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = (Selection != null 
					&&  Selection.PrimaryShape != null  &&  
					Selection.PrimaryShape is GroupShape)
					&&  Selection.Count == 1;
				cc.Visible = cc.Enabled;
				return true;
			}

			// The target is taken from a duplicate of the selection, so the reference is held
			// independently of later selection changes.
			GroupShape target = (GroupShape)Selection.Duplicate().PrimaryShape;

			XmlNodeWrapper outerRoot = new XmlNodeWrapper(target.XmlSource.CloneNode(true));
			Rectangle groupRect = new Rectangle(outerRoot.GetAttributeInt("X", 0), outerRoot.GetAttributeInt("Y", 0), outerRoot.GetAttributeInt("Width", 0), outerRoot.GetAttributeInt("Height", 0));

			List<MoviePlayerKit.Shape> newShapes = new List<MoviePlayerKit.Shape>(outerRoot.Node.ChildNodes.Count);
			foreach (XmlNode childRoot in outerRoot.Node.ChildNodes) {
				// The arguments are the reverse of the group command, moving child geometry from
				// group-relative back to pane coordinates.
				Shape.RelativizePosition(childRoot, groupRect.Location, Point.Empty);
				newShapes.Add(MoviePlayerKit.Shape.CreateShape(childRoot));
			}

			// Build the operation.
			Operation op = StartOperation(cc.Command.OperationName);

			// The children are inserted after the group before the group is removed, keeping them
			// at the group's place in the order.
			op.AddChange(CreateInsertShapesChange(newShapes, target, InsertWhere.After));
			op.AddChange(CreateRemoveShapesChange(target));

			// Perform the operation.
			op.Run();

			return true;
		}


		protected bool OnEditMoveDownCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = Selection != null && Selection.PrimaryShape != null;
				return true;
			}
      
			// Only Shift held alone matches this test. It sends the same one-pixel offset through
			// RunShapeSelectionOperation instead of a plain move; Shift combined with other
			// modifiers falls through to the move.
			if (Control.ModifierKeys == Keys.Shift) {
				RunShapeSelectionOperation(0, 1, cc.Command.OperationName);
			} else {
				RunMoveSelectionOperation(0, 1, cc.Command.OperationName);
			}
			return true;
		}

		protected bool OnEditMoveLeftCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = Selection != null && Selection.PrimaryShape != null;
				return true;
			}
      
			if (Control.ModifierKeys == Keys.Shift) {
				RunShapeSelectionOperation(-1, 0, cc.Command.OperationName);
			} else {
				RunMoveSelectionOperation(-1, 0, cc.Command.OperationName);
			}
			return true;
		}

		protected bool OnEditMoveRightCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = Selection != null && Selection.PrimaryShape != null;
				return true;
			}

			if (Control.ModifierKeys == Keys.Shift) {
				RunShapeSelectionOperation(1, 0, cc.Command.OperationName);
			} else {
				RunMoveSelectionOperation(1, 0, cc.Command.OperationName);
			}
			return true;
		}

		protected bool OnEditMoveUpCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = Selection != null && Selection.PrimaryShape != null;
				return true;
			}

			if (Control.ModifierKeys == Keys.Shift) {
				RunShapeSelectionOperation(0, -1, cc.Command.OperationName);
			} else {
				RunMoveSelectionOperation(0, -1, cc.Command.OperationName);
			}
			return true;
		}

		protected bool OnEditRedoCommand(CommandContext cc)
		{
			// This handler only acts when there is nothing to redo. It then repeats the last
			// undoable operation as long as that operation came from this pane, starts with a
			// PropertyChange, and has a recorded after-selection that differs from the current
			// selection.
			if (OperationManager.CanRedo) {
				return false;
			}

			if (!OperationManager.CanUndo) {
				return false;
			}
			Operation op = OperationManager.FirstUndo;
			if (op.Originator != this) {
				return false;
			}
			if (!(op.Changes[0] is PropertyChange)) {
				return false;
			}
			Selection selAfter = op.SelectionAfterDo as Selection;
			if (selAfter == null  ||  selAfter.EqualTo(Selection)) {
				return false;
			}

			if (cc.InUpdate) {
				cc.Enabled = true;
				// The caption becomes, for example, "Repeat Set Crop Rectangle".
				cc.Caption = String.Format("Repeat {0}", op.Name);
				return true;
			}

			ClearUI();
			PropertyChange pc = op.Changes[0] as PropertyChange;
			PropertyBag bag = pc.PropertyBag;
			Operation newOp = StartOperation(op.Name);
			// The first property bag of the earlier operation is reapplied to the current
			// selection as a new undoable operation.
			newOp.AddChange(new PropertyChange(SelectionAsPropertyHolder, bag));
			newOp.Run();

			return true;
		}

		protected bool OnEditRenameCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = (mMode != MouseMode.Hand  &&  Selection != null  &&  Selection.PrimaryShape != null  &&  Selection.PrimaryShape.SupportsText);
				return true;
			}

			// Allow Select All/Rename to renable edit batch after ending.
			if (mInlineEditor.Visible) {
				mInlineEditor.Accept(true);
				return true;
			}
			// Allow Select All/Rename to renable edit batch after ending.
			if (mInlineRichTextEditor.Visible) {
				mInlineRichTextEditor.Accept(true);
				return true;
			}

			// Start 0 and length -1 are passed for the primary shape's text.
			StartInline(Selection.PrimaryShape, 0, -1);
			return true;
		}

		protected void StartInline(Shape shape, int start, int len)
		{
			if (mMouseIsDown) {
				mMouseIsDown = false;
			}
			// The selection is reset to the single shape being edited, and the anchor and
			// trajectory helpers are cleared before the inline editor opens.
			SetSelection(new Selection(shape));  // May have been disabled on the shift key up.
			mAnchorTipControl.DisplayShape(null);
			mTrajectoryModeControl.DisplayShape(null);
			// The rich text editor is used when the shape supports rich labels, unless Shift is
			// held, which forces the plain text editor.
			if (Selection.PrimaryShape.CanEditRichLabel  &&  Control.ModifierKeys != Keys.Shift) {
				mInlineRichTextEditor.Start(shape, shape.Rtf, start, len);
			} else {
				mInlineEditor.Start(shape, shape.PlainTextToEdit, start, len);
			}
		}

		protected bool OnEditSelectAllCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = (mMode != MouseMode.Hand  &&  Shapes.Count > 0);
				return true;
			}

			// Every shape is selected in collection order, and the selection is replaced in one
			// call.
			Selection selection = new Selection();
			foreach (Shape shape in Shapes) {
				selection.Add(shape);
			}
			SetSelection(selection);
			return true;
		}

		protected bool OnViewScaleIncreaseCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				// The zoom commands are disabled at the MaxScale and MinScale limits.
				cc.Enabled = mScale < MaxScale;
				return true;
			}
      
			ZoomIn();
			return true;
		}

		protected bool OnViewScaleDecreaseCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = mScale > MinScale;
				return true;
			}
      
			ZoomOut();
			return true;
		}

		protected bool OnViewScaleToFitWidthCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = (mScaleMode == ScaleMode.ScaleToFitWidth);
				return true;
			}

			// Reselecting the active scale mode triggers no layout. A new mode triggers
			// PerformLayout, which applies the fit.
			if (mScaleMode != ScaleMode.ScaleToFitWidth) {
				mScaleMode = ScaleMode.ScaleToFitWidth;
				PerformLayout();
			}
			return true;
		}

		protected bool OnViewScaleToFitHeightCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = (mScaleMode == ScaleMode.ScaleToFitHeight);
				return true;
			}

			if (mScaleMode != ScaleMode.ScaleToFitHeight) {
				mScaleMode = ScaleMode.ScaleToFitHeight;
				PerformLayout();
			}
			return true;
		}

		protected bool OnViewScale100Command(CommandContext cc)
		{
			if (cc.InUpdate) {
				// Disabled only when the scale is exactly 1.0f.
				cc.Enabled = (mScale != 1.0f);
				return true;
			}
      
			SetScale(1.0f);
			return true;
		}
	}
}
