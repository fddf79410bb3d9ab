/*
 * Represents one frame file as a tile in a FrameListView and paints it: a gradient rounded box, a
 * caption with optional condition indicators, and a thumbnail of the frame that is rendered once
 * into a cached bitmap. The view assigns Bounds, NodeIndex and the view reference. ChildIndex,
 * NextNode and PrevNode search the view's Nodes list on every call, so they need the node
 * attached. The cut and dragged status handlers set flags that grey out the tile and invalidate
 * it. Virtual Can properties, property-holder members and Init hooks give defaults that subclasses
 * override and that Selection combines across nodes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieExplorerKit
{
	public class FrameNode : IPropertyHolder, IComparable
	{
		/// <summary>
		/// Whole tile rectangle in view coordinates, assigned from outside; painting, EnsureVisible
		/// and Invalidate all work from it.
		/// </summary>
		private Rectangle mBounds;
		/// <summary>
		/// Thumbnail area recorded by each OnPaint; InvalidateImage repaints this last painted
		/// area, which stays empty until the first paint.
		/// </summary>
		private Rectangle mImageBounds;
		private int mColIndex;
		private ContextMenuStrip mContextMenuStrip;
		private FrameListView mView;
		/// <summary>
		/// Assigned from outside and never looked up, so it is only as current as its last
		/// assignment; Selection.AddUpTo uses it as a position in the view's Nodes list.
		/// </summary>
		private int mNodeIndex;
		/// <summary>
		/// The cut and dragged flags switch painting to grey colours and take priority over the
		/// selected look.
		/// </summary>
		private bool mCut=false;
		private bool mDragged=false;
		private bool mDrop=false;
		private Object mTag;
		private String mText;
		private IUrl mUrl;
		private MimicFrameFile mSource;
		protected Image mImage;
		protected Image mSelectedImage;

		public FrameNode()
		{
		}

		public Rectangle Bounds
		{
			get { return mBounds; }
			set { mBounds = value; }
		}

		/// <summary>
		/// Linear search of the view's Nodes on each call, so the position always reflects the
		/// current list order.
		/// </summary>
		public int ChildIndex
		{
			get
			{
				return mView.Nodes.IndexOf(this);
			}
		}

		public int ColIndex
		{
			get { return mColIndex; }
			set { mColIndex = value; }
		}

		public ContextMenuStrip ContextMenuStrip
		{
			get { return mContextMenuStrip; }
			set { mContextMenuStrip = value; }
		}

		public FrameListView FrameListView
		{
			get { return mView; }
			set { mView = value ;}
		}

		public void EnsureVisible()
		{
			FrameListView.ScrollToVisible(mBounds);
		}

		/// <summary>
		/// Gap in pixels between Bounds and the painted box on every side.
		/// </summary>
		public static int InnerMargin
		{
			get { return 10; }
		}

		public void Invalidate()
		{
			FrameListView.InvalidateNode(Bounds);
		}

		/// <summary>
		/// Repaints a strip ArrowLength wide at the right edge inside Bounds, at full height.
		/// Example: Bounds.X 100, width 200, ArrowLength 20 gives a strip from X 280 to 300.
		/// </summary>
		public void InvalidateAfter()
		{
			Rectangle r = new Rectangle();
			r.X = Bounds.Right - FrameListView.ArrowLength;
			r.Y = Bounds.Y;
			r.Width = FrameListView.ArrowLength;
			r.Height = Bounds.Height;
			FrameListView.InvalidateNode(r);
		}
		/// <summary>
		/// Repaints a strip ArrowLength wide just left of Bounds, outside it. Example: Bounds.X 100
		/// and ArrowLength 20 give a strip from X 80 to 100.
		/// </summary>
		public void InvalidateBefore()
		{
			Rectangle r = new Rectangle();
			r.X = Bounds.X - FrameListView.ArrowLength;
			r.Y = Bounds.Y;
			r.Width = FrameListView.ArrowLength;
			r.Height = Bounds.Height;
			FrameListView.InvalidateNode(r);
		}
		public void InvalidateImage()
		{
			FrameListView.Invalidate(mImageBounds);
		}
		/// <summary>
		/// Compares by reference across the whole selection, so an Equals override on a node would
		/// not affect the result.
		/// </summary>
		public bool IsInside(Selection sel)
		{
			foreach (FrameNode node in sel) {
				if ((object)this == (object)node) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when this node is the last one in the view's list.
		/// </summary>
		public FrameNode NextNode
		{
			get
			{
				int ix = ChildIndex;
				int cnt = mView.Nodes.Count;
				if (ix == cnt - 1) return null;
				return mView.Nodes[ix + 1];
			}
		}

		public int NodeIndex
		{
			get { return mNodeIndex; }
			set { mNodeIndex = value; }
		}

		/// <summary>
		/// Returns null when this node is the first one in the view's list.
		/// </summary>
		public FrameNode PrevNode
		{
			get
			{
				int ix = ChildIndex;
				if (ix == 0) return null;
				return mView.Nodes[ix - 1];
			}
		}

		public void Remove()
		{
			FrameListView.Nodes.Remove(this);
		}

		public MimicFrameFile Source
		{
			get { return mSource; }
			set { mSource = value; }
		}

		public Object Tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		public String Text
		{
			get { return mText; }
			set { mText = value; }
		}

		public IUrl Url
		{
			get { return mUrl; }
			set { mUrl = value; }
		}

		/// <summary>
		/// Does nothing until the node belongs to a view; after that it runs Init1 and then
		/// InitText, the two hooks subclasses override.
		/// </summary>
		public void Init()
		{
			if (mView == null) return;
			Init1();
			InitText();
		}

		/// <summary>
		/// The menu is built once and cached; after ReinitContextMenu clears the cache, the next
		/// call builds it again through BuildContextMenu.
		/// </summary>
		protected void InitContextMenu()
		{
			if (mContextMenuStrip == null)
			{
				ContextMenuStrip ms = Command.NewContextMenuStrip(FrameListView);
				mContextMenuStrip = ms;
				BuildContextMenu(ms);
			}
			ContextMenuStrip = mContextMenuStrip;
		}
		protected void ReinitContextMenu()
		{
			mContextMenuStrip = null;
		}

		#region IComparable Members

		/// <summary>
		/// Orders nodes by their current position in the view, which lets
		/// Selection.SortOnChildIndex sort into view order. A null argument gives -1, so this node
		/// sorts before it; a non-FrameNode argument throws.
		/// </summary>
		public int CompareTo(object other)
		{
			if (other == null)
			{
				return -1;
			}
			else if (other is FrameNode)
			{
				return ChildIndex.CompareTo((other as FrameNode).ChildIndex);
			}
			else
			{
				throw new ArgumentException("(Equals) object is not a FrameNode");
			}
		}

		#endregion


		#region Rendering

		private void DrawArrow (FrameListViewPaintEventArgs lve, int x1, int y1, int x2, int y2)
		{
			if (!FrameListView.EnableArrow) {
				return;
			}
			Graphics graphics = lve.Inner.Graphics;
			Color lineColour = Color.DarkGray;
			if (mCut || mDragged) {
				lineColour = Color.LightGray;
			}
			using (Pen drawPen = new Pen(lineColour, 3))
			{
				AdjustableArrowCap arrowCap = new AdjustableArrowCap(3f, 3f, false);
				drawPen.CustomEndCap = arrowCap;
				graphics.DrawLine(drawPen, x1, y1, x2, y2);
			}
		}

		private void DrawDropImage(FrameListViewPaintEventArgs lve, int x1, int y1, int x2, int y2)
		{
			Graphics g = lve.Inner.Graphics;
			Color lineColour = Color.DarkGray;
			Image image = FrameListView.DropNodeImage;
			if (FrameListView.AltHotState) {
				image = FrameListView.DropNodeAltImage;
			}
			using (System.Drawing.Imaging.ImageAttributes wrapMode =
				new System.Drawing.Imaging.ImageAttributes())
			{
				wrapMode.SetColorKey(Color.Lime, Color.Lime);
				int imageX = x1 + ((x2 - x1) / 2) - (image.Width / 2);
				int imageY = y1 - (image.Height / 2);
				Rectangle imageRect =
				new Rectangle(imageX, imageY, image.Width, image.Height);
				g.DrawImage(
				image, imageRect, 0, 0, image.Width, image.Height,
				GraphicsUnit.Pixel, wrapMode);
			}
		}

		/// <summary>
		/// Picks colours first: cut or dragged gives grey, otherwise selected gives the selected
		/// gradient, and hot overrides both. Then it lays out the box, caption and thumbnail.
		/// Example: Bounds 200x150 with margin 10 gives a 180x130 box; a font height of 13 leaves a
		/// 180x117 image area, which shrinks to a 160x97 thumbnail.
		/// </summary>
		public virtual void OnPaint(FrameListViewPaintEventArgs lve)
		{
			DrawContext dc = new DrawContext(lve.Inner);
			Font font = FrameListView.Font;
			bool selected = mView.Selection.Contains(this);
			bool hot = mView.HotNode == this;
			ProfessionalColorTable pct = ApplicationResources.Shared.ColorTable;
			Color swatch1 = pct.ToolStripGradientBegin;
			Color swatch2 = pct.ToolStripGradientEnd;
			if (mCut || mDragged) {
				swatch1 = Color.Gray;
				swatch2 = Color.LightGray;
				if (mCut)
				{
					Image image = FrameListView.CutNodeImage;
					if (FrameListView.AltHotState &&
					FrameListView.CutNodeAltImage != null) {
						image = FrameListView.CutNodeAltImage;
					}
				}
				else if (mDragged)
				{
					Image image = FrameListView.DraggedNodeImage;
					if (FrameListView.AltHotState &&
					FrameListView.DraggedNodeAltImage != null) {
						image = FrameListView.DraggedNodeAltImage;
					}
				}
			}
			else if (selected)
			{
				Image image = mSelectedImage;
				swatch1 = pct.ButtonSelectedGradientBegin;
				swatch2 = pct.ButtonSelectedGradientEnd;
			}

			if (hot)
			{
				swatch1 = pct.ButtonPressedGradientBegin;
				swatch2 = pct.ButtonPressedGradientEnd;
			}


			int margin = InnerMargin;

			Rectangle innerFrame = Bounds;
			innerFrame.Inflate(-margin, -margin);

			// The arrow space comes off the right of the box so the tile leaves room for the
			// arrow.
			if (FrameListView.EnableArrow) {
				innerFrame.Width -= FrameListView.ArrowLength;
			}
			Rectangle textLocation = innerFrame;
			textLocation.Height = FrameListView.Font.Height;
			Rectangle imageLocation = innerFrame;
			imageLocation.Y += textLocation.Height;
			imageLocation.Height -= textLocation.Height;

			// An unnamed frame shows its one-based index; FrameIndex 0 shows "1".
			String text = mSource.Name;
			if (String.IsNullOrEmpty(text)) {
				text = (mSource.FrameIndex + 1).ToString();
			}
			// level all the  edges into rounded edges.

			LinearGradientMode gradMode = LinearGradientMode.BackwardDiagonal;
			using (Brush b = new LinearGradientBrush(innerFrame, swatch1, swatch2, gradMode))
			{
				GraphicsHelper.FillRoundRect(dc, b, innerFrame, 4);
			}

			// Stock pens must not be disposed, so only the pen made for the selected state goes
			// into the using block; a using block over null does nothing.
			Pen p = null;
			Pen disposablePen = null;
			if (mCut || mDragged) {
				p = Pens.LightGray;
			} else if (selected)
			{
				disposablePen = new Pen(Color.Black, 2);
				p = disposablePen;
			} else {
				p = Pens.DarkGray;
			}

			using (disposablePen)
			{
				GraphicsHelper.DrawRoundRect(dc, p, innerFrame, 4);
			}

			Rectangle frameImageBounds = imageLocation;
			Size imageMargin = new Size(10, 10);
			frameImageBounds.Inflate(-imageMargin.Width, -imageMargin.Height);
			// The thumbnail is kept at least 1x1 because a Bitmap can't be created with a zero
			// size when the tile is very small.
			if (frameImageBounds.Height < 1) {
				frameImageBounds.Height = 1;
			}
			if (frameImageBounds.Width < 1) {
				frameImageBounds.Width = 1;
			}

			mImageBounds = frameImageBounds;

			// The frame is rendered only on the first paint, at that paint's thumbnail size, and
			// reused after that. FlushCachedBitmap has to be called for a new size or changed
			// frame content to appear.
			if (mCachedFrameImage == null)
			{
				mCachedFrameImage = new Bitmap(mImageBounds.Width, mImageBounds.Height);
				using (Graphics g = Graphics.FromImage(mCachedFrameImage))
				{
					DrawContext dc1 = new DrawContext(g);
					Source.Draw(dc1, new Rectangle(0, 0, mImageBounds.Width, mImageBounds.Height));
				}
			}

			dc.DrawImage(mCachedFrameImage, mImageBounds.Location );

			dc.DrawRectangle(Pens.Gray, frameImageBounds);

			Color foreColor = mView.ForeColor;
			if (mCut || mDragged) {
				foreColor = Color.Gray;
			}

			// The caption area is inset 10 pixels on each side and made 10 pixels taller than one
			// font line.
			Rectangle padded = textLocation;
			padded.X += 10;
			padded.Width -= 20;
			padded.Height += 10;

			Rectangle filled = padded;

			// Indicators are drawn only when the frame belongs to a movie and the paint arguments
			// allow them. The caption then moves right by the image width plus 5; a 16-pixel image
			// shifts it 21 pixels.
			if (mSource.Movie != null && lve.DrawConditionIndicators)
			{
				StringList sl = mSource.GetConditions();
				if (sl != null && sl.Count > 0)
				{
					Image img = GraphicsHelper.GetIndicatorImage(sl, mSource.Movie, false);

					if (img != null)
					{
						dc.DrawImage(img, padded.X, padded.Y+5);

						int inc = img.Width + 5;
						filled.X += inc;
						filled.Width -= inc;
					}
				}
			}

			using (Brush brush = new SolidBrush(foreColor))
			{
				using (StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic))
				{
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Center;
					dc.DrawString(text, FrameListView.Font, brush, filled, stringFormat);
				}
			}
		}

		/// <summary>
		/// Owned by this node; FlushCachedBitmap disposes it and clears the field so the next paint
		/// renders it again.
		/// </summary>
		private Image mCachedFrameImage;

		public void FlushCachedBitmap()
		{
			if (mCachedFrameImage != null)
			{
				mCachedFrameImage.Dispose();
				mCachedFrameImage = null;
			}
		}
		#endregion

		#region Public overridables

		/// <summary>
		/// Uses the runtime type name, so each subclass gets its own clipboard format.
		/// </summary>
		public virtual String ClipboardFormat
		{
			get { return this.GetType().ToString(); }
		}
		public virtual String DragFileClipboardFormat
		{
			get { return "url"; }
		}
		public virtual String DropFileClipboardFormat
		{
			get { return "url"; }
		}
		public virtual String EditName
		{
			get { return Text; }
			set { Text = value; }
		}
		public virtual String LinkAttributePath
		{
			get { return "attribute/href"; }
		}

		#endregion

		#region CanX overridables

		/// <summary>
		/// Each Can property defaults to true; Selection.Compute allows an action only if every
		/// selected node allows it.
		/// </summary>
		public virtual bool CanCopy
		{
			get { return true; }
		}
		public virtual bool CanCut
		{
			get { return true; }
		}
		public virtual bool CanDelete
		{
			get { return true; }
		}
		public virtual bool CanEditLabel
		{
			get { return true; }
		}
		public virtual bool CanExpandCollapse
		{
			get { return true; }
		}
		public virtual bool CanPasteAfter
		{
			get { return true; }
		}
		public virtual bool CanPasteBefore
		{
			get { return true; }
		}
		public virtual bool CanRunProperties
		{
			get { return true; }
		}

		#endregion

		#region Internal overridables

		protected virtual void BuildContextMenu(ContextMenuStrip ms)
		{
			new EditPropertiesCommand().AddTo(FrameListView, ms);
		}

		public virtual void Init1()
		{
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

		#region IPropertyHolder members

		/// <summary>
		/// The base node holds no properties, so setting any path throws; subclasses that hold
		/// properties override this.
		/// </summary>
		public virtual void SetProperty(PropertyPath path, Object value)
		{
			throw new ArgumentException("Not a property of node: " + path.ToString());
		}

		/// <summary>
		/// Returning the default for every path means Selection.TryGetProperty, which passes null,
		/// sees null from base nodes.
		/// </summary>
		public virtual Object TryGetProperty(PropertyPath path, Object defaultValue)
		{
			return defaultValue;
		}


		#endregion

		#region Events

		/// <summary>
		/// Only cut nodes repaint, and only their thumbnail area, on each timer tick.
		/// </summary>
		public virtual void OnCutNodeTimerChange()
		{
			if (mCut)
			{
				InvalidateImage();
			}
		}
		/// <summary>
		/// The cut state changes the whole tile, so the whole tile is repainted.
		/// </summary>
		public virtual void OnGotCutNodeStatus()
		{
			mCut = true;
			Invalidate();
		}
		public virtual void OnGotDraggedNodeStatus()
		{
			mDragged = true;
			Invalidate();
		}
		public virtual void OnGotDropNodeStatus()
		{
			mDrop = true;
			InvalidateImage();
		}
		/// <summary>
		/// The flag is cleared even when the node has left its view; only the repaint is skipped
		/// then.
		/// </summary>
		public virtual void OnLostCutNodeStatus()
		{
			mCut = false;
			if (FrameListView == null) return;
			Invalidate();
		}
		public virtual void OnLostDraggedNodeStatus()
		{
			mDragged = false;
			if (FrameListView == null) return;
			Invalidate();
		}
		public virtual void OnLostDropNodeStatus()
		{
			mDrop = false;
			if (FrameListView == null) return;
			Invalidate();
		}

		#endregion

		public Image Image
		{
			get { return mImage; }
			set { mImage = value; }
		}

		public Image SelectedImage
		{
			get { return mSelectedImage; }
			set { mSelectedImage = value; }
		}
		/// <summary>
		/// Both image setters load through the shared external image manager, keyed by the url.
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
		/// Returns false for every command.
		/// </summary>
		public bool OnCommand(CommandContext cc)
		{
			return false;
		}
	}
}
