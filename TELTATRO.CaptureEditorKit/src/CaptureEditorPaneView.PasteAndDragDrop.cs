/*
 * Handles the editor pane's clipboard, drag-and-drop, cursor, layer, view-toggle and
 * text-alignment commands. Each command handler runs twice: with cc.InUpdate set it only fills in
 * Enabled, Checked or Visible and returns, and otherwise it does the work. Copying goes through
 * the shared Pasteboard, which calls back into ProvideData for either a rendered bitmap or the
 * selection's XML, and OnLostPasteboard releases that bitmap. Dragging is split across events:
 * OnDragEnter clears mDropFormat, OnDragOver picks the format and target into mDropFormat and
 * DropNode, and OnDragDrop reads both to choose one drop handler.
 */
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.XmlConditionsKit;

namespace TELTATRO.CaptureEditorKit {

	public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView {

		protected bool OnEditDeleteCommand(CommandContext cc) {
			// Can delete when there is a selection and when it's not palette.
			if (cc.InUpdate) {
				// Both the menu check and the later Delete call depend on Selection.CanDelete; the
				// hand tool disables deleting whatever is selected.
				cc.Enabled = (mMode != MouseMode.HandTool && Selection.CanDelete);
				return true;
			}

			ClearUI();
			Delete();
			return true;
		}

		protected bool OnEditPasteCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = (mMode != MouseMode.HandTool);
				if (cc.Enabled) {
					// Paste is offered when a cut is pending or the shared pasteboard holds either
					// this view's own format or an image.
					cc.Enabled = (CutSelection != null || Pasteboard.Shared.Contains(ClipboardFormat) || Pasteboard.Shared.Contains("image"));
				}
				return true;
			}

			// The sender is a menu item owned by this view's context menu only when paste was
			// chosen by right-click; the flag is stored before Paste runs.
			var mi = cc.Sender as CustomToolStripMenuItem;
			if (mi != null && mi.Owner == this.ContextMenuStrip) {
				mPasteCommandIsFromContextMenu = true;
			} else {
				mPasteCommandIsFromContextMenu = false;
			}

