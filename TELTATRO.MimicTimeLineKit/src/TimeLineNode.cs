/*
 * Represents one shape as a row in a timeline view: it reads the shape's XML StartTime and EndTime
 * fractions to place a bar, paints that bar, and handles the lock, eye and select-by-type buttons
 * in the header column. The view assigns Bounds and TimeLineView, then OnLayout derives the inner
 * bar, the text and image rectangles and the resize handles from Bounds. OnPaint uses those
 * rectangles and, while the user drags or resizes, shifts copies of them to preview the result
 * before restoring them in a finally block. Property edits go through SetProperty to the shape,
 * which rebuilds the label and relays out the view. The button bitmaps are static and are loaded
 * lazily under one shared lock.
 */
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TELTATRO.MimicTimeLineKit
{
  /// <summary>
  /// Nodes compare by their position in the view's ShapeNodes list, so sorting a set of nodes puts
  /// them in row order.
  /// </summary>
  public class TimeLineNode : IPropertyHolder, IComparable
  {
    /// <summary>
    /// Full row rectangle set from outside; OnLayout never changes it and only derives the other
    /// rectangles from it.
    /// </summary>
    private Rectangle mBounds;
    /// <summary>
    /// Drawn bar area computed by OnLayout; OnPaint offsets it for drag previews and then puts it
    /// back.
    /// </summary>
    private Rectangle mInner;
    /// <summary>
    /// Last previewed bar rectangle, written by OnPaint during a move or resize and left in place
    /// after the paint ends.
    /// </summary>
    private Rectangle mMovingInner;
    private Rectangle mTextRect;
    /// <summary>
    /// Hit areas for resizing, set by OnLayout only for time-spanned nodes; otherwise they keep
    /// their previous value, which starts empty.
    /// </summary>
    private Rectangle mLeftHandle;
    private Rectangle mRightHandle;
    /// <summary>
    /// Hover flags: the handle flags choose highlight colours, and the button flags choose cursor,
    /// tooltip and button image.
    /// </summary>
    private bool mLeftHandleIsHot;
    private bool mRightHandleIsHot;
    private bool mLockButtonIsHot;
    private bool mEyeButtonIsHot;
    private bool mShapeButtonIsHot;
    private int mColIndex;
    private ContextMenuStrip mContextMenuStrip;
    private Rectangle mImageBounds;
    private int mNodeIndex;
    private string mText;
    private IUrl mUrl;
    private TimeLineView mView;
    /// <summary>
    /// XML of the shape, read directly for the StartTime and EndTime attributes.
    /// </summary>
    private readonly XmlNode mSource;
    private readonly Shape mShape;

    protected Image mImage;
    protected Image mSelectedImage;

    /// <summary>
    /// One lock guards the lazy creation of all eight static button images.
    /// </summary>
    private static readonly object smImageLock = new object();
    private static Image smInactiveLockButtonImage;
    private static Image smActiveLockButtonImage;
    private static Image smHoverLockButtonImage;
    private static Image smPartialLockButtonImage;
    private static Image smInactiveEyeButtonImage;
    private static Image smActiveEyeButtonImage;
    private static Image smHoverEyeButtonImage;
    private static Image smPartialEyeButtonImage;

    /// <summary>
    /// Example: Bounds (0,40,1000,24) is shrunk by InnerMargin to (0,41,1000,22). With StartTime
    /// 0.25 and EndTime 0.5 the bar becomes X 250, Width 500-250=250. X is measured from zero, not
    /// from Bounds.X.
    /// </summary>
    public virtual void OnLayout()
    {
      Font font = mView.Font;

      int m = InnerMargin;

      Rectangle bounds = Bounds;
      bounds.Inflate(0, -m);

      if (TimeSpanned)
      {
        Rectangle rect = Bounds;
        bounds.X = (int)(rect.Width * StartTimePercent);
        bounds.Width = (int)(Bounds.Width * EndTimePercent) - bounds.X;

        // An EndTime earlier than StartTime would give a negative width, so the width is clamped
        // to an empty bar.
        if (bounds.Width < 0)
        {
          bounds.Width = 0;
        }
      }

      mInner = bounds;

      Rectangle textRect = bounds;
      Rectangle imageBounds = bounds;

      // The image sits 5 px in from the bar's left edge and is centred vertically; the text starts
      // after the image plus 10 px of padding. With no image, mImageBounds keeps its previous
      // value.
      if (mImage != null)
      {
        imageBounds.X = bounds.X + 5;
        imageBounds.Width = mImage.Width;
        imageBounds.Height = mImage.Height;
        imageBounds.Y = bounds.Y + (bounds.Height / 2 - imageBounds.Height / 2);

        mImageBounds = imageBounds;

        textRect.X += mImage.Width + 5 + 5;
        textRect.Width -= mImage.Width + 5 + 5;
      }

      // Centres one line of text vertically in the bar, using the font height.
      textRect.Y = bounds.Y + (bounds.Height / 2 - font.Height / 2);
      mTextRect = textRect;

      int handleWidth = 16;
      // Handles are at most 16 px wide but never more than a third of the bar, so a 30 px bar gets
      // 10 px handles.
      handleWidth = Math.Min(handleWidth, bounds.Width / 3);

      if (TimeSpanned)
      {
        mLeftHandle = bounds;
        mLeftHandle.Width = handleWidth;
        // Each handle reaches 2 px beyond its end of the bar: the left one starts at X-2 and the
        // right one ends at Right+2, which eases grabbing the edges.
        mLeftHandle.X -= 2;

        mRightHandle = bounds;
        mRightHandle.Width = handleWidth;
        mRightHandle.X = bounds.Right - (mRightHandle.Width - 2);
      }
    }

    #region public properties

    public Rectangle Bounds
    {
      get
      {
        return mBounds;
      }

      set
      {
        mBounds = value;
      }
    }

    public Rectangle Inner
    {
      get
      {
        return mInner;
      }

      set
      {
        mInner = value;
      }
    }

    public Rectangle MovingInner
    {
      get
      {
        return mMovingInner;
      }

      set
      {
        mMovingInner = value;
      }
    }

    public Rectangle LeftHandle
    {
      get
      {
        return mLeftHandle;
      }
    }

    public Rectangle RightHandle
    {
      get
      {
        return mRightHandle;
      }
    }

    /// <summary>
    /// 22x22 button in the header column, placed 22 px below the row's top. Adding
    /// AutoScrollPosition.Y, which is zero or negative when scrolled, converts the row position
    /// into client coordinates. EyeBounds and ShapeButtonBounds use the next two 22 px slots to the
    /// right.
    /// </summary>
    public Rectangle LockBounds
    {
      get
      {
        int x = 0;
        int y = 22;
        int width = 22;
        int height = 22;
        return new Rectangle(x, y + Bounds.Y + TimeLineView.AutoScrollPosition.Y, width, height);
      }
    }

    public Rectangle EyeBounds
    {
      get
      {
        int x = 0;
        int y = 22;
        int width = 22;
        int height = 22;
        return new Rectangle(x + width, y + Bounds.Y + TimeLineView.AutoScrollPosition.Y, width, height);
      }
    }

    public Rectangle ShapeButtonBounds
    {
      get
      {
        int x = 0;
        int y = 22;
        int width = 22;
        int height = 22;
        return new Rectangle(x + width*2, y + Bounds.Y + TimeLineView.AutoScrollPosition.Y, width, height);
      }
    }

    /// <summary>
    /// Position in the view's ShapeNodes list, or -1 if the node is not in it; NextNode, PrevNode
    /// and CompareTo are built on it.
    /// </summary>
    public int ChildIndex
    {
      get
      {
        return mView.ShapeNodes.IndexOf(this);
      }
    }

    public int ColIndex
    {
      get
      {
        return mColIndex;
      }

      set
      {
        mColIndex = value;
      }
    }

    public ContextMenuStrip ContextMenuStrip
    {
      get
      {
        return mContextMenuStrip;
      }

      set
      {
        mContextMenuStrip = value;
      }
    }

    /// <summary>
    /// One-pixel gap above and below the bar; also added to the row top when the dragged bar is
    /// snapped to a row in OnPaint.
    /// </summary>
    public static int InnerMargin
    {
      get
      {
        return 1;
      }
    }

    /// <summary>
    /// Returns null when this is the last node in ShapeNodes.
    /// </summary>
    public TimeLineNode NextNode
    {
      get
      {
        int index = ChildIndex;
        int count = mView.ShapeNodes.Count;

        if (index == count - 1)
        {
          return null;
        }

        return mView.ShapeNodes[index + 1];
      }
    }

    public int NodeIndex
    {
      get
      {
        return mNodeIndex;
      }

      set
      {
        mNodeIndex = value;
      }
    }

    /// <summary>
    /// Returns null when this is the first node in ShapeNodes.
    /// </summary>
    public TimeLineNode PrevNode
    {
      get
      {
        int index = ChildIndex;

        if (index == 0)
        {
          return null;
        }

        return mView.ShapeNodes[index - 1];
      }
    }

    public TimeLineView TimeLineView
    {
      get
      {
        return mView;
      }

      set
      {
        mView = value;
      }
    }

    public string Text
    {
      get
      {
        return mText;
      }

      set
      {
        mText = value;
      }
    }

    public IUrl Url
    {
      get
      {
        return mUrl;
      }

      set
      {
        mUrl = value;
      }
    }

    public XmlNode Source
    {
      get
      {
        return mSource;
      }
    }
    #endregion

    internal bool ShapeButtonIsHot
    {
      get
      {
        return mShapeButtonIsHot;
      }
    }

    /// <summary>
    /// UpdateText divides this length by 1000 to show seconds.
    /// </summary>
    public int FrameTimeLength
    {
      get
      {
        return mView.TimeLength;
      }
    }

    /// <summary>
    /// Fraction of the timeline where the bar starts; a missing attribute gives 0, and a NaN value
    /// is also turned into 0.
    /// </summary>
    public float StartTimePercent
    {
      get
      {
        float value = (float)XmlNodeWrapper.GetAttributeDouble(mSource, "StartTime", 0.0);
        if (!float.IsNaN(value))
        {
          return value;
        }

        return 0f;
      }
    }

    /// <summary>
    /// Fraction of the timeline where the bar ends; a missing attribute gives 1.0, so the bar runs
    /// to the end.
    /// </summary>
    public float EndTimePercent
    {
      get
      {
        return (float)XmlNodeWrapper.GetAttributeDouble(mSource, "EndTime", 1.0);
      }
    }

    /// <summary>
    /// True unless the shape's TimeSpanned attribute says otherwise. Non-spanned nodes get
    /// full-width bars, no handles and no horizontal dragging.
    /// </summary>
    public bool TimeSpanned
    {
      get
      {
        return Value.GetBooleanValue(LookupAttribute("TimeSpanned"), true);
      }
    }

    /// <summary>
    /// Read as an inherited style flag, default false. Being locked blocks property editing, the
    /// resize cursor and drag previews.
    /// </summary>
    internal bool LockedInEditor
    {
      get
      {
        return mShape.GetInheritedStylePropertyBool("LockedInEditor", false);
      }
    }

    internal bool HiddenInEditor
    {
      get
      {
        return mShape.GetInheritedStylePropertyBool("HiddenInEditor", false);
      }
    }

    /// <summary>
    /// The view is still null at this point, so Init does nothing until TimeLineView has been
    /// assigned.
    /// </summary>
    public TimeLineNode(Shape s)
    {
      mShape = s;
      mSource = s.XmlSource;
    }

    public void EnsureVisible()
    {
      // AutoScrollPosition reads back as negative offsets but is set with positive ones, hence the
      // negations below. Example: view width 500 scrolled 300 right shows x 300..800, so a bar
      // whose left edge is 900 scrolls to inner.Right-500.
      Rectangle inner = Inner;
      inner.Inflate(1, 1);

      // if left side is offscreen (too far out right)
      if (inner.Left > TimeLineView.Width - TimeLineView.AutoScrollPosition.X)
      {
        // scroll to the right so that right is in view
        int x = inner.Right - TimeLineView.Width;
        TimeLineView.AutoScrollPosition = new Point(x, -TimeLineView.AutoScrollPosition.Y);
      }
      // if right side is offscreen (too far out to the left)
      else if (inner.Right < (-TimeLineView.AutoScrollPosition.X))
      {
        // scroll to the left so that the left is in view
        TimeLineView.AutoScrollPosition = new Point(inner.Left, -TimeLineView.AutoScrollPosition.Y);
      }

      // if top is offscreen (too far down)
      if (inner.Top > TimeLineView.Height - TimeLineView.AutoScrollPosition.Y)
      {
        // scroll down so that bottom is in view
        TimeLineView.AutoScrollPosition = new Point(-TimeLineView.AutoScrollPosition.X, inner.Bottom - TimeLineView.Height);
      }
      // if bottom is offscreen (too far up)
      else if (inner.Bottom < (-TimeLineView.AutoScrollPosition.Y))
      {
        // scroll up so that top is in view
        TimeLineView.AutoScrollPosition = new Point(-TimeLineView.AutoScrollPosition.X, inner.Top);
      }
    }

    public void Invalidate()
    {
      TimeLineView.InvalidateNode(Bounds);
    }

    #region Methods

    /// <summary>
    /// Builds the label from the type name, the span length in seconds and any conditions. Example:
    /// length 10000 with start 0.2 and end 0.5 gives 10000*0.3=3000, then /1000 = "3.0s".
    /// </summary>
    private void UpdateText()
    {
      var sb = new StringBuilder(TypeLabel);

      bool isGroup = false;

      if (TimeSpanned)
      {
        float startTime = StartTimePercent;
        float endTime = EndTimePercent;

        // With both fractions at zero no duration is shown.
        if (startTime > 0.0f || endTime > 0.0f)
        {
          int timelen = FrameTimeLength;
          double per = (endTime - startTime);
          double frames = timelen * per;
          double seconds = frames / 1000.0;

          sb.Append(" ").Append(seconds.ToString("F1")).Append("s");
        }
      }
      else if (mShape is GroupShape)
      {
        isGroup = true;
      }

      StringList conditions = mShape.GetConditions();

      if (conditions != null && conditions.Count > 0)
      {
        // The conditions are joined with commas, under "Condition" or "Conditions" depending on
        // the count.
        sb.Append(" (")
          .Append((conditions.Count == 1) ? "Condition" : "Conditions")
          .Append(": ")
          .Append(conditions.Save(", "))
          .Append(")");
      }
      else if (isGroup)
      {
        sb.Append(" (")
          .Append("Timespans for individual shapes will be used")
          .Append(")");
      }

      mText = sb.ToString();
    }

    public void InvalidateImage()
    {
      TimeLineView.Invalidate(mImageBounds);
    }

    /// <summary>
    /// Matches by reference against each node in the selection.
    /// </summary>
    public bool IsInside(Selection sel)
    {
      foreach (TimeLineNode node in sel)
      {
        if (this == node)
        {
          return true;
        }
      }

      return false;
    }

    public void Remove()
    {
      TimeLineView.ShapeNodes.Remove(this);
    }

    /// <summary>
    /// The lock and eye areas are repainted only when their hover state flips, which avoids
    /// redrawing on every mouse move. The shape button's image does not depend on hover, so only
    /// its flag is updated.
    /// </summary>
    internal void OnHeaderColumnMouseMove(HeaderColumnMouseEventArgs e)
    {
      bool lockIsHot = LockBounds.Contains(e.Location);
      if (mLockButtonIsHot != lockIsHot)
      {
        e.HeaderColumn.Invalidate(LockBounds);
        mLockButtonIsHot = lockIsHot;
      }
      bool eyeIsHot = EyeBounds.Contains(e.Location);
      if (mEyeButtonIsHot != eyeIsHot)
      {
        e.HeaderColumn.Invalidate(EyeBounds);
        mEyeButtonIsHot = eyeIsHot;
      }

      bool shapeIsHot = ShapeButtonBounds.Contains(e.Location);
      if (mShapeButtonIsHot != shapeIsHot)
      {
        mShapeButtonIsHot = shapeIsHot;
      }
    }

    /// <summary>
    /// If this row is not already selected, the selection is first switched to just this node and
    /// synced. Then a named operation is started, the flag is set to the negation of its current
    /// value, and the operation is run.
    /// </summary>
    internal void OnHeaderColumnMouseUp(HeaderColumnMouseEventArgs e)
    {
      if (LockBounds.Contains(e.Location))
      {
        if (!TimeLineView.Selection.Contains(this))
        {
          TimeLineView.SetSelection(new Selection(this));
          TimeLineView.SyncSelection();
        }

        bool lockIsActive = LockedInEditor;
        string opName = lockIsActive ? "Unlock" : "Lock";
        TimeLineView.StartOperation(opName);
        TimeLineView.RunSetPropertyOperation("LockedInEditor", Value.GetStringValue(!lockIsActive), null);
        TimeLineView.RunOperation();

        TimeLineView.SyncSelection();
        return;
      }

      if (EyeBounds.Contains(e.Location))
      {
        if (!TimeLineView.Selection.Contains(this))
        {
          TimeLineView.SetSelection(new Selection(this));
          TimeLineView.SyncSelection();
        }

        bool eyeIsActive = HiddenInEditor;
        string opName = eyeIsActive ? "Reveal" : "Hide";
        TimeLineView.StartOperation(opName);
        TimeLineView.RunSetPropertyOperation("HiddenInEditor", Value.GetStringValue(!eyeIsActive), null);
        TimeLineView.RunOperation();

        TimeLineView.SyncSelection();
        return;
      }

      // Selects every node whose TypeLabel equals this node's, this node included, replacing the
      // current selection.
      if (ShapeButtonBounds.Contains(e.Location))
      {
        Selection sel = new Selection();
        foreach (TimeLineNode node in TimeLineView.ShapeNodes)
        {
          if (node.TypeLabel == TypeLabel)
          {
            sel.Add(node);
          }
        }
        TimeLineView.SetSelection(sel);
        TimeLineView.SyncSelection();
      }
    }

    internal void OnHeaderColumnMouseDown(HeaderColumnMouseEventArgs e)
    {
    }

    /// <summary>
    /// Clears all three hover flags, repainting the lock and eye areas only if they were hot.
    /// </summary>
    internal void OnHeaderColumnMouseLeave(HeaderColumnControl h)
    {
      bool lockIsHot = false;
      if (mLockButtonIsHot != lockIsHot)
      {
        h.Invalidate(LockBounds);
        mLockButtonIsHot = lockIsHot;
      }

      bool eyeIsHot = false;
      if (mEyeButtonIsHot != eyeIsHot)
      {
        h.Invalidate(EyeBounds);
        mEyeButtonIsHot = eyeIsHot;
      }

      bool shapeIsHot = false;
      if (mShapeButtonIsHot != shapeIsHot)
      {
        mShapeButtonIsHot = shapeIsHot;
      }
    }

    /// <summary>
    /// Returns the hand cursor while any header button is hovered. Null leaves the choice of cursor
    /// to the caller.
    /// </summary>
    internal Cursor GetHeaderColumnCursor()
    {
      if (mLockButtonIsHot || mEyeButtonIsHot || mShapeButtonIsHot)
      {
        return Cursors.Hand;
      }

      return null;
    }

    internal string GetHeaderColumnToolTip()
    {
      if (mLockButtonIsHot)
      {
        return LockedInEditor ? "Unlock" : "Lock";
      }
      if (mEyeButtonIsHot)
      {
        return HiddenInEditor ? "Reveal" : "Hide";
      }
      if (mShapeButtonIsHot)
      {
        return "Select " + TypeLabel + " Shapes";
      }

      return null;
    }
    #endregion

    #region Virtual Methods

    /// <summary>
    /// Needs TimeLineView; Init1 builds the label, then InitText copies EditName into Text. The
    /// base EditName returns Text, so that copy changes nothing unless a subclass overrides
    /// EditName.
    /// </summary>
    public void Init()
    {
      if (mView == null)
      {
        return;
      }

      Init1();
      InitText();
    }

    /// <summary>
    /// The menu is built once and cached; after ReinitContextMenu clears the cache, the next call
    /// builds a fresh menu.
    /// </summary>
    protected void InitContextMenu()
    {
      if (mContextMenuStrip == null)
      {
        ContextMenuStrip ms = Command.NewContextMenuStrip(TimeLineView);
        mContextMenuStrip = ms;
        BuildContextMenu(ms);
      }

      ContextMenuStrip = mContextMenuStrip;
    }

    protected void ReinitContextMenu()
    {
      mContextMenuStrip = null;
    }
    #endregion

    #region Interface IComparable

    /// <summary>
    /// A null argument sorts after this node. Any object that is not a TimeLineNode throws instead
    /// of comparing.
    /// </summary>
    public int CompareTo(object other)
    {
      if (other == null)
      {
        return -1;
      }

      if (other is TimeLineNode)
      {
        return ChildIndex.CompareTo((other as TimeLineNode).ChildIndex);
      }

      throw new ArgumentException("(Equals) object is not a TimeLineNode");
    }
    #endregion

    #region Interface IEditable

    #region Virtual Properties

    /// <summary>
    /// Uses the runtime type name, so each subclass gets its own clipboard format.
    /// </summary>
    public virtual string ClipboardFormat
    {
      get
      {
        return GetType().ToString();
      }
    }

    public virtual string DragFileClipboardFormat
    {
      get
      {
        return "url";
      }
    }

    public virtual string DropFileClipboardFormat
    {
      get
      {
        return "url";
      }
    }

    public virtual string EditName
    {
      get
      {
        return Text;
      }

      set
      {
        Text = value;
      }
    }

    public virtual string LinkAttributePath
    {
      get
      {
        return "attribute/href";
      }
    }

    public virtual string TypeLabel
    {
      get
      {
        return mShape.PrettyName;
      }
    }

    public virtual bool CanCopy
    {
      get
      {
        return true;
      }
    }

    public virtual bool CanCut
    {
      get
      {
        return true;
      }
    }

    public virtual bool CanDelete
    {
      get
      {
        return true;
      }
    }

    public virtual bool CanEditLabel
    {
      get
      {
        return true;
      }
    }

    public virtual bool CanExpandCollapse
    {
      get
      {
        return true;
      }
    }

    public virtual bool CanPasteAfter
    {
      get
      {
        return true;
      }
    }

    public virtual bool CanPasteBefore
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Property editing is offered only while the shape is not locked in the editor.
    /// </summary>
    public virtual bool CanRunProperties
    {
      get
      {
        return !LockedInEditor;
      }
    }

    /// <summary>
    /// Only time-spanned bars can move along the time axis; OnPaint also requires this for resize
    /// previews.
    /// </summary>
    public virtual bool CanMoveHorizontally
    {
      get
      {
        return TimeSpanned;
      }
    }
    #endregion

    /// <summary>
    /// Base menu: the time-span toggle followed by the properties command; subclasses can override
    /// this to add entries.
    /// </summary>
    protected virtual void BuildContextMenu(ContextMenuStrip ms)
    {
      new EditShapeTimeSpannedCommand().AddTo(TimeLineView, ms);
      new EditPropertiesCommand().AddTo(TimeLineView, ms);
    }

    public virtual void Init1()
    {
      UpdateText();
    }

    public virtual void InitText()
    {
      Text = EditName;
    }

    public virtual bool OnValidateNewLabel(string label)
    {
      return true;
    }
    #endregion

    #region Drawing Event Handling

    /// <summary>
    /// The label is rebuilt on every paint so that the duration and conditions follow the current
    /// attributes. The node then works out whether it is the dragged node, a selected node being
    /// resized, or a row that must make room during a move.
    /// </summary>
    public void OnPaint(TimeLineViewPaintEventArgs lve)
    {
      UpdateText();

      _ = lve.Inner.Graphics;

      bool moveIsInProgress = mView.UserActivity == UserActivity.MovingShape;
      bool iAmTheMovingNode = moveIsInProgress && mView.MovingNode == this;
      bool iAmResizingRightEndNode =
        CanMoveHorizontally
        && mView.Selection.Contains(this)
        && (mView.UserActivity == UserActivity.ResizeShapeRight);
      bool iAmResizingLeftEndNode =
        CanMoveHorizontally
        && mView.Selection.Contains(this)
        && (mView.UserActivity == UserActivity.ResizeShapeLeft);

      // While the dragged node is locked, every preview flag is cleared, so all rows paint in
      // their laid-out positions.
      if (mView.MovingNode != null
        && mView.MovingNode.LockedInEditor)
      {
        iAmResizingLeftEndNode = iAmResizingRightEndNode = iAmTheMovingNode = moveIsInProgress = false;
      }

      // make sure we can undo any changes here
      Rectangle origInner = mInner;
      Rectangle origTextRect = mTextRect;
      Rectangle origImageBounds = mImageBounds;

      try
      {
        // All selected nodes get the same new right edge: the dragged node's right edge plus the
        // pointer delta, snapped to a tick. Example: right edge 400 with a +37 drag gives 437; if
        // the nearest tick is at 440, a selected bar ending at 300 grows by 140.
        if (iAmResizingRightEndNode)
        {
          Rectangle movingNodeInner = mView.MovingNode.Inner;
          int x = movingNodeInner.Right + mView.MovingPoint.X - mView.AnchorPoint.X;

          // A negative target skips the preview and falls through to the normal Draw below.
          if (x >= 0)
          {
            x = mView.TimeLineBar.GetNearestTick(x).Pixel;
            int deltaX = (x - mInner.Right);

            mInner.Width += deltaX;
            mTextRect.Width += deltaX;

            mMovingInner = mInner;
            Draw(lve, true);
            return;
          }
        }
        else if (iAmResizingLeftEndNode)
        {
          // Same as the right edge but for the left one: the left edge, text and image shift by
          // the delta while the width shrinks by it, so the right edge stays fixed.
          Rectangle movingNodeInner = mView.MovingNode.Inner;
          int x = movingNodeInner.Left + mView.MovingPoint.X - mView.AnchorPoint.X;

          if (x >= 0)
          {
            x = mView.TimeLineBar.GetNearestTick(x).Pixel;
            int deltaX = x - mInner.Left;

            mInner.X += deltaX;
            mInner.Width -= deltaX;
            mTextRect.X += deltaX;
            mTextRect.Width -= deltaX;
            mImageBounds.X += deltaX;

            mMovingInner = mInner;
            Draw(lve, true);
            return;
          }
        }
        else if (moveIsInProgress)
        {
          int nudgeX = 0;
          int nudgeY = 0;

          if (iAmTheMovingNode)
          {
            if (CanMoveHorizontally)
            {
              // The dragged bar's new left edge is kept at or above 0, snapped to a tick, then
              // pulled back so its right edge does not pass MaxX.
              int x = mInner.Left + mView.MovingPoint.X - mView.AnchorPoint.X;

              if (x < 0)
              {
                x = 0;
              }

              x = mView.TimeLineBar.GetNearestTick(x).Pixel;
              nudgeX = x - mInner.Left;

              int nudgedRight = mInner.Right + nudgeX;
              if (nudgedRight > mView.MaxX)
              {
                nudgeX -= (nudgedRight - mView.MaxX);
              }
            }

            // Snaps the bar to the row under the pointer. Example: RowHeight 24 with the pointer
            // in row 3 gives y = 3*24+1 = 73.
            int y = mView.GetRowIndex(mView.MovingPoint.Y) * TimeLineView.RowHeight + InnerMargin;

            if (y >= 0)
            {
              nudgeY = y - mInner.Top;
            }
          }
          else
          {
            // Rows between the dragged node's old and new position shift one row toward its old
            // slot to open a gap. Subtracting the negative scroll offset puts the pointer in the
            // same coordinates as Bounds.
            if (mView.MovingNode.NodeIndex < NodeIndex
              && mView.MovingPoint.Y - mView.AutoScrollPosition.Y >= Bounds.Top)
            {
              nudgeY = -TimeLineView.RowHeight;
            }
            else if (mView.MovingNode.NodeIndex > NodeIndex
              && mView.MovingPoint.Y - mView.AutoScrollPosition.Y < Bounds.Bottom)
            {
              nudgeY = TimeLineView.RowHeight;
            }
          }

          mInner.X += nudgeX;
          mInner.Y += nudgeY;
          mTextRect.X += nudgeX;
          mTextRect.Y += nudgeY;
          mImageBounds.X += nudgeX;
          mImageBounds.Y += nudgeY;

          mMovingInner = mInner;
          Draw(lve, true);
          return;
        }

        Draw(lve, false);
      }
      finally
      {
        // Restoring here keeps the hit tests and the next paint working from the laid-out
        // rectangles, even if Draw throws.
        mImageBounds = origImageBounds;
        mTextRect = origTextRect;
        mInner = origInner;
      }
    }

    #endregion

    #region Virtual Drawing Methods

    /// <summary>
    /// Colour precedence: the dragged preview comes first, then the stationary copy of the dragged
    /// node (allowMove false), then hover, with selection as the base underneath.
    /// </summary>
    public virtual void Draw(TimeLineViewPaintEventArgs lve, bool allowMove)
    {
      DrawContext context = new DrawContext(lve.Inner);
      Color fgColor = Color.Black;
      FontStyle weight = FontStyle.Regular;

      Color leftHandleColor = Color.DarkGray;
      Color rightHandleColor = Color.DarkGray;
      Color bgColor = Color.FromArgb(235, 245, 255);

      bool isSelected = mView.Selection.Contains(this);
      bool isTrackingHotNode = (mView.HotNode == this || mView.HotNodeType == TypeLabel);
      bool isMovingNode = (mView.MovingNode == this) && allowMove;
      bool isStationaryMovingNode = (mView.MovingNode == this) && (!allowMove);

      if (isSelected)
      {
        _ = mSelectedImage;
        bgColor = TimeLineView.SelectedColor;
        weight = FontStyle.Bold;
      }

      if (isMovingNode)
      {
        bgColor = Color.FromArgb(133, 194, 255);
        weight = FontStyle.Bold;
        fgColor = Color.White;

        // During a move both handles are highlighted; during a resize only the edge being dragged
        // is.
        if (mView.UserActivity == UserActivity.MovingShape
          || mView.UserActivity == UserActivity.ResizeShapeLeft)
        {
          leftHandleColor = Color.DodgerBlue;
        }

        if (mView.UserActivity == UserActivity.MovingShape
          || mView.UserActivity == UserActivity.ResizeShapeRight)
        {
          rightHandleColor = Color.DodgerBlue;
        }
      }
      else if (isStationaryMovingNode)
      {
        fgColor = Color.Gray;
        bgColor = Color.LightGray;
        leftHandleColor = Color.LightGray;
        rightHandleColor = Color.LightGray;
      }
      else if (isTrackingHotNode)
      {
        bgColor = TimeLineView.HotColor;
        weight = FontStyle.Bold;
        fgColor = Color.White;

        if (mLeftHandleIsHot && TimeSpanned)
        {
          leftHandleColor = Color.DodgerBlue;
        }

        if (mRightHandleIsHot && TimeSpanned)
        {
          rightHandleColor = Color.DodgerBlue;
        }
      }

      // Zero-width bars get no fill. The condition hatch replaces the solid fill only for rows
      // that are not selected, dragged or hovered, and only when the paint arguments ask for it.
      if (mInner.Width > 0)
      {
        bool didDrawConditionIndicatorBackground = false;

        if (lve.DrawConditionIndicators && (!isSelected) && (!isMovingNode) && (!isTrackingHotNode))
        {
          StringList conditions = mShape.GetConditions();

          if (conditions != null && conditions.Count > 0)
          {
            List<Color> colorList = mView.Movie.GetConditionTagBackgroundColors(conditions);
            GraphicsHelper.FillListRect(context, colorList, mInner, FillListMethod.Horizontal2DHatch);

            didDrawConditionIndicatorBackground = true;
          }
        }

        if (!didDrawConditionIndicatorBackground)
        {
          using (Brush b = new SolidBrush(bgColor))
          {
            context.FillRectangle(b, mInner);
          }
        }
      }

      if (mImage != null)
      {
        GraphicsHelper.DrawTransparentImage(context, mImage, mImageBounds.X, mImageBounds.Y);
      }

      using (Brush b = new SolidBrush(fgColor))
      {
        using (Font f = new Font(mView.Font, weight))
        {
          using (StringFormat stringFormat = (StringFormat)StringFormat.GenericDefault.Clone())
          {
            // NoWrap keeps the label on one line inside mTextRect.
            stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
            context.DrawString(mText, f, b, mTextRect, stringFormat);
          }
        }
      }

      {
        Rectangle rect = mInner;
        // DrawRectangle covers width+1 pixels, so shrinking by one keeps the outline inside
        // mInner.
        rect.Width--;
        context.DrawRectangle(Pens.DarkGray, rect);

        // Edge strips are 3 px wide and drawn inside the bar; they are omitted for the stationary
        // copy and for untimed bars.
        if (!isStationaryMovingNode && TimeSpanned)
        {
          int handleWidth = 3;
          using (Brush b = new SolidBrush(leftHandleColor))
          {
            context.FillRectangle(b, new Rectangle(mInner.Left, mInner.Top, handleWidth, mInner.Height));
          }
          using (Brush b = new SolidBrush(rightHandleColor))
          {
            context.FillRectangle(b, new Rectangle(mInner.Right - handleWidth, mInner.Top, handleWidth, mInner.Height));
          }
        }
      }
    }

    /// <summary>
    /// Replaces the list's colours in place with darker versions computed through HLS.
    /// </summary>
    private void Darken(List<Color> colorList, float percent)
    {
      List<Color> newColorList = new List<Color>(colorList.Count);

      foreach (Color c in colorList)
      {
        HLSColor hls = new HLSColor(c);
        hls.Darker(percent);

        newColorList.Add(hls.ToColor());
      }

      colorList.Clear();
      colorList.AddRange(newColorList);
    }

    internal void DrawButtons(Graphics g)
    {
      int e = 2;

      Color? hlColor = null;

      // A 65x22 strip behind the buttons shows the hover colour first, otherwise the selection
      // colour, and nothing for a plain row.
      if (mView.HotNode == this || mView.HotNodeType == TypeLabel)
      {
        hlColor = TimeLineView.HotColor;
      }
      else if (mView.Selection.Contains(this))
      {
        hlColor = TimeLineView.SelectedColor;
      }

      if (hlColor != null)
      {
        int y = 22;
        int top = y + Bounds.Y + TimeLineView.AutoScrollPosition.Y;
        int w = 65;
        int h = 22;

        using (Brush hlBrush = new SolidBrush((Color)hlColor))
        {
          g.FillRectangle(hlBrush, new Rectangle(0, top, w, h));
        }
      }

      // Hover takes precedence over state; an unlocked shape shows the faded lock image.
      Image lockImage = mLockButtonIsHot ? HoverLockButtonImage : (LockedInEditor ? ActiveLockButtonImage : InactiveLockButtonImage);
      Point lpt = LockBounds.Location;
      lpt.Offset(e, e);

      g.DrawImage(lockImage, new Rectangle(lpt, lockImage.Size));

      // The eye shows its full image while the shape is visible and the faded one while it is
      // hidden.
      Image eyeImage = mEyeButtonIsHot ? HoverEyeButtonImage : (HiddenInEditor ? InactiveEyeButtonImage : ActiveEyeButtonImage);
      Point ept = EyeBounds.Location;
      ept.Offset(e, e);

      g.DrawImage(eyeImage, new Rectangle(ept, eyeImage.Size));

      // The shape icon is inset 2 px from the left and 3 px from the top, and drawn at its own
      // size.
      int y2 = 3;

      if (Image != null)
      {
        Point bpt = ShapeButtonBounds.Location;
        bpt.Offset(e, y2);
        g.DrawImage(Image, bpt);
      }
    }

    public Image Image
    {
      get
      {
        return mImage;
      }

      set
      {
        mImage = value;
      }
    }

    public Image SelectedImage
    {
      get
      {
        return mSelectedImage;
      }

      set
      {
        mSelectedImage = value;
      }
    }

    /// <summary>
    /// The inactive variant is the active image at 20% opacity. It calls the active getter while
    /// holding the same lock; C# locks are re-entrant, so this does not deadlock.
    /// </summary>
    public static Image InactiveLockButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smInactiveLockButtonImage == null)
          {
            smInactiveLockButtonImage = CreateAlphaImage(ActiveLockButtonImage, 0.2f);
          }
        }

        return smInactiveLockButtonImage;
      }
    }

    public static Image ActiveLockButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smActiveLockButtonImage == null)
          {
            Url url = new Url("resources:Images/MimicTimeLine/activelock.png");
            smActiveLockButtonImage = ExternalImageManager.Shared.GetImage(url);
          }
        }

        return smActiveLockButtonImage;
      }
    }

    /// <summary>
    /// The hover variant is the active image at 75% opacity.
    /// </summary>
    public static Image HoverLockButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smHoverLockButtonImage == null)
          {
            smHoverLockButtonImage = CreateAlphaImage(ActiveLockButtonImage, 0.75f);
          }
        }

        return smHoverLockButtonImage;
      }
    }

    public static Image PartialLockButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smPartialLockButtonImage == null)
          {
            Url url = new Url("resources:Images/MimicTimeLine/halflock.png");
            smPartialLockButtonImage = ExternalImageManager.Shared.GetImage(url);
          }
        }

        return smPartialLockButtonImage;
      }
    }

    public static Image InactiveEyeButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smInactiveEyeButtonImage == null)
          {
            smInactiveEyeButtonImage = CreateAlphaImage(ActiveEyeButtonImage, 0.2f);
          }
        }

        return smInactiveEyeButtonImage;
      }
    }

    public static Image ActiveEyeButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smActiveEyeButtonImage == null)
          {
            Url url = new Url("resources:Images/MimicTimeLine/activeeye.png");
            smActiveEyeButtonImage = ExternalImageManager.Shared.GetImage(url);
          }
        }

        return smActiveEyeButtonImage;
      }
    }

    public static Image HoverEyeButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smHoverEyeButtonImage == null)
          {
            smHoverEyeButtonImage = CreateAlphaImage(ActiveEyeButtonImage, 0.75f);
          }
        }

        return smHoverEyeButtonImage;
      }
    }

    public static Image PartialEyeButtonImage
    {
      get
      {
        lock (smImageLock)
        {
          if (smPartialEyeButtonImage == null)
          {
            Url url = new Url("resources:Images/MimicTimeLine/halfeye.png");
            smPartialEyeButtonImage = ExternalImageManager.Shared.GetImage(url);
          }
        }

        return smPartialEyeButtonImage;
      }
    }

    /// <summary>
    /// Per-node images come from the application's shared image manager, not from the static cache.
    /// </summary>
    public void SetImage(Url url)
    {
      Image = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
    }

    public void SetSelectedImage(Url url)
    {
      SelectedImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
    }

    /// <summary>
    /// An identity ColorMatrix with Matrix33 set scales only the alpha channel: alpha 0.2 turns an
    /// opaque pixel (255) into 51. The caller owns the returned bitmap; it is disposed only if
    /// drawing fails.
    /// </summary>
    private static Image CreateAlphaImage(Image original, float alpha)
    {
      ColorMatrix cm = new ColorMatrix
      {
        Matrix33 = alpha
      };

      using (ImageAttributes ia = new ImageAttributes())
      {
        ia.SetColorMatrix(cm);

        Image newImage = new Bitmap(original.Width, original.Height);

        try
        {
          using (Graphics g = Graphics.FromImage(newImage))
          {
            g.DrawImage(
              original,
              new Rectangle(Point.Empty, original.Size),
              0,
              0,
              original.Width,
              original.Height,
              GraphicsUnit.Pixel,
              ia
              );
          }

          return newImage;
        }
        catch
        {
          newImage.Dispose();
          throw;
        }
      }
    }
    #endregion

    public void SetCursor(Point p)
    {
      // For a locked node the cursor stays default, and the handle hover state is not updated.
      if (LockedInEditor)
      {
        mView.Cursor = Cursors.Default;
      }
      else
      {
        // Handles exist only after OnLayout for time-spanned nodes, so other nodes go straight to
        // the hand cursors.
        if (mLeftHandle.Contains(p))
        {
          mView.Cursor = Cursors.SizeWE;
        }
        else if (mRightHandle.Contains(p))
        {
          mView.Cursor = Cursors.SizeWE;
        }
        else if (mView.DraggingShape)
        {
          mView.Cursor = CaptureEditorCursors.HandGrabCursor;
        }
        else
        {
          mView.Cursor = CaptureEditorCursors.HandCursor;
        }

        SetHandleState(p);
      }
    }

    public void SetHandleState(Point p)
    {
      // Each flag toggles and repaints the row only when the pointer crosses that handle's
      // boundary.
      if (mLeftHandleIsHot != mLeftHandle.Contains(p))
      {
        mLeftHandleIsHot = !mLeftHandleIsHot;
        Invalidate();
      }

      if (mRightHandleIsHot != mRightHandle.Contains(p))
      {
        mRightHandleIsHot = !mRightHandleIsHot;
        Invalidate();
      }
    }

    /// <summary>
    /// Resets both handle flags without repainting; the caller must invalidate if the highlight is
    /// showing.
    /// </summary>
    public void ClearHandleState()
    {
      mLeftHandleIsHot = false;
      mRightHandleIsHot = false;
    }

    #region Commands

    /// <summary>
    /// Reports every command as not handled.
    /// </summary>
    public bool OnCommand(CommandContext cc)
    {
      return false;
    }
    #endregion

    #region IPropertyHolder

    public virtual void SetProperty(PropertyPath path, object value)
    {
      mShape.SetProperty(path, value);

      // special case for "zIndex" attribute
      if (path.Last == "zIndex")
      {
        TimeLineView.MimicTimeLineEditor.Movie.ShapesChangeCount++;
        TimeLineView.MimicTimeLineEditor.Movie.Editor.Modified++;

        // just don't reload anything
      }
      else
      {
        Init1();
        InitText();
        Invalidate();
        TimeLineView.PerformLayout();
      }
    }

    public virtual object TryGetProperty(PropertyPath path, object defaultValue)
    {
      return mShape.TryGetProperty(path, defaultValue);
    }
    #endregion

    /// <summary>
    /// Looks up the "attribute/&lt;name&gt;" path on the shape, returning null when it is absent.
    /// </summary>
    public object LookupAttribute(string prop)
    {
      PropertyPath path = new PropertyPath("attribute", prop);
      return TryGetProperty(path, null);
    }
  }
}
