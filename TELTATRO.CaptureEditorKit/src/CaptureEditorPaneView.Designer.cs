using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.AppKit.NuMenus;
using TELTATRO.AppKit.RichText;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorKit.Commands;
using TELTATRO.CaptureEditorKit.Properties;
using TELTATRO.ControlsKit;
using TELTATRO.ControlsKit.Commands;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MoviePlayerKit.Commands;
using TELTATRO.MovieMaker;
using TELTATRO.SpellCheckKit;
namespace TELTATRO.CaptureEditorKit {
	public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator, IDrawContextRenderable, IVariableSource, IConditionTagProvider, IGradientConsumerView, ITextureConsumerView {

		protected Boolean OnEditToggleCursorContinuityCommand(CommandContext cc) {
			CursorOvalShape shape = SelectedShape as CursorOvalShape;
			if (cc.InUpdate) {
				if (shape == null || shape.ShapeToContinueFrom == null) {
					cc.Enabled = false;
				} else {
					cc.Enabled = true;
					cc.Checked = shape.ContinuesFromLastFrame;
				}
				return true;
			}
			if (shape != null) {
				Operation operation = StartOperation("Toggle Cursor Continuity");
				RunSetShapePropertyOperation(shape, "ContinueFromLastFrame", (!shape.ContinuesFromLastFrame).ToString(), null);
				operation.TryRunWithUI();
			}
			return true;
		}

		protected Boolean OnEditAnimationTrajectoryModeCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = mSelection.CanSetTrajectory;
				cc.Checked = mMode == MouseMode.Trajectory;
				return true;
			}

			if (mMode == MouseMode.Trajectory) {
				CancelModes();
				return true;
			}

			mMode = MouseMode.Trajectory;

			if (mSelection.PrimaryShape != null && mSelection.PrimaryShape.TrajectoryCurve != null) {
				Point endPoint = mSelection.PrimaryShape.TrajectoryCurve.End;
				endPoint = FromShapePoint(endPoint);
				endPoint = PointToScreen(endPoint);
				Cursor.Position = endPoint;
			}
			String coordinates = "";
			mTrajectoryShape.SetSourceAttribute("Coordinates", coordinates);
			mTrajectoryShape.SetSourceAttribute("LineWidth", 2);
			mTrajectoryShape.SetSourceAttribute("LineColor", "orange");
			mTrajectoryShape.SetSourceAttribute("ArrowHeads", "head");
			mTrajectoryShape.Reinit();
			Invalidate();
			SetCursor();
			return true;
		}

		protected Boolean OnEditShapeResetTrajectoryCommand(CommandContext cc) {

			if (cc.InUpdate) {
				Boolean enabled = false;
				if (mSelection.CanSetTrajectory) {
					foreach (Shape shape in mSelection) {
						if (shape.TrajectoryCurve != null) {
							enabled = true;
							break;
						}
					}
				}
				cc.Enabled = enabled;
				return true;
			}

			Operation operation = StartOperation(cc.Command.OperationName);

			foreach (Shape shape in Selection) {
				RunSetShapePropertyOperation(shape, "AnimationCoordinates", null, null);
				RunSetShapePropertyOperation(shape, "AnimationEndX", null, null);
				RunSetShapePropertyOperation(shape, "AnimationEndY", null, null);
			}

			operation.Run();

			return true;
		}


