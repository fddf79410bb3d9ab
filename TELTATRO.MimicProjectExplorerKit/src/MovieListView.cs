/*
 * Shows a project's movies as a strip of scaled thumbnail nodes, stacked vertically or laid side
 * by side depending on the pane's shape, and lets the user select, open, copy, cut, paste, delete,
 * reorder and drag them. Mouse handlers track the hovered node and start a drag once the pointer
 * moves more than 5 pixels from where it was pressed. Drag-over handlers then pick a drop node and
 * a before or after position, which the drop handlers turn into Move, Drop or Link operations.
 * Edits run as Operations from the explorer's OperationManager, and the after-do and after-undo
 * callbacks restore the selection each operation carries. Cut, dragged and drop nodes get a marked
 * look, whose timers toggle one shared mAltHotState flag, while copied data is only declared on a
 * Pasteboard and later produced by ProvideData from the selected node's Tag, which Parse turns
 * back into nodes.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Permissions;
using System.Xml.XPath;
using System.Xml.Schema;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using TELTATRO.XmlKit;
using System.Threading;
using TELTATRO.MimicProjectKit;
using System.Text.RegularExpressions;
using TELTATRO.MimicMdiEditorApi;

namespace TELTATRO.MimicProjectExplorerKit
{
    /// <summary>
    /// Acts as responder, pasteboard owner and operation originator, so the command router, the
    /// pasteboards and finished operations all call back into this one view; it owns the node
    /// collection and the current selection.
    /// </summary>
    public class MovieListView : PaneView, IResponder, IPasteboardOwner, IOperationOriginator
    {
        #region ポイントする
        /// <summary>
        /// The node under the mouse pointer. OnMouseMove updates it, and OnMouseLeave and the start
        /// of a drag clear it; it is null while the pointer is over empty space.
        /// </summary>
        public MovieNode HotNode
        {
            get { return mLastNode; }
        }

        /// <summary>
        /// Takes a client point, shifts it into unscrolled layout coordinates with PointToShape,
        /// then returns the first node whose Bounds contain it, or null. For example, with the view
        /// scrolled so that DisplayRectangle.Y is -200, a click at client Y 50 is tested against
        /// layout Y 250.
        /// </summary>
        public MovieNode GetNodeAt(Point p)
        {
            p = this.PointToShape(p);
            foreach (MovieNode node in this.Nodes)
            {
                if (node.Bounds.Contains(p))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Where the last press on a node happened; OnMouseMove measures the drag threshold from
        /// here.
        /// </summary>
        private Point mAnchorPoint;
        private MovieNode mLastNode = null;
        /// <summary>
        /// Set only by a press that lands on a node, and cleared on mouse up or when a drag starts.
        /// </summary>
        private bool mMouseIsDown = false;
        private Selection mDraggedSelection = null;
        /// <summary>
        /// True only while DoDragDrop started from this view is running, which lets the drag-over
        /// handlers tell a move inside the list from data coming from outside.
        /// </summary>
        private bool mDragging = false;
        /// <summary>
        /// The window message id that WndProc watches for, so the context menu is rebuilt before it
        /// is shown.
        /// </summary>
        private static int WM_CONTEXTMENU = 123;
        /// <summary>
        /// Bit masks tested against DragEventArgs.KeyState, where bit 8 is the Ctrl key and bit 32
        /// the Alt key.
        /// </summary>
        private const int DragKeyCtrl = 8;
        private const int DragKeyAlt = 32;

        /// <summary>
        /// The clipboard format chosen by the last OnDragOver; an empty string means no acceptable
        /// format. OnDragDrop compares it with the drop node's formats to decide between inserting
        /// and linking.
        /// </summary>
        private string mDropFormat;
        /// <summary>
        /// Alt state from the previous OnDragOver, kept so the whole view is repainted only when it
        /// changes.
        /// </summary>
        private bool mDropIsLink;
        private bool mDroppingFiles;
        private System.Windows.Forms.Timer mCutNodeTimer;
        private Selection mCutNodeTimerSelection;
        private Image mCutNodeAltImage;
        private Image mCutNodeImage;
        private Image mDraggedNodeAltImage;
        private Image mDraggedNodeImage;
        private Image mDropNodeAltImage;
        private Image mDropNodeImage;
        /// <summary>
        /// Set by OnLayout: true when nodes are stacked top to bottom, false when they run left to
        /// right.
        /// </summary>
        private bool mVertical;
        private Selection mSelection;
        private MovieNodeCollection mNodes;
        private MimicProject mProject;
        /// <summary>
        /// Nesting depth of BeginUpdate and EndUpdate; layout and repaint wait until it returns to
        /// zero.
        /// </summary>
        private int mInUpdate;
        /// <summary>
        /// One blink phase flag shared by the cut, dragged and drop looks; each of their timers
        /// flips it.
        /// </summary>
        protected bool mAltHotState;
        private bool mEnableArrow;
        private bool mCanDrag;
        /// <summary>
        /// Cached registry setting; null until the DrawConditionIndicators property first reads it.
        /// </summary>
        private bool? mDrawConditionIndicators;
        /// <summary>
        /// The control's original regular font, kept for the status messages because the
        /// constructor then switches the control font to bold.
        /// </summary>
        private Font mMessageFont;
        /// <summary>
        /// Hidden child control created on the first ScrollToVisible call and reused afterwards.
        /// </summary>
        private Control mScrollControl;
        private System.Windows.Forms.Timer mDraggedNodeTimer;
        private Selection mDraggedNodeTimerSelection;
        private Selection mCutSelection;
        /// <summary>
        /// Current drop target while dragging over the view; mDropWhere says whether an insert goes
        /// before or after it.
        /// </summary>
        private MovieNode mDropNode;
        private InsertWhere mDropWhere;
        /// <summary>
        /// Snapshot of mDropNode taken at drop time, because ResetDropArrow clears mDropNode before
        /// the drop handlers have finished.
        /// </summary>
        private MovieNode mDroppedNode;
        private System.Windows.Forms.Timer mDropNodeTimer;

        /// <summary>
        /// Opens the hovered node's movie by building a Url from its source file, tagging the Url
        /// with that source, and routing FileOpenThisFileCommand to the root editor. The press that
        /// starts a double click has already selected this node.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (mLastNode != null)
            {
                Url url = (mLastNode.Source as MimicFile).SourceUrl.ToUrl();
                url.Tag = mLastNode.Source;
                FileOpenThisFileCommand cmd = new FileOpenThisFileCommand(url);
                CommandRouter.TryInvoke(this.MimicProjectExplorer.RootEditor, this, cmd);
            }
        }

        /// <summary>
        /// Focuses the view first so that Return and the navigation commands reach it. Ctrl-click
        /// toggles the node in the selection, and a plain click makes it the only selected node. A
        /// press on empty space returns before base handling, so it neither changes the selection
        /// nor arms a drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            Point p = new Point(e.X, e.Y);
            MovieNode node = this.GetNodeAt(p);
            // 空白の方が押されたらreturn
            if (node == null)
            {
                return;
            }
            // Ctrlが押されているか
            bool is_ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            if (is_ctrl)
            {
                // The toggle works on a copy, so SetSelection can still repaint the nodes of the
                // old selection before the new one replaces it.
                Selection sel = new Selection(this.Selection);
                if (this.Selection.Contains(node))
                {
                    sel.Remove(node);
                }
                else
                {
                    sel.Add(node);
                }
                this.SetSelection(sel);
            }
            else
            {
                this.SelectedNode = node;
            }
            // Recording the anchor and the press flag arms the drag check in OnMouseMove.
            mAnchorPoint = e.Location;
            mMouseIsDown = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            if (!Enabled)
            {
                return;
            }
            // Capturing the mouse keeps move messages arriving after the pointer leaves the
            // control, which is how OnMouseMove notices the pointer leaving.
            base.Capture = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            // Runs only while capture is held, so a leave that OnMouseMove has already reported is
            // not handled a second time.
            if (!base.Capture)
            {
                return;
            }
            base.Capture = false;
            // Clears the hover and repaints the node that was highlighted.
            if (mLastNode != null)
            {
                mLastNode.Invalidate();
                mLastNode = null;
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            Point p = e.Location;
            Rectangle box = new Rectangle(0, 0, base.Width, base.Height);
            // With capture held, moves outside the client area still arrive here; while no press
            // is tracked, such a move counts as leaving the view.
            if (!mMouseIsDown && !box.Contains(p) && base.Capture)
            {
                OnMouseLeave(e);
                return;
            }
            MovieNode hitnode = this.GetNodeAt(p);

            // A drag starts only if the press began on a node, the selection can be copied, the
            // pointer is still over a node, and mCanDrag is set.
            if (this.mMouseIsDown && (this.Selection.CanCopy) && (hitnode != null) && (this.mCanDrag))
            {
                int dx = Math.Abs(p.X - mAnchorPoint.X);
                int dy = Math.Abs(p.Y - mAnchorPoint.Y);
                // The threshold is more than 5 pixels on either axis. With an anchor at (100,40),
                // a move to (104,46) gives dy 6 and starts a drag, while (105,45) gives 5 and 5
                // and does not.
                if ((dx > 5) || (dy > 5))
                {
                    if (mLastNode != null)
                    {
                        mLastNode.Invalidate();
                    }
                    mLastNode = null;
                    // Clearing the press flag stops later moves from starting the same drag again.
                    mMouseIsDown = false;
                    ClearUI();
                    this.mDragging = true;
                    // The selection is narrowed to the node now under the pointer, which is the
                    // node the drag carries.
                    this.SetSelection(new Selection(hitnode));
                    // Setting the dragged selection turns on the dragged look and ends any pending
                    // cut; CutSelection is also cleared explicitly next.
                    this.DraggedSelection = this.Selection.Duplicate();
                    this.CutSelection = null;
                    // Only the formats are declared on the drag pasteboard here; the data itself
                    // comes later from ProvideData.
                    this.CopyTo(Pasteboard.SharedDragboard);
                    try
                    {
                        DragDropEffects res;
                        // DoDragDrop blocks until the drop or the cancel, and a drop back onto
                        // this view runs OnDragDrop during that call.
                        res = DoDragDrop(Pasteboard.SharedDragboard.DataObject, DragDropEffects.All);
                    }
                    catch (Exception)
                    {
                        // mDragging is reset before the exception is rethrown.
                        mDragging = false;
                        throw;
                    }
                    // After the drag ends, both the drop target and the dragged look are cleared.
                    this.DropNode = null;
                    this.DraggedSelection = null;
                    mDragging = false;
                    return;
                }
            }

            // When the hovered node changes, both the old and the new node are repainted and the
            // tooltip is updated.
            if (hitnode != mLastNode)
            {
                if (mLastNode != null)
                {
                    mLastNode.Invalidate();
                }
                mLastNode = hitnode;
                SetToolTip();
                if (mLastNode != null)
                {
                    mLastNode.Invalidate();
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Clears the press flag; base handling, and so the MouseUp event, runs only for buttons
        /// other than the left one.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (!Enabled)
            {
                return;
            }

            mMouseIsDown = false;
            if (e.Button != MouseButtons.Left)
            {
                base.OnMouseUp(e);
            }
        }
        #endregion

        #region オペレーションする
        /// <summary>
        /// The selection seen as a property holder, which is what PropertyChange edits.
        /// </summary>
        public IPropertyHolder SelectionAsPropertyHolder
        {
            get
            {
                return this.Selection;
            }
        }

        public virtual void OnBeforeDoOperation(Operation op)
        {
            // do nothing
        }

        public virtual void OnBeforeUndoOperation(Operation op)
        {
            // do nothing
        }

        /// <summary>
        /// Restores the selection the operation recorded; StartOperation fills this with the
        /// selection as it was when the operation began. Any completed operation also ends a
        /// pending cut.
        /// </summary>
        public virtual void OnAfterDoOperation(Operation op)
        {
            if (op.SelectionAfterDo != null)
            {
                this.SetSelection(op.SelectionAfterDo as Selection);
            }
            this.CutSelection = null;
        }

        /// <summary>
        /// Same as after a do, but using the selection recorded for undo.
        /// </summary>
        public virtual void OnAfterUndoOperation(Operation op)
        {
            if (op.SelectionAfterUndo != null)
            {
                this.SetSelection(op.SelectionAfterUndo as Selection);
            }
            this.CutSelection = null;
        }

        /// <summary>
        /// Applies a property bag to every selected item as one undoable operation named by pretty.
        /// </summary>
        public virtual void RunApplyPropertyBagOperation(PropertyBag bag, string pretty)
        {
            Operation op = this.StartOperation(pretty);
            op.AddChange(new PropertyChange(this.SelectionAsPropertyHolder, bag));
            op.Run();
        }

        /// <summary>
        /// Makes this view the originator so the after-do and after-undo callbacks come back here.
        /// The selection snapshot means a finished operation re-selects what was selected when it
        /// started, unless the caller replaces SelectionAfterDo. The view must be hosted in a
        /// MimicProjectExplorer, because OperationManager is reached through it.
        /// </summary>
        public virtual Operation StartOperation(string name)
        {
            Operation op = this.OperationManager.StartOperation(name);
            op.Originator = this;
            op.SelectionAfterDo = this.Selection.Duplicate();
            return op;
        }
        #endregion

        #region ドラッグする
        /// <summary>
        /// Setting the same value does nothing. The old selection loses its dragged look and its
        /// blink timer; a new non-null selection ends any pending cut and gets the dragged look.
        /// Setting null only clears.
        /// </summary>
        public Selection DraggedSelection
        {
            get
            {
                return mDraggedSelection;
            }
            set
            {
                if (mDraggedSelection == value)
                {
                    return;
                }
                if (mDraggedSelection != null)
                {
                    this.ResetDraggedLook(mDraggedSelection);
                }
                mDraggedSelection = value;
                if (mDraggedSelection != null)
                {
                    this.CutSelection = null;
                    this.SetDraggedLook(mDraggedSelection);
                }
            }
        }
        #endregion

        #region ドロップする
        /// <summary>
        /// True when the last drag-over offered a file link onto a node; OnDragOverInsert sets it
        /// back to false.
        /// </summary>
        public bool DroppingFiles
        {
            get
            {
                return mDroppingFiles;
            }
        }

        /// <summary>
        /// Snapshots the drop node before ResetDropArrow clears it. A format equal to the node's
        /// ClipboardFormat inserts nodes; a format equal to DropFileClipboardFormat, on a node with
        /// a LinkAttributePath, links a file. When drag-over rejected the drop, mDropNode is null
        /// and only the reset runs.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            mDroppedNode = mDropNode;
            if ((mDroppedNode != null) && (mDropFormat == mDroppedNode.ClipboardFormat))
            {
                OnDragDropInsert(e);
            }
            else if ((mDroppedNode != null) && (mDroppedNode.LinkAttributePath != null) && (mDropFormat == mDroppedNode.DropFileClipboardFormat))
            {
                OnDragDropFiles(e);
            }
            this.ResetDropArrow();
            base.OnDragDrop(e);
        }

        /// <summary>
        /// Writes the dropped string into the node's source at LinkAttributePath as one undoable
        /// "Link to file" operation. It throws OperationAppKitException when the chosen format
        /// carries no data.
        /// </summary>
        protected virtual void OnDragDropFiles(DragEventArgs e)
        {
            string data = (string)e.Data.GetData(mDropFormat);
            if (data == null)
            {
                throw new OperationAppKitException("No url data in clipboard");
            }
            MovieNode node = mDroppedNode;
            string path = node.LinkAttributePath;
            Operation op = this.StartOperation("Link to file");
            op.AddChange(new PropertyChange(node.Source, path, data));
            op.TryRunWithUI();
        }

        /// <summary>
        /// Uses the effect chosen in the last drag-over: Copy parses and inserts the dropped nodes,
        /// Move reorders the dragged node, and any other effect does nothing.
        /// </summary>
        protected virtual void OnDragDropInsert(DragEventArgs e)
        {
            if (e.Effect == DragDropEffects.Copy)
            {
                this.PasteFromDraggedPasteboardWithUI(e.Data);
            }
            else if (e.Effect == DragDropEffects.Move)
            {
                this.MoveDraggedNodeWithUI();
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Clears any format left over from a previous drag.
            mDropFormat = "";
            base.OnDragEnter(e);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            this.ResetDropArrow();
            base.OnDragLeave(e);
        }

        /// <summary>
        /// e.X and e.Y are screen coordinates and are converted to client ones first. The file-link
        /// format wins when the data lacks the node's own format or Alt is held; for data offering
        /// both formats, no Alt means insert and Alt means link. Otherwise the drop is refused and
        /// the arrow cleared.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            p = this.PointToClient(p);
            MovieNode node = this.GetNodeAt(p);
            bool isLink = ((e.KeyState & DragKeyAlt) == DragKeyAlt);
            bool linkStat = isLink;
            // An Alt change repaints the whole view.
            if (mDropIsLink != linkStat)
            {
                this.Invalidate();
            }
            mDropIsLink = linkStat;
            if ((node != null) && (e.Data.GetDataPresent(node.DropFileClipboardFormat)))
            {
                if ((!(e.Data.GetDataPresent(node.ClipboardFormat))) || (isLink))
                {
                    mDropFormat = node.DropFileClipboardFormat;
                    this.OnDragOverFiles(e);
                    base.OnDragOver(e);
                    return;
                }
            }
            if ((node != null) && (e.Data.GetDataPresent(node.ClipboardFormat)))
            {
                mDropFormat = node.ClipboardFormat;
                this.OnDragOverInsert(e);
                base.OnDragOver(e);
                return;
            }

            mDropFormat = "";
            e.Effect = DragDropEffects.None;
            this.ResetDropArrow();
            base.OnDragOver(e);
        }

        /// <summary>
        /// Called only with a node under the pointer. Linking onto a node that belongs to the
        /// selection being dragged from this view is refused. Otherwise the effect is Link and the
        /// node becomes DropNode, with mDropWhere left as it was.
        /// </summary>
        protected virtual void OnDragOverFiles(DragEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            p = this.PointToClient(p);
            MovieNode node = this.GetNodeAt(p);

            if ((mDragging) && (node.IsInside(mDraggedSelection)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            mDroppingFiles = true;
            e.Effect = DragDropEffects.Link;
            this.DropNode = node;
        }

        /// <summary>
        /// The pointer's position within the node picks the side: the left half means before, the
        /// right half after. A "before" on any node that has a previous node becomes "after the
        /// previous", so each gap has one position and only the first node keeps Before. For nodes
        /// A at X 0 to 100 and B at 100 to 200, a pointer at X 120 means before B, which becomes
        /// after A. The test uses X in both layouts.
        /// </summary>
        protected virtual void OnDragOverInsert(DragEventArgs e)
        {
            mDroppingFiles = false;
            bool is_ctrl = (e.KeyState & DragKeyCtrl) == DragKeyCtrl;

            Point p = new Point(e.X, e.Y);
            p = this.PointToClient(p);
            MovieNode node = this.GetNodeAt(p);

            // PointToShape is needed because node Bounds are in unscrolled layout coordinates.
            bool dropBefore = (this.PointToShape(p).X <= (node.Bounds.X + (node.Bounds.Width / 2)));
            if (dropBefore && (node.PrevNode != null))
            {
                dropBefore = false;
                node = node.PrevNode;
            }

            // Data from outside is copied; a node dragged inside the view is moved, or copied when
            // Ctrl is held.
            e.Effect = DragDropEffects.Copy;
            if (mDragging)
            {
                e.Effect = DragDropEffects.Move;
                if (is_ctrl)
                {
                    e.Effect = DragDropEffects.Copy;
                }
                // These targets leave the dragged node where it is. When dragging B in A, B, C,
                // both dropping on B and dropping after A land on B's current place. They are
                // accepted only as a Ctrl copy and are otherwise refused.
                if (
                    (node == this.DraggedSelection.PrimaryNode) ||
                    ((dropBefore == false) && (node == this.DraggedSelection.PrimaryNode.PrevNode)) ||
                    ((dropBefore == true) && (node == this.DraggedSelection.PrimaryNode.NextNode))
                    )
                {
                    e.Effect = DragDropEffects.Copy;
                    if (!is_ctrl)
                    {
                        e.Effect = DragDropEffects.None;
                        this.ResetDropArrow();
                        base.OnDragOver(e);
                        return;
                    }
                }
            }

            // The arrow is shown only on a side the node allows pasting on; otherwise the drop is
            // refused.
            if ((node.CanPasteBefore) && (dropBefore != false))
            {
                this.SetDropArrowBefore(node, p);
            }
            else if ((node.CanPasteAfter) && (dropBefore == false))
            {
                this.SetDropArrowAfter(node, p);
            }
            else
            {
                this.ResetDropArrow();
                e.Effect = DragDropEffects.None;
            }
            base.OnDragOver(e);
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
        }
        #endregion

        #region ズームする

        /// <summary>
        /// ポイントされたノード画像を変更するFLAG
        /// </summary>
        protected bool mUseAltHotState = true;

        /// <summary>
        /// The images for the cut, dragged and drop looks. Each Alt image is the second image of a
        /// blink, and a timer runs only when it differs from the normal image.
        /// </summary>
        public Image CutNodeAltImage
        {
            get { return mCutNodeAltImage; }
            set { this.mCutNodeAltImage = value; }
        }

        public Image CutNodeImage
        {
            get { return mCutNodeImage; }
            set { this.mCutNodeImage = value; }
        }

        public Image DraggedNodeAltImage
        {
            get { return mDraggedNodeAltImage; }
            set { this.mDraggedNodeAltImage = value; }
        }
        public Image DraggedNodeImage
        {
            get { return mDraggedNodeImage; }
            set { this.mDraggedNodeImage = value; }
        }

        public Image DropNodeAltImage
        {
            get { return mDropNodeAltImage; }
            set { this.mDropNodeAltImage = value; }
        }

        public Image DropNodeImage
        {
            get { return mDropNodeImage; }
            set { this.mDropNodeImage = value; }
        }

        /// <summary>
        /// Each of these setters loads its image through the shared ExternalImageManager by URL.
        /// </summary>
        public void SetCutNodeAltImage(Url url)
        {
            this.CutNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetCutNodeImage(Url url)
        {
            this.CutNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetDraggedNodeAltImage(Url url)
        {
            this.DraggedNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetDraggedNodeImage(Url url)
        {
            this.DraggedNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        /// <summary>
        /// Each tick flips the shared blink flag, which AltHotState exposes, and notifies every
        /// node in the cut selection.
        /// </summary>
        protected void OnCutNodeTimer(object sender, EventArgs e)
        {
            if (mCutNodeTimerSelection != null)
            {
                this.mAltHotState = !this.mAltHotState;
                foreach (MovieNode node in mCutNodeTimerSelection)
                {
                    node.OnCutNodeTimerChange();
                }
            }
        }

        /// <summary>
        /// Stops and disposes the blink timer before telling each node that it has lost cut status.
        /// </summary>
        protected void ResetCutLook(Selection sel)
        {
            if (mCutNodeTimer != null)
            {
                mCutNodeTimer.Stop();
                mCutNodeTimer.Dispose();
                mCutNodeTimer = null;
            }
            foreach (MovieNode node in sel)
            {
                node.OnLostCutNodeStatus();
            }
        }

        /// <summary>
        /// Marks each node as cut, then starts a 1000 ms timer only when the two cut images differ,
        /// so the flag flips once a second. Two null images count as equal, so no timer starts.
        /// </summary>
        protected void SetCutLook(Selection sel)
        {
            foreach (MovieNode node in sel)
            {
                node.OnGotCutNodeStatus();
            }
            if (mCutNodeAltImage != mCutNodeImage)
            {
                this.mAltHotState = false;
                mCutNodeTimerSelection = sel;
                mCutNodeTimer = new System.Windows.Forms.Timer();
                mCutNodeTimer.Interval = 1000;
                mCutNodeTimer.Tick += new EventHandler(this.OnCutNodeTimer);
                mCutNodeTimer.Start();
            }
        }

        public void SetDropNodeAltImage(Url url)
        {
            this.DropNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }

        public void SetDropNodeImage(Url url)
        {
            this.DropNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
        }
        #endregion

        #region コンテキストメニューを出す

        /// <summary>
        /// A selected node's own context menu takes precedence over the view's menu.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                if (this.SelectedNode != null)
                {
                    if (this.SelectedNode.ContextMenuStrip != null)
                    {
                        return this.SelectedNode.ContextMenuStrip;
                    }
                }
                return base.ContextMenuStrip;
            }
        }

        /// <summary>
        /// Creates a new strip through Command.NewContextMenuStrip and fills it through the virtual
        /// overload; the base overload adds only the delete command.
        /// </summary>
        protected void BuildContextMenu()
        {
            this.ContextMenuStrip = Command.NewContextMenuStrip(this);
            this.BuildContextMenu(this.ContextMenuStrip);
        }

        protected virtual void BuildContextMenu(ContextMenuStrip menu)
        {
            Command cmd;
            cmd = new EditDeleteCommand();
            cmd.AddTo(this, menu);
        }
        #endregion

        #region ヒントを出す
        /// <summary>
        /// The tooltip text comes from the hovered movie's condition tags, and the hovered node's
        /// source is cast to MimicFile to get it.
        /// </summary>
        protected void SetToolTip()
        {
            string tip = null;
            if (mLastNode != null)
            {
                tip = (mLastNode.Source as MimicFile).GetConditionsUIString(mLastNode.Source.GetConditionTags());
            }
            ApplicationResources.Shared.ToolTip.SetToolTip(this, tip);
        }
        #endregion

        #region メッセージを処理する

        /// <summary>
        /// The menu is rebuilt on each context-menu request, before base handling displays it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CONTEXTMENU)
            {
                this.BuildContextMenu();
                this.ContextMenuStrip = base.ContextMenuStrip;
            }
            base.WndProc(ref m);
        }
        #endregion

        #region 移動する
        /// <summary>
        /// The update pass enables the command when the primary node is not the last one. With 3
        /// nodes indexed 0 to 2, it is enabled at index 0 and 1. Running it selects only the next
        /// node, so a multi-node selection collapses to one node.
        /// </summary>
        protected bool OnNavigateDownCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (this.Selection != null) &&
                    (this.Selection.PrimaryNode != null) &&
                    (this.Selection.PrimaryNode.NodeIndex < (mNodes.Count - 1));
                return true;
            }
            MovieNode newSel = this.Selection.PrimaryNode.NextNode;
            this.SetSelection(new Selection(newSel));
            return true;
        }

        /// <summary>
        /// Enabled when the primary node's index is above 0; running it selects only the previous
        /// node.
        /// </summary>
        protected bool OnNavigateUpCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (this.Selection != null) &&
                    (this.Selection.PrimaryNode != null) &&
                    (this.Selection.PrimaryNode.NodeIndex > 0);
                return true;
            }
            MovieNode newSel = this.Selection.PrimaryNode.PrevNode;
            this.SetSelection(new Selection(newSel));
            return true;
        }
        #endregion

        // Constructors

        private int mArrowLength = 30;

        /// <summary>
        /// AutoScroll together with the AutoScrollMinSize set in OnLayout provides the scroll bars.
        /// Nodes are laid out with the bold control font, while status messages keep the regular
        /// font saved first. Double buffering paints off-screen before showing the result.
        /// </summary>
        public MovieListView()
            : base()
        {
            this.AutoScroll = true;
            base.ResizeRedraw = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            mMessageFont = Font;
            Font = new Font(Font, FontStyle.Bold);
            mNodes = new MovieNodeCollection(this);
            mSelection = new Selection();
            this.DoubleBuffered = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// With no project, or a temporary one, the scroll area is zeroed. When the client width is
        /// 0, the layout is skipped and nodes keep their old bounds. Otherwise the view is vertical
        /// when Height is more than 0.66 × Width: a 300 × 200 pane gives 200 &gt; 198, so it is
        /// vertical. NodeIndex is assigned in collection order.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            if ((mNodes == null) || (mProject == null) || (mProject.IsTemporaryProject))
            {
                base.AutoScrollMinSize = new Size(0, 0);
            }
            else
            {
                int maxOuterWidth;
                int maxOuterHeight;
                if (base.ClientRectangle.Width != 0)
                {
                    mVertical = (base.Height > (int)(base.Width * 0.66));
                    int width = 150;
                    int height = 150;
                    // The gap between nodes and around the edges; at 0, nodes sit edge to edge.
                    int z = 0; // divider
                    if (mVertical)
                    {
                        // In vertical layout each node is as wide as the pane minus the vertical
                        // scroll bar; the height of 150 is not used.
                        width = base.Width - (z + z);
                        width = width - SystemInformation.VerticalScrollBarWidth;
                    }
                    else
                    {
                        height = base.Height - (z + z);
                        height = height - SystemInformation.HorizontalScrollBarHeight;
                    }
                    int j = z;
                    int k = 0;
                    int p = 0;
                    maxOuterWidth = 0;
                    maxOuterHeight = 0;
                    foreach (MovieNode node in mNodes)
                    {
                        maxOuterWidth = Math.Max(node.Source.OuterWidth, maxOuterWidth);
                        maxOuterHeight = Math.Max(node.Source.OuterHeight, maxOuterHeight);
                    }
                    // This floor applies only to the width, which only the vertical layout uses.
                    if (width < 80)
                    {
                        width = 80;
                    }
                    if (mVertical)
                    {
                        // align to display width
                        foreach (MovieNode node in mNodes)
                        {
                            Rectangle r = new Rectangle();
                            r.X = j;
                            r.Y = k;
                            r.Width = width;
                            float ratio = ((float)width / (float)node.Source.OuterWidth);
                            // The height keeps the movie's aspect ratio, plus room for a caption
                            // line. For example, a width of 183 with a 640 × 480 movie gives a
                            // ratio of 0.2859, so 137, plus Font.Height 13 and 10, gives 160.
                            r.Height = (int)(node.Source.OuterHeight * ratio) + Font.Height + 10;
                            node.Bounds = r;
                            node.NodeIndex = p++;
                            k += r.Height + z;
                        }
                        // The height of the scroll area is the sum of all node heights, so only
                        // vertical scrolling is needed.
                        AutoScrollMinSize = new Size(width, k);
                    }
                    else
                    {
                        // align to display height
                        k = z;
                        foreach (MovieNode node in mNodes)
                        {
                            Rectangle r = new Rectangle();
                            r.X = j;
                            r.Y = k;
                            r.Height = height;
                            float ratio = ((float)height / (float)node.Source.OuterHeight);
                            // The width keeps the aspect ratio: a height of 183 with a 640 × 480
                            // movie gives int(640 × 0.2859) = 183.
                            r.Width = (int)(node.Source.OuterWidth * ratio);
                            node.Bounds = r;
                            node.NodeIndex = p++;
                            j += r.Width + z;
                        }
                        // k is still 0 here, so the scroll area has only a horizontal extent.
                        AutoScrollMinSize = new Size(j, k);
                    }
                }
            }
            base.OnLayout(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Translating by the DisplayRectangle origin lets nodes draw in layout coordinates
            // that shift as the view scrolls.
            e.Graphics.TranslateTransform(DisplayRectangle.X, DisplayRectangle.Y);
            if ((mProject == null) || (mProject.IsTemporaryProject))
            {
                string msg = "(no collection is loaded)";
                e.Graphics.DrawString(msg, mMessageFont, Brushes.Gray, 10, 10);
                return;
            }

            // This check counts the project's movies, not the nodes built from sections.
            if (mProject.Movies.Count == 0)
            {
                string msg = "(collection is empty)";
                e.Graphics.DrawString(msg, mMessageFont, Brushes.Gray, 10, 10);
                return;
            }

            // One argument object per paint passes the condition-indicator setting to each node.
            MovieListViewPaintEventArgs me = new MovieListViewPaintEventArgs(e);
            me.DrawConditionIndicators = this.DrawConditionIndicators;
            Rectangle r;
            // Only nodes whose scrolled bounds intersect the clip rectangle are painted.
            foreach (MovieNode node in mNodes)
            {
                r = node.Bounds;
                r.X = r.X + DisplayRectangle.X;
                r.Y = r.Y + DisplayRectangle.Y;
                if (r.IntersectsWith(e.ClipRectangle))
                {
                    node.OnPaint(me);
                }
            }
        }

        /// <summary>
        /// Converts a layout rectangle into client coordinates, the inverse of PointToShape. A node
        /// at layout Y 400 with DisplayRectangle.Y at -300 invalidates client Y 100.
        /// </summary>
        public void InvalidateNode(Rectangle r)
        {
            r.X = r.X + DisplayRectangle.X;
            r.Y = r.Y + DisplayRectangle.Y;
            Invalidate(r);
        }

        /// <summary>
        /// Converts a client point into layout coordinates by removing the scroll offset of
        /// DisplayRectangle.
        /// </summary>
        public Point PointToShape(Point p)
        {
            p.X = p.X - DisplayRectangle.X;
            p.Y = p.Y - DisplayRectangle.Y;
            return p;
        }

        /// <summary>
        /// Puts the hidden child control over r. AutoScrollPosition is negative when scrolled, so
        /// adding it converts layout coordinates into client ones.
        /// </summary>
        public void ScrollToVisible(Rectangle r)
        {
            if (mScrollControl == null)
            {
                mScrollControl = new Control();
                mScrollControl.Visible = false;
                this.Controls.Add(mScrollControl);
            }
            mScrollControl.Bounds = r;
            mScrollControl.Left += AutoScrollPosition.X;
            mScrollControl.Top += AutoScrollPosition.Y;
        }

        /// <summary>
        /// Return with a primary node opens the selection through the command router, and returning
        /// true marks the key as handled; other keys go to base processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData == Keys.Return) && (this.Selection != null) && (this.Selection.PrimaryNode != null))
            {
                CommandRouter.TryInvoke(this, this, new ViewOpenSelectionCommand());
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region SVGエディタと同じ機能
        /// <summary>
        /// The shared blink phase that the cut, dragged and drop timers toggle.
        /// </summary>
        public bool AltHotState
        {
            get { return mAltHotState; }
        }

        public bool EnableArrow
        {
            get { return mEnableArrow; }
            set { mEnableArrow = value; }
        }

        /// <summary>
        /// Read from the registry once, defaulting to true, and cached after that; the setter both
        /// saves the value and updates the cache.
        /// </summary>
        private bool DrawConditionIndicators
        {
            get
            {
                if (mDrawConditionIndicators == null)
                {
                    mDrawConditionIndicators = Registry.GetBool("DrawConditionIndicators", true);
                }
                return (bool)mDrawConditionIndicators;
            }
            set
            {
                Registry.Set("DrawConditionIndicators", value);
                mDrawConditionIndicators = value;
            }
        }

        #region ノード追加に使用する矢印
        public int ArrowLength
        {
            get { return this.mArrowLength; }
        }
        #endregion

        #endregion

        #region ツリーのノードを使ったセレクション
        // Selection property

        public bool InUpdate
        {
            // True while at least one BeginUpdate has no matching EndUpdate.
            get { return mInUpdate > 0; }
        }

        public MovieNodeCollection Nodes
        {
            get { return mNodes; }
        }

        /// <summary>
        /// The selection's primary node; setting it replaces the whole selection with one made from
        /// that node.
        /// </summary>
        public MovieNode SelectedNode
        {
            get
            {
                return mSelection.PrimaryNode;
            }
            set
            {
                SetSelection(new Selection(value));
            }
        }

        public Selection Selection
        {
            get { return mSelection; }
        }

        /// <summary>
        /// Each call must be matched by one EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            mInUpdate++;
        }

        /// <summary>
        /// Looked up through the CommandRouter on every access; it is null when the view is not
        /// hosted in a MimicProjectExplorer.
        /// </summary>
        public MimicProjectExplorer MimicProjectExplorer
        {
            get
            {
                return (CommandRouter.FindEditor(this) as MimicProjectExplorer);
            }
        }

        public OperationManager OperationManager
        {
            get
            {
                return this.MimicProjectExplorer.OperationManager;
            }
        }

        /// <summary>
        /// Does nothing when the view has no explorer.
        /// </summary>
        protected void ClearUI()
        {
            Editor ed = this.MimicProjectExplorer;
            if (ed != null)
            {
                ed.ClearUI();
            }
        }

        /// <summary>
        /// Only the outermost call lays out and repaints. Begin, Begin, End, End lays out once. The
        /// counter is decremented before the check, so an extra call throws.
        /// </summary>
        public void EndUpdate()
        {
            mInUpdate--;
            if (mInUpdate < 0)
            {
                throw new Exception("Unbalanced EndUpdate()");
            }
            if (mInUpdate == 0)
            {
                PerformLayout();
                Invalidate();
            }
        }

        /// <summary>
        /// Lays out and repaints immediately unless an update is in progress; it leaves the counter
        /// unchanged.
        /// </summary>
        public void PerformUpdate()
        {
            if (mInUpdate > 0)
            {
                return;
            }
            PerformLayout();
            Invalidate();
        }

        #region Open
        /// <summary>
        /// Replaces the project, then clears nodes and selection inside Begin and EndUpdate, so
        /// layout and repaint happen once at the end. One node is built per section URL whose movie
        /// is found, in section order. Then the current movie is selected, or failing that the
        /// first movie. A null or temporary project leaves the view empty.
        /// </summary>
        public void Open(MimicProjectKit.MimicProject doc)
        {
            this.mProject = doc;

            this.BeginUpdate();
            this.Nodes.Clear();
            // Clearing the selection here also tells the pasteboard that its owner is changing.
            this.SetSelection((Selection)null);

            base.SuspendLayout();

            if ((doc != null) && (!(doc.IsTemporaryProject)))
            {
                mProject.AquireSections();
                UrlList sectionUrls = mProject.CollectSectionUrls();
                MimicMovieFile movie;
                MovieNode node;
                foreach (Url url in sectionUrls)
                {
                    movie = mProject.FindMovie(url) as MimicMovieFile;
                    if (movie != null)
                    {
                        node = this.CreateMovieNode(movie);
                        this.Nodes.Add(node);
                    }
                }
                // If the first movie has no node, because it is not in any section, SetSelection
                // finds no match and the selection stays empty.
                if (mProject.CurrentMovie == null)
                {
                    if (mProject.Movies.Count > 0)
                    {
                        this.SetSelection(mProject.Movies[0] as MimicMovieFile);
                    }
                }
                else
                {
                    this.SetSelection(mProject.CurrentMovie);
                }
            }

            base.ResumeLayout(true);
            this.EndUpdate();
        }
        #endregion

        #region ドラッグノードのアクセサ

        /// <summary>
        /// Each tick flips the shared blink flag and notifies each node in the dragged selection.
        /// </summary>
        protected void OnDraggedNodeTimer(object sender, EventArgs e)
        {
            if (mDraggedNodeTimerSelection != null)
            {
                this.mAltHotState = !this.mAltHotState;
                foreach (MovieNode node in mDraggedNodeTimerSelection)
                {
                    node.OnDraggedNodeTimerChange();
                }
            }
        }

        /// <summary>
        /// Stops and disposes the blink timer before each node loses its dragged status.
        /// </summary>
        protected void ResetDraggedLook(Selection sel)
        {
            if (mDraggedNodeTimer != null)
            {
                mDraggedNodeTimer.Stop();
                mDraggedNodeTimer.Dispose();
                mDraggedNodeTimer = null;
            }
            foreach (MovieNode node in sel)
            {
                node.OnLostDraggedNodeStatus();
            }
        }

        /// <summary>
        /// Blinks once a second only when the dragged Alt image is set and differs from the normal
        /// one.
        /// </summary>
        protected void SetDraggedLook(Selection sel)
        {
            foreach (MovieNode node in sel)
            {
                node.OnGotDraggedNodeStatus();
            }
            if ((this.DraggedNodeAltImage != null) && (this.DraggedNodeAltImage != this.DraggedNodeImage))
            {
                this.mAltHotState = false;
                mDraggedNodeTimerSelection = sel;
                mDraggedNodeTimer = new System.Windows.Forms.Timer();
                mDraggedNodeTimer.Interval = 1000;
                mDraggedNodeTimer.Tick += new EventHandler(this.OnDraggedNodeTimer);
                mDraggedNodeTimer.Start();
            }
        }

        #endregion // ドラッグノードのアクセサ

        public MovieNode CreateMovieNode(MimicMovieFile el)
        {
            MovieNode node = this.CreateMovieNode1(el);
            // Source is set here after the factory hook returns. The link is XML-escaped so that
            // URLs containing quotes or ampersands survive Parse.
            node.Source = el;
            // What a copy of the node carries (see ProvideData and Parse): a section naming its movie.
            node.Tag = "<Section Link=\"" + System.Security.SecurityElement.Escape(el.SourceUrl.ToString()) + "\"/>";
            return node;
        }

        /// <summary>
        /// Hook for choosing the node type; the default ignores el and returns a GenericMovieNode.
        /// </summary>
        public virtual MovieNode CreateMovieNode1(MimicMovieFile el)
        {
            return new GenericMovieNode();
        }

        public List<MovieNode> Parse(string xml)
        {
            // One new node for each copied section whose movie is in this collection.
            List<MovieNode> nodes = new List<MovieNode>();
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // Wrapping the text in a Sections root lets several concatenated section elements load
            // as one document, one child each. Malformed text makes LoadXml throw.
            doc.LoadXml("<Sections>" + xml + "</Sections>");
            foreach (System.Xml.XmlNode section in doc.DocumentElement.ChildNodes)
            {
                // A missing Link attribute gives an empty URL; sections whose movie is not in this
                // project are skipped.
                MimicMovieFile movie = mProject.FindMovie(new Url(section.GetAttributeString("Link", "")));
                if (movie != null)
                {
                    nodes.Add(this.CreateMovieNode(movie));
                }
            }
            return nodes;
        }

        public override bool OnCommand(CommandContext cc)
        {
            // The selected node handles a command first; only the commands it does not handle
            // reach the view's own handlers.
            if (this.SelectedNode != null)
            {
                bool handled = this.SelectedNode.OnCommand(cc);
                if (handled)
                {
                    return true;
                }
            }

            if (cc.Command is ViewToggleShowConditionsCommand)
            {
                return OnViewToggleShowConditionsCommand(cc);
            }
            if (cc.Command is ViewOpenSelectionCommand)
            {
                return OnViewOpenSelectionCommand(cc);
            }
            if (cc.Command is NavigateDownCommand)
            {
                return OnNavigateDownCommand(cc);
            }
            if (cc.Command is NavigateUpCommand)
            {
                return OnNavigateUpCommand(cc);
            }
            if (cc.Command is EditCopyCommand)
            {
                return OnEditCopyCommand(cc);
            }
            if (cc.Command is EditDeleteCommand)
            {
                return OnEditDeleteCommand(cc);
            }

            // Cut, paste, move and properties are found by their handlers' names.
            return base.OnCommand(cc);
        }
        #endregion

        #region 切り取りと削除のアクセサ
        /// <summary>
        /// The same pattern as DraggedSelection: setting the same value does nothing, the old
        /// selection loses its cut look, and a new non-null one gets it.
        /// </summary>
        public Selection CutSelection
        {
            get
            {
                return this.mCutSelection;
            }
            set
            {
                if (this.mCutSelection == value)
                {
                    return;
                }
                if (this.mCutSelection != null)
                {
                    this.ResetCutLook(this.mCutSelection);
                }
                this.mCutSelection = value;
                if (this.mCutSelection != null)
                {
                    this.SetCutLook(this.mCutSelection);
                }
            }
        }
        #endregion

        #region コピーと切り取りと削除に使われるメソッド

        /// <summary>
        /// クリップボードを更新することを宣言する
        /// </summary>
        public virtual void BroadcastWillChange()
        {
            // Called from SetSelection, so the shared pasteboard hears of the change before the
            // selected node changes.
            Pasteboard.Shared.PasteboardOwnerWillChange(this);
        }

        /// <summary>
        /// クリップボードにデータを設定する
        /// </summary>
        /// <param name="pboard"></param>
        protected virtual void CopyTo(Pasteboard pboard)
        {
            // Clears the pasteboard and only declares formats, with this view as owner. Ctrl held
            // at call time, with a node that has a Url, declares only the drag-file format;
            // otherwise "text" and the node's format are declared. Only the selected node's
            // formats are used.
            pboard.Clear();
            if (((Control.ModifierKeys & Keys.Control) == Keys.Control) && (SelectedNode.Url != null))
            {
                pboard.Declare(this, SelectedNode.DragFileClipboardFormat);
                return;
            }
            pboard.Declare(this, "text");
            pboard.Declare(this, SelectedNode.ClipboardFormat);
        }

        protected virtual void Cut()
        {
            // Cutting the same selection again does nothing.
            if (this.Selection.EqualTo(CutSelection))
            {
                return;
            }
            this.CopyTo(Pasteboard.Shared);
            // Cut nodes stay in place, marked, until a paste moves them.
            this.CutSelection = mSelection.Duplicate();
        }

        protected virtual void Delete()
        {
            // Removals are added in descending child-index order so that removing one node does
            // not shift the indexes of those still to go. Indexes 1 and 3 are removed as 3, then
            // 1.
            Operation op = this.StartOperation("Delete");
            Selection nodelist = this.Selection.Duplicate();
            nodelist.SortOnChildIndex();
            nodelist.Reverse();
            foreach (MovieNode node in nodelist)
            {
                op.AddChange(new RemoveMimicProjectExplorerChange(node));
            }
            op.Run();
        }
        #endregion

        #region 移動と貼付に使用するメソッド
        /// <summary>
        /// Errors from the move are reported to the user as a message instead of escaping the
        /// drag-and-drop handler.
        /// </summary>
        protected void MoveDraggedNodeWithUI()
        {
            try
            {
                MoveNode(mDraggedSelection, mDroppedNode, mDropWhere);
                CommandRouter.UpdateUI(this);
            }
            catch (Exception e)
            {
                UserAssistent assistent = new UserAssistent();
                assistent.ReportException(e.Message);
            }
        }

        protected void MoveNode(Selection sel, MovieNode target, InsertWhere where)
        {
            Operation op = this.StartOperation("Move");
            // The change receives only the selection's primary node.
            op.AddChange(new MoveMimicProjectExplorerChange(sel.PrimaryNode, target, where));
            op.Run();
        }

        /// <summary>
        /// A pending cut is moved; otherwise the pasteboard data is inserted as new nodes.
        /// </summary>
        protected virtual void Paste(InsertWhere where)
        {
            if (CutSelection != null)
            {
                PasteCutNode(where);
            }
            else
            {
                PasteFromPasteboard(where);
            }
        }

        protected void PasteCutNode(InsertWhere where)
        {
            Selection sel = this.CutSelection;
            // The cut is cleared first, which stops its blink, and then the cut node is moved next
            // to the selected node.
            this.CutSelection = null;
            MoveNode(sel, SelectedNode, where);
        }

        protected void PasteFromDraggedPasteboard(IDataObject idata)
        {
            // Reads the format chosen in drag-over and inserts at the drop target and side that
            // were snapshotted when the drop happened. It throws OperationAppKitException when
            // there is no data.
            string data = (string)idata.GetData(mDropFormat);
            if (data == null)
            {
                throw new OperationAppKitException("No drop data in clipboard");
            }
            List<MovieNode> nodes = Parse(data);
            Operation op = this.StartOperation("Drop");
            op.AddChange(new InsertMimicProjectExplorerChange(nodes, mDroppedNode, mDropWhere));
            op.Run();
        }

        protected void PasteFromDraggedPasteboardWithUI(IDataObject data)
        {
            try
            {
                this.PasteFromDraggedPasteboard(data);
                CommandRouter.UpdateUI(this);
            }
            catch (Exception e)
            {
                UserAssistent assistent = new UserAssistent();
                assistent.ReportException(e.Message);
            }
        }

        /// <summary>
        /// Uses the selected node's clipboard format and inserts beside that node. Parse skips
        /// unknown movies, so the node list can be empty.
        /// </summary>
        protected void PasteFromPasteboard(InsertWhere where)
        {
            string data = (string)Pasteboard.Shared.GetData(SelectedNode.ClipboardFormat);
            if (data == null)
            {
                throw new OperationAppKitException("No paste data in clipboard");
            }
            List<MovieNode> nodes = Parse(data);
            Operation op = this.StartOperation("Paste");
            op.AddChange(new InsertMimicProjectExplorerChange(nodes, SelectedNode, where));
            op.Run();
        }
        #endregion

        #region ドロップ用のノードのアクセサ
        /// <summary>
        /// Both the old and the new drop node are invalidated so the arrow repaints, and the drop
        /// look moves from one to the other.
        /// </summary>
        public MovieNode DropNode
        {
            get
            {
                return mDropNode;
            }
            set
            {
                if (mDropNode == value)
                {
                    return;
                }
                if (mDropNode != null)
                {
                    mDropNode.InvalidateForDrop();
                    this.ResetDropLook(mDropNode);
                }
                mDropNode = value;
                if (mDropNode != null)
                {
                    mDropNode.InvalidateForDrop();
                    this.SetDropLook(mDropNode);
                }
            }
        }

        public InsertWhere DropWhere
        {
            get
            {
                return mDropWhere;
            }
        }

        /// <summary>
        /// Clears the target and the side together.
        /// </summary>
        protected void ResetDropArrow()
        {
            this.DropNode = null;
            mDropWhere = InsertWhere.Unspecified;
        }

        protected void SetDropArrowAfter(MovieNode node, Point mp)
        {
            // The same node and side again does nothing, which avoids repainting on every
            // drag-over event.
            if ((mDropNode == node) && (mDropWhere == InsertWhere.After))
            {
                return;
            }
            if (mDropNode != null)
            {
                mDropNode.InvalidateForDrop();
            }
            this.DropNode = node;
            mDropWhere = InsertWhere.After;
            node.InvalidateForDrop();
        }

        protected void SetDropArrowBefore(MovieNode node, Point mp)
        {
            if ((mDropNode == node) && (mDropWhere == InsertWhere.Before))
            {
                return;
            }
            if (mDropNode != null)
            {
                mDropNode.InvalidateForDrop();
            }
            this.DropNode = node;
            mDropWhere = InsertWhere.Before;
            node.InvalidateForDrop();
        }

        /// <summary>
        /// The flag flips only when no internal drag is active, because while dragging, the dragged
        /// look's timer toggles the same flag.
        /// </summary>
        protected void OnDropNodeTimer(object sender, EventArgs e)
        {
            if (mDropNode != null)
            {
                if (mDraggedSelection == null)
                {
                    this.mAltHotState = !this.mAltHotState;
                }
                mDropNode.OnDropNodeTimerChange();
            }
        }

        /// <summary>
        /// Stops and disposes the drop blink timer before the node loses its drop status.
        /// </summary>
        protected void ResetDropLook(MovieNode node)
        {
            if (mDropNodeTimer != null)
            {
                mDropNodeTimer.Stop();
                mDropNodeTimer.Dispose();
                mDropNodeTimer = null;
            }
            node.OnLostDropNodeStatus();
        }

        /// <summary>
        /// The drop look blinks faster than cut or dragged nodes, every 300 ms, and only when the
        /// drop Alt image is set and differs from the normal one.
        /// </summary>
        protected void SetDropLook(MovieNode node)
        {
            node.OnGotDropNodeStatus();
            if ((this.DropNodeAltImage != null) && (this.DropNodeAltImage != this.DropNodeImage))
            {
                this.mAltHotState = false;
                // Any previous timer is stopped before it is replaced.
                if (mDropNodeTimer != null)
                {
                    mDropNodeTimer.Stop();
                }
                mDropNodeTimer = new System.Windows.Forms.Timer();
                mDropNodeTimer.Interval = 300;
                mDropNodeTimer.Tick += new EventHandler(this.OnDropNodeTimer);
                mDropNodeTimer.Start();
            }
        }
        #endregion

        #region 実行処理するメソッド
        /// <summary>
        /// Copying also ends any pending cut.
        /// </summary>
        protected bool OnEditCopyCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = this.Selection.CanCopy;
                return true;
            }
            ClearUI();
            CopyTo(Pasteboard.Shared);
            CutSelection = null;
            return true;
        }

        protected bool OnEditCutCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = this.Selection.CanCut;
                return true;
            }
            ClearUI();
            Cut();
            return true;
        }

        protected bool OnEditPasteAfterCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = this.Selection.CanPasteAfter;
                return true;
            }
            ClearUI();
            Paste(InsertWhere.After);
            return true;
        }

        protected bool OnEditPasteBeforeCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = this.Selection.CanPasteBefore;
                return true;
            }
            ClearUI();
            Paste(InsertWhere.Before);
            return true;
        }

        /// <summary>
        /// Enabled when pasting is allowed on either side and there is either a pending cut or
        /// pasteboard data in the primary node's format. Running it prefers inserting before.
        /// </summary>
        protected bool OnEditPasteCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = (this.Selection.CanPasteBefore || this.Selection.CanPasteAfter);
                if (cc.Enabled)
                {
                    cc.Enabled = ((CutSelection != null) || (Pasteboard.Shared.Contains(this.Selection.PrimaryNode.ClipboardFormat)));
                }
                return true;
            }
            ClearUI();
            if (this.Selection.CanPasteBefore)
            {
                Paste(InsertWhere.Before);
            }
            else if (this.Selection.CanPasteAfter)
            {
                Paste(InsertWhere.After);
            }
            return true;
        }

        /// <summary>
        /// Collects the selected movies, asks the project to delete them, then reopens the project
        /// to rebuild every node. Reopening selects the current movie or the first one.
        /// </summary>
        protected bool OnEditDeleteCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = this.Selection.CanDelete;
                return true;
            }
            ClearUI();
            List<MimicMovieFile> movies = new List<MimicMovieFile>();
            MimicMovieFile el;
            foreach (MovieNode node in this.Selection)
            {
                el = node.Source as MimicMovieFile;
                movies.Add(el);
            }
            mProject.TryDeleteMovies(movies, null);
            this.Open(mProject);
            return true;
        }

        protected bool OnViewToggleShowConditionsCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = true;
                cc.Checked = this.DrawConditionIndicators;
                return true;
            }
            // Toggling saves the new setting to the registry and repaints.
            this.DrawConditionIndicators = !this.DrawConditionIndicators;
            Invalidate();
            return true;
        }

        /// <summary>
        /// Same open path as a double click, but for the selection's primary node instead of the
        /// hovered one.
        /// </summary>
        protected bool OnViewOpenSelectionCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = (this.Selection.PrimaryNode != null);
                return true;
            }

            Url url = (this.Selection.PrimaryNode.Source as MimicFile).SourceUrl.ToUrl();
            url.Tag = this.Selection.PrimaryNode.Source;
            FileOpenThisFileCommand cmd = new FileOpenThisFileCommand(url);
            CommandRouter.TryInvoke(this.MimicProjectExplorer.RootEditor, this, cmd);
            return true;
        }

        /// <summary>
        /// Moves the selection after its next node: with B selected in A, B, C, the order becomes
        /// A, C, B.
        /// </summary>
        protected bool OnEditMoveRightCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (this.Selection != null) &&
                    (this.Selection.PrimaryNode != null) &&
                    (this.Selection.PrimaryNode.NextNode != null) &&
                    (this.Selection.PrimaryNode.NextNode.CanPasteAfter);
                return true;
            }
            MoveNode(this.Selection, this.Selection.PrimaryNode.NextNode, InsertWhere.After);
            return true;
        }

        /// <summary>
        /// Moves the selection before its previous node: with B selected in A, B, C, the order
        /// becomes B, A, C.
        /// </summary>
        protected bool OnEditMoveLeftCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled =
                    (this.Selection != null) &&
                    (this.Selection.PrimaryNode != null) &&
                    (this.Selection.PrimaryNode.PrevNode != null) &&
                    (this.Selection.PrimaryNode.PrevNode.CanPasteBefore);
                return true;
            }
            MoveNode(this.Selection, this.Selection.PrimaryNode.PrevNode, InsertWhere.Before);
            return true;
        }

        protected bool OnEditPropertiesCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.Enabled = this.Selection.CanRunProperties;
                return true;
            }
            // The bag reads the selection lazily, and the using block disposes the dialog after
            // Run returns.
            PropertiesDialog d = new PropertiesDialog();
            d.PropertyBag = new LazyPropertyBag(this.Selection);
            using (d)
            {
                d.Run(this);
            }
            return true;
        }
        #endregion

        #region セレクションのアクセサ
        public void SetSelection(Selection sel)
        {
            // A copy declared on the selected node takes its data before the selection moves on.
            this.BroadcastWillChange();
            // The old selection is repainted before it is replaced; a null argument becomes an
            // empty selection.
            if (mSelection != null)
            {
                mSelection.Invalidate();
            }
            if (sel == null)
            {
                mSelection = new Selection();
            }
            else
            {
                mSelection = sel;
                mSelection.Invalidate();
                if (SelectedNode != null)
                {
                    SelectedNode.EnsureVisible();
                }
            }
            // The selected node's movie becomes the project's current movie.
            if ((SelectedNode != null) && (mProject != null))
            {
                mProject.CurrentMovie = SelectedNode.Source;
            }
            CommandRouter.UpdateUI(this);
        }

        /// <summary>
        /// A null persistent selection clears the selection; otherwise the selection is rebuilt
        /// against this view's nodes.
        /// </summary>
        public void SetSelection(PersistentSelection psel)
        {
            if (psel == null)
            {
                SetSelection((Selection)null);
                return;
            }
            this.SetSelection(new Selection(this, psel));
        }

        /// <summary>
        /// Does nothing when the movie is already selected, or when nothing is selected and movie
        /// is null. A null movie clears the selection; otherwise the first node showing that movie
        /// is selected, and a movie with no node leaves the selection unchanged.
        /// </summary>
        public void SetSelection(MimicMovieFile movie)
        {
            if ((SelectedNode == null && (movie == null)))
            {
                return;
            }

            if ((SelectedNode != null) && (SelectedNode.Source == movie))
            {
                return;
            }

            Selection s = new Selection();
            if (movie == null)
            {
                this.SetSelection(s);
                return;
            }

            foreach (MovieNode node in mNodes)
            {
                if (node.Source == movie)
                {
                    s.Add(node);
                    this.SetSelection(s);
                    return;
                }
            }
        }
        #endregion

        #region IPasteboardOwnerの実装
        /// <summary>
        /// Another owner has taken the pasteboard, so a pending cut is abandoned.
        /// </summary>
        public virtual void OnLostPasteboard(Pasteboard pb)
        {
            this.CutSelection = null;
        }

        /// <summary>
        /// URL formats, whether exact or with a "url:" or "urls:" prefix, give the selected node's
        /// URL or an empty string. Any other format gives the node's Tag, the section element that
        /// Parse reads back, or placeholder text. Only the selected node is used.
        /// </summary>
        public virtual object ProvideData(string format)
        {
            if ((format == "urls") || (format == "url") || (format.StartsWith("urls:")) || (format.StartsWith("url:")))
            {
                if (SelectedNode.Url != null)
                {
                    return SelectedNode.Url.ToString();
                }
                else
                {
                    return "";
                }
            }
            if (SelectedNode.Tag != null)
            {
                return SelectedNode.Tag;
            }
            return "<nothing to copy>";
        }
        #endregion
    }
}
