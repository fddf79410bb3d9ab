/*
 * Draws one link of a frame node in the link view. The link is a connector from its source area in
 * the owning frame, either to the linked frame or, when there is none, down to a stub that may
 * carry the linked section's name. OnPaint first finds the source rectangle, from a scaled shape
 * or from a strip at the owner's right edge, and then chooses the route. The geometry comes from
 * the owner's Bounds, ImageBounds and LinkedNodes and from the movie's outer size. The arrow head
 * is built once and kept between paints.
 */
namespace TELTATRO.MimicLinkBrowserKit
{
	using Generic = System.Collections.Generic;
	using IO = System.IO;
	using Data = System.Data;
	using Drawing = System.Drawing;
	using Text = System.Text;
	using Forms = System.Windows.Forms;
	using AppKit = TELTATRO.AppKit;
	using CoreKit = TELTATRO.CoreKit;
	using XmlKit = TELTATRO.XmlKit;
    using MovieKit = TELTATRO.MoviePlayerKit;

	public class LinkNode
    {
        Drawing.Rectangle mBounds;
        FrameNode mLinkedFrame;
        CoreKit.IUrl mLinkedSection;
        string mAction;
        FrameNode mOwner;
		MovieKit.ArrowHead mArrowHead;
        MovieKit.Shape mSourceShape;

        public MovieKit.Shape SourceShape
        {
            get { return mSourceShape; }
            set { mSourceShape = value; }
        }

        public CoreKit.IUrl LinkedSection
        {
            get { return mLinkedSection; }
            set { mLinkedSection = value; }
        }

        public string Action
        {
            get { return mAction; }
            set { mAction = value; }
        }

        public Drawing.Rectangle Bounds
        {
            get { return mBounds; }
            set { mBounds = value; }
        }

        public FrameNode Owner
        {
            get { return mOwner; }
            set { mOwner = value; }
        }

        public FrameNode LinkedFrame
        {
            get { return mLinkedFrame; }
            set { mLinkedFrame = value; }
        }

		/// <summary>
		/// These arrow-head sizes apply only to the red stub arrow; the arrow toward a linked frame
		/// does not set them.
		/// </summary>
		private int mArrowLength = 8;
		private int mArrowCenterLength = 4;

		public LinkNode(FrameNode owner)
        {
            mOwner = owner;
		}

