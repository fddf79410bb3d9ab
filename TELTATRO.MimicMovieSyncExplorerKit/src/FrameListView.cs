/*
 * Shows a movie's normal frames as a scrolling grid of thumbnail nodes and keeps it in step with a
 * companion view (AlterEgo), sharing its scroll position, selected frame index, node size and
 * content height. Open builds one node per frame, OnLayout and TryLayoutNodes place the nodes in
 * cells sized for both views, and OnPaint draws them shifted by the scroll origin. Pressing on a
 * node and moving more than 20 pixels drags it vertically; the other nodes reflow around it, and
 * on release the movie editor is asked to move the frame. Commands go first to the selected node,
 * then to handlers here, and otherwise to the movie editor. Edits run as Operations from
 * StartOperation, whose do and undo callbacks restore the selection and end any pending cut.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.XmlKit;
using TELTATRO.MimicMovieExplorerKit;

namespace TELTATRO.MimicMovieSyncExplorerKit {

    public class FrameListView : PaneView, IResponder, IPasteboardOwner, IOperationOriginator {

        #region IPropertyHolder implementation

        /// <summary>
        /// Property edits from the properties dialog and from repeat apply to the current
        /// Selection, which acts as the property holder.
        /// </summary>
        public IPropertyHolder SelectionAsPropertyHolder {
            get { return Selection; }
        }

        #endregion

        #region IOperationOriginator implementation

        /// <summary>
        /// StartOperation stores the selection from when the operation began, so after it runs that
        /// selection comes back. A value that is not a Selection casts to null, and SetSelection
        /// then falls back to an empty selection. Clearing CutSelection ends any pending cut and
        /// stops its blink timer.
        /// </summary>
        public virtual void OnAfterDoOperation(Operation op) {
            if (op.SelectionAfterDo != null) {
                SetSelection(op.SelectionAfterDo as Selection);
            }
            CutSelection = null;
        }

        /// <summary>
        /// Same as after a do, but uses the selection the operation carries for undo. A pending cut
        /// is dropped here too, because the nodes it refers to may have changed.
        /// </summary>
        public virtual void OnAfterUndoOperation(Operation op) {
            if (op.SelectionAfterUndo != null) {
                SetSelection(op.SelectionAfterUndo as Selection);
            }
            CutSelection = null;
        }

        public virtual void OnBeforeDoOperation(Operation op) {
            // nothing to do here.
        }

        public virtual void OnBeforeUndoOperation(Operation op) {
            // nothing to do here.
        }

        /// <summary>
        /// Wraps one property change of the whole selection in a single undoable operation named by
        /// pretty.
        /// </summary>
        public virtual void RunApplyPropertyBagOperation(PropertyBag bag, string pretty) {
            Operation op = StartOperation(pretty);
            op.AddChange(new PropertyChange(SelectionAsPropertyHolder, bag));
            op.Run();
        }

        /// <summary>
        /// Each operation started here names this view as its Originator, so the operation manager
        /// calls the On...Operation callbacks above, and OnEditRedoCommand can tell which
        /// operations came from this view. A duplicate of the current selection becomes
        /// SelectionAfterDo.
        /// </summary>
        public virtual Operation StartOperation(string name) {
            Operation op = OperationManager.StartOperation(name);
            op.Originator = this;
            op.SelectionAfterDo = Selection.Duplicate();
            return op;
        }

        #endregion

        // MACH-6546 (4) Make FrameListView adjust width of nodes to keep constant ratio
        private Size? TryGetLocalMinNodeSize() {

            // Works out one node's size from this view alone. By default the cell is 170 wide and
            // keeps the movie's aspect ratio: an 800x600 movie gives 170/800*600 = 127.5,
            // truncated to 127, plus the label height. In one-column mode the width fills the
            // client area less both margins: a client width of 300 gives 284, scale 0.355, height
            // round(213) = 213, plus 5 and the label. Any exception gives null, which callers
            // treat as "cannot lay out now".
            try {

                // With no nodes, no movie or a zero-width client area there is nothing to measure,
                // so null tells the caller to skip layout.
                if (mNodes == null || mMovie == null ||  ClientRectangle.Width == 0) {
                    return null;
                }

                int movieWidth  = mMovie.OuterWidth;
                int movieHeight = mMovie.OuterHeight;

                const int colWidth = 170;

                int w = colWidth;
                int h = (int)((float)w / (float)movieWidth * movieHeight);
                h += Font.Height; // room for node label

                // The test uses the full control Width, so one column is used when the control is
                // 425 pixels wide or less, or when ForceOneColumn is set.
                if (mForceOneColumn || Width <= colWidth * 2.5) {
                    w = ClientRectangle.Width - 2 * mLeftMargin; // (constant leftmargin and rightmargin)
                    float scale = (float)w / (float)movieWidth;
                    h = (int)Math.Round(movieHeight * scale);
                    h += 5; // lift node frame to compensate initial indent: probably for drawing the 'new node' insert mark
                    h += Font.Height; // room for node label
                }

                return new Size(w, h);

            } catch {
                return null;
            }

        }
        
        // make both views (MimicMovieSyncExplorer and MimicMovieDiffExplorer) the same size
        private Size? TryGetGlobalMinNodeSize() {

            // Both views must use the same cell size so their rows line up. The result takes the
            // larger width and the larger height of the two views. If this view cannot measure,
            // the result is null even when the companion could.
            Size? local = TryGetLocalMinNodeSize();
            if (local == null) {
                return null;
            }

            // When the companion cannot measure, the local size is used alone.
            Size? alterEgo = AlterEgo.TryGetLocalMinNodeSize();
            if (alterEgo != null) {
                
                return new Size(
                    Math.Max (local.Value.Width,  alterEgo.Value.Width),
                    Math.Max (local.Value.Height, alterEgo.Value.Height)
                );

            }

            return local;

        }

        /// <summary>
        /// User scrolling is copied to the companion. mWithinAutoScroll is raised while the
        /// companion is moved, so if that move comes back into this OnScroll it returns at once
        /// instead of bouncing between the views.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se) {

            if (mWithinAutoScroll > 0) {
                return;
            }

            base.OnScroll(se);

            try {

                mWithinAutoScroll++;
                if (mAlterEgo != null) {
                    // AutoScrollPosition reads as negative offsets but is set with positive ones,
                    // hence the negation. Scrolled 200 down, it reads Y = -200, and the companion
                    // is given 200.
                    mAlterEgo.AutoScrollPosition = new Point(
                        -AutoScrollPosition.X,
                        -AutoScrollPosition.Y
                    );
                }

            } finally {
                
                mWithinAutoScroll--;           
           
            }

        }

        // reference:
        //     http://stackoverflow.com/questions/7125360/how-do-i-scroll-a-c-sharp-forms-panel-within-its-nested-panel
        public void ScrollToVisible(Rectangle r) {

            // ScrollControlIntoView needs a child control. A hidden one is created on first use
            // and kept in mScrollControl for later calls.
            if (mScrollControl == null) {
                mScrollControl = new Control();
                mScrollControl.Visible = false;
                Controls.Add(mScrollControl);
            }

            // r is in content coordinates and child bounds are in client coordinates. Adding the
            // non-positive scroll offset converts between them: a Top of 500 while scrolled by 200
            // becomes 300.
            mScrollControl.Bounds = r;
            mScrollControl.Left += AutoScrollPosition.X;
            mScrollControl.Top  += AutoScrollPosition.Y;

            ScrollControlIntoView(mScrollControl);

        }

        /// <summary>
        /// Node bounds are in content coordinates. DisplayRectangle's origin moves with the scroll
        /// offset, so adding it gives the client rectangle to invalidate.
        /// </summary>
        public void InvalidateNode(Rectangle r) {
            r.X += this.DisplayRectangle.X;
            r.Y += this.DisplayRectangle.Y;
            base.Invalidate(r);
        }

        protected override void OnLayout(LayoutEventArgs e) {
            
            // Layout is where we give the size to the AutoScrollFrame,
            // thereby setting the owner rectangle size:
            if (mNodes == null || mMovie == null) {

                AutoScrollMinSize = new Size(0, 0);

            } else {

                // A zero client width gives no usable column count, so layout keeps the previous
                // AutoScrollMinSize.
                if (ClientRectangle.Width != 0) {

                    Size? size = TryLayoutNodes();
                    if (size == null) {
                        // When node sizes cannot be computed, layout stops here and base.OnLayout
                        // is not called.
                        return;
                    }

                    if (AlterEgo != null) {

                        // The taller scroll extent wins and is given to both views, so they scroll
                        // the same distance. If this view needs 900 and the companion 1200, this
                        // view takes the companion's whole size, width included.
                        Size s = AlterEgo.AutoScrollMinSize;

                        if (s.Height < size.Value.Height) {
                            // force alter ego height to be the same
                            AlterEgo.AutoScrollMinSize = size.Value;
                        } else if(size.Value.Height < AlterEgo.AutoScrollMinSize.Height) {
                            // force local height to be the same
                            size = AlterEgo.AutoScrollMinSize;
                        }
                    }

                    AutoScrollMinSize = size.Value;

                }

            }
            base.OnLayout(e);
        }

        protected override void OnPaint(PaintEventArgs e) {

            base.OnPaint(e);

            // The graphics is shifted by the scroll origin, so nodes can draw in content
            // coordinates and still land in the right place on screen.
            e.Graphics.TranslateTransform(
                DisplayRectangle.X,
                DisplayRectangle.Y
            );
            
            // An editor with no project gets a placeholder text, and no nodes are drawn.
            if (MimicMovieSyncExplorer != null && MimicMovieSyncExplorer.Project == null) {

                string s = "(no movie is loaded)";
                e.Graphics.DrawString(s, Font, Brushes.Gray, 10, 10);
                return;

            }

            if (mMovie == null) {

                string s = "(no movie is loaded)";
                e.Graphics.DrawString(s, Font, Brushes.Gray, 10, 10);

            } else {

                FrameListViewPaintEventArgs fe = new FrameListViewPaintEventArgs(e);

                foreach (FrameNode node in mNodes) {

                    // The dragged node is skipped in the loop and painted after all the others, so
                    // it appears on top of the nodes it overlaps.
                    if (Dragging && node == SelectedNode) {
                        continue; // node will get painted later
                    }

                    Rectangle r = node.Bounds;

                    // ClipRectangle is in client coordinates, so the bounds are shifted by hand
                    // just for the visibility test. Nodes outside the invalidated area are not
                    // painted.
                    r.X += DisplayRectangle.X;
                    r.Y += DisplayRectangle.Y;

                    if (!r.IntersectsWith(e.ClipRectangle)) {
                        continue;
                    }

                    node.OnPaint(fe);

                }

                if (Dragging) {
                    SelectedNode.OnPaint(fe);
                }

            }

        }

        /// <summary>
        /// Places nodes row by row in cells of the shared size, with columns = client width / cell
        /// width and at least 1: a width of 600 with 170-wide cells gives 3. During a drag, the
        /// dragged node is left out of the loop. The first cell that contains its center is kept
        /// for it and gets its ColIndex and NodeIndex, and the current node moves on to the next
        /// cell, so the others open a gap. Returns the content size: one cell wide and as tall as
        /// the rows.
        /// </summary>
        private Size? TryLayoutNodes() {

            Size? globalMinNodeSize = TryGetGlobalMinNodeSize();

            if (globalMinNodeSize == null) {
                return null;
            }

            // Bounds get the shared cell while Size gets this view's own size.
            Size? localMinNodeSize = TryGetLocalMinNodeSize(); // Dragged node must use local value
            if (localMinNodeSize == null) {
                return null;
            }

            int itemWidth  = globalMinNodeSize.Value.Width;
            int itemHeight = globalMinNodeSize.Value.Height;
            int windowWidth = ClientRectangle.Width;

            int cols = Math.Max(1, windowWidth / itemWidth);

            int col = 0;
            int x = mLeftMargin;
            int y = 0;
            int i = 0;

            // ColCount never exceeds the node count: 2 nodes with room for 3 columns gives 2.
            mColCount = Math.Min(mNodes.Count, cols);
            mColWidth = itemWidth;

            bool foundSpot = false;

            // MACH-6523-6563
            foreach (FrameNode node in mNodes) {

                if (Dragging && node == SelectedNode) {
                    continue; // node will get layed out later              
                }

                Rectangle nodeRect = new Rectangle(x, y, itemWidth, itemHeight);

                if (Dragging && !foundSpot) {

                    if (nodeRect.Contains(SelectedNode.Bounds.GetCenter())) {

                        SelectedNode.ColIndex = col++;
                        SelectedNode.NodeIndex = i++;

                        if (col == cols) {
                            col = 0;
                            x = mLeftMargin;
                            y += itemHeight;
                        } else {
                            x += itemWidth;
                        }

                        nodeRect = new Rectangle(x, y, itemWidth, itemHeight);
                        foundSpot = true;

                    }

                }

                // A cached bitmap is thrown away only when the cell size changes. A node that just
                // moves keeps its cached bitmap.
                if (!nodeRect.Size.Equals(node.Bounds.Size)) {
                    node.FlushCachedBitmap();
                }
                node.Bounds = nodeRect;
                node.Size = localMinNodeSize.Value;

                node.ColIndex = col++;
                node.NodeIndex = i++;

                if (col == cols) {
                    col = 0;
                    x = mLeftMargin;
                    y += itemHeight;
                } else {
                    x += itemWidth;
                }

            }

            // A dragged node whose center lies in no cell takes the index after the last node, so
            // a drop below the grid moves the frame to the end.
            if (Dragging && !foundSpot) {
                SelectedNode.ColIndex = col;
                SelectedNode.NodeIndex = i;
            }

            // Once the rows reach beyond the visible height less 16 pixels, one more cell height
            // is added to the scroll extent. With a client height of 400 and y = 510, the extent
            // becomes 510 plus the cell height.
            if (y > (ClientRectangle.Height - 16)) {
                y += itemHeight;
            }

            return new Size(itemWidth, y);

        }

        /// <summary>
        /// Turns a client point into content coordinates, the inverse of the shift in
        /// InvalidateNode, so it can be tested against node bounds.
        /// </summary>
        public Point PointToShape(Point p) {
            p.X -= this.DisplayRectangle.X;
            p.Y -= this.DisplayRectangle.Y;
            return p;
        }

        /// <summary>
        /// Enter opens the properties dialog through the command router and consumes the key, but
        /// only when there is a primary node. Otherwise the key goes to default handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {

            if (keyData == Keys.Enter) {

                if (Selection != null && Selection.PrimaryNode != null) {
                    CommandRouter.TryInvoke(
                        this,
                        this,
                        new EditPropertiesCommand()
                    );
                    return true;
                }

            }

            return base.ProcessCmdKey(ref msg, keyData);
        }


        #region MouseOver Handling

        /// <summary>
        /// HotNode is the node under the pointer as tracked by OnMouseMove. It is null after the
        /// mouse leaves.
        /// </summary>
        public FrameNode HotNode {
            get {
                return mLastNode;
            }
        }

        /// <summary>
        /// Dragging is true only while the button is held and the drag threshold has been passed.
        /// The setter only stores the flag.
        /// </summary>
        public bool Dragging {
            get {
                return mMouseIsDown && mDragging;
            }
            private set {
                mDragging = value;
            }
        }

        #endregion

        /// <summary>
        /// Returns the first node in collection order whose bounds contain the point, or null over
        /// empty space.
        /// </summary>
        public FrameNode GetNodeAt(Point p) {
            p = PointToShape(p);
            foreach (FrameNode node in Nodes) {
                if (node.Bounds.Contains(p)) {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Wheel scrolling during a drag would otherwise move the content under the dragged node.
        /// The scroll change is added to the node's anchor: scrolling 120 down moves
        /// AutoScrollPosition.Y from 0 to -120, so upd.Y = 120. The new position is also copied to
        /// the companion.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            Point oldScrollPos = AutoScrollPosition;
            base.OnMouseWheel(e);
            Point newScrollPos = AutoScrollPosition;
            Point upd = new Point(
                oldScrollPos.X - newScrollPos.X,
                oldScrollPos.Y - newScrollPos.Y
            );
            mSelectedNodeAnchorPoint.X += upd.X;
            mSelectedNodeAnchorPoint.Y += upd.Y;
            AlterEgo.AutoScrollPosition = new Point(
                -AutoScrollPosition.X,
                -AutoScrollPosition.Y
            );
        }

        /// <summary>
        /// A double click opens the old frame in the movie editor, but only in the old-version pane
        /// and only when an editor exists.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e) {

            base.OnDoubleClick(e);

            if (mNoEditor || mMovie == null) {
                return;
            }

            IMimicMovieEditor movieEditor = mMovie.Project.CurrentMovieEditor;

            if (movieEditor == null || !OldVersion) {
                return;
            }

            CommandRouter.TryInvoke(
                movieEditor.EditorView,
                this,
                new ViewOldVersionFrameCommand()
            );

        }

        /// <summary>
        /// The view takes focus so keyboard commands route here. A click on empty space is ignored:
        /// it sets no anchor, no mouse-down flag, and base is not called.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {

            Focus();

            Point p = new Point(e.X, e.Y);
            FrameNode node = GetNodeAt(p);
            
            if (node == null) {
                return;
            }

            // A right click on a node that is already selected keeps a multi-selection intact for
            // the context menu.
            if (e.Button == MouseButtons.Right) {
                if (Selection.Contains(node)) {
                    return; // do not change selection on right button click
                }
            }

            // Modifiers are tested for equality, so Ctrl and Shift held together match neither
            // test and act as a plain click.
            bool ctrlKeyDown  = (ModifierKeys == Keys.Control);
            bool shiftKeyDown = (ModifierKeys == Keys.Shift);

            if (ctrlKeyDown) {
                Selection sel = new Selection(Selection);
                if (Selection.Contains(node)) {
                    sel.Remove(node);
                } else {
                    sel.Add(node);
                }
                SetSelection(sel);
            } else if (shiftKeyDown) {
                Selection sel = new Selection(Selection);
                sel.AddUpTo(node);
                SetSelection(sel);
            } else {
                SelectedNode = node;
            }

            // OnMouseMove measures the drag threshold from the pointer anchor, and OnMouseUp
            // compares against the node's starting index to decide whether a move took place.
            mAnchorPoint = e.Location;
            mMouseIsDown = true;

            if (SelectedNode != null) {
                mSelectedNodeAnchorPoint = SelectedNode.Bounds.Location;
                mSelectedNodeAnchorIndex = SelectedNode.NodeIndex;
            }

            base.OnMouseDown(e);      
        }

        /// <summary>
        /// Capturing the mouse on entry keeps move events coming when the pointer leaves, so
        /// OnMouseMove can notice the exit itself.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e) {
            if (!Enabled) {
                return;
            }
            Capture = true;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Runs only while captured. It releases capture and repaints the last hot node so its
        /// highlight goes away.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) {

            if (!Enabled) {
                return;
            }

            if (!Capture) {
                return;
            }
            
            Capture = false;

            if (mLastNode != null) {
                mLastNode.Invalidate();
                mLastNode = null;
            }

            base.OnMouseLeave(e);

        }

        protected override void OnMouseMove(MouseEventArgs e) {

            if (!Enabled) {
                return;
            }

            Point p = e.Location;
            Rectangle r = new Rectangle(0, 0, Width, Height);
            // While captured, leaving is detected by hand: with no button held and the pointer
            // outside the control, a leave is raised.
            if (!mMouseIsDown && !r.Contains(p) && Capture) {
                OnMouseLeave(e);
                return;
            }

            if (mMouseIsDown && !Dragging) {
                // A drag starts only after the pointer is more than 20 pixels (by GetDistance)
                // from where the button went down. The companion is repainted in case the drop
                // fails.
                if (e.Location.GetDistance(mAnchorPoint) > 20) {
                    Dragging = true;
                    AlterEgo.Invalidate(); // we need to invalidate drag source in case the drop fails
                }
            }

            if (Dragging) {

                // Only Y follows the pointer, so the node slides vertically. With the node at Y
                // 340 when pressed at 100, a pointer at 160 puts it at 400. TryLayoutNodes then
                // reflows the others around it.
                SelectedNode.Bounds = new Rectangle(
                    SelectedNode.Bounds.X,
                    mSelectedNodeAnchorPoint.Y + e.Location.Y - mAnchorPoint.Y,
                    SelectedNode.Bounds.Width,
                    SelectedNode.Bounds.Height
                );

                TryLayoutNodes();

                this.Invalidate();

            }

            // When the hot node changes, both the old and the new hot node are invalidated so both
            // repaint.
            FrameNode node = GetNodeAt(p);

            if (node != mLastNode) {
                if (mLastNode != null) {
                    mLastNode.Invalidate();
                }
                mLastNode = node;
                if (mLastNode != null) {
                    mLastNode.Invalidate();
                }
            }
                
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e) {

            if (!Enabled) {
                return;
            }

            if (Dragging) {

                // A move is requested only if the drop changed the node's index. In the
                // old-version pane the movie is taken from the companion's field.
                if (mSelectedNodeAnchorIndex != SelectedNode.NodeIndex) {

                    MimicMovieFile movie = OldVersion ? AlterEgo.mMovie : mMovie;
                    MimicFrameFile frame = SelectedNode.Source;
                    int index = SelectedNode.NodeIndex;

                    movie.Editor.RunMoveFrameOperation(frame, index, true);

                }

                Dragging = false;

                // Rebuilding from the movie throws away the drag positions, so an aborted or
                // refused move snaps back.
                Open(mMovie);

                AlterEgo.Invalidate(); // this is a must in the case of an aborted movement

            }

            mMouseIsDown = false;

            // The base MouseUp event is raised only for buttons other than the left one.
            if (e.Button != MouseButtons.Left) {
                base.OnMouseUp(e);
            }

        }

        /// <summary>
        /// A new strip is created each time and then filled by the overload below.
        /// </summary>
        protected void BuildContextMenu() {
            ContextMenuStrip = Command.NewContextMenuStrip(this);
            BuildContextMenu(ContextMenuStrip);
        }

        /// <summary>
        /// The old-version pane and the new-version pane offer different frame commands, chosen by
        /// OldVersion.
        /// </summary>
        protected virtual void BuildContextMenu(ContextMenuStrip menu) {

            if (OldVersion) {

                new EditFrameMarkAsRemovedCommand().AddTo(this, menu);
                new EditFrameInsertFromOldToNewMovieCommand().AddTo(this, menu);
                new EditFrameMoveUpInOldMovieCommand().AddTo(this, menu);
                new EditFrameMoveDownInOldMovieCommand().AddTo(this, menu);

                Command.AddSeparatorTo(menu);

                new ViewOldVersionFrameCommand().AddTo(this, menu);

            } else {

                new EditFrameMarkAsNewCommand().AddTo(this, menu);
                new EditFrameRemoveCommand().AddTo(this, menu);
                new EditFrameMoveUpInNewMovieCommand().AddTo(this, menu);
                new EditFrameMoveDownInNewMovieCommand().AddTo(this, menu);

                Command.AddSeparatorTo(menu);

                new EditSyncWithOldFrameCommand().AddTo(this, menu);
                new EditSyncWithOldMovieCommand().AddTo(this, menu);
                
            }

        }

        static int WM_CONTEXTMENU = 0x007B; // reference: "Window Messages" in the Win32 API, http://pinvoke.net/default.aspx/user32.TrackPopupMenu

        /// <summary>
        /// Each context-menu message rebuilds the menu before base handling shows it, so its items
        /// match the current pane.
        /// </summary>
        protected override void WndProc(ref Message m) {

            if (m.Msg == WM_CONTEXTMENU) {
                BuildContextMenu();
                ContextMenuStrip = ContextMenuStrip; // force to invoke ContextMenuStrip.set
            }

            base.WndProc(ref m);
        }

        protected bool mUseAltHotState = true;
        /// <summary>
        /// One-column layout is the default until ForceOneColumn is cleared.
        /// </summary>
        private bool mForceOneColumn = true;

        /// <summary>
        /// The node collection is bound to this view, and the selection starts empty rather than
        /// null. Double buffering lets the full repaints during drags draw without flicker.
        /// </summary>
        public FrameListView() {
            this.AutoScroll = true;
            mNodes = new FrameNodeCollection(this);
            mSelection = new Selection();
            DoubleBuffered = true;
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The companion view is set by the owner. Scrolling, selection, layout height and drag
        /// repaints all use it.
        /// </summary>
        public FrameListView AlterEgo {
            get { return mAlterEgo; }
            set { mAlterEgo = value; }
        }

        /// <summary>
        /// AltHotState flips on each tick of the cut timer.
        /// </summary>
        public bool AltHotState {
            get { return mAltHotState; }
        }

        public int ColCount {
            get { return mColCount; }
        }

        /// <summary>
        /// The selected node's own menu is used when it has one. Otherwise the view's menu is used.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip {
            get {
                if (SelectedNode != null && SelectedNode.ContextMenuStrip != null) {
                    return SelectedNode.ContextMenuStrip;
                }
                return base.ContextMenuStrip;
            }
        }

        /// <summary>
        /// mWithinAutoScroll is the re-entry counter for OnScroll. mLeftMargin is used on both
        /// sides in one-column mode.
        /// </summary>
        int mWithinAutoScroll = 0;
        readonly int mLeftMargin = 8;

        public bool ForceOneColumn {
            get {
                return mForceOneColumn;
            }
            set {
                mForceOneColumn = value;
            }
        }

        /// <summary>
        /// If the movie's change count differs from the one recorded at Open, the nodes are
        /// rebuilt. Otherwise only changed thumbnails are refreshed.
        /// </summary>
        public void InitiateUpdate() {
            if (mMovie != null && mMovie.ChangeCount != mMovieChangeCount) {
                Open(mMovie);
            } else {
                CurrentFrameWasChanged();
            }
        }
        /// <summary>
        /// Drag state: the pointer at mouse-down in client coordinates, plus the dragged node's
        /// location in content coordinates and its index at mouse-down.
        /// </summary>
        Point mAnchorPoint = new Point();
        Point mSelectedNodeAnchorPoint = new Point();
        int mSelectedNodeAnchorIndex = 0;
        FrameNode mLastNode = null;
        bool mMouseIsDown = false;
        bool mDragging = false;
        Selection mSelection = null;
        public bool InUpdate {
            get {
                return mInUpdate > 0;
            }
        }

        int mColCount = 0;
        int mColWidth = 0;
        MimicMovieFile mMovie = null;
        /// <summary>
        /// Counters recorded by Open and compared by InitiateUpdate and CurrentFrameWasChanged to
        /// detect changes to the movie.
        /// </summary>
        int mMovieChangeCount = 0;
        int mMovieAnyFrameChangeCount = 0;
        FrameNodeCollection mNodes = null;
        /// <summary>
        /// Looked up through the command router on each access. It is null when the view does not
        /// sit under a MimicMovieSyncExplorer.
        /// </summary>
        public MimicMovieSyncExplorer MimicMovieSyncExplorer {
            get {
                return CommandRouter.FindEditor(this) as MimicMovieSyncExplorer;
            }
        }
        public FrameNodeCollection Nodes {
            get {
                return mNodes;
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
        public OperationManager OperationManager {
            get {
                return MimicMovieSyncExplorer.OperationManager;
            }
        }
        /// <summary>
        /// Setting SelectedNode replaces the whole selection with one holding just that node,
        /// through SetSelection, so the companion follows.
        /// </summary>
        public FrameNode SelectedNode {
            get {
                return mSelection.PrimaryNode;
            }
            set {
                SetSelection(new Selection(value));
            }
        }
        public Selection Selection {
            get {
                return mSelection;
            }
        }

        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate pairs. Layout and repaint are deferred while it
        /// is above zero.
        /// </summary>
        int mInUpdate = 0;
        protected bool mAltHotState = false;
        public void BeginUpdate() {
            ++mInUpdate;
        }
        protected void ClearUI() {
            Editor editor = this.MimicMovieSyncExplorer;
            if (editor != null) {
                editor.ClearUI();
            }
        }
        /// <summary>
        /// Only the outermost EndUpdate lays out and repaints. An EndUpdate without a matching
        /// BeginUpdate throws.
        /// </summary>
        public void EndUpdate() {
            --mInUpdate;
            if (mInUpdate < 0) {
                throw new Exception(S._("Unbalanced EndUpdate()"));
            }
            if (mInUpdate == 0) {
                PerformLayout();
                this.Invalidate();
            }
        }

        /// <summary>
        /// The parent must be a FrameListDualInnerView, or the cast throws.
        /// </summary>
        protected bool OldVersion {
            get {
                return ((FrameListDualInnerView)(this.Parent)).OldVersion;
            }
        }
        bool mCanDrag = false;
        bool mNoEditor = false;
        // after the AutoScroll property, we need to maintain a pointer to the related scroll control, otherwise
        // we lose the value: http://stackoverflow.com/questions/7125360/how-do-i-scroll-a-c-sharp-forms-panel-within-its-nested-panel
        Control mScrollControl = null;

        FrameListView mAlterEgo;

        /// <summary>
        /// BeginUpdate/EndUpdate around the rebuild make adding nodes cost one layout and one
        /// repaint at the end. The selection is cleared first, and a null doc leaves an empty view
        /// that paints the placeholder.
        /// </summary>
        public void Open(MimicMovieFile doc) {
            mMovie = doc;
            BeginUpdate();
            Nodes.Clear();
            SetSelection((Selection)null);
            SuspendLayout();
            if (doc != null) {
                mMovieChangeCount = doc.ChangeCount;
                mMovieAnyFrameChangeCount = doc.AnyFrameChangeCount;
                foreach (MimicFrameFile frame in doc.NormalFrames) {
                    FrameNode node = CreateFrameNode(frame);
                    Nodes.Add(node);
                }
            }
            ResumeLayout(true);
            EndUpdate();
        }
        /// <summary>
        /// Does nothing inside a BeginUpdate/EndUpdate block, since EndUpdate does the same work
        /// later.
        /// </summary>
        public void PerformUpdate() {
            if (mInUpdate > 0) {
                return;
            }
            PerformLayout();
            this.Invalidate();
        }

        Timer mCutNodeTimer;
        Selection mCutNodeTimerSelection;

        Image mCutNodeAltImage = null;
        Image mCutNodeImage = null;

        Image mDraggedNodeAltImage = null;
        Image mDraggedNodeImage = null;

        Image mDropNodeAltImage = null;
        Image mDropNodeImage = null;

        Selection mCutSelection;

        /// <summary>
        /// Re-entry counter for SetSelection, so syncing with the companion cannot loop.
        /// </summary>
        int mWithinSetSelection = 0;

        /// <summary>
        /// Counts reasons to repaint: the movie's frame-change counter moved, or a node has a dirty
        /// bitmap or dirty shapes, which also flushes that node's cache. The view is repainted
        /// once, and only if the count is above zero. An empty selection picks up the movie's
        /// current frame.
        /// </summary>
        public void CurrentFrameWasChanged() {

            int count = 0;

            if (mMovie != null) {
                if (mMovie.AnyFrameChangeCount != mMovieAnyFrameChangeCount) {
                    ++count;
                }
                mMovieAnyFrameChangeCount = mMovie.AnyFrameChangeCount;
            }

            if (mSelection.Count == 0 && mMovie != null) {
                SelectFrame(mMovie.CurrentFrame);
            }

            foreach (FrameNode node in mNodes) {
                if (node.HasDirtyBitmap() || node.Source.HasDirtyShapesCollection()) {
                    node.FlushCachedBitmap();
                    ++count;
                }
            }

            if (count > 0) {
                this.Invalidate();
            }

        }

        /// <summary>
        /// Yields selected nodes lazily, skipping pseudo frames.
        /// </summary>
        protected IEnumerable<FrameNode> SelectedNonPseudoFrames {
            get {

                foreach (FrameNode node in Selection) {

                    if (node.Source.IsPseudo) {
                        continue;
                    }

                    yield return node;

                }

                yield break;
            }
        }

        protected bool OnEditFramePropertiesCommand(CommandContext cc) {
            return false;
        }

        /// <summary>
        /// Returns false at the first non-pseudo node. An empty selection returns true.
        /// </summary>
        protected bool SelectionContainsOnlyPseudoFrames() {

            foreach (FrameNode node in SelectedNonPseudoFrames) {
                return false; // at least one non-pseudo selected
            }

            return true;

        }

        /// <summary>
        /// When cc.InUpdate is set, the UI is only asking whether the command is enabled. Otherwise
        /// the command runs and copies the selected frames to the shared pasteboard through the
        /// movie editor.
        /// </summary>
        protected bool OnEditFrameCopyCommand(CommandContext cc) {

            if (cc.InUpdate) {
                cc.Enabled =
                    mMovie != null &&
                    Selection.Count > 0 &&
                    mMovie.Editor != null;
                return true;
            }

            List<MimicFrameFile> frames = new List<MimicFrameFile>();

            foreach (FrameNode node in Selection) {
                frames.Add(node.Source);
            }

            mMovie.Editor.CopyFrames(frames, Pasteboard.Shared);

            return true;
        }

        protected bool OnEditFrameRemoveCommand(CommandContext cc) {

            if (cc.InUpdate) {
                // Removing is enabled only if at least one frame would remain: with 3 frames and 3
                // selected it is disabled. Pseudo frames are left out of the removal.
                cc.Enabled =
                    mMovie != null &&
                    mMovie.NormalFrames.Count > Selection.Count &&
                    mMovie.Editor != null &&
                    !SelectionContainsOnlyPseudoFrames();
                return true;
            }

            List<MimicFrameFile> frames = new List<MimicFrameFile>();

            foreach (FrameNode node in SelectedNonPseudoFrames) {
                frames.Add(node.Source);
            }

            mMovie.Editor.RunRemoveFramesOperation(frames, true);

            return true;

        }

        /// <summary>
        /// Moves the primary node after the next node, if that node allows pasting after it.
        /// </summary>
        protected bool OnEditMoveRightCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryNode != null &&
                    Selection.PrimaryNode.NextNode != null &&
                    Selection.PrimaryNode.NextNode.CanPasteAfter
                ;
                return true;
            }

            MoveNode(Selection, Selection.PrimaryNode.NextNode, InsertWhere.After);

            return true;
        }

        /// <summary>
        /// Moves the primary node before the previous node, if that node allows pasting before it.
        /// </summary>
        protected bool OnEditMoveLeftCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryNode != null &&
                    Selection.PrimaryNode.PrevNode != null &&
                    Selection.PrimaryNode.PrevNode.CanPasteBefore
                ;
                return true;
            }

            MoveNode(Selection, Selection.PrimaryNode.PrevNode, InsertWhere.Before);

            return true;
        }

        /// <summary>
        /// Hook for subclasses to add pages. The base adds one basic page.
        /// </summary>
        public virtual void SetupPropertiesDialog(PropertiesDialog dialog, Selection sel) {
            dialog.AddPage(new BasicDialogPage());
        }
        protected bool OnEditPropertiesCommand(CommandContext cc) {
            if (cc.InUpdate) {

                cc.Enabled = Selection.CanRunProperties;

                return true;
            }

            PropertiesDialog propsd = new PropertiesDialog();

            // The property bag reads from the selection. The dialog is disposed once Run returns.
            propsd.PropertyBag = new LazyPropertyBag(Selection);
            SetupPropertiesDialog(propsd, Selection);
            using (propsd) {
                propsd.Run(this);
            }

            return true;
        }

        protected bool OnEditRedoCommand(CommandContext cc) {

            // Only call after we have PROVEN that undo succeeded:
            if (OperationManager.CanRedo) {
                return false;
            }

            // Repeat re-applies the last property change to a new selection. It needs an operation
            // to undo that came from this view, whose first change is a PropertyChange and whose
            // stored selection differs from the current one. Otherwise it returns false so the
            // command passes on.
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

            Selection selection = op.SelectionAfterDo as Selection;
            if (selection.EqualTo(Selection)) {
                return false;
            }

            if (cc.InUpdate) {
                cc.Enabled = true;
                cc.Caption = string.Format("Repeat {0}", op.Name);
                return true;
            }

            ClearUI();

            PropertyChange change = op.Changes[0] as PropertyChange;
            PropertyBag bag = change.PropertyBag;

            // The same property bag runs as a new operation on the current selection.
            Operation redo = StartOperation(op.Name);
            redo.AddChange(new PropertyChange(SelectionAsPropertyHolder, bag));
            redo.Run();

            return true;

        }

        protected bool OnEditNewItemCommand(CommandContext cc) {

            if (cc.InUpdate) {
                // Also enabled with an empty selection, so an empty list can get its first item.
                cc.Enabled = Selection.CanPasteAfter || Selection.Count == 0;
                return true;
            }

            string itemSource = MimicMovieSyncExplorer.CreateNewItemSource();

            // No item source aborts the command without running an operation.
            if (itemSource == null) {
                cc.Aborted = true;
                return true;
            }

            List<FrameNode> nodeList = Parse(itemSource);

            Operation op = StartOperation(cc.Command.OperationName);
            op.AddChange(new InsertMimicMovieSyncExplorerChange(nodeList, SelectedNode, InsertWhere.After));
            op.Run();

            return true;
        }

        /// <summary>
        /// Normal and alternate images for cut, dragged and drop nodes, loaded through the
        /// Set...(Url) methods from the external image manager.
        /// </summary>
        public Image CutNodeAltImage {
            get {
                return mCutNodeAltImage;
            }
            set {
                mCutNodeAltImage = value;
            }
        }

        public Image CutNodeImage {
            get {
                return mCutNodeImage;
            }
            set {
                mCutNodeImage = value;
            }
        }

        public Image DraggedNodeAltImage {
            get {
                return mDraggedNodeAltImage;
            }
            set {
                mDraggedNodeAltImage = value;
            }
        }

        public Image DraggedNodeImage {
            get {
                return mDraggedNodeImage;
            }
            set {
                mDraggedNodeImage = value;
            }
        }

        public Image DropNodeAltImage {
            get {
                return mDropNodeAltImage;
            }
            set {
                mDropNodeAltImage = value;
            }
        }

        public Image DropNodeImage {
            get {
                return mDropNodeImage;
            }
            set {
                mDropNodeImage = value;
            }
        }

        public void SetCutNodeAltImage(Url url) {
            CutNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetCutNodeImage(Url url) {
            CutNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        /// <summary>
        /// Each tick flips the alternate state and tells every cut node, which makes the cut look
        /// blink.
        /// </summary>
        protected void OnCutNodeTimer(object sender, EventArgs e) {
            if (mCutNodeTimerSelection != null) {
                mAltHotState = !mAltHotState;
                foreach (FrameNode node in mCutNodeTimerSelection) {
                    node.OnCutNodeTimerChange();
                }
            }
        }

        /// <summary>
        /// Stops and frees the blink timer before telling the nodes they are no longer cut.
        /// </summary>
        protected void ResetCutLook(Selection sel) {
            if (mCutNodeTimer != null) {
                mCutNodeTimer.Stop();
                mCutNodeTimer.Dispose();
                mCutNodeTimer = null;
            }
            foreach (FrameNode node in sel) {
                node.OnLostCutNodeStatus();
            }
        }

        /// <summary>
        /// Blinking only happens when the alternate image differs from the normal one. If the two
        /// are the same, nodes are marked as cut but no timer starts.
        /// </summary>
        protected void SetCutLook(Selection sel) {
            foreach (FrameNode node in sel) {
                node.OnGotCutNodeStatus();
            }
            if (mCutNodeAltImage != mCutNodeImage) {
                mAltHotState = false;
                mCutNodeTimerSelection = sel;
                mCutNodeTimer = new Timer();
                mCutNodeTimer.Interval = 1000; // one second
                mCutNodeTimer.Tick += new EventHandler(OnCutNodeTimer);
                mCutNodeTimer.Start();
            }
        }

        public void SetDraggedNodeAltImage(Url url) {
            DraggedNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetDraggedNodeImage(Url url) {
            DraggedNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }
        public void SetDropNodeAltImage(Url url) {
            DropNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetDropNodeImage(Url url) {
            DropNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        /// <summary>
        /// CreateFrameNode1 is the factory hook for subclasses. The node is then bound to its
        /// frame.
        /// </summary>
        public FrameNode CreateFrameNode(MimicFrameFile el) {
            FrameNode node = CreateFrameNode1(el);
            node.Source = el;
            return node;
        }

        public virtual FrameNode CreateFrameNode1(MimicFrameFile el) {
            return new GenericFrameNode();
        }

        public List<FrameNode> Parse(string xml) {
            return null;
        }

        public Selection CutSelection {
            get {
                return mCutSelection;
            }
            set {
                // Assigning the same reference does nothing. The old cut look is reset before the
                // new one is applied, so only one blink timer runs at a time.
                if (mCutSelection == value) {
                    return;
                }
                if (mCutSelection != null) {
                    ResetCutLook(mCutSelection);
                }
                mCutSelection = value;
                if (mCutSelection != null) {
                    SetCutLook(mCutSelection);
                }
            }
        }

        public virtual void BroadcastWillChange() {
            Pasteboard.Shared.PasteboardOwnerWillChange(this);
        }

        /// <summary>
        /// Clears the pasteboard and declares formats with this view as owner. With Ctrl held and a
        /// node URL, only the drag-file format is declared. Otherwise text and the node's clipboard
        /// format are declared.
        /// </summary>
        protected virtual void CopyTo(Pasteboard pboard) {
            pboard.Clear();
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control) {
                if (SelectedNode.Url != null) {
                    pboard.Declare(this, SelectedNode.DragFileClipboardFormat);
                    return;
                }
            }
            pboard.Declare(this, "text");
            pboard.Declare(this, SelectedNode.ClipboardFormat);
        }
        protected virtual void Cut() {
            // Cutting the selection that is already cut does nothing. Otherwise it copies and then
            // marks a duplicate of the selection as cut.
            if (Selection.EqualTo(CutSelection)) {
                return;
            }
            CopyTo(Pasteboard.Shared);
            CutSelection = mSelection.Duplicate();
        }
        public virtual void Delete() {
            // Without an editor the frame is removed directly from its XML parent, from the movie
            // and from the list, outside any operation.
            if (mNoEditor) {
                FrameNode node = SelectedNode;
                node.Source.Root.ParentNode.RemoveChild(node.Source.Root);
                node.Source.Movie.RemoveFrame(node.Source); // MACH-6502
                node.Remove();
            } else {
                Operation op = StartOperation(S._("Delete"));
                // With an editor, nodes are removed in descending child index so earlier removals
                // do not shift later ones: indices 2 and 5 are removed as 5, then 2.
                Selection sel = Selection.Duplicate();
                sel.SortOnChildIndex();
                sel.Reverse();
                foreach (FrameNode node in sel) {
                    op.AddChange(new RemoveMimicMovieSyncExplorerChange(node));
                }
                op.Run();
            }
        }
        /// <summary>
        /// Only the selection's primary node is moved.
        /// </summary>
        protected void MoveNode(Selection sel, FrameNode target, InsertWhere where) {
            Operation op = StartOperation("Move");
            op.AddChange(new MoveMimicMovieSyncExplorerChange(sel.PrimaryNode, target, where));
            op.Run();
        }

        /// <summary>
        /// A pending cut is moved to the new place. Otherwise the pasteboard data is inserted.
        /// </summary>
        protected virtual void Paste(InsertWhere where) {
            if (CutSelection != null) {
                PasteCutNode(where);
            } else {
                PasteFromPasteboard(where);
            }
        }

        protected void PasteCutNode(InsertWhere where) {
            // The cut is cleared before the move, which resets the nodes' cut look and stops the
            // timer.
            Selection sel = CutSelection;
            CutSelection = null;
            MoveNode(sel, SelectedNode, where);
        }

        protected void PasteFromPasteboard(InsertWhere where) {

            // Reads data in the selected node's clipboard format and throws when there is none.
            string data = (string)Pasteboard.Shared.GetData(SelectedNode.ClipboardFormat);

            if (data == null) {
                throw new OperationAppKitException("No paste data in clipboard");
            }

            List<FrameNode> nodeList = Parse(data);

            Operation op = StartOperation("Paste");
            op.AddChange(new InsertMimicMovieSyncExplorerChange(nodeList, SelectedNode, where));
            op.Run();
        }

        protected bool OnEditCopyCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanCopy;
                return true;
            }
            ClearUI();
            return true;
        }

        protected bool OnEditCutCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanCut;
                return true;
            }
            ClearUI();
            Cut();
            return true;
        }

        protected bool OnEditDeleteCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanDelete;
                return true;
            }
            ClearUI();
            Delete();
            return true;
        }

        protected bool OnEditPasteAfterCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanPasteAfter;
                return true;
            }
            ClearUI();
            Paste(InsertWhere.After);
            return true;
        }

        protected bool OnEditPasteBeforeCommand(CommandContext cc) {
            if (cc.InUpdate) {
                cc.Enabled = Selection.CanPasteBefore;
                return true;
            }
            ClearUI();
            Paste(InsertWhere.Before);
            return true;
        }

        protected bool OnEditPasteCommand(CommandContext cc) {
            if (cc.InUpdate) {
                // Enabled only when there is a paste position and either a pending cut or
                // pasteboard data in the primary node's format. Running it prefers inserting
                // before.
                cc.Enabled = Selection.CanPasteBefore || Selection.CanPasteAfter;
                if (cc.Enabled) {
                    cc.Enabled = CutSelection != null || Pasteboard.Shared.Contains(this.Selection.PrimaryNode.ClipboardFormat);
                }
                return true;
            }
            ClearUI();
            if (Selection.CanPasteBefore) {
                Paste(InsertWhere.Before);
            } else if (Selection.CanPasteAfter) {
                Paste(InsertWhere.After);
            }
            return true;
        }

        /// <summary>
        /// Once another owner takes the pasteboard, the pending cut ends.
        /// </summary>
        public virtual void OnLostPasteboard(Pasteboard pb) {
            CutSelection = null;
        }

        public virtual object ProvideData(string format) {
            // URL formats get the selected node's URL text, or an empty string when it has none.
            // Other formats get the node's Tag, or a placeholder text.
            if (format == "urls" || format == "url" || format.StartsWith("urls:") || format.StartsWith("url:")) {
                if (SelectedNode.Url != null) {
                    return SelectedNode.Url.ToString();
                }
                return "";
            }
            if (SelectedNode.Tag != null) {
                return SelectedNode.Tag;
            }
            return "<nothing to copy>";
        }

        /// <summary>
        /// Selects the node showing frame unless it is already selected, which ends the companion's
        /// call back into this view. No match leaves the selection as it is.
        /// </summary>
        public void SelectFrame(MimicFrameFile frame) {
            foreach (FrameNode node in mNodes) {
                if (node.Source == frame && !mSelection.Contains(node)) {
                    SetSelection(new Selection(node));
                    return;
                }
            }
        }
        public void SelectFrame(int index) {
            // Indices past the last normal frame are ignored.
            if (index >= mMovie.NormalFrames.Count) {
                return;
            }
            MimicFrameFile frame = mMovie.NormalFrames[index];
            SelectFrame(frame);
        }

        /// <summary>
        /// A null persistent selection clears the selection. Otherwise it becomes a live selection
        /// bound to this view.
        /// </summary>
        public void SetSelection(PersistentSelection psel) {
            if (psel == null) {
                SetSelection((Selection)null);
                return;
            }
            SetSelection(new Selection(this, psel));
        }
        /// <summary>
        /// The companion selects the frame with the same index and takes the same scroll offset.
        /// Its SelectFrame calls back here and is stopped by the re-entry counter or by the
        /// already-selected check. UpdateUI then refreshes command states.
        /// </summary>
        public void SetSelection(Selection sel) {
            if (mWithinSetSelection > 0) {
                return;
            }
            try {
                ++mWithinSetSelection;
                SetSelection1(sel);
                // notify companion view
                if (mAlterEgo != null && sel != null && sel.PrimaryNode != null) {
                    mAlterEgo.SelectFrame(sel.PrimaryNode.Source.FrameIndex);
                    mAlterEgo.AutoScrollPosition = new Point(
                        -AutoScrollPosition.X,
                        -AutoScrollPosition.Y
                    );
                }
                CommandRouter.UpdateUI(this);
            } finally {
                --mWithinSetSelection;
            }
        }

        /// <summary>
        /// Both the old and the new selection are invalidated so both repaint. The primary node is
        /// scrolled into view and becomes the movie's current frame by its NodeIndex.
        /// </summary>
        public void SetSelection1(Selection sel) {
            if (mSelection != null) {
                mSelection.Invalidate();
            }
            if (sel == null) {
                mSelection = new Selection();
                return;
            }
            mSelection = sel;
            mSelection.Invalidate();
            if (SelectedNode != null) {
                this.SelectedNode.EnsureVisible();
                mMovie.CurrentFrame = SelectedNode.NodeIndex;
            }
        }
        /// <summary>
        /// The selected node handles commands first. Then come navigation, copy and remove. Move
        /// left and move right are rewritten into frame move up and down and forwarded to the movie
        /// editor. Anything else goes to the editor only while this view has focus.
        /// </summary>
        public override bool OnCommand(CommandContext cc) {
            if (SelectedNode != null) {
                bool handled = SelectedNode.OnCommand(cc);
                if (handled) {
                    return true; // show "No" state in UI
                }
            }

            if (cc.Command is NavigateDownCommand) {
                return OnNavigateDownCommand(cc);
            }
            if (cc.Command is NavigateUpCommand) {
                return OnNavigateUpCommand(cc);
            }
            if (cc.Command is EditCopyCommand ||
                cc.Command is EditFrameCopyCommand) {
                return OnEditFrameCopyCommand(cc);
            }
            if (cc.Command is EditDeleteCommand ||
                cc.Command is EditFrameRemoveCommand) {
                return OnEditFrameRemoveCommand(cc);
            }
            if (cc.Command is EditMoveLeftCommand ||
                cc.Command is EditFrameMoveUpCommand) {
                if (mMovie != null && mMovie.Editor != null) {
                    cc.Command = new EditFrameMoveUpCommand();
                    return mMovie.Editor.OnCommand(cc);
                }
            }
            if (cc.Command is EditMoveRightCommand ||
                cc.Command is EditFrameMoveDownCommand) {
                if (mMovie != null && mMovie.Editor != null) {
                    cc.Command = new EditFrameMoveDownCommand();
                    return mMovie.Editor.OnCommand(cc);
                }
            }
            // NOTE: If we ever wind up with two controls that need to respond to the same
            // commmands (so that the active one should win), we can use an Application.RouteCommand()
            // which would call Control.Focused and Control.Capture:
            return Focused && mMovie != null && mMovie.Editor != null && mMovie.Editor.OnCommand(cc);
        }

        /// <summary>
        /// Enabled unless the primary node is the last one: with 5 nodes, index 4 disables it.
        /// </summary>
        protected bool OnNavigateDownCommand(CommandContext cc) {

            if (cc.InUpdate) {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryNode != null &&
                    Selection.PrimaryNode.NodeIndex < mNodes.Count - 1
                ;
                return true;
            }

            SetSelection(new Selection(Selection.PrimaryNode.NextNode));

            return true;

        }

        /// <summary>
        /// Enabled unless the primary node is the first one, at index 0.
        /// </summary>
        protected bool OnNavigateUpCommand(CommandContext cc) {

            if (cc.InUpdate) {
                cc.Enabled =
                    Selection != null &&
                    Selection.PrimaryNode != null &&
                    Selection.PrimaryNode.NodeIndex > 0
                ;
                return true;
            }

            SetSelection(new Selection(Selection.PrimaryNode.PrevNode));

            return true;

        }

    }

}