			ClearUI();
			// Any open UI is cleared before pasting, and the pasted content goes inside the
			// current target.
			Paste(InsertWhere.Inside);
			return true;
		}

		/// <summary>
		/// Picks the mouse cursor from the current tool mode; modes not listed fall to the default
		/// case and keep whatever cursor was set before.
		/// </summary>
		protected void SetCursor() {
			switch (mMode) {
				case MouseMode.PointerTool: {
					// mLastKnobbie is the resize handle under the pointer, if any; opposite
					// corners share a diagonal cursor and opposite edges share a straight one. Any
					// other handle shows the move-all cursor.
					if (mLastKnobbie != null) {
						if (mLastKnobbie.Handle == KnobbieHandle.NorthWest || mLastKnobbie.Handle == KnobbieHandle.SouthEast) {
							Cursor = Cursors.SizeNWSE;
						} else if (mLastKnobbie.Handle == KnobbieHandle.NorthEast || mLastKnobbie.Handle == KnobbieHandle.SouthWest) {
							Cursor = Cursors.SizeNESW;
						} else if (mLastKnobbie.Handle == KnobbieHandle.North || mLastKnobbie.Handle == KnobbieHandle.South) {
							Cursor = Cursors.SizeNS;
						} else if (mLastKnobbie.Handle == KnobbieHandle.East || mLastKnobbie.Handle == KnobbieHandle.West) {
							Cursor = Cursors.SizeWE;
						} else {
							Cursor = Cursors.SizeAll;
						}
					} else {
						Cursor = Cursors.Arrow;
					}
					break;
				}

				case MouseMode.HandTool: {
					// The hand tool shows a grabbing cursor only while the mouse button is held.
					if (mMouseIsDown) {
						Cursor = CaptureEditorCursors.HandGrabCursor;
					} else {
						Cursor = CaptureEditorCursors.HandCursor;
					}
					break;
				}

				// All rectangle variants, highlighters included, share one creation cursor.
				case MouseMode.NewRectangle:
				case MouseMode.NewFilledRectangle:
				case MouseMode.NewGradientRectangle:
				case MouseMode.NewFlagRectangle:
				case MouseMode.NewDropshadowRectangle:
				case MouseMode.NewHighlighterYellow:
				case MouseMode.NewHighlighterBlue: {
					Cursor = CaptureEditorCursors.NewRectangleCursor;
					break;
				}

				case MouseMode.NewButton: {
					Cursor = CaptureEditorCursors.NewButtonCursor;
					break;
				}

				case MouseMode.NewRolloverCaption: {
					Cursor = CaptureEditorCursors.NewRolloverCaptionCursor;
					break;
				}

				case MouseMode.NewInputBox: {
					Cursor = CaptureEditorCursors.NewInputBoxCursor;
					break;
				}

				case MouseMode.NewInputHintCaption: {
					Cursor = CaptureEditorCursors.NewInputHintCaptionCursor;
					break;
				}

				case MouseMode.NewInputFailureCaption: {
					Cursor = CaptureEditorCursors.NewInputFailureCaptionCursor;
					break;
				}

				case MouseMode.NewInputSuccessCaption: {
					Cursor = CaptureEditorCursors.NewInputSuccessCaptionCursor;
					break;
				}

				case MouseMode.NewInputTypingBox: {
					Cursor = CaptureEditorCursors.NewTypingBoxCursor;
					break;
				}

				case MouseMode.NewTextBubble: {
					Cursor = CaptureEditorCursors.NewBubbleCursor;
					break;
				}

				case MouseMode.NewAnnotation: {
					Cursor = CaptureEditorCursors.NewAnnotationCursor;
					break;
				}

				case MouseMode.NewArrow: {
					Cursor = CaptureEditorCursors.NewArrowCursor;
					break;
				}

				case MouseMode.NewSplitArrow: {
					Cursor = CaptureEditorCursors.NewSplitArrowCursor;
					break;
				}

				case MouseMode.NewLoop: {
					Cursor = CaptureEditorCursors.NewLoopCursor;
					break;
				}

				case MouseMode.NewOval: {
					Cursor = CaptureEditorCursors.NewOvalCursor;
					break;
				}

				case MouseMode.NewQuadrilateral: {
					Cursor = CaptureEditorCursors.NewQuadrilateralCursor;
					break;
				}

				case MouseMode.NewSeptagon: {
					Cursor = CaptureEditorCursors.NewXagonCursor;
					break;
				}

				case MouseMode.NewTriangle: {
					Cursor = CaptureEditorCursors.NewTriangleCursor;
					break;
				}

				case MouseMode.NewArrowBox: {
					Cursor = CaptureEditorCursors.NewArrowBoxCursor;
					break;
				}

				case MouseMode.NewCloud: {
					Cursor = CaptureEditorCursors.NewCloudCursor;
					break;
				}

				case MouseMode.NewStar: {
					Cursor = CaptureEditorCursors.NewStarCursor;
					break;
				}

				// Arcs reuse the oval cursor rather than having their own.
				case MouseMode.NewArc: {
					Cursor = CaptureEditorCursors.NewOvalCursor;
					break;
				}

				case MouseMode.NewPolygon: {
					Cursor = CaptureEditorCursors.NewPolygonCursor;
					break;
				}

				case MouseMode.NewLine: {
					Cursor = CaptureEditorCursors.NewLineCursor;
					break;
				}

				case MouseMode.NewPolyline: {
					Cursor = CaptureEditorCursors.NewPolylineCursor;
					break;
				}

				case MouseMode.NewPolylineCurved: {
					Cursor = CaptureEditorCursors.NewPolylineCurvedCursor;
					break;
				}

				case MouseMode.NewPolylineWithSymbols: {
					Cursor = CaptureEditorCursors.NewPolylineWithSymbolsCursor;
					break;
				}

				case MouseMode.NewPolylineDashed: {
					Cursor = CaptureEditorCursors.NewPolylineWithDashPatternCursor;
					break;
				}

				case MouseMode.NewPolylineZigZag: {
					Cursor = CaptureEditorCursors.NewPolylineZigZagCursor;
					break;
				}

				case MouseMode.NewPolylineWave: {
					Cursor = CaptureEditorCursors.NewPolylineWaveCursor;
					break;
				}

				case MouseMode.NewPolylineSpiral: {
					Cursor = CaptureEditorCursors.NewPolylineSpiralCursor;
					break;
				}

				case MouseMode.NewPolylineRightAngle: {
					Cursor = CaptureEditorCursors.NewPolylineRightAngleCursor;
					break;
				}

				case MouseMode.NewAnimation: {
					Cursor = CaptureEditorCursors.NewAnimationCursor;
					break;
				}

				case MouseMode.AnimationTrajectory: {
					Cursor = CaptureEditorCursors.SetTrajectoryCursor;
					break;
				}

				default: {
					break;
				}
			}
		}

		/// <summary>
		/// Called when another owner takes the pasteboard: the pending cut is dropped and the
		/// cached bitmap handed out by ProvideData is disposed.
		/// </summary>
		public virtual void OnLostPasteboard(Pasteboard pb) {
			CutSelection = null;
			if (mPasteboardData != null) {
				mPasteboardData.Dispose();
				mPasteboardData = null;
			}
		}

		/// <summary>
		/// Supplies pasteboard data on request. "image" yields a Bitmap that this view keeps in
		/// mPasteboardData and disposes on the next request or on OnLostPasteboard; any other
		/// format yields text with one XML copy source per selected shape, one per line.
		/// </summary>
		public virtual object ProvideData(string format) {
			if (format == "image") {
				if (Selection.Count == 0) {
					// Whole picture
					if (mPasteboardData != null) {
						mPasteboardData.Dispose();
						mPasteboardData = null;
					}
					try {
						mPasteboardData = CreateBitmap();
						return mPasteboardData;
					} catch {
						// If rendering fails, the half-built bitmap is disposed and the exception
						// still reaches the caller.
						if (mPasteboardData != null) {
							mPasteboardData.Dispose();
							mPasteboardData = null;
						}
						throw;
					}
				} else {
					// Selection only
					Graphics gr = null;
					// The bounding box of all selected shapes is built from their display
					// rectangles. Example: rectangles spanning x 10..50, y 20..60 and x 30..80, y
					// 5..40 give left 10, top 5, right 80, bottom 60, so the bitmap is 70 by 55.
					int left = int.MaxValue;
					int top = int.MaxValue;
					int right = 0;
					int bottom = 0;

					// compute size
					foreach (Shape node1 in Selection) {
						Rectangle rect = node1.GetDisplayRect();
						left = Math.Min(left, rect.Left);
						top = Math.Min(top, rect.Top);
						right = Math.Max(right, rect.Right);
						bottom = Math.Max(bottom, rect.Bottom);
					}

					int width = right - left;
					int height = bottom - top;

					if (mPasteboardData != null) {
						mPasteboardData.Dispose();
						mPasteboardData = null;
					}
					try {
						mPasteboardData = new Bitmap(width, height);
						gr = Graphics.FromImage(mPasteboardData);
						// A white background is painted so areas between shapes are not left
						// transparent.
						gr.FillRectangle(Brushes.White, 0, 0, width, height);
						DrawContext dc = new DrawContext(gr);
						ShapeCollection.InitGraphics(dc);
						// Shifting by the box's top-left corner puts the union's corner at the
						// bitmap origin; in the example above, a shape at (10, 20) draws at (0,
						// 15).
						dc.TranslateTransform(-left, -top);
						foreach (Shape node2 in Selection) {
							// Hidden shapes are shown for the copy, and the finally block restores
							// each shape's hidden state even if drawing throws.
							bool wasHidden = node2.Hidden;
							try {
								node2.Hidden = false;
								node2.Draw(dc, mPasteboardData);
							} finally {
								node2.Hidden = wasHidden;
							}
						}
						return mPasteboardData;
					} catch {
						if (mPasteboardData != null) {
							mPasteboardData.Dispose();
							mPasteboardData = null;
						}
						throw;
					} finally {
						// The Graphics object is released on every path, while the bitmap is
						// released only on failure, because it is returned to the pasteboard.
						if (gr != null) {
							gr.Dispose();
						}
					}
				}
			} else {
				var sb = new StringBuilder();
				foreach (Shape node in Selection) {
					sb.AppendLine(node.CreateCopySource().OuterXml);					
				}
				return sb.ToString();
			}
		}

		protected bool OnEditAddToPaletteCommand(CommandContext cc) {
			// Add shapes to palette
			if (cc.InUpdate) {
				// Adding to the palette needs exactly one selected shape that can be copied and
				// restyled, and a palette that is either not yet open or writable.
				cc.Enabled = (mMode != MouseMode.HandTool && Selection.CanCopy && Selection.CanSetAppearance && SelectedShape != null && Selection.Count == 1 && (CapturePaletteInterchange.CurrentPaletteView == null || !CapturePaletteInterchange.CurrentPaletteView.ReadOnly));
				return true;
			}


			XmlNode root = SelectedShape.CreateCopySource();

			// With no palette open, the last palette is opened first; if that palette is
			// read-only, the command reports failure rather than adding.
			if (CapturePaletteInterchange.CurrentPaletteView == null) {
				CapturePaletteInterchange.OpenLastPalette(this.CaptureEditor);
			}
			if (CapturePaletteInterchange.CurrentPaletteView.ReadOnly) {
				cc.Failed = true;
				return true;
			}
			CapturePaletteInterchange.CurrentPaletteView.AddToPalette(root.OuterXml);
			return true;
		}

		protected bool OnFormatEnableInnerShadowCommand(CommandContext cc) {
			// In a read-only view it returns false before checking InUpdate, so neither the update
			// nor the run path is handled here.
			if (ReadOnly) return false;
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.CanEditPathProperties;
				// The check mark follows the selection's inner-shadow value, read as false when
				// the value is missing or not boolean.
				cc.Checked = Value.GetBooleanValue(Selection.EnableInnerShadow, false);
				return true;
			}
			
			// Running the command inverts the current check state, giving the string "True" or
			// "False"; it is saved as the default for new shapes and then applied to the selection
			// as one operation.
			string innerShadowValue = (!cc.Checked).ToString();
			if (innerShadowValue != null) {
				// remember this for future
				Registry.Shared.Set("Default/EnableInnerShadow", innerShadowValue);
			}
			RunShapeSelectionOperation("EnableInnerShadow", innerShadowValue, cc.Command.OperationName);
			return true;
		}

		protected bool OnEditLayerAddCommand(CommandContext cc) {
			// Insert a Layer
			if (cc.InUpdate) {
				cc.Enabled = !ReadOnly;
				return true;
			}

			// The new layer is an empty "Shapes" element created in the same XML document as the
			// existing layers, then inserted through an operation change rather than added
			// directly.
			var xmlNode = Collections.XmlSource.OwnerDocument.CreateElement("Shapes");

			var op = StartOperation(cc.OperationName);
			var change = new InsertLayerCaptureEditorChange(xmlNode);
			op.AddChange(change);
			op.Run();

			return true;
		}

		protected bool OnEditLayerDeleteCommand(CommandContext cc) {
			// Delete a Layer
			if (cc.InUpdate) {
				// Deleting is disabled when only one layer is left, so the current layer can be
				// removed only while another exists.
				cc.Enabled = !ReadOnly && Collections.Count > 1;
				return true;
			}

			var op = StartOperation(cc.OperationName);
			var change = new RemoveLayerCaptureEditorChange(Collections.CurrentShapes);
			op.AddChange(change);
			op.Run();

			return true;
		}

		protected bool OnEditLayerPropertiesCommand(CommandContext cc) {
			// Layers
			if (cc.InUpdate) {
				cc.Enabled = !ReadOnly;
				return true;
			}

			var pd = new PropertiesDialog();
			pd.InitLocalizedStrings();
			pd.Text = "Layer Properties";
			pd.HelpSystemCSHID = "CSHIDXXX";
			// The dialog pages edit the current Shapes through a lazy property bag;
			// mDialogSelection is cleared and mDialogPropertyHolder set to Shapes before the
			// dialog runs, so they target the layer rather than a shape selection.
			pd.PropertyBag = new LazyPropertyBag(Shapes);
			pd.AddPage(new LayerDialogPage(), "Layer");
			pd.AddPage(GetSelectConditionTagsDialogPage(), "Conditions");

			mDialogSelection = null;
			mDialogPropertyHolder = Shapes;

			// The dialog is disposed once it closes.
			using (pd) {
				pd.Run(this);
			}

			return true;
		}

		#region Drag&Drop
		public Selection DraggedSelection {
			get {
				return mDraggedSelection;
			}
			// Assigning the same selection does nothing. Otherwise the old selection loses its
			// dragged look before the new one gets it, and any pending cut is cancelled, so cut
			// and drag feedback never show at the same time.
			set {
				if (mDraggedSelection == value) { return; }
				if (mDraggedSelection != null) { ResetDraggedLook(mDraggedSelection); }
				mDraggedSelection = value;
				if (mDraggedSelection != null) {
					CutSelection = null;
					SetDraggedLook(mDraggedSelection);
				}
			}
		}

		public bool DroppingFiles {
			get {
				return mDroppingFiles;
			}
		}

		/// <summary>
		/// mDropNode, chosen during drag-over, is kept as mDroppedNode, and mDropFormat picks the
		/// handler. Gradient and texture drops restyle the target, and other drops insert. The drop
		/// arrow is reset afterwards whichever branch ran.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e) {
			Focus();
			mDroppedNode = mDropNode;

			if (mDroppedNode != null && mDropFormat == GradientPaletteInterchange.ClipboardFormat) {
				OnDragDropGradient(e);
			} else if (mDroppedNode != null && mDropFormat == TexturePaletteInterchange.ClipboardFormat) {
				OnDragDropTexture(e);
			} else if (mDroppedNode != null && mDropFormat == mDroppedNode.ClipboardFormat) {
				OnDragDropInsert(e);
			} else if (mDroppedNode != null && mDropFormat == mDroppedNode.DropFileClipboardFormat) {
				OnDragDropFiles(e);
			} else {
				// With no target or an unmatched format, the drop is still handled as an insert.
				OnDragDropInsert(e);
			}

			// Reset drop arrow, effective in all cases
			ResetDropArrow();
			base.OnDragDrop(e);
		}

		/// <summary>
		/// Empty hook for subclasses that accept dropped files.
		/// </summary>
		protected virtual void OnDragDropFiles(DragEventArgs e) {
		}

		/// <summary>
		/// Copy pastes from the dragged data, Move relocates the dragged shapes, and any other
		/// effect does nothing.
		/// </summary>
		protected virtual void OnDragDropInsert(DragEventArgs e) {
			if (e.Effect == DragDropEffects.Copy) {
				PasteFromDraggedPasteboardWithUI(e.Data);
			} else if (e.Effect == DragDropEffects.Move) {
				MoveDraggedNodeWithUI();
			}
		}

		/// <summary>
		/// The dropped gradient is taken from the gradient palette's current selection rather than
		/// from the drag data.
		/// </summary>
		protected virtual void OnDragDropGradient(DragEventArgs e) {
			ApplyGradient(GradientPaletteInterchange.SelectedGradient);
		}

		protected virtual void OnDragDropTexture(DragEventArgs e) {
			ApplyTexture(TexturePaletteInterchange.SelectedTexture, null);
		}

		protected override void OnDragEnter(DragEventArgs e) {
			// Clearing the format on entry stops a format left from an earlier drag from steering
			// the next drop.
			mDropFormat = "";
			base.OnDragEnter(e);
		}

		protected override void OnDragLeave(EventArgs e) {
			ResetDropArrow();
			base.OnDragLeave(e);
		}

		protected override void OnDragOver(DragEventArgs e) {
			// Drag coordinates arrive in screen space and are converted to this control's client
			// space before hit-testing.
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);

			Shape node = GetNodeAt(p);

			// Bit 32 of KeyState is the Alt key; the view is repainted only when the link state
			// changes, so link feedback is redrawn without repainting on every move.
			bool value = (e.KeyState & 32) == 32;	//alt is the link modifier
			bool newvalue = value;

			if (mDropIsLink != newvalue) {
				Invalidate();
			}

			mDropIsLink = newvalue;

			// Formats are tested in a fixed priority: gradient, then texture, then this view's own
			// shape format. Anything else is refused and the drop arrow cleared.
			if (e.Data.GetDataPresent(GradientPaletteInterchange.ClipboardFormat)) {
				mDropFormat = GradientPaletteInterchange.ClipboardFormat;
				OnDragOverGradient(e);
				base.OnDragOver(e);
			} else if (e.Data.GetDataPresent(TexturePaletteInterchange.ClipboardFormat)) {
				mDropFormat = TexturePaletteInterchange.ClipboardFormat;
				OnDragOverTexture(e);
				base.OnDragOver(e);
			} else if (e.Data.GetDataPresent(ClipboardFormat)) {
				mDropFormat = ClipboardFormat;
				OnDragOverInsert(e);
				base.OnDragOver(e);
			} else {
				mDropFormat = "";
				e.Effect = DragDropEffects.None;
				ResetDropArrow();
				base.OnDragOver(e);
			}
		}

		protected virtual void OnDragOverGradient(DragEventArgs e) {
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);

			Shape n = GetNodeAt(p);

			// A shape that cannot capture an area refuses the gradient; empty space targets the
			// background shape, so a gradient dropped outside all shapes fills the background.
			if (n != null && !n.CanCaptureArea) {
				e.Effect = DragDropEffects.None;
			} else if (n == null) {
				DropNode = BackgroundShape;
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.Copy;
				DropNode = n;
			}
		}

		protected virtual void OnDragOverTexture(DragEventArgs e) {
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);
			Shape n = GetNodeAt(p);

			// Same targeting rule as for gradients: shapes that cannot capture an area refuse the
			// texture, and empty space targets the background.
			if (n != null && !n.CanCaptureArea) {
				e.Effect = DragDropEffects.None;
			} else if (n == null) {
				DropNode = BackgroundShape;
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.Copy;
				DropNode = n;
			}
		}

		protected virtual void OnDragOverFiles(DragEventArgs e) {
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);

			Shape n = GetNodeAt(p);

			// While this view is the drag source, dropping files onto a shape in the dragged
			// selection is refused; elsewhere the effect becomes Link and the hovered shape
			// becomes the target.
			if (mDragging && mDraggedSelection.Contains(n)) {
				// Cannot drag into the dragged selection
				e.Effect = DragDropEffects.None;
			} else {
				mDroppingFiles = true;
				e.Effect = DragDropEffects.Link;
				DropNode = n;
			}
		}

		protected virtual void OnDragOverInsert(DragEventArgs e) {
			// Shape data being dragged means this is not a file drop, so the files flag is
			// cleared.
			mDroppingFiles = false;
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);

			Shape n = GetNodeAt(p);

			// Bit 8 of KeyState is the Ctrl key, which forces a copy.
			bool copy = (e.KeyState & 8) == 8;

			e.Effect = DragDropEffects.Copy;

			// Drags from another source always copy. A drag that started in this view moves by
			// default, and Ctrl turns it into a copy.
			if (mDragging) {
				e.Effect = DragDropEffects.Move;
				if (copy) {
					e.Effect = DragDropEffects.Copy;
				}
				// Block DropOn/DropInside target
				if ((n == DraggedSelection.PrimaryShape)) {
					e.Effect = DragDropEffects.Copy;
					if (!copy) {
						e.Effect = DragDropEffects.None;
						ResetDropArrow();
						base.OnDragOver(e);
						return;
					}
				}
			}

			base.OnDragOver(e);
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e) {
			base.OnGiveFeedback(e);
		}

		public virtual object GetValueTypeList(string type) {
			return null;
		}
		#endregion

		protected bool OnViewToggleFadeOutImageCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.FadeOutImage;
				return true;
			}

			// Each view toggle flips its setting, saves the settings at once and repaints the
			// pane.
			Settings.FadeOutImage = !Settings.FadeOutImage;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleFillShapesCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.FillShapes;
				return true;
			}

			Settings.FillShapes = !Settings.FillShapes;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleShowShapesCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.ShowShapes;
				return true;
			}

			Settings.ShowShapes = !Settings.ShowShapes;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleDrawTrajectoriesCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.DrawTrajectories;
				return true;
			}

			Settings.DrawTrajectories = !Settings.DrawTrajectories;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleDrawPageBreaksCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.DrawPageBreaks;
				return true;
			}

			Settings.DrawPageBreaks = !Settings.DrawPageBreaks;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleShowConditionsCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.DrawConditionIndicators;
				return true;
			}

			Settings.DrawConditionIndicators = !Settings.DrawConditionIndicators;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleShowAnchorControlsCommand(CommandContext cc) {
			if (cc.InUpdate) {
				// Under one brand the anchor-indicator command is hidden and disabled, and running
				// it does nothing.
				if (Branding.Name == Brand.CaptivateBuilder) {
					cc.Enabled = false;
					cc.Visible = false;
					return true;
				}
				cc.Enabled = true;
				cc.Checked = Settings.ShowAnchorIndicators;
				return true;
			}
			if (Branding.Name == Brand.CaptivateBuilder) return true;
			Settings.ShowAnchorIndicators = !Settings.ShowAnchorIndicators;
			Settings.Save();
			Invalidate();
			return true;
		}

		protected bool OnViewTogglePreviewConditionsCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.PreviewConditions;
				return true;
			}

			Settings.PreviewConditions = !Settings.PreviewConditions;
			Settings.Save();

			// Turning condition preview on installs a new condition applier on the layer
			// collections, and turning it off removes it; selection and drawing size are then
			// recomputed before the repaint.
			if (Settings.PreviewConditions) {
				mCollections.ConditionApplyer = CreateConditionApplyer();
			} else {
				mCollections.ConditionApplyer = null;
			}

			UpdateSelection();
			ComputeDrawingSize();
			Invalidate();
			return true;
		}

		protected bool OnViewToggleAutoConnectCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = true;
				cc.Checked = Settings.AutoConnect;
				return true;
			}

			// Only the setting is flipped and saved; no repaint is requested.
			Settings.AutoConnect = !Settings.AutoConnect;
			Settings.Save();
			return true;
		}

		protected bool OnFormatParagraphAlignCenterCommand(CommandContext cc) {
			if (ReadOnly) return false;
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
				// TextAlign is an object, so the item is checked only when it holds a
				// StringAlignment equal to Center; any other value leaves it unchecked.
				if (Selection.TextAlign is StringAlignment && (StringAlignment)Selection.TextAlign == StringAlignment.Center) {
					cc.Checked = true;
				} else {
					cc.Checked = false;
				}
				return true;
			}

			// The alignment name is passed as a string, "center" here, with Center matching
			// "center", Near "left" and Far "right" across the three commands.
			string ta = "center";
			string alignName = "TextAlign";
			RunShapeSelectionFontOperation(alignName, ta, cc.Command.OperationName);
			return true;
		}

		protected bool OnFormatParagraphAlignLeftCommand(CommandContext cc) {
			if (ReadOnly) return false;
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
				if (Selection.TextAlign is StringAlignment && (StringAlignment)Selection.TextAlign == StringAlignment.Near) {
					cc.Checked = true;
				} else {
					cc.Checked = false;
				}
				return true;
			}

			string ta = "left";
			string alignName = "TextAlign";
			RunShapeSelectionFontOperation(alignName, ta, cc.Command.OperationName);
			return true;
		}

		protected bool OnFormatParagraphAlignRightCommand(CommandContext cc) {
			if (ReadOnly) return false;
			if (cc.InUpdate) {
				cc.Enabled = !Selection.IsEmpty && Selection.SupportsText;
				if (Selection.TextAlign is StringAlignment && (StringAlignment)Selection.TextAlign == StringAlignment.Far) {
					cc.Checked = true;
				} else {
					cc.Checked = false;
				}
				return true;
			}

			string ta = "right";
			string alignName = "TextAlign";
			RunShapeSelectionFontOperation(alignName, ta, cc.Command.OperationName);
			return true;
		}

		#region Cut Feedback
		/// <summary>
		/// Each tick flips mAltHotState and notifies every shape in the cut selection, which lets
		/// cut shapes alternate between two looks.
		/// </summary>
		protected void OnCutNodeTimer(object sender, EventArgs e) {
			if (mCutNodeTimerSelection != null) {
				mAltHotState = !mAltHotState;
				foreach (Shape node in mCutNodeTimerSelection) {
					node.OnCutNodeTimerChange();
				}
			}
		}

		protected void ResetCutLook(Selection sel) {
			// The blink timer is stopped and disposed before the shapes lose their cut status.
			if (mCutNodeTimer != null) {
				mCutNodeTimer.Stop();
				mCutNodeTimer.Dispose();
				mCutNodeTimer = null;
			}

			foreach (Shape node1 in sel) {
				node1.OnLostCutNodeStatus();
			}
		}

		protected void SetCutLook(Selection sel) {
			// Each shape is only marked as cut here; no timer is started in this method.
			foreach (Shape node1 in sel) {
				node1.OnGotCutNodeStatus();
			}
		}
		#endregion
	}
}
