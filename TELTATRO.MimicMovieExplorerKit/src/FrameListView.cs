/*
 * Shows the frames of one movie as a scrollable grid of thumbnail nodes. The frame type passed to
 * the constructor decides whether the grid holds the normal frames or the master frames. Open
 * builds one FrameNode per frame, OnLayout calls LayoutNodes to give each node its bounds, column
 * and index, and OnPaint draws the nodes that fall in the clip area. Selection, hover, click,
 * drag-to-reorder and cut/copy/paste state all live here. Every selection change goes through
 * SetSelection, which also moves the movie's CurrentFrame and refreshes command state. Edits run
 * either through the movie's editor or as operations from the explorer's OperationManager, and
 * their do/undo callbacks restore the selection and clear any pending cut. BeginUpdate and
 * EndUpdate calls must be balanced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieExplorerKit
{
	/// <summary>
	/// As an IResponder it receives commands through OnCommand. As an IPasteboardOwner it declares
	/// formats first and supplies the data later through ProvideData, and it hears through
	/// OnLostPasteboard when it loses ownership. As an IOperationOriginator it gets the before and
	/// after do/undo callbacks.
	/// </summary>
	public class FrameListView : PaneView, IResponder, IPasteboardOwner, IOperationOriginator, IMimicMovieExplorer
	{
		/// <summary>
		/// Windows context-menu message; WndProc catches it so it can rebuild the menu before the
		/// base handler shows it.
		/// </summary>
		private const int WM_CONTEXTMENU = 0x7B;
		/// <summary>
		/// Exists only while a cut selection is shown and its two cut images differ; on each tick
		/// it flips mAltHotState for the nodes in mCutNodeTimerSelection.
		/// </summary>
		private Timer mCutNodeTimer;
		private Selection mCutNodeTimerSelection;
		/// <summary>
		/// Images are compared by reference in SetCutLook, so two null images, or the same image
		/// set twice, turn off the blinking.
		/// </summary>
		private Image mCutNodeAltImage;
		private Image mCutNodeImage;
		private Image mDraggedNodeAltImage;
		private Image mDraggedNodeImage;
		private Image mDropNodeAltImage;
		private Image mDropNodeImage;
		/// <summary>
		/// Client coordinates of the last mouse down; a drag starts once the mouse is more than 20
		/// pixels from this point.
		/// </summary>
		private Point mAnchorPoint = new Point(0, 0);
		/// <summary>
		/// Location of the selected node's bounds at mouse down, shifted by any wheel scrolling;
		/// the dragged node is positioned relative to it.
		/// </summary>
		private Point mSelectedNodeAnchorPoint = new Point(0, 0);
		/// <summary>
		/// NodeIndex of the selected node at mouse down; OnMouseUp compares it with the index after
		/// the drag to decide whether a move operation is needed.
		/// </summary>
		private int mSelectedNodeAnchorIndex = 0;
		/// <summary>
		/// Node under the mouse; it drives the tooltip and is cleared when the mouse leaves.
		/// </summary>
		private FrameNode mLastNode = null;
		/// <summary>
		/// Dragging is reported only while both this and mDragging are true, so releasing the
		/// button ends a drag even before mDragging is reset.
		/// </summary>
		private bool mMouseIsDown = false;
		private bool mDragging = false;
		private Selection mCutSelection = null;
		private Selection mSelection = null;
		/// <summary>
		/// Set by LayoutNodes: the number of columns used, capped at the node count (0 when there
		/// are no nodes), and the width of one column.
		/// </summary>
		private int mColCount = 0;
		private int mColWidth = 0;
		private MimicMovieFile mMovie;
		private FrameNodeCollection mNodes;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; layout and repaint are held back until it drops back
		/// to 0.
		/// </summary>
		private int mInUpdate = 0;
		protected bool mAltHotState = false;
		protected bool mUseAltHotState = true;
		/// <summary>
		/// Null until first read, then loaded once from the Registry; later reads use the cached
		/// value.
		/// </summary>
		private bool? mDrawConditionIndicators = null;
		private bool mEnableArrow = false;
		private bool mForceOneColumn = false;
		/// <summary>
		/// When set, Delete edits the movie XML directly with no undo, and double-click does not
		/// open properties.
		/// </summary>
		private bool mNoEditor = false;
		/// <summary>
		/// Width in pixels added to each node, and to the left margin, when EnableArrow is on.
		/// </summary>
		private int mArrowLength = 30;
		/// <summary>
		/// Hidden child control, made on first use, that ScrollToVisible moves to a rectangle so
		/// the base class can scroll to it.
		/// </summary>
		private Control mScrollControl = null;
		/// <summary>
		/// Chooses NormalFrames or MasterFrames in Open, and decides which menu entries appear and
		/// whether frames can be reordered.
		/// </summary>
		private readonly MimicFrameFileType mType;

		public FrameListView(MimicFrameFileType type)
		{
			// AutoScroll makes the AutoScrollMinSize set in OnLayout show scrollbars; starting
			// with an empty Selection means mSelection is never null.
			this.AutoScroll = true;
			this.mType = type;
			this.mNodes = new FrameNodeCollection(this);
			this.mSelection = new Selection();
			this.DoubleBuffered = true;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Build context menus
		/// <summary>
		/// Builds a fresh strip on every WM_CONTEXTMENU, so the menu is rebuilt each time it is
		/// opened.
		/// </summary>
		protected void BuildContextMenu()
		{
			this.ContextMenuStrip = Command.NewContextMenuStrip(this);
			BuildContextMenu(this.ContextMenuStrip);
		}
		/// <summary>
		/// Override to change the menu. Master-frame entries and PowerPoint import appear only when
		/// the grid shows normal frames; separators split the menu into copy/paste, master,
		/// library, background, insert, record/capture and properties groups.
		/// </summary>
		protected virtual void BuildContextMenu(ContextMenuStrip menu)
		{
			new EditFrameCopyCommand().AddTo(this, menu);
			new EditFramePasteCommand().AddTo(this, menu);
			new EditFrameRemoveCommand().AddTo(this, menu);

			if (this.mType == MimicFrameFileType.Normal)
			{
				Command.AddSeparatorTo(menu);
				new EditAddMasterFrameCommand().AddTo(this, menu);

				new EditFramePickMastersCommand().AddTo(this, menu);
				new EditFrameClearMastersCommand().AddTo(this, menu);

				new EditFrameEditBottomMasterCommand().AddTo(this, menu);
				new EditFrameEditTopMasterCommand().AddTo(this, menu);
			}

			Command.AddSeparatorTo(menu);
			new EditAddToLibraryCommand().AddTo(this, menu);

			Command.AddSeparatorTo(menu);
			new EditFrameCopyBackgroundCommand().AddTo(this, menu);
			new EditFramePasteBackgroundCommand().AddTo(this, menu);
			
			Command.AddSeparatorTo(menu);
			new EditFrameInsertSameBitmapCommand().AddTo(this, menu);
			new EditFrameInsertBlankCommand().AddTo(this, menu);
			if (this.mType == MimicFrameFileType.Normal)
				new EditFrameInsertFromPowerPointCommand().AddTo(this, menu);

			Command.AddSeparatorTo(menu);
			new EditFrameRecordNewCommand().AddTo(this, menu);
			new EditFrameCaptureNewCommand().AddTo(this, menu);

			Command.AddSeparatorTo(menu);
			new EditFramePropertiesCommand().AddTo(this, menu);
		}
		/// <summary>
		/// The tooltip text is the hovered node's condition string, built from the movie's
		/// condition tags; passing null clears the tooltip when there is no movie or no hovered
		/// node.
		/// </summary>
		protected void SetToolTip()
		{
			string conditions = null;
			if (this.Movie != null && this.mLastNode != null)
				conditions = this.mLastNode.Source.GetConditionsUIString(this.Movie.GetConditionTags());
			ApplicationResources.Shared.ToolTip.SetToolTip(this, conditions);
		}
		protected override void WndProc(ref Message m)
		{
			if ( m.Msg == WM_CONTEXTMENU )
			{
				this.BuildContextMenu();
				// contextmenu requires "IsMouseOver"
				// IsMouseOver requires the window class to understand WM_GETOBJECT
				// it does this by sending a message to the top-level window and seeing if it's handled
				// if you override the context menu WndProc doesn't call the parent WndProc.
				// that makes IsMouseOver breakdown.
				// therefore you need to call the base WndProc....!
				// then go and override the context menu...
				this.ContextMenuStrip = this.ContextMenuStrip;
			}

			base.WndProc(ref m);
		}
		#endregion

		#region Mangaging selection
		/// <summary>
		/// Public facing Selection control.
		/// 
		/// This method allows us to do some additional updating before calling
		/// SetSelection().
		/// 
		/// May be null.
		/// </summary>
		public void SelectFrame(MimicFrameFile frame)
		{
			foreach ( FrameNode node in this.mNodes )
				if ( node.Source == frame )
					if ( !this.mSelection.Contains(node) )
					{
						this.SetSelection(new Selection(node));
						break;
					}
		}
		/// <summary>
		/// Null clears the selection; otherwise the persistent form is rebuilt into a live
		/// Selection against this view's nodes.
		/// </summary>
		public void SetSelection(PersistentSelection psel)
		{
			if ( psel == null )
			{
				SetSelection((Selection)null);
				return;
			}
			SetSelection(new Selection(this, psel));
		}
		public void SetSelection(Selection sel)
		{
			// SOP: Any method that modifies the selection
			// 1) invalidates the old selection's bounds
			// 2) set an instance variable to a new selection
			// 3) invalidates the new selection's bounds
			// 4) notifies UI commands of the selection change

			if ( this.mSelection != null )
				this.mSelection.Invalidate();

			// Null is stored as an empty Selection so SelectedNode and Selection can be read
			// without null checks; the empty path does not scroll or change CurrentFrame.
			if ( sel == null )
				this.mSelection = new Selection();
			else
			{
				this.mSelection = sel;
				this.mSelection.Invalidate();
				// A non-empty selection scrolls its primary node into view and makes it the
				// movie's current frame, so mMovie must be set whenever nodes are selected.
				if ( this.SelectedNode != null )
				{
					this.SelectedNode.EnsureVisible();
					this.mMovie.CurrentFrame = this.SelectedNode.NodeIndex;
				}
			}

			CommandRouter.UpdateUI(this);
		}
		#endregion

		#region Notifications

		/// <summary>
		/// Lets a PropertyChange read and write properties across every selected node at once.
		/// </summary>
		public IPropertyHolder SelectionAsPropertyHolder
		{
			get { return this.Selection; }
		}
		/// <summary>
		/// Restores the selection saved on the operation. A saved object that is not a Selection
		/// turns into null through the cast and clears the selection. The cut selection is always
		/// dropped, so the blinking cut look stops after any edit.
		/// </summary>
		public virtual void OnAfterDoOperation(Operation op)
		{
			if ( op.SelectionAfterDo != null )
				SetSelection(op.SelectionAfterDo as Selection);
			this.CutSelection = null;
		}

		public virtual void OnAfterUndoOperation(Operation op)
		{
			if ( op.SelectionAfterUndo != null )
				SetSelection(op.SelectionAfterUndo as Selection);
			this.CutSelection = null;
		}

		public virtual void OnBeforeDoOperation(Operation op)
		{
		}

		public virtual void OnBeforeUndoOperation(Operation op)
		{
		}

		#endregion

		/// <summary>
		/// Wraps applying the bag to the current selection in one named, undoable operation.
		/// </summary>
		public virtual void RunApplyPropertyBagOperation(PropertyBag bag, string pretty)
		{
			Operation op = this.StartOperation(pretty);
			op.AddChange(new PropertyChange(this.SelectionAsPropertyHolder, bag));
			op.Run();
		}
		/// <summary>
		/// Marks this view as the originator so the do/undo callbacks come back here, and stores a
		/// duplicate of the current selection for OnAfterDoOperation to reapply.
		/// </summary>
		public virtual Operation StartOperation(string name)
		{
			Operation op = this.OperationManager.StartOperation(name);
			op.Originator = this;
			op.SelectionAfterDo = this.Selection.Duplicate();
			return op;
		}

		#region Movie data managment
		/// <summary>
		/// Tells the movie which list, normal or master, and which frame is current whenever this
		/// view gains focus.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			if (this.mMovie != null)
			{
				if (this.SelectedNode != null)
					this.mMovie.CurrentFrame = this.SelectedNode.NodeIndex;
				this.mMovie.CurrentFrameListType = this.mType;
			}
			base.OnGotFocus(e);
		}
		/// <summary>
		/// ScrollControlIntoView only accepts child controls, so the hidden placeholder takes the
		/// rectangle's bounds. r is in layout coordinates; adding AutoScrollPosition, which is zero
		/// or negative, turns it into client coordinates. For example, a node top of 500 with the
		/// view scrolled down 200 (AutoScrollPosition.Y = -200) places the placeholder at 300.
		/// </summary>
		public void ScrollToVisible(Rectangle r)
		{
			// create a Control and add it to ourselves
			// set it's location and size to the shape's bounds
			// then scroll it into view
			if (this.mScrollControl == null)
			{
				this.mScrollControl = new Control();
				this.mScrollControl.Visible = false;
				this.Controls.Add(this.mScrollControl);
			}

			this.mScrollControl.Bounds = r;
			this.mScrollControl.Left += this.AutoScrollPosition.X;
			this.mScrollControl.Top += this.AutoScrollPosition.Y;

			this.ScrollControlIntoView(this.mScrollControl);
		}
		/// <summary>
		/// Turns a node rectangle in layout coordinates into client coordinates by adding the
		/// DisplayRectangle offset, which is negative when scrolled, before invalidating.
		/// </summary>
		public void InvalidateNode(Rectangle r)
		{
			r.X += this.DisplayRectangle.X;
			r.Y += this.DisplayRectangle.Y;
			this.Invalidate(r);
		}
		#endregion

		#region Layout
		protected override void OnLayout(LayoutEventArgs e)
		{
			// With no movie the scroll area collapses; a zero client width, as in a minimized
			// pane, skips layout and keeps the old scroll size.
			if ( (this.mNodes == null) || (this.mMovie == null) )
				this.AutoScrollMinSize = new Size(0, 0);
			else
				if ( this.ClientRectangle.Width != 0 )
					{
						Size size = this.LayoutNodes();
						this.AutoScrollMinSize = size;
					}
			base.OnLayout(e);
		}
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Nodes paint in layout coordinates through this transform, but the clip test below
			// still shifts each node rectangle by hand because ClipRectangle is in client
			// coordinates.
			e.Graphics.TranslateTransform(this.DisplayRectangle.X, this.DisplayRectangle.Y);

			// Shows the placeholder text both when the explorer has no project and when no movie
			// has been opened here.
			if (this.MimicMovieExplorer != null && this.MimicMovieExplorer.Project == null)
			{
				const string text = "(no movie is loaded)";
				e.Graphics.DrawString(text, this.Font, Brushes.Gray, 10, 10);
				return;
			}

			if ( this.mMovie == null)
			{
				string text = "(no movie is loaded)";
				e.Graphics.DrawString(text, this.Font, Brushes.Gray, 10, 10);
				return;
			}

			FrameListViewPaintEventArgs ee = new FrameListViewPaintEventArgs(e);
			ee.DrawConditionIndicators = this.DrawConditionIndicators;

			// While dragging, the selected node is skipped here and painted after the loop so it
			// sits on top of the nodes it passes over.
			foreach ( FrameNode node in this.mNodes )
			{
				// WE ARE ABOUT TO PAINT THE CURRENT FRAME NODE LAST
				if (this.Dragging && node == this.SelectedNode)
					continue;

				Rectangle r = node.Bounds;
				r.X += this.DisplayRectangle.X;
				r.Y += this.DisplayRectangle.Y;
				if ( r.IntersectsWith(e.ClipRectangle) )
					node.OnPaint(ee);
			}
			
			// WE ARE ABOUT TO PAINT THE CURRENT FRAME NODE LAST
			if (this.Dragging)
				this.SelectedNode.OnPaint(ee);
		}
		/// <summary>
		/// Gives every node its bounds, ColIndex and NodeIndex, and returns the scroll size.
		/// Columns are 170 wide, with a height that keeps the movie's aspect ratio plus one line of
		/// text. For an 800x600 movie and a 15-pixel font, the height is 170/800*600 = 127 plus 15
		/// = 142, and a 900-pixel-wide view fits 900/170 = 5 columns. Nodes fill each row left to
		/// right and wrap when the column count is reached.
		/// </summary>
		private Size LayoutNodes()
		{
			int outerWidth = this.mMovie.OuterWidth;
			int outerHeight = this.mMovie.OuterHeight;
			int colWidth = 170;
			int leftMargin = 0;
			int width = this.ClientRectangle.Width;
			int boundsWidth = colWidth;
			int boundsHeight = (int)(((float)boundsWidth / (float)outerWidth) * outerHeight);
			boundsHeight += this.Font.Height;

			// Narrow views (width up to 425, which is 2.5 columns) and forced single-column mode
			// stretch one node across the client width. For example, 300 pixels over an 800x600
			// movie gives 0.375 * 600 = 225, plus 5, plus the font height.
			if (this.mForceOneColumn || this.Width <= colWidth * 2.5)
			{
				colWidth = this.ClientRectangle.Width - (leftMargin + leftMargin);
				boundsWidth = colWidth;
				float factor = (float)boundsWidth / (float)outerWidth;
				boundsHeight = (int)System.Math.Round((double)(outerHeight * factor));
				boundsHeight += 5;
				boundsHeight += this.Font.Height;
			}

			if (this.mEnableArrow == true)
			{
				boundsWidth += mArrowLength;
				leftMargin += mArrowLength + 5;
				width -= mArrowLength;
			}

			// At least one column, even when the view is narrower than a node.
			int cols = Math.Max(1, width / boundsWidth);
			int colIndex = 0;
			int top = boundsHeight;
			int curColWidth = boundsWidth;
			int curLeftMargin = leftMargin;
			int curTop = 0;
			int nodeIndex = 0;

			// Nodes are never narrower than 80 pixels; the row height is then recomputed from the
			// aspect ratio. Note that top holds the row height, not a position.
			if (curColWidth < 80)
			{
				curColWidth = 80;
				top = (int)(curColWidth * ((float)outerHeight / (float)outerWidth)) + this.Font.Height;
			}
			this.mColCount = Math.Min(this.mNodes.Count, cols);
			this.mColWidth = curColWidth;
			bool curIndexFound = false;
			
			foreach ( FrameNode node in this.mNodes)
			{
				if (this.Dragging && node == this.SelectedNode)
					continue;

				Rectangle r = new Rectangle(curLeftMargin, curTop, curColWidth, top);

				// During a drag the grid cell holding the dragged node's center is reserved for it
				// once: it takes that cell's column and index, and the current node moves on to
				// the next cell.
				if (this.Dragging && !curIndexFound && 
					r.Contains(TELTATRO.AppKit.GraphicsHelper.GetCenter(this.SelectedNode.Bounds)))
				{
					this.SelectedNode.ColIndex = colIndex++;
					this.SelectedNode.NodeIndex = nodeIndex++;

					if ( colIndex == cols )
					{
						colIndex = 0;
						curLeftMargin = leftMargin;
						curTop += top;
					}
					else
						curLeftMargin += curColWidth;

					r = new Rectangle(curLeftMargin, curTop, curColWidth, top);
					curIndexFound = true;
				}

				// A cached thumbnail is thrown away only when the node's size changes, so plain
				// repositioning keeps the rendered bitmap.
				if (!r.Size.Equals(node.Bounds.Size))
					node.FlushCachedBitmap();

				node.Bounds = r;
				node.ColIndex = colIndex++;
				node.NodeIndex = nodeIndex++;

				if (colIndex == cols )
				{
					colIndex = 0;
					curLeftMargin = leftMargin;
					curTop += top;
				}
				else
					curLeftMargin += curColWidth;
			}

			// A dragged node whose center is over no cell goes after every other node, so its
			// index equals the number of other nodes.
			if (this.Dragging && !curIndexFound)
			{
				this.SelectedNode.ColIndex = colIndex;
				this.SelectedNode.NodeIndex = nodeIndex;
			}

			// Once the rows reach within 16 pixels of the client bottom, one more row height is
			// added so the scroll range covers the last row.
			if (curTop > this.ClientRectangle.Height - 16)
				curTop += top;

			return new Size(boundsWidth, curTop);
		}

		#region navigation support

		/// <summary>
		/// Given a point in client coords, answer with the logical coords.
		/// Adjust for scroll.
		/// </summary>
		public Point PointToShape(Point p)
		{
			 // DisplayRectangle's origin is zero or negative when scrolled, so subtracting it
			 // turns client coordinates into layout coordinates; InvalidateNode does the reverse.
			 p.X = p.X - this.DisplayRectangle.X;
			 p.Y = p.Y - this.DisplayRectangle.Y;
			 return p;
		}
		#endregion


		#region Command Support

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Users expect Return to work to open the Properties Dialog.
			if ( keyData == Keys.Return && this.Selection != null && this.Selection.PrimaryNode != null )
			{
				CommandRouter.TryInvoke(this, this, new EditPropertiesCommand());
				return true;
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

		// METHOD Response.
		// Give the current cursor a chance to process a command
		public override bool OnCommand(CommandContext cc)
		{
			// Order matters. The selected node gets first refusal, then this view handles its own
			// commands, then move commands are forwarded to the movie editor. The final line sends
			// everything else to the editor only while this view has focus.
			if (this.SelectedNode != null)
			{
				bool done = this.SelectedNode.OnCommand(cc);
				if (done)
					return true;
			}

			if (cc.Command is ViewToggleShowConditionsCommand)
				return this.OnViewToggleShowConditionsCommand(cc);
			if (cc.Command is NavigateDownCommand)
				return this.OnNavigateDownCommand(cc);
			if (cc.Command is NavigateUpCommand)
				return this.OnNavigateUpCommand(cc);
			if (cc.Command is EditCopyCommand || cc.Command is EditFrameCopyCommand)
				return this.OnEditFrameCopyCommand(cc);
			if (cc.Command is EditCutCommand)
				return this.OnEditFrameCutCommand(cc);
			if (cc.Command is EditDeleteCommand || cc.Command is EditFrameRemoveCommand)
				return this.OnEditFrameRemoveCommand(cc);
			if (cc.Command is EditAddToLibraryCommand)
				return this.OnEditAddToLibraryCommand(cc);
			if (cc.Command is EditAddMasterFrameCommand)
				return this.OnEditAddMasterFrameCommand(cc);
			if (cc.Command is EditMoveLeftCommand ||
				cc.Command is EditFrameMoveUpCommand)
				if (this.mMovie != null && this.mMovie.Editor != null )
				{
					// Left and Up both become EditFrameMoveUpCommand, and Right and Down both
					// become EditFrameMoveDownCommand, so the editor sees one command type for
					// each direction.
					cc.Command = new EditFrameMoveUpCommand();
					return ((IResponder)this.mMovie.Editor).OnCommand(cc);
				}

			if (cc.Command is EditMoveRightCommand ||
					cc.Command is EditFrameMoveDownCommand)
					if ( this.mMovie != null && this.mMovie.Editor != null )
					{
						cc.Command = new EditFrameMoveDownCommand();
						return ((IResponder)this.mMovie.Editor).OnCommand(cc);
					}

			if (cc.Command is ViewOpenSelectionCommand)
				return this.OnEditFramePropertiesCommand(cc);
			if (cc.Command is EditPropertiesCommand)
				return this.OnEditFramePropertiesCommand(cc);
			if (cc.Command is EditFramePropertiesCommand)
				return this.OnEditFramePropertiesCommand(cc);

			// This must be done last: anything not handled above goes to the movie editor.
			return this.Focused && this.mMovie != null && this.mMovie.Editor != null && ((IResponder)this.mMovie.Editor).OnCommand(cc);
		}
		#endregion

		#region IPasteboardOwner members
		/// <summary>
		/// Another owner took the pasteboard, so a pending cut can no longer be pasted as a move
		/// and its look is cleared.
		/// </summary>
		public virtual void OnLostPasteboard(Pasteboard pb)
		{
			this.CutSelection = null;
		}
		public virtual object ProvideData(string format)
		{
			// URL formats, whether exact or with a "url:"/"urls:" prefix, return the selected
			// node's URL text or an empty string; every other format returns the node's Tag or
			// placeholder text.
			if (format == "urls" || format == "url" || format.StartsWith("urls:") || format.StartsWith("url:"))
			{
				if (this.SelectedNode.Url != null)
					return this.SelectedNode.Url.ToString();
				else
					return "";
			}

			if (this.SelectedNode.Tag != null)
				return this.SelectedNode.Tag;
			return "<nothing to copy>";
		}
		#endregion


		#region CutNode Support

		public Image CutNodeAltImage
		{
			get { return this.mCutNodeAltImage; }
			set { this.mCutNodeAltImage = value; }
		}
		public Image CutNodeImage
		{
			get { return this.mCutNodeImage; }
			set { this.mCutNodeImage = value; }
		}

		public Image DraggedNodeAltImage
		{
			get { return this.mDraggedNodeAltImage; }
			set { this.mDraggedNodeAltImage = value; }
		}
		public Image DraggedNodeImage
		{
			get { return this.mDraggedNodeImage; }
			set { this.mDraggedNodeImage = value; }
		}

		public Image DropNodeAltImage
		{
			get { return this.mDropNodeAltImage; }
			set { this.mDropNodeAltImage = value; }
		}
		public Image DropNodeImage
		{
			get { return this.mDropNodeImage; }
			set { this.mDropNodeImage = value; }
		}

		public void SetCutNodeAltImage(Url url)
		{
			this.CutNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		public void SetCutNodeImage(Url url)
		{
			this.CutNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}

		protected void OnCutNodeTimer(Object sender, EventArgs e)
		{
			// Each tick flips the shared alt state that AltHotState exposes and tells every cut
			// node, which swaps the two cut images once a second.
			if (this.mCutNodeTimerSelection != null)
			{
				this.mAltHotState = !this.mAltHotState;
				foreach ( FrameNode node in this.mCutNodeTimerSelection )
					node.OnCutNodeTimerChange();
			}
		}
		protected void ResetCutLook(Selection sel)
		{
			// The timer is stopped and disposed before the nodes are told, so no tick can come in
			// after they lose cut status.
			if (this.mCutNodeTimer != null)
			{
				this.mCutNodeTimer.Stop();
				this.mCutNodeTimer.Dispose();
				this.mCutNodeTimer = null;
			}

			foreach ( FrameNode node in sel )
				node.OnLostCutNodeStatus();
		}
		protected void SetCutLook(Selection sel)
		{
			foreach ( FrameNode node in sel )
				node.OnGotCutNodeStatus();

			// Blinking runs only when the two cut images are different objects; it starts in the
			// normal state with a 1000 ms interval.
			if (this.mCutNodeAltImage != this.mCutNodeImage)
			{
				this.mAltHotState = false;
				this.mCutNodeTimerSelection = sel;
				this.mCutNodeTimer = new Timer();
				this.mCutNodeTimer.Interval = 1000;
				this.mCutNodeTimer.Tick += new EventHandler(this.OnCutNodeTimer);
				this.mCutNodeTimer.Start();
			}
		}

		public void SetDraggedNodeAltImage(Url url)
		{
			this.DraggedNodeAltImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		public void SetDraggedNodeImage(Url url)
		{
			this.DraggedNodeImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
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


		protected bool OnEditAddToLibraryCommand(CommandContext cc)
		{
			// Enabled when no library view is open, because one will be opened, or when the open
			// one is writable.
			if (cc.InUpdate)
			{
				cc.Enabled = this.SelectedNode != null && this.Movie != null && this.Movie.Editor != null &&
					(MimicFramesLibraryInterchange.CurrentFramesLibraryView == null ||
						MimicFramesLibraryInterchange.CurrentFramesLibraryView.ReadOnly == false);
				return true;
			}

			// Force the open of the library if user gets this far but has no open view.
			if (MimicFramesLibraryInterchange.CurrentFramesLibraryView == null)
				MimicFramesLibraryInterchange.OpenLastLibrary((Editor)(object)this.Movie.Editor);

			if (MimicFramesLibraryInterchange.CurrentFramesLibraryView.ReadOnly == true)
			{
				cc.Failed = true;
				return true;
			}

			// A deep clone keeps the movie's own frame XML untouched while AFrames and the image
			// are written inline into the copy. The original bitmap is used if present, otherwise
			// the image is loaded from its URL. The Bitmap attribute is removed because the image
			// data now travels inside the XML.
			XmlNode root = this.SelectedNode.Source.Root.CloneNode(true);
			this.SelectedNode.Source.StoreInlineAFrames(root);

			// Get a reference to the best version.
			Bitmap bmp = this.SelectedNode.Source.OrigBitmap;
			if (bmp == null && this.SelectedNode.Source.BitmapUrl != null)
				bmp = this.SelectedNode.Source.AquireImage();
			if (bmp != null)
				MimicFrameFile.StoreInlineImage(root, bmp);
			XmlNodeWrapper.RemoveAttribute(root, "Bitmap");
			MimicFramesLibraryInterchange.CurrentFramesLibraryView.AddToLibrary(root.OuterXml);

			return true;
		}
		protected virtual bool OnEditAddMasterFrameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = this.SelectedNode != null && this.Movie != null && this.Movie.Editor != null;
				return true;
			}
			// The clone gets absolute image paths before the editor adds it as a new master frame.
			var m = this.SelectedNode.Source.Root.CloneNode(true);
			this.SelectedNode.Source.StoreAbsoluteImagePaths(m);
			this.Movie.Editor.RunAddFrameOperation(m.OuterXml, MimicFrameFileType.Master);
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

			// Going through the property also writes the new value to the Registry.
			this.DrawConditionIndicators = ! this.DrawConditionIndicators;
			this.Invalidate();
			return true;
		}
		protected bool OnEditFramePropertiesCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.mMovie != null && this.mMovie.Editor != null && 
					this.Selection != null && this.Selection.PrimaryNode != null;
				return true;
			}

			List<MimicFrameFile> frames = new List<MimicFrameFile>();
			// Passes the source frames of every selected node, in selection order, to one
			// properties dialog.
			foreach ( FrameNode node in this.Selection )
				frames.Add(node.Source);

			this.mMovie.Editor.RunFramePropertiesDialog(frames, this);
			return true;
		}
		protected virtual bool OnEditFrameCopyCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.mMovie != null && this.Selection.Count > 0 && this.mMovie.Editor != null;
				return true;
			}

			List<MimicFrameFile> frames = new List<MimicFrameFile>();
			foreach ( FrameNode node in this.Selection )
				frames.Add(node.Source);

			// Frames are copied in their default sort order, not in the order they were selected.
			frames.Sort();

			this.mMovie.Editor.CopyFrames(frames, Pasteboard.Shared);
			return true;
		}
		protected virtual bool OnEditFrameCutCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.mMovie != null && this.Selection.Count > 0 && this.mMovie.Editor != null;
				return true;
			}

			List<MimicFrameFile> frames = new List<MimicFrameFile>();
			foreach ( FrameNode node in this.Selection )
				frames.Add(node.Source);

			frames.Sort();

			// Cut here copies and removes at once through the editor, unlike Cut(), which only
			// marks a CutSelection.
			this.mMovie.Editor.CopyFrames(frames, Pasteboard.Shared);
			this.mMovie.Editor.RunRemoveFramesOperation(frames);
			return true;
		}
		protected virtual bool OnEditFrameRemoveCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				// Enabled only if at least one frame would remain in the current list; with 3
				// frames and all 3 selected it is disabled.
				cc.Enabled = this.mMovie != null && this.Selection.Count > 0 &&
							 this.mMovie.CurrentFrameList.Count > this.Selection.Count &&
							 this.mMovie.Editor != null;
				return true;
			}

			// You can't remove a background master frame. 
			List<MimicFrameFile> frames = new List<MimicFrameFile>();
			// Only frames found in the movie's normal or master lists are removed; if none match,
			// no operation runs.
			foreach ( FrameNode node in this.Selection )
				if (this.mMovie.NormalFrames.Contains(node.Source) || this.mMovie.MasterFrames.Contains(node.Source))
					frames.Add(node.Source);

			if (frames.Count > 0)
				this.mMovie.Editor.RunRemoveFramesOperation(frames);
			return true;
		}
		protected bool OnEditMoveRightCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection != null && this.Selection.PrimaryNode != null &&
					this.Selection.PrimaryNode.NextNode != null && this.Selection.PrimaryNode.NextNode.CanPasteAfter;
				return true;
			}

			// Only the primary node moves, placed after or before its neighbour; the command stays
			// disabled at either end of the list or where the neighbour refuses a paste.
			this.MoveNode(this.Selection, this.Selection.PrimaryNode.NextNode, InsertWhere.After);
			return true;
		}
		protected bool OnEditMoveLeftCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection != null && this.Selection.PrimaryNode != null && 
					this.Selection.PrimaryNode.PrevNode != null && this.Selection.PrimaryNode.PrevNode.CanPasteBefore;
				return true;
			}

			this.MoveNode(this.Selection, this.Selection.PrimaryNode.PrevNode, InsertWhere.Before);
			return true;
		}
		/// <summary>
		/// Override the child to add more pages to the properties dialog. 
		/// This is invoked when the user selects one or more nodes in the tree and hits Command-I
		/// or uses Edit/Properties.
		/// </summary>
		/// <param name="dialog">PropertiesDialog or FilteredPropertiesDialog. Add your pages to this.</param>
		/// <param name="sel">May be null.</param>
		public virtual void SetupPropertiesDialog(PropertiesDialog dialog, Selection sel)
		{
			dialog.AddPage(new BasicDialogPage());
		}
		protected bool OnEditPropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = this.Selection.CanRunProperties;
				return true;
			}

			PropertiesDialog dialog = new PropertiesDialog();
			// A lazy property bag over the selection feeds the dialog; the dialog is disposed when
			// Run returns.
			dialog.PropertyBag = new LazyPropertyBag(this.Selection);
			this.SetupPropertiesDialog(dialog, this.Selection);

			using (dialog)
			{
				dialog.Run(this);
			}

			return true;
		}
		protected bool OnEditRedoCommand(CommandContext cc)
		{
			// Acts as "Repeat" only when nothing can be redone, there is an undo, the last
			// operation came from this view and began with a PropertyChange, and the selection now
			// differs from the one it was applied to. The same bag is then applied to the current
			// selection as a new operation.
			if ( this.OperationManager.CanRedo ) return false;
			if ( ! this.OperationManager.CanUndo ) return false;
			Operation op = this.OperationManager.FirstUndo;
			if ( op.Originator != this )
				return false;
			if ( ! (op.Changes[0] is PropertyChange) )
				return false;
			Selection sel = op.SelectionAfterDo as Selection;
			if ( sel.EqualTo(this.Selection) )
				return false;

			if ( cc.InUpdate )
			{
				cc.Enabled = true;
				cc.Caption = string.Format("Repeat {0}", op.Name);
				return true;
			}

			this.ClearUI();
			PropertyChange pop = op.Changes[0] as PropertyChange;
			PropertyBag bag = pop.PropertyBag;
			Operation op2 = this.StartOperation(op.Name);
			op2.AddChange(new PropertyChange(this.SelectionAsPropertyHolder, bag));
			op2.Run();
			return true;
		}
		protected bool OnEditNewItemCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanPasteAfter || this.Selection.Count == 0;
				return true;
			}

			string xml = this.MimicMovieExplorer.CreateNewItemSource();
			// A null source means the new-item prompt was cancelled, so the command is marked
			// aborted, not failed.
			if ( xml == null )
			{
				cc.Aborted = true;
				return true;
			}

			List<FrameNode> nodes = this.Parse(xml);
			Operation op = this.StartOperation(cc.Command.OperationName);
			op.AddChange(new InsertMimicMovieExplorerChange(nodes, this.SelectedNode, InsertWhere.After));
			op.Run();
			return true;
		}
		protected bool OnNavigateDownCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				// Enabled only when the primary node has a next node by NodeIndex; while dragging,
				// the selection is left alone so the drag is not disturbed.
				cc.Enabled = this.Selection != null && this.Selection.PrimaryNode != null &&
					this.Selection.PrimaryNode.NodeIndex < this.mNodes.Count - 1;
				return true;
			}

			if (!this.Dragging)
				this.SetSelection(new Selection(this.Selection.PrimaryNode.NextNode));
			return true;
		}
		protected bool OnNavigateUpCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection != null && this.Selection.PrimaryNode != null &&
					this.Selection.PrimaryNode.NodeIndex > 0;
				return true;
			}

			if (!this.Dragging)
				this.SetSelection(new Selection(this.Selection.PrimaryNode.PrevNode));
			return true;
		}
		#region IMimicMovieExplorer Members

		/// <summary>
		/// Subclasses override CreateFrameNode1 to choose the node type; Source is set here so
		/// overrides need not set it.
		/// </summary>
		public FrameNode CreateFrameNode(MimicFrameFile el)
		{
			FrameNode fn = CreateFrameNode1(el);
			fn.Source = el;
			return fn;
		}

		public virtual FrameNode CreateFrameNode1(MimicFrameFile el)
		{
			return new GenericFrameNode();
		}

		public List<FrameNode> Parse(string xml)
		{
			// One new node for each copied <Frame>, on a frame of this movie.
			List<FrameNode> nodes = new List<FrameNode>();
			// The new frames belong to this movie but are not added to its lists or to Nodes here;
			// children other than Frame are ignored, and text with none gives an empty list.
			foreach (XmlNode node in XmlDocumentWrapper.Parse(this.mMovie.Document, xml).ChildNodes)
				if (node.Name == "Frame")
				{
					MimicFrameFile frame = new MimicFrameFile(this.mMovie);
					frame.LoadNode(node);
					nodes.Add(this.CreateFrameNode(frame));
				}
			return nodes;
		}
		#endregion

		#region Convenience properites
		public FrameNode HotNode
		{
			get { return this.mLastNode; }
		}
		public bool Dragging
		{
			get
			{
				// True only while the button is held after the drag threshold was passed.
				return this.mMouseIsDown && this.mDragging;
			}
			private set
			{
				this.mDragging = value;
			}
		}

		public FrameNode GetNodeAt(Point p)
		{
			// The math here is not very interesting: we test in shape coords, but then translate
			// and go home with client coords.
			p = PointToShape(p);
			// Returns the first node in list order whose layout bounds contain the point, or null
			// over empty space.
			foreach ( FrameNode node in this.Nodes )
				if ( node.Bounds.Contains(p) ) return node;
			return null;
		}
		#endregion

		#region Mouse support
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Wheel scrolling moves content under a drag in progress, so the anchor shifts by the
			// scroll delta. Scrolling down 40 (AutoScrollPosition.Y from -100 to -140) adds 40 to
			// the anchor's Y.
			Point p0 = this.AutoScrollPosition;
			base.OnMouseWheel(e);
			Point p1 = new Point(p0.X - this.AutoScrollPosition.X, p0.Y - this.AutoScrollPosition.Y);
			this.mSelectedNodeAnchorPoint.X += p1.X;
			this.mSelectedNodeAnchorPoint.Y += p1.Y;
		}
		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			// The properties command is routed to the current movie editor's view, not to this
			// view.
			if (!this.mNoEditor && this.mMovie != null && this.mMovie.Project.CurrentMovieEditor != null)
			{
				Command cmd = new EditFramePropertiesCommand();
				CommandRouter.TryInvoke(this.mMovie.Project.CurrentMovieEditor.EditorView, this, cmd);
			}
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Focus comes first so later commands route here; a click on empty space changes
			// nothing.
			this.Focus();
			Point p = new Point(e.X, e.Y);
			FrameNode node = this.GetNodeAt(p);
			if ( node == null )
			{
				return;
			}

			// If the user is hitting Right-Click and the selection already contains this node, then
			// we do not want to do anything. It has to stay selected and not be reordered or any-
			// thing that would remove the selection or reset it.
			if (e.Button == System.Windows.Forms.MouseButtons.Right && this.Selection.Contains(node))
				return;

			// Exact comparisons mean Ctrl+Shift matches neither branch and acts as a plain click
			// that selects a single node.
			bool ctrl = Control.ModifierKeys == Keys.Control;
			bool shift = Control.ModifierKeys == Keys.Shift;

			// SOP: From Keynote...
			if ( ctrl )
			{
				Selection sel = new Selection(this.Selection);
				if ( this.Selection.Contains(node) )
					sel.Remove(node);
				else
					sel.Add(node);
				this.SetSelection(sel);
			}
			else if ( shift )
			{
				Selection sel = new Selection(this.Selection);
				sel.AddUpTo(node);
				this.SetSelection(sel);
			}
			else
			{
				this.SelectedNode = node;
			}
			
			// Save the original mouse down location.
			this.mAnchorPoint = e.Location;

			this.mMouseIsDown = true;
			if (this.SelectedNode != null)
			{
				// Records the drag origin and the starting index that OnMouseMove and OnMouseUp
				// compare against.
				this.mSelectedNodeAnchorPoint = this.SelectedNode.Bounds.Location;
				this.mSelectedNodeAnchorIndex = this.SelectedNode.NodeIndex;
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Capture the mouse so I can do "mouse-leave" manually.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			if ( ! base.Enabled )
				return;

			// Capturing lets OnMouseMove see positions outside the view and raise the leave
			// itself.
			base.Capture = true;
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			if ( ! base.Enabled )
				return;
			// Without capture the leave was already handled, so the hover is not cleared twice.
			if ( ! base.Capture )
				return;

			base.Capture = false;

			if ( this.mLastNode != null )
			{
				this.mLastNode.Invalidate();
				this.mLastNode = null;
			}

			base.OnMouseLeave(e);
		}

		/// <summary>
		/// If we are not capturing the mouse, then we need to do things for "mouse-over" manually.
		/// 
		/// HIG provides balloon Help facility.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if ( ! base.Enabled )
				return;
			Point p = e.Location;
			Rectangle r = new Rectangle(
				0,
				0,
				this.Width,
				this.Height);


			// Outside the view with no button held, the hover ends by hand; while pressed, moves
			// are still followed for dragging.
			if ( ! this.mMouseIsDown && ! r.Contains(p) && this.Capture )
			{
				this.OnMouseLeave(e);
				return;
			}

			// If we are currently down, have not yet started a drag operation, and have moved the
			// mouse far enough from the anchor point, kick off a drag operation.
			if ( this.mMouseIsDown && !this.Dragging && this.CanReorderFrames &&
				 GraphicsHelper.GetDistance(e.Location, this.mAnchorPoint) > 20 )
			{
				this.Dragging = true;
			}

			// WE ARE IN THE MIDDLE OF DRAGGING
			if (this.Dragging)
			{
				Rectangle selectedNodeBounds = this.SelectedNode.Bounds;
				int left = selectedNodeBounds.Left;
				// The dragged node follows the mouse vertically from its anchor; horizontal
				// movement is used only when the grid has more than one column, which shows as the
				// last node having ColIndex above 0. Relayout then reserves the cell under its
				// center.
				int top = this.mSelectedNodeAnchorPoint.Y + e.Location.Y - this.mAnchorPoint.Y;
				int width = this.SelectedNode.Bounds.Width; 
				int height = this.SelectedNode.Bounds.Height;
				if(this.Nodes != null && this.Nodes.Count > 0 && this.Nodes[this.Nodes.Count-1].ColIndex > 0)
					left = this.mSelectedNodeAnchorPoint.X + e.Location.X - this.mAnchorPoint.X;

				this.SelectedNode.Bounds = new Rectangle(left, top, width, height);
				this.LayoutNodes();
				this.Invalidate();
			}
			FrameNode node = this.GetNodeAt(p);
			// Hover changes repaint both the old and the new node and update the tooltip.
			if ( node != this.mLastNode )
			{
				if ( this.mLastNode != null )
					this.mLastNode.Invalidate();
				
				this.mLastNode = node;
				this.SetToolTip();

				if ( this.mLastNode != null )
					this.mLastNode.Invalidate();
			}

			base.OnMouseMove(e);
		}

		/// <summary>
		/// The mouse button is up. Whatever we are doing with the mouse should stop.
		/// If we are able to reorder frames and we are dragging, REORDER FRAMES in the CurrentMovie!
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if ( ! base.Enabled )
				return;
			if (this.Dragging)
			{
				this.Dragging = false;
				int newIndex = this.SelectedNode.NodeIndex;
				// A changed index runs the move through the editor and reopens the movie to
				// rebuild every node; an unchanged index just relays out so the node snaps back to
				// its cell.
				if (newIndex != this.mSelectedNodeAnchorIndex)
				{
					this.mMovie.Editor.RunMoveFrameOperation(this.SelectedNode.Source, newIndex, false);
					this.Open(this.mMovie);
				}
				else
				{
					this.LayoutNodes();
					this.Invalidate();
				}
			}

			this.mMouseIsDown = false;

			if (e.Button != MouseButtons.Left)
				base.OnMouseUp(e);
		}
		#endregion

		#region Miscellaneous
		public int ArrowLength
		{
			get { return this.mArrowLength; }
		}
		protected virtual bool CanReorderFrames
		{
			// Only the normal frame list can be reordered by dragging.
			get { return (this.mType == MimicFrameFileType.Normal); }
		}
		public Selection CutSelection
		{
			get { return this.mCutSelection; }
			set
			{
				// Setting the same selection object does nothing; otherwise the old cut look is
				// removed before the new one starts.
				if ( this.mCutSelection == value )
					return;
				if ( this.mCutSelection != null )
					this.ResetCutLook(this.mCutSelection);
				this.mCutSelection = value;
				if ( this.mCutSelection != null )
					this.SetCutLook(this.mCutSelection);
			}
		}
		public int ColCount
		{
			get { return this.mColCount; }
		}

		private bool DrawConditionIndicators
		{
			get
			{
				if (!this.mDrawConditionIndicators.HasValue)
				{
					try
					{
						// Read once with true as the default; any Registry failure falls back to
						// false.
						this.mDrawConditionIndicators = Registry.GetBool("DrawConditionIndicators", true);
					}
					catch
					{
						// Default value in never configured. Haven't decided yet. For now will default to false.
						this.mDrawConditionIndicators = false;
					}
				}
				return this.mDrawConditionIndicators.Value;
			}
			set
			{
				Registry.Set("DrawConditionIndicators", value);
				this.mDrawConditionIndicators = value;
			}
		}

		public virtual void BroadcastWillChange()
		{
			Pasteboard.Shared.PasteboardOwnerWillChange(this);
		}
		protected virtual void CopyTo(Pasteboard pboard)
		{
			// Formats are only declared here; the data is produced later by ProvideData. With Ctrl
			// held and a URL present, only the file-drag format is offered.
			pboard.Clear();

			// Drag-and-drop to Windows Explorer or elsewhere, if the Control key is down.
			if ((Control.ModifierKeys & Keys.Control) == Keys.Control && this.SelectedNode.Url != null)
			{
				pboard.Declare(this, SelectedNode.DragFileClipboardFormat);
				return;
			}

			pboard.Declare(this, "text");
			pboard.Declare(this, SelectedNode.ClipboardFormat);
		}
		protected virtual void Cut()
		{
			// Cutting the same selection twice is a no-op. Cut only marks a duplicate of the
			// selection; nothing is removed until paste moves it.
			if ( this.Selection.EqualTo(this.CutSelection) )
				return;
			this.CopyTo(Pasteboard.Shared);
			this.CutSelection = this.mSelection.Duplicate();
		}
		/// <summary>
		/// Public accessor for deleting current selection.
		/// </summary>
		public virtual void Delete()
		{
			if (this.mNoEditor)
			{
				// Without an editor, only the primary node is removed, from the XML, the movie and
				// the view, and it cannot be undone.
				var node = this.SelectedNode;
				node.Source.Root.ParentNode.RemoveChild(node.Source.Root);
				node.Source.Movie.RemoveFrame(node.Source);
				node.Remove();
				return;
			}

			Operation op = this.StartOperation("Delete");
			Selection sel = this.Selection.Duplicate();
			// Removing in descending child index order keeps the indices of nodes still waiting to
			// be removed from shifting.
			sel.SortOnChildIndex();
			sel.Reverse();
			foreach ( FrameNode node in sel )
				op.AddChange(new RemoveMimicMovieExplorerChange(node));
			op.Run();
		}

		protected void MoveNode(Selection sel, FrameNode target, InsertWhere where)
		{
			Operation op = this.StartOperation("Move");
			// Only the primary node of the given selection is moved relative to the target.
			op.AddChange(new MoveMimicMovieExplorerChange(sel.PrimaryNode, target, where));
			op.Run();
		}

		protected virtual void Paste(InsertWhere where)
		{
			// A pending cut pastes as a move of the cut node; otherwise a parsed copy of the
			// pasteboard XML is inserted.
			if ( this.CutSelection != null )
            {
                PasteCutNode(where);
            }
            else
            {
                PasteFromPasteboard(where);
            }
		}
		protected void PasteCutNode( InsertWhere where )
		{
			Selection cutSelection = this.CutSelection;
			// The cut is cleared before moving so its blinking look is reset.
			this.CutSelection = null;
			this.MoveNode(cutSelection, this.SelectedNode, where);
		}
		protected void PasteFromPasteboard(InsertWhere where)
		{
			
			// Reads the selected node's clipboard format and throws if the pasteboard has no data
			// in that format.
			string xml = (string)Pasteboard.Shared.GetData(this.SelectedNode.ClipboardFormat);
			if ( xml == null )
				throw new OperationAppKitException("No paste data in clipboard");

			List<FrameNode> nodes = this.Parse(xml);
			Operation op = this.StartOperation("Paste");
			op.AddChange(new InsertMimicMovieExplorerChange(nodes, this.SelectedNode, where));
			op.Run();
		}
		protected bool OnEditCopyCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanCopy;
				return true;
			}

			this.ClearUI();
			return true;
		}
		protected bool OnEditCutCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanCut;
				return true;
			}

			this.ClearUI();
			this.Cut();
			return true;
		}
		protected bool OnEditDeleteCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanDelete;
				return true;
			}

			this.ClearUI();
			this.Delete();
			return true;
		}
		protected bool OnEditPasteAfterCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanPasteAfter;
				return true;
			}

			this.ClearUI();
			this.Paste(InsertWhere.After);
			return true;
		}
		protected bool OnEditPasteBeforeCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanPasteBefore;
				return true;
			}

			this.ClearUI();
			this.Paste(InsertWhere.Before);
			return true;
		}
		protected bool OnEditPasteCommand(CommandContext cc)
		{
			if ( cc.InUpdate )
			{
				cc.Enabled = this.Selection.CanPasteBefore || this.Selection.CanPasteAfter;
				if ( cc.Enabled )
					cc.Enabled = this.CutSelection != null || Pasteboard.Shared.Contains(this.Selection.PrimaryNode.ClipboardFormat);
				return true;
			}

			this.ClearUI();
			// Before is preferred when both are allowed.
			if ( this.Selection.CanPasteBefore )
				this.Paste(InsertWhere.Before);
			else if ( this.Selection.CanPasteAfter )
				this.Paste(InsertWhere.After);
			return true;
		}

		public MimicMovieFile Movie
		{
			get { return this.mMovie; }
		}
		#endregion

		#region Private methods
		public void BeginUpdate()
		{
			this.mInUpdate += 1;
		}
		protected void ClearUI()
		{
			Editor editor = this.MimicMovieExplorer;
			if (editor != null)
				editor.ClearUI();
		}
		public void EndUpdate()
		{
			this.mInUpdate -= 1;
			// More EndUpdate than BeginUpdate calls throws; only the outermost EndUpdate relays
			// out and repaints.
			if ( this.mInUpdate < 0 ) throw new Exception("Unbalanced EndUpdate()");
			if ( this.mInUpdate == 0 )
			{
				this.PerformLayout();
				this.Invalidate();
			}
		}
		public bool InUpdate
		{
			get { return this.mInUpdate > 0; }
		}
		public MimicMovieExplorer MimicMovieExplorer
		{
			// Looked up through the CommandRouter on every access; null when the found editor is
			// not a MimicMovieExplorer.
			get { return CommandRouter.FindEditor(this) as MimicMovieExplorer; }
		}

		public virtual void Open(MimicMovieFile doc)
		{
			// Node creation runs inside an update and with layout suspended, so EndUpdate does one
			// layout and repaint at the end. The selection is cleared before the new nodes are
			// built, and a null movie leaves the view empty.
			this.mMovie = doc;
			this.BeginUpdate();
			this.Nodes.Clear();
			this.SetSelection((Selection)null);
			this.SuspendLayout();
			if ( doc != null )
			{
				IList<MimicFrameFile> items = null;
				switch (this.mType)
				{
					case MimicFrameFileType.Normal:
						items = doc.NormalFrames;
						break;

					case MimicFrameFileType.Master:
						items = doc.MasterFrames;
						break;
				}

				foreach ( MimicFrameFile el in items )
				{
					FrameNode node = this.CreateFrameNode(el);
					this.Nodes.Add(node);
				}
			}
			this.ResumeLayout(true);
			this.EndUpdate();
		}
		public FrameNodeCollection Nodes
		{
			get { return this.mNodes; }
		}
		public bool NoEditor
		{
			get { return this.mNoEditor; }
			set { this.mNoEditor = value; }
		}

		public virtual OperationManager OperationManager
		{
			// Comes from the explorer found by CommandRouter, so operations need this view to sit
			// inside a MimicMovieExplorer.
			get { return this.MimicMovieExplorer.OperationManager; }
		}

		public void PerformUpdate()
		{
			// Within BeginUpdate/EndUpdate this does nothing, and the outermost EndUpdate does the
			// layout instead.
			if ( this.mInUpdate > 0 ) return;
			this.PerformLayout();
			this.Invalidate();
		}

		/// <summary>
		/// DESIGN QUESTION:
		/// Do we allow null selections? The HIG says maybe.
		/// HIG is silent on how to behave when the selection is invalid.
		/// MY UNDERSTANDING: Selection should remain valid as LONG AS THE UNDO
		///  and REDO STACKS are capable of passing back objects THROUGH THE XMLREFS.
		///  That is a lot of scrap, so this class deals with this by making Selections that
		///  are capable of Updating THEMSELVES!
		/// </summary>
		public FrameNode SelectedNode
		{
			get
			{
				return this.mSelection.PrimaryNode;
			}
			set
			{
				// Setting replaces the whole selection with a one-node selection through
				// SetSelection.
				this.SetSelection(new Selection(value));
			}
		}

		public Selection Selection { get { return this.mSelection; } }

		public bool ForceOneColumn
		{
			get { return this.mForceOneColumn; }
			set { this.mForceOneColumn = value; }
		}

		public bool EnableArrow
		{
			get { return this.mEnableArrow; }
			set { this.mEnableArrow = value; }
		}
		public bool AltHotState
		{
			get { return this.mAltHotState; }
		}
		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				// A context menu owned by the selected node takes priority over the view's own
				// menu.
				if (this.SelectedNode != null && this.SelectedNode.ContextMenuStrip != null)
					return this.SelectedNode.ContextMenuStrip;
				else
					return base.ContextMenuStrip;
			}
		}
		#endregion

		#region IMimicMovieExplorer implementation
		/// <summary>
		/// We need this because the Frames Library wants to arrange for a given frame to be visible.
		/// It keeps the selection store in the frames library view class.
		/// </summary>
		public void CurrentFrameWasChanged()
		{
			// The selected frame's thumbnail is redrawn. So is the next one when that frame reuses
			// the previous bitmap, since its image depends on this frame. Any node with dirty
			// shapes is also flushed.
			if (this.SelectedNode != null)
			{
				this.SelectedNode.FlushCachedBitmap();
				if (this.SelectedNode.NextNode != null &&
						this.SelectedNode.Source.NextFrame != null &&
						this.SelectedNode.Source.NextFrame.UsePreviousBitmap == true)
					this.SelectedNode.NextNode.FlushCachedBitmap();
			}

			foreach (FrameNode node in this.mNodes)
				if (node.Source.HasDirtyShapesCollection())
					node.FlushCachedBitmap();
		}
		#endregion
	}
}
