/*
 * Shows one Shape as a tile in a PaletteView. It paints a rounded gradient box with an optional
 * caption strip, the shape below it, arrows linking it to the neighboring tiles, and a marker
 * where a drag would drop. Cut, dragged and drop flags change its colors and decide which part of
 * the view gets repainted. Layout values such as bounds, column and node index are assigned from
 * outside, while position among siblings is looked up live in the view's node list. Virtual
 * members supply default capabilities, clipboard formats and a context menu that subclasses can
 * override.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;

using CAPService = TELTATRO.MoviePlayerKit.Services;

using TELTATRO.AppKit;
using TELTATRO.AppKit.Help;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
			
namespace TELTATRO.CapturePaletteViewerKit
{
	public class ShapeNode : IPropertyHolder, IComparable
	{
		#region Drawing Helpers

		/// <summary>
		/// This draws a 3-pixel line ending in an arrowhead, light gray while the node is cut or
		/// dragged and dark gray otherwise. It draws nothing when the view has arrows turned off.
		/// </summary>
		private void DrawArrow(PaletteViewPaintEventArgs lve, int x1, int y1, int x2, int y2)
		{
			if (! PaletteView.EnableArrow)
			{
				return;
			}
			
			Graphics dc = lve.Inner.Graphics;
			Color backColor = Color.DarkGray;
			
			if(mCut || mDragged)
			{
				backColor = Color.LightGray;
			}		
			
			Pen line = new Pen(backColor, 3);
			
			AdjustableArrowCap cap = new AdjustableArrowCap(3, 3, false);
			line.CustomEndCap = cap;			
			dc.DrawLine(line, x1, y1, x2, y2);		
			line.Dispose();	
		}
		#endregion
		#region Methods to Draw(OnPaint)

		/// <summary>
		/// Centers the marker horizontally on the span x1..x2 and vertically on y1, drawing lime
		/// pixels as transparent. For example, x1=100, x2=130 and a 16x16 image give x=107 and
		/// y=y1-8. The alternate image is used only in the view's alt hot state, and only when it
		/// is set.
		/// </summary>
		private void DrawDropImage(PaletteViewPaintEventArgs lve, int x1, int y1, int x2, int y2)
		{
			Graphics dc = lve.Inner.Graphics;	
			Image img = PaletteView.DropNodeImage;
			if(PaletteView.AltHotState && PaletteView.DropNodeAltImage != null)
			{
				img = PaletteView.DropNodeAltImage;
			}
			
			ImageAttributes attr = new ImageAttributes();
			attr.SetColorKey(Color.Lime, Color.Lime);
			
			int x = x1 + (x2 - x1) / 2 - img.Width / 2;
			int y = y1 - img.Height / 2;
			Rectangle rect = new Rectangle(x, y, img.Width, img.Height);
				
			dc.DrawImage(img, rect, 0, 0, img.Width, img.Height,
						GraphicsUnit.Pixel, attr);			
			
			attr.Dispose();						
		}
		
		/// <summary>
		/// Layers are painted in order: background, border, shape, caption, then arrows and drop
		/// markers on top. Cut or dragged colors win over selected ones, but the hot node's pressed
		/// colors override both.
		/// </summary>
		public virtual void OnPaint(PaletteViewPaintEventArgs lve)
		{
			Graphics dc = lve.Inner.Graphics;		
			DrawContext drawContext = new DrawContext(dc);		
			Font font = PaletteView.Font;
			bool isSelected = PaletteView.Selection.Contains(this);
			bool isHot = PaletteView.HotNode == this;
			ProfessionalColorTable tbl = ApplicationResources.Shared.ColorTable;
			Color backBegin = tbl.ToolStripGradientBegin;
			Color backEnd = tbl.ToolStripGradientEnd;						
			
			if(mCut || mDragged)
			{
				backBegin = Color.Gray;
				backEnd = Color.LightGray;
			}
			else if (isSelected)
			{
				backBegin = tbl.ButtonSelectedGradientBegin;
				backEnd = tbl.ButtonSelectedGradientEnd;
			}
			
			if(isHot)
			{
				backBegin = tbl.ButtonPressedGradientBegin;
				backEnd = tbl.ButtonPressedGradientEnd;
			}
			
			// The tile is the node bounds shrunk by InnerMargin on each side. With arrows on, a
			// further ArrowLength is cut from the right for the outgoing arrow. For example, width
			// 200, margin 10 and arrow length 40 leave 140.
			int m = InnerMargin;
            Rectangle bounds = Bounds;		
			bounds.Inflate(-m, -m);
			
			if(PaletteView.EnableArrow)
			{
				bounds.Width -= PaletteView.ArrowLength;
			}
			
			// fill background
			
			{
				using(Brush brush = new LinearGradientBrush(bounds,
					backBegin, backEnd, LinearGradientMode.BackwardDiagonal))
				{
					GraphicsHelper.FillRoundRect(drawContext, brush, bounds, 4);
				}
			}
			
			// draw boundary
			
			{
				Pen line = null;
				if(mCut || mDragged)
				{
					line = Pens.LightGray;
				}
				else if (isSelected)
				{
					line = Pens.Black;
				}
				else
				{
					line = Pens.DarkGray;
				}
				GraphicsHelper.DrawRoundRect(drawContext, line, bounds, 4);
			}
		
			// draw shape
			
            Rectangle shapeBounds = bounds;

			// The shape area sits ShapeMargin inside the tile, below the caption. It is saved in
			// mImageBounds so InvalidateImage can later repaint just this part. Until the first
			// paint it is an empty rectangle.
			shapeBounds.Inflate(-ShapeMargin, -ShapeMargin);
			shapeBounds.Y += mCaptionHeight;
			shapeBounds.Height -= mCaptionHeight;
			mImageBounds = shapeBounds;
			
			{
				// These steps move the origin so the path's top-left corner lands at the shape
				// origin, under the caption. After drawing, each translation is undone in reverse,
				// so later drawing uses the untouched transform.
				RectangleF rectBounds = Source.GraphicsPath.GetBounds();
				drawContext.TranslateTransform(-rectBounds.X, -rectBounds.Y);
			
				drawContext.TranslateTransform(mBounds.X, mBounds.Y);
				drawContext.TranslateTransform(InnerMargin, InnerMargin);
				drawContext.TranslateTransform(ShapeMargin, ShapeMargin);
				drawContext.TranslateTransform(ShapeInnerMargin, ShapeInnerMargin);
		
				drawContext.TranslateTransform(0, mCaptionHeight);
				Source.Draw(drawContext, null);
				drawContext.TranslateTransform(0, -mCaptionHeight);
				
				drawContext.TranslateTransform(-ShapeInnerMargin, -ShapeInnerMargin);
				drawContext.TranslateTransform(-ShapeMargin, -ShapeMargin);		
				drawContext.TranslateTransform(-InnerMargin, -InnerMargin);
				drawContext.TranslateTransform(-mBounds.X, -mBounds.Y);
				
				drawContext.TranslateTransform(rectBounds.X, rectBounds.Y);
			}
			
			
			// draw caption
			
			{
				Color foreColor = PaletteView.ForeColor;
				if(mCut || mDragged)
				{
					foreColor = Color.Gray;
				}			
			
				// The caption fills the top CaptionHeight + ShapeMargin pixels of the tile, inset
				// by ShapeMargin on both sides. A caption height of zero draws no text.
				if(mCaptionHeight > 0)
				{
					Rectangle captionBounds = bounds;
					captionBounds.Height = mCaptionHeight + ShapeMargin;
					captionBounds.X += ShapeMargin;
					captionBounds.Width -= ShapeMargin + ShapeMargin;
			
					using(Brush textBrush = new SolidBrush(foreColor))
					{
						using(StringFormat sf = new StringFormat(StringFormat.GenericTypographic))
						{
							sf.Alignment = StringAlignment.Near;
							sf.LineAlignment = StringAlignment.Center;			
							drawContext.DrawString(mText, font, textBrush, captionBounds, sf);
						}
					}
				}
			}

			// draw arrow			
			
			int arrowStartX = bounds.Right + 1;
			
			{
				
				int arrowEndX;
				int arrowMiddleY;
				
				Rectangle nodeBounds = Bounds;
				// The outgoing arrow ends 3 pixels short of the node's right edge, at the tile's
				// vertical middle.
				arrowEndX = nodeBounds.Right - 3;
				arrowMiddleY = bounds.Y + bounds.Height / 2;
				
				// Every node but the last gets an outgoing arrow. The last node gets one only
				// while a drop is pending after it.
				if(NodeIndex < PaletteView.Nodes.Count - 1 ||
				   (PaletteView.DropNode == this && 
					PaletteView.DropWhere == InsertWhere.After))
				{
					if(ColIndex == PaletteView.ColCount - 1)
					{
						// end of row, leave some space after the arrow
						arrowEndX -= 5;					
					}
					DrawArrow(lve, arrowStartX, arrowMiddleY, arrowEndX, arrowMiddleY);
				}
				
				// The first node of each row, except the very first node, gets an incoming arrow
				// in the gap left of its bounds, starting 15 pixels into that gap.
				if(ColIndex == 0 && NodeIndex > 0)
				{
					int inStartX = Bounds.X - PaletteView.ArrowLength;
					inStartX += 15;
					int inEndX = Bounds.X - 1;
					DrawArrow(lve, inStartX, arrowMiddleY, inEndX, arrowMiddleY);
				}
				
				// Drop markers appear only when nodes are dragged, not files. A drop before this
				// node draws its incoming arrow plus a marker centered on it. A drop after centers
				// the marker on the outgoing arrow span.
				if(! PaletteView.DroppingFiles)
				{
					if(PaletteView.DropNode == this && PaletteView.DropWhere == InsertWhere.Before)
					{
						// get arrow position for the before
					
						arrowStartX = Bounds.X - PaletteView.ArrowLength;
						arrowStartX += 15;
						arrowEndX = Bounds.X - 1;
						DrawArrow(lve, arrowStartX, arrowMiddleY, arrowEndX, arrowMiddleY);

						// draw arrow image
						
						DrawDropImage(lve, arrowStartX, arrowMiddleY, arrowEndX, arrowMiddleY);
					}
					else if(PaletteView.DropNode == this && PaletteView.DropWhere == InsertWhere.After)
					{
						// draw arrow image
						
						DrawDropImage(lve, arrowStartX, arrowMiddleY, arrowEndX, arrowMiddleY);
					}
				}
			}
		}

		#endregion
		#region Command Property

		public bool OnCommand(CommandContext cc)
		{
			return false;
		}
				
		#endregion
		#region Properties

		public virtual string ClipboardFormat 
		{
			get {return "CapturePalette";}
		}
		
		public virtual string DragFileClipboardFormat
		{
			get {return "url";}
		}
		
		public virtual string DropFileClipboardFormat
		{
			get {return "url";}
		}
	    
		public virtual string EditName
		{
		    get {return Text;}
		    set {Text = value;}
		}
	    
		public virtual string LinkAttributePath
		{
			get {return "attribute/Link";}
		}
	    
		/// <summary>
		/// Every capability defaults to true. Selection combines them, so a single node returning
		/// false disables that command for the whole selection.
		/// </summary>
		public virtual bool CanCopy
		{
			get {return true;}
		}
		
		public virtual bool CanCut
		{
			get {return true;}
		}
		
		public virtual bool CanDelete
		{
			get {return true;}
		}

		public virtual bool CanEditLabel
		{
		    get {return true;}
		}
	    
		public virtual bool CanExpandCollapse
		{
			get {return true;}
		}
		
		public virtual bool CanPasteAfter
		{
			get {return true;}
		}
		
		public virtual bool CanPasteBefore
		{
			get {return true;}
		}
		
		public virtual bool CanRunProperties
		{
			get {return true;}
		}	

		#endregion
		#region Methods

		protected virtual void BuildContextMenu(ContextMenuStrip ms)
		{
			new EditPropertiesCommand().AddTo(PaletteView, ms);			
		}
		
		public virtual void Init1()
		{
		}

		/// <summary>
		/// With the base EditName, which reads Text, this leaves Text unchanged. Only a subclass
		/// that overrides EditName gets a different result.
		/// </summary>
		public virtual void InitText()
		{
			Text = EditName;
		}
		
		public virtual bool OnValidateNewLabel(string label)
		{
			return true;
		}
		
		// IPropertyHolder
		
		public virtual void SetProperty(PropertyPath path, object value)
		{
			// The base node has no settable properties, so any path is rejected.
			throw new ArgumentException("Not a property of node: " + path);
		}

		/// <summary>
		/// Reads fall back to the caller's default. Selection passes null here to spot values a
		/// node does not have.
		/// </summary>
		public virtual object TryGetProperty(PropertyPath path, object defaultValue)
		{
			return defaultValue;
		}

		/// <summary>
		/// The timer callbacks repaint only the shape area, and only while their flag is still set.
		/// The drop callback instead repaints the image for file drops and the arrow gap otherwise.
		/// </summary>
		public virtual void OnCutNodeTimerChange()
		{
			if(mCut)
			{
				InvalidateImage();
			}
		}

		public virtual void OnDraggedNodeTimerChange()
		{
			if(mDragged)
			{
				InvalidateImage();
			}
		}

		public virtual void OnDropNodeTimerChange()
		{
			if(PaletteView.DroppingFiles)
			{
				InvalidateImage();
			}
			else
			{
				InvalidateForDrop();
			}
		}

		public virtual void OnGotCutNodeStatus()
		{
			mCut = true;
			Invalidate();
		}

		/// <summary>
		/// Repaints the whole node, as getting cut status does, while drop status repaints only the image area.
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

		/// <summary>
		/// Each lost-status handler clears its flag first, so the flag is reset even when the node
		/// has no view to repaint.
		/// </summary>
		public virtual void OnLostCutNodeStatus()
		{
			mCut = false;
			
			if(PaletteView == null)
			{
				return;
			}
			
			Invalidate();
		}

		public virtual void OnLostDraggedNodeStatus()
		{
			mDragged = false;
			
			if(PaletteView == null)
			{
				return;
			}
			
			Invalidate();
		}

		public virtual void OnLostDropNodeStatus()
		{
			mDrop = false;
			
			if(PaletteView == null)
			{
				return;
			}
			
			Invalidate();
		}

		#endregion
		#region Properties

		public int CaptionHeight
		{
			get {return mCaptionHeight;}
			set {mCaptionHeight = value;}
		}
			
		public Rectangle Bounds
		{
			get {return mBounds;}
			set {mBounds = value;}
		}
		
		/// <summary>
		/// This is looked up in the view's list on every call, so it follows moves. NodeIndex, by
		/// contrast, only changes when assigned.
		/// </summary>
		public int ChildIndex
		{
			get {return mView.Nodes.IndexOf(this);}
		}
		
		public int ColIndex
		{
			get {return mColIndex;}
			set {mColIndex = value;}
		}

		public ContextMenuStrip ContextMenuStrip
		{
			get {return mContextMenuStrip;}
			set {mContextMenuStrip = value;}
		}
	
		/// <summary>
		/// These are fixed pixel margins shared by tile layout, shape translation and caption
		/// placement, so changing one shifts all three together.
		/// </summary>
		public static int InnerMargin
		{
			get {return 10;}
		}

		public static int ShapeMargin
		{
			get {return 10;}
		}

		public static int ShapeInnerMargin
		{
			get {return 0;}
		}
		      
		public ShapeNode NextNode
		{
			get 
			{
				int idx = ChildIndex;
				int count = mView.Nodes.Count;
				if(idx == count - 1)
				{
					return null;
				}
				
				return mView.Nodes[idx + 1];
			}
		}
		
		public int NodeIndex
		{
			get {return mNodeIndex;}
			set {mNodeIndex = value;}
		}

		public ShapeNode PrevNode
		{
			get 
			{
				int idx = ChildIndex;
				if(idx == 0)
				{
					return null;
				}
				
				return mView.Nodes[idx - 1];
			}
		}
				
		public PaletteView PaletteView
		{
			get {return mView;}
			set {mView = value;}
		}

		public object Tag
		{
			get {return mTag;}
			set {mTag = value;}
		}
		
		public string Text
		{
			get {return mText;}
			set {mText = value;}
		}
	
		public Shape Source
		{
			get {return mSource;}
			set {mSource = value;}
		}
		
		public XmlNode XmlSource
		{
			get {return mSource.XmlSource;}
		}
		#endregion
		#region Fields

		private Shape			mSource;
		private Rectangle		mBounds;	
		private int				mCaptionHeight;
		private int			    mColIndex;
		private ContextMenuStrip mContextMenuStrip;
		private bool			mCut;
		private bool			mDragged;
		private bool			mDrop;
		private Rectangle		mImageBounds;
		private int				mNodeIndex;
		private object			mTag;
		private string			mText;
		private PaletteView		mView;

		#endregion	
		#region Ctor

		public ShapeNode()
		{
		}

		#endregion
		#region Methods

		public void EnsureVisible()
		{
		}
		
		/// <summary>
		/// The full bounds include the arrow gap on the right.
		/// </summary>
		public void Invalidate()
		{
			PaletteView.InvalidateNode(Bounds);
		}
		
		/// <summary>
		/// This repaints the ArrowLength-wide strip at the right end of the bounds, where the
		/// outgoing arrow and an after-drop marker are drawn. For example, X=0, width 200 and
		/// length 40 give X=160, width 40.
		/// </summary>
		public void InvalidateAfter()
		{
			Rectangle rect = new Rectangle();
			rect.X = Bounds.Right - PaletteView.ArrowLength;
			rect.Y = Bounds.Y;
			rect.Width = PaletteView.ArrowLength;
			rect.Height = Bounds.Height;
			PaletteView.InvalidateNode(rect);
		}
		
		/// <summary>
		/// This strip lies left of the node's own bounds, where the incoming arrow and a
		/// before-drop marker are drawn.
		/// </summary>
		public void InvalidateBefore()
		{
			Rectangle rect = new Rectangle();
			rect.X = Bounds.X - PaletteView.ArrowLength;
			rect.Y = Bounds.Y;
			rect.Width = PaletteView.ArrowLength;
			rect.Height = Bounds.Height;
			PaletteView.InvalidateNode(rect);
		}
		
		/// <summary>
		/// File drops repaint the shape area. Node drops repaint only the gap on the side where the
		/// drop would land.
		/// </summary>
		public void InvalidateForDrop()
		{
			if(PaletteView.DroppingFiles)
			{
				InvalidateImage();
				return;
			}
			
			if(PaletteView.DropWhere == InsertWhere.Before)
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
			PaletteView.Invalidate(mImageBounds);
		}
		
		public bool IsInside(Selection sel)
		{
			foreach(ShapeNode node in sel)
			{
				if(this == node)
				{
					return true;
				}
			}
			return false;
		}

		public void Remove()
		{
			PaletteView.Nodes.Remove(this);
		}
		
		/// <summary>
		/// This does nothing until the node has a view. Init1 runs before InitText, so an EditName
		/// override can use what Init1 prepared.
		/// </summary>
		public void Init()
		{
			if(mView == null)
			{
				return;
			}
			
			Init1();
			InitText();
		}

	    protected void InitContextMenu()
		{
			// The menu is built once and then reused. ReinitContextMenu drops it, so the next call
			// builds a fresh one through BuildContextMenu.
			if(mContextMenuStrip == null)
			{
				ContextMenuStrip ms = Command.NewContextMenuStrip(PaletteView);
				mContextMenuStrip = ms;
				
				BuildContextMenu(ms);
			}

			ContextMenuStrip = mContextMenuStrip;
		}

	    protected void ReinitContextMenu()
		{
			mContextMenuStrip = null;
		}
		
		// IComparable
		
		public int CompareTo(object other)
		{
			// Nodes are ordered by live position in the view; for example, positions 2 and 5
			// compare as -1. A null argument also returns -1, placing this node first, and any
			// other type throws.
			if(other == null)
			{
				return -1;
			}
			
			if(other is ShapeNode)
			{
				return ChildIndex.CompareTo((other as ShapeNode).ChildIndex);
			}
			throw new ArgumentException("(Equals) object is not a ShapeNode");
		}

		public Image Image
		{
			get {return mImage;}
			set {mImage = value;}
		}

		public Image SelectedImage
		{
			get {return mSelectedImage;}
			set {mSelectedImage = value;}
		}
			
		public void SetImage(Url url)
		{
			// The image is fetched through the shared external image manager, as is the selected
			// image below.
			Image = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		
		public void SetSelectedImage(Url url)
		{
			SelectedImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url);
		}
		#endregion
		#region Fields

		protected Image			mImage;
		protected Image			mSelectedImage;
		#endregion
	}
}
