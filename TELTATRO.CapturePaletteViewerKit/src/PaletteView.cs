/*
 * Shows the shapes of a palette file as a scrollable, single-column stack of nodes, and lets the
 * user select, copy, cut, paste, delete, reorder and drag them. Each XML element of the palette
 * becomes a ShapeNode through CreateShapeNode. LayoutNodes assigns node bounds in content
 * coordinates, and OnPaint and hit tests convert to and from client coordinates using the
 * DisplayRectangle origin. Edits are built by StartOperation, which stamps each operation with
 * this view and the current selection, and the do and undo callbacks then restore the selection
 * and refresh the layout. Internal reordering drags are tracked by mDragging and the anchors saved
 * on mouse-down, while drops from outside insert nodes or link a file, depending on the format
 * found under the pointer.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using Rectangle = System.Drawing.Rectangle;
using Image = System.Drawing.Image;

namespace TELTATRO.CapturePaletteViewerKit
{
	/// <summary>
	/// A pane holding the palette's nodes. It answers edit commands as a responder, supplies
	/// clipboard data on demand as pasteboard owner, and originates the operations it starts so
	/// that the do and undo callbacks below can restore its selection.
	/// </summary>
	[DesignerCategory("")]
	public class PaletteView : PaneView, ICapturePaletteView, IEditorClosedEventSink, IResponder, IPasteboardOwner, IOperationOriginator
	{
		/// <summary>
		/// Builds a node from one palette element. The shape is bound to the palette's shape
		/// collection and initialised before scaling, because scaling reads its path bounds, so
		/// mPalette must already be set, as Open does. The node comes from the overridable
		/// CreateShapeNode1, keeps the shape as Source, and takes the element's Name attribute as
		/// caption text only when captions are enabled.
		/// </summary>
		public ShapeNode CreateShapeNode(XmlNode el)
		{
			Shape shape = Shape.CreateShape(el);
			shape.Shapes = mPalette.ShapesCollection;
			shape.Init();
			if (!mScaleToSize.IsEmpty) {
				float paletteScaleWidth = 1.0f;
				float paletteScaleHeight = 1.0f;

				// A positive component scales the shape so its path bounds match that size; a zero
				// component leaves that axis at 1. For example, bounds 40 wide and a target width
				// of 20 give a factor of 0.5. A zero-width path also leaves that axis at 1.
				if (mScaleToSize.Width > 0 && shape.GraphicsPath.GetBounds().Width > 0) {
					paletteScaleWidth = (float)mScaleToSize.Width / (float)shape.GraphicsPath.GetBounds().Width;
				}
				if (mScaleToSize.Height > 0 && shape.GraphicsPath.GetBounds().Height > 0) {
					paletteScaleHeight = (float)mScaleToSize.Height / (float)shape.GraphicsPath.GetBounds().Height;
				}
				// Both factors are applied at once. For example, a target of 20 by 0 and bounds of
				// 40 by 10 give Scale(0.5, 1).
				shape.Scale(paletteScaleWidth, paletteScaleHeight);
			}
			ShapeNode node = CreateShapeNode1(shape);
			node.Source = shape;
			if (mEnableCaptions) {
				// This is null when the element has no Name attribute. LayoutNodes gives caption
				// height only to nodes with non-empty text.
				string name = shape.GetSourceAttributeString("Name", null);
				node.Text = name;
			}
			return node;
		}

		/// <summary>
		/// Size.Empty turns scaling off in CreateShapeNode.
		/// </summary>
		private Size mScaleToSize = Size.Empty;

		/// <summary>
		/// The base version ignores the shape and returns a plain node. CreateShapeNode sets Source
		/// afterwards.
		/// </summary>
		public virtual ShapeNode CreateShapeNode1(Shape el)
		{
			return new ShapeNode();
		}

		/// <summary>
		/// Turns a string of sibling XML elements into new, unattached nodes. The fragment is
		/// created from the palette's own document, and top-level text, comments and whitespace are
		/// skipped, so an empty string gives an empty list. Malformed XML makes the InnerXml setter
		/// throw.
		/// </summary>
		public List<ShapeNode> Parse(string xml)
		{
			System.Xml.XmlDocumentFragment frag = mPalette.Document.CreateDocumentFragment();
			frag.InnerXml = xml;
			List<ShapeNode> nodes = new List<ShapeNode>();
			foreach (XmlNode node in frag.ChildNodes) {
				if (node.NodeType == XmlNodeType.Element) {
					ShapeNode n = CreateShapeNode(node);
					nodes.Add(n);
				}
			}
			return nodes;
		}

		/// <summary>
		/// Creates a fresh strip routed through this view on every request and fills it through the
		/// overridable overload.
		/// </summary>
		protected void BuildContextMenu()
		{
			ContextMenuStrip = Command.NewContextMenuStrip(this);
			BuildContextMenu(ContextMenuStrip);
		}

		/// <summary>
		/// Subclasses can override this to add or replace items. The base adds four edit commands
		/// in this order.
		/// </summary>
		protected virtual void BuildContextMenu(ContextMenuStrip menu)
		{
			new EditCutCommand().AddTo(this, menu);
			new EditCopyCommand().AddTo(this, menu);
			new EditPasteCommand().AddTo(this, menu);
			new EditDeleteCommand().AddTo(this, menu);
		}

		/// <summary>
		/// Window message that asks for a context menu.
		/// </summary>
		private static int WM_CONTEXTMENU = 123;

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CONTEXTMENU) {
				BuildContextMenu();
				// Reading ContextMenuStrip yields the selected node's strip when it has one, so
				// this assignment stores that strip as the control's own before the base handler
				// shows the menu. Otherwise it keeps the strip just built.
				ContextMenuStrip = ContextMenuStrip;
			}
			base.WndProc(ref m);
		}
		
		/// <summary>
		/// Warns the shared pasteboard that content this view declared is about to change.
		/// </summary>
		public virtual void BroadcastWillChange()
		{
			Pasteboard.Shared.PasteboardOwnerWillChange(this);
		}

		/// <summary>
		/// Declares the text and palette formats with this view as owner, without copying any data.
		/// When a format is read later, the pasteboard calls ProvideData, which returns the primary
		/// node's XML at that moment.
		/// </summary>
		protected virtual void CopyTo(Pasteboard pboard)
		{
			pboard.Clear();
			pboard.Declare(this, "text");
			pboard.Declare(this, ClipboardFormat);
		}

		protected virtual void Cut()
		{
			// The formats are declared while the nodes still exist, and only then are the nodes
			// removed.
			CopyTo(Pasteboard.Shared);
			Delete();
		}

		/// <summary>
		/// With NoEditor set, only the primary node is removed directly, with no operation and no
		/// undo. Otherwise each selected node becomes one removal change. The duplicate is sorted
		/// by child index and reversed, so removals run from the highest index down and removing
		/// one node does not move the others still waiting. For example, selected indices 1 and 4
		/// are removed as 4 and then 1.
		/// </summary>
		public virtual void Delete()
		{
			if (mNoEditor) {
				ShapeNode node = SelectedNode;
				node.Remove();
				return;
			}

			Operation op = StartOperation("Delete");
			Selection sel = Selection.Duplicate();
			sel.SortOnChildIndex();
			sel.Reverse();
			foreach (ShapeNode n in sel) {
				op.AddChange(new RemovePaletteViewerChange(n));
			}
			op.Run();
		}

		/// <summary>
		/// Runs the move recorded by the drag handlers and reports any failure to the user rather
		/// than letting it leave the drop event.
		/// </summary>
		protected void MoveDraggedNodeWithUI()
		{
			try {
				MoveNode(mDraggedSelection, mDroppedNode, mDropWhere);
				CommandRouter.UpdateUI(this);
			} catch (Exception ex) {
				new UserAssistent().ReportException(ex.Message);
			}
		}
		
		/// <summary>
		/// Only the primary node moves, even when the selection holds several. It goes before or
		/// after the target.
		/// </summary>
		protected void MoveNode(Selection sel, ShapeNode target, InsertWhere where)
		{
			Operation op = StartOperation("Move");
			op.AddChange(new MovePaletteViewerChange(sel.PrimaryNode, target, where));
			op.Run();
		}

		/// <summary>
		/// Overridable paste entry point. The base reads the shared pasteboard.
		/// </summary>
		protected virtual void Paste(InsertWhere where)
		{
			PasteFromPasteboard(where);
		}

		/// <summary>
		/// Reads drop data in the format that OnDragOver accepted, and inserts the parsed nodes
		/// before or after mDroppedNode as mDropWhere says. Missing data throws, and the WithUI
		/// wrapper reports the exception.
		/// </summary>
		protected void PasteFromDraggedPasteboard(IDataObject idata)
		{
			string data = (string)idata.GetData(mDropFormat);
			if (data == null) {
				throw new OperationAppKitException("No drop data in clipboard");
			}
			List<ShapeNode> nodes = Parse(data);
			Operation op = StartOperation("Drop");
			op.AddChange(new InsertPaletteViewerChange(nodes, mDroppedNode, mDropWhere));
			op.Run();
		}
		
		protected void PasteFromDraggedPasteboardWithUI(IDataObject data)
		{
			try {
				PasteFromDraggedPasteboard(data);
				CommandRouter.UpdateUI(this);
			} catch (Exception ex) {
				new UserAssistent().ReportException(ex.Message);
			}
		}

		/// <summary>
		/// Inserts nodes parsed from the pasteboard's palette-format XML relative to the primary
		/// selected node. A pasteboard without that format throws.
		/// </summary>
		protected void PasteFromPasteboard(InsertWhere where)
		{
			string data = (string)Pasteboard.Shared.GetData(ClipboardFormat);
			if (data == null) {
				throw new OperationAppKitException("No paste data in clipboard");
			}
			List<ShapeNode> nodes = Parse(data);
			Operation op = StartOperation("Paste");
			op.AddChange(new InsertPaletteViewerChange(nodes, SelectedNode, where));
			op.Run();
		}

		/// <summary>
		/// Every edit handler uses two passes. During a UI update it only sets Enabled and reports
		/// the command as handled. When run, a read-only view marks the command as failed;
		/// otherwise the editor's pending UI state is cleared before the action.
		/// </summary>
		protected bool OnEditCopyCommand(CommandContext cc)
		{
			if (cc.InUpdate) {
				cc.Enabled = !ReadOnly && Selection.CanCopy;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}

			ClearUI();
			CopyTo(Pasteboard.Shared);
			return true;
		}

		protected bool OnEditCutCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && Selection.CanCut;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}

			ClearUI();
			Cut();
			return true;
		}

		protected bool OnEditDeleteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && Selection.CanDelete;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}

			ClearUI();
			Delete();
			return true;
		}
		
		protected bool OnEditPasteAfterCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && Selection.CanPasteAfter;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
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
				cc.Enabled = !ReadOnly && Selection.CanPasteBefore;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}

			ClearUI();
			Paste(InsertWhere.Before);
			return true;
		}

		protected bool OnEditPasteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enablement looks the format up by its literal name, which is the same value the
				// base ClipboardFormat returns.
				cc.Enabled = !ReadOnly && Pasteboard.Shared.Contains(
					"CapturePalette"
				);

				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}

			ClearUI();
			// Prefers inserting before the selection, then after it, and falls back to inserting
			// as a child when the selection allows neither.
			if (Selection.CanPasteBefore) {
				Paste(InsertWhere.Before);	
			} else if (Selection.CanPasteAfter) {
				Paste(InsertWhere.After);
			} else {
				Paste(InsertWhere.Child);
			}
			return true;
		}

		/// <summary>
		/// Left empty, because this view holds no copied data of its own; ProvideData builds the
		/// data on request.
		/// </summary>
		public virtual void OnLostPasteboard(Pasteboard pb)
		{
		}

		/// <summary>
		/// Every format gets the same outer XML of the current primary node, or a placeholder when
		/// that node has no XML source.
		/// </summary>
		public virtual object ProvideData(string format)
		{
			if (SelectedNode.XmlSource != null) {
				return SelectedNode.XmlSource.OuterXml;
			} else {
				return "<nothing to copy>";
			}
		}

		/// <summary>
		/// Name under which palette XML is declared and read. Subclasses can override it.
		/// </summary>
		public virtual string ClipboardFormat {
			get {
				return "CapturePalette";
			}
		}

		/// <summary>
		/// When set, LayoutNodes hides every node whose Type attribute differs from it, ignoring
		/// case; a missing attribute counts as Rectangle.
		/// </summary>
		private string mShapeType;
		private bool mEnableCaptions;
		private bool mEnableArrow;
		/// <summary>
		/// Read by Delete to remove nodes directly instead of through an operation.
		/// </summary>
		private bool mNoEditor;
		/// <summary>
		/// When set, opening does not make this view the current palette, and double-clicking does
		/// not send shapes to the editor.
		/// </summary>
		private bool mSelectMode;

		public bool SelectMode {
			get {
				return mSelectMode;
			}
			set {
				mSelectMode = value;
			}
		}

		public string ShapeType {
			get {
				return mShapeType;
			}
			set {
				mShapeType = value;
			}
		}

		public bool EnableCaptions {
			get {
				return mEnableCaptions;
			}
			set {
				mEnableCaptions = value;
			}
		}

		/// <summary>
		/// Only nodes created after the change are scaled; existing nodes keep their size.
		/// </summary>
		public Size ScaleToSize {
			get {
				return mScaleToSize;
			}
			set {
				mScaleToSize = value;
			}
		}

		/// <summary>
		/// Inside a palette viewer, the viewer's flag decides and setting this property throws. A
		/// standalone view keeps its own flag.
		/// </summary>
		public bool ReadOnly {
			get {
				if (PaletteViewer == null) {
					return mReadOnly;
				} else {
					return PaletteViewer.ReadOnly;
				}
			}
			set {
				if (PaletteViewer == null) {
					mReadOnly = value;
				} else {
					throw new NotImplementedException("Please set the ReadOnly flag on the PaletteViewer.");
				}
			}
		}

		/// <summary>
		/// Drawn in red by OnPaint after TryOpen fails to load.
		/// </summary>
		private string mPaletteOnErrorMessage = "(palette failed to load)";

		public string PaletteOnErrorMessage {
			get {
				return mPaletteOnErrorMessage;
			}
			set {
				mPaletteOnErrorMessage = value;
			}
		}

		/// <summary>
		/// Drawn when there are no nodes, or when the ShapeType filter hides all of them.
		/// </summary>
		private string mPaletteEmptyMessage = "(palette is empty)";
		
		public string PaletteEmptyMessage {
			get {
				return mPaletteEmptyMessage;
			}
			set {
				mPaletteEmptyMessage = value;
			}
		}
		
		/// <summary>
		/// Drawn while no palette file is open.
		/// </summary>
		private string mNothingLoadedMessage = "(no palette is loaded)";
		
		public string NothingLoadedMessage {
			get {
				return mNothingLoadedMessage;
			}
			set {
				mNothingLoadedMessage = value;
			}
		}
		
		public PaletteFile PaletteFile {
			get {
				return mPalette;
			}
		}

		/// <summary>
		/// Blink phase, flipped by the cut, dragged and drop timers.
		/// </summary>
		public bool AltHotState {
			get {
				return mAltHotState;
			}
		}

		public bool ForceOneColumn {
			get {
				return mForceOneColumn;
			}
			set {
				mForceOneColumn = value;
			}
		}

		public bool EnableArrow {
			get {
				return mEnableArrow;
			}
			set {
				mEnableArrow = value;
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

		public int ArrowLength {
			get {
				return mArrowLength;
			}
		}

		public int ColCount {
			get {
				return mColCount;
			}
		}

		/// <summary>
		/// Prefers the selected node's own context menu over the view's menu.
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
		/// True while BeginUpdate calls outnumber EndUpdate calls.
		/// </summary>
		public bool InUpdate {
			get {
				return mInUpdate > 0;
			}
		}

		public ShapeNodeCollection Nodes {
			get {
				return mNodes;
			}
		}

		/// <summary>
		/// Needs a hosting palette viewer.
		/// </summary>
		public OperationManager OperationManager {
			get {
				return PaletteViewer.OperationManager;
			}
		}

		/// <summary>
		/// The primary node of the selection. Setting it replaces the whole selection with that one
		/// node.
		/// </summary>
		public ShapeNode SelectedNode {
			get {
				return mSelection.PrimaryNode;
			}
			set {
				SetSelection(new Selection(value));
			}
		}

		public Shape SelectedShape {
			get {
				ShapeNode node = SelectedNode;
				if (node == null) {
					return null;
				}
				return node.Source;
			}
		}

		public XmlNode SelectedXmlNode {
			get {
				ShapeNode node = SelectedNode;
				if (node == null) {
					return null;
				}
				return node.XmlSource;
			}
		}

		public Selection Selection {
			get {
				return mSelection;
			}
		}

		/// <summary>
		/// Looked up through the command router on each access, so it is null while the view has no
		/// editor.
		/// </summary>
		public PaletteViewer PaletteViewer {
			get {
				return CommandRouter.FindEditor(this) as PaletteViewer;
			}
		}

		public PaletteView()
		{
			AutoScroll = true;
			mNodes = new ShapeNodeCollection(this);
			mSelection = new Selection();
			// Double buffering keeps repaints during drags from flickering.
			DoubleBuffered = true;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Clears the global current palette only when the closing editor is this view's own viewer
		/// and this view is the current palette.
		/// </summary>
		public virtual void OnEditorClosed(Editor e)
		{
			if (e == PaletteViewer) {
				if (this == CapturePaletteInterchange.CurrentPaletteView) {
					CapturePaletteInterchange.CurrentPaletteView = null;
				}

			}
		}
		
		/// <summary>
		/// Calls can be nested. Layout and repainting wait until the matching EndUpdate brings the
		/// count back to zero.
		/// </summary>
		public void BeginUpdate()
		{
			mInUpdate += 1;
		}

		protected void ClearUI()
		{
			Editor editor = PaletteViewer;
			if (editor != null) {
				editor.ClearUI();
			}
		}

		/// <summary>
		/// Throws when EndUpdate is called more often than BeginUpdate.
		/// </summary>
		public void EndUpdate()
		{
			--mInUpdate;
			if (mInUpdate < 0) {
				throw new Exception("Unbalanced EndUpdate()");
			}
			if (mInUpdate == 0) {
				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Does nothing inside a Begin/End block, because the last EndUpdate lays out then.
		/// </summary>
		public void PerformUpdate()
		{
			if (mInUpdate > 0) {
				return;
			} else {
				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Replaces all nodes with new ones built from the palette's shapes element, and clears the
		/// selection first. The field is set before the loop because CreateShapeNode reads it.
		/// Suspended layout and an update block make the view lay out only once, at the end. A null
		/// document leaves the view empty and showing the nothing-loaded message.
		/// </summary>
		public void Open(PaletteFile doc)
		{
			mPalette = doc;
			BeginUpdate();
			Nodes.Clear();
			SetSelection((Selection)null);
			SuspendLayout();
			if (doc != null) {
				foreach (XmlNode el in doc.Shapes.ChildNodes) {
					ShapeNode n = CreateShapeNode(el);
					Nodes.Add(n);
				}
			}
			ResumeLayout(true);
			EndUpdate();
			// The first view opened outside select mode becomes the current palette, if there is
			// none yet.
			if (!SelectMode && CapturePaletteInterchange.CurrentPaletteView == null) {
				CapturePaletteInterchange.CurrentPaletteView = this;
			}
			// Switching AutoScroll off and on makes the control rebuild its scroll bars for the
			// new content.
			AutoScroll = false;
			AutoScroll = true;
		}

		/// <summary>
		/// Does nothing when a node is already selected. Otherwise it picks the first node with
		/// non-empty bounds, which skips nodes hidden by the ShapeType filter.
		/// </summary>
		public void SelectFirstVisible()
		{
			if (SelectedNode != null) {
				return;
			}
			foreach (ShapeNode n in mNodes) {
				if (!n.Bounds.IsEmpty) {
					SetSelection(new Selection(n));
					break;
				}
			}
		}

		/// <summary>
		/// Opens the palette even when loading throws, so the error message is painted in place of
		/// the shapes; it returns false in that case. The exception itself is dropped.
		/// </summary>
		public bool TryOpen(IUrl url)
		{
			mPaletteErrorMessage = null;
			PaletteFile palette = new PaletteFile();
			try {
				palette.Load(url);
			} catch(Exception) {
				mPaletteErrorMessage = mPaletteOnErrorMessage;
			}

			Open(palette);
			return mPaletteErrorMessage == null;
		}

		/// <summary>
		/// Moves the drop highlight. The old node is invalidated and loses its drop look, including
		/// the blink timer, before the new node gets them. Assigning the same node does nothing.
		/// </summary>
		public ShapeNode DropNode
		{
			get {
				return mDropNode;
			}
			set {
				if (mDropNode == value) {
					return;
				}

				if (mDropNode != null) {
					mDropNode.InvalidateForDrop();
					ResetDropLook(mDropNode);
				}

				mDropNode = value;
	
				if (mDropNode != null) {
					mDropNode.InvalidateForDrop();
					SetDropLook(mDropNode);
				}
			}
		}
		
		public InsertWhere DropWhere {
			get {
				return mDropWhere;
			}
		}

		/// <summary>
		/// Root marks the state in which there is no drop position.
		/// </summary>
		protected void ResetDropArrow()
		{
			DropNode = null;
			mDropWhere = InsertWhere.Root;
		}
		
		/// <summary>
		/// Skips the work when this node and side are already shown. Otherwise the old and new
		/// nodes are both invalidated, so the arrow is redrawn even when only the side changes on
		/// the same node, a case the DropNode setter ignores.
		/// </summary>
		protected void SetDropArrowAfter(ShapeNode node, Point mp)
		{
			if (mDropNode == node && mDropWhere == InsertWhere.After) {
				return;
			}

			if (mDropNode != null) {
				mDropNode.InvalidateForDrop();
			}

			DropNode = node;
			mDropWhere = InsertWhere.After;
			node.InvalidateForDrop();
		}
		
		protected void SetDropArrowBefore(ShapeNode node, Point mp)
		{
			if (mDropNode == node && mDropWhere == InsertWhere.Before) {
				return;
			}

			if (mDropNode != null) {
				mDropNode.InvalidateForDrop();
			}

			DropNode = node;
			mDropWhere = InsertWhere.Before;
			node.InvalidateForDrop();
		}

		/// <summary>
		/// Moves the dragged look from the old selection to the new one. Assigning the same
		/// selection does nothing.
		/// </summary>
		public Selection DraggedSelection
		{
			get {
				return mDraggedSelection;
			}
			set {
				if (mDraggedSelection == value) {
					return;
				}

				if (mDraggedSelection != null) {
					ResetDraggedLook(mDraggedSelection);
				}

				mDraggedSelection = value;
	
				if (mDraggedSelection != null) {
					SetDraggedLook(mDraggedSelection);
				}
			}
		}

		public bool DroppingFiles
		{
			get {
				return mDroppingFiles;
			}
		}

		/// <summary>
		/// The target is captured into mDroppedNode first, because ResetDropArrow at the end clears
		/// mDropNode. There are three cases: a reorder within this view, an insert in the palette
		/// format, or a file link onto a node that has a link attribute path.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			mDroppedNode = mDropNode;

			if (mDragging) {
				mDragging = false;
				// LayoutNodes has already given the dragged node the index of the slot under it,
				// and comparing that index with the one at mouse-down picks the side. For example,
				// a node anchored at index 3 and dropped at index 1 moves before node 1. Dropping
				// it back at index 3 moves nothing.
				int index = SelectedNode.NodeIndex;
				
				if (index < mSelectedNodeAnchorIndex) {
					MoveNode(Selection, Nodes[index], InsertWhere.Before);
				} else if (index > mSelectedNodeAnchorIndex) {
					MoveNode(Selection, Nodes[index], InsertWhere.After);
				}
				LayoutNodes();
				Invalidate();
			} else if (mDroppedNode != null && mDropFormat == mDroppedNode.ClipboardFormat) {
				OnDragDropInsert(e);
			} else if (mDroppedNode != null && mDroppedNode.LinkAttributePath != null && mDropFormat == mDroppedNode.DropFileClipboardFormat) {
				OnDragDropFiles(e);
			}

			ResetDropArrow();
			base.OnDragDrop(e);
		}

		/// <summary>
		/// Writes the dropped string into the node's link attribute as one undoable property
		/// change. Missing data throws.
		/// </summary>
		protected virtual void OnDragDropFiles(DragEventArgs e)
		{
			string data = (string)e.Data.GetData(mDropFormat);
			if (data == null) {
				throw new OperationAppKitException("No url data in clipboard");
			}
			
			ShapeNode node = mDroppedNode;
			string key = node.LinkAttributePath;
			Operation op = StartOperation("Link to file");
			op.AddChange(new PropertyChange(node, key, data));
			op.TryRunWithUI();
		}

		/// <summary>
		/// The effect chosen during drag-over decides: Copy inserts the parsed drag data, Move runs
		/// the internal move, and any other effect does nothing.
		/// </summary>
		protected virtual void OnDragDropInsert(DragEventArgs e)
		{
			if (e.Effect == DragDropEffects.Copy) {
				PasteFromDraggedPasteboardWithUI(e.Data);
			} else if (e.Effect == DragDropEffects.Move) {
				MoveDraggedNodeWithUI();
			}
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			// Clears the format accepted during an earlier drag. When an internal drag comes back
			// in, the dragged node again follows the pointer in layout.
			mDropFormat = "";
			
			if (mDragging) {
				mDraggingOut = false;
				LayoutNodes();
				Invalidate();
			}
			base.OnDragEnter(e);
		}

		/// <summary>
		/// When an internal drag leaves the view, mDraggingOut makes layout and painting treat the
		/// dragged node as an ordinary node again.
		/// </summary>
		protected override void OnDragLeave(EventArgs e)
		{
			ResetDropArrow();

			if (mDragging) {
				mDraggingOut = true;
				LayoutNodes();
				Invalidate();
			}
			base.OnDragLeave(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			// An internal drag only reorders, so in a read-only view or with a single node it is
			// refused. Otherwise the node follows the pointer vertically: its new top is its top
			// at mouse-down plus the distance the pointer has moved. For example, a node anchored
			// at y 100, with the mouse pressed at y 40 and now at y 70, is placed at y 130.
			if (mDragging) {
				if (ReadOnly || Nodes != null && Nodes.Count <= 1) {
					e.Effect = DragDropEffects.None;
				} else {
					e.Effect = DragDropEffects.Move;
					int x = SelectedNode.Bounds.X;
					int y = mSelectedNodeAnchorPoint.Y + PointToClient(new Point(0, e.Y)).Y - mAnchorPoint.Y;
					SelectedNode.Bounds = new Rectangle(x, y, SelectedNode.Bounds.Width, SelectedNode.Bounds.Height);
					LayoutNodes();
					Invalidate();
				}
				return;
			}

			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);
			
			ShapeNode node = GetNodeAt(p);
			// Key state bit 32 is the Alt key. Holding it asks for a link even when the data could
			// also be inserted.
			bool link = (e.KeyState & 32) == 32;
			bool prevLink = link;
			// Repaints the whole view when the link state differs from the previous drag-over
			// event.
			if (mDropIsLink != prevLink) {
				Invalidate();
			}
			mDropIsLink = link;
			
			// A file link wins when the node accepts dropped files and either the data lacks the
			// palette format or Alt is held.
			if (node != null && e.Data.GetDataPresent(node.DropFileClipboardFormat)) {
				if (!e.Data.GetDataPresent(node.ClipboardFormat) || link) {
					mDropFormat = node.DropFileClipboardFormat;
					OnDragOverFiles(e);
					base.OnDragOver(e);
					return;
				}
			}
			
			if (node != null && e.Data.GetDataPresent(node.ClipboardFormat)) {
				mDropFormat = node.ClipboardFormat;
				OnDragOverInsert(e);
				base.OnDragOver(e);
				return;
			}
			
			// Nothing under the pointer accepts the data, so the drop is refused and the arrow is
			// cleared.
			mDropFormat = "";
			e.Effect = DragDropEffects.None;
			ResetDropArrow();
			base.OnDragOver(e);
		}

		/// <summary>
		/// Refuses a link onto a node that is part of the selection being dragged from this view.
		/// Otherwise it highlights the node as the link target.
		/// </summary>
		protected virtual void OnDragOverFiles(DragEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);
			
			ShapeNode node = GetNodeAt(p);
			if (mDragging && node.IsInside(mDraggedSelection)) {
				e.Effect = DragDropEffects.None;
				return;
			}
			mDroppingFiles = true;
			e.Effect = DragDropEffects.Link;
			DropNode = node;
		}

		/// <summary>
		/// Chooses the gap for an insert. The half of the node under the pointer picks the side,
		/// and a left-half hit on any node except the first becomes "after the previous node", so
		/// each gap has only one name. For example, a left-half hit on node 2 becomes after node 1;
		/// only node 0 keeps a before position.
		/// </summary>
		protected virtual void OnDragOverInsert(DragEventArgs e)
		{
			mDroppingFiles = false;
			Point p = new Point(e.X, e.Y);
			p = PointToClient(p);
			
			ShapeNode node = GetNodeAt(p);
			bool after = PointToShape(p).X > node.Bounds.X + node.Bounds.Width / 2;
			if (!after && node.PrevNode != null) {
				after = true;
				node = node.PrevNode;
			}
			// Key state bit 8 is the Ctrl key. While it is held, an internal drag copies instead
			// of moving.
			bool shift = (e.KeyState & 8) == 8;

			e.Effect = DragDropEffects.Copy;
			if (mDragging) {
				e.Effect = DragDropEffects.Move;
				if (shift) {
					e.Effect = DragDropEffects.Copy;
				}
				// Dropping the dragged node next to itself would change nothing, so without the
				// key such a drop is refused, and with the key it becomes a copy.
				if (node == DraggedSelection.PrimaryNode || (after && node == DraggedSelection.PrimaryNode.PrevNode) || (!after && node == DraggedSelection.PrimaryNode.NextNode)) {
					e.Effect = DragDropEffects.Copy;
					if (!shift) {
						e.Effect = DragDropEffects.None;
						ResetDropArrow();
						base.OnDragOver(e);
						return;
					}
				}
			}

			// The node must allow pasting on the chosen side; otherwise there is no drop.
			if (node.CanPasteBefore && after == false) {
				SetDropArrowBefore(node, p);
			} else if (node.CanPasteAfter && after) {
				SetDropArrowAfter(node, p);
			} else {
				ResetDropArrow();
				e.Effect = DragDropEffects.None;
			}

			base.OnDragOver(e);
		}
		
		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
		}

		/// <summary>
		/// Invalidates the old selection's nodes and then the new selection's nodes so both
		/// repaint; null installs an empty selection. The primary node is scrolled into view and
		/// command states are refreshed.
		/// </summary>
		public void SetSelection(Selection sel)
		{
			BroadcastWillChange();	// a copy keeps the node it was made from
			if (mSelection != null) {
				mSelection.Invalidate();
			}
			if (sel == null) {
				mSelection = new Selection();
			} else {
				mSelection = sel;
				mSelection.Invalidate();
				if (SelectedNode != null) {
					SelectedNode.EnsureVisible();
				}
			}
			CommandRouter.UpdateUI(this);
		}

		public void SetSelection(PersistentSelection psel)
		{
			if (psel == null) {
				SetSelection((Selection)null);
				return;
			}
			// Turns the persistent selection back into live nodes of this view.
			SetSelection(new Selection(this, psel));
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Focus makes this view the current palette whenever a viewer hosts it, even in select
			// mode.
			if (PaletteViewer != null) {
				CapturePaletteInterchange.CurrentPaletteView = this;
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			LayoutNodes();
			base.OnLayout(e);
		}

		private int mArrowLength = 30;
		private int mCaptionHeight = 16;

		/// <summary>
		/// Stacks the nodes in one column from the top. Each box is the path bounds plus the border
		/// on both sides plus any caption height, widened to at least the client width, and
		/// consecutive boxes overlap by ShapeMargin. For example, a shape 40 by 20 with a border of
		/// 6 and a caption of 16 gets a box 52 wide (or the client width, if larger) and 48 tall.
		/// The total extent becomes the scroll size.
		/// </summary>
		private void LayoutNodes()
		{
			if (mNodes == null || mPalette == null) {
				AutoScrollMinSize = new Size(0, 0);
				return;
			}

			int ox = 0;
			int x = ox;
			int y = 0;
			int nodeIndex = 0;
			int colWidth = 0;
			int colIndex = 0;
			int shapeBorder = ShapeNode.InnerMargin + ShapeNode.ShapeMargin + ShapeNode.ShapeInnerMargin;

			Rectangle rect = ClientRectangle;
			int minWidth = rect.Width;

			mVisibleNodeCount = 0;
			// During an internal drag inside the view, the dragged node keeps the bounds
			// OnDragOver gave it, and the other nodes flow around it.
			bool trackDrag = mDragging && !mDraggingOut && !ReadOnly && Nodes != null && Nodes.Count > 1;
			bool foundSelectedNodeIndex = false;
			foreach (ShapeNode n in mNodes)
			{
				if (trackDrag && n == SelectedNode) {
					continue;
				}

				RectangleF bounds = n.Source.GraphicsPath.GetBounds();
				Rectangle fmt = new Rectangle();
				fmt.X = x;
				fmt.Y = y;
				int w = (int)bounds.Width + shapeBorder + shapeBorder;
				int h = (int)bounds.Height + shapeBorder + shapeBorder;
				
				if (mEnableCaptions && !string.IsNullOrEmpty(n.Text)) {
					n.CaptionHeight = mCaptionHeight;
				}
				h += n.CaptionHeight;
				int cw = Math.Max(minWidth, w);
				int hh = Math.Max(h, 0);
				fmt.Width = cw;
				fmt.Height = hh;
				
				colWidth = Math.Max(cw, colWidth);
				
				// The first box that contains the dragged node's centre is given to it. The
				// dragged node takes that index, and the current node is pushed down by the
				// dragged node's height. For example, if the centre lies in node 2's box, the
				// dragged node becomes index 2 and node 2 becomes index 3.
				if (trackDrag && !foundSelectedNodeIndex && fmt.Contains(GraphicsHelper.GetCenter(SelectedNode.Bounds))) {
					SelectedNode.ColIndex = colIndex++;
					SelectedNode.NodeIndex = nodeIndex++;
					y += SelectedNode.Bounds.Height;
					fmt = new Rectangle(x, y, cw, hh);
					foundSelectedNodeIndex = true;
				}
				
				n.Bounds = fmt;
				n.ColIndex = colIndex;
				n.NodeIndex = nodeIndex++;
				// Filtered-out nodes still get an index but empty bounds, so they take no vertical
				// space and GetNodeAt never finds them.
				if (mShapeType != null) {
					string type = n.Source.GetSourceAttributeString("Type", "Rectangle");
					if (!string.Equals(mShapeType, type, StringComparison.InvariantCultureIgnoreCase)) {
						n.Bounds = Rectangle.Empty;
						continue;
					}
				}

				++mVisibleNodeCount;
				y += hh;
				y -= ShapeNode.ShapeMargin;
			}
			// When no box matched, for example with the pointer below the last node, the dragged
			// node goes after all the others.
			if (!foundSelectedNodeIndex) {
				if (trackDrag && SelectedNode != null) {
					SelectedNode.ColIndex = colIndex;
					SelectedNode.NodeIndex = nodeIndex;
				}
			}
			AutoScrollMinSize = new Size(colWidth, y);
		}

		/// <summary>
		/// Paints in content coordinates by translating by the DisplayRectangle origin, which is
		/// negative when scrolled. Status messages take precedence in this order: nothing loaded,
		/// load error, then empty or fully filtered. A node is painted only when its on-screen box
		/// meets the clip rectangle, and the dragged node is painted last so it sits on top.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			base.OnPaint(e);
			g.TranslateTransform(DisplayRectangle.X, DisplayRectangle.Y);
			
			if (this.PaletteFile == null) {
				string nothingLoadedMessage = mNothingLoadedMessage;
				g.DrawString(nothingLoadedMessage, Font, Brushes.Gray, 10, 10);
				return;
			}
			if (mPaletteErrorMessage != null) {
				string emsg = mPaletteErrorMessage;
				g.DrawString(emsg, Font, Brushes.Red, 10, 10);
				return;
			}
			if (mNodes.Count == 0 || mVisibleNodeCount == 0) {
				string emptyMessage = mPaletteEmptyMessage;
				g.DrawString(emptyMessage, Font, Brushes.Gray, 10, 10);
				return;
			}
			
			PaletteViewPaintEventArgs pe = new PaletteViewPaintEventArgs(e);
			bool trackDrag = mDragging && !mDraggingOut && !ReadOnly && Nodes != null && Nodes.Count > 1;
			foreach (ShapeNode n in mNodes) {
				if (trackDrag && n == SelectedNode) {
					continue;
				}
				Rectangle r = n.Bounds;
				r.X += DisplayRectangle.X;
				r.Y += DisplayRectangle.Y;
				if (r.IntersectsWith(e.ClipRectangle)) {
					n.OnPaint(pe);
				}
			}
			
			if (trackDrag && SelectedNode != null) {
				SelectedNode.OnPaint(pe);
			}
		}

		/// <summary>
		/// Takes a rectangle in content coordinates and invalidates it in client coordinates.
		/// </summary>
		public void InvalidateNode(Rectangle r)
		{
			r.X += DisplayRectangle.X;
			r.Y += DisplayRectangle.Y;
			Invalidate(r);
		}

		/// <summary>
		/// Converts client coordinates to content coordinates.
		/// </summary>
		public Point PointToShape(Point p)
		{
			p.X -= DisplayRectangle.X;
			p.Y -= DisplayRectangle.Y;
			return p;
		}

		public override bool OnCommand(CommandContext cc)
		{
			// The selected node gets the first chance at every command; the view handles whatever
			// the node does not.
			if (SelectedNode != null) {
				bool handled = SelectedNode.OnCommand(cc);
				if (handled) {
					return true;
				}
			}
			if (cc.Command is EditCopyCommand) {
				return OnEditCopyCommand(cc);
			}
			if (cc.Command is EditCutCommand) {
				return OnEditCutCommand(cc);
			}
			if (cc.Command is EditDeleteCommand) {
				return OnEditDeleteCommand(cc);
			}
			if (cc.Command is EditMoveLeftCommand) {
				return OnEditMoveLeftCommand(cc);
			}
			if (cc.Command is EditMoveRightCommand) {
				return OnEditMoveRightCommand(cc);
			}
			if (cc.Command is EditPasteBeforeCommand) {
				return OnEditPasteBeforeCommand(cc);
			}
			if (cc.Command is EditPasteAfterCommand) {
				return OnEditPasteAfterCommand(cc);
			}
			// Moving down uses the right handler and moving up uses the left handler.
			if (cc.Command is EditMoveDownCommand) {
				return OnEditMoveRightCommand(cc);
			}
			if (cc.Command is EditMoveUpCommand) {
				return OnEditMoveLeftCommand(cc);
			}
			if (cc.Command is EditPasteCommand) {
				return OnEditPasteCommand(cc);
			}
			return false;
		}
		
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

		/// <summary>
		/// Images come from the application's shared external image manager.
		/// </summary>
		public void SetCutNodeAltImage(Url url)
		{
			CutNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		
		public void SetCutNodeImage(Url url)
		{
			CutNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}

		public void SetDraggedNodeAltImage(Url url)
		{
			DraggedNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		
		public void SetDraggedNodeImage(Url url)
		{
			DraggedNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}

		/// <summary>
		/// Flips the blink phase on each tick and lets each cut node react.
		/// </summary>
		protected void OnCutNodeTimer(object sender, EventArgs e)
		{
			if (mCutNodeTimerSelection != null) {
				mAltHotState = !mAltHotState;
				foreach (ShapeNode n in mCutNodeTimerSelection) {
					n.OnCutNodeTimerChange();
				}
			}
		}

		/// <summary>
		/// Stops and disposes the blink timer before removing the cut status from the nodes.
		/// </summary>
		protected void ResetCutLook(Selection sel)
		{
			if (mCutNodeTimer != null) {
				mCutNodeTimer.Stop();
				mCutNodeTimer.Dispose();
				mCutNodeTimer = null;
			}

			foreach (ShapeNode n in sel) {
				n.OnLostCutNodeStatus();
			}
		}

		protected void SetCutLook(Selection sel)
		{
			foreach (ShapeNode n in sel) {
				n.OnGotCutNodeStatus();
			}

			// Blinking starts only when the alternate image differs from the normal one; when they
			// are equal, including both null, the nodes only get the cut status. The timer ticks
			// once a second.
			if (mCutNodeAltImage != mCutNodeImage) {
				mAltHotState = false;
				mCutNodeTimerSelection = sel;
				mCutNodeTimer = new System.Windows.Forms.Timer();
				mCutNodeTimer.Interval = 1000;
				mCutNodeTimer.Tick += new EventHandler(OnCutNodeTimer);
				mCutNodeTimer.Start();
			}
		}
		
		public void SetDropNodeAltImage(Url url)
		{
			DropNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		
		public void SetDropNodeImage(Url url)
		{
			DropNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}

		/// <summary>
		/// Node under the pointer, tracked by OnMouseMove for hover painting.
		/// </summary>
		public ShapeNode HotNode {
			get {
				return mLastNode;
			}
		}

		/// <summary>
		/// Takes client coordinates and returns the first node, in collection order, whose bounds
		/// contain the point, or null. Because consecutive boxes overlap by ShapeMargin, a point in
		/// an overlap goes to the earlier node.
		/// </summary>
		public ShapeNode GetNodeAt(Point p)
		{
			p = PointToShape(p);
			foreach (ShapeNode n in Nodes) {
				if (n.Bounds.Contains(p)) {
					return n;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Moves the drag anchor by the scroll delta so a dragged node stays under the pointer. For
		/// example, scrolling down by 20 changes AutoScrollPosition.Y from 0 to -20, so d.Y is 20
		/// and the anchor moves 20 further down in content coordinates.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			Point ap = AutoScrollPosition;
			base.OnMouseWheel(e);
			Point d = new Point(ap.X - AutoScrollPosition.X, ap.Y - AutoScrollPosition.Y);
			mSelectedNodeAnchorPoint.X += d.X;
			mSelectedNodeAnchorPoint.Y += d.Y; 
		}
		
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);

			// Sends the selected node's XML to the current editor view, unless this view only
			// selects.
			if (!mSelectMode && CapturePaletteInterchange.CurrentEditorView != null) {
				if (SelectedNode != null) {
					CapturePaletteInterchange.CurrentEditorView.AddFromPalette(SelectedNode.XmlSource.OuterXml);
				}
			}
		}

		/// <summary>
		/// A Ctrl-click toggles the node in a copy of the selection, and a plain click selects only
		/// that node. A click on empty space changes nothing. The pointer position and the selected
		/// node's location and index are saved as anchors for drag detection and reordering.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();

			Point p = new Point(e.X, e.Y);
			ShapeNode node = GetNodeAt(p);
			if (node == null) {
				return;
			}

			bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;

			if (ctrl) {
				Selection newSelection = new Selection(Selection);
				if (Selection.Contains(node)) {
					newSelection.Remove(node);
				} else {
					newSelection.Add(node);
				}
				SetSelection(newSelection);
			} else {
				SelectedNode = node;
			}
			
			mAnchorPoint = e.Location;
			mMouseIsDown = true;
			
			if (SelectedNode != null) {
				mSelectedNodeAnchorPoint = SelectedNode.Bounds.Location;
				mSelectedNodeAnchorIndex = SelectedNode.NodeIndex;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (!Enabled) {
				return;
			}

			// Capturing the mouse lets OnMouseMove keep seeing the pointer after it leaves the
			// control, so it can detect the leave itself.
			Capture = true;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!Enabled) {
				return;
			}

			if (Capture) {
				Capture = false;
			}
			
			if (mLastNode != null) {
				mLastNode.Invalidate();
				mLastNode = null;
			}
			
			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!Enabled) {
				return;
			}

			Point p = e.Location;
			Rectangle r = new Rectangle(0, 0, Width, Height);
			
			// With capture held and no button down, a move outside the control counts as leaving:
			// capture is released and the hover is cleared.
			if (!mMouseIsDown && !r.Contains(p) && Capture) {
				OnMouseLeave(e);
				return;
			}
			
			ShapeNode found = GetNodeAt(p);
			
			// A drag starts once the pointer moves more than 5 pixels on either axis from the
			// mouse-down point while over a node. The selection shrinks to the node under the
			// pointer, is declared on the drag pasteboard, and DoDragDrop blocks until the drop
			// ends, with this view's drag events running meanwhile. Afterwards all drag state is
			// cleared.
			if (mCanDrag && mMouseIsDown && Selection.CanCopy && found != null) {
				int dw = Math.Abs(p.X - mAnchorPoint.X);
				int dh = Math.Abs(p.Y - mAnchorPoint.Y);
				
				if (dw > 5 || dh > 5) {
					if (mLastNode != null) {
						mLastNode.Invalidate();
					}
					mLastNode = null;
					mMouseIsDown = false;
					ClearUI();
					mDragging = true;
					mDraggingOut = false;
					SetSelection(new Selection(found));
					DraggedSelection = Selection.Duplicate();
					CopyTo(Pasteboard.SharedDragboard);
					try {
						DoDragDrop(Pasteboard.SharedDragboard.DataObject, DragDropEffects.All); 
					} catch (Exception) {
						// Clears the flag so a failed drag does not leave the view in drag mode,
						// then rethrows.
						mDragging = false;
						throw;
					}
					DropNode = null;
					DraggedSelection = null;
					mDragging = false;
					return;
				}
			}
			
			// Both the old and the new hover node are repainted.
			if (found != mLastNode) {
				if (mLastNode != null) {
					mLastNode.Invalidate();
				}
				mLastNode = found;
				if (mLastNode != null) {
					mLastNode.Invalidate();
				}
			}
			
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!Enabled) {
				return;
			}

			// Ends any pending drag detection.
			mMouseIsDown = false;
			if (e.Button != MouseButtons.Left) {
				base.OnMouseUp(e);
			}
		}

		/// <summary>
		/// Ignored when read-only. Otherwise it brings the viewer to the front and inserts the
		/// parsed nodes before the selected node as one undoable step.
		/// </summary>
		public void AddToPalette(string xml)
		{
			if (ReadOnly) {
				return;
			}
			Editor editor = PaletteViewer;
			if (editor != null) {
				editor.BringEditorToFront();
			}
			Focus();
			List<ShapeNode> nodes = Parse(xml);
			Operation op = StartOperation("Add To Palette");
			op.AddChange(new InsertPaletteViewerChange(nodes, SelectedNode, InsertWhere.Before));
			op.TryRunWithUI();
		}

		/// <summary>
		/// Flips the blink phase on each tick and lets each dragged node react.
		/// </summary>
		protected void OnDraggedNodeTimer(object sender, EventArgs e)
		{
			if (mDraggedNodeTimerSelection != null) {
				mAltHotState = !mAltHotState;
				foreach (ShapeNode n in mDraggedNodeTimerSelection) {
					n.OnDraggedNodeTimerChange();
				}
			}
		}

		protected void ResetDraggedLook(Selection sel)
		{
			if (mDraggedNodeTimer != null) {
				mDraggedNodeTimer.Stop();
				mDraggedNodeTimer.Dispose();
				mDraggedNodeTimer = null;
			}
			
			foreach (ShapeNode n in sel) {
				n.OnLostDraggedNodeStatus();
			}
		}

		protected void SetDraggedLook(Selection sel)
		{
			foreach (ShapeNode n in sel) {
				n.OnGotDraggedNodeStatus();
			}
			// Unlike the cut look, a null alternate image never blinks.
			if (DraggedNodeAltImage != null && DraggedNodeAltImage != DraggedNodeImage) {
				mAltHotState = false;
				mDraggedNodeTimerSelection = sel;
				mDraggedNodeTimer = new System.Windows.Forms.Timer();
				mDraggedNodeTimer.Interval = 1000;
				mDraggedNodeTimer.Tick += new EventHandler(OnDraggedNodeTimer);
				mDraggedNodeTimer.Start();
			}
		}

		/// <summary>
		/// Moves the primary node after its next sibling. It is enabled only when that sibling
		/// accepts a paste after it.
		/// </summary>
		protected bool OnEditMoveRightCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && Selection != null && Selection.PrimaryNode != null && Selection.PrimaryNode.NextNode != null && Selection.PrimaryNode.NextNode.CanPasteAfter;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}
			MoveNode(Selection, Selection.PrimaryNode.NextNode, InsertWhere.After);
			return true;
		}
		
		/// <summary>
		/// Moves the primary node before its previous sibling. It is enabled only when that sibling
		/// accepts a paste before it.
		/// </summary>
		protected bool OnEditMoveLeftCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && Selection != null && Selection.PrimaryNode != null && Selection.PrimaryNode.PrevNode != null && Selection.PrimaryNode.PrevNode.CanPasteBefore;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}
			MoveNode(Selection, Selection.PrimaryNode.PrevNode, InsertWhere.Before);
			return true;
		}
		
		/// <summary>
		/// Lets subclasses set up the dialog before it runs; the base leaves it unchanged.
		/// </summary>
		public virtual void SetupPropertiesDialog(PropertiesDialog dialog, Selection sel)
		{
		}

		protected bool OnEditPropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && Selection.CanRunProperties;
				return true;
			}
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}
			// The dialog edits the selection through a lazy property bag and is disposed once it
			// closes.
			PropertiesDialog dialog = new PropertiesDialog();
			dialog.PropertyBag = new LazyPropertyBag(Selection);
			SetupPropertiesDialog(dialog, Selection);
			using (dialog) {
				dialog.Run(this);
			}
			return true;
		}

		/// <summary>
		/// Repeats the last property change when there is nothing to redo, and otherwise returns
		/// false so other responders can handle the command. It applies only when the latest
		/// undoable operation came from this view, its first change is a property change, and the
		/// selection now differs from the one that operation left. For example, after setting a
		/// value on node A and then selecting node B, the caption reads "Repeat" with the
		/// operation's name, and running it applies the same bag to B.
		/// </summary>
		protected bool OnEditRedoCommand(CommandContext cc)
		{
			if (OperationManager.CanRedo) {
				return false;
			} else if (!OperationManager.CanUndo) {
				return false;
			} else {
				Operation op0 = OperationManager.FirstUndo;
				if (op0.Originator != this) {
					return false;
				}
				if (!(op0.Changes[0] is PropertyChange)) {
					return false;
				}
				Selection sel = op0.SelectionAfterDo as Selection;
				if (sel.EqualTo(Selection)) {
					return false;
				}
				if (cc.InUpdate) {
					cc.Enabled = true;
					cc.Caption = string.Format("Repeat {0}", op0.Name);
					return true;
				}

				ClearUI();
				PropertyChange opc0 = op0.Changes[0] as PropertyChange;
				PropertyBag bag0 = opc0.PropertyBag;
				Operation op = StartOperation(op0.Name);
				op.AddChange(new PropertyChange(SelectionAsPropertyHolder, bag0));
				op.Run();
				return true;
			}
		}

		/// <summary>
		/// Casts the selection, which must implement IPropertyHolder.
		/// </summary>
		public IPropertyHolder SelectionAsPropertyHolder {
			get {
				return (IPropertyHolder)Selection;
			}
		}

		public virtual void OnBeforeDoOperation(Operation op)
		{
			BroadcastWillChange();	// a cut or copy keeps the shapes as they were
		}

		public virtual void OnBeforeUndoOperation(Operation op)
		{
		}

		/// <summary>
		/// Reinstates the selection recorded on the operation, then lays out unless an update block
		/// is open.
		/// </summary>
		public virtual void OnAfterDoOperation(Operation op)
		{
			if (op.SelectionAfterDo != null) {
				SetSelection(op.SelectionAfterDo as Selection);
			}
			this.PerformUpdate();
		}

		/// <summary>
		/// Restores only the selection; it does not lay out.
		/// </summary>
		public virtual void OnAfterUndoOperation(Operation op)
		{
			if (op.SelectionAfterUndo != null) {
				SetSelection(op.SelectionAfterUndo as Selection);
			}
		}
		
		public virtual void RunApplyPropertyBagOperation(PropertyBag bag, string pretty)
		{
			Operation op = StartOperation(pretty);
			op.AddChange(new PropertyChange(SelectionAsPropertyHolder ,bag));
			op.Run();
		}
		
		/// <summary>
		/// Every operation records this view as its originator and a copy of the current selection
		/// as its selection after doing, which OnAfterDoOperation reinstates. A hosting viewer is
		/// required.
		/// </summary>
		public virtual Operation StartOperation(string name)
		{
			Operation op = OperationManager.StartOperation(name);
			op.Originator = this;
			op.SelectionAfterDo = Selection.Duplicate();
			return op;
		}

		protected void OnDropNodeTimer(object sender, EventArgs e)
		{
			// While a dragged selection exists, the blink phase is left to the dragged-node timer,
			// and the drop node is only told to update.
			if (mDropNode != null) {
				if (mDraggedSelection == null) {
					mAltHotState = !mAltHotState;
				}
				mDropNode.OnDropNodeTimerChange();
			}
		}

		protected void ResetDropLook(ShapeNode node)
		{
			if (mDropNodeTimer != null) {
				mDropNodeTimer.Stop();
				mDropNodeTimer.Dispose();
				mDropNodeTimer = null;
			}
			node.OnLostDropNodeStatus();
		}

		/// <summary>
		/// Blinks faster than the cut and dragged looks, at 300 ms against 1000 ms. A running timer
		/// is stopped before a new one replaces it.
		/// </summary>
		protected void SetDropLook(ShapeNode node)
		{
			node.OnGotDropNodeStatus();
			if (DropNodeAltImage != null && DropNodeAltImage != DropNodeImage) {
				mAltHotState = false;
				if (mDropNodeTimer != null) {
					mDropNodeTimer.Stop();
				}
				mDropNodeTimer = new System.Windows.Forms.Timer();
				mDropNodeTimer.Interval = 300;
				mDropNodeTimer.Tick += new EventHandler(OnDropNodeTimer);
				mDropNodeTimer.Start();
			}
		}

		private Selection mSelection;
		private bool mReadOnly;
		private int mColCount;
		private ShapeNodeCollection mNodes;
		/// <summary>
		/// Counted by LayoutNodes without the nodes hidden by ShapeType. OnPaint shows the empty
		/// message when it is zero.
		/// </summary>
		private int mVisibleNodeCount;
		private PaletteFile mPalette;
		/// <summary>
		/// Nesting depth of BeginUpdate.
		/// </summary>
		private int mInUpdate;

		/// <summary>
		/// Set only after a failed TryOpen.
		/// </summary>
		private string mPaletteErrorMessage;

		/// <summary>
		/// mDropNode is the live highlight target and mDroppedNode is the target captured at drop
		/// time. mDropFormat holds the format accepted during drag-over and is empty when none was
		/// accepted.
		/// </summary>
		private ShapeNode mDropNode;
		private InsertWhere mDropWhere;
		private ShapeNode mDroppedNode;
		private Selection mDraggedSelection;
		private bool mDragging;
		private bool mDraggingOut;
		private string mDropFormat;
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
		/// Pointer position at mouse-down in client coordinates, with the selected node's top-left
		/// in content coordinates and its index at that moment.
		/// </summary>
		private Point mAnchorPoint;
		private Point mSelectedNodeAnchorPoint;
		private int mSelectedNodeAnchorIndex;
		private ShapeNode mLastNode;
		private bool mMouseIsDown;
		private bool mForceOneColumn = true;
		private bool mCanDrag = true;
		private System.Windows.Forms.Timer mDraggedNodeTimer;
		private Selection mDraggedNodeTimerSelection;

		private System.Windows.Forms.Timer mDropNodeTimer;

		protected bool mAltHotState;
		protected bool mUseAltHotState = true;
	}
}
