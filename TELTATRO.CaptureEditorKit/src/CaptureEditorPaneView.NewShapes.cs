/*
 * Drives the editor pane's shape-creation tools and the mouse feedback around them. Menu and
 * toolbar command handlers switch the pane into a creation mode through CancelModes, and some
 * record the last chosen tool in the Registry so that grouped tools can reuse it. While the mouse
 * moves, SetLast and SetLastMouseDownKnobbie track the shape, knobbie and connector target under
 * the cursor. When a new line, split arrow or input hint is finished, the helpers here read the
 * collected points (mNewPoints) and those tracked fields to write attributes into the new shape's
 * XML node, such as line style, tip position and connector targets. The drop-node timer handlers
 * and the drop-look methods toggle and clear the highlight on a shape that is a drop candidate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CapturePaletteViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CaptureEditorKit
{
    public partial class CaptureEditorPaneView : PaneView, IShapeView, IDialogService, ISpellCheckable, IFindAndReplaceable, ICaptureEditorView, IEditorClosedEventSink
    {
        /// <summary>
        /// Called on mouse movement with the shape under point p (or null). It updates, in order,
        /// the knobbie under the cursor, the hot shape, the tooltip and the auto-connect hot
        /// target. Each object is repainted only when it changes, and both the old and the new one
        /// are invalidated so the previous highlight is erased.
        /// </summary>
        protected void SetLast(Point p, Shape node)
        {
            // Stays null when there is no shape, so moving off every shape clears the tracked
            // knobbie.
            Knobbie knobbie = null;
            if (node != null)
            {
                knobbie = node.GetKnobbieFromPoint(PointToShape(p));
            }
            if (knobbie != mLastKnobbie)
            {
                if (mLastKnobbie != null)
                {
                    mLastKnobbie.Invalidate(this);
                }
                mLastKnobbie = knobbie;
                if (mLastKnobbie != null)
                {
                    mLastKnobbie.Invalidate(this);
                }
                // The cursor is refreshed only when the knobbie changes, because the cursor shape
                // depends on whether a knobbie is under the mouse.
                SetCursor();
            }
            if (node != mHotShape)
            {
                if (mHotShape != null)
                {
                    mHotShape.Invalidate();
                }
                mHotShape = node;
                if (mHotShape != null)
                {
                    mHotShape.Invalidate();
                }
            }
            // Anchor indicators are looked up only when the setting is on and the shape is part of
            // the current selection.
            AnchorIndicator indicator = null;
            if (Settings.ShowAnchorIndicators && node != null && mSelection.Contains(node))
            {
                indicator = node.GetAnchorIndicatorFromPoint(PointToShape(p));
            }
            // Tooltip priority: an anchor indicator wins unless a knobbie is also at the point;
            // otherwise the hot shape's computed tip; otherwise the tip is cleared. HotShape
            // already reflects the mHotShape assignment above.
            if (indicator != null && node.GetKnobbieFromPoint(PointToShape(p)) == null)
            {
                SetToolTip(indicator.ToolTipText);
            }
            else if (HotShape != null)
            {
                SetToolTip(ComputeToolTip());
            }
            else
            {
                SetToolTip(null);
            }
            // With C# precedence the && terms group first, so this holds either while dragging
            // from a knobbie of a shape that can be a connector source, or whenever InLineLikeMode
            // is true.
            if (mMouseIsDown && mAnchorKnobbie != null && mAnchorShape != null && mAnchorShape.IsConnectorSourceCandidate || InLineLikeMode)
            {
                // Holding any modifier key turns auto-connect targeting off for this move.
                if (SupportsConnectors && Settings.AutoConnect && ModifierKeys == Keys.None)
                {
                    if (node != mHotTarget)
                    {
                        // A null node clears the target, but moving over a shape that cannot be a
                        // connector target leaves the previous target as it is.
                        if ((node == null || node.IsConnectorTargetCandidate))
                        {
                            mHotTarget = node;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the knobbie under the press only while no points have been collected yet. Later
        /// clicks of a multi-click line therefore keep the knobbie from the first press, which
        /// AutoConnectNewPolyline uses for the tail end.
        /// </summary>
        protected void SetLastMouseDownKnobbie(Point p, Shape node)
        {
            if (mNewPoints.Count == 0)
            {
                mMouseDownKnobbie = null;
                if (node != null)
                {
                    mMouseDownKnobbie = node.GetKnobbieFromPoint(PointToShape(p));
                }
            }
        }
        /// <summary>
        /// Writes TipX and TipY on the new hint node so its tip points at an input box. It uses the
        /// given shape, or else the first InputBoxShape in Shapes. The tip sits 10 pixels outside
        /// the box, on the side that faces the new rectangle.
        /// </summary>
        protected void ComputeInputBoxHintTip(XmlNode node, Rectangle newRectangle, Shape shape)
        {
            Shape target = shape;
            if (shape == null)
            {
                foreach (Shape sh in Shapes)
                {
                    if (sh is InputBoxShape)
                    {
                        target = sh;
                        break;
                    }
                }
            }
            // This default rectangle is read only when a target exists, and then it is always
            // replaced, so it never reaches the output.
            Rectangle targetRect = new Rectangle(0, 0, 100, 100);
            if (target != null)
            {
                targetRect = target.DefiningRectangle.ToRectangle();
            }
            int tipx = 0;
            int tipy = 0;
            if (target != null)
            {
                // The sides are tested in order below, above, then left, and right is the
                // fallback. For example, target (50,50,100,40) has bottom 90; a new rectangle with
                // top 120 takes the first branch, giving tip (50+50, 90+10) = (100,100). An
                // overlapping rectangle also falls through to the right side.
                if (newRectangle.Top > targetRect.Bottom)
                {
                    tipx = targetRect.Left + targetRect.Width / 2;
                    tipy = targetRect.Bottom + 10;
                }
                else if (newRectangle.Bottom < targetRect.Top)
                {
                    tipx = targetRect.Left + targetRect.Width / 2;
                    tipy = targetRect.Top - 10;
                }
                else if (newRectangle.Right < targetRect.Left)
                {
                    tipx = targetRect.Left - 10;
                    tipy = targetRect.Top + targetRect.Height / 2;
                }
                else
                {
                    tipx = targetRect.Right + 10;
                    tipy = targetRect.Top + targetRect.Height / 2;
                }
            }
            else
            {
                // With no input box, the tip goes two thirds of the way across and 30 pixels below
                // the new rectangle; for X=10 and Width=90 that is (10+60, Bottom+30).
                tipx = (int)(newRectangle.X + newRectangle.Width / 3.0 * 2.0);
                tipy = newRectangle.Bottom + 30;
            }
            node.SetAttribute("TipX", tipx);
            node.SetAttribute("TipY", tipy);
        }
        /// <summary>
        /// Auto-scrolls by 20 pixels on each axis whose edge the mouse point is at or beyond,
        /// letting a drag reach content outside the view.
        /// </summary>
        protected void KeepMouseInBounds(Point mousePoint)
        {
            // A point that already caused a scroll is ignored, so repeated events at the same spot
            // do not keep scrolling.
            if (mousePoint == mLastMouseOutOfBoundsPoint) return;

            bool holdOn = false;
            // AutoScrollPosition reads back as negative offsets but is set with positive ones, so
            // the signs are flipped here. For example, a read of (0,-100) becomes (0,100), and a
            // mouse below the view makes it (0,120).
            Point newScrollPos = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            // The delta is negative, so "-=" moves toward the bottom or right and "+=" toward the
            // top or left.
            int kAutoScrollDelta = -20;

            if (mousePoint.Y >= ClientRectangle.Height)
            {
                holdOn = true;
                newScrollPos.Y -= kAutoScrollDelta;
            }
            else if (mousePoint.Y <= 0)
            {
                holdOn = true;
                newScrollPos.Y += kAutoScrollDelta;
            }

            if (mousePoint.X >= ClientRectangle.Width)
            {
                holdOn = true;
                newScrollPos.X -= kAutoScrollDelta;
            }
            else if (mousePoint.X <= 0)
            {
                holdOn = true;
                newScrollPos.X += kAutoScrollDelta;
            }

            if (holdOn)
            {
                // Only when an edge was hit is the scroll applied and the point remembered for the
                // duplicate check above.
                AutoScrollPosition = newScrollPos;
                mLastMouseOutOfBoundsPoint = mousePoint;
            }
        }
        /// <summary>
        /// Returns the shape a line being drawn would connect to at its end, or null when
        /// connectors or auto-connect are off or no point has been collected. A knobbie under the
        /// mouse takes precedence: its center is used instead of the last mouse-up point.
        /// </summary>
        protected Shape PendingAutoConnectTarget()
        {
            if (!SupportsConnectors) return null;
            if (!Settings.AutoConnect) return null;
            if (mNewPoints.Count == 0) return null;

            Point p = mLastMouseUpPoint;
            if (mLastKnobbie != null)
            {
                p = mLastKnobbie.Bounds.GetCenter();
            }
            return GetNodeAtShapeCoordinate(p);
        }
        /// <summary>
        /// Sets style attributes on a new line node from the current creation mode. The LineType
        /// chain and the symbol/dash chain are separate, but since mMode holds one value, at most
        /// one attribute group is written. Plain NewPolyline and other modes write nothing.
        /// </summary>
        protected void InitNewLineShape(XmlNode node)
        {
            if (mMode == MouseMode.NewPolylineCurved)
            {
                node.SetAttribute("LineType", "Curve");
            }
            else if (mMode == MouseMode.NewPolylineRightAngle)
            {
                node.SetAttribute("LineType", "Right-Angle");
            }
            if (mMode == MouseMode.NewPolylineWithSymbol)
            {
                node.SetAttribute("LineSymbol", "Star");
                node.SetAttribute("BackgroundColor", "Yellow");
                node.SetAttribute("BackgroundType", "Solid");
            }
            else if (mMode == MouseMode.NewPolylineWave)
            {
                node.SetAttribute("LineSymbol", "Wave");
                node.SetAttribute("LineSymbolWidth", "80");
                node.SetAttribute("LineSymbolHeight", "20");
            }
            else if (mMode == MouseMode.NewPolylineZigZag)
            {
                node.SetAttribute("LineSymbol", "ZigZag");
            }
            else if (mMode == MouseMode.NewPolylineSpiral)
            {
                node.SetAttribute("LineSymbol", "Spiral");
            }
            else if (mMode == MouseMode.NewPolylineWithDashPattern)
            {
                node.SetAttribute("LineDashPattern", "5 10");
            }
        }
        /// <summary>
        /// Writes the head and tail connector targets for a just-finished polyline and then builds
        /// a PolylinePolygonShape on the node so the connectors are updated. mNewPoints must hold
        /// at least one point, because both ends are read by index.
        /// </summary>
        protected void AutoConnectNewPolyline(XmlNode node)
        {
            if (!SupportsConnectors) return;
            if (!Settings.AutoConnect) return;

            Point firstPoint, lastPoint;

            firstPoint = mNewPoints[0];
            lastPoint = mNewPoints[mNewPoints.Count - 1];

            // Knobbie centers replace the raw end points, so a line started or ended on a knobbie
            // attaches to that knobbie's target point.
            if (mMouseDownKnobbie != null)
            {
                firstPoint = mMouseDownKnobbie.Bounds.GetCenter();
            }
            if (mLastKnobbie != null)
            {
                lastPoint = mLastKnobbie.Bounds.GetCenter();
            }

            Shape tail = GetNodeAtShapeCoordinate(firstPoint);
            Shape head = GetNodeAtShapeCoordinate(lastPoint);

            // A target is written only for shapes that accept connectors. The target point is
            // stored only when the end was on a knobbie; otherwise just the shape name is saved.
            if (tail != null && tail.IsConnectorTargetCandidate)
            {
                node.SetAttribute("TailTarget", tail.AquireName());
                if (mMouseDownKnobbie != null)
                {
                    node.SetAttribute("TailTargetPoint", mMouseDownKnobbie.TargetPoint);
                }
            }
            if (head != null && head.IsConnectorTargetCandidate)
            {
                node.SetAttribute("HeadTarget", head.AquireName());
                if (mLastKnobbie != null)
                {
                    node.SetAttribute("HeadTargetPoint", mLastKnobbie.TargetPoint);
                }
            }

            // The temporary shape exists only to run Init and UpdateOutgoingConnectors against the
            // current Shapes collection. Shapes is assigned before Init.
            PolylinePolygonShape sh = new PolylinePolygonShape(node);
            sh.Shapes = Shapes;
            sh.Init();
            sh.UpdateOutgoingConnectors();
        }
        /// <summary>
        /// Connects a new split arrow's Head and Tail child nodes to the shapes under the first and
        /// last collected points. The shape at the first point is written as the Tail child's
        /// Target, and the shape at the last point as the Head child's Target. Each side is skipped
        /// if its child node or a suitable shape is missing.
        /// </summary>
        protected void AutoConnectNewSplitArrow(XmlNode node)
        {
            if (!SupportsConnectors) return;
            if (!Settings.AutoConnect) return;

			XmlNode head = node.LookupChild("Head");
			XmlNode tail = node.LookupChild("Tail");

            // GetNodeAt is used here on the raw points, unlike the shape-coordinate lookup in
            // AutoConnectNewPolyline. At least one point is required.
            Shape headShape = GetNodeAt(mNewPoints[0]);
            Shape tailShape = GetNodeAt(mNewPoints[mNewPoints.Count - 1]);

            if (headShape != null && headShape.IsConnectorTargetCandidate && tail != null)
            {
                tail.SetAttribute("Target", headShape.AquireName());
            }
            if (tailShape != null && tailShape.IsConnectorTargetCandidate && head != null)
            {
                head.SetAttribute("Target", tailShape.AquireName());
            }
            SplitArrowShape sh = new SplitArrowShape(node);
            sh.Shapes = Shapes;
            sh.Init();
            sh.UpdateOutgoingConnectors();
        }
        /// <summary>
        /// Timer tick while a shape is the drop candidate. The alternate hot state flips only when
        /// no selection is being dragged, and the drop node is told about each tick either way.
        /// </summary>
        protected void OnDropNodeTimer(object sender, EventArgs e)
        {
            if (mDropNode != null)
            {
                if (mDraggedSelection == null)
                {
                    mAltHotState = !mAltHotState;
                }
                mDropNode.OnDropNodeTimerChange();
            }
        }
        /// <summary>
        /// Stops and disposes the drop timer, if one exists, before the node loses drop status, so
        /// no tick arrives after the look is reset. node must not be null.
        /// </summary>
        protected void ResetDropLook(Shape node)
        {
            if (mDropNodeTimer != null)
            {
                mDropNodeTimer.Stop();
                mDropNodeTimer.Dispose();
                mDropNodeTimer = null;
            }
            node.OnLostDropNodeStatus();
        }
        protected void SetDropLook(Shape node)
        {
            node.OnGotDropNodeStatus();
        }
        #region COMMANDS    
        /// <summary>
        /// Returns the pane to Select mode and clears all in-progress creation, move and crop
        /// state. Every creation command calls this first, so a half-finished shape is discarded
        /// when switching tools.
        /// </summary>
        protected void CancelModes()
        {
            // Captured before mMode is overwritten, because leaving Crop needs extra restoring
            // below.
            MouseMode oldMouseMode = mMode;
            mModeShapes = null;
            mMode = MouseMode.Select;
            mMoving = false;
            mNewRectangle = new Rectangle(0, 0, 0, 0);
            mNewPoints = new List<Point>();
            mAnchorKnobbie = null;
            mMovingTranslation = Point.Empty;
            mCropControl.Visible = false;
            mMouseIsDown = false;
            // Leaving Crop recomputes the drawing size and puts back the scroll position saved in
            // mLastAutoScrollPosition.
            if (oldMouseMode == MouseMode.Crop)
            {
                ComputeDrawingSize(true);
                AutoScrollPosition = mLastAutoScrollPosition;
            }
            SetCursor();
            Invalidate();
            // Refreshes command UI state so Checked marks follow the new mode.
            CommandRouter.UpdateUI(this);
        }
        /// <summary>
        /// All creation handlers share one two-phase pattern. During the update pass they only
        /// report Enabled and Checked (checked while the pane is in that mode). When run, they call
        /// CancelModes before setting mMode, because CancelModes resets mMode to Select, and then
        /// refresh the cursor for the new mode.
        /// </summary>
        protected bool OnEditNewBubbleCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewBubble;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewBubble;
            SetCursor();
            return true;
        }
        protected bool OnEditNewAnnotationCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewAnnotation;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewAnnotation;
            SetCursor();
            return true;
        }
        protected bool OnEditNewLoopCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewLoop;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewLoop;
            SetCursor();
            return true;
        }
        protected bool OnEditNewArrowCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewArrow;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewArrow;
            SetCursor();
            return true;
        }
        protected bool OnEditNewSplitArrowCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewSplitArrow;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewSplitArrow;
            SetCursor();
            return true;
        }
        protected bool OnEditNewButtonCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewChoice;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewChoice;
            SetCursor();
            return true;
        }
        protected bool OnEditNewRolloverCaptionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewRollover;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewRollover;
            SetCursor();
            return true;
        }
        protected bool OnEditNewInputHintCaptionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewInputHintCaption;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewInputHintCaption;
            SetCursor();
            return true;
        }
        protected bool OnEditNewInputSuccessCaptionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewInputSuccessCaption;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewInputSuccessCaption;
            SetCursor();
            return true;
        }
        protected bool OnEditNewInputFailureCaptionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewInputFailureCaption;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewInputFailureCaption;
            SetCursor();
            return true;
        }
        protected bool OnEditNewInputBoxCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewInputBox;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewInputBox;
            SetCursor();
            return true;
        }
        protected bool OnEditNewTypingBoxCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewTypingBox;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewTypingBox;
            SetCursor();
            return true;
        }
        protected bool OnEditNewCursorCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewCursor;
                return true;
            }
            // Stores this command's type name under NewBasicCommand, so OnEditNewBasicCommand can
            // later re-create the last chosen basic tool. The write happens before the mode switch
            // on each run.
            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewCursor;
            SetCursor();
            return true;
        }
        protected bool OnEditNewAnimationCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewAnimation;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewAnimation;
            SetCursor();
            return true;
        }
        /// <summary>
        /// Like the other basic tools, the oval tool records itself under NewBasicCommand on each
        /// run.
        /// </summary>
        protected bool OnEditNewOvalCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewOval;
                return true;
            }
            
            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewOval;
            SetCursor();
            return true;
        }
        protected bool OnEditNewQuadrilateralCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewQuadrilateral;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewQuadrilateral;
            SetCursor();
            return true;
        }
        protected bool OnEditNewXagonCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewXagon;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewXagon;
            SetCursor();
            return true;
        }
        protected bool OnEditNewTriangleCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewTriangle;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewTriangle;
            SetCursor();
            return true;
        }
        protected bool OnEditNewArrowBoxCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewArrowBox;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewArrowBox;
            SetCursor();
            return true;
        }
        protected bool OnEditNewCloudCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewCloud;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewCloud;
            SetCursor();
            return true;
        }
        protected bool OnEditNewStarCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewStar;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewStar;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolygonCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolygon;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolygon;
            SetCursor();
            return true;
        }
        /// <summary>
        /// The polyline variants below differ only in the mode they set. InitNewLineShape maps that
        /// mode to LineType, LineSymbol or dash attributes when the line is created.
        /// </summary>
        protected bool OnEditNewPolylineCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolyline;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolyline;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineCurvedCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineCurved;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineCurved;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineWithSymbolsCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineWithSymbol;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineWithSymbol;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineWithDashPatternCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineWithDashPattern;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineWithDashPattern;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineZigZagCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineZigZag;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineZigZag;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineWaveCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineWave;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineWave;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineSpiralCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineSpiral;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineSpiral;
            SetCursor();
            return true;
        }
        protected bool OnEditNewPolylineRightAngleCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewPolylineRightAngle;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewPolylineRightAngle;
            SetCursor();
            return true;
        }
        protected bool OnEditNewLineCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewLine;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewLine;
            SetCursor();
            return true;
        }
        protected bool OnEditNewRectangleCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewRectangle;
                return true;
            }

            Registry.Set("NewBasicCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewRectangle;
            SetCursor();
            return true;
        }
        /// <summary>
        /// Unlike the basic tools, this handler does not record itself in the Registry.
        /// </summary>
        protected bool OnEditNewRectangleTextCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewRectangleWithText;
                return true;
            }
            CancelModes();
            mMode = MouseMode.NewRectangleWithText;
            SetCursor();
            return true;
        }
        /// <summary>
        /// Group command that stands for the last effect tool chosen. It returns false when the
        /// pane is read-only, and when run it only returns true; all its work happens in the update
        /// pass.
        /// </summary>
        protected bool OnEditNewWithEffectCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }
            if (cc.InUpdate)
            {
                // Re-creates the remembered command from its stored type name. If nothing is
                // stored or creation fails, cmd is null and any Command already in cc.Argument is
                // used instead.
                Command cmd = Command.TryCreate(Registry.GetString("NewWithEffectCommand", null));
                if (cmd != null)
                {
                    cc.Value = cmd;
                    cc.Argument = cmd;
                }
                // Rewrites the context to the remembered command and dispatches it, so the group's
                // Enabled and Checked come from that command's own handler. The type test keeps
                // the handler from rerouting to its own command.
                if (cc.Argument is Command && !(cc.Argument is EditNewWithEffectCommand))
                {
                    cc.Command = cc.Argument as Command;
                    return OnCommand(cc);
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Same rerouting as the effect group, but driven by the NewBasicCommand entry that the
        /// basic shape and line tools write.
        /// </summary>
        protected bool OnEditNewBasicCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }
            if (cc.InUpdate)
            {
                Command cmd = Command.TryCreate(Registry.GetString("NewBasicCommand", null));
                if (cmd != null)
                {
                    cc.Value = cmd;
                    cc.Argument = cmd;
                }
                if (cc.Argument is Command && !(cc.Argument is EditNewBasicCommand))
                {
                    cc.Command = cc.Argument as Command;
                    return OnCommand(cc);
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// Same pattern, reading NewActionShapeCommand from the Registry.
        /// </summary>
        protected bool OnEditNewActionShapeCommand(CommandContext cc)
        {
            if (ReadOnly)
            {
                return false;
            }
            if (cc.InUpdate)
            {
                Command cmd = Command.TryCreate(Registry.GetString("NewActionShapeCommand", null));
                if (cmd != null)
                {
                    cc.Value = cmd;
                    cc.Argument = cmd;
                }
                if (cc.Argument is Command && !(cc.Argument is EditNewActionShapeCommand))
                {
                    cc.Command = cc.Argument as Command;
                    return OnCommand(cc);
                }
                return true;
            }
            return true;
        }
        /// <summary>
        /// The effect-rectangle handlers are virtual so a derived view can override them. Each one
        /// records itself under NewWithEffectCommand for the effect group command.
        /// </summary>
        protected virtual bool OnEditNewRectangleBlurredCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewBlurred;
                return true;
            }
            // Written on each run, before the mode changes.
            Registry.Set("NewWithEffectCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewBlurred;
            SetCursor();
            return true;
        }
        protected virtual bool OnEditNewRectangleBlurredInsideCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewBlurredInside;
                return true;
            }
            Registry.Set("NewWithEffectCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewBlurredInside;
            SetCursor();
            return true;
        }
        protected virtual bool OnEditNewRectangleShadedCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewShaded;
                return true;
            }
            Registry.Set("NewWithEffectCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewShaded;
            SetCursor();
            return true;
        }
        protected virtual bool OnEditNewRectangleGrayScaledCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewGrayScaled;
                return true;
            }
            Registry.Set("NewWithEffectCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewGrayScaled;
            SetCursor();
            return true;
        }
        protected virtual bool OnEditNewRectangleZoomedCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.NewZoomed;
                return true;
            }
            Registry.Set("NewWithEffectCommand", cc.Command.TypeName);
            CancelModes();
            mMode = MouseMode.NewZoomed;
            SetCursor();
            return true;
        }
        /// <summary>
        /// CancelModes already sets Select mode and the cursor, so running this command only needs
        /// that call; the second SetCursor repeats the refresh.
        /// </summary>
        protected bool OnEditSelectModeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = mMode == MouseMode.Select;
                return true;
            }
            CancelModes();
            SetCursor();
            return true;
        }

	    #endregion
    }
}
