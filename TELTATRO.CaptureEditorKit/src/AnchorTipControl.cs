/*
 * Draws a small 22×22 handle at the lower-right corner of a shape that supports an anchored tip;
 * pressing it asks the parent pane view to start moving that shape with its tip anchored. The
 * parent pane view calls DisplayShape with the current shape. DisplayShape keeps that shape,
 * converts its defining rectangle to pane coordinates through the parent, and then either hides
 * the handle or places it and starts the timer. The parent must be a CaptureEditorPaneView,
 * because DisplayShape and OnMouseDown cast Parent to that type. OnPaint draws a horizontal
 * gradient box and centres an image that is loaded on first display.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO;
using TELTATRO.Xml;
using TELTATRO.Xml.Text;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MoviePlayerKit.Commands;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CaptureEditorKit
{
	public class AnchorTipControl : CustomControl
	{		
		private Color mEndColor        = Color.Orange;
		private Color mStartColor =      Color.Yellow;
		private Color mAltEndColor     = Color.Orange;
		private Color mAltStartColor   = Color.LightYellow;
		private Color mAltBorderColor   = Color.DarkGray;
		private Color mBorderColor   =    Color.DarkGray;
		private Image mImage;
		private Shape mShape;
		public Shape  Shape { get { return mShape; } }
		
		private Rectangle mShapeTextBounds;
		
		public AnchorTipControl()
		{
			this.SuspendLayout();
			Width = 22;
			Height = 22;
			Visible = false;
			this.UseAltHotState = true;
			this.DoubleBuffered = true;
			Cursor = Cursors.SizeAll;
			
			this.ResumeLayout();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public void DisplayShape(Shape shape)
		{
			CaptureEditorPaneView paneView = (CaptureEditorPaneView)Parent;
			
			mShape = shape;
			
			// A shape without anchored-tip support is stored as null, so Shape returns null and
			// OnPaint draws nothing.
			if (shape != null && !shape.SupportsAnchoredTip)
				mShape = null;
			
			Rectangle visibleShapeRect = Rectangle.Empty;
			if (mShape != null)
			{
				visibleShapeRect = GraphicsHelper.ToRectangle(mShape.DefiningRectangle);
			}
			
			visibleShapeRect = paneView.FromShapeRectangle(visibleShapeRect);
			
			// The handle is hidden when no shape is passed, or when the shape's rectangle in pane
			// coordinates is under 30 pixels wide or tall.
			if (shape == null ||
			    visibleShapeRect.Width < 30 ||
			    visibleShapeRect.Height < 30)
			{
				StopTimer();
				if (Visible)
					Visible = false;
				return;
			}
			
			if (mImage == null)
			{
				Url url = new Url("resources:Images/CaptureEditor/AnchorTipHandle.bmp");
				mImage = ExternalImageManager.Shared.GetImage(url);
			}
				
			mShapeTextBounds = visibleShapeRect;
			
			Height = 22;
			Width = 22;

			
			// This puts the handle 5 pixels inside the bottom-right corner. For example, right 200
			// and bottom 150 give left 173 and top 123, so the handle covers 173–195 by 123–145.
			int left = mShapeTextBounds.Right - (Width + 5);
			int top  = mShapeTextBounds.Bottom - (Height + 5);
			// When the shape and position are unchanged, the handle only needs to be shown, so
			// repaint, tooltip and timer restart are skipped.
			if (shape == mShape && 
			    left == Left &&
			    top == Top)
			{
				Visible = true;
				return;
			}
			
			Left = left;
			Top  = top;

			Invalidate();
			SetToolTip("Move object with tip anchored");
			Visible = true;
			StartTimer();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			CaptureEditorPaneView paneView = (CaptureEditorPaneView)Parent;
			// The mouse point is converted from this control's client coordinates to the pane's
			// coordinates by way of screen coordinates.
			Point p = PointToScreen(e.Location);
			p = paneView.PointToClient(p);

			paneView.StartMovingBubbleWithAnchoredTip(mShape, p);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point p = base.PointToClient(Control.MousePosition);
			base.OnMouseMove(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (mShape == null)
				return;
			
			DrawContext dc = new DrawContext(e);	
			
			Rectangle rect = ClientRectangle;
			// The rectangle is shrunk by one pixel so that the border's right and bottom edges
			// fall inside the client area.
			rect.Width  -= 1;
			rect.Height -= 1;
			ColorTable table = ApplicationResources.Shared.ColorTable;
			
			Color startColor = mStartColor;
			Color endColor = mEndColor;
			Color borderColor = mBorderColor;

			// The alternate colours are used only when both this control's AltHotState and the
			// application-wide setting are on.
			if (AltHotState && ApplicationResources.Shared.UseAltHotState)
			{
				startColor = mAltStartColor;
				endColor   = mAltEndColor;
				borderColor = mAltBorderColor;
			}
			
			LinearGradientMode mode = LinearGradientMode.Horizontal;
            using (Brush brush = new LinearGradientBrush(rect, startColor, endColor, mode))
            {
            	dc.FillRectangle(brush, rect);
               	using (Pen pen = new Pen(borderColor))
               	{
    				dc.DrawRectangle(pen, rect);
               	}
            }
            
			Pen darkBlackPen  = Pens.DarkGray;
			Brush darkBlueBrush = Brushes.DarkSlateGray;
			
			Rectangle rr = ClientRectangle;
			// This centres the image. For example, a 22-pixel control and a 16-pixel image give an
			// offset of 11 − 8 = 3.
			int left  = (rr.Width  / 2) - (mImage.Width  / 2);
			int top   = (rr.Height / 2) - (mImage.Height / 2);
			
			GraphicsHelper.DrawTransparentImage(dc, mImage, left, top);
		}		
	}
}