        public virtual void OnPaint(LinkViewPaintEventArgs lve, Drawing.Pen pen)
		{
			AppKit.DrawContext g = new AppKit.DrawContext(lve.Inner);
            Drawing.Rectangle bounds = mOwner.Bounds;

            // A shape's path bounds are in movie coordinates and are scaled into the owner's image
            // area. Example: an image 200 wide and a movie outer width of 800 give sx 0.25, so a
            // shape at X 400 with width 80 lands at X 100 with width 20, plus the image's left
            // offset.
            if (mSourceShape != null)
            {
                if (mSourceShape.GraphicsPath == null)
                {
                    mSourceShape.Reinit();
                }

                Drawing.RectangleF shapeBounds = mSourceShape.GraphicsPath.GetBounds();

                Drawing.Rectangle i = mOwner.ImageBounds;
                float sx = (float)i.Width / (float)mOwner.Source.Movie.OuterWidth;
                
                Drawing.Rectangle j = mOwner.ImageBounds;
                float sy = (float)j.Height / (float)mOwner.Source.Movie.OuterHeight;

                shapeBounds.X *= sx;
                shapeBounds.Y *= sy;
                shapeBounds.Width *= sx;
                shapeBounds.Height *= sy;

                Drawing.Rectangle scaledRect = AppKit.GraphicsHelper.ToRectangle(shapeBounds);
                scaledRect.X += mOwner.ImageBounds.X;
                scaledRect.Y += mOwner.ImageBounds.Y;

                // Grows the rectangle by 2 pixels on each side, so 20 by 10 becomes 24 by 14.
                scaledRect.Inflate(2, 2);
                
                bounds = scaledRect;
            }
            else
            {
                // Without a shape, the source is a 10-pixel strip along the owner's right edge.
                bounds.X = bounds.Right - 10;
                bounds.Width = 10;
            }

            // With no linked frame, a red vertical stub runs from the source's bottom centre to 45
            // pixels below the owner.
            if (mLinkedFrame == null)
            {
                int x0 = bounds.X + bounds.Width/2;
                int y0 = bounds.Bottom;
                int x1 = x0;
                int y1 = (mOwner.Bounds.Bottom + 45);

                int linkIndex = 0;
				// Only shape links are staggered by their place in LinkedNodes, and each step adds
				// the label height plus 9. With a 13-pixel font, the link at index 2 ends 44
				// pixels lower.
				if (mSourceShape != null)
				{
					linkIndex = mOwner.LinkedNodes.IndexOf(this);
					y1 += (linkIndex * (lve.Font.Height + 4 + 5));					
				}

                // The section name sits in a 48-pixel rounded box just below the stub. The text is
                // inset 3 pixels on each side and ends in an ellipsis when it is too long.
                if (mLinkedSection != null)
                {
                    Drawing.Rectangle rect = new Drawing.Rectangle();
                    
                    rect.Width = 48;
                    rect.X = x0 - 5;
                    rect.Y = y1 + 5;
                    rect.Height = lve.Font.Height + 4;
                    AppKit.GraphicsHelper.DrawRoundRect(g, Drawing.Pens.Black, rect, 4);

                    Drawing.StringFormat stringFormat = 
                        new System.Drawing.StringFormat(Drawing.StringFormat.GenericTypographic);


                    try
                    {
                        stringFormat.Trimming = Drawing.StringTrimming.EllipsisCharacter;
                        stringFormat.LineAlignment = Drawing.StringAlignment.Center;
                        rect.Width -= 6;
                        rect.X += 3;

                        g.DrawString(mLinkedSection.Name, lve.Font, Drawing.Brushes.Black, 
                            rect, stringFormat);
                    }
                    finally
                    {
                        stringFormat.Dispose();
                    }
                }

                Drawing.Color arrowColor = Drawing.Color.Red;
                // A red pen with the caller's width; it is created here and so is disposed here.
                Drawing.Pen arrowPen = new Drawing.Pen(arrowColor, pen.Width);

                try
                {
                    g.DrawLine(arrowPen, x0, y0, x1, y1);

                    // Built from the stub's endpoints on the first paint, then reused from
                    // mArrowHead.
                    if (mArrowHead == null)
                    {
                        mArrowHead = new MovieKit.ArrowHead(x0, y0, x1, y1,
                            MovieKit.ArrowPosition.OffsetFromEnd, true);
					    mArrowHead.FillColor = arrowColor;
						mArrowHead.LineColor = arrowColor;
					    mArrowHead.CenterLength = mArrowCenterLength;
					    mArrowHead.Length = mArrowLength;
                    }

                    MovieKit.ShapePaintEventArgs spea =
                        new MovieKit.ShapePaintEventArgs(lve.Inner, null);
                
				    mArrowHead.Draw(spea);
                }
                finally
                {
                    arrowPen.Dispose();
                }
            }
            else
            {
                // With a linked frame, an elbow line runs vertically from the source and then
                // horizontally at the target's middle height. A higher target is reached from the
                // source top and entered at its right edge; otherwise the line leaves the source
                // bottom and enters the target's left edge.
                Drawing.Rectangle targetRect = mLinkedFrame.Bounds;
                
                int x0, y0, x1, y1, x2, y2;

                if (targetRect.Y < bounds.Y)
                {
                    x0 = bounds.X + bounds.Width/2;
                    y0 = bounds.Top;
                    x2 = targetRect.Right;
                    y2 = targetRect.Y + targetRect.Height/2;

                    x1 = x0;
                    y1 = y2;                    
                }
                else
                {
                    x0 = bounds.X + bounds.Width/2;
                    y0 = bounds.Bottom;
                    x2 = targetRect.X;
                    y2 = targetRect.Y + targetRect.Height/2;

                    x1 = x0;
                    y1 = y2;
                }
				
                g.DrawLine(pen, x0, y0, x1, y1);
				g.DrawLine(pen, x1, y1, x2, y2);                

                // Cached as above, placed on the horizontal leg, with no colours or sizes set
                // here.
                if (mArrowHead == null)
                {
                    mArrowHead = new MovieKit.ArrowHead(x1, y1, x2, y2,
					    MovieKit.ArrowPosition.OffsetFromEnd, true);
				}

			    MovieKit.ShapePaintEventArgs spea = 
                    new MovieKit.ShapePaintEventArgs(lve.Inner, null);
				mArrowHead.Draw(spea);
			}
		}
	}
}
