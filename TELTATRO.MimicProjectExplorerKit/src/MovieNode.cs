/*
 * One tile in a MovieListView, standing for one movie file held in Source. Its position is not
 * stored but found each time by searching the view's Nodes, so the neighbour and index properties
 * need the node to be attached. The view assigns Bounds. OnPaint derives an inner frame from those
 * bounds, then draws the gradient background, the border, a scaled thumbnail of the first frame,
 * the label with condition indicators and the drop arrow. The cut, dragged and drop flags are
 * changed only through the OnGot and OnLost status calls, which invalidate the areas that must be
 * repainted.
 */
using System;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Drawing;using System.Drawing.Text;using System.Drawing.Drawing2D;using System.Drawing.Imaging;
using Microsoft.Win32;
										
using TELTATRO;   
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicProjectExplorerKit
{
	/// <summary>
	/// Summary description for MovieNode.
	/// </summary>
	public class MovieNode : IPropertyHolder, System.IComparable
	{
		/// <summary>
		/// The base node has no settable properties, so every path throws.
		/// </summary>
		public virtual void SetProperty (PropertyPath path, Object value)
		{
			throw new System.ArgumentException ("Not a property of node: " + path.ToString ());
		}

		/// <summary>
		/// No path is known here, so the default is returned for any path.
		/// </summary>
		public virtual object TryGetProperty (PropertyPath path, object defaultValue)
		{
			return defaultValue;
		}

		/// <summary>
		/// The tile's rectangle in view coordinates. Nothing in this class computes it; painting,
		/// scrolling and invalidation all read it.
		/// </summary>
		private Rectangle mBounds;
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
		/// <summary>
		/// This is a linear search of the view's list on every call. It gives -1 for a node that is
		/// not in the list.
		/// </summary>
		public int ChildIndex
		{
			get
			{
				return MovieListView.Nodes.IndexOf(this);
			}
		}
		private ContextMenuStrip mContextMenuStrip;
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
		private bool mCut;
		private bool mDragged;
		private bool mDrop;
		/// <summary>
		/// Pixels cut from each side of Bounds before the tile frame is painted.
		/// </summary>
		public static int InnerMargin
		{
			get
			{
				return 10;
			}
		}
		/// <summary>
		/// Set only when a thumbnail is painted, so InvalidateImage repaints the area from the last
		/// paint, which is empty until then.
		/// </summary>
		private Rectangle mImageBounds;
		private Rectangle mLabelBounds;
		/// <summary>
		/// Example: a font height of 13 gives 15.6, truncated to 15.
		/// </summary>
		public int LabelHeight
		{
			get
			{
				return (int)(MovieListView.Font.Height * 1.2);
			}
		}
		/// <summary>
		/// Gives null for the last node.
		/// </summary>
		public MovieNode NextNode
		{
			get
			{
				int i = ChildIndex;
				int n = MovieListView.Nodes.Count;
				if (i == (n - 1))
				{
					return null;
				}
				else
				{
					return MovieListView.Nodes[i + 1];
				}
			}
		}
		/// <summary>
		/// Independent of ChildIndex; only the setter changes it.
		/// </summary>
		private int mNodeIndex;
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
		/// Gives null for the first node.
		/// </summary>
		public MovieNode PrevNode
		{
			get
			{
				int i = ChildIndex;
				if (i == 0)
				{
					return null;
				}
				else
				{
					return MovieListView.Nodes[i - 1];
				}
			}
		}
		private MovieListView mView;
		public MovieListView MovieListView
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
		private object mTag;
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
		private string mText;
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
		private IUrl mUrl;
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
		private MimicMovieFile mSource;
		public MimicMovieFile Source
		{
			get
			{
				return mSource;
			}
			set
			{
				mSource = value;
			}
		}
		protected Image mImage;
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
		protected Image mSelectedImage;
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
		public void SetImage(Url url)
		{
			Image = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		public void SetSelectedImage(Url url)
		{
			SelectedImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		public MovieNode()
		{

		}
		public void EnsureVisible()
		{
			this.MovieListView.ScrollToVisible(mBounds);
		}
		public void Invalidate()
		{
			this.MovieListView.InvalidateNode(Bounds);
		}
		/// <summary>
		/// Covers the arrow strip inside the tile's right edge. Example: Bounds.X 100, width 200
		/// and ArrowLength 40 give a strip from x 260, 40 wide.
		/// </summary>
		public void InvalidateAfter()
		{
			Rectangle bounds = new Rectangle();

			bounds.X = Bounds.Right - MovieListView.ArrowLength;
			bounds.Y = Bounds.Y;
			bounds.Width = MovieListView.ArrowLength;
			bounds.Height = Bounds.Height;

			this.MovieListView.InvalidateNode(bounds);
		}
		/// <summary>
		/// Covers a strip of ArrowLength just left of the tile, outside its bounds, where OnPaint
		/// draws the "before" arrow.
		/// </summary>
		public void InvalidateBefore()
		{
			Rectangle bounds = new Rectangle();

			bounds.X = Bounds.X - MovieListView.ArrowLength;
			bounds.Y = Bounds.Y;
			bounds.Width = MovieListView.ArrowLength;
			bounds.Height = Bounds.Height;

			this.MovieListView.InvalidateNode(bounds);
		}
		/// <summary>
		/// A file drop highlights the thumbnail, while a node drop redraws only the arrow on the
		/// side given by DropWhere.
		/// </summary>
		public void InvalidateForDrop()
		{
			if (MovieListView.DroppingFiles)
			{
				InvalidateImage();
				return;
			}

			if (MovieListView.DropWhere == InsertWhere.Before)
			{
				InvalidateBefore();
			}
			else
			{
				InvalidateAfter();
			}
		}
		public void InvalidateImage()
		{
			this.MovieListView.Invalidate(mImageBounds);
		}
		/// <summary>
		/// Compares by reference.
		/// </summary>
		public bool IsInside(Selection sel)
		{
			foreach (MovieNode n in sel)
			{
				if (this == n)
				{
					return true;
				}
			}
			return false;
		}
		public void Remove()
		{
			this.MovieListView.Nodes.Remove(this);
		}

		// -------------------------------------------------------------------------------------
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
		/// The menu is built once and cached. ReinitContextMenu clears the cache so that the next
		/// call rebuilds it.
		/// </summary>
		protected void InitContextMenu()
		{
			if (mContextMenuStrip == null)
			{
				ContextMenuStrip ms = Command.NewContextMenuStrip (this.MovieListView);

				mContextMenuStrip = ms;
				BuildContextMenu (ms);
			}
			ContextMenuStrip = mContextMenuStrip;
		}
		protected void ReinitContextMenu ()
		{
			mContextMenuStrip = null;
		}
		virtual protected void BuildContextMenu(ContextMenuStrip ms)
		{
			// The command is added against the view rather than the node.
			new EditPropertiesCommand ().AddTo (this.MovieListView, ms);
		}
		public virtual void Init1()
		{
			
		}
		// -------------------------------------------------------------------------------------
		public virtual void OnPaint(MovieListViewPaintEventArgs lve)
		{
			// The background colours are chosen in priority order. The tool-strip gradient is the
			// default, gray is used for a cut or dragged tile, the selected-button gradient for a
			// selected tile, and the hot gradient, applied last, overrides all of them.
			DrawContext gc = new DrawContext (lve.Inner);
			Font f = MovieListView.Font;
			Image img;

			bool selected = this.MovieListView.Selection.Contains(this);
			bool hot = MovieListView.HotNode == this;

			ProfessionalColorTable t = ApplicationResources.Shared.ColorTable;
			Color begin = t.ToolStripGradientBegin;
			Color end = t.ToolStripGradientEnd;
			
			if (mCut || mDragged)
			{
				begin = Color.Gray;
				end = Color.LightGray;
				if (mCut)
				{
					img = MovieListView.CutNodeImage;
					if (MovieListView.AltHotState && (MovieListView.CutNodeAltImage != null))
					{
						img = MovieListView.CutNodeAltImage;
					}
				}
				else if (mDragged)
				{
					img = MovieListView.DraggedNodeImage;
					if (MovieListView.AltHotState && (MovieListView.DraggedNodeAltImage != null))
					{
						img = MovieListView.DraggedNodeAltImage;
					}
				}
			}
			else if (selected)
			{
				img = mSelectedImage;
				begin = t.ButtonSelectedGradientBegin;
				end = t.ButtonSelectedGradientEnd;
			}

			if (mDrop && MovieListView.DroppingFiles)
			{
				img = MovieListView.DropNodeImage;
				if (MovieListView.AltHotState && (MovieListView.DropNodeAltImage != null))
				{
					img = MovieListView.DropNodeAltImage;
				}
			}

			if (hot)
			{
				begin = t.ButtonPressedGradientBegin;
				end = t.ButtonPressedGradientEnd;;
			}

			// Example: Bounds 200×150 shrinks to 180×130, and with the arrow enabled and
			// ArrowLength 30 the width drops to 150.
			int m = InnerMargin;
			Rectangle r = Bounds;
			r.Inflate (-m, -m);
			if (this.MovieListView.EnableArrow)
			{
				r.Width -= MovieListView.ArrowLength;
			}
			// Negative sizes from small bounds are clamped to 10 so that the shapes below stay
			// drawable.
			if (r.Width < 0)
			{
				r.Width = 10;
			}
			if (r.Height < 0)
			{
				r.Height = 10;
			}

			if (!r.IsEmpty)
			{
				using (Brush bk = new LinearGradientBrush (r,begin,end,LinearGradientMode.BackwardDiagonal))
				{
					GraphicsHelper.FillRoundRect (gc, bk, r, 4);
				}
			}
			{
				Pen p = null;	// Border pen
				// The border reflects only the cut, dragged and selected states; hot does not
				// change it.
				if (mCut || mDragged)
				{
					p = Pens.LightGray;
				}
				else if (selected)
				{
					p = Pens.Black;
				}
				else 
				{
					p = Pens.DarkGray;
				}
				GraphicsHelper.DrawRoundRect(gc, p, r, 4);

				Rectangle inner = r;
				inner.Inflate (-10, -10);
				// Draw Thumbnail
				int h = LabelHeight;
				// Example: an area of 160×90 (after the label height is removed) and a 640×480
				// movie give s = 90/640, so the thumbnail is 90×67, placed below the label band at
				// the inner left edge.
				if (Source.NormalFrames.Count > 0)
				{
					Rectangle thumbnailArea = inner;
					thumbnailArea.Height -= h;
					float s = ((float)Math.Min (thumbnailArea.Width, thumbnailArea.Height)) / (float) Math.Max (Source.OuterWidth, Source.OuterHeight);
					int ww = (int)(Source.OuterWidth * s);
					int hh = (int)(Source.OuterHeight * s);
					ww = Math.Min (ww, thumbnailArea.Width);
					hh = Math.Min (hh, thumbnailArea.Height);
					mImageBounds = new Rectangle (inner.X, inner.Y + h, ww, hh);
					// Only the first normal frame is drawn, with a gray outline.
					MimicFrameFile iff = Source.NormalFrames [0];
					iff.Draw (gc, mImageBounds);
					gc.DrawRectangle (Pens.Gray, mImageBounds);
				}
				// Label
				Color fc = MovieListView.ForeColor;
				if (mCut || mDragged)
				{
					fc = Color.Gray;
				}
				// The label band starts 5 pixels below the top of the frame and is 3 pixels
				// shorter than LabelHeight.
				mLabelBounds = inner;
				mLabelBounds.Y = r.Y + 5;
				mLabelBounds.Height = h - 3;
				Rectangle lr = mLabelBounds;
				if (Source != null && lve.DrawConditionIndicators) 
				{
					// Example: a 24-pixel indicator image moves the text 29 pixels right and makes
					// it 29 pixels narrower.
					TELTATRO.CoreKit.StringList cs = Source.GetConditions ();
					if (cs != null && cs.Count > 0)
					{
						Image names;
						names = GraphicsHelper.GetIndicatorImage (cs, Source, false);
						if (names != null)
						{
							gc.DrawImage (names, mLabelBounds.X, mLabelBounds.Y);
							int tw = names.Width + 5;
							lr.X += tw;
							lr.Width -= tw;
						}
					}
				}
				
				using (StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone ())
				{
					// Text that does not fit in lr is cut with an ellipsis.
					sf.Trimming = StringTrimming.EllipsisCharacter;
					gc.DrawString (mText, MovieListView.Font,
						Brushes.Black, lr, sf);
				}



				// Drop Indicator
				int x1 = r.Right + 1;
				// The drop arrow sits on the frame's vertical midline. For "after" it spans from
				// r.Right+1 to Bounds.Right-3, and for "before" it spans from 15 pixels into the
				// strip left of the tile up to Bounds.X-1. It is not drawn while files are being
				// dropped.
				int x2, y;
				x2 = Bounds.Right - 3;
				y = r.Y + r.Height/2;
				if (!MovieListView.DroppingFiles)
				{
					if (MovieListView.DropNode == this &&
						(MovieListView.DropWhere == InsertWhere.Before))
					{
						x1 = Bounds.X - MovieListView.ArrowLength;
						x1 += 15;
						x2 = Bounds.X - 1;
						DrawDropImage(lve, x1,y,x2,y);
					}
					else if (MovieListView.DropNode == this &&
						(MovieListView.DropWhere == InsertWhere.After))
					{
						DrawDropImage(lve, x1,y,x2,y);
					}
				}
			}
		}

		/// <summary>
		/// Centres the arrow image on the midpoint of x1..x2 and on y1, with lime pixels made
		/// transparent. Example: x1 251, x2 297 and a 16-pixel image give xx = 251 + 23 - 8 = 266.
		/// </summary>
		private void DrawDropImage(MovieListViewPaintEventArgs lve, int x1, int y1, int x2, int y2)
		{
			Graphics g = lve.Inner.Graphics;
			Color c = Color.DarkGray;
			Image img = MovieListView.DropNodeImage;
			if (MovieListView.AltHotState && (MovieListView.DropNodeAltImage != null))
			{
				img = MovieListView.DropNodeAltImage;
			}
			using (ImageAttributes imgAttrs = new ImageAttributes())
			{
				imgAttrs.SetColorKey(Color.Lime, Color.Lime);
				int xx = x1 + ((x2 - x1)/2) - (img.Width/2);
				int yy = y1 - (img.Height/2);
				Rectangle t = new Rectangle (xx,yy,img.Width, img.Height);
				g.DrawImage(img, t, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttrs);
			}
		}
		// -------------------------------------------------------------------------------------
		public  virtual string ClipboardFormat
		{
			// The full type name, so each node subclass gets its own clipboard format.
			get
			{
				return GetType().ToString ();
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
		// -------------------------------------------------------------------------------------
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
		// -------------------------------------------------------------------------------------
		// *** INITIALIZATION ***
		virtual public void InitText()
		{
			// Source must be set; a source without a URL is labelled "Untitled".
			if (Source.SourceUrl == null)
			{
				Text = "Untitled";
			}
			else
			{
				Text = Source.SourceUrl.GetFileName ();
			}
		}
		/// <summary>
		/// The base node accepts any new label.
		/// </summary>
		public virtual bool OnValidateNewLabel(string label)
		{
			return true;
		}
		// ****************************************
		// *** **	Editing Permissions ****
		// ****************************************
		virtual public bool CanCopy 
		{
			// Every editing permission in the base node returns true, and subclasses override
			// these to restrict editing.
			get
			{
				return true;
			}
		}
		virtual public bool CanCut 
		{
			get
			{
				return true;
			}
		}
		virtual public bool CanDelete 
		{
			get
			{
				return true;
			}
		}
		virtual public bool CanEditLabel 
		{
			get
			{
				return true;
			}
		}
		virtual public bool CanExpandCollapse 
		{
			get
			{
				return true;
			}
		}
		virtual public bool CanPasteAfter 
		{
			get
			{
				return true;
			}
		}
		virtual public bool CanPasteBefore 
		{
			get
			{
				return true;
			}
		}
		virtual public bool CanRunProperties 
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Timer ticks repaint only the thumbnail, and only while the matching flag is set.
		/// </summary>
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
		public virtual void OnDropNodeTimerChange()
		{
			if (MovieListView.DroppingFiles)
			{
				InvalidateImage();
			}
			else 
			{
				InvalidateForDrop();
			}
		}
		/// <summary>
		/// Gaining cut or dragged status repaints the whole tile, because its colours change;
		/// gaining drop status repaints only the thumbnail.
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
		public virtual void OnLostCutNodeStatus()
		{
			// The flag is cleared before the view check, so the state is correct even for a
			// detached node.
			mCut = false;
			if (MovieListView == null) // cloned??
			{
				return;
			}
			Invalidate();
		}
		public virtual void OnLostDraggedNodeStatus()
		{
			mDragged = false;
			if (MovieListView == null) // cloned??
			{
				return;
			}
			Invalidate();
		}
		public virtual void OnLostDropNodeStatus()
		{
			mDrop = false;
			if (MovieListView == null) // cloned??
			{
				return;
			}
			Invalidate();
		}
		/// <summary>
		/// The base node handles no commands.
		/// </summary>
		public bool OnCommand (CommandContext cc)
		{
			return false;
		}
		/// <summary>
		/// Orders nodes by list position. Null sorts after every node, and a non-node argument
		/// throws ArgumentException.
		/// </summary>
		public int CompareTo(object other)
		{
			if (other == null)
			{
				return -1;
			}
			if (other is MovieNode)
			{
				return ChildIndex.CompareTo((other as MovieNode).ChildIndex);
			}
			throw new System.ArgumentException("(Equals) object is not a MovieNode");
		}
	}
} // end namespace TELTATRO.MimicProjectExplorerKit
