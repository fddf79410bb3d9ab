/*
 * Shows one frame of a movie as a scrollable timeline, with one row per shape followed by one row
 * per sound object, each as wide as the frame's length at the current pixels-per-second scale.
 * Open builds the rows from the frame's shape XML and sound list, and OnLayout gives each row its
 * Bounds, which hit testing and painting both rely on. Mouse handling is a small state machine:
 * mouse down records an anchor and the selection, mouse move turns a drag into a UserActivity and
 * snaps it to timeline-bar ticks, and mouse up turns the snapped milliseconds into property
 * operations. Commands reach the view through the responder chain and are offered to the selected
 * row first. Every edit goes through the editor's OperationManager, and after do or undo the view
 * restores the recorded selection and lays itself out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;
using System.Drawing;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.AppKit;
using System.ComponentModel;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.XmlKit;
using TELTATRO.SoundKit;
using TELTATRO.MimicMovieEditorKit;

namespace TELTATRO.MimicTimeLineKit
{
    /// <summary>
    /// The parent must be a TimeLinePaneView, because TimeLineBar and HeaderColumn are reached by
    /// casting Parent; any other parent makes that cast throw.
    /// </summary>
    public class TimeLineView : System.Windows.Forms.Panel, IResponder, IOperationOriginator, IPropertyHolder
    {    
        #region ------------------------   interaction state machine   -----------------------------
        /// <summary>
        /// Hot row under the pointer, tracked in OnMouseMove so only the rows that change hot state
        /// are repainted; HotNode exposes it.
        /// </summary>
        TimeLineNode          mLastNode;
        /// <summary>
        /// Hot sound row under the pointer, tracked the same way as mLastNode.
        /// </summary>
        SoundTimeLineNode     mLastSound;
        /// <summary>
        /// Current drag gesture; Normal when idle. OnMouseMove sets it once a press becomes a drag,
        /// and OnMouseUp or EndUserActivity resets it.
        /// </summary>
        UserActivity          mUserActivity;
        /// <summary>
        /// Set on a left press over a row and cleared on mouse up; marks a press that may still
        /// become a move or a resize.
        /// </summary>
        bool                  mDraggingShape;
        /// <summary>
        /// Set when a press lands on a sound row; the next move of more than 5 pixels turns it into
        /// MovingSound.
        /// </summary>
        bool                  mDraggingSound;
        /// <summary>
        /// Row being resized or moved during a gesture; OnPaint draws its MovingInner instead of
        /// the selection highlight.
        /// </summary>
        TimeLineNode          mMovingNode;
        SoundTimeLineNode     mMovingSound;
        /// <summary>
        /// Last pointer position in client coordinates during a gesture, exposed so rows can draw
        /// drag feedback.
        /// </summary>
        System.Drawing.Point  mMovingPoint;
        /// <summary>
        /// Client location of the mouse press, from which drag distances and resize deltas are
        /// measured.
        /// </summary>
        System.Drawing.Point  mAnchorPoint;
        /// <summary>
        /// Offset from the left and top of the pressed row's Inner rectangle to the press point, so
        /// the dragged edge stays under the pointer. Example: Inner.X 200 and press at 230 give 30;
        /// at 330 the edge is placed at 300.
        /// </summary>
        System.Drawing.Point  mAnchorDeltaPoint;
        #endregion
        #region ------------------------   member fields   ------------------------------------
        String                       mHotNodeType;
        /// <summary>
        /// Snapped end time in milliseconds for ResizeShapeRight; -1 until a move computes one, and
        /// OnMouseUp then skips the change.
        /// </summary>
        int                          mNewEndMilliseconds;
        /// <summary>
        /// Snapped start time in milliseconds for left resize, shape move and sound move; -1 means
        /// nothing has been computed yet.
        /// </summary>
        int                          mNewStartMilliseconds;
        Selection                    mSelection;
        SoundTimeLineNode            mSelectedSound;
        /// <summary>
        /// Row index to select after a depth change. Open consumes it through
        /// TryRestoreSelectionAfterDepthChange once the rows are rebuilt.
        /// </summary>
        int?                         mSelectedNodeIndexAfterDepthChange = new int?();
        /// <summary>
        /// Default scale of 100 pixels per second; the move commands and the frame-resize fallback
        /// also use it as a 100 millisecond step.
        /// </summary>
        const int                    mDefaultPixelPerSecond = 100;
        readonly TimeLineNodeCollection    mShapeNodes;
        readonly System.Collections.Generic.IList<SoundTimeLineNode> mSoundNodes;
        readonly FrameEndLine        mFrameEndLine;
        readonly FrameEndLabel       mFrameEndLabel;
        MimicMovieFile               mMovie;
        ShapeCollection              mShapes;
        /// <summary>
        /// Nesting count of BeginUpdate and EndUpdate; layout and repaint are held back while it is
        /// above zero.
        /// </summary>
        int                          mInUpdate;
        protected bool               mAltHotState;
        protected bool               mUseAltHotState = true;
        bool                         mNoEditor;
        /// <summary>
        /// Cached setting as 1 or 0, left null until first read from the registry.
        /// </summary>
        int?                         mDrawConditionIndicators;
        /// <summary>
        /// Cached scale, left null until first read from the registry.
        /// </summary>
        int?                         mPixelPerSecond;
        /// <summary>
        /// Pixel width of the current frame, computed in OnLayout; it marks the right edge of the
        /// editable strip.
        /// </summary>
        private int                  mMaxX;
        /// <summary>
        /// Step of the zoom commands, which also snap the scale to multiples of this value.
        /// </summary>
        static readonly int          smTimeLineScaleChange = 30;
        #endregion

        public TimeLineNode CreateTimeLineNode(Shape s)
        {
            TimeLineNode node;
            node = CreateTimeLineNode1(s);
            return node;
        }
        /// <summary>
        /// Derived views can override this to map other shape kinds. The first matching test wins,
        /// and any shape that matches none gets a GenericTimeLineNode.
        /// </summary>
        public virtual TimeLineNode CreateTimeLineNode1(Shape s)
        {
            // Kinds come before the kinds they derive from (captions are bubbles, input boxes and
            // animations are rectangles).
            if (s is LoopShape) {
                return new LoopTimeLineNode(s);
            } else if (s is ArrowShape) {
                return new ArrowTimeLineNode(s);
            } else if (s is InputHintCaptionBubbleShape) {
                return new InputHintCaptionTimeLineNode(s);
            } else if (s is InputSuccessCaptionBubbleShape) {
                return new InputSuccessCaptionTimeLineNode(s);
            } else if (s is InputFailureCaptionBubbleShape) {
                return new InputFailureCaptionTimeLineNode(s);
            } else if (s is RolloverCaptionBubbleShape) {
                return new RolloverCaptionTimeLineNode(s);
            } else if (s is BubbleShape) {
                return new BubbleTimeLineNode(s);
            } else if (s is ButtonShape) {
                return new ButtonTimeLineNode(s);
            } else if (s is TypingBoxShape) {
                return new TypingBoxTimeLineNode(s);
            } else if (s is InputBoxShape) {
                return new InputBoxTimeLineNode(s);
            } else if (s is AnimationShape) {
                return new AnimationTimeLineNode(s);
            } else if (s is ImageShape) {
                return new ImageTimeLineNode(s);
            } else if (s is CursorOvalShape) {
                return new CursorTimeLineNode(s);
            } else if (s is OvalShape) {
                return new OvalTimeLineNode(s);
            } else if (s is PolylinePolygonShape) {
                return new PolylineTimeLineNode(s);
            } else if (s is PolygonShape) {
                return new PolygonTimeLineNode(s);
            } else if (s is RectangleShape) {
                return new RectangleTimeLineNode(s);
            } else {
                return new GenericTimeLineNode(s);
            }
        }
        
        public List<TimeLineNode> Parse(string xml)
        {
            return null;
        }
        #region ------------------------------------   command routing ------------

        /// <summary>
        /// Only fills the caption during a UI update. It sums the TimeLength of every normal frame,
        /// for example 2000+3500+4500 ms = 10000 ms, and formats that as a TimeSpan after two
        /// leading spaces. When no frame is current, the caption is empty.
        /// </summary>
        protected bool OnMovieShowLengthCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = mMovie != null && mMovie.CurrentFrameElement != null;
                string s = "";
                if (cc.Enabled) {
                    int timeLength = 0;
                    foreach(MimicFrameFile mff in mMovie.NormalFrames) {
                        timeLength += mff.TimeLength;
                    }
                    TimeSpan ts = new TimeSpan(timeLength*TimeSpan.TicksPerMillisecond);
                    s = String.Format("Movie Length: {0}",StringHelpers.TimeSpanToString(ts));
                    s = "  " + s;
                }
                cc.Caption = s;
                return true;
            }
            return true;
        }

        public IResponder GetFirstResponder()
        {
            return this; // responds to editor commands
        }

        /// <summary>
        /// Passes commands up to whatever responder CommandRouter finds for the parent control;
        /// there is none when the view is detached.
        /// </summary>
        public IResponder GetNextResponder()
        {
            if (Parent == null)
                return null;
            return CommandRouter.FindResponder(this.Parent);
        }

        public void UpdateUI()
        {        
        }

        /// <summary>
        /// Offers the command to the selected row first, then dispatches on the command type.
        /// Unknown commands return false, so the router can pass them on to the next responder.
        /// </summary>
        public bool OnCommand(CommandContext cc)
        {
            if (SelectedNode != null) {
                bool handled = SelectedNode.OnCommand(cc);
                if (handled) {
                    return true;
                }
            }
            if(cc.Command is EditDeleteCommand){
			    return OnEditDeleteCommand(cc);
            }
            if(cc.Command is ViewToggleShowConditionsCommand){
			    return OnViewToggleShowConditionsCommand(cc);
            }
            if(cc.Command is EditRemoveSoundObjectCommand){
			    return OnEditRemoveSoundObjectCommand(cc);
            }
            if(cc.Command is EditShapeTimeSpannedCommand){
			    return OnEditShapeTimeSpannedCommand(cc);
            }
            if(cc.Command is MovieShowLengthCommand){
			    return OnMovieShowLengthCommand(cc);
            }
            if(cc.Command is TimeLineScaleTrackBarCommand){
			    return OnTimeLineScaleTrackBarCommand(cc);
            }
            if(cc.Command is ViewTimeLineScaleIncreaseCommand){
			    return OnViewTimeLineScaleIncreaseCommand(cc);
            }
            if(cc.Command is ViewTimeLineScaleDecreaseCommand){
			    return OnViewTimeLineScaleDecreaseCommand(cc);
            }
            if(cc.Command is ViewTimeLineScale100Command){
			    return OnViewTimeLineScale100Command(cc);
            }
            if(cc.Command is EditMoveLeftCommand){
			    return OnEditMoveLeftCommand(cc);
            }
            if(cc.Command is EditMoveRightCommand){
			    return OnEditMoveRightCommand(cc);
            }
            if(cc.Command is EditMoveUpCommand){
			    return OnEditMoveUpCommand(cc);
            }
            if(cc.Command is EditMoveDownCommand){
			    return OnEditMoveDownCommand(cc);
            }
            if(cc.Command is EditPropertiesCommand){
			    return OnEditPropertiesCommand(cc);
            }
            if(cc.Command is EditFramePropertiesCommand){
			    return OnEditFramePropertiesCommand(cc);
            }
            if(cc.Command is EditRedoCommand){
			    return OnEditRedoCommand(cc);
            }
            
            return false;
        }

        protected void BuildContextMenu()
        {
            // The strip is rebuilt on each request, so its entries match the current selection.
            ContextMenuStrip = Command.NewContextMenuStrip(this);
            BuildContextMenu(ContextMenuStrip);
        }
        /// <summary>
        /// Windows message for a context-menu request, handled in WndProc.
        /// </summary>
        static int WM_CONTEXTMENU = 0x007B;

        /// <summary>
        /// When a sound is selected, the menu holds only the remove-sound entry; otherwise it holds
        /// the time-spanned toggle and properties.
        /// </summary>
        protected virtual void BuildContextMenu(ContextMenuStrip ms)
        {
            if (SelectedSound != null) {
                new EditRemoveSoundObjectCommand().AddTo(this,ms);
                return;
            }
            new EditShapeTimeSpannedCommand().AddTo(this,ms);
            new EditPropertiesCommand().AddTo(this,ms);
        }

        #endregion

        #region ------------------------------------ Selection

        /// <summary>
        /// Keeps mSelection non-null: a null argument becomes an empty Selection. The old selection
        /// is invalidated first so its highlight is erased. A non-empty selection clears
        /// SelectedSound, so shapes and a sound are never selected together.
        /// </summary>
        public void SetSelection(Selection sel)
        {
            if (mSelection != null) {
                mSelection.Invalidate();
            }
            if (sel == null) {
                mSelection = new Selection();
            } else {
                mSelection = sel;
                mSelection.Invalidate();
                if (SelectedNode != null)
                    SelectedNode.EnsureVisible();
                
                if (sel.Count > 0) {
                    SelectedSound = null;
                }
            }
            this.TimeLineBar.Invalidate();
            // Refreshes command enabled states, which depend on the selection.
            CommandRouter.UpdateUI(this);
        }

        public void SetSelection(PersistentSelection psel)
        {
            if (psel == null) {
                SetSelection((Selection)null);
            } else {
                SetSelection(new Selection(this, psel));
            }
        }

        /// <summary>
        /// Maps editor XML nodes back to rows through FindSource; nodes without a row are skipped,
        /// so the result may be smaller than the list.
        /// </summary>
        public void SetSelection(CustomXmlNodeList xsel)
        {
            Selection sel = new Selection();
            foreach(XmlNode srcnode in xsel) {
                TimeLineNode tln = mShapeNodes.FindSource(srcnode);
                if (tln != null) {
                    sel.Add(tln);
                }
            }
            SetSelection(sel);
        }

        /// <summary>
        /// Pushes the selection to the movie editor as the rows' XML source nodes; it does nothing
        /// when no movie editor is open.
        /// </summary>
        internal void SyncSelection()
        {
            if (Movie.Project.CurrentMovieEditor == null) {
                return;
            }
            CustomXmlNodeList xsel = new CustomXmlNodeList();
            foreach (TimeLineNode tln in mSelection) {
                xsel.Add(tln.Source);
            }
            Movie.Project.CurrentMovieEditor.SetSelection(xsel);
        }

        #endregion
        #region ------------------------------   drawing and event processing   -------------------------

        public bool DraggingShape {
            get {
                return mDraggingShape;
            }
        }

        public UserActivity UserActivity {
            get {
                return mUserActivity;
            }
        }

        public Point MovingPoint {
            get {
                return mMovingPoint;
            }
        }
        public Point AnchorPoint {
            get {
                return mAnchorPoint;
            }
        }

        public SoundTimeLineNode MovingSound {
            get {
                return mMovingSound;
            }
        }

        public TimeLineNode MovingNode {
            get {
                return mMovingNode;
            }
        }

        public TimeLineNode HotNode {
            get {
                return mLastNode;
            }
        }
        public SoundTimeLineNode HotSound {
            get {
                return mLastSound;
            }
        }
        
        internal string HotNodeType {
            get {
                return mHotNodeType;
            }
            // Repaints only the rows whose TypeLabel matches the old or the new hot type, so the
            // type highlight moves without a full redraw.
            set {
                if (mHotNodeType == value) {
                    return;
                }
                String oldValue = mHotNodeType;
                mHotNodeType = value;
                if (ShapeNodes == null) {
                    return;
                }
                foreach (TimeLineNode n in ShapeNodes) {
                    if (n.TypeLabel == mHotNodeType || n.TypeLabel == oldValue) {
                        InvalidateNode(n.Bounds);
                    }
                }
            }
        }
        
        /// <summary>
        /// Converts the client point to content coordinates and returns the first sound row whose
        /// Bounds contains it, or null.
        /// </summary>
        public SoundTimeLineNode GetSoundAt(Point p)
        {
            p = PointToShape(p);
            foreach (SoundTimeLineNode n in SoundNodes) {
                if (n.Bounds.Contains(p))
                    return n;
            }
            return null;
        }

        /// <summary>
        /// Same hit test over shape rows. Rows are stacked without overlap by OnLayout, so at most
        /// one row can contain the point.
        /// </summary>
        public TimeLineNode GetNodeAt(Point p)
        {
            p = PointToShape(p);
            foreach (TimeLineNode n in ShapeNodes) {
                if (n.Bounds.Contains(p))
                    return n;
            }
            return null;
        }

        /// <summary>
        /// Drops hot tracking for both the shape and the sound row, clearing handle state and
        /// repainting them.
        /// </summary>
        void ClearLastNode()
        {
            if (mLastNode != null) {
                mLastNode.ClearHandleState();
                mLastNode.Invalidate();
                mLastNode = null;
            }
            if (mLastSound != null) {
                mLastSound.Invalidate();
                mLastSound = null;
            }
        }
        
        /// <summary>
        /// The timeline bar, header column and frame-end label are drawn relative to the scroll
        /// position, so they are repainted on scroll.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            
            TimeLineBar.Invalidate();
            HeaderColumn.Invalidate();
            Invalidate(this.FrameEndLabel.Bounds);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // EventArgs carries no position, so the current cursor position is converted to client
            // coordinates.
            Point p = PointToClient(System.Windows.Forms.Cursor.Position);
            if (p.X > this.FrameEndLine.Handle.Right) {
                // this is outside of the timeline itself
                return;
            }
            
            // A double-click on a row opens shape properties; anywhere else left of the frame-end
            // handle opens frame properties.
            if (GetNodeAt(p) != null) {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                CommandRouter.TryInvoke(this, this, new EditPropertiesCommand());
                return;
            }
            
            CommandRouter.TryInvoke(this, this, new EditFramePropertiesCommand());
        }
        
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            Point p = new Point(e.X,e.Y);
            // The frame-end handle can only be grabbed when the current frame has no video. The
            // press only marks it Pressed; the first move then starts ResizeFrame.
            if (CurrentFrame != null
                && CurrentFrame.HasVideo == false)
            {
                Rectangle r = this.FrameEndLine.Handle;
                if (r.Contains(p)) {
                    mAnchorPoint = e.Location;
                    this.FrameEndLine.State = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
                    return;
                }
            }
            SoundTimeLineNode s = GetSoundAt(p);
            Point sp = PointToShape(p);
            // A press on a sound clears the shape selection, syncs the empty selection to the
            // editor, and arms a possible sound drag.
            if (s != null) {
                SetSelection(new Selection());
                SyncSelection();
                SelectedSound = s;
                mDraggingSound = true;
                mAnchorPoint = e.Location;
                mAnchorDeltaPoint = sp;
                mAnchorDeltaPoint.X = sp.X - s.Inner.X;
                mAnchorDeltaPoint.Y = sp.Y - s.Inner.Y;
                return;
            }
            SelectedSound = null;
            
            TimeLineNode n = GetNodeAt(p);
            if (n == null) {
                return;
            } else if ((ModifierKeys & Keys.Control) == Keys.Control) {
                Selection sel = new Selection(Selection);
                if (Selection.Contains(n)) {
                    sel.Remove(n);
                } else {
                    sel.Insert(0,n);
                }
                SetSelection(sel);
            } else if ((ModifierKeys & Keys.Shift) == Keys.Shift && SelectedNode != null) {
                // Shift selects the row range between the selected row and the clicked row.
                // Example with rows A,B,C,D: B selected and D clicked, the scan meets B first,
                // then collects B, C and D. A click on the selected row itself collects only that
                // row.
                Selection sel = new Selection();
                // select all nodes from SelectedNode to n in any order, appended to sel
                TimeLineNode firstNode = null;
                int i;
                // Finds whichever end of the range comes first in row order, then collects rows
                // from it down to the other end.
                for(i=0;i<ShapeNodes.Count;i++) {
                    TimeLineNode tn = ShapeNodes[i];
                    if (tn == n) {
                        firstNode = SelectedNode;
                        break;
                    } else if (tn == SelectedNode) {
                        firstNode = n;
                        break;
                    }
                }
                while (i < ShapeNodes.Count) {
                    TimeLineNode tn = ShapeNodes[i++];
                    sel.Add(tn);
                    if (tn == firstNode) {
                        break;
                    }
                }
                SetSelection(sel);
            } else {
                // A press on a handle of an already selected row keeps the whole selection, so the
                // resize applies to every selected row; a right-click on a selected row keeps it
                // for the context menu.
                if (Selection.Contains(n)) {
                    Rectangle lh = n.LeftHandle;
                    if (lh.Contains(sp)) {
                        // keep existing selection
                    } else {
                        Rectangle rh = n.RightHandle;
                        if (rh.Contains(sp)) {
                            // keep existing selection
                        } else {
                            if (Selection.Contains(n) && e.Button==MouseButtons.Right) {
                                // keep existing selection if clicked on a selected shape with right button
                            } else {
                                SelectedNode = n;
                            }
                        }
                    }
                } else {
                    SelectedNode = n;
                }
            }
            // Sets up drag state for the next moves; -1 marks that no snapped time exists yet.
            mAnchorPoint = e.Location;
            mMovingPoint = e.Location;
            mNewEndMilliseconds = -1;
            mNewStartMilliseconds = -1;
            if (e.Button == System.Windows.Forms.MouseButtons.Left) {
                mDraggingShape = true;
            }
            if (n != null) {
                // Stores the press offset inside the row's Inner rectangle, used by OnMouseMove to
                // place the dragged edge.
                mAnchorDeltaPoint = sp;
                mAnchorDeltaPoint.X = sp.X - n.Inner.X;
                mAnchorDeltaPoint.Y = sp.Y - n.Inner.Y; 
                n.SetCursor(sp);
            }
            SyncSelection();
            base.OnMouseDown(e);
        }


        protected override void OnMouseEnter(System.EventArgs e)
        {
            if (this.Enabled == false)
                return;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (this.Enabled == false)
                return;
            if (Capture) {
                Capture = false;
            }
            ClearLastNode();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.Enabled == false)
                return;
            
            Point p = e.Location;
            Point sp = PointToShape(p);
            
            // During an active gesture, p1 is where the left edge of Inner would go. Moves that
            // would leave the strip or shrink any selected row below 16 pixels are ignored, and
            // the previous snapped value is kept.
            if (mUserActivity != UserActivity.Normal) {
                // adjust so that handle is at mouse pointer
                Point p1 = sp;
                p1.X -= mAnchorDeltaPoint.X;
                p1.Y -= mAnchorDeltaPoint.Y;
                
                // Horizontal distance from the press, used by right resize; for example an anchor
                // at 300 and the pointer at 340 give +40.
                int deltaPixels = p.X - this.AnchorPoint.X;
                
                // do not go outside the strip
                if (mUserActivity == UserActivity.ResizeShapeLeft && p1.X < 0)
                    return;
                if (mUserActivity == UserActivity.ResizeShapeRight && sp.X > MaxX)
                    return;
                
                if (mUserActivity == UserActivity.ResizeShapeLeft) {
                    foreach(TimeLineNode tln in Selection) {
                        if (p1.X > tln.Inner.Right - 16)
                            return;
                    }
                }
                if (mUserActivity == UserActivity.ResizeShapeRight) {
                    foreach(TimeLineNode tln in Selection) {
                        Rectangle r = tln.Inner;
                        if (r.Width + deltaPixels < 16)
                            return;
                    }
                }
                // A sound at least as wide as the strip has no room to move, so the drag is
                // ignored.
                if (mUserActivity == UserActivity.MovingSound) {
                    Rectangle r = MovingSound.Inner;
                    if (r.Width >= MaxX) {
                        // sound is too long to be moved
                        return;
                    }
                }

                // find nearest strip location and do feedback rectangle
                if (mUserActivity == UserActivity.ResizeShapeRight) {
                    int rightPixel = MovingNode.Inner.Right + deltaPixels + AutoScrollPosition.X;
                    TimeLineBarTick ni = TimeLineBar.GetNearestTick(rightPixel);
                    mNewEndMilliseconds = ni.Millisecond;
                } else if (mUserActivity == UserActivity.ResizeShapeLeft) {
                    TimeLineBarTick ni = TimeLineBar.GetNearestTick(p1.X + AutoScrollPosition.X);
                    mNewStartMilliseconds = ni.Millisecond;
                } else if (mUserActivity == UserActivity.MovingShape) {
                    TimeLineBarTick ni = TimeLineBar.GetNearestTick(p1.X+AutoScrollPosition.X);
                    mNewStartMilliseconds = ni.Millisecond;
                } else if (mUserActivity == UserActivity.MovingSound) {
                    TimeLineBarTick ni = TimeLineBar.GetNearestTick(p1.X+AutoScrollPosition.X);
                    mNewStartMilliseconds = ni.Millisecond;
                }
                mMovingPoint = p;
                Invalidate();
                TimeLineBar.Invalidate();
                return;
            }
            
            // Hover feedback for the frame-end handle: Normal becomes Hot over the handle, Hot
            // goes back to Normal when the pointer leaves it, and Pressed (set on mouse down)
            // starts ResizeFrame. While the handle is Hot, row hot tracking is cleared.
            if (this.CurrentFrame != null
                && this.CurrentFrame.HasVideo == false)
            {
                // frame timespan line is active
                if (this.FrameEndLine.State == System.Windows.Forms.VisualStyles.PushButtonState.Normal) {
                    if (this.FrameEndLine.Handle.Contains(p)) {
                        this.FrameEndLine.State = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
                        this.Cursor = System.Windows.Forms.Cursors.SizeWE;
                        Invalidate();
                        return;
                    }
                } else if (this.FrameEndLine.State == System.Windows.Forms.VisualStyles.PushButtonState.Hot) {
                    if (this.FrameEndLine.Handle.Contains(p)) {
                        // still in rect
                        ClearLastNode();
                        return;
                    }
                    this.FrameEndLine.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
                    this.Cursor = this.DefaultCursor;
                    Invalidate();
                } else if (this.FrameEndLine.State == System.Windows.Forms.VisualStyles.PushButtonState.Pressed) {
                    this.Cursor = System.Windows.Forms.Cursors.SizeWE;

                    mUserActivity = UserActivity.ResizeFrame;
                    return;	// this is draw state with system button
                }
            }

            // else dealing with node or node handles:
            {
                TimeLineNode tln;
                tln = GetNodeAt(p);
                if (tln == null) {
                    this.Cursor = this.DefaultCursor;
                } else {
                    tln.SetCursor(sp);	// internal
                }
                
                SoundTimeLineNode sni;
                sni = GetSoundAt(p);

                // An armed sound drag becomes MovingSound once the pointer has moved more than 5
                // pixels horizontally, and only if the pointer is still over a sound row. Until
                // then, hot tracking is skipped.
                if (mDraggingSound) {
                    int deltaX = Math.Abs(p.X-this.AnchorPoint.X);
                    if (deltaX > 5) {
                        mMovingSound = sni;
                        if (mMovingSound!=null) {
                            mUserActivity = UserActivity.MovingSound;
                        }
                    }
                    return;
                }

                // Handles are tested at the press point, not the current one, so a press on a
                // right or left handle becomes a resize of that edge. Any other drag over a row
                // becomes MovingShape after more than 5 pixels across or any vertical movement.
                if (mDraggingShape && tln != null) {
                    int deltaX = Math.Abs(p.X-this.AnchorPoint.X);
                    int deltaY = Math.Abs(p.Y-this.AnchorPoint.Y);
                    Point ap = PointToShape(this.AnchorPoint);
                    if (tln.CanMoveHorizontally) {
                        Rectangle rh = tln.RightHandle;
                        if (rh.Contains(ap)) {
                            mMovingNode = tln;
                            mMovingNode.Invalidate();
                            mUserActivity = UserActivity.ResizeShapeRight;
                            return;
                        }
                    }
                    if (tln.CanMoveHorizontally) {
                        Rectangle lh = tln.LeftHandle;
                        if (lh.Contains(ap)) {
                            mMovingNode = tln;
                            mMovingNode.Invalidate();
                            mUserActivity = UserActivity.ResizeShapeLeft;
                            return;
                        }
                    }
                    if (deltaX > 5 || deltaY > 0) {
                        // draggin the node vertically changes z-order
                        mMovingNode = tln;
                        mMovingNode.Invalidate();
                        mUserActivity = UserActivity.MovingShape;
                        return;
                    }
                }
                // Repaints only the rows that gain or lose hot state.
                if (tln != mLastNode) {
                    if (mLastNode != null) {
                        mLastNode.Invalidate();
                    }
                    mLastNode = tln;
                    if (mLastNode != null) {
                        mLastNode.Invalidate();
                    }
                }
                if (sni != mLastSound) {
                    if (mLastSound != null) {
                        mLastSound.Invalidate();
                    }
                    mLastSound = sni;
                    if (mLastSound != null) {
                        mLastSound.Invalidate();
                    }
                }
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.Enabled == false)
                return;
            
            // Drag flags and the frame-end handle state are reset on every release, even when no
            // gesture had started.
            mDraggingSound = false;
            mDraggingShape = false;
            
            this.FrameEndLine.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            
            if (mUserActivity != UserActivity.Normal) {
                // was moving something (a shape, a handle of a shape, a frame time end line)
                UserActivity ua = mUserActivity;
                mUserActivity = UserActivity.Normal;
                
                // Clamps the snapped start so the sound fits inside the frame. Example: frame
                // 10000 ms, sound 3000 ms, snapped start 8000 gives 7000; a negative result
                // becomes 0.
                if (mMovingSound != null) {
                    if (ua == UserActivity.MovingSound) {
                        int newValue = mNewStartMilliseconds;
                        if (newValue+mMovingSound.DurationMS > TimeLength) {
                            newValue = TimeLength- (int)mMovingSound.DurationMS;
                        }
                        if (newValue < 0) {
                            newValue = 0;
                        }
                        RunApplySoundStartTimeOperation(mMovingSound, newValue);
                    }
                    mMovingSound = null;
                }
                
                TimeLineNode movingNode = null;
                if (mMovingNode != null) {
                    mMovingNode.Invalidate();
                    movingNode = mMovingNode;
                    mMovingNode = null;
                }
                // Snaps the new right edge (MaxX plus drag) to a tick and stores it as decimal
                // seconds, for example 4500 ms as 4.5. SetProperty converts TimeSpanSeconds back
                // to TimeSpan in milliseconds. A snapped 0 becomes 100 ms.
                if (ua == UserActivity.ResizeFrame) {
                    int deltaPixels = e.X-mAnchorPoint.X;
                    int pos = this.TimeLineBar.GetNearestTick(MaxX+deltaPixels).Millisecond;
                    if (pos==0) {
                        pos = mDefaultPixelPerSecond;
                    }
                    do {
                        decimal secs = pos/1000.0M;
                        RunSetFramePropertyOperation("TimeSpanSeconds", Value.GetStringValue(secs), "Change Frame Length");
                    } while (false);
                } else if (ua == UserActivity.ResizeShapeRight) {
                    // Shape times are stored as fractions of the frame length; for example 7500 ms
                    // of 10000 ms becomes 0.75. Locked rows and gestures with no snapped value
                    // make no change.
                    if (mNewEndMilliseconds < 0)
                        return;
                    if (movingNode==null || movingNode.LockedInEditor)
                        return;
                    double newValue = (double)mNewEndMilliseconds/(double)TimeLength;
                    RunSetPropertyOperation("EndTime", Value.GetStringValue(newValue), "Change End Time");
                } else if (ua == UserActivity.ResizeShapeLeft) {
                    if (mNewStartMilliseconds < 0)
                        return;
                    if (movingNode==null || movingNode.LockedInEditor)
                        return;
                    double newValue = (double)mNewStartMilliseconds/(double)TimeLength;
                    RunSetPropertyOperation("StartTime", Value.GetStringValue(newValue), "Change Start Time");
                } else if (ua == UserActivity.MovingShape) {
                    // was moving shape: changing z-index by vertical move
                    if (mNewStartMilliseconds < 0)
                        return;
                    if (movingNode==null || movingNode.LockedInEditor)
                        return;
                    
                    StartOperation("Move Start");
                    // The row under the release point decides the new depth. Row r gets zIndex
                    // Count-r-1, so row 0 gets the highest zIndex, and the target row index is
                    // kept to reselect after the rows are rebuilt.
                    int nodeIndex = this.GetRowIndex(e.Location.Y);
                    if (nodeIndex != movingNode.NodeIndex) {
                        mSelectedNodeIndexAfterDepthChange = nodeIndex;
                        
                        int zIndex = ShapeNodes.Count-nodeIndex-1;
                        RunSetPropertyOperation("zIndex",Value.GetStringValue(zIndex),"Change Depth");
                        MimicTimeLineEditor.Project.CurrentEditableMovie.ShapeCollectionChangeCount++;
                        MimicTimeLineEditor.Project.CurrentEditableMovie.ShapesChangeCount++;
                    }

                    // Moves the span while keeping its length. If the end would pass 1.0, both
                    // ends are pulled back. Example: span 0.2–0.5 dropped at 0.8 would end at 1.1,
                    // so it becomes 0.7–1.0.
                    double p = movingNode.StartTimePercent;
                    double e1 = movingNode.EndTimePercent;
                    double newValue = (double)mNewStartMilliseconds/(double)TimeLength;
                    double newEnd = e1 + (newValue - p);
                    if (newEnd > 1.0) {
                        newValue -= (newEnd - 1.0);
                        newEnd = 1.0;
                    }
                    RunSetPropertyOperation("EndTime", Value.GetStringValue(newEnd), "Change End Time");
                    RunSetPropertyOperation("StartTime", Value.GetStringValue(newValue), "Change Start Time");

                    RunOperation();
                }
            }
            if (e.Button != System.Windows.Forms.MouseButtons.Left) {
                base.OnMouseUp(e);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The menu is rebuilt before the base class handles the context-menu message, so it
            // reflects the current selection.
            if (m.Msg == WM_CONTEXTMENU) {
                BuildContextMenu();
                this.ContextMenuStrip = ContextMenuStrip;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Lays out rows top to bottom at RowHeight each, as wide as the frame: 4500 ms at 100 px/s
        /// gives MaxX 450. With 3 shapes and 1 sound, the sound row sits at y 66 and the scroll
        /// size is 450 by 88. A zero length is treated as one second. Rows get Bounds and NodeIndex
        /// here, and hit testing and painting depend on both.
        /// </summary>
        void OnLayout()
        {
            if (mShapeNodes == null || mMovie == null) {
                this.AutoScrollMinSize = new Size(0,0);
                return;
            }
            Rectangle r = DisplayRectangle;
            int width = r.Width;

            int h = this.ClientRectangle.Height;
            int msec = this.TimeLength;
            float seconds = ((float)msec)/1000.0F;
            if (seconds==0.0F)
                seconds = 1.0F;
            mMaxX = (int)(seconds*PixelPerSecond);
            width = mMaxX;
            
            const int nodeMargin = 0;
            int rowH = TimeLineView.RowHeight;
            int nodeW = width + (nodeMargin+nodeMargin);
            
            int nodeX = nodeMargin;
            int nodeY = rowH * 0;
            int nodeCt = mShapeNodes.Count;
            int countUp = 0;
            foreach (TimeLineNode n in mShapeNodes) {
                n.Bounds = new Rectangle(nodeX,nodeY,nodeW,rowH);
                n.OnLayout();
                n.NodeIndex = countUp++;
                nodeY += rowH;
            }

            int rowCt = mShapeNodes.Count;
            foreach (SoundTimeLineNode n in SoundNodes) {
                n.Bounds = new Rectangle(nodeX,nodeY,nodeW,rowH);
                n.OnLayout();
                nodeY += rowH;
            }

            // Sets the scroll extent to the full rows area, so the panel scrolls in both
            // directions.
            AutoScrollMinSize = new Size(nodeW, nodeY);
            
            this.FrameEndLine.OnLayout();
            mFrameEndLabel.OnLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            OnLayout();
            base.OnLayout(e);
        }


        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            
            TimeLineBar.Invalidate();
            HeaderColumn.Invalidate();
            Invalidate(this.FrameEndLabel.Bounds);
        }
        
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            
            // Painting then uses content coordinates, matching the row Bounds set in OnLayout.
            e.Graphics.TranslateTransform(this.DisplayRectangle.X,this.DisplayRectangle.Y);

            if (MimicTimeLineEditor != null && MimicTimeLineEditor.Project == null) {
                string msg = "(no movie is loaded)";
                e.Graphics.DrawString(msg, this.Font, System.Drawing.Brushes.Gray,10,10);
                return;
            }
            if (mMovie == null) {
                string msg = "(no movie is loaded)";
                e.Graphics.DrawString(msg, this.Font, System.Drawing.Brushes.Gray,10,10);
                return;
            }
            
            Rectangle r = this.DisplayRectangle;
            r.X -= AutoScrollPosition.X;
            r.Y -= AutoScrollPosition.Y;
            
            using(System.Drawing.Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point(0, r.Top),new System.Drawing.Point(0, r.Bottom),System.Drawing.Color.White,System.Drawing.Color.LightGray)) {
                e.Graphics.FillRectangle(brush,r);
            }

            // draw bg outside max x
            r = this.DisplayRectangle;
            r.Width -= MaxX;
            r.X = MaxX;
            r.Y -= AutoScrollPosition.Y;
            using(System.Drawing.Brush brush = new System.Drawing.SolidBrush(TimeLineView.OutOfBoundsBackgroundColor)) {
                e.Graphics.FillRectangle(brush, r);
            }

            // Draws the selection highlight as a column from the top of the content down to each
            // selected row's Inner. During a drag, only the moving row's column is drawn.
            using(System.Drawing.Brush brush = new System.Drawing.SolidBrush(TimeLineView.SelectedColor)) {
                if (MovingNode != null) {
                    r = MovingNode.MovingInner;
                    r.Y = 0;
                    r.Height = MovingNode.MovingInner.Y;
                    e.Graphics.FillRectangle(brush,r);
                } else {
                    foreach (TimeLineNode n in Selection) {
                        r = n.Inner;
                        r.Y = 0;
                        r.Height = n.Inner.Y;
                        e.Graphics.FillRectangle(brush,r);
                    }
                }
            }

            {
                // Rows are painted only where their Bounds, shifted into client coordinates, meet
                // the clip rectangle.
                TimeLineViewPaintEventArgs mi = new TimeLineViewPaintEventArgs(e);
                mi.DrawConditionIndicators = DrawConditionIndicators;
                    
                foreach (TimeLineNode n in mShapeNodes) {
                    r = n.Bounds;
                    r.X += this.DisplayRectangle.X;
                    r.Y += this.DisplayRectangle.Y;
                    if (r.IntersectsWith(e.ClipRectangle)) {
                        n.OnPaint(mi);
                    }
                }
                foreach (SoundTimeLineNode n in SoundNodes) {
                    r = n.Bounds;
                    r.X += this.DisplayRectangle.X;
                    r.Y += this.DisplayRectangle.Y;
                    if (r.IntersectsWith(e.ClipRectangle)) {
                        n.OnPaint(mi);
                    }
                }
                
                // if we are in the middle of MovingShape gesture, draw floater
                if (UserActivity == UserActivity.MovingShape) {
                    if (MovingNode != null) {
                        // draw floater
                        MovingNode.OnPaint(mi);
                    }
                }
                
                {
                    // draw frame end line
                    r = this.FrameEndLine.Bounds;
                    r.X += this.DisplayRectangle.X;
                    r.Y += this.DisplayRectangle.Y;
                    if (r.IntersectsWith(e.ClipRectangle)) {
                        this.FrameEndLine.OnPaint(mi);
                    }
                }
                {
                    // draw frame end label
                    r = mFrameEndLabel.Bounds;
                    r.X += this.DisplayRectangle.X;
                    r.Y += this.DisplayRectangle.Y;
                    if (r.IntersectsWith(e.ClipRectangle)) {
                        this.FrameEndLabel.OnPaint(mi);
                    }
                }
            }
        }

        /// <summary>
        /// The repaint area is stretched upward from the row's bottom to the top of the content, so
        /// the selection column that OnPaint draws above the row is included. The matching header
        /// row sits one RowHeight lower, because the header column is offset by one row.
        /// </summary>
        public void InvalidateNode(Rectangle r)
        {
            Rectangle invalidRect = r;
            invalidRect.X += this.DisplayRectangle.X;
            invalidRect.Height += (r.Y + this.DisplayRectangle.Y) - this.AutoScrollPosition.Y;
            invalidRect.Y = this.DisplayRectangle.Y - this.AutoScrollPosition.Y;
            Invalidate(invalidRect);

            HeaderColumnControl hc = this.HeaderColumn;
            int x = 0;
            int y = TimeLineView.RowHeight + r.Y + this.AutoScrollPosition.Y;
            int w = hc.Width;
            int h = TimeLineView.RowHeight;
            Rectangle invalidRow = new Rectangle(x,y,w,h);
            hc.Invalidate(invalidRow);
        }
        
        /// <summary>
        /// Converts client coordinates to content coordinates. For example, when scrolled 120
        /// pixels right, DisplayRectangle.X is -120, so client x 50 becomes 170.
        /// </summary>
        public Point PointToShape(Point p)
        {
            p.X -= this.DisplayRectangle.X;
            p.Y -= this.DisplayRectangle.Y;
            return p;
        }

        internal static int RowHeight {
            get { 
                return 22; 
            }
        }
        
        /// <summary>
        /// Cancels a gesture without applying it; snapped times are discarded, and mouse capture is
        /// released.
        /// </summary>
        protected void EndUserActivity()
        {
            this.FrameEndLine.State = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            mDraggingSound = false;
            mDraggingShape = false;
            mUserActivity = UserActivity.Normal;
            mMovingSound = null;
            mMovingNode = null;
            this.Capture = false;
        }

        /// <summary>
        /// Escape cancels an active gesture. The arrow keys, with or without Shift, run the move
        /// commands; with Shift held, the left and right moves change only one edge.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape && mUserActivity != UserActivity.Normal) {
                EndUserActivity();
                return true;
            }
            if (keyData == Keys.Left || keyData == (Keys.Left | Keys.Shift)) {
                CommandRouter.TryInvoke(this, this, new EditMoveLeftCommand());
                return true;
            } else if (keyData == Keys.Right || keyData == (Keys.Right | Keys.Shift)) {
                CommandRouter.TryInvoke(this, this, new EditMoveRightCommand());
                return true;
            } else if (keyData == Keys.Up || keyData == (Keys.Up | Keys.Shift)) {                
                CommandRouter.TryInvoke(this, this, new EditMoveUpCommand());
                return true;
            } else if (keyData == Keys.Down || keyData == (Keys.Down | Keys.Shift)) {
                CommandRouter.TryInvoke(this, this, new EditMoveDownCommand());
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
        #region ------------------------------   properties   ------------------------------

        /// <summary>
        /// Uses mCustomRegistry when one is set, otherwise the registry of the editor found through
        /// CommandRouter.
        /// </summary>
        private Registry Registry {
            get {
                if (mCustomRegistry != null) {
                    return mCustomRegistry;
                }
                return CommandRouter.FindEditor(this).Registry;
            }
        }

        Registry mCustomRegistry;

        internal MimicMovieFile Movie {
            get {
                return mMovie;
            }
        }

        public int MaxX {
            get {
                return mMaxX;
            }
        }

        public bool AltHotState {
            get {
                return mAltHotState;
            }
        }

        public bool NoEditor {
            get {
                return mNoEditor;
            }
            set {
                mNoEditor = value;
            }
        }

        /// <summary>
        /// Lazily read from the registry, defaulting to true. Setting it saves it back and updates
        /// the cache.
        /// </summary>
        bool DrawConditionIndicators {
            get {
                if (mDrawConditionIndicators==null) {
                    mDrawConditionIndicators = Registry.GetBool("DrawConditionIndicators",true) ? 1 : 0;
                }
                return mDrawConditionIndicators.Value != 0;
            }
            set {
                Registry.Set("DrawConditionIndicators", value);
                mDrawConditionIndicators = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Lazily read from the registry with a default of 100. The setter saves the value; callers
        /// must run OnLayout and repaint themselves.
        /// </summary>
        public int PixelPerSecond {
            get {
                if (mPixelPerSecond == null) {
                    mPixelPerSecond = Registry.GetInt("PixelPerSecond",mDefaultPixelPerSecond);
                }
                return mPixelPerSecond.Value;
            }
            set {
                mPixelPerSecond = value;
                Registry.Set("PixelPerSecond", value);
            }
        }

        /// <summary>
        /// A selected row's own menu takes precedence over the view's menu.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip {
            get {
                if (SelectedNode != null) {
                    if (SelectedNode.ContextMenuStrip != null)
                        return SelectedNode.ContextMenuStrip;
                }
                return base.ContextMenuStrip;
            }
        }

        public bool InUpdate {
            get {
                return mInUpdate > 0;
            }
        }
        
        public TimeLineNodeCollection ShapeNodes {
            get {
                return mShapeNodes;
            }
        }
        
        public System.Collections.Generic.IList<SoundTimeLineNode> SoundNodes {
            get {
                return mSoundNodes;
            }
        }

        public FrameEndLine FrameEndLine {
            get {
                return mFrameEndLine;
            }
        }
        
        public FrameEndLabel FrameEndLabel {
            get {
                return mFrameEndLabel;
            }
        }

        public OperationManager OperationManager {
            get {
                return this.MimicTimeLineEditor.MovieOperationManager;
            }
        }

        /// <summary>
        /// Reads the selection's primary row; setting it replaces the whole selection with that
        /// single row.
        /// </summary>
        public TimeLineNode SelectedNode {
            get {
                return mSelection.PrimaryNode;
            }
            set {
                SetSelection(new Selection(value));
            }
        }

        public SoundTimeLineNode SelectedSound {
            get {
                return mSelectedSound;
            }
            // Invalidates the previously selected sound so its highlight is erased.
            private set {
                if (mSelectedSound != null) {
                    mSelectedSound.Invalidate();
                }
                mSelectedSound = value;
            }
        }
        
        public Selection Selection {
            get {
                return mSelection;
            }
        }

        int? SelectedNodeIndexAfterDepthChange {
            get {
                return mSelectedNodeIndexAfterDepthChange;
            }
            set {
                mSelectedNodeIndexAfterDepthChange = value;
            }
        }
        #region ----------------- doc/frame

        public MimicTimeLineEditor MimicTimeLineEditor {
            get {
                return CommandRouter.FindEditor(this) as MimicTimeLineEditor;
            }
        }

        /// <summary>
        /// Falls back to 10000 ms when no movie or frame is loaded, so layout and time conversions
        /// still have a length.
        /// </summary>
        public int TimeLength {
            get {
                if (mMovie == null)
                    return 10000;
                if (mMovie.CurrentFrameElement == null)
                    return 10000;
                return mMovie.CurrentFrameElement.TimeLength;
            }
        }

        public MimicFrameFile CurrentFrame {
            get {
                if (mMovie == null)
                    return null;
                if (mMovie.CurrentFrameElement == null)
                    return null;
                return mMovie.CurrentFrameElement;
            }
        }

        /// <summary>
        /// Only checks that a movie is loaded; a movie without a current frame throws here.
        /// </summary>
        public XmlNode FrameSource {
            get {
                if (mMovie == null)
                    return null;
                return mMovie.CurrentFrameElement.Root;
            }
        }
        
        #endregion
        #region ----------------- ui state

        public TimeLinePaneView TimeLinePaneView {
            get {
                return (TimeLinePaneView)Parent;
            }
        }

        public TimeLineBar TimeLineBar {
            get {
                return TimeLinePaneView.TimeLineBar;
            }
        }

        HeaderColumnControl HeaderColumn {
            get {
                return TimeLinePaneView.HeaderColumn;
            }
        }

        public static Color OutOfBoundsBackgroundColor {
            get {
                return System.Drawing.Color.LightGray;
            }
        }

        public static Color SelectedColor {
            get {
                return smSelectedColor;
            }
        }

        public static Color HotColor {
            get {
                return smHotColor;
            }
        }

        readonly static Color smSelectedColor = System.Drawing.Color.FromArgb(183,219,255);
        readonly static Color smHotColor = System.Drawing.Color.FromArgb(133,194,255);
        #endregion
        #endregion
        #region ------------------------------   document management   ------------------------

        /// <summary>
        /// Creates the frame-end line and label, the row lists and an empty selection, so none of
        /// them is null even before Open.
        /// </summary>
        public TimeLineView()
        {
            SuspendLayout();
            
            Dock = DockStyle.Fill;
            DoubleBuffered = true;
            AutoScroll = true;
            this.ResizeRedraw = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;

            mFrameEndLabel = new FrameEndLabel(this);
            mFrameEndLine = new FrameEndLine(this);
            mShapeNodes = new TimeLineNodeCollection(this);
            mSoundNodes = new List<SoundTimeLineNode>();
            mSelection = new Selection();
            ResumeLayout();
        }

        /// <summary>
        /// Disposal of the shape collection is wrapped so that an exception from it does not stop
        /// the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (mShapes != null) {
                    try {
                        mShapes.Dispose();
                        mShapes = null;	// could have been disposed of in Close in error
                    } catch {
                    }
                }
            }
            base.Dispose(disposing);
        }

        public void BeginUpdate()
        {
            mInUpdate++;
        }
        protected void ClearUI()
        {
            Editor ed = MimicTimeLineEditor;
            if (ed != null) {
                ed.ClearUI();
            }
        }

        /// <summary>
        /// Layout and repaint run only when the outermost EndUpdate brings the count back to zero;
        /// an extra call throws.
        /// </summary>
        public void EndUpdate()
        {
            mInUpdate--;
            if (mInUpdate < 0) {
                throw new Exception("Unbalanced EndUpdate()");
            }
            if (mInUpdate == 0) {
                PerformLayout();
                Invalidate();
            }
        }

        public void PerformUpdate()
        {
            if (mInUpdate > 0) {
                return;
            }
            PerformLayout();
            Invalidate();
        }

        /// <summary>
        /// Replaces whatever was shown with the given movie's current frame; null clears the view.
        /// Shapes are added in reverse, so the last shape in the collection becomes row 0.
        /// ResumeLayout runs OnLayout before EndUpdate repaints, and a pending depth-change
        /// selection is then restored against the new rows.
        /// </summary>
        public void Open(MimicMovieFile doc)
        {
            mMovie = doc;
            BeginUpdate();

            if (mShapes != null) {
                mShapes.Dispose();
                mShapes = null;
            }
            ShapeNodes.Clear();
            SoundNodes.Clear();
            SetSelection((Selection)null);
            SuspendLayout();
            if (doc != null) {
                MimicFrameFile frame = doc.CurrentFrameElement;
                XmlNode coll = frame.AquireInnerShapes();
                mShapes = new ShapeCollection(this);
                mShapes.Load(coll);
                for (int i = mShapes.Count - 1; i >= 0; i--) {
                    TimeLineNode tln = CreateTimeLineNode(mShapes[i]);
                    mShapeNodes.Add(tln);
                }
                foreach (MimicSoundObject mso in frame.SoundCollection) {
                    SoundTimeLineNode sni = new SoundTimeLineNode(mso,this);
                    mSoundNodes.Add(sni);
                }
            }
            ResumeLayout(true);	// do the layout but don't redraw yet
            EndUpdate();	// will draw if mInUpdate dropes to 0
            
            TryRestoreSelectionAfterDepthChange();
        }

        /// <summary>
        /// Converts a client y into a shape row index by adding the vertical scroll offset.
        /// Positions above the first row clamp to 0, and positions below the last row clamp to the
        /// last row. For example, y 30 unscrolled is row 1. It returns -1 when there are no rows.
        /// </summary>
        internal int GetRowIndex(int y)
        {
            if (mShapeNodes == null || mShapeNodes.Count <= 0)
                return -1;
            // y is input in screen coordinates form Mouse Event, in Client coordinates of this
            y -= this.AutoScrollPosition.Y;
            if (y < 0)
                return 0;
            if (y > (mShapeNodes.Count-1)*TimeLineView.RowHeight)
                return mShapeNodes.Count-1;
            for(int rowIndex=0;rowIndex<mShapeNodes.Count;rowIndex++) {
                int rowY0 = (rowIndex * TimeLineView.RowHeight);
                int rowY1 = rowY0 + TimeLineView.RowHeight;
                if (y >= rowY0 && y < rowY1) {
                    return rowIndex;
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Selects the row recorded before a depth change and clears the record, so it applies
        /// once; it returns false when nothing was recorded.
        /// </summary>
        internal bool TryRestoreSelectionAfterDepthChange()
        {
            if (mSelectedNodeIndexAfterDepthChange == null)
                return false;
            int nodeIndex = mSelectedNodeIndexAfterDepthChange.Value;
            this.SetSelection(new Selection(this.ShapeNodes[nodeIndex]));
            mSelectedNodeIndexAfterDepthChange = null;
            return true;
        }

        /// <summary>
        /// Writes frame attributes for attribute or iattribute paths. TimeSpanSeconds is stored as
        /// TimeSpan in milliseconds, so 4.5 becomes 4500. The bar and the view are laid out again
        /// because the frame length may have changed.
        /// </summary>
        public virtual void SetProperty(PropertyPath path, object value)
        {
            if (path.TryGetAt(0) == "attribute" || path.TryGetAt(0) == "iattribute") {
                string name = path.TryGetAt(1);
                if (name == "TimeSpanSeconds") {
                    value = Value.GetFloatValue(value,0.0F)*1000.0F;
                    name = "TimeSpan";
                }
                XmlNodeWrapper.SetAttribute(FrameSource,name,value);
                this.TimeLineBar.PerformLayout();
                this.PerformLayout();
                return;
            }
            throw new ArgumentException("Not a valid property: " + path.ToString());
        }

        /// <summary>
        /// Reads frame attributes; TimeSpanSeconds reads TimeSpan and divides by 1000, with 10000
        /// as the default, so a missing value reads as 10 seconds. Any other path returns
        /// defaultValue.
        /// </summary>
        public virtual object TryGetProperty(PropertyPath path, object defaultValue)
        {
            if (path.TryGetAt(0) == "attribute" || path.TryGetAt(0) == "iattribute") {
                string name = path.TryGetAt(1);
                if (name == "TimeSpanSeconds") {
                    if (defaultValue == null) {
                        defaultValue = 10000;
                    }
                    name = "TimeSpan";
                    string val = XmlNodeWrapper.GetAttributeString(FrameSource,name,Value.GetStringValue(defaultValue));
                    return Value.GetFloatValue(val,0.0F)/1000.0F;
                } else {
                    return XmlNodeWrapper.GetAttributeString(FrameSource,name,Value.GetStringValue(defaultValue));
                }
            }
            return defaultValue;
        }

        public object LookupAttribute(string prop)
        {
            PropertyPath path = new PropertyPath("attribute",prop);
            return TryGetProperty(path,null);
        }
        /// <summary>
        /// Enabled only for horizontally movable selections that are time-spanned. Each movable row
        /// is shifted 100 ms left. Example: 2500–5000 of 10000 becomes 2400–4900. A start of 50
        /// moves only 50, so both ends move by the same amount, and an end at or below 0 becomes
        /// 1000. With Shift, only the start moves.
        /// </summary>
        protected bool OnEditMoveLeftCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = this.Selection.CanMoveHorizontally && Value.GetBooleanValue(this.Selection.LookupAttribute("TimeSpanned"), false);
                return true;
            }
            if (DraggingShape) {
                cc.Failed = true;
                return true;
            }
            
            StartOperation(cc.Command.OperationName);
            foreach(TimeLineNode tln in Selection) {
                if (tln.CanMoveHorizontally) {
                    int npix = mDefaultPixelPerSecond;
                    int startMSec = (int)(tln.StartTimePercent*TimeLength);	// milliseconds
                    int temp = startMSec;
                    startMSec -= npix;
                    if (startMSec <= 0) {
                        npix = temp;
                        startMSec = 0;
                    }
                    int endMSec = (int)(tln.EndTimePercent*TimeLength);	// milliseconds
                    endMSec -= npix;
                    if (endMSec <= 0) {
                        endMSec = 1000;
                    }
                    RunSetPropertyOperation("StartTime", Value.GetStringValue(startMSec/(float)TimeLength), null);
                    if (ModifierKeys != Keys.Shift) {
                        RunSetPropertyOperation("EndTime", Value.GetStringValue(endMSec/(float)TimeLength), null);
                    }
                }
            }
            RunOperation();
            return true;
        }
        /// <summary>
        /// Mirror of the left move. Example: end 9950 in a 10000 ms frame can only move 50, so the
        /// end becomes 10000 and the start also moves 50. The start is capped at 1000 ms before the
        /// frame end. With Shift, only the end moves.
        /// </summary>
        protected bool OnEditMoveRightCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = this.Selection.CanMoveHorizontally && Value.GetBooleanValue(this.Selection.LookupAttribute("TimeSpanned"), false);
                return true;
            }
            if (DraggingShape) {
                cc.Failed = true;
                return true;
            }

            StartOperation(cc.Command.OperationName);
            foreach(TimeLineNode tln in Selection) {
                if (tln.CanMoveHorizontally) {
                    int npix = mDefaultPixelPerSecond;
                    int startMSec = (int)(tln.StartTimePercent*TimeLength);	// milliseconds
                    int endMSec = (int)(tln.EndTimePercent*TimeLength);	// milliseconds
                    int temp = endMSec;
                    endMSec += npix;
                    if (endMSec > TimeLength) {
                        npix = TimeLength-temp;
                        endMSec = TimeLength;
                    }
                    startMSec += npix;
                    if (startMSec > TimeLength - 1000) {
                        startMSec = TimeLength - 1000;
                    }
                    RunSetPropertyOperation("EndTime", Value.GetStringValue(endMSec/(float)TimeLength), null);
                    if (ModifierKeys != Keys.Shift) {
                        RunSetPropertyOperation("StartTime", Value.GetStringValue(startMSec/(float)TimeLength), null);
                    }
                }
            }
            RunOperation();
            return true;
		}
        
        /// <summary>
        /// Moves the single selected row up one row by writing zIndex Count-NodeIndex, one more
        /// than its row gives it. For example, with 5 rows, row 2 gets 3. The row above is recorded
        /// for reselection.
        /// </summary>
        protected bool OnEditMoveUpCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = this.Selection.CanMoveHorizontally && this.Selection.Count == 1 && SelectedNode.NodeIndex > 0;
                return true;
            }
            if (DraggingShape) {
                cc.Failed = true;
                return true;
            }

            StartOperation(cc.Command.OperationName);
            
            if (this.Selection.Count == 1) {
                TimeLineNode tln = SelectedNode;
                if (tln.NodeIndex > 0) {
                    mSelectedNodeIndexAfterDepthChange = tln.NodeIndex - 1;

                    int zIndex = ShapeNodes.Count-tln.NodeIndex;
                    RunSetPropertyOperation("zIndex",Value.GetStringValue(zIndex),cc.Command.OperationName);
                    MimicTimeLineEditor.Project.CurrentEditableMovie.ShapeCollectionChangeCount++;
                    MimicTimeLineEditor.Project.CurrentEditableMovie.ShapesChangeCount++;
                }
            }
            
            RunOperation();
            return true;
        }

        /// <summary>
        /// Moves the single selected row down one row by writing zIndex Count-NodeIndex-2; with 5
        /// rows, row 2 gets 1. The row below is recorded for reselection.
        /// </summary>
        protected bool OnEditMoveDownCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = this.Selection.CanMoveHorizontally && this.Selection.Count == 1 && SelectedNode.NodeIndex < ShapeNodes.Count-1;
                return true;
            }
            if (DraggingShape) {
                cc.Failed = true;
                return true;
            }

            StartOperation(cc.Command.OperationName);
            
            if (this.Selection.Count == 1) {
                TimeLineNode tln = SelectedNode;
                if (tln.NodeIndex < ShapeNodes.Count-1) {
                    mSelectedNodeIndexAfterDepthChange = tln.NodeIndex + 1;

                    int zIndex = ShapeNodes.Count-tln.NodeIndex-2;
                    RunSetPropertyOperation("zIndex",Value.GetStringValue(zIndex),cc.Command.OperationName);
                    MimicTimeLineEditor.Project.CurrentEditableMovie.ShapeCollectionChangeCount++;
                    MimicTimeLineEditor.Project.CurrentEditableMovie.ShapesChangeCount++;
                }
            }
            
            RunOperation();
            return true;
        }


        /// <summary>
        /// Flips the condition-indicator setting, which is also saved to the registry, and
        /// repaints.
        /// </summary>
        protected bool OnViewToggleShowConditionsCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = true;
                cc.Checked = DrawConditionIndicators;
                return true;
            }
            DrawConditionIndicators = !DrawConditionIndicators;
            this.Invalidate();
            return true;
        }

        /// <summary>
        /// Both properties commands are handled by the movie editor's view once enabled.
        /// </summary>
        protected bool OnEditPropertiesCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanRunProperties && CurrentFrame != null && CurrentFrame.Movie.Editor != null;
                return true;
            }
            return CurrentFrame.Movie.Editor.EditorView.OnCommand(cc);
        }

        protected bool OnEditFramePropertiesCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = CurrentFrame != null && CurrentFrame.Movie != null && CurrentFrame.Movie.Editor != null;
                return true;
            }
            return CurrentFrame.Movie.Editor.EditorView.OnCommand(cc);
        }

        /// <summary>
        /// When no redo is pending, this command instead repeats the last undoable operation, if
        /// this view started it and its first change is a property change. It applies that change's
        /// property bag to the current selection, and only when the selection differs from the one
        /// the operation ended with.
        /// </summary>
        protected bool OnEditRedoCommand(CommandContext cc)
        {
            if (OperationManager.CanRedo) {
                return false;
            }
            if (OperationManager.CanUndo == false) {
                return false;
            }
            Operation op = OperationManager.FirstUndo;
            if (op.Originator != this) {
                return false;
            }
            if ((op.Changes[0] is PropertyChange) == false) {
                return false;
            }
            Selection sel = op.SelectionAfterDo as Selection;
            if (sel.EqualTo(this.Selection)) {
                return false;
            }
            if (cc.InUpdate) {
                cc.Enabled = true;
                cc.Caption = string.Format("Repeat {0}",op.Name);
                return true;
            }
            ClearUI();
            PropertyChange pc = op.Changes[0] as PropertyChange;
            PropertyBag pb = pc.PropertyBag;
            Operation repeatOperation = StartOperation(op.Name);
            repeatOperation.AddChange(new PropertyChange(SelectionAsPropertyHolder,pb));
            repeatOperation.Run();
            return true;
        }

        /// <summary>
        /// Deletes only a selected sound; with no sound selected it returns false, so the command
        /// continues down the responder chain.
        /// </summary>
        protected bool OnEditDeleteCommand(CommandContext cc)
        {
            SoundTimeLineNode sni = this.SelectedSound;
            if (sni == null) {
                return false;
            }
            if (cc.InUpdate) {
                cc.Enabled = true;
                return true;
            }
            bool ok = TryRemove(sni);
            if (ok == false) {
                cc.Failed = true;
            } else {
                SelectedSound = null;
            }
            return true;
        }
        
        protected bool OnEditRemoveSoundObjectCommand(CommandContext cc)
        {
            SoundTimeLineNode sni = this.SelectedSound;
            if (cc.InUpdate) {
                cc.Enabled = sni != null;
                return true;
            }
            bool ok = TryRemove(sni);
            if (ok == false) {
                cc.Failed = true;
            } else {
                SelectedSound = null;
            }
            return true;
        }

        /// <summary>
        /// Returns false when there is no sound, movie or current frame. Otherwise it removes the
        /// sound's source from the frame in one operation.
        /// </summary>
        private bool TryRemove(SoundTimeLineNode sound)
        {
            if (sound == null) {
                return false;
            }
            MimicMovieFile doc = Movie;
            if (doc == null) {
                return false;
            }
            MimicFrameFile frame = doc.CurrentFrameElement;
            if (frame == null) {
                return false;
            }
            Operation op = StartOperation("Remove Sound");
            op.AddChange(new RemoveSoundObjectEditorChange(frame, sound.Source));
            op.Run();
            return true;
        }

        /// <summary>
        /// Sets TimeSpanned on the selection to the opposite of its current checked state, written
        /// as a boolean string.
        /// </summary>
        protected bool OnEditShapeTimeSpannedCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanRunProperties;
                cc.Checked = Value.GetBooleanValue(this.Selection.LookupAttribute("TimeSpanned"), false);
                return true;
            }
            RunSetPropertyOperation("TimeSpanned", (!cc.Checked).ToString(), cc.Command.OperationName);
            return true;
		}

        /// <summary>
        /// During update, the track bar is seeded with the current scale if it has no value. An int
        /// value becomes the new scale, and the zoom buttons are asked to refresh their enabled
        /// state.
        /// </summary>
        protected bool OnTimeLineScaleTrackBarCommand(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = true;
                if (cc.Value == null) {
                    cc.Value = this.PixelPerSecond;
                }
                return true;
            }
            if (cc.Value is int) {
                PixelPerSecond = (int)cc.Value;
                OnLayout();	// doesn't redraw
                this.Invalidate();
                this.TimeLineBar.Invalidate();

                // refreshes the "zoom in" and "zoom out" commands so they stay
                // in sync with the current scale.
                if (this.MimicTimeLineEditor != null && this.MimicTimeLineEditor.ToolStrips != null) {
                    foreach (ToolStrip ts in this.MimicTimeLineEditor.ToolStrips.Values) {
                        foreach (ToolStripItem tsi in ts.Items) {
                            if (tsi.Tag is Command) {
                                Command c = tsi.Tag as Command;
                                if (c is ViewTimeLineScaleIncreaseCommand || c is ViewTimeLineScaleDecreaseCommand) {
                                   c.InitiateUpdate(false);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds 30 and rounds down to a multiple of 30, capped at the track-bar maximum. Example:
        /// 100 becomes 120, and 120 becomes 150.
        /// </summary>
        protected bool OnViewTimeLineScaleIncreaseCommand(CommandContext cc)
        {
            int max = TimeLineScaleTrackBarCommand.Maximum;
            if (cc.InUpdate) {
                cc.Enabled = PixelPerSecond < max;
                return true;
            }
            int t = PixelPerSecond + smTimeLineScaleChange;
            int r = t % smTimeLineScaleChange;
            if (r > 0) {
                t -= r;
            }
            if (t > max) {
                t = max;
            }
            PixelPerSecond = t;
            OnLayout();	// doesn't redraw
            this.Invalidate();
            this.TimeLineBar.Invalidate();
            return true;
        }

        /// <summary>
        /// Subtracts 30 and rounds up to a multiple of 30, held at the track-bar minimum. Example:
        /// 100 becomes 90, and 90 becomes 60.
        /// </summary>
        protected bool OnViewTimeLineScaleDecreaseCommand(CommandContext cc)
        {
            int min = TimeLineScaleTrackBarCommand.Minimum;
            if (cc.InUpdate) {
                cc.Enabled = PixelPerSecond > min;
                return true;
            }
            int t = PixelPerSecond - smTimeLineScaleChange;
            int r = t%smTimeLineScaleChange;
            if (r > 0) {
                t += smTimeLineScaleChange - r;
            }
            if (t < min) {
                t = min;
            }
            PixelPerSecond = t;
            OnLayout();	// doesn't redraw
            this.Invalidate();
            this.TimeLineBar.Invalidate();
            return true;
        }

        /// <summary>
        /// Resets the scale to 100 pixels per second; disabled when the scale is already 100.
        /// </summary>
        protected bool OnViewTimeLineScale100Command(CommandContext cc)
        {
            if (cc.InUpdate) {
                cc.Enabled = !(PixelPerSecond == mDefaultPixelPerSecond);
                return true;
            }
            PixelPerSecond = mDefaultPixelPerSecond;
            OnLayout();	// doesn't redraw
            this.Invalidate();
            this.TimeLineBar.Invalidate();
            return true;
        }

        #endregion
        #region ------------------------------   property bag and property path support   ------------------------------

        public IPropertyHolder SelectionAsPropertyHolder {
            get {
                return this.Selection;
            }
        }
        
        public virtual void OnBeforeDoOperation(Operation op)
        {
        }
        
        public virtual void OnBeforeUndoOperation(Operation op)
        {
        }
        
        /// <summary>
        /// Restores the selection recorded on the operation, then lays out and repaints the bar and
        /// the view, since times or depths may have changed.
        /// </summary>
        public virtual void OnAfterDoOperation(Operation op)
        {
            if (op.SelectionAfterDo != null) {
                SetSelection(op.SelectionAfterDo as Selection);
            }
            
            this.TimeLineBar.PerformLayout();
            this.TimeLineBar.Invalidate();
            this.PerformLayout();
            this.Invalidate();
        }
        
        public virtual void OnAfterUndoOperation(Operation op)
        {
            if (op.SelectionAfterUndo != null) {
                SetSelection(op.SelectionAfterUndo as Selection);
            }

            this.TimeLineBar.PerformLayout();
            this.TimeLineBar.Invalidate();
            this.PerformLayout();
            this.Invalidate();
        }
                
        /// <summary>
        /// Writes StartTimeMS on the sound row as one operation.
        /// </summary>
        void RunApplySoundStartTimeOperation(SoundTimeLineNode node, int newStartTimeMS)
        {
            Operation op = StartOperation("Change Sound Start Time");
            PropertyBag pb = new PropertyBag();
            pb[new PropertyPath("attribute","StartTimeMS")] = newStartTimeMS;
            op.AddChange(new PropertyChange(node,pb));
            op.Run();
        }

        /// <summary>
        /// A bag tagged with this view is a frame-level change: the frame may add changes for shape
        /// time spans, and the view itself applies the bag through SetProperty. Any other bag is
        /// applied to each selected row.
        /// </summary>
        public virtual void RunApplyPropertyBagOperation(PropertyBag bag, String pretty)
        {
            Operation op = StartOperation(pretty);
            if (bag.Tag == this) {
                if (Movie != null && Movie.CurrentFrameElement != null) {
                    Movie.CurrentFrameElement.TryAddShapeTimeSpansChanges(op,bag);
                }
                op.AddChange(new PropertyChange(this,bag));
                this.Invalidate();
            } else {
                foreach (TimeLineNode n in mSelection) {
                    op.AddChange(new PropertyChange(n,bag));
                }
            }
            op.Run();
        }
        
        /// <summary>
        /// Marks this view as the originator, which the repeat command checks, and records a copy
        /// of the current selection to restore after do.
        /// </summary>
        public virtual Operation StartOperation(string name)
        {
            Operation op = OperationManager.StartOperation(name);
            op.Originator = this;
            op.SelectionAfterDo = Selection.Duplicate();
            return op;
        }
        
        public virtual void RunOperation()
        {
            OperationManager.CurrentOperation.Run();
        }

        /// <summary>
        /// Shape-level change applied to every selected row, since the bag has no Tag.
        /// </summary>
        public void RunSetPropertyOperation(string prop, string val, string pretty)
        {
            PropertyBag bag = new PropertyBag();
            bag[new PropertyPath("attribute",prop)] = val;
            RunApplyPropertyBagOperation(bag,pretty);
        }

        /// <summary>
        /// Frame-level change: tagging the bag with this view routes it to SetProperty on the
        /// frame.
        /// </summary>
        public void RunSetFramePropertyOperation(string prop, string val, String pretty)
        {
            PropertyBag bag = new PropertyBag();
            bag.Tag = this;
            bag[new PropertyPath("attribute",prop)] = val;
            RunApplyPropertyBagOperation(bag,pretty);
        }
        #endregion
    }
}