#region Properties & Methods

		public Point GriddifiedAnchorPoint {
			get {
				Point griddifiedAnchorPoint = mAnchorPoint;
				Settings.Grid.Griddify(ref griddifiedAnchorPoint);
				return griddifiedAnchorPoint;
			}
		}

		public Command BackgroundDoubleClickCommand {
			get {
				return mBackgroundDoubleClickCommand;
			}
			set {
				mBackgroundDoubleClickCommand = value;
			}
		}

		public Knobbie HotKnobbie {
			get {
				return mLastKnobbie;
			}
		}

		public Shape HotShape {
			get {
				return mHotShape;
			}
		}

		public Point MovingTranslation {
			get {
				return mMovingTranslation;
			}
		}

		public virtual Boolean WantsMouseMove {
			get {
				if (mMouseIsDown && mMovingAnchoredTip) {
					return true;
				}
				if (mMouseIsDown && mAnchorKnobbie != null) {
					return true;
				}
				if (mMouseIsDown && mMoving) {
					return true;
				}
				return false;
			}
		}

		public Shape GetNodeAt(Point p) {
			p = PointToShape(p);
			return GetNodeAtShapeCoordinate(p);
		}

		public Shape GetNodeAtShapeCoordinate(Point p) {
			Shape hitShape = null;
			if (mMode == MouseMode.ConnectCallout) {
				foreach (Shape shape in mModeShapes) {
					if (shape.Contains(p)) {
						hitShape = shape;
					}
				}
			} else {
				if (Shapes == null) {
					return null;
				}
				hitShape = Shapes.GetNodeAt(p);
			}
			if (hitShape != null && hitShape.IsSelectable == false) {
				hitShape = null;
			}
			return hitShape;
		}

		protected override void OnDoubleClick(EventArgs e) {
			if (ReadOnly) {
				return;
			}
			if (mMode != MouseMode.Select) {
				return;
			}
			base.OnDoubleClick(e);

			Point p = PointToClient(MousePosition);
			Shape hitShape = GetNodeAt(p);

			mPendingInlineTimer.Stop();

			if (hitShape == null)	{	// double-clicked on the background...
				if (mBackgroundDoubleClickCommand != null) {
					CommandRouter.TryInvoke(this, this, mBackgroundDoubleClickCommand);
				}
			} else {
				CommandRouter.TryInvoke(this, this, new EditShapePropertiesCommand());
			}
		}

		public void SetTempShape(Shape shape) {
			mTempBag = new PropertyBag();
			if (mTempShape != null) {
				mTempShapes.Remove(mTempShape);
				mTempShape.Dispose();
			}
			mTempShape = Shape.CreateShape(shape.XmlSource.CloneNode(true));
			mTempShapes.Add(mTempShape);
		}

		public void StartMovingBubbleWithAnchoredTip(Shape shape, Point p) {
			mAnchorPoint = PointToShape(p);
			this.Focus();
			this.Capture = true;
			mAnchorTipControl.DisplayShape(null);
			mTrajectoryModeControl.DisplayShape(null);
			mAnchorShape = shape;
			SetTempShape(mAnchorShape);
			mMouseIsDown = true;
			mMovingAnchoredTip = true;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			Point p = new Point(e.X, e.Y);
			mRubberbandSelecting = false;
			mHotTarget = null;

			if (mMode == MouseMode.Pan) {
				if (e.Button == MouseButtons.Left) {
					mMouseIsDown = true;
					mAnchorPoint = p;
					mAutoScrollAnchorPoint = this.AutoScrollPosition;
					SetCursor();
				}
				return;
			}

			if (ReadOnly) return;

			Point clickedPoint;
			Point griddifiedClickedPoint;
clickedPoint = this.PointToShape(p);
			griddifiedClickedPoint = clickedPoint;
			Settings.Grid.Griddify(ref griddifiedClickedPoint);
Shape selectedShape;
Control childAtPoint;
String shapeName;
Boolean containsNode, controlKeyIsDown;
Selection newSelection;
AnchorIndicator anchorIndicatorFromPoint;
Int32 firstKnobbieIndex, newIndex;

			if (mInlineEditor.Visible) {
				Rectangle inlineEditBounds = mInlineEditor.Bounds;
				if (inlineEditBounds.Contains(p)) {
					return;
				}
			}

			if (mInlineRichTextEditor.Visible) {
				if (mInlineRichTextEditor.Bounds.Contains(p)) {
					return;
				}
			}

			selectedShape = GetNodeAt(p);

			EndEditing();

			this.Focus();

			childAtPoint = GetChildAtPoint(p);
			if (childAtPoint == mAnchorTipControl) {
				if (mAnchorTipControl.Shape != null) {
					StartMovingBubbleWithAnchoredTip(mAnchorTipControl.Shape, p);
					return;
				}
			}

			if (childAtPoint == mTrajectoryModeControl) {
				if (mTrajectoryModeControl.Shape != null) {
					CommandRouter.TryInvoke(this, this, new EditAnimationTrajectoryModeCommand());
					return;
				}
			}

			mMovingAnchoredTip = false;
			if (mMode == MouseMode.ConnectCallout) {
				CancelModes();

				if (mHotShape != null) {
					shapeName = this.SelectedShape.AquireName();
					RunSetShapePropertyOperation(mHotShape, "Target", shapeName, "Connect Rollover Caption");
				}
				return;
			}

			mMouseDownShapePoint = clickedPoint;
			mGriddifiedMouseDownShapePoint = griddifiedClickedPoint;

			if (InNewRectangleMode || mMode == MouseMode.Ellipse || mMode == MouseMode.FixedCursorOval || mMode == MouseMode.Polygon || mMode == MouseMode.Box || mMode == MouseMode.Polyline || mMode == MouseMode.Multiline)
			{
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.AnchoredCallout) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.RolloverCallout) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.BubbleCallout) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.StaticText) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.ExpandingText) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.RowsOfText) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.ColumnsOfText) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.GridOfText) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.ListOfText) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.ImageSwatch) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 22, 22);
				Invalidate();
			}

			else if (mMode == MouseMode.Video) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 48, 48);
				Invalidate();
			}

			else if (mMode == MouseMode.AnimationShapeMovie) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, AnimationShape.DefaultWidth, AnimationShape.DefaultHeight);
				Invalidate();
			}

			else if (mMode == MouseMode.SteeringMap) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.FreeformLine) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.FreehandRectangle) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.FreehandCircle) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.FreehandArrow) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.Highlighter) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.Spotlight) {
				mMouseIsDown = true;
				mNewRectangle = new System.Drawing.Rectangle(griddifiedClickedPoint.X, griddifiedClickedPoint.Y, 10, 10);
				Invalidate();
			}

			else if (mMode == MouseMode.Stamp) {
				mMouseIsDown = true;
				Invalidate();
			}

			else if (InMultiLineSegmentMode) {
				SetLastMouseDownKnobbie(p, selectedShape);
				mMouseIsDown = true;
				Invalidate();
			}

			else if (InSingleLineSegmentMode) {
				SetLastMouseDownKnobbie(p, selectedShape);
				mMouseIsDown = true;
				Invalidate();
			}

			else if (mMode == MouseMode.Circle || mMode == MouseMode.NewArrow || mMode == MouseMode.NewSplitArrow) {
				SetLastMouseDownKnobbie(p, selectedShape);
				mMouseIsDown = true;
				Invalidate();
			}

			else if (mMode == MouseMode.Connector) {
				SetLastMouseDownKnobbie(p, selectedShape);
				mMouseIsDown = true;
				Invalidate();
			}

			else if (mMode == MouseMode.Trajectory) {
				if (selectedShape != this.SelectedShape) {
					return;
				}

				mTrajectoryShape.SetSourceAttribute("Coordinates", "");
				mTrajectoryShape.Reinit();

				Invalidate();

				mAnchorPoint = PointToShape(e.Location);
				mMouseIsDown = true;
			}
				
			else if (selectedShape == null) {

				if (ModifierKeys != Keys.Control) {	//HACK
					SetSelection(new Selection());
				}
				mNewRectangle = Rectangle.Empty;
				mRubberbandSelecting = true;
				mMouseIsDown = true;
			}

			else {
				containsNode = Selection.Contains(selectedShape);
				controlKeyIsDown = (ModifierKeys & Keys.Control) == Keys.Control;
				if (controlKeyIsDown) {
					newSelection = new Selection(Selection);
					if (containsNode) {
						newSelection.Remove(selectedShape);
					} else {
						newSelection.Add(selectedShape);
					}
					SetSelection(newSelection);
					SyncSelection();
				}
				else {
					if (containsNode == false) {
						this.SelectedShape = selectedShape;
					}
					SyncSelection();
				}

				mAnchorKnobbie = selectedShape.GetKnobbieFromPoint(this.mMouseDownShapePoint);
				if (mAnchorKnobbie == null && Settings.ShowAnchorIndicators) {
					anchorIndicatorFromPoint = selectedShape.GetAnchorIndicatorFromPoint(this.PointToShape(p));
					if (anchorIndicatorFromPoint != null) {
						RunToggleAnchorOperation((IAnchorableShape)selectedShape, anchorIndicatorFromPoint.Direction, "Toggle Anchor");
						return;
					}
				}
				if (mAnchorKnobbie != null) {
					if (mAnchorKnobbie.Handle == KnobbieHandle.Waypoint || mAnchorKnobbie.Handle == KnobbieHandle.BezierAnchor) {
						firstKnobbieIndex = selectedShape.Knobbies.IndexOf(mAnchorKnobbie);
						if (firstKnobbieIndex != selectedShape.SelectedKnobbie) {
							selectedShape.SelectedKnobbie = firstKnobbieIndex;
							selectedShape.Invalidate();
						}
					}
				}

				mAnchorPoint = PointToShape(e.Location);
				mMouseIsDown = true;

				if (mAnchorKnobbie == null && selectedShape.SupportsText) {
					mPendingInlineTimer.Start();
				}

				mAnchorShape = null;
				if (mAnchorKnobbie != null) {
					mAnchorShape = selectedShape;

					mTempBag = new PropertyBag();
					mTempShapes = new ShapeCollection(this);
					mTempShapes.OriginalLayers = mCollections;
					mTempShapes.VariableFormatter = Shapes.VariableFormatter;
					mTempShapes.EditMode = true;
					mTempShape = Shape.CreateShape(selectedShape.XmlSource.CloneNode(true));
					mTempShapes.Add(mTempShape);

					mTempShape.UpdateOutgoingConnectors();
					mTempShape.Route();

					if (mAnchorKnobbie.Handle == KnobbieHandle.Centerpoint) {
						mNewKnobbie = mTempShape.AddKnobbie(mAnchorKnobbie, clickedPoint.X, clickedPoint.Y);
						mTempShape.Route();
					} else if (mAnchorKnobbie.Handle == KnobbieHandle.BezierRay) {
						newIndex = mAnchorShape.InsertKnobbies.IndexOf(mAnchorKnobbie);
						if (mAnchorKnobbie.SourceIndex != -1) {
							newIndex = mAnchorKnobbie.SourceIndex;
						}
						mNewKnobbieIndex = newIndex + 1;
						if (mAnchorKnobbie.InsertIndex != -1) {
							mNewKnobbieIndex = mAnchorKnobbie.InsertIndex;
						}
						mTempBag = new PropertyBag();
						mTempShape.InsertKnobbie(mTempBag, mNewKnobbieIndex, clickedPoint.X, clickedPoint.Y);
						mTempShape.ReadBag(mTempBag);
						mTempShape.UpdateOutgoingConnectors();
						mTempShape.Route();
					}
				}
				base.OnMouseDown(e);
			}
		}

		protected override void OnMouseEnter(EventArgs e) {
			if (ReadOnly) return;

			if (!Enabled) {
				return;
			}
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e) {
			if (ReadOnly) return;

			if (!Enabled) {
				return;
			}
			if (mHotShape != null) {
				mHotShape.Invalidate();
				mHotShape = null;
				mLastKnobbie = null;
			}
			base.OnMouseLeave(e);
		}

#endregion
}}
