// 017 means the shape selection wherever it says Selection; 029's palette Selection is imported beside it.
global using Selection = TELTATRO.MoviePlayerKit.Selection;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.CaptureEditorKit {

	/// <summary>
	/// The mouse modes of the capture editor pane. The mode commands enter the modes of the first
	/// group; the other pieces of the pane (and the movie editor in 001) test the same modes under
	/// the names given in the second group. The names of the last group are tested but no command
	/// enters them.
	/// </summary>
	public enum MouseMode {
		None, Select, Hand, Crop, Trajectory, SelectForObjectProps,
		NewBubble, NewAnnotation, NewLoop, NewArrow, NewSplitArrow, NewChoice, NewRollover,
		NewInputHintCaption, NewInputSuccessCaption, NewInputFailureCaption, NewInputBox, NewTypingBox,
		NewCursor, NewAnimation, NewOval, NewQuadrilateral, NewXagon, NewTriangle, NewArrowBox, NewCloud,
		NewStar, NewPolygon, NewPolyline, NewPolylineCurved, NewPolylineWithSymbol, NewPolylineWithDashPattern,
		NewPolylineZigZag, NewPolylineWave, NewPolylineSpiral, NewPolylineRightAngle, NewLine,
		NewRectangle, NewRectangleWithText, NewBlurred, NewBlurredInside, NewShaded, NewGrayScaled, NewZoomed,

		// Select: align, rotate and cursor pieces
		Standard = Select, Selection = Select, PointerTool = Select,
		// Hand: the space bar's scrolling, cursor and paste pieces, OnMouseDown and OnMouseUp, the movie editor
		HandScroll = Hand, HandTool = Hand, Pan = Hand, HandDrag = Hand, Screenshot = Hand,
		// Crop: OnCommand's gating
		HandMode = Crop,
		// Trajectory: cursor piece
		AnimationTrajectory = Trajectory,
		// picking a rollover caption: OnMouseDown and painting
		ConnectCallout = SelectForObjectProps, Preview = SelectForObjectProps,
		// new shapes: OnMouseUp, OnMouseDown, painting and the cursor piece
		Bubble = NewBubble, NewTextBubble = NewBubble, Annotation = NewAnnotation, Loop = NewLoop,
		Arrow = NewArrow, SplitArrow = NewSplitArrow, Button = NewChoice, NewButton = NewChoice,
		RolloverCaption = NewRollover, NewRolloverCaption = NewRollover, InputHint = NewInputHintCaption,
		InputSuccess = NewInputSuccessCaption, InputFailure = NewInputFailureCaption, TextBox = NewInputBox,
		TypingBox = NewTypingBox, NewInputTypingBox = NewTypingBox, Cursor = NewCursor,
		Cursor_Animation = NewAnimation, Animation = NewAnimation, AnimationShapeMovie = NewAnimation,
		Oval = NewOval, Ellipse = NewOval, Quadrilateral = NewQuadrilateral, Xagon = NewXagon, NewSeptagon = NewXagon,
		Triangle = NewTriangle, Rhombus = NewArrowBox, Cloud = NewCloud, Star = NewStar, Polygon = NewPolygon,
		NewPolylineWithSymbols = NewPolylineWithSymbol, NewPolylineDashed = NewPolylineWithDashPattern,
		Rectangle = NewRectangle, Text = NewRectangleWithText, Blur = NewBlurred, BlurInside = NewBlurredInside,
		Shade = NewShaded, GrayScale = NewGrayScaled, Zoom = NewZoomed,

		Action = 1000, ActionGoalShape, ActionTargetShape, AddImage, AnchoredCallout, AppearanceEventTargetShape,
		BSpline, Box, BubbleCallout, Capture, CaptureController, Checkbox, Circle, Clock, ColumnsOfText, Connector,
		Copy, Doodling, EditBox, EllipsePathStart, EraseExcludingTransparentPixels, ExpandingText,
		FillIncludingTransparentPixels, FixedCursorOval, FreeformLine, Freehand, FreehandArrow, FreehandCircle,
		FreehandRectangle, GenerateAppearanceEvents, GridOfText, Highlighter, Image, ImageSwatch, Line,
		LinePathAnchor, LinePathCorner, LinePathStart, ListOfText, Multiline, NewArc, NewDropshadowRectangle,
		NewFilledRectangle, NewFlagRectangle, NewGradientRectangle, NewHighlighterBlue, NewHighlighterYellow,
		NewTrajectory, Paste, Polyline, QuestionImage, QuestionText, Radiobutton, RectanglePathStart,
		RolloverCallout, RowsOfText, Scribble, Spotlight, Stamp, Stamp1PathStart, Stamp2PathStart,
		StampPathAnchor, StampPathCorner, StampPathStart, StaticText, SteeringMap, TimeLimit, Type, Video
	}

	/// <summary>
	/// How the pane scales the picture: Custom keeps the zoom the user set; the fit modes (set by
	/// the View commands) are the ones OnLayout computes as Shrinking (width) and Cropping (height).
	/// </summary>
	public enum ScaleMode {
		Custom, ScaleToFitWidth, ScaleToFitHeight,
		Shrinking = ScaleToFitWidth, Cropping = ScaleToFitHeight
	}

	// The mode pieces the other files name: the core of SetSelection and the mouse moves.
	public partial class CaptureEditorPaneView {

		private Selection mRubberbandBaseSelection;

		/// <summary>The new-shape modes drawn by dragging out a rectangle.</summary>
		public bool InNewRectangleMode {
			get {
				switch (mMode) {
					case MouseMode.NewRectangle: case MouseMode.NewRectangleWithText: case MouseMode.NewBubble:
					case MouseMode.NewAnnotation: case MouseMode.NewLoop: case MouseMode.NewChoice: case MouseMode.NewRollover:
					case MouseMode.NewInputHintCaption: case MouseMode.NewInputSuccessCaption: case MouseMode.NewInputFailureCaption:
					case MouseMode.NewInputBox: case MouseMode.NewTypingBox: case MouseMode.NewCursor: case MouseMode.NewQuadrilateral:
					case MouseMode.NewXagon: case MouseMode.NewTriangle: case MouseMode.NewArrowBox: case MouseMode.NewCloud:
					case MouseMode.NewStar: case MouseMode.NewBlurred: case MouseMode.NewBlurredInside: case MouseMode.NewShaded:
					case MouseMode.NewGrayScaled: case MouseMode.NewZoomed:
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Stores the selection (null clears it), shows the anchor-tip and trajectory handles of
		/// its primary shape and lets the panes and tool strips follow.
		/// </summary>
		public void SetSelection(Selection sel) {
			// A copy declared on the old selection takes its data before the selection moves on.
			BroadcastWillChange();
			mSelection = sel ?? new Selection();
			mAnchorTipControl.DisplayShape(mSelection.PrimaryShape);
			mTrajectoryModeControl.DisplayShape(mSelection.PrimaryShape);
			Invalidate();
			CommandRouter.UpdateUI(this);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			Point p = e.Location;

			if (mMode == MouseMode.Hand) {
				// Panning: the view follows the mouse from where the button went down.
				if (mMouseIsDown) {
					AutoScrollPosition = new Point(-mAutoScrollAnchorPoint.X - (p.X - mAnchorPoint.X), -mAutoScrollAnchorPoint.Y - (p.Y - mAnchorPoint.Y));
				}
				return;
			}
			if (ReadOnly || !Enabled) {
				return;
			}

			Point point = PointToShape(p);
			Point gridPoint = point;
			Settings.Grid.Griddify(ref gridPoint);
			mMovingKnobbie = point;

			if (!mMouseIsDown) {
				SetLast(p, GetNodeAt(p));
				if (mNewPoints.Count > 0) {
					Invalidate();
				}
				return;
			}
			if (!ClientRectangle.Contains(p)) {
				KeepMouseInBounds(p);
			}

			if (mMode == MouseMode.Trajectory) {
				string coordinates = mTrajectoryShape.GetSourceAttributeString("Coordinates", "");
				mTrajectoryShape.SetSourceAttribute("Coordinates", (coordinates.Length > 0 ? coordinates + "," : "") + point.X + "," + point.Y);
				mTrajectoryShape.Reinit();
				Invalidate();
			} else if (InNewRectangleMode || mMode == MouseMode.NewOval) {
				mNewRectangle = Rectangle.FromLTRB(Math.Min(mGriddifiedMouseDownShapePoint.X, gridPoint.X), Math.Min(mGriddifiedMouseDownShapePoint.Y, gridPoint.Y),
					Math.Max(mGriddifiedMouseDownShapePoint.X, gridPoint.X), Math.Max(mGriddifiedMouseDownShapePoint.Y, gridPoint.Y));
				ShowCoordinates(mNewRectangle.Width + " x " + mNewRectangle.Height);
				Invalidate();
			} else if (mMode == MouseMode.NewAnimation) {
				mNewRectangle.Location = gridPoint;
				Invalidate();
			} else if (mMode != MouseMode.Select) {
				// The line modes follow the mouse with their rubber line and auto-connect target.
				SetLast(p, GetNodeAt(p));
				Invalidate();
			} else if (mRubberbandSelecting) {
				if (mRubberbandBaseSelection == null || mNewRectangle.IsEmpty) {
					mRubberbandBaseSelection = mSelection.Duplicate();
				}
				mNewRectangle = Rectangle.FromLTRB(Math.Min(mMouseDownShapePoint.X, point.X), Math.Min(mMouseDownShapePoint.Y, point.Y),
					Math.Max(mMouseDownShapePoint.X, point.X) + 1, Math.Max(mMouseDownShapePoint.Y, point.Y) + 1);
				Selection sel = new Selection(mRubberbandBaseSelection);
				foreach (Shape shape in Shapes) {
					if (shape.IsSelectable && mNewRectangle.Contains(Rectangle.Round(shape.DefiningRectangle))) {
						sel.Add(shape);
					}
				}
				if (!SameShapes(sel, mSelection)) {
					SetSelection(sel);
				}
				Invalidate();
			} else if (mMovingAnchoredTip) {
				// The bubble moves while its tip stays where it is.
				mTempBag = new PropertyBag();
				int dx = point.X - mAnchorPoint.X, dy = point.Y - mAnchorPoint.Y;
				mAnchorShape.Reshape(mTempBag, dx, dy, 0, 0);
				BubbleShape bubble = mAnchorShape as BubbleShape;
				if (bubble != null) {
					mTempBag["attribute", "TipX"] = ((int)Math.Round(bubble.Tip.X)).ToString();
					mTempBag["attribute", "TipY"] = ((int)Math.Round(bubble.Tip.Y)).ToString();
				}
				mTempShape.ReadBag(mTempBag);
				Invalidate();
			} else if (mAnchorKnobbie != null && mAnchorShape != null) {
				DragKnobbie(gridPoint);
				SetLast(p, GetNodeAt(p));
				Invalidate();
			} else if (!mSelection.IsEmpty && mSelection.CanChangeRectangle) {
				Point anchor = GriddifiedAnchorPoint;
				Point translation = new Point(gridPoint.X - anchor.X, gridPoint.Y - anchor.Y);
				// A press that moves less than 3 pixels is still a click.
				if (mMoving || Math.Abs(point.X - mAnchorPoint.X) > 2 || Math.Abs(point.Y - mAnchorPoint.Y) > 2) {
					mPendingInlineTimer.Stop();
					mMoving = true;
					mMovingTranslation = translation;
					ShowCoordinates(translation.X + ", " + translation.Y);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Puts into mTempBag the attributes the dragged handle gives the shape, and shows them on
		/// the temporary copy.
		/// </summary>
		private void DragKnobbie(Point point) {
			mTempBag = new PropertyBag();
			int dx = point.X - GriddifiedAnchorPoint.X, dy = point.Y - GriddifiedAnchorPoint.Y;
			switch (mAnchorKnobbie.Handle) {
				case KnobbieHandle.NorthWest: mAnchorShape.Reshape(mTempBag, dx, dy, -dx, -dy); break;
				case KnobbieHandle.North: mAnchorShape.Reshape(mTempBag, 0, dy, 0, -dy); break;
				case KnobbieHandle.NorthEast: mAnchorShape.Reshape(mTempBag, 0, dy, dx, -dy); break;
				case KnobbieHandle.East: mAnchorShape.Reshape(mTempBag, 0, 0, dx, 0); break;
				case KnobbieHandle.SouthEast: mAnchorShape.Reshape(mTempBag, 0, 0, dx, dy); break;
				case KnobbieHandle.South: mAnchorShape.Reshape(mTempBag, 0, 0, 0, dy); break;
				case KnobbieHandle.SouthWest: mAnchorShape.Reshape(mTempBag, dx, 0, -dx, dy); break;
				case KnobbieHandle.West: mAnchorShape.Reshape(mTempBag, dx, 0, -dx, 0); break;
				case KnobbieHandle.Tip:
					mTempBag["attribute", "TipX"] = point.X.ToString();
					mTempBag["attribute", "TipY"] = point.Y.ToString();
					break;
				case KnobbieHandle.Waypoint: case KnobbieHandle.BezierAnchor: case KnobbieHandle.Centerpoint: case KnobbieHandle.BezierRay: {
					// A point added at the press (centre point or bezier ray) lives on the temporary
					// copy only; an existing point is moved from the shape's own points.
					bool added = mAnchorKnobbie.Handle == KnobbieHandle.Centerpoint || mAnchorKnobbie.Handle == KnobbieHandle.BezierRay;
					PolygonShape source = (added ? mTempShape : mAnchorShape) as PolygonShape;
					int index = !added ? mAnchorKnobbie.SourceIndex : mAnchorKnobbie.Handle == KnobbieHandle.BezierRay ? mNewKnobbieIndex : mNewKnobbie == null ? -1 : mNewKnobbie.SourceIndex;
					if (source == null || index < 0 || index >= source.Points.Count) {
						return;
					}
					List<string> coordinates = new List<string>();
					for (int i = 0; i < source.Points.Count; i++) {
						PointF q = i == index ? point : source.Points[i];
						coordinates.Add(((int)Math.Round(q.X)).ToString());
						coordinates.Add(((int)Math.Round(q.Y)).ToString());
					}
					mTempBag["attribute", "Coordinates"] = string.Join(",", coordinates.ToArray());
					break;
				}
				default:
					return;
			}
			mTempShape.ReadBag(mTempBag);
			mTempShape.UpdateOutgoingConnectors();
			mTempShape.Route();
		}

		private static bool SameShapes(Selection a, Selection b) {
			if (a.Count != b.Count) {
				return false;
			}
			foreach (Shape shape in a) {
				if (!b.Contains(shape)) {
					return false;
				}
			}
			return true;
		}
	}
}
