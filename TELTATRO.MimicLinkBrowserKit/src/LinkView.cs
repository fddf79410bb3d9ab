/*
 * Displays a movie's normal frames as scrollable nodes and lets the user select, reorder, copy,
 * cut, paste, delete and drag them. The nodes are laid out by following each node's links from the
 * first frame. Open rebuilds the nodes and their links (the next frame plus Goto actions found in
 * shape attributes); layout and painting then work in content coordinates shifted by
 * DisplayRectangle. OnCommand offers each command to the selected node first, then handles frame
 * edits itself or forwards them to the movie's editor; structural edits run through that editor or
 * as undoable operations from StartOperation. Drag and drop keeps state across events: OnDragOver
 * records the target node, side and format, OnDragDrop consumes them, and the cut, drag and drop
 * timers share one blink flag, mAltHotState.
 */
namespace TELTATRO.MimicLinkBrowserKit;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TELTATRO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

public class LinkView : PaneView, IResponder, IPasteboardOwner, IOperationOriginator
{
  /// <summary>
  /// Compared with each incoming message in WndProc to rebuild the context menu just before it
  /// opens.
  /// </summary>
  private static int WM_CONTEXTMENU = 123;

  /// <summary>
  /// AutoScroll lets the view scroll once layout sets AutoScrollMinSize larger than the client
  /// area; the node collection gets this view as owner, and the selection starts empty rather than
  /// null, which SelectedNode and the command handlers dereference.
  /// </summary>
  public LinkView()
  {
    AutoScroll = true;
    mNodes = new FrameNodeCollection(this);
    mSelection = new Selection();
    DoubleBuffered = true;
  }

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }

  /// <summary>
  /// Layout spacing in pixels: a linked child starts mHOffset to the right of its parent's right
  /// edge, and its top starts 20 px above the parent's bottom, so rows overlap vertically; mLeftM
  /// and mTopM are the outer margins.
  /// </summary>
  private int mHOffset = 15;
  private int mVOffset = -20;
  private int mLeftM = 10;
  private int mTopM = 10;

  // ----
  // cut, copy, paste functions
  // ----

  protected void OnDraggedNodeTimer(object sender, EventArgs e)
  {
    if (mDraggedNodeTimerSelection != null)
    {
      mAltHotState = !mAltHotState;
      foreach (FrameNode node in mDraggedNodeTimerSelection)
      {
        node.OnDraggedNodeTimerChange();
      }
    }
  }

  /// <summary>
  /// The blink timer is stopped and disposed before the look is cleared, so no tick reaches nodes
  /// that are no longer dragged.
  /// </summary>
  protected void ResetDraggedLook(Selection sel)
  {
    if (mDraggedNodeTimer != null)
    {
      mDraggedNodeTimer.Stop();
      mDraggedNodeTimer.Dispose();
      mDraggedNodeTimer = null;
    }
    foreach (FrameNode node in sel)
    {
      node.OnLostDraggedNodeStatus();
    }
  }

  protected void SetDraggedLook(Selection sel)
  {
    foreach (FrameNode node in sel)
    {
      node.OnGotDraggedNodeStatus();
    }
    // Blinking starts only when two distinct images exist to alternate; with a single image the
    // nodes just keep the dragged look. The flag restarts at false so each blink begins from the
    // non-alternate state.
    if (DraggedNodeAltImage != null &&
      DraggedNodeAltImage != DraggedNodeImage)
    {
      mAltHotState = false;
      mDraggedNodeTimerSelection = sel;
      mDraggedNodeTimer = new Timer();
      mDraggedNodeTimer.Interval = 1000;
      mDraggedNodeTimer.Tick += OnDraggedNodeTimer;
      mDraggedNodeTimer.Start();
    }
  }

  /// <summary>
  /// Drag blink timer and the selection its ticks repaint; mCutSelection holds nodes cut but not
  /// yet pasted.
  /// </summary>
  private Timer mDraggedNodeTimer;
  private Selection mDraggedNodeTimerSelection;
  private Selection mCutSelection;

  /// <summary>
  /// Called when another owner takes the shared pasteboard: the pending cut is cancelled, which
  /// also clears the cut look, so a later paste reads the pasteboard instead of moving the cut
  /// nodes.
  /// </summary>
  public virtual void OnLostPasteboard(Pasteboard pb)
  {
    CutSelection = null;
  }

  public virtual object ProvideData(string format)
  {
    // The url formats return the primary node's url as text, or "" when it has none. Every other
    // format returns the node's Tag, else its frame's XML.
    if (format == "urls" || format == "url" ||
      format.StartsWith("urls:") || format.StartsWith("url:"))
    {
      // Only the primary node is consulted, even when several nodes are selected.
      if (SelectedNode.Url != null)
      {
        return SelectedNode.Url.ToString();
      }
      else
      {
        return "";
      }
    }
    if (SelectedNode.Tag != null) {
      return SelectedNode.Tag;
    }
    else
    {
      return SelectedNode.Source.Root.OuterXml;
    }
  }

  // ----
  // EditFrame commands
  // ----

  protected bool OnEditFramePropertiesCommand(CommandContext cc)
  {
    // During menu update only the enabled state is set; running needs an editor and a primary
    // node.
    if (cc.InUpdate)
    {
      cc.Enabled =
        mMovie != null &&
        mMovie.Editor != null &&
        Selection != null && Selection.PrimaryNode != null;
      return true;
    }
    // Every selected node's frame is handed to the editor's dialog, in selection order.
    List<MimicFrameFile> list = new List<MimicFrameFile>();
    foreach (FrameNode node in Selection)
    {
      list.Add(node.Source);
    }
    mMovie.Editor.RunFramePropertiesDialog(list, this);
    return true;
  }

  protected bool OnEditFrameCopyCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      cc.Enabled =
        mMovie != null &&
        Selection.Count > 0 &&
        mMovie.Editor != null;
      return true;
    }
    List<MimicFrameFile> list = new List<MimicFrameFile>();
    foreach (FrameNode node in Selection)
    {
      list.Add(node.Source);
    }
    mMovie.Editor.CopyFrames(list, Pasteboard.Shared);
    return true;
  }

  protected bool OnEditFrameRemoveCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      // Enabled only while at least one frame would remain: with 3 frames and 3 selected, 3 > 3 is
      // false and the command is disabled.
      cc.Enabled =
        mMovie != null &&
        mMovie.CurrentFrameList.Count > Selection.Count &&
        mMovie.Editor != null;
      return true;
    }
    List<MimicFrameFile> list = new List<MimicFrameFile>();
    foreach (FrameNode node in Selection)
    {
      list.Add(node.Source);
    }
    mMovie.Editor.RunRemoveFramesOperation(list);
    return true;
  }

  protected bool OnEditMoveRightCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      // Enabled when the primary node has a next node that accepts a paste after it; running
      // places the primary node after that neighbour, one step right.
      cc.Enabled =
        Selection != null && Selection.PrimaryNode != null &&
        Selection.PrimaryNode.NextNode != null &&
        Selection.PrimaryNode.NextNode.CanPasteAfter;
      return true;
    }
    MoveNode(Selection, Selection.PrimaryNode.NextNode, InsertWhere.After);
    return true;
  }

  protected bool OnEditMoveLeftCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      // Mirror of move right: the primary node goes before its previous node when that node
      // accepts a paste before it.
      cc.Enabled =
        Selection != null && Selection.PrimaryNode != null &&
        Selection.PrimaryNode.PrevNode != null &&
        Selection.PrimaryNode.PrevNode.CanPasteBefore;
      return true;
    }
    MoveNode(
      Selection, Selection.PrimaryNode.PrevNode, InsertWhere.Before);
    return true;
  }

  /// <summary>
  /// Hook for subclasses to add pages; the base adds only the basic page. It runs after the
  /// property bag is attached to the dialog.
  /// </summary>
  public virtual void SetupPropertiesDialog(
    PropertiesDialog dialog, Selection sel)
  {
    dialog.AddPage(new BasicDialogPage());
  }

  protected bool OnEditPropertiesCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      cc.Enabled = Selection.CanRunProperties;
      return true;
    }

    PropertiesDialog dialog = new PropertiesDialog();
    // The dialog edits a lazy property bag built over the whole selection, and the using block
    // disposes the dialog once Run returns.
    dialog.PropertyBag = new LazyPropertyBag(Selection);
    SetupPropertiesDialog(dialog, Selection);
    using (dialog)
    {
      dialog.Run(this);
    }
    return true;
  }

  /// <summary>
  /// Acts as a repeat command: it declines whenever a real redo is available, and otherwise replays
  /// the first property change of the newest undoable operation onto the current selection. It
  /// applies only to operations this view started, whose first change is a property change, and
  /// only when the current selection differs from the one saved with that operation; in every other
  /// case it returns false so other handlers may take the command.
  /// </summary>
  protected bool OnEditRedoCommand(CommandContext cc)
  {
    if (OperationManager.CanRedo)
    {
      return false;
    }
    if (!OperationManager.CanUndo)
    {
      return false;
    }

    Operation op = OperationManager.FirstUndo;

    if (op.Originator != this)
    {
      return false;
    }
    if (!(op.Changes[0] is PropertyChange))
    {
      return false;
    }

    Selection sel = op.SelectionAfterDo as Selection;
    if (sel.EqualTo(Selection))
    {
      return false;
    }

    PropertyChange pc = op.Changes[0] as PropertyChange;

    if (cc.InUpdate)
    {
      cc.Enabled = true;
      cc.Caption = string.Format("Repeat {0}", op.Name);
      return true;
    }
    // The repeat is a new operation with the same name and property bag, so it can be undone on
    // its own.
    ClearUI();

    PropertyBag bag = pc.PropertyBag;
    Operation repeat = StartOperation(op.Name);
    repeat.AddChange(
      new PropertyChange(
        SelectionAsPropertyHolder, bag));
    repeat.Run();
    return true;
  }

  public FrameNode CreateFrameNode(MimicFrameFile el)
  {
    // Frames become nodes through the overridable CreateFrameNode1; Source is set here after
    // construction, so subclasses need not assign it.
    FrameNode node = CreateFrameNode1(el);
    node.Source = el;
    return node;
  }

  public virtual FrameNode CreateFrameNode1(MimicFrameFile el)
  {
    return new GenericFrameNode();
  }

  public List<FrameNode> Parse(string xml)
  {
    // One new node for each copied <Frame>, on a frame of this movie.
    List<FrameNode> list = new List<FrameNode>();
    // Each copied frame is parsed against this movie's document and loaded into a fresh frame
    // object; children not named Frame are skipped, so XML without Frame elements gives an empty
    // list.
    foreach (System.Xml.XmlNode node in XmlDocumentWrapper.Parse(mMovie.Document, xml).ChildNodes)
    {
      if (node.Name == "Frame")
      {
        MimicFrameFile frame = new MimicFrameFile(mMovie);
        frame.LoadNode(node);
        list.Add(CreateFrameNode(frame));
      }
    }
    return list;
  }

  /// <summary>
  /// Hidden child created on first use, serving only as a target for ScrollControlIntoView.
  /// </summary>
  private Control mScrollControl;
  public void ScrollToVisible(Rectangle r)
  {
    if (mScrollControl == null)
    {
      mScrollControl = new Control();
      mScrollControl.Visible = false;
      Controls.Add(mScrollControl);
    }
    // r is in content coordinates; adding AutoScrollPosition, which is zero or negative, turns it
    // into client coordinates. Example: scrolled down 200 px, AutoScrollPosition.Y is -200, so a
    // node at top 500 is placed at client top 300.
    mScrollControl.Bounds = r;
    mScrollControl.Left += AutoScrollPosition.X;
    mScrollControl.Top += AutoScrollPosition.Y;
    this.ScrollControlIntoView(mScrollControl);
  }

  /// <summary>
  /// Node rectangles are kept in content coordinates; DisplayRectangle's origin carries the scroll
  /// offset, so adding it gives the client rectangle to invalidate. PointToShape does the reverse
  /// for mouse points.
  /// </summary>
  public void InvalidateNode(Rectangle r)
  {
    r.X += DisplayRectangle.X;
    r.Y += DisplayRectangle.Y;
    Invalidate(r);
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    base.OnPaint(e);
    // After this translation nodes paint in content coordinates, while the clip tests below still
    // shift each rectangle into client coordinates to compare it with ClipRectangle.
    e.Graphics.TranslateTransform(DisplayRectangle.X, DisplayRectangle.Y);

    // A browser with no project and a view with no movie show the same gray placeholder and paint
    // nothing else.
    if (MimicLinkBrowser != null && MimicLinkBrowser.Project == null)
    {
      string s = "(no movie is loaded)";
      e.Graphics.DrawString(
        s, Font, Brushes.Gray, 10, 10);
      return;
    }
    if (mMovie == null)
    {
      string s = "(no movie is loaded)";
      e.Graphics.DrawString(
        s, Font, Brushes.Gray, 10, 10);
      return;
    }

    LinkViewPaintEventArgs pa = new LinkViewPaintEventArgs(e);
    pa.Font = Font;

    // Frames first, then links: links of unselected nodes are drawn before those of selected
    // nodes, so selected links end up on top. Each pass skips nodes whose rectangle misses the
    // clip region.
    foreach (FrameNode node in mNodes)
    {
      Rectangle r = node.Bounds;
      r.X += DisplayRectangle.X;
      r.Y += DisplayRectangle.Y;

      if (r.IntersectsWith(e.ClipRectangle))
      {
        node.OnPaint(pa);
      }
    }
    foreach (FrameNode node in mNodes)
    {
      if (!mSelection.Contains(node))
      {
        Rectangle r = node.LinkBounds;
        r.X += DisplayRectangle.X;
        r.Y += DisplayRectangle.Y;
        if (r.IntersectsWith(e.ClipRectangle))
        {
          node.OnPaintLinks(pa);
        }
      }
    }
    foreach (FrameNode node in mSelection)
    {
      Rectangle r = node.LinkBounds;
      r.X += DisplayRectangle.X;
      r.Y += DisplayRectangle.Y;
      if (r.IntersectsWith(e.ClipRectangle))
      {
        node.OnPaintLinks(pa);
      }
    }
  }

  public Point PointToShape(Point p)
  {
    p.X -= DisplayRectangle.X;
    p.Y -= DisplayRectangle.Y;
    return p;
  }

  /// <summary>
  /// Called on every context-menu message, so the command items are created fresh each time the
  /// menu opens.
  /// </summary>
  protected void BuildContextMenu()
  {
    ContextMenuStrip = Command.NewContextMenuStrip(this);
    BuildContextMenu(ContextMenuStrip);
  }

  protected virtual void BuildContextMenu(ContextMenuStrip menu)
  {
    new EditFrameCopyCommand().AddTo(this, menu);
    new EditFramePasteCommand().AddTo(this, menu);
    new EditFrameRemoveCommand().AddTo(this, menu);
    Command.AddSeparatorTo(menu);
    new EditFrameCopyBackgroundCommand().AddTo(this, menu);
    new EditFramePasteBackgroundCommand().AddTo(this, menu);
    Command.AddSeparatorTo(menu);
    new EditFramePropertiesCommand().AddTo(this, menu);
    Command.AddSeparatorTo(menu);
    new EditFrameInsertSameBitmapCommand().AddTo(this, menu);
    new EditFrameInsertBlankCommand().AddTo(this, menu);
    new EditFrameInsertFromPowerPointCommand().AddTo(this, menu);
  }

  protected override void WndProc(ref Message m)
  {
    // The menu is rebuilt before base processing shows it. Reading ContextMenuStrip returns the
    // selected node's own menu when it has one, so the assignment stores that menu in the base
    // property; otherwise it stores the menu just built.
    if (m.Msg == WM_CONTEXTMENU)
    {
      BuildContextMenu();
      ContextMenuStrip = this.ContextMenuStrip;
    }
    base.WndProc(ref m);
  }

  public Selection CutSelection
  {
    get
    {
      return mCutSelection;
    }
    set
    {
      // Assigning the same instance does nothing; otherwise the old cut selection loses its look
      // and blink timer before the new one gets them.
      if (mCutSelection == value)
      {
        return;
      }
      if (mCutSelection != null)
      {
        ResetCutLook(mCutSelection);
      }

      mCutSelection = value;
      if (mCutSelection != null)
      {
        SetCutLook(mCutSelection);
      }
    }
  }

  public virtual void BroadcastWillChange()
  {
    Pasteboard.Shared.PasteboardOwnerWillChange(this);
  }

  protected virtual void CopyTo(Pasteboard pboard)
  {
    // should be empty for most cases, but ..
    pboard.Clear();

    // With Ctrl held and a URL on the primary node, only the drag-file format is declared;
    // otherwise plain text plus the node's own clipboard format. The view is declared owner of
    // each format, and ProvideData supplies the contents.
    if (
      (Control.ModifierKeys & Keys.Control) == Keys.Control &&
      SelectedNode.Url != null)
    {
      pboard.Declare(this, SelectedNode.DragFileClipboardFormat);
    }
    else
    {
      pboard.Declare(this, "text");
      pboard.Declare(this, SelectedNode.ClipboardFormat);
    }
  }

  protected virtual void Cut()
  {
    // Cutting the same selection twice is ignored. The data goes to the pasteboard now, but the
    // nodes stay in place; the duplicate kept in CutSelection is moved by the next paste.
    if (Selection.EqualTo(CutSelection))
    {
      return;
    }

    // copy copy of source
    CopyTo(Pasteboard.Shared);

    // but don't delete until paste ("stacked" cut/paste ops)
    CutSelection = mSelection.Duplicate();
  }

  public virtual void Delete()
  {
    // In NoEditor mode only the primary node goes, removed straight from its XML parent, the movie
    // and the node list without an operation, so it cannot be undone.
    if (mNoEditor)
    {
      FrameNode node = SelectedNode;
      node.Source.Root.ParentNode.RemoveChild(node.Source.Root);
      node.Source.Movie.RemoveFrame(node.Source);
      node.Remove();
      return;
    }

    Operation op = StartOperation("Delete");

    // Sorting by child index and reversing adds the removals from the highest index down, so
    // earlier removals do not shift the positions of nodes still to be removed.
    Selection sel = Selection.Duplicate();
    sel.SortOnChildIndex();
    sel.Reverse();

    foreach (FrameNode node in sel)
    {
      op.AddChange(new RemoveMimicLinkBrowserChange(node));
    }
    op.Run();
  }

  protected void MoveDraggedNodeWithUI()
  {
    try
    {
      // The frame moves in the movie, through its editor, to the place it takes once out of the
      // list; the view then reopens on the movie's order.
      FrameNode node = mDraggedSelection.PrimaryNode;
      // index is the drop position counted while the dragged frame is still in the list; when it
      // lies past the frame's current index it is reduced by one. Example: a frame at index 1
      // dropped after node 3 gives 3 + 1 = 4, then 3; dropped before node 0 it stays 0.
      int index = mDroppedNode.ChildIndex + (mDropWhere == InsertWhere.After ? 1 : 0);
      mMovie.Editor.RunMoveFrameOperation(node.Source, index > node.ChildIndex ? index - 1 : index, false);
      // Rebuilding the nodes from the movie also clears the current selection.
      Open(mMovie);

      CommandRouter.UpdateUI(this);

    }
    catch (Exception ex)
    {
      // Failures are reported to the user instead of propagating out of the drop handler.
      new UserAssistent().ReportException(ex.Message);
    }
  }

  protected void MoveNode(
    Selection sel, FrameNode target, InsertWhere where)
  {
    Operation op = StartOperation("Move");
    op.AddChange(new MoveMimicLinkBrowserChange(
      sel.PrimaryNode, target, where));
    op.Run();
  }

  protected virtual void Paste(InsertWhere where)
  {
    if (CutSelection != null)
    {
      // cut node is pasted
      PasteCutNode(where);
    }
    else {
      PasteFromPasteboard(where);
    }
  }

  protected void PasteCutNode(InsertWhere where)
  {
    // CutSelection is cleared before the move so the cut look goes away and a second paste falls
    // back to the pasteboard.
    Selection sel = CutSelection;
    CutSelection = null;
    MoveNode(sel, SelectedNode, where);
  }

  protected void PasteFromDraggedPasteboard(IDataObject idata)
  {
    // mDropFormat was chosen in OnDragOver; the data is read from the drag's own data object, not
    // the shared pasteboard.
    string xml = (string)idata.GetData(mDropFormat);
    if (xml == null)
    {
      throw new OperationAppKitException("No drop data in clipboard");
    }

    // The copy is added to the movie through its editor, after the frame it is dropped on (the
    // current one); the view then reopens on the movie.
    mMovie.CurrentFrameElement = mDroppedNode.Source;
    mMovie.Editor.RunAddFrameOperation(xml, MimicFrameFileType.Normal);
    Open(mMovie);
  }

  protected void PasteFromDraggedPasteboardWithUI(IDataObject data)
  {
    try
    {
      PasteFromDraggedPasteboard(data);
      CommandRouter.UpdateUI(this);
    }
    catch (Exception ex)
    {
      new UserAssistent().ReportException(ex.Message);
    }
  }

  protected void PasteFromPasteboard(InsertWhere where)
  {
    // The pasteboard is read in the primary node's clipboard format, and the parsed frames are
    // inserted beside that node as one undoable Paste operation.
    string xml =
      (string)Pasteboard.Shared.GetData(
        SelectedNode.ClipboardFormat);

    if (xml == null)
    {
      throw new OperationAppKitException("No paste data in clipboard");
    }

    List<FrameNode> list = Parse(xml);

    Operation op = StartOperation("Paste");
    op.AddChange(
      new InsertMimicLinkBrowserChange(
        list, SelectedNode, where));
    op.Run();
  }

  // ----
  // cut, copy, paste commands
  // ----

  protected bool OnEditCopyCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      cc.Enabled = Selection.CanCopy;
      return true;
    }
    // Running only clears the editor UI; the pasteboard is not touched here.
    ClearUI();
    return true;
  }

  protected bool OnEditCutCommand(CommandContext cc)
  {
    if (cc.InUpdate)
    {
      cc.Enabled = Selection.CanCut;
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
      cc.Enabled = Selection.CanDelete;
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
      cc.Enabled = Selection.CanPasteAfter;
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
      cc.Enabled = Selection.CanPasteBefore;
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
      // Enabled only if a side is open for pasting and there is something to paste: a pending cut,
      // or pasteboard data in the primary node's format. When both sides are allowed, Before wins
      // when running.
      cc.Enabled =
        Selection.CanPasteBefore ||
        Selection.CanPasteAfter;

      if (cc.Enabled)
      {
        cc.Enabled =
          CutSelection != null ||
          Pasteboard.Shared.Contains(
            Selection.PrimaryNode.ClipboardFormat);
      }
      return true;
    }

    ClearUI();

    if (Selection.CanPasteBefore)
    {
      Paste(InsertWhere.Before);
    }
    else if (Selection.CanPasteAfter)
    {
      Paste(InsertWhere.After);
    }

    return true;
  }

  public override bool OnCommand(CommandContext cc)
  {
    // Routing order matters: the selected node gets the first chance, then copy and delete
    // commands become frame commands, move and properties commands are rewritten into the editor's
    // frame commands, and anything left goes to the editor only while this view has focus. Without
    // an editor, move and properties commands return false; move commands do so through the final
    // check.
    if (SelectedNode != null)
    {
      bool ok = SelectedNode.OnCommand(cc);
      if (ok)
      {
        return true;
      }
    }

    if (cc.Command is EditCopyCommand ||
      cc.Command is EditFrameCopyCommand)
    {
      return OnEditFrameCopyCommand(cc);
    }
    else if (cc.Command is EditDeleteCommand ||
      cc.Command is EditFrameRemoveCommand)
    {
      return OnEditFrameRemoveCommand(cc);
    }
    else if (cc.Command is EditMoveLeftCommand ||
      cc.Command is EditFrameMoveUpCommand)
    {
      if (mMovie != null && mMovie.Editor != null) {
        cc.Command = new EditFrameMoveUpCommand();
        return mMovie.Editor.OnCommand(cc);
      }
    }
    else if (cc.Command is EditMoveRightCommand ||
      cc.Command is EditFrameMoveDownCommand)
    {
      if (mMovie != null && mMovie.Editor != null) {
        cc.Command = new EditFrameMoveDownCommand();
        return mMovie.Editor.OnCommand(cc);
      }
    }
    else if (cc.Command is EditPropertiesCommand)
    {
      if (mMovie != null && mMovie.Editor != null) {
        cc.Command = new EditFramePropertiesCommand();
        return mMovie.Editor.OnCommand(cc);
      } else {
        return false;
      }
    }
    else if (cc.Command is EditFramePropertiesCommand)
    {
      return OnEditFramePropertiesCommand(cc);
    }

    return (
      Focused &&
      mMovie != null &&
      mMovie.Editor != null &&
      mMovie.Editor.OnCommand(cc));
  }

  /// <summary>
  /// mInUpdate counts nested BeginUpdate calls; mAltHotState is the blink flag shared by the cut,
  /// drag and drop timers and read by nodes through AltHotState.
  /// </summary>
  private int mInUpdate;
  protected bool mAltHotState;
  protected bool mUseAltHotState = true;
  private int mArrowLength = 30;
  private bool mCanDrag = true;
  private bool mEnableArrow;
  private bool mForceOneColumn;
  private bool mNoEditor;

  public void Open(MimicMovieFile doc)
  {
    // Replaces everything shown: the movie is stored first, nodes and selection are cleared, one
    // node is made per normal frame, then links are loaded. BeginUpdate and EndUpdate bracket the
    // rebuild so layout and repaint happen when EndUpdate brings the counter back to zero. Passing
    // null leaves an empty view.
    mMovie = doc;

    BeginUpdate();

    Nodes.Clear();
    SetSelection((Selection)null);

    SuspendLayout();

    if (doc != null)
    {
      foreach (MimicFrameFile movieEl in doc.NormalFrames)
      {
        FrameNode node = CreateFrameNode(movieEl);
        Nodes.Add(node);
      }
      LoadLinks();
    }

    ResumeLayout(true);

    EndUpdate();
  }

  public void LoadLinks()
  {
    // All link lists are cleared before any is filled. Each node then links to its next node and
    // to targets named in its shapes' Action, EndAction and FailureAction attributes; only frame
    // targets go through AddFrameLink into LinkedFrames, which layout follows.
    foreach (FrameNode node in Nodes)
    {
      node.LinkedFrames.Clear();
      node.LinkedNodes.Clear();
    }
    foreach (FrameNode node in Nodes)
    {
      if (node.NextNode != null) {
        LinkNode link = new LinkNode(node);
        link.LinkedFrame = node.NextNode;
        node.LinkedNodes.Add(link);
        node.AddFrameLink(node.NextNode);
      }
      foreach (Shape shape in node.Source.AquireShapesCollection())
      {
        LoadLinks(node, shape, "Action");
        LoadLinks(node, shape, "EndAction");
        LoadLinks(node, shape, "FailureAction");
      }
    }
  }

  protected void LoadLinks(FrameNode frame, Shape shape, string prop)
  {
    // A shape without the attribute adds nothing. cmd receives what ExtractFunction produces from
    // s; the GotoFrame and GotoSection branches pass it on as the lookup argument.
    string s = shape.GetSourceAttributeString(prop, null);
    if (s == null) {
      return;
    }
    string cmd = null;

    StringHelpers.ExtractFunction(s, out cmd);

    // Prefixes that contain another are tested first: GotoFirstSection before GotoFirst,
    // GotoPreviousSection before GotoPrevious, GotoNextSection before GotoNext; in the other order
    // a section jump would be read as a frame jump. Section links hold a URL, not a node, and are
    // not added as frame links, so they do not affect layout.
    if (s.StartsWith("GotoFirstSection"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedSection = LookupSection("1");
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
    }
    else if (s.StartsWith("GotoPreviousSection"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedSection = LookupPreviousSection();
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
    }
    else if (s.StartsWith("GotoNextSection"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedSection = LookupNextSection();
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
    }
    else if (s.StartsWith("GotoFrame"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedFrame = LookupFrameNode(cmd);
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
      if (link.LinkedFrame != null) {
        frame.AddFrameLink(link.LinkedFrame);
      }
    }
    else if (s.StartsWith("GotoFirst"))
    {
      LinkNode link = new LinkNode(frame);
      // mNodes is not empty here because frame itself is one of the nodes; the same holds for
      // GotoLast.
      link.LinkedFrame = mNodes[0];
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
      if (link.LinkedFrame != null) {
        frame.AddFrameLink(link.LinkedFrame);
      }
    }
    else if (s.StartsWith("GotoLast"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedFrame = mNodes[mNodes.Count - 1];
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
      if (link.LinkedFrame != null) {
        frame.AddFrameLink(link.LinkedFrame);
      }
    }
    else if (s.StartsWith("GotoNext"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedFrame = frame.NextNode;
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
      if (link.LinkedFrame != null) {
        frame.AddFrameLink(link.LinkedFrame);
      }
    }
    else if (s.StartsWith("GotoPrevious"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedFrame = frame.PrevNode;
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
      if (link.LinkedFrame != null) {
        frame.AddFrameLink(link.LinkedFrame);
      }
    }
    else if (s.StartsWith("GotoSection"))
    {
      LinkNode link = new LinkNode(frame);
      link.LinkedSection = LookupSection(cmd);
      link.Action = s;
      link.SourceShape = shape;
      frame.LinkedNodes.Add(link);
    }
  }

  protected FrameNode LookupFrameNode(string arg)
  {
    // A numeric argument is a 1-based frame number: "3" gives n = 2 and the third node, while 0 or
    // a number past the count gives null. Any other argument is matched case-sensitively against
    // frame names, and the first match wins.
    Value value = new Value(arg);
    if (value.Unit == Unit.Number)
    {
      int n = (int) value.NumberValue - 1;
      if (n >= 0 && n < mMovie.NormalFrames.Count) {
        return mNodes[n];
      }
      else {
        return null;
      }
    }

    foreach (FrameNode node in mNodes) {
      string name = node.Source.Name;
      if (string.Equals(name, arg)) {
        return node;
      }
    }
    return null;
  }

  protected IUrl LookupSection(string arg)
  {
    // An unknown section name comes back as a URL built from the name itself; a known section
    // yields its Link attribute resolved against the movie's base URL, empty when the attribute is
    // missing.
    System.Xml.XmlNode sec = mMovie.Project.FindSection(arg);
    if (sec == null) {
      return new Url(arg);
    }

    string link = sec.GetAttributeString("Link", "");
    Url url = new Url(mMovie.BaseUrl, link);
    return url;
  }

  protected IUrl LookupPreviousSection()
  {
    // Unlike LookupSection, a missing neighbouring section gives null, leaving the link without a
    // target.
    System.Xml.XmlNode sec = mMovie.Project.FindPreviousSection(mMovie);
    if (sec == null) {
      return null;
    }

    string link = sec.GetAttributeString("Link", "");
    Url url = new Url(mMovie.BaseUrl, link);
    return url;
  }

  protected IUrl LookupNextSection()
  {
    System.Xml.XmlNode sec = mMovie.Project.FindNextSection(mMovie);
    if (sec == null) {
      return null;
    }

    string link = sec.GetAttributeString("Link", "");
    return new Url(mMovie.BaseUrl, link);
  }

  public void CurrentFrameWasChanged()
  {
    // Only the first node showing the current frame drops its cached bitmap, so its next paint
    // renders the changed frame.
    foreach (FrameNode node in mNodes)
    {
      if (node.Source == mMovie.CurrentFrameElement)
      {
        node.FlushCachedBitmap();
        break;
      }
    }
  }

  private Image mDropNodeAltImage;
  private Image mDropNodeImage;
  private Image mDraggedNodeAltImage;
  private Image mDraggedNodeImage;
  private Image mCutNodeAltImage;
  private Image mCutNodeImage;
  /// <summary>
  /// mCutNodeTimer blinks cut nodes; mCutNodeTimerSelection is the selection its ticks repaint.
  /// </summary>
  private Timer mCutNodeTimer;
  private Selection mCutNodeTimerSelection;

  public Image CutNodeAltImage
  {
    get
    {
      return mCutNodeAltImage;
    }
    set
    {
      mCutNodeAltImage = value;
    }
  }

  public Image CutNodeImage
  {
    get
    {
      return mCutNodeImage;
    }
    set
    {
      mCutNodeImage = value;
    }
  }

  public Image DraggedNodeAltImage
  {
    get
    {
      return mDraggedNodeAltImage;
    }
    set
    {
      mDraggedNodeAltImage = value;
    }
  }

  public Image DraggedNodeImage
  {
    get
    {
      return mDraggedNodeImage;
    }
    set
    {
      mDraggedNodeImage = value;
    }
  }

  public Image DropNodeAltImage
  {
    get
    {
      return mDropNodeAltImage;
    }
    set
    {
      mDropNodeAltImage = value;
    }
  }

  public Image DropNodeImage
  {
    get
    {
      return mDropNodeImage;
    }
    set
    {
      mDropNodeImage = value;
    }
  }

  public void SetCutNodeAltImage(Url url)
  {
    CutNodeAltImage =
      ApplicationResources.Shared.ExternalImageManager.GetImage(url);
  }

  public void SetCutNodeImage(Url url)
  {
    CutNodeImage =
      ApplicationResources.Shared.ExternalImageManager.GetImage(url);
  }

  protected void OnCutNodeTimer(object sender, EventArgs e)
  {
    // Same pattern as the drag blink: each tick flips the shared flag and notifies every cut node.
    if (mCutNodeTimerSelection != null)
    {
      mAltHotState = !mAltHotState;
      foreach (FrameNode node in mCutNodeTimerSelection)
      {
        node.OnCutNodeTimerChange();
      }
    }
  }

  protected void ResetCutLook(Selection sel)
  {
    if (mCutNodeTimer != null)
    {
      mCutNodeTimer.Stop();
      mCutNodeTimer.Dispose();
      mCutNodeTimer = null;
    }
    foreach (FrameNode node in sel)
    {
      node.OnLostCutNodeStatus();
    }
  }

  protected void SetCutLook(Selection sel)
  {
    foreach (FrameNode node in sel)
    {
      node.OnGotCutNodeStatus();
    }

    // Compared by reference: two distinct image objects start a one-second blink, while the same
    // object or two nulls do not.
    if (mCutNodeAltImage != mCutNodeImage)
    {
      mAltHotState = false;
      mCutNodeTimerSelection = sel;
      mCutNodeTimer = new Timer();
      mCutNodeTimer.Interval = 1000;
      mCutNodeTimer.Tick += OnCutNodeTimer;
      mCutNodeTimer.Start();
    }
  }

  public void SetDraggedNodeAltImage(Url url)
  {
    DraggedNodeAltImage =
      ApplicationResources.Shared.ExternalImageManager.GetImage(url);
  }

  public void SetDraggedNodeImage(Url url)
  {
    DraggedNodeImage =
      ApplicationResources.Shared.ExternalImageManager.GetImage(url);
  }

  public void SetDropNodeAltImage(Url url)
  {
    DropNodeAltImage =
      ApplicationResources.Shared.ExternalImageManager.GetImage(url);
  }

  public void SetDropNodeImage(Url url)
  {
    DropNodeImage =
      ApplicationResources.Shared.ExternalImageManager.GetImage(url);
  }

  public void SelectFrame(MimicFrameFile frame)
  {
    // A frame already in the selection leaves a multi-selection untouched; a frame with no node
    // changes nothing.
    foreach (FrameNode node in mNodes)
    {
      if (node.Source == frame)
      {
        if (!mSelection.Contains(node))
        {
          SetSelection(new Selection(node));
        }
        return;
      }
    }
  }

  public void SetSelection(PersistentSelection psel)
  {
    if (psel == null)
    {
      SetSelection((Selection)null);
      return;
    }
    SetSelection(new Selection(this, psel));
  }

  public void SetSelection(Selection sel)
  {
    // The old selection is invalidated before being replaced so its highlight is erased. Null
    // becomes an empty selection, keeping mSelection non-null. A non-empty selection scrolls its
    // primary node into view and makes it the movie's current frame, and command states are
    // refreshed afterwards.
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
      if (SelectedNode != null)
      {
        SelectedNode.EnsureVisible();
        mMovie.CurrentFrame = SelectedNode.NodeIndex;
      }
    }
    Invalidate();
    CommandRouter.UpdateUI(this);
  }

  public FrameNode HotNode
  {
    get
    {
      return mLastNode;
    }
  }

  public FrameNode GetNodeAt(Point p)
  {
    // The point arrives in client coordinates and is moved into content coordinates; the first
    // node in collection order whose bounds contain it wins, and empty space gives null.
    p = PointToShape(p);
    foreach (FrameNode node in Nodes)
    {
      if (node.Bounds.Contains(p))
      {
        return node;
      }
    }
    return null;
  }

  protected override void OnDoubleClick(EventArgs e)
  {
    base.OnDoubleClick(e);
    // Double-click brings the project's current movie editor forward unless the view runs without
    // an editor.
    if (!mNoEditor && mMovie != null && mMovie.Project.CurrentMovieEditor != null) {
      mMovie.Project.CurrentMovieEditor.BringEditorToFront();
    }
  }

  protected override void OnMouseDown(MouseEventArgs e)
  {
    this.Focus();
    Point p = new Point(e.X, e.Y);
    FrameNode node = GetNodeAt(p);
    if (node == null)
    {
      return;
    }

    // Right-clicking inside the selection keeps it, so the context menu acts on every selected
    // node.
    if (e.Button == MouseButtons.Right && Selection.Contains(node))
    {
      return;
    }

    // Ctrl alone, compared for equality, toggles the node in a copy of the selection; Ctrl with
    // another modifier counts as a plain click and selects only this node.
    bool controlKeyPressed = Control.ModifierKeys == Keys.Control;
    if (controlKeyPressed)
    {
      Selection select = new Selection(Selection);
      if (Selection.Contains(node))
      {
        select.Remove(node);
      }
      else
      {
        select.Add(node);
      }

      SetSelection(select);
    }
    else
    {
      SelectedNode = node;
    }
    // The press point and flag feed the drag threshold in OnMouseMove.
    mAnchorPoint = e.Location;
    mMouseIsDown = true;
    base.OnMouseDown(e);
  }

  protected override void OnMouseEnter(EventArgs e)
  {
    if (!Enabled) {
      return;
    }

    // Capturing on entry lets moves outside the bounds still arrive, which OnMouseMove uses to
    // detect leaving and clear the hot node.
    Capture = true;
    base.OnMouseEnter(e);
  }

  protected override void OnMouseLeave(EventArgs e)
  {
    if (!Enabled)
    {
      return;
    }
    if (!Capture)
    {
      return;
    }
    Capture = false;
    if (mLastNode != null)
    {
      mLastNode.Invalidate();
      mLastNode = null;
    }
    base.OnMouseLeave(e);
  }

  private Point mAnchorPoint;
  private FrameNode mLastNode;
  private bool mMouseIsDown;
  private Selection mDraggedSelection;
  private bool mDragging;

  // mouse over is the mirror image of drag and drop
  protected override void OnMouseMove(MouseEventArgs e)
  {
    if (!Enabled)
    {
      return;
    }
    Point p = e.Location;
    Rectangle r = new Rectangle(0, 0, Width, Height);
    // With no button held, a move outside the client rectangle counts as leaving: OnMouseLeave
    // releases capture and clears the hot node.
    if (!mMouseIsDown && !r.Contains(p))
    {
      if (Capture) {
        OnMouseLeave(e);
        return;
      }
    }

    FrameNode currentNode = GetNodeAt(p);
    // A drag starts once the pointer moves more than 5 px on either axis from the press point:
    // press at (100,100), move to (104,106) gives dy = 6 and starts it. The selection shrinks to
    // the node under the pointer, is dragged as a duplicate and copied to the drag pasteboard;
    // DoDragDrop returns when the drop ends, and then the drop target and dragged selection are
    // cleared.
    if (
      this.mCanDrag && 
      this.mMouseIsDown &&
      this.Selection.CanCopy &&
      currentNode != null)
    {
      int dx = Math.Abs(p.X - mAnchorPoint.X);
      int dy = Math.Abs(p.Y - mAnchorPoint.Y);
      if (dx > 5 || dy > 5)
      {
        if (mLastNode != null)
        {
          mLastNode.Invalidate();
        }
        mLastNode = null;
        mMouseIsDown = false;
        ClearUI();

        mDragging = true;
        SetSelection(new Selection(currentNode));
        DraggedSelection = this.Selection.Duplicate();
        CutSelection = null;
        CopyTo(Pasteboard.SharedDragboard);
        try
        {
          DoDragDrop(
            Pasteboard.SharedDragboard.DataObject,
            DragDropEffects.All);
        }
        catch (Exception)
        {
          // mDragging is reset before the exception propagates, so later drag-over events are not
          // treated as a drag from this view.
          mDragging = false;
          throw;
        }
        DropNode = null;
        DraggedSelection = null;
        mDragging = false;

        return;
      }
    }

    // The whole control repaints when the hot node changes; HotNode reads this field.
    if (currentNode != mLastNode)
    {
      Invalidate();
      mLastNode = currentNode;
    }
    base.OnMouseMove(e);
  }

  protected override void OnMouseUp(MouseEventArgs e)
  {
    if (!Enabled)
    {
      return;
    }
    mMouseIsDown = false;
    // Left releases are not passed to base; other buttons are.
    if (e.Button != MouseButtons.Left)
    {
      base.OnMouseUp(e);
    }
  }

  public Selection DraggedSelection
  {
    get
    {
      return mDraggedSelection;
    }
    set
    {
      // Setting a dragged selection cancels any cut and starts the dragged look; replacing or
      // clearing it removes the look from the old nodes.
      if (mDraggedSelection == value)
      {
        return;
      }
      if (mDraggedSelection != null)
      {
        ResetDraggedLook(mDraggedSelection);
      }

      mDraggedSelection = value;
      if (mDraggedSelection != null)
      {
        CutSelection = null;
        SetDraggedLook(mDraggedSelection);
      }
    }
  }

  private bool mDroppingFiles;

  public bool DroppingFiles {
    get {
      return mDroppingFiles;
    }
  }

  private string mDropFormat;
  private bool mDropIsLink;
  private Timer mDropNodeTimer;
  private int mLoopX;
  private int mLoopY;
  private int mMaxX;
  private int mMaxY;
  private int mFrameW;
  private int mFrameH;
  private FrameNode mDropNode;
  private InsertWhere mDropWhere;
  private FrameNode mDroppedNode;

  protected override void OnDragDrop(DragEventArgs e)
  {
    // The target is kept in mDroppedNode, which the insert, move and link paths read. The format
    // stored by OnDragOver picks the path: the node's own clipboard format inserts or moves a
    // frame, and its drop-file format sets a link when the node has a link attribute path;
    // anything else only clears the arrow.
    mDroppedNode = mDropNode;

    // Is local paste operation?
    if (mDroppedNode != null && mDropFormat == mDroppedNode.ClipboardFormat)
    {
      OnDragDropInsert(e);
    }
    else if (mDroppedNode != null && mDroppedNode.LinkAttributePath != null
      && mDropFormat == mDroppedNode.DropFileClipboardFormat)
    {
      OnDragDropFiles(e);
    }

    ResetDropArrow();
    base.OnDragDrop(e);
  }

  protected virtual void OnDragDropFiles(DragEventArgs e)
  {
    // The dropped string becomes the value of the property at the node's link attribute path,
    // applied as one undoable operation.
    string s = (string)e.Data.GetData(mDropFormat);
    if (s == null)
    {
      throw new OperationAppKitException(
        "No url data in clipboard");
    }

    FrameNode node = mDroppedNode;
    string path = node.LinkAttributePath;

    Operation op = StartOperation("Link to file");
    op.AddChange(new PropertyChange(node, path, s));
    op.TryRunWithUI();
  }

  protected virtual void OnDragDropInsert(DragEventArgs e)
  {
    // Copy adds the dragged frame XML as a new frame and Move reorders the dragged frame; other
    // effects do nothing here.
    if (e.Effect == DragDropEffects.Copy)
    {
      PasteFromDraggedPasteboardWithUI(e.Data);
    }
    else if (e.Effect == DragDropEffects.Move)
    {
      MoveDraggedNodeWithUI();
    }
  }

  protected override void OnDragEnter(DragEventArgs e)
  {
    // Cleared on entry so a format left from an earlier drag cannot decide this drop.
    mDropFormat = "";
    base.OnDragEnter(e);
  }

  protected override void OnDragLeave(EventArgs e)
  {
    ResetDropArrow();
    base.OnDragLeave(e);
  }

  protected override void OnDragOver(DragEventArgs e)
  {
    // convert screen coords to client coords
    Point p = new Point(e.X, e.Y);
    p = this.PointToClient(p);

    // where in the gui?
    FrameNode node = GetNodeAt(p);

    // KeyState bit 32 sets link mode; a change of mode repaints the whole view.
    bool isLink = (e.KeyState & 32) == 32;

    bool tmpLink = isLink;

    if (mDropIsLink != tmpLink)
    {
      Invalidate();
    }
    mDropIsLink = tmpLink;

    // The drop-file format wins when the data lacks the node's own clipboard format or link mode
    // is on; otherwise data in the node's clipboard format counts as a frame insert. With no node
    // or neither format, the drop is refused and the arrow cleared.
    if (node != null && e.Data.GetDataPresent(node.DropFileClipboardFormat))
    {
      if (!e.Data.GetDataPresent(node.ClipboardFormat) || tmpLink) {
        mDropFormat = node.DropFileClipboardFormat;
        OnDragOverFiles(e);
        base.OnDragOver(e);
        return;
      }
    }

    if (node != null && e.Data.GetDataPresent(node.ClipboardFormat))
    {
      mDropFormat = node.ClipboardFormat;
      OnDragOverInsert(e);
      base.OnDragOver(e);
      return;
    }

    mDropFormat = "";
    e.Effect = DragDropEffects.None;
    ResetDropArrow();
    base.OnDragOver(e);
    return;
  }

  protected virtual void OnDragOverFiles(DragEventArgs e)
  {
    // convert screen coords to client coords
    Point p = new Point(e.X, e.Y);
    p = this.PointToClient(p);

    // where in the gui?
    FrameNode node = GetNodeAt(p);

    // node is non-null here because OnDragOver calls this only after finding one. During a drag
    // from this view, dropping onto a node in the dragged selection is refused.
    if (mDragging && node.IsInside(mDraggedSelection))
    {
      e.Effect = DragDropEffects.None;
      return;
    }

    mDroppingFiles = true;
    e.Effect = DragDropEffects.Link;
    DropNode = node;
  }

  protected virtual void OnDragOverInsert(DragEventArgs e)
  {
    mDroppingFiles = false;

    // convert screen coords to client coords
    Point p = new Point(e.X, e.Y);
    p = this.PointToClient(p);

    // where in the gui?
    FrameNode node = GetNodeAt(p);

    bool isBefore;
    // The left half of a node means before it. Before any node but the first is rewritten as after
    // its previous node, so each gap has one form and only the first node keeps Before. Example: a
    // node at x 175, width 150, has its middle at 250, so a pointer at 200 targets the previous
    // node's After side.
    isBefore = PointToShape(p).X <= node.Bounds.X + node.Bounds.Width / 2;

    if (isBefore && node.PrevNode != null)
    {
      isBefore = false;
      node = node.PrevNode;
    }

    // External drops copy. A drag from this view moves, or copies when KeyState bit 8 is set.
    // Dropping on the dragged node, after its predecessor or before its successor would leave it
    // in place, so only a copy is allowed there; without bit 8 the drop is refused.
    bool isMove = (e.KeyState & 8) == 8;

    e.Effect = DragDropEffects.Copy;

    if (mDragging)
    {
      e.Effect = DragDropEffects.Move;
      if (isMove)
      {
        e.Effect = DragDropEffects.Copy;
      }

      if (
        node == DraggedSelection.PrimaryNode ||
        (!isBefore && node == DraggedSelection.PrimaryNode.PrevNode) ||
        (isBefore && node == DraggedSelection.PrimaryNode.NextNode))
      {
        e.Effect = DragDropEffects.Copy;
        if (!isMove)
        {
          e.Effect = DragDropEffects.None;
          ResetDropArrow();
          base.OnDragOver(e);
          return;
        }
      }
    }
    // The arrow appears only on a side the node accepts; if the chosen side is not allowed the
    // drop is refused.
    if (node.CanPasteBefore && isBefore != false)
    {
      SetDropArrowBefore(node, p);
    }
    else if (node.CanPasteAfter && !isBefore)
    {
      SetDropArrowAfter(node, p);
    }
    else
    {
      ResetDropArrow();
      e.Effect = DragDropEffects.None;
    }

    base.OnDragOver(e);
  }

  protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
  {
    base.OnGiveFeedback(e);
  }

  public IPropertyHolder SelectionAsPropertyHolder
  {
    get
    {
      return Selection;
    }
  }

  public virtual void OnAfterDoOperation(Operation op)
  {
    // After an operation runs or is undone, the selection saved with it is restored, and any
    // pending cut is cancelled.
    if (op.SelectionAfterDo != null)
    {
      SetSelection(op.SelectionAfterDo as Selection);
    }
    CutSelection = null;
  }

  public virtual void OnAfterUndoOperation(Operation op)
  {
    if (op.SelectionAfterUndo != null)
    {
      SetSelection(op.SelectionAfterUndo as Selection);
    }
    CutSelection = null;
  }

  public virtual void OnBeforeDoOperation(Operation op)
  {
  }

  public virtual void OnBeforeUndoOperation(Operation op)
  {
  }

  public virtual void RunApplyPropertyBagOperation(
    PropertyBag bag, string pretty)
  {
    // Applies one property bag to the current selection as a single undoable operation named by
    // pretty.
    Operation op = StartOperation(pretty);
    op.AddChange(
      new PropertyChange(
        SelectionAsPropertyHolder, bag));
    op.Run();
  }

  public virtual Operation StartOperation(string name)
  {
    // Each operation from this view records the view as originator, which OnEditRedoCommand
    // checks, and a duplicate of the current selection, which OnAfterDoOperation restores.
    Operation op = OperationManager.StartOperation(name);
    op.Originator = this;
    op.SelectionAfterDo = Selection.Duplicate();
    return op;
  }

  protected void OnDropNodeTimer(object sender, EventArgs e)
  {
    if (mDropNode != null)
    {
      // While nodes from this view are dragged, their timer already flips the shared flag, so the
      // drop timer leaves it alone and only asks the drop node to repaint.
      if (mDraggedSelection == null) {
        mAltHotState = !mAltHotState;
      }
      mDropNode.OnDropNodeTimerChange();
    }
  }

  protected void ResetDropLook(FrameNode node)
  {
    if (mDropNodeTimer != null)
    {
      mDropNodeTimer.Stop();
      mDropNodeTimer.Dispose();
      mDropNodeTimer = null;
    }
    node.OnLostDropNodeStatus();
  }

  protected void SetDropLook(FrameNode node)
  {
    node.OnGotDropNodeStatus();
    // The drop blink runs every 300 ms, and only when an alternate drop image exists and differs
    // from the main one; a running timer is stopped before a new one replaces it.
    if (DropNodeAltImage != null && DropNodeAltImage != DropNodeImage)
    {
      mAltHotState = false;
      if (mDropNodeTimer != null)
      {
        mDropNodeTimer.Stop();
      }

      mDropNodeTimer = new Timer();
      mDropNodeTimer.Interval = 300;
      mDropNodeTimer.Tick += OnDropNodeTimer;
      mDropNodeTimer.Start();
    }
  }

  public bool AltHotState
  {
    get
    {
      return mAltHotState;
    }
  }

  public int ArrowLength
  {
    get
    {
      return mArrowLength;
    }
  }

  protected override void OnLayout(LayoutEventArgs e)
  {
    // Thumbnails are 150 px wide, with height scaled by the movie's outer aspect ratio plus one
    // text line for the label. Example: an 800 x 600 movie gives 150 / 800 * 600 = 112.5,
    // truncated to 112, plus a font height of 13 for 125. Layout walks links from the first node;
    // link bounds are computed only after placement, and the scroll size comes from the extents
    // the walk left.
    if (mNodes == null || mMovie == null || mNodes.Count == 0)
    {
      AutoScrollMinSize = new Size(0, 0);
    }
    else
    {
      // The visited set is cleared so each layout pass places every reachable node again.
      mVisitedFrames.Clear();

      int w = mMovie.OuterWidth;
      int h = mMovie.OuterHeight;

      mFrameW = 150;
      mFrameH = (int)((float)mFrameW / w * h);

      int labelHeight = Font.Height;
      mFrameH += labelHeight;

      mLoopX = mLeftM;
      mLoopY = mTopM;
      mMaxX = 0;
      mMaxY = 0;

      FrameNode first = mNodes[0];
      LayoutNode(first);

      foreach (FrameNode node in mNodes) {
        node.LinkBounds = node.ComputeLinkBounds();
      }

      AutoScrollMinSize = new Size(mMaxX, mMaxY + mTopM);
    }
    base.OnLayout(e);
  }

  private Dictionary<FrameNode, bool> mVisitedFrames =
    new Dictionary<FrameNode, bool>();

  protected void LayoutNode(FrameNode loop)
  {
    // Depth-first placement: a node sits at the cursor, its linked frames go one column to the
    // right, each below the last placed, and the column is restored on return. With 150 x 125
    // nodes from (10,10), the first node's child lands at (175,115) and its child at (340,220).
    // The visited set places each node once, so cycles end; nodes no link reaches keep their old
    // bounds.
    if (mVisitedFrames.ContainsKey(loop)) {
      return;
    }

    mVisitedFrames[loop] = true;

    int savedLoopX = mLoopX;
    
    loop.Bounds = new Rectangle(
      mLoopX, mLoopY, mFrameW, mFrameH);

    // NodeIndex records the collection position, which SetSelection uses as the movie's current
    // frame.
    loop.NodeIndex = mNodes.IndexOf(loop);

    mLoopX += mFrameW + mHOffset;
    mLoopY += mFrameH;
    mLoopY += mVOffset;
    // These hold the extents reached by the most recent placement and feed AutoScrollMinSize.
    mMaxY = mLoopY;
    mMaxX = loop.Bounds.Right + mLeftM;

    foreach (FrameNode adj in loop.LinkedFrames) {
      LayoutNode(adj);
    }

    mLoopX = savedLoopX;
  }

  public FrameNode DropNode
  {
    get
    {
      return mDropNode;
    }
    set
    {
      // Changing the drop target repaints both old and new nodes and moves the drop look and its
      // timer; setting the same node does nothing.
      if (mDropNode == value)
      {
        return;
      }
      if (mDropNode != null)
      {
        mDropNode.InvalidateForDrop();
        ResetDropLook(mDropNode);
      }

      mDropNode = value;
      if (mDropNode != null)
      {
        mDropNode.InvalidateForDrop();
        SetDropLook(mDropNode);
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

  protected void ResetDropArrow()
  {
    DropNode = null;
    mDropWhere = InsertWhere.None;
  }

  protected void SetDropArrowAfter(FrameNode node, Point mp)
  {
    // Repeated drag-over events on the same node and side return early, so the node is not
    // invalidated again.
    if (mDropNode == node && mDropWhere == InsertWhere.After)
    {
      return;
    }
    if (mDropNode != null)
    {
      mDropNode.InvalidateForDrop();
    }
    DropNode = node;
    mDropWhere = InsertWhere.After;
    node.InvalidateForDrop();
  }

  protected void SetDropArrowBefore(FrameNode node, Point mp)
  {
    if (mDropNode == node && mDropWhere == InsertWhere.Before)
    {
      return;
    }
    if (mDropNode != null)
    {
      mDropNode.InvalidateForDrop();
    }
    DropNode = node;
    mDropWhere = InsertWhere.Before;
    node.InvalidateForDrop();
  }

  public int ColCount
  {
    get
    {
      return mColCount;
    }
  }

  public override ContextMenuStrip ContextMenuStrip
  {
    get
    {
      // A selected node with its own menu supplies it in place of the view's.
      if (SelectedNode != null && SelectedNode.ContextMenuStrip != null) {
        return SelectedNode.ContextMenuStrip;
      }
      return base.ContextMenuStrip;
    }
  }

  public bool EnableArrow
  {
    get
    {
      return mEnableArrow;
    }
    set
    {
      mEnableArrow = value;
    }
  }

  public bool ForceOneColumn
  {
    get
    {
      return mForceOneColumn;
    }
    set
    {
      mForceOneColumn = value;
    }
  }

  public bool InUpdate
  {
    get
    {
      return mInUpdate > 0;
    }
  }

  public MimicLinkBrowser MimicLinkBrowser
  {
    get
    {
      // Null when the router finds no MimicLinkBrowser for this view; ClearUI and OnPaint test for
      // that.
      return CommandRouter.FindEditor(this) as MimicLinkBrowser;
    }
  }

  public FrameNodeCollection Nodes
  {
    get
    {
      return mNodes;
    }
  }

  public bool NoEditor
  {
    get
    {
      return mNoEditor;
    }
    set
    {
      mNoEditor = value;
    }
  }

  public OperationManager OperationManager
  {
    get
    {
      return MimicLinkBrowser.OperationManager;
    }
  }

  public FrameNode SelectedNode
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
    get
    {
      return mSelection;
    }
  }

  private int mColCount;
  private MimicMovieFile mMovie;
  private FrameNodeCollection mNodes;
  private Selection mSelection;

  public void BeginUpdate()
  {
    // Calls nest; only the EndUpdate that brings the count back to zero lays out and repaints. One
    // EndUpdate too many throws, leaving the count negative.
    mInUpdate++;
  }

  protected void ClearUI()
  {
    var editor = MimicLinkBrowser;
    if (editor != null)
    {
      editor.ClearUI();
    }
  }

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

  public void PerformUpdate()
  {
    // Lays out and repaints at once unless an update is open, in which case the final EndUpdate
    // does it.
    if (mInUpdate > 0)
    {
      return;
    }
    PerformLayout();
    Invalidate();
  }
}
