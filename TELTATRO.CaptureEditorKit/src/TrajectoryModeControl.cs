/*
 * Draws a small 22×22 button centred on the bottom-right corner of a CursorOvalShape. Clicking it
 * selects that shape and routes an EditAnimationTrajectoryModeCommand from the parent pane view.
 * The pane view calls DisplayShape to place or hide the button, and the parent must be a
 * CaptureEditorPaneView because Parent is cast to that type. Unlike the anchored-tip handle, no
 * minimum shape size is checked. The icon is taken from the trajectory command's own image.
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
	public class TrajectoryModeControl : CustomControl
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
		
		public TrajectoryModeControl()
		{
			this.SuspendLayout();
			Width = 22;
			Height = 22;
			Visible = false;
			this.UseAltHotState = true;
			this.DoubleBuffered = true;
			Cursor = Cursors.Cross;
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
			
			// Any shape that is not a CursorOvalShape is treated as no shape.
			if (shape != null && !(shape is CursorOvalShape))
				mShape = null;
			
			Rectangle visibleShapeRect = Rectangle.Empty;
			if (mShape != null)
			{
				visibleShapeRect = GraphicsHelper.ToRectangle(mShape.DefiningRectangle);
			}
			
			visibleShapeRect = paneView.FromShapeRectangle(visibleShapeRect);
			
			// Only a missing or non-oval shape hides the button, so it appears even on very small
			// ovals.
			if (mShape == null)
			{
				StopTimer();
				if (Visible)
					Visible = false;
				return;
			}
			
			if (mImage == null)
			{
				// The command is created once, only to borrow its Image as the icon.
				Command edit = new EditAnimationTrajectoryModeCommand();
				mImage = edit.Image;
			}
				
			mShapeTextBounds = visibleShapeRect;
			
			Height = 22;
			Width = 22;

			
			// The button is centred on the corner, straddling it. For example, right 200 and
			// bottom 150 give left 189 and top 139, so the button covers 189–211 by 139–161.
			int left = mShapeTextBounds.Right - Width / 2;
			int top  = mShapeTextBounds.Bottom - Height / 2;
			// When the shape and position are unchanged, the button is just made visible and the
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
			SetToolTip("Set trajectory");
			Visible = true;
			StartTimer();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			CaptureEditorPaneView paneView = (CaptureEditorPaneView)Parent;
			// The selection is set before the command is routed from the pane, so when the command
			// is invoked the selection holds exactly this shape.
			paneView.SetSelection(new Selection(mShape));
			
			CommandRouter.TryInvoke(paneView, this, new EditAnimationTrajectoryModeCommand());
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
			// The rectangle is reduced by one pixel so the drawn border stays within the client
			// area.
			rect.Width  -= 1;
			rect.Height -= 1;
			ColorTable table = ApplicationResources.Shared.ColorTable;
			
			Color startColor = mStartColor;
			Color endColor = mEndColor;
			Color borderColor = mBorderColor;

			// The alternate colours apply only when both the control's AltHotState and the
			// application-wide option are set.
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
			// This centres the icon in the client area. For example, a 22-pixel control and a
			// 16-pixel icon give an offset of 3.
			int left  = (rr.Width  / 2) - (mImage.Width  / 2);
			int top   = (rr.Height / 2) - (mImage.Height / 2);
			
			GraphicsHelper.DrawTransparentImage(dc, mImage, left, top);
		}		
	}
}
