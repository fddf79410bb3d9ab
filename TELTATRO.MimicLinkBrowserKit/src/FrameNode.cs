/*
 * Each FrameNode shows one movie frame as a rounded tile in a LinkView. OnPaint fills a gradient
 * whose colors depend on the cut, dragged, selected and hot states, then draws a label and a
 * thumbnail that is rendered once into a cached bitmap. The node also holds the LinkNode and
 * FrameNode links leaving it: it paints them with one shared pen and computes a rectangle that
 * covers itself and its linked frames. The view reports status changes through the OnGot/OnLost
 * callbacks and the timer callbacks, which set flags and invalidate only the region that changes.
 * A node's position is its index in the view's Nodes collection, and that collection assigns
 * LinkView and calls Init.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicLinkBrowserKit
{
    /// <summary>
    /// A tile for one MimicFrameFile, placed and hit-tested by the owning LinkView through Bounds,
    /// ImageBounds and LinkBounds.
    /// </summary>
    public class FrameNode : IPropertyHolder, IComparable
    {
      protected Image mImage;
      protected Image mSelectedImage;
        private Rectangle mBounds;
        private Rectangle mLinkBounds;
        private ContextMenuStrip mContextMenuStrip;
        private bool mCut;
        private bool mDragged;
        private bool mDrop;
        /// <summary>
        /// Recomputed on every OnPaint, so it stays empty until the first paint and InvalidateImage
        /// has nothing to target before then.
        /// </summary>
        private Rectangle mImageBounds;
        private int mNodeIndex;
        private MimicFrameFile mSource;
        private object mTag;
        private string mText;
        private IUrl mUrl;
        private LinkView mView;
        /// <summary>
        /// The thumbnail is rendered at the size of mImageBounds on the first paint and reused
        /// afterwards; when the node is resized, FlushCachedBitmap must be called so the next paint
        /// renders it at the new size.
        /// </summary>
        private Image mCachedFrameImage;

        public Image Image { get { return mImage; } set { mImage = value; } }
        public Image SelectedImage { get { return mSelectedImage; } set { mSelectedImage = value; } }
        /// <summary>
        /// Looks the image up through the shared external image manager instead of loading it here.
        /// </summary>
        public void SetImage(Url url) { Image = ApplicationResources.Shared.ExternalImageManager.GetImage(url); }
        public void SetSelectedImage(Url url) { SelectedImage = ApplicationResources.Shared.ExternalImageManager.GetImage(url); }
				
        /// <summary>
        /// Timer ticks redraw only the thumbnail area, and only while the node holds cut status, so
        /// idle nodes cost nothing.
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

        /// <summary>
        /// In the non-file case InvalidateForDrop tests DroppingFiles again and falls through to
        /// the before/after arrow strip chosen by DropWhere.
        /// </summary>
        public virtual void OnDropNodeTimerChange ()
        {
            if (LinkView.DroppingFiles)
            {
                InvalidateImage();
            }
            else
            {
                InvalidateForDrop();
            }
        }

        /// <summary>
        /// Cut and dragged status change the background and border colors, so the whole Bounds is
        /// invalidated; drop status invalidates only the image area.
        /// </summary>
        public virtual void OnGotCutNodeStatus()
        {
            mCut = true;
            Invalidate ();

        }

        public virtual void OnGotDraggedNodeStatus()
        {
            mDragged = true;
            Invalidate();
        }

        public virtual void OnGotDropNodeStatus ()
        {
            mDrop = true;
            InvalidateImage ();
        }
		
		/// <summary>
		/// The flag is cleared before the null check, so a node already detached from its view
		/// still ends with the right state and skips invalidation, which would dereference
		/// LinkView.
		/// </summary>
		public virtual void OnLostCutNodeStatus()
        {
            mCut = false;
            if (LinkView == null)
            {
                return;
            }
            Invalidate ();
        }

        public virtual void OnLostDraggedNodeStatus()
        {
            mDragged = false;
            if (LinkView == null)
            {
                return;
            }
            Invalidate ();
        }

        public virtual void OnLostDropNodeStatus ()
        {
            mDrop = false;
            if (LinkView == null)
            {
                return;
            }
            Invalidate ();
        }

        /// <summary>
        /// Uses the runtime type's full name, so each subclass gets its own clipboard format
        /// without overriding this.
        /// </summary>
        public virtual string ClipboardFormat { get { return GetType().ToString(); } }
        public virtual string DragFileClipboardFormat { get { return "url"; } }
        public virtual string DropFileClipboardFormat { get { return "url"; } }
		
        public virtual string EditName { get { return Text; } set { Text = value; } }
        public virtual string LinkAttributePath { get { return "attribute/href"; } }

        public virtual bool CanCopy { get { return true; } }
        public virtual bool CanCut { get { return true; } }
        public virtual bool CanDelete { get { return true; } }
        public virtual bool CanEditLabel { get { return true; } }
        public virtual bool CanExpandCollapse { get { return true; } }
        public virtual bool CanPasteAfter { get { return true; } }
        public virtual bool CanPasteBefore { get { return true; } }
        public virtual bool CanRunProperties { get { return true; } }

        /// <summary>
        /// The base node exposes no properties: setting any path throws, and TryGetProperty always
        /// returns the caller's default.
        /// </summary>
        public virtual void SetProperty (PropertyPath path, object value)
        {
            throw new ArgumentException ("Not a property of node: " + path);
        }

        public virtual object TryGetProperty (PropertyPath path, object defaultValue)
        {
            return defaultValue;
        }

        /// <summary>
        /// Disposes and clears the cached thumbnail so the next OnPaint redraws it from Source.
        /// </summary>
        public void FlushCachedBitmap ()
        {
            if (mCachedFrameImage != null)
            {
                mCachedFrameImage.Dispose ();
                mCachedFrameImage = null;
            }
        }

        /// <summary>
        /// Color precedence comes from assignment order: the toolbar gradient by default, gray when
        /// cut or dragged, the selected gradient otherwise when selected, and the pressed gradient
        /// last whenever the node is hot, overriding both.
        /// </summary>
        public virtual void OnPaint (LinkViewPaintEventArgs lve)
        {
            DrawContext dc = new DrawContext (lve.Inner);
            Font font = mView.Font;
            bool selected = mView.Selection.Contains (this);
            bool hot = (mView.HotNode == this);
            ProfessionalColorTable ct = ApplicationResources.Shared.ColorTable;
            Color b1 = ct.ToolStripGradientBegin;
            Color b2 = ct.ToolStripGradientEnd;

            if (mCut || mDragged)
            {
                b1 = Color.Gray;
                b2 = Color.LightGray;
                if (mCut)
                {
                    Image cut = LinkView.CutNodeImage;
                    if (LinkView.AltHotState && LinkView.CutNodeAltImage != null)
                        cut = LinkView.CutNodeAltImage;
                }
                else if (mDragged)
                {
                    Image dragged = LinkView.DraggedNodeImage;
                    if (LinkView.AltHotState && LinkView.DraggedNodeAltImage != null)
                        dragged = LinkView.DraggedNodeAltImage;
                }
            }
            else if (selected)
            {
                Image selectedImg = mSelectedImage;
                b1 = ct.ButtonSelectedGradientBegin;
                b2 = ct.ButtonSelectedGradientEnd;
            }

            if (mDrop && LinkView.DroppingFiles)
            {
                Image drop = LinkView.DropNodeImage;
                if (LinkView.AltHotState && LinkView.DropNodeAltImage != null)
                    drop = LinkView.DropNodeAltImage;
            }

            if (hot)
            {
                b1 = ct.ButtonPressedGradientBegin;
                b2 = ct.ButtonPressedGradientEnd;
            }

            // Layout worked example: with Bounds 100x80 and a 13 px font, the content is 90x70
            // after the 5 px margin, the text strip is the top 90x13 and the image area is the
            // 90x57 below it.
            int ofs = InnerMargin;
            Rectangle contentBounds = Bounds;
            contentBounds.Inflate (-ofs, -ofs);

            Rectangle textRect = contentBounds;
            textRect.Height = LinkView.Font.Height;

            Rectangle imgRect = contentBounds;
            imgRect.Y += textRect.Height;
            imgRect.Height -= textRect.Height;
            // An unnamed frame is labelled with its 1-based position among the movie's normal
            // frames.
            string text = mSource.Name;
            if (string.IsNullOrEmpty (text))
            {
                text = (mSource.Movie.NormalFrames.IndexOf (mSource) + 1).ToString ();
            }
            // The brush is disposed in finally so a failure while filling does not leak the GDI
            // object.
            Brush bkg = new LinearGradientBrush (contentBounds, b1, b2, LinearGradientMode.BackwardDiagonal);
            try
            {
                GraphicsHelper.FillRoundRect (dc, bkg, contentBounds, 4);
            }
            finally
            {
                if (bkg != null)
                {
                    bkg.Dispose ();
                }
            }
            // Only the 2 px selection pen is created here; the stock Pens are shared and must not
            // be disposed, which is why using wraps sel, which stays null in the other branches.
            Pen pen = null;
            Pen sel = null;
            if (mCut || mDragged) {
                pen = Pens.LightGray;
            }
            else if (selected)
            {
                sel = new Pen (Color.Black, 2);
                pen = sel;
            }
            else
            {
                pen = Pens.DarkGray;
            }
            using (sel)
            {
                GraphicsHelper.DrawRoundRect (dc, pen, contentBounds, 4);
            }

            // Continuing the example, the 90x57 image area is inset 10 px on each side to 70x37;
            // both sides are clamped to at least 5 px because a Bitmap cannot have zero or
            // negative size.
            Rectangle img = imgRect;
            img.Inflate (-10, -10);
            if (img.Height < 5)
            {
                img.Height = 5;
            }
            if (img.Width < 5)
            {
                img.Width = 5;
            }

            // Stored so that InvalidateImage and the timer callbacks repaint exactly the thumbnail
            // drawn last.
            mImageBounds = img;

            // Source draws into a bitmap-local rectangle at the origin, and the result is then
            // copied to the tile's image location.
            if (mCachedFrameImage == null)
            {                
                mCachedFrameImage = new Bitmap(mImageBounds.Width,mImageBounds.Height);
                using (Graphics g = Graphics.FromImage(mCachedFrameImage))
                {
                    DrawContext cache = new DrawContext (g);
                    Source.Draw(cache, new Rectangle(0,0,mImageBounds.Width,mImageBounds.Height));
                }                
            }            

            dc.DrawImage (mCachedFrameImage, mImageBounds.Location);
            dc.DrawRectangle (Pens.Gray, img);

            Color foreColor = mView.ForeColor;
            if (mCut || mDragged) {
                foreColor = Color.Gray;
            }
            // The label box is indented 10 px on each side and made 10 px taller than the font
            // height, and the text is centered vertically in it; for a 90x13 strip that gives
            // 70x23 starting 10 px in.
            Rectangle bounds = textRect;
            bounds.X += 10;
            bounds.Width -= 20;
            bounds.Height += 10;
            Brush b = new SolidBrush (foreColor);
            try
            {
                StringFormat format = new StringFormat (StringFormat.GenericTypographic);
                try
                {
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    dc.DrawString(text,LinkView.Font,b,bounds, format);
                }
                finally
                {
                    if (format != null)
                    {
                        format.Dispose ();
                    }
                }
            }
            finally
            {
                if (b != null)
                {
                    b.Dispose ();
                }
            }
        }

        /// <summary>
        /// Pen choice: gray at 1 px by default, the pressed gradient color when hot, and black at 2
        /// px when selected, which wins over hot because it is applied second. A single pen is
        /// shared by every link and disposed after the loop.
        /// </summary>
        public virtual void OnPaintLinks (LinkViewPaintEventArgs lve)
        {
            ProfessionalColorTable ct = ApplicationResources.Shared.ColorTable;
            Graphics g = lve.Inner.Graphics;
            Font font = mView.Font;
            bool selected = mView.Selection.Contains (this);
            bool hot = (mView.HotNode == this);
            int w = 1;
            Color c = Color.Gray;
            if (hot)
            {
                c = ct.ButtonPressedGradientBegin;
            }
            if (selected)
            {
                c = Color.Black;
                w = 2;
            }
            using (Pen p = new Pen (c, w))
            {
                foreach (LinkNode node in mLinkedNodes)
                {
                    node.OnPaint (lve, p);
                }
            }
        }

        /// <summary>
        /// Outgoing links painted by OnPaintLinks and measured by ComputeLinkBounds.
        /// </summary>
        List <LinkNode> mLinkedNodes = new List <LinkNode>();
        /// <summary>
        /// Frames this node links to, kept free of duplicates by AddFrameLink.
        /// </summary>
        List <FrameNode> mLinkedFrames = new List <FrameNode>();

        public IList <FrameNode> LinkedFrames { get { return mLinkedFrames; } }
        public IList <LinkNode> LinkedNodes { get { return mLinkedNodes; } }

        /// <summary>
        /// Starts from the node's own Bounds and widens it to include each linked frame. A link to
        /// a section or to no frame caps the bottom at 30 px below the node. Example: Bounds
        /// (0,0,100,80) and a linked frame at (200,0,100,120) give (0,0,300,120); adding a section
        /// link caps the bottom at 110, giving a height of 110.
        /// </summary>
        public Rectangle ComputeLinkBounds ()
        {   
            int minx = 0, miny = 0, maxx = 0, maxy = 0;
            minx = Bounds.X;
            miny = Bounds.Y;
            maxx = Bounds.Right;
            maxy = Bounds.Bottom;
            foreach (LinkNode ln in mLinkedNodes)
            {
                if (ln.LinkedFrame != null)
                {
                    minx = Math.Min (ln.LinkedFrame.Bounds.X, minx);
                    miny = Math.Min (ln.LinkedFrame.Bounds.Y, miny);
                    maxx = Math.Max (ln.LinkedFrame.Bounds.Right, maxx);
                    maxy = Math.Max (ln.LinkedFrame.Bounds.Bottom, maxy);
                }
                if (ln.LinkedSection != null ||ln.LinkedFrame == null)
                {
                    maxy = Math.Min (Bounds.Bottom + 30, maxy);
                }
            }
            return new Rectangle (minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// Linear Contains check; adding a frame that is already listed does nothing.
        /// </summary>
        public void AddFrameLink (FrameNode node)
        {
            if (!LinkedFrames.Contains (node))
            {
                LinkedFrames.Add (node);
            }
        }

        public void EnsureVisible ()
        {
            LinkView.ScrollToVisible (mBounds);
        }

        public void Invalidate ()
        {
            LinkView.InvalidateNode (Bounds);
        }

        /// <summary>
        /// Invalidates the ArrowLength-wide strip along the inside of the right edge, where the
        /// insert-after marker is drawn.
        /// </summary>
        public void InvalidateAfter ()
        {
            Rectangle inval = new Rectangle ();
            inval.X = Bounds.Right - LinkView.ArrowLength;
            inval.Y = Bounds.Y;
            inval.Width = LinkView.ArrowLength;
            inval.Height = Bounds.Height;
            LinkView.InvalidateNode (inval);
        }

        /// <summary>
        /// Invalidates the ArrowLength-wide strip just outside the left edge, where the
        /// insert-before marker is drawn.
        /// </summary>
        public void InvalidateBefore ()
        {
            Rectangle inval = new Rectangle ();
            inval.X = Bounds.X - LinkView.ArrowLength;
            inval.Y = Bounds.Y;
            inval.Width = LinkView.ArrowLength;
            inval.Height = Bounds.Height;
            LinkView.InvalidateNode (inval);
        }

        public void InvalidateForDrop ()
        {
            if (LinkView.DroppingFiles)
            {
                InvalidateImage ();
            }
            else if (LinkView.DropWhere == InsertWhere.Before)
            {
                InvalidateBefore ();
            }
            else
            {
                InvalidateAfter ();
            }
        }

        public void InvalidateImage ()
        {
            LinkView.Invalidate (mImageBounds);
        }

        /// <summary>
        /// Compares by reference against each entry of the selection and stops at the first match.
        /// </summary>
        public bool IsInside (Selection sel)
        {
            foreach (FrameNode n in sel)
            {
                if (this == n)
                {
                    return true;
                }
            }
            return false;
        }

        public Rectangle LinkBounds { get { return mLinkBounds; } set { mLinkBounds = value; } }
        public Rectangle Bounds { get { return mBounds; } set { mBounds = value; } }

        public Rectangle ImageBounds { get { return mImageBounds; } set { mImageBounds = value; } }
        /// <summary>
        /// A linear search in the view's collection; the result is -1 when the node is not in it.
        /// </summary>
        public int ChildIndex { get { return mView.Nodes.IndexOf (this); } }
        public ContextMenuStrip ContextMenuStrip { get { return mContextMenuStrip; } set { mContextMenuStrip = value; } }

        public LinkView LinkView { get { return mView; } set { mView = value; } }

        public static int InnerMargin { get { return 5; } }

        public FrameNode NextNode
        {
            get
            {
                int i = this.ChildIndex;
                int c = mView.Nodes.Count;
                // The last node has no successor.
                if (i == c - 1)
                {
                    return null;
                }
                return mView.Nodes [i + 1];
            }
        }

        public int NodeIndex { get { return mNodeIndex; } set { mNodeIndex = value; } }

        public FrameNode PrevNode
        {
            get
            {
                int i = this.ChildIndex;
                // The first node has no predecessor.
                if (i == 0)
                {
                    return null;
                }
                return mView.Nodes [i - 1];
            }
        }

        public MimicFrameFile Source { get { return mSource; } set { mSource = value; } }

        public void Remove()
        {
            mView.Nodes.Remove (this);
        }

        public object Tag { get { return mTag; } set { mTag = value; } }
        public string Text { get { return mText; } set { mText = value; } }
        public IUrl Url { get { return mUrl; } set { mUrl = value; } }

        /// <summary>
        /// Does nothing until a view is assigned; the collection sets LinkView before calling this.
        /// Init1 runs before InitText, so subclasses can prepare state that EditName depends on.
        /// </summary>
        public void Init ()
        {
            if (mView == null)
            {
                return;
            }
            Init1 ();
            InitText ();
        }

        public virtual void Init1()
        {
        }

        public virtual void InitText ()
        {
            // In the base class EditName returns Text, so this is a no-op unless a subclass
            // overrides EditName.
            Text = EditName;
        }

        /// <summary>
        /// The menu is built only once and cached; ReinitContextMenu drops the cache so the next
        /// call rebuilds it through BuildContextMenu.
        /// </summary>
        protected void InitContextMenu()
        {
            if (mContextMenuStrip == null)
            {
                ContextMenuStrip cms = Command.NewContextMenuStrip (LinkView);
                mContextMenuStrip = cms;
                BuildContextMenu (cms);
            }
            ContextMenuStrip = mContextMenuStrip;
        }

        protected virtual void BuildContextMenu (ContextMenuStrip ms)
        {
            new EditPropertiesCommand ().AddTo (LinkView, ms);
        }
       
        protected void ReinitContextMenu ()
        {
            mContextMenuStrip = null;
        }

        public virtual bool OnValidateNewLabel (string label)
        {
            return true;
        }

        /// <summary>
        /// Orders nodes by their position in the view. A null argument returns -1, so this node
        /// sorts before null; any non-FrameNode argument throws.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null)
            {
                return -1;
            }

            if (other is FrameNode)
            {
                return ChildIndex.CompareTo ((other as FrameNode).ChildIndex);
            }
            throw new ArgumentException("(Equals) object is not a FrameNode");
        }

        public bool OnCommand(CommandContext cc)
        {
            return false;
        }

    }
}
