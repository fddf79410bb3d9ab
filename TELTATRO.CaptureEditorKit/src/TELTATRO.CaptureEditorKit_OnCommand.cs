/*
 * Routes each command that reaches the capture editor pane to its handler, and decides how
 * commands behave while the view is in MouseMode.HandMode. A command passes through fixed stages
 * in order: the insert-variable special case, EndEditing outside update passes, a HandMode
 * pre-filter, spell-check commands, the inline editor checks, the selected shape, and one long
 * else-if chain keyed on the command's type. In HandMode the chain greys the command out, marks it
 * invisible, or hands it to mCropControl. Outside HandMode it returns the named handler's result.
 * The returned bool reports whether this view dealt with the command.
 */
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.CssKit;
using TELTATRO.XmlTextApi;
using TELTATRO.CoreKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.SpellCheckKit;
using TELTATRO.GradientEditorKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureControllerKit;

namespace TELTATRO.CaptureEditorKit {
	public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ICaptureEditorView, IEditorClosedEventSink, IResponder, ISpellCheckable, IFindAndReplaceable, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView {
		/// <summary>
		/// Returns true when the command was dealt with here, either by a handler or by setting
		/// cc.Enabled or cc.Visible, and false to leave it unhandled. Stage order matters: every
		/// early return skips all later stages, so moving a check changes which commands the inline
		/// editors, the selected shape or the HandMode gates ever see. The same routing runs
		/// whether or not cc.InUpdate is set. The only difference is the EndEditing call, so the
		/// branches that just set cc.Enabled or cc.Visible run no handler in either case.
		/// </summary>
		public override bool OnCommand(CommandContext cc) {
			// allow variables to be inserted if there is a selected shape of type text or note & the
			//    variable is supported (e.g., not for export variables)
			if (cc.Command is TextInsertVariableCommand) {
				// always disable while HandMode is active
				if (mMode == MouseMode.HandMode) {
					// Insert-variable is tested before the EndEditing step, so this command never
					// ends an open inline edit, in either mode. In HandMode it is greyed out, and
					// returning true keeps every later stage from seeing it.
					cc.Enabled = false;
					return true;
				} else {
					// The handler's result is returned unchanged, and this branch exits in both
					// cases. If OnTextInsertVariableCommand reports false, the command is still
					// not offered to the pre-filter, the inline editors, the selected shape or the
					// chain.
					return OnTextInsertVariableCommand(cc);
				}

			} else if (!cc.InUpdate) {
				// if in other crop mode (MouseMode.HandMode) then need to end editing
				//    before operating on shapes
				// any command that might change the editor should end editing
				EndEditing();
			}

			// Mode Commands (handled in CaptureEditorKit_EditorMode.cs
			// Special Case ‐ While in Crop Mode some menu items must be made invisible or disabled
			if (mMode == MouseMode.HandMode) {
				// HandMode pre-filter. It runs before the spell-check, inline-editor and shape
				// stages, so neither an inline editor nor the selected shape can claim these
				// commands in HandMode. The two toolstrip commands are marked invisible rather
				// than greyed out, so in HandMode their menu items are not shown at all. The align
				// commands in the chain below are only greyed out. By this point EndEditing has
				// already run for every non-update command, including commands that later go
				// unhandled.
				if (cc.Command is ViewOpenShapeAlignToolStripCommand ||
						cc.Command is ViewOpenShapeFormatToolStripCommand) {
					cc.Visible = false;
					return true;
				}
				// Undo, redo, file, save, send, print and spell-check-pane commands are greyed out
				// in HandMode here, ahead of SelectedShape.OnCommand, so a selected shape cannot
				// re-enable them. Example: FileSaveCommand in HandMode sets Enabled to false and
				// returns true even with a shape selected. Outside HandMode the same command skips
				// this block and continues to the spell-check, editor, shape and chain stages.
				if (cc.Command is EditUndoCommand ||
						cc.Command is EditRedoCommand ||
						cc.Command is FileReloadCommand ||
						cc.Command is FileRenameCommand ||
						cc.Command is FileRecaptureCommand ||
						cc.Command is FileReplaceBackgroundCommand ||
						cc.Command is FileSaveAllCommand ||
						cc.Command is FileSaveAsCommand ||
						cc.Command is FileSaveCommand ||
						cc.Command is FileSaveToCommand ||
						cc.Command is FileSendToCommand ||
						cc.Command is FilePrintPageSetupCommand ||
						cc.Command is FilePrintCommand ||
						cc.Command is ToolsSpellCheckPaneCommand) {
					cc.Enabled = false;
					// Returning true right after greying out is what marks the command as handled.
					// Without it the command would continue to the inline-editor and shape stages,
					// which could enable it again.
					return true;
				}
			}

			// Spell Check Commands (handled in CaptureEditorKit_SpellCheck.cs)
			if (cc.Command is ToolsSpellCheckIgnoredWordsDialogCommand) {
				// These three spell-check commands are tested before the inline-editor checks.
				// This view therefore still dispatches them while an inline text or rich text
				// editor is visible, which no command further down gets. Each one is greyed out in
				// HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					// Outside HandMode the handler's bool is returned directly. A false here ends
					// routing without offering the command to the selected shape or the chain. The
					// same holds for the two spell-check branches that follow.
					return OnToolsSpellCheckIgnoredWordsDialogCommand(cc);
				}
			}
			if (cc.Command is ToolsSpellCheckAddToDictionaryCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					// Same pattern as the ignored-words branch: greyed out in HandMode, otherwise
					// the handler's result is final.
					return OnToolsSpellCheckAddToDictionaryCommand(cc);
				}
			}
			if (cc.Command is ToolsSpellCheckIgnoreAllCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnToolsSpellCheckIgnoreAllCommand(cc);
				}
			}

			// Pass on Commands (rich text shape may be active)
			if (mInlineRichTextEditor.Visible) {
				// don't process menu items from the view when rich text editor is active
				// we always want rich text formatting commands to go to the editor
				return false;
			}

			// Returning false while either inline editor is visible leaves the command unhandled
			// by this view. It also skips the selected shape and the whole chain, including the
			// chain's HandMode gates, so only the pre-filter above applies during inline editing.
			// These visibility checks come after EndEditing, so they see the editors in whatever
			// state EndEditing left them.
			if (mInlineEditor.Visible) {
				// don't process menu items from the view when text editor is active
				// we always want text formatting commands to go to the editor
				// inline text editor may be being used
				return false;
			}

			// only pass it on when a shape is visible, skip for projects with no shapes
			if (SelectedShape != null) {
				// <note> the managed shape will have to manage the selection for multiple shapes
				bool handled = SelectedShape.OnCommand(cc);
				// A shape that returns true ends routing. The shape is asked before the chain, so
				// it can take over any command the chain also lists. The chain's HandMode gates
				// never apply to a command the shape handles; only the pre-filter above does. With
				// no shape selected this stage is skipped and the chain decides alone. When the
				// shape returns false, the chain below handles the command as if no shape were
				// selected.
				if (handled) {
					return true;
				}
			}

			// Global Commands (no particular shape or image text selected)
			// handled in CaptureEditorKit_Global.cs
			if (cc.Command is FileSaveTargetsCommand) {
				// From here each branch tests the command's type with is, which also matches
				// derived types, so if one command type derives from another, the earlier branch
				// wins. Most branches follow one pattern: in HandMode set cc.Enabled to false and
				// return true, otherwise return the handler's result. Every branch returns, so at
				// most one chain handler runs per call. Where a branch sets cc.Visible instead of
				// cc.Enabled, the menu item is hidden rather than greyed.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFileSaveTargetsCommand(cc);
				}

			} else if (cc.Command is FileNewCaptureSelectedShapeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					// Making a new capture from the selected shape is greyed out in HandMode.
					// Outside it, this branch runs only after the selected shape, if any, returned
					// false for the command.
					return OnFileNewCaptureSelectedShapeCommand(cc);
				}

			} else if (cc.Command is EditAddToPaletteCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditAddToPaletteCommand(cc);
				}

			} else if (cc.Command is ViewImageProfileCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewImageProfileCommand(cc);
				}

			} else if (cc.Command is FileImportProfileCommand) {
				// The profile commands (view, import, detach) share the grey-out gate. Each goes
				// straight to its own handler outside HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFileImportProfileCommand(cc);
				}

			} else if (cc.Command is FileDetachProfileCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFileDetachProfileCommand(cc);
				}

			} else if (cc.Command is FileSendToClipboardCommand) {
				// Sending to the clipboard is greyed out in HandMode, like the file commands in
				// the pre-filter, but it is gated here, after the shape stage, rather than before
				// it.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFileSendToClipboardCommand(cc);
				}

		  // Editing Commands (handled in CaptureEditorKit_Editing.cs)
			} else if (cc.Command is EditRenameCommand ||
					cc.Command is EditTextCommand) {
				// EditRenameCommand and EditTextCommand both reach OnEditRenameCommand. Changing
				// that handler changes the behaviour of both commands, and the two share one
				// HandMode gate.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRenameCommand(cc);
				}

			} else if (cc.Command is EditShapePickStyleCommand) {
				// The style commands (pick style, make all look the same, set and use the default
				// look) are greyed out in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditShapePickStyleCommand(cc);
				}

			} else if (cc.Command is EditShapeMakeAllLookTheSameCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditShapeMakeAllLookTheSameCommand(cc);
				}

			} else if (cc.Command is EditShapeSetDefaultLookCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditShapeSetDefaultLookCommand(cc);
				}

			} else if (cc.Command is EditShapeUseDefaultLookCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditShapeUseDefaultLookCommand(cc);
				}

		  // Align Commands
			} else if (cc.Command is EditRectangleSameLeftCommand) {
				// Align commands are greyed out in HandMode rather than hidden, so their items
				// stay in the menus but cannot be used. The align toolstrip command itself is
				// already hidden by the pre-filter.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameLeftCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameRightCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameRightCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameTopCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameTopCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameBottomCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameBottomCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameWidthCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameWidthCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameHeightCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameHeightCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameSizeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameSizeCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameHorizontalCenterCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameHorizontalCenterCommand(cc);
				}

			} else if (cc.Command is EditRectangleSameVerticalCenterCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleSameVerticalCenterCommand(cc);
				}

			} else if (cc.Command is EditRectangleCenteredOnCanvasCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleCenteredOnCanvasCommand(cc);
				}

			} else if (cc.Command is EditRectangleHorizontallyCenteredOnCanvasCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleHorizontallyCenteredOnCanvasCommand(cc);
				}

			} else if (cc.Command is EditRectangleVerticallyCenteredOnCanvasCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRectangleVerticallyCenteredOnCanvasCommand(cc);
				}

		  // Depth Commands
			} else if (cc.Command is EditDepthFloatCommand) {
				// Depth commands, and the hyperlink and rollover-caption commands after them, use
				// the same grey-out gate.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditDepthFloatCommand(cc);
				}

			} else if (cc.Command is EditDepthFloatToTopCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditDepthFloatToTopCommand(cc);
				}

			} else if (cc.Command is EditDepthSinkCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditDepthSinkCommand(cc);
				}

			} else if (cc.Command is EditDepthSinkToBottomCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditDepthSinkToBottomCommand(cc);
				}

			} else if (cc.Command is EditHyperlinkLinkCommand) {
				// Hyperlink link and alt commands, like the rollover-caption add and pick commands
				// below, only reach their handlers outside HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditHyperlinkLinkCommand(cc);
				}

			} else if (cc.Command is EditHyperlinkAltCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditHyperlinkAltCommand(cc);
				}

			} else if (cc.Command is EditAddRolloverCaptionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditAddRolloverCaptionCommand(cc);
				}

			} else if (cc.Command is EditPickRolloverCaptionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditPickRolloverCaptionCommand(cc);
				}

			// New Shape Commands
			} else if (cc.Command is EditNewRectangleCommand) {
				// New-shape commands are not treated alike in HandMode. Plain drawing shapes such
				// as this rectangle are marked invisible, while the effect rectangles, buttons,
				// action shapes, input boxes, captions, typing boxes and animations are only
				// greyed out. Each branch sets its own choice, so a new shape command needs one of
				// the two written out explicitly.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewRectangleCommand(cc);
				}

			} else if (cc.Command is EditNewWithEffectCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewWithEffectCommand(cc);
				}

			} else if (cc.Command is EditNewBasicCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewBasicCommand(cc);
				}

			} else if (cc.Command is EditNewRectangleBlurredCommand) {
				// Unlike the plain rectangle above, the blurred, blurred-inside, grayscaled,
				// shaded and zoomed rectangle commands stay visible and are greyed out in
				// HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewRectangleBlurredCommand(cc);
				}

			} else if (cc.Command is EditNewRectangleBlurredInsideCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewRectangleBlurredInsideCommand(cc);
				}

			} else if (cc.Command is EditNewRectangleGrayScaledCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewRectangleGrayScaledCommand(cc);
				}

			} else if (cc.Command is EditNewRectangleShadedCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewRectangleShadedCommand(cc);
				}

			} else if (cc.Command is EditNewRectangleZoomedCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewRectangleZoomedCommand(cc);
				}

			} else if (cc.Command is EditNewRectangleTextCommand) {
				// The text rectangle, bubble, annotation, loop, arrow and split arrow commands are
				// marked invisible in HandMode again.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewRectangleTextCommand(cc);
				}

			} else if (cc.Command is EditNewBubbleCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewBubbleCommand(cc);
				}

			} else if (cc.Command is EditNewAnnotationCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewAnnotationCommand(cc);
				}

			} else if (cc.Command is EditNewLoopCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewLoopCommand(cc);
				}

			} else if (cc.Command is EditNewArrowCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewArrowCommand(cc);
				}

			} else if (cc.Command is EditNewSplitArrowCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewSplitArrowCommand(cc);
				}

			} else if (cc.Command is EditNewButtonCommand) {
				// From the button command through the typing box command, HandMode greys items out
				// rather than hiding them.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewButtonCommand(cc);
				}

			} else if (cc.Command is EditNewActionShapeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewActionShapeCommand(cc);
				}

			} else if (cc.Command is EditNewInputBoxCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewInputBoxCommand(cc);
				}

			} else if (cc.Command is EditNewInputHintCaptionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewInputHintCaptionCommand(cc);
				}

			} else if (cc.Command is EditNewRolloverCaptionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewRolloverCaptionCommand(cc);
				}

			} else if (cc.Command is EditNewInputSuccessCaptionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewInputSuccessCaptionCommand(cc);
				}

			} else if (cc.Command is EditNewInputFailureCaptionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewInputFailureCaptionCommand(cc);
				}

			} else if (cc.Command is EditNewTypingBoxCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewTypingBoxCommand(cc);
				}

			} else if (cc.Command is EditNewCursorCommand) {
				// The cursor command is marked invisible in HandMode, while the animation command
				// just below is only greyed out.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewCursorCommand(cc);
				}

			} else if (cc.Command is EditNewAnimationCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewAnimationCommand(cc);
				}

			} else if (cc.Command is EditNewOvalCommand) {
				// Every command from oval through the polyline variants to the plain line is
				// marked invisible in HandMode, and each goes to its own handler otherwise.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewOvalCommand(cc);
				}

			} else if (cc.Command is EditNewQuadrilateralCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewQuadrilateralCommand(cc);
				}

			} else if (cc.Command is EditNewTriangleCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewTriangleCommand(cc);
				}

			} else if (cc.Command is EditNewXagonCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewXagonCommand(cc);
				}

			} else if (cc.Command is EditNewArrowBoxCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewArrowBoxCommand(cc);
				}

			} else if (cc.Command is EditNewCloudCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewCloudCommand(cc);
				}

			} else if (cc.Command is EditNewStarCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewStarCommand(cc);
				}

			} else if (cc.Command is EditNewPolygonCommand) {
				// The polygon and polyline family, including the symbol, dash, spiral, zigzag,
				// wave, curved and right-angle variants, keep the invisible-in-HandMode rule.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolygonCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineWithSymbolsCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineWithSymbolsCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineWithDashPatternCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineWithDashPatternCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineSpiralCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineSpiralCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineZigZagCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineZigZagCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineWaveCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineWaveCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineCurvedCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineCurvedCommand(cc);
				}

			} else if (cc.Command is EditNewPolylineRightAngleCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewPolylineRightAngleCommand(cc);
				}

			} else if (cc.Command is EditNewLineCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditNewLineCommand(cc);
				}

			} else if (cc.Command is EditSelectModeCommand) {
				// Select mode is hidden in HandMode, so the item is not shown while this view is
				// in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditSelectModeCommand(cc);
				}

			} else if (cc.Command is EditToggleHandModeCommand) {
				if (mMode == MouseMode.HandMode) {
					// Toggle hand mode is never blocked. In HandMode it goes to mCropControl's
					// handler, and outside it to this view's own handler, so entering and leaving
					// the mode are served by different objects. Both results are returned
					// unchanged.
					return mCropControl.OnEditToggleHandModeCommand(cc);
				} else {
					return OnEditToggleHandModeCommand(cc);
				}

			} else if (cc.Command is EditMaximizeCropRectangleCommand) {
				// This command and the two crop-mode commands after it have no HandMode gate and
				// reach their handlers in every mode.
				return OnEditMaximizeCropRectangleCommand(cc);

			} else if (cc.Command is FileCropModeCommand) {
				// FileCropModeCommand is served by OnEditCropModeCommand.
				return OnEditCropModeCommand(cc);

			} else if (cc.Command is FileSaveAndExitCropModeCommand) {
				// handles save as well as exit from both Caption and Crop modes
				return OnEditSaveAndExitCropModeCommand(cc);

			} else if (cc.Command is EditNewImageCommand) {
				// The image and cursor-from-file commands, and the region and window capture
				// commands after them, are greyed out in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewImageCommand(cc);
				}

			} else if (cc.Command is EditNewCursorFromFileCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewCursorFromFileCommand(cc);
				}

			} else if (cc.Command is InsertCaptureRegionCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnInsertCaptureRegionCommand(cc);
				}

			} else if (cc.Command is InsertCaptureWindowCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnInsertCaptureWindowCommand(cc);
				}

			} else if (cc.Command is EditToggleCursorContinuityCommand) {
				// Cursor continuity, animation trajectory mode and trajectory reset are greyed out
				// in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditToggleCursorContinuityCommand(cc);
				}

			} else if (cc.Command is EditAnimationTrajectoryModeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditAnimationTrajectoryModeCommand(cc);
				}

			} else if (cc.Command is EditShapeResetTrajectoryCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditShapeResetTrajectoryCommand(cc);
				}

			} else if (cc.Command is EditDeletePointCommand) {
				// Point deletion commands are marked invisible rather than greyed out in HandMode,
				// as are the group and move commands further down.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditDeletePointCommand(cc);
				}

			} else if (cc.Command is EditDeleteExtraPointsCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditDeleteExtraPointsCommand(cc);
				}

			} else if (cc.Command is EditSelectAllCommand) {
				// Select all, copy, cut and delete are greyed out in HandMode. The paste branch
				// further down follows the same rule.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditSelectAllCommand(cc);
				}

			} else if (cc.Command is EditCopyCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditCopyCommand(cc);
				}

			} else if (cc.Command is EditCutCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditCutCommand(cc);
				}

			} else if (cc.Command is EditDeleteCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditDeleteCommand(cc);
				}

			} else if (cc.Command is EditShapeUngroupCommand) {
				// Ungroup and make-group are marked invisible in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditShapeUngroupCommand(cc);
				}

			} else if (cc.Command is EditShapeMakeGroupCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditShapeMakeGroupCommand(cc);
				}

			} else if (cc.Command is EditMoveLeftCommand) {
				// The four move commands are marked invisible in HandMode and otherwise go to one
				// handler per direction.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditMoveLeftCommand(cc);
				}

			} else if (cc.Command is EditMoveRightCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditMoveRightCommand(cc);
				}

			} else if (cc.Command is EditMoveUpCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditMoveUpCommand(cc);
				}

			} else if (cc.Command is EditMoveDownCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditMoveDownCommand(cc);
				}

			} else if (cc.Command is EditPasteCommand) {
				// Paste is greyed out in HandMode, matching copy and cut above.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditPasteCommand(cc);
				}

			} else if (cc.Command is EditPropertiesCommand ||
					cc.Command is EditShapePropertiesCommand) {
				// EditPropertiesCommand and EditShapePropertiesCommand share
				// OnEditPropertiesCommand. Both are marked invisible in HandMode, as is
				// FilePropertiesCommand just below.
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnEditPropertiesCommand(cc);
				}

			} else if (cc.Command is FilePropertiesCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Visible = false;
					return true;
				} else {
					return OnFilePropertiesCommand(cc);
				}

			} else if (cc.Command is EditRedoCommand) {
				// Redo reaches this branch only outside HandMode, because the pre-filter already
				// returns for redo in HandMode. It also reaches it only when the selected shape,
				// if any, did not handle it.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditRedoCommand(cc);
				}

		  // Format Commands
			} else if (cc.Command is FormatLineWidthCommand) {
				// Line width, shadow, inner shadow and light effect format commands are greyed out
				// in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatLineWidthCommand(cc);
				}

			} else if (cc.Command is FormatEnableShadowCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatEnableShadowCommand(cc);
				}

			} else if (cc.Command is FormatEnableInnerShadowCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatEnableInnerShadowCommand(cc);
				}

			} else if (cc.Command is FormatEnableLightEffectCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatEnableLightEffectCommand(cc);
				}

		  // View Commands
			} else if (cc.Command is ViewToggleAutoConnectCommand) {
				// View toggles are greyed out in HandMode. Unlike the zoom commands below, they
				// are not handed to mCropControl.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleAutoConnectCommand(cc);
				}

			} else if (cc.Command is ViewTogglePreviewConditionsCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewTogglePreviewConditionsCommand(cc);
				}

			} else if (cc.Command is ViewToggleShowConditionsCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleShowConditionsCommand(cc);
				}

			} else if (cc.Command is ViewToggleShowAnchorControlsCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleShowAnchorControlsCommand(cc);
				}

			} else if (cc.Command is ViewToggleDrawTrajectoriesCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleDrawTrajectoriesCommand(cc);
				}

			} else if (cc.Command is ViewToggleDrawPageBreaksCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleDrawPageBreaksCommand(cc);
				}

			} else if (cc.Command is ViewToggleFadeOutImageCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleFadeOutImageCommand(cc);
				}

			} else if (cc.Command is ViewToggleShowShapesCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleShowShapesCommand(cc);
				}

			} else if (cc.Command is ViewToggleFillShapesCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewToggleFillShapesCommand(cc);
				}

			} else if (cc.Command is ViewScaleIncreaseCommand) {
				if (mMode == MouseMode.HandMode) {
					// Apart from toggle hand mode, the zoom commands are the only branches
					// redirected to mCropControl in HandMode. Scaling therefore acts on the crop
					// control there and on this view otherwise.
					return mCropControl.OnViewScaleIncreaseCommand(cc);
				} else {
					return OnViewScaleIncreaseCommand(cc);
				}

			} else if (cc.Command is ViewScaleDecreaseCommand) {
				if (mMode == MouseMode.HandMode) {
					return mCropControl.OnViewScaleDecreaseCommand(cc);
				} else {
					return OnViewScaleDecreaseCommand(cc);
				}

			} else if (cc.Command is ViewScaleToFitWidthCommand) {
				if (mMode == MouseMode.HandMode) {
					return mCropControl.OnViewScaleToFitWidthCommand(cc);
				} else {
					return OnViewScaleToFitWidthCommand(cc);
				}

			} else if (cc.Command is ViewScaleToFitHeightCommand) {
				if (mMode == MouseMode.HandMode) {
					return mCropControl.OnViewScaleToFitHeightCommand(cc);
				} else {
					return OnViewScaleToFitHeightCommand(cc);
				}

			} else if (cc.Command is ViewScale100Command) {
				if (mMode == MouseMode.HandMode) {
					// Example: ViewScale100Command in HandMode returns whatever
					// mCropControl.OnViewScale100Command(cc) reports. Outside HandMode it returns
					// this view's OnViewScale100Command result.
					return mCropControl.OnViewScale100Command(cc);
				} else {
					return OnViewScale100Command(cc);
				}

			} else if (cc.Command is ViewScaleSetCommand) {
				if (mMode == MouseMode.HandMode) {
					return mCropControl.OnViewScaleSetCommand(cc);
				} else {
					return OnViewScaleSetCommand(cc);
				}

			// Text Format Commands
			} else if (cc.Command is FormatTextUnformatCommand) {
				// Text format commands are reached only when neither inline editor is visible,
				// because those checks return false earlier. With an editor open, the command is
				// left unhandled by this view. Example: FormatTextBoldCommand outside HandMode,
				// with no editor open and a shape that returns false, ends up in
				// OnFormatTextBoldCommand.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTextUnformatCommand(cc);
				}

			} else if (cc.Command is FormatTextBoldCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTextBoldCommand(cc);
				}

			} else if (cc.Command is FormatTextUnderlineCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTextUnderlineCommand(cc);
				}

			} else if (cc.Command is FormatTextItalicCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTextItalicCommand(cc);
				}

			} else if (cc.Command is FormatTextFontSizeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTextFontSizeCommand(cc);
				}

			} else if (cc.Command is FormatTextFontFamilyCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTextFontFamilyCommand(cc);
				}

		  // Color Commands
			} else if (cc.Command is FormatForeColorCommand) {
				// Fore, back and line colour each have the same five commands: set, select, use
				// default, pick and pick from screen. Transparency sits between the fore and back
				// groups, and all are greyed out in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatForeColorCommand(cc);
				}

			} else if (cc.Command is FormatSelectForeColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatSelectForeColorCommand(cc);
				}

			} else if (cc.Command is FormatUseDefaultForeColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatUseDefaultForeColorCommand(cc);
				}

			} else if (cc.Command is FormatPickForeColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatPickForeColorCommand(cc);
				}

			} else if (cc.Command is FormatPickScreenForeColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatPickScreenForeColorCommand(cc);
				}

			} else if (cc.Command is FormatTransparencyCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatTransparencyCommand(cc);
				}

			} else if (cc.Command is FormatBackColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatBackColorCommand(cc);
				}

			} else if (cc.Command is FormatSelectBackColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatSelectBackColorCommand(cc);
				}

			} else if (cc.Command is FormatUseDefaultBackColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatUseDefaultBackColorCommand(cc);
				}

			} else if (cc.Command is FormatPickBackColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatPickBackColorCommand(cc);
				}

			} else if (cc.Command is FormatPickScreenBackColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatPickScreenBackColorCommand(cc);
				}

			} else if (cc.Command is FormatLineColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatLineColorCommand(cc);
				}

			} else if (cc.Command is FormatSelectLineColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatSelectLineColorCommand(cc);
				}

			} else if (cc.Command is FormatUseDefaultLineColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatUseDefaultLineColorCommand(cc);
				}

			} else if (cc.Command is FormatPickLineColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatPickLineColorCommand(cc);
				}

			} else if (cc.Command is FormatPickScreenLineColorCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatPickScreenLineColorCommand(cc);
				}

			} else if (cc.Command is FormatParagraphAlignLeftCommand) {
				// Paragraph alignment and vertical alignment commands are greyed out in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatParagraphAlignLeftCommand(cc);
				}

			} else if (cc.Command is FormatParagraphAlignRightCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatParagraphAlignRightCommand(cc);
				}

			} else if (cc.Command is FormatParagraphAlignCenterCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatParagraphAlignCenterCommand(cc);
				}

			} else if (cc.Command is FormatVerticalAlignTopCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatVerticalAlignTopCommand(cc);
				}

			} else if (cc.Command is FormatVerticalAlignBottomCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatVerticalAlignBottomCommand(cc);
				}

			} else if (cc.Command is FormatVerticalAlignMiddleCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatVerticalAlignMiddleCommand(cc);
				}

		  // Rotate Commands
			} else if (cc.Command is FormatRotate1ClockwiseCommand) {
				// The rotate commands in both directions, and the reset after them, are greyed out
				// in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotate1ClockwiseCommand(cc);
				}

			} else if (cc.Command is FormatRotate45ClockwiseCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotate45ClockwiseCommand(cc);
				}

			} else if (cc.Command is FormatRotate90ClockwiseCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotate90ClockwiseCommand(cc);
				}

			} else if (cc.Command is FormatRotate1CounterClockwiseCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotate1CounterClockwiseCommand(cc);
				}

			} else if (cc.Command is FormatRotate45CounterClockwiseCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotate45CounterClockwiseCommand(cc);
				}

			} else if (cc.Command is FormatRotate90CounterClockwiseCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotate90CounterClockwiseCommand(cc);
				}

			} else if (cc.Command is FormatRotateResetCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnFormatRotateResetCommand(cc);
				}

		  // Layer Commands
			} else if (cc.Command is EditLayerPropertiesCommand) {
				// Layer properties, add and delete are greyed out in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditLayerPropertiesCommand(cc);
				}

			} else if (cc.Command is EditLayerAddCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditLayerAddCommand(cc);
				}

			} else if (cc.Command is EditLayerDeleteCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditLayerDeleteCommand(cc);
				}

			// Menu Commands (handled in CaptureEditorKit_Menu.cs)
			// these shapes don't have appearance or condition commands
		  // Embedded Shapes Commands
			} else if (cc.Command is EditShapeEmbeddedShapesCommand) {
				// The embedded-shapes command and the shape menu commands after it are greyed out
				// in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditShapeEmbeddedShapesCommand(cc);
				}

			} else if (cc.Command is MenuShapesInCategoryCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnMenuShapesInCategoryCommand(cc);
				}

			} else if (cc.Command is MenuShapeCategoriesCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					// MenuShapeCategoriesCommand is served by OnMenuShapesCategoriesCommand.
					return OnMenuShapesCategoriesCommand(cc);
				}

			} else if (cc.Command is EditNewShapeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditNewShapeCommand(cc);
				}

			// Connector Commands (handled in CaptureEditorKit_Connector.cs)
			} else if (cc.Command is EditConnectorSetStraightTypeCommand) {
				// The connector type commands (straight, curve, right angle) are greyed out in
				// HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditConnectorSetStraightTypeCommand(cc);
				}

			} else if (cc.Command is EditConnectorSetCurveTypeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditConnectorSetCurveTypeCommand(cc);
				}

			} else if (cc.Command is EditConnectorSetRightAngleTypeCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditConnectorSetRightAngleTypeCommand(cc);
				}

			} else if (cc.Command is ViewEnableGridCommand) {
				// The grid commands (enable, show, edit) are greyed out in HandMode.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewEnableGridCommand(cc);
				}

			} else if (cc.Command is ViewShowGridCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewShowGridCommand(cc);
				}

			} else if (cc.Command is ViewEditGridCommand) {
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnViewEditGridCommand(cc);
				}

			} else if (cc.Command is EditApplySelectedGradientCommand) {
				// Applying the selected gradient is the last branch, and it is greyed out in
				// HandMode like most of the chain.
				if (mMode == MouseMode.HandMode) {
					cc.Enabled = false;
					return true;
				} else {
					return OnEditApplySelectedGradientCommand(cc);
				}

			}

			// Reached only by a command type that matched no branch and that the selected shape
			// did not handle. The false result tells the caller this view did not handle it.
			return false;
		}
	}
}
