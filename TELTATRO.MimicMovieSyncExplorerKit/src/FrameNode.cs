using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieSyncExplorerKit
{
	/// <summary>
	/// Responsible for the behavior of a Node in the ListView of MimicMovieSyncExplorer
	/// </summary>
	public class FrameNode : IPropertyHolder, IComparable
	{
		protected Image mImage;
		protected Image mSelectedImage;
		Rectangle mBounds;
		Rectangle mImageBounds;

		Size mSize;
		int mColIndex;

		ContextMenuStrip mContextMenuStrip;
		bool mCut;
		bool mDragged;
		bool mDrop;

		int mNodeIndex;

		/// <summary>
		/// This node's source (MimicProject.)MimicFrameFile.
		/// </summary>
		MimicFrameFile mSource;

		/// <summary>
		/// Stores user data for this node.
		/// </summary>
		Object mTag;

		/// <summary>
		/// The string this node displays when its name is shown as text.
		/// </summary>
		string mText;
		IUrl mUrl;
		FrameListView mView;
		private Image mCachedFrameImage;
		private int mShapeCollectionChangeCount;
		private int mShapesChangeCount;

		public bool OnCommand(CommandContext cc)
		{
			return false;
		}

		public virtual string ClipboardFormat
		{
			get
			{
				return this.GetType().ToString();
			}
		}

		public virtual string DragFileClipboardFormat
		{
			get { return "url"; }

		}

		public virtual string DropFileClipboardFormat
		{
			get { return "url"; }
		}

		public virtual string EditName
		{
			get { return Text; }
			set { Text = value; }
		}

		public virtual string LinkAttributePath
		{
			get { return "attribute/href"; }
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

		public virtual bool CanRunProperties
		{
			get
			{
				return true;
			}
		}

		protected virtual void BuildContextMenu(ContextMenuStrip ms)
		{
			Command c = new EditPropertiesCommand();
			c.AddTo(mView, ms);
		}



		/// <summary>
		/// Initializes the properties of a node.
		/// </summary>
		public virtual void Init1()
		{
		}

		/// <summary>
		/// Initializes Text property
		/// </summary>
		public virtual void InitText()
		{
			Text = EditName;
		}

		public virtual bool OnValidateNewLabel(string label)
		{
			return true;
		}

		/// <summary>
		/// Disposes the cached frame image, which forces it to be redrawn.
		/// </summary>
		public void FlushCachedBitmap()
		{
			if (mCachedFrameImage != null)
			{
				mCachedFrameImage.Dispose();
				mCachedFrameImage = null;
			}
		}

		public virtual void OnPaint(FrameListViewPaintEventArgs lve)
		{
			var dc = new DrawContext(lve.Inner);

			var font = mView.Font;

			var selected = mView.Selection.Contains(this);
			var hot = mView.HotNode == this;
			var ct = ApplicationResources.Shared.ColorTable;

			Color gb = ct.ToolStripGradientBegin;
			Color ge = ct.ToolStripGradientEnd;

			// Cut or dragged nodes are drawn greyed, and the hot state below overrides every other
			// gradient.
			if (mCut || mDragged)
			{
				gb = Color.Gray;
				ge = Color.LightGray;
				if (mCut)
				{
					var img = mView.CutNodeImage;
					if (mView.AltHotState && mView.CutNodeAltImage != null)
						img = mView.CutNodeAltImage;
				}
				else if (mDragged)
				{
					var img = mView.DraggedNodeImage;
					if (mView.AltHotState && mView.DraggedNodeAltImage != null)
						img = mView.DraggedNodeAltImage;
				}
			}
			else if (selected)
			{
				var img = mSelectedImage;
				gb = ct.ButtonSelectedGradientBegin;
				ge = ct.ButtonSelectedGradientEnd;
			}

			if (hot)
			{
				gb = ct.ButtonPressedGradientBegin;
				ge = ct.ButtonPressedGradientEnd;
			}

			int m = InnerMargin;
			Rectangle r = Bounds;
			r.Inflate(-m, -m);

			// With a bounds smaller than twice the margin, the inflated rectangle goes negative
			// and nothing is drawn.
			if (r.Width < 0 || r.Height < 0) // Can happen with missing rendering data.
				return;

			Rectangle lb = r;
			lb.Height = FrameListView.Font.Height;

			// The frame area comes from Size, not Bounds, and sits below a label strip one font
			// height tall.
			var frameBounds = new Rectangle(r.X, r.Y, Size.Width - 2 * m, Size.Height - 2 * m);
			frameBounds.Y += lb.Height;
			frameBounds.Height -= lb.Height;

			var label = mSource.Name;
			// An unnamed frame is labelled with its 1-based position among the movie's normal
			// frames, for example "3" for index 2; a frame not in that list shows "0".
			if (string.IsNullOrEmpty(label))
				label = (mSource.Movie.NormalFrames.IndexOf(mSource) + 1).ToString();								

			// Node background.
			// The brush is disposed in finally so a drawing failure does not leak a GDI object.
			Brush b = new LinearGradientBrush(r, gb, ge, LinearGradientMode.BackwardDiagonal);
			try
			{
				GraphicsHelper.FillRoundRect(dc, b, r, 4);
			}
			finally
			{
				if (b != null)
					b.Dispose();
			}



			Pen p = null;
			Pen selectionPen = null;

			// Only the selection pen is created here and disposed below; the stock Pens instances
			// are shared and must not be disposed.
			if (mCut || mDragged)
			{
				p = Pens.LightGray;
			}
			else if (selected)
			{
				selectionPen = new Pen(Color.Black, 2);
				p = selectionPen;
			}
			else
			{
				p = Pens.DarkGray;
			}

			try
			{
				GraphicsHelper.DrawRoundRect(dc, p, r, 4);
			}
			finally
			{
				if (selectionPen != null)
					selectionPen.Dispose();
			}

			Rectangle fb = frameBounds;
			// The frame image is inset 10 pixels on each side and clamped to at least 1x1, because
			// Bitmap throws on a zero or negative size.
			fb.Inflate(-10, -10);
			if (fb.Height < 1)
				fb.Height = 1;
			if (fb.Width < 1)
				fb.Width = 1; // Kludge.

			mImageBounds = fb;
			
			// The cached bitmap is only rebuilt after FlushCachedBitmap; if the image bounds
			// change, the old bitmap keeps its former size until it is flushed.
			if (mCachedFrameImage == null)
			{
				mCachedFrameImage = new Bitmap(mImageBounds.Width, mImageBounds.Height);
				using (var g = Graphics.FromImage(mCachedFrameImage))
				{
					var fdc = new DrawContext(g);
					Source.Draw(fdc, new Rectangle(0, 0, mImageBounds.Width, mImageBounds.Height));
				}
			}

			dc.DrawImage(mCachedFrameImage, mImageBounds.Location);
			dc.DrawRectangle(Pens.Gray, fb);

			Color fg = mView.ForeColor;
			if (mCut || mDragged)
				fg = Color.Gray;

			Rectangle t = lb;
			t.X += 10;
			t.Width -= 20;
			// The text box is 10 pixels taller than the label strip and is centred vertically
			// inside it.
			t.Height += 10;
			Brush br = new SolidBrush(fg);
			try
			{
				StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
				try
				{
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
					dc.DrawString(label, FrameListView.Font, br, t, sf);	
				}
				finally
				{
					if (sf != null)
						sf.Dispose();
				}	
			}
			finally
			{
				if (br != null)
					br.Dispose();
			}

			var dm = m;


			Image decoration = null;
			// Status markers are hidden while either this view or its alter ego is dragging.
			if (!mView.Dragging && !mView.AlterEgo.Dragging)
			{
				// Only one marker is drawn, with new checked before removed and removed before
				// pseudo.
				if (Source.IsNew)
					decoration = ExternalImageManager.Shared.GetImage(new Url("resources:/Images/Commands/Mimic/EditFrameMarkAsNewCommand.Image.bmp"));
				else if (Source.IsRemoved)
					decoration = ExternalImageManager.Shared.GetImage(new Url("resources:/Images/Commands/Mimic/EditFrameMarkAsRemovedCommand.Image.bmp"));
				else if (Source.IsPseudo)
					decoration = ExternalImageManager.Shared.GetImage(new Url("resources:/Images/Commands/Mimic/EditFrameMarkAsPseudoCommand.Image.bmp"));
			}


			if (decoration != null)
			{
				dm = 5;
				// The marker sits 5 pixels in from the top-right corner of the frame image.
				int x1 = mImageBounds.Right - dm - decoration.Width;
				int y1 = mImageBounds.Top + dm;

				var odc = new DrawContext(lve.Inner.Graphics);
				GraphicsHelper.DrawTransparentImage(odc, decoration, x1, y1);				
			}
		}

		/// <summary>
		/// Normal image, unselected.
		/// </summary>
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

		/// <summary>
		/// Image it has when it's selected
		/// </summary>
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
		/// raw setting. use SetHotImage to make it red.
		/// </summary>
		/// <param name="url"></param>
		public void SetImage(Url url)
		{
			Image = (TELTATRO.AppKit.ApplicationResources.Shared.ExternalImageManager.GetImage(url));
		}

		public void SetSelectedImage(Url url)
		{
			SelectedImage = (TELTATRO.AppKit.ApplicationResources.Shared.ExternalImageManager.GetImage(url));
		}

		public virtual void SetProperty(PropertyPath path, Object value)
		{
			throw new ArgumentException(S.Get(14, "Not a property of node: ") + path.ToString());
		}

		public virtual Object TryGetProperty(PropertyPath path, Object defaultValue)
		{
			return defaultValue;
		}

		/// <summary>
		/// Bounds containing the area where the node is located
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return mBounds;
			}
			set // Made public to aid scripted auto layout.
			{
				mBounds = value;
			}
		}

		/// <summary>
		/// Size of the node.
		/// </summary>
		public Size Size
		{
			get
			{
				return mSize;
			}
			set
			{
				mSize = value;
			}
		}

		/// <summary>
		/// Index of the node in the ListView's nodes.
		/// </summary>
		public int ChildIndex
		{
			get
			{
				// This is a linear search on each call, and it returns -1 when the node is not in
				// the view.
				return mView.Nodes.IndexOf(this);
			}
		}

		public int ColIndex
		{
			get { return mColIndex; }
			set { mColIndex = value; }
		}

		/// <summary>
		/// Context Menu of the Node
		/// </summary>
		public ContextMenuStrip ContextMenuStrip
		{
			get { return mContextMenuStrip; }
			set { mContextMenuStrip = value; }
		}

		/// <summary>
		/// ListView of the Node
		/// </summary>
		public FrameListView FrameListView
		{
			get { return mView; }
			set { mView = value; }
		}

		/// <summary>
		/// Size of the inner margin of the Node.
		/// </summary> 
		public static int InnerMargin
		{
			get
			{
				return 10;
			}
		}

		public FrameNode NextNode
		{
			get
			{
				int i = ChildIndex;
				int n = mView.Nodes.Count;
				// Returns null for the last node; a node that is not in the view gets index -1 and
				// so returns the first node.
				if (i == n - 1)
					return null;
				return mView.Nodes[i + 1];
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

		public FrameNode PrevNode
		{
			get
			{
				int i = ChildIndex;
				// Returns null for the first node.
				if (i == 0)
					return null;
				return mView.Nodes[i - 1];
			}
		}

		/// <summary>
		/// Node's Data
		/// </summary>
		/// <remarks>This property is used to attach your data with the node. it has the 
		/// type object, so you can attach any type of data with a Node i.e CustomizedNode is a 
		/// structure, and you want to add your data in it. this property will work for this purpose.</remarks>
		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}

		/// <summary>
		/// Text the Node displays when its name is shown as text.
		/// </summary>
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
			get { return mUrl; }
			set { mUrl = value; }
		}

		/// <summary>
		/// The frame associated with this node, aka (frame) node content.
		/// </summary>
		public MimicFrameFile Source
		{
			get { return mSource; }
			set
			{
				mSource = value;
			}
		}

		public FrameNode()
		{
		}

		public void EnsureVisible()
		{
			FrameListView.ScrollToVisible(mBounds);
		}

		/// <summary>
		/// Invalidate rectangle of the node.
		/// </summary>
		public void Invalidate()
		{
			FrameListView.InvalidateNode(Bounds);
		}

		public void InvalidateImage()
		{
			FrameListView.Invalidate(mImageBounds);
		}

		public bool IsInside(Selection sel)
		{
			foreach (FrameNode node in sel)
			{
				if (this == node)
					return true;
			}
			return false;
		}

		public void Remove()
		{
			FrameListView.Nodes.Remove(this);
		}

		/// <summary>
		/// The bitmap counts as dirty when the source's change counters differ from those recorded
		/// in Init.
		/// </summary>
		public bool HasDirtyBitmap()
		{
			if (mShapeCollectionChangeCount != mSource.ShapeCollectionChangeCount || mShapesChangeCount != mSource.ShapesChangeCount)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Inits the default values of a node. This is
		/// called by the node collection while adding the node to ListView.
		/// </summary>
		public void Init()
		{
			// A node that has no view yet is left uninitialised, so its change counters are not
			// recorded.
			if (mView == null)
				return;

			Init1();
			InitText();

			mShapeCollectionChangeCount = mSource.ShapeCollectionChangeCount;
			mShapesChangeCount = mSource.ShapesChangeCount;
		}

		protected void InitContextMenu()
		{
			if (mContextMenuStrip == null)
			{
				mContextMenuStrip = Command.NewContextMenuStrip(FrameListView);
				BuildContextMenu(mContextMenuStrip);
				return;
			}

			ContextMenuStrip = mContextMenuStrip;
		}

		protected void ReinitContextMenu()
		{
			mContextMenuStrip = null;
		}

		public int CompareTo(object other)
		{
			// A null argument sorts after this node.
			if (other == null)
				return -1;

			if (other is FrameNode)
				return this.ChildIndex.CompareTo((other as FrameNode).ChildIndex);

			throw new ArgumentException(S.Get(15, "(Equals) object is not a FrameNode"));
		}

		public virtual void OnCutNodeTimerChange()
		{
			if (mCut)
			{
				InvalidateImage();
			}
		}

		public virtual void OnDraggedNodeTimerChange()
		{
			if (mDragged)
			{
				InvalidateImage();
			}
		}

		public virtual void OnGotCutNodeStatus()
		{
			mCut = true;
			Invalidate();
		}

		/// <summary>
		/// A dragged node repaints its whole bounds, like a cut one, while drop repaints only the
		/// image.
		/// </summary>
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

		public virtual void OnLostCutNodeStatus()
		{
			mCut = false;
			// Lost-status calls may come after the node has left its view, so they clear the flag
			// before the null check.
			if (FrameListView == null)
				return;

			Invalidate();
		}

		public virtual void OnLostDraggedNodeStatus()
		{
			mDragged = false;
			if (FrameListView == null)
				return;

			Invalidate();
		}

		public virtual void OnLostDropNodeStatus()
		{
			mDrop = false;
			if (FrameListView == null)
				return;

			Invalidate();
		}
	}
}
