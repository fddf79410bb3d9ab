/*
 * Shows a picture at a chosen zoom with a crop rectangle kept in picture pixels. The left mouse
 * button moves that rectangle, resizes it by one of eight handles, draws a new one, or in hand
 * mode scrolls the view. A press records the dragged part from HitTest, the start point and the
 * rectangle at that moment, and each move rebuilds the rectangle from that snapshot plus the
 * pointer's offset, so rounding never accumulates. ToImage and FromImage convert between client
 * and picture pixels through the scale, the picture margin and the scroll position, and painting,
 * hit testing and dragging all go through them. Zoom commands end in SetScale, which clamps the
 * scale, resizes the scroll area, repaints and asks the owner editor, if any, to update its UI.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// The crop mode's view, laid over the whole pane: the uncropped picture with the crop
	/// rectangle, which the user drags (inside to move it, at a handle to size it, outside to draw
	/// a new one). It zooms on its own; in hand mode a drag scrolls. Rectangle is in picture
	/// pixels; it starts as the picture's current crop (or the whole picture).
	/// </summary>
	public class CropControl : UserControl
	{
		/// <summary>
		/// Side of a square handle in client pixels; GetHandles offsets by 7/2 = 3, so a handle
		/// covers three pixels either side of its point.
		/// </summary>
		const int HandleSize = 7;

		private Image mImage;
		/// <summary>
		/// Client-pixel margin before the picture at zero scroll; UpdateScrollSize adds it on both
		/// sides, and fit-to-width/height subtract it twice.
		/// </summary>
		private Point mImagePosition;
		private Rectangle mRectangle;
		/// <summary>
		/// Client pixels per picture pixel; SetScale keeps it within mMinScale..mMaxScale, 1/8 to
		/// 16 unless those are changed.
		/// </summary>
		private float mScale = 1f;
		private float mMinScale = 0.125f;
		private float mMaxScale = 16f;
		/// <summary>
		/// Flipped by OnEditToggleHandModeCommand; while set, a press scrolls (drag part 10)
		/// instead of hit testing the rectangle.
		/// </summary>
		private bool mHandMode;
		private Editor mOwnerEditor;

		// The drag: the part grabbed (-1 none, 0..7 handles, 8 inside, 9 new rectangle), where it
		// started (picture pixels, or client pixels in hand mode) and the rectangle then.
		private int mDragPart = -1;
		private Point mDragStart;
		private Rectangle mDragRectangle;
		/// <summary>
		/// Scroll offset when a hand drag began, stored positive because AutoScrollPosition reads
		/// back negated.
		/// </summary>
		private Point mDragScroll;

		public CropControl()
		{
			DoubleBuffered = true;
			AutoScroll = true;
			BackColor = SystemColors.AppWorkspace;
		}

		public Editor OwnerEditor { get { return mOwnerEditor; } set { mOwnerEditor = value; } }
		public float MinScale { get { return mMinScale; } set { mMinScale = value; } }
		public float MaxScale { get { return mMaxScale; } set { mMaxScale = value; } }

		public Point ImagePosition
		{
			get { return mImagePosition; }
			set { mImagePosition = value; UpdateScrollSize(); }
		}

		public Image Image
		{
			get { return mImage; }
			set
			{
				mImage = value;
				// Cleared first so a new picture never keeps the old crop; an empty value here
				// means "whole picture" below.
				mRectangle = Rectangle.Empty;
				// The pane's crop is used only when this control already sits in a
				// CaptureEditorPaneView whose image shape has scale-crop enabled.
				CaptureEditorPaneView view = Parent as CaptureEditorPaneView;
				if (view != null && view.ImageShape != null && view.ImageShape.Style.ImageScaleCropEnabled)
					mRectangle = view.ImageShape.Style.ImageScaleCropRectangle;
				if (mImage != null)
				{
					Rectangle all = new Rectangle(Point.Empty, mImage.Size);
					// Example: a stored crop (50,50,400,300) on a 300x200 picture is clipped to
					// (50,50,250,150).
					mRectangle = mRectangle.IsEmpty ? all : Rectangle.Intersect(mRectangle, all);
				}
				// With a null picture UpdateScrollSize does nothing, so the previous scroll size
				// stays.
				UpdateScrollSize();
				Invalidate();
			}
		}

		/// <summary>The crop, in picture pixels.</summary>
		public Rectangle Rectangle
		{
			get { return mRectangle; }
			set { mRectangle = value; Invalidate(); }
		}

		#region Coordinates

		private Point ToImage(Point p)
		{
			// Reverses FromImage: removes the non-positive scroll position and the margin, divides
			// by the scale and rounds; at scale 2, margin 10, no scroll, client x 30 gives picture
			// x 10.
			return new Point((int)Math.Round((p.X - AutoScrollPosition.X - mImagePosition.X) / mScale),
				(int)Math.Round((p.Y - AutoScrollPosition.Y - mImagePosition.Y) / mScale));
		}

		private Rectangle FromImage(Rectangle r)
		{
			// Example: picture (10,10,20,20) at scale 2, margin 5, no scroll, becomes client
			// (25,25,40,40).
			return Rectangle.Round(new RectangleF(r.X * mScale + mImagePosition.X + AutoScrollPosition.X, r.Y * mScale + mImagePosition.Y + AutoScrollPosition.Y,
				r.Width * mScale, r.Height * mScale));
		}

		private Rectangle[] GetHandles(Rectangle r)
		{
			// Handles run clockwise from top-left: 0 top-left, 1 top middle, 2 top-right, 3 right
			// middle, 4 bottom-right, 5 bottom middle, 6 bottom-left, 7 left middle; OnMouseMove
			// and CursorFor rely on this numbering.
			int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2, h = HandleSize / 2;
			Point[] p = { new Point(r.Left, r.Top), new Point(cx, r.Top), new Point(r.Right, r.Top), new Point(r.Right, cy),
				new Point(r.Right, r.Bottom), new Point(cx, r.Bottom), new Point(r.Left, r.Bottom), new Point(r.Left, cy) };
			Rectangle[] handles = new Rectangle[8];
			for (int i = 0; i < 8; i++)
				handles[i] = new Rectangle(p[i].X - h, p[i].Y - h, HandleSize, HandleSize);
			return handles;
		}

		private int HitTest(Point client)
		{
			Rectangle r = FromImage(mRectangle);
			Rectangle[] handles = GetHandles(r);
			// Handles are tested before the body, so a press on a handle that overlaps the
			// rectangle resizes rather than moves; where handles overlap, the lower number wins.
			for (int i = 0; i < handles.Length; i++)
			{
				if (handles[i].Contains(client))
					return i;
			}
			return r.Contains(client) ? 8 : 9;
		}

		private void UpdateScrollSize()
		{
			if (mImage != null)
				AutoScrollMinSize = new Size((int)(mImage.Width * mScale) + 2 * mImagePosition.X, (int)(mImage.Height * mScale) + 2 * mImagePosition.Y);
		}

		#endregion

		#region Painting and mouse

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (mImage == null)
				return;
			Graphics g = e.Graphics;
			// The whole picture in client pixels, drawn nearest-neighbour so zoomed pixels stay
			// square blocks.
			Rectangle all = FromImage(new Rectangle(Point.Empty, mImage.Size));
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			g.DrawImage(mImage, all);
			Rectangle r = FromImage(mRectangle);
			// The part that will be cut away is darkened.
			using (Region outside = new Region(all))
			using (Brush shade = new SolidBrush(Color.FromArgb(128, Color.Black)))
			{
				outside.Exclude(r);
				g.FillRegion(shade, outside);
			}
			using (Pen pen = new Pen(Color.White))
			{
				pen.DashStyle = DashStyle.Dash;
				g.DrawRectangle(pen, r);
			}
			foreach (Rectangle h in GetHandles(r))
			{
				g.FillRectangle(Brushes.White, h);
				g.DrawRectangle(Pens.Black, h);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only a left press on a loaded picture starts a drag.
			if (mImage == null || e.Button != MouseButtons.Left)
				return;
			Focus();
			if (mHandMode)
			{
				// 10 is the hand drag, beyond any part HitTest returns; its start point stays in
				// client pixels.
				mDragPart = 10;
				mDragStart = e.Location;
				mDragScroll = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
				return;
			}
			mDragPart = HitTest(e.Location);
			// The start point and snapshot that every later move is measured from.
			mDragStart = ToImage(e.Location);
			mDragRectangle = mRectangle;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (mImage == null)
				return;
			// With no drag under way, a move only sets the cursor for the part under the pointer.
			if (mDragPart < 0)
			{
				Cursor = mHandMode ? CaptureEditorCursors.HandCursor : CursorFor(HitTest(e.Location));
				return;
			}
			if (mDragPart == 10)
			{
				// Pointer travel scrolls the other way: a start offset of 100 with the pointer
				// moved 30 px right gives 70.
				AutoScrollPosition = new Point(mDragScroll.X - (e.X - mDragStart.X), mDragScroll.Y - (e.Y - mDragStart.Y));
				Invalidate();
				return;
			}
			Point p = ToImage(e.Location);
			int dx = p.X - mDragStart.X, dy = p.Y - mDragStart.Y;
			Rectangle r = mDragRectangle;
			int left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;
			switch (mDragPart)
			{
				// A handle moves only the edges it sits on; edges may cross, which the normalising
				// below turns into a flipped rectangle.
				case 0: left += dx; top += dy; break;
				case 1: top += dy; break;
				case 2: right += dx; top += dy; break;
				case 3: right += dx; break;
				case 4: right += dx; bottom += dy; break;
				case 5: bottom += dy; break;
				case 6: left += dx; bottom += dy; break;
				case 7: left += dx; break;
				case 8:
					// Moving keeps the size and stays inside the picture.
					left = Math.Min(Math.Max(r.Left + dx, 0), mImage.Width - r.Width);
					top = Math.Min(Math.Max(r.Top + dy, 0), mImage.Height - r.Height);
					right = left + r.Width;
					bottom = top + r.Height;
					break;
				default:
					// Part 9: a new rectangle from the press point to the pointer, in any
					// direction.
					left = mDragStart.X; top = mDragStart.Y; right = p.X; bottom = p.Y;
					break;
			}
			// Min/max reorder crossed edges before FromLTRB; the result is then clipped to the
			// picture.
			Rectangle result = Rectangle.FromLTRB(Math.Min(left, right), Math.Min(top, bottom), Math.Max(left, right), Math.Max(top, bottom));
			result.Intersect(new Rectangle(Point.Empty, mImage.Size));
			// A result with no width or height, or lying wholly outside, leaves the last valid
			// rectangle in place.
			if (result.Width > 0 && result.Height > 0)
			{
				mRectangle = result;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Ends any drag; the rectangle keeps its last value.
			mDragPart = -1;
		}

		private static Cursor CursorFor(int part)
		{
			switch (part)
			{
				case 0: case 4: return Cursors.SizeNWSE;
				case 2: case 6: return Cursors.SizeNESW;
				case 1: case 5: return Cursors.SizeNS;
				case 3: case 7: return Cursors.SizeWE;
				case 8: return Cursors.SizeAll;
				default: return Cursors.Cross;
			}
		}

		#endregion

		#region Commands (routed here by the pane while it crops)

		public bool OnEditToggleHandModeCommand(CommandContext cc)
		{
			// Each handler reports enabled/checked state in the update pass and acts otherwise,
			// returning true in both cases.
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				cc.Checked = mHandMode;
				return true;
			}
			mHandMode = !mHandMode;
			return true;
		}

		public bool OnViewScaleIncreaseCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mScale < mMaxScale;
				return true;
			}
			// Doubling and halving pass SetScale's clamp, so 12 doubled becomes 16.
			SetScale(mScale * 2);
			return true;
		}

		public bool OnViewScaleDecreaseCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mScale > mMinScale;
				return true;
			}
			SetScale(mScale / 2);
			return true;
		}

		public bool OnViewScaleToFitWidthCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mImage != null;
				return true;
			}
			// Example: (820 - 2*10) / 400 = 2 for an 820-wide client, margin 10 and a 400-wide
			// picture, then clamped.
			SetScale((float)(ClientSize.Width - 2 * mImagePosition.X) / mImage.Width);
			return true;
		}

		public bool OnViewScaleToFitHeightCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mImage != null;
				return true;
			}
			SetScale((float)(ClientSize.Height - 2 * mImagePosition.Y) / mImage.Height);
			return true;
		}

		public bool OnViewScale100Command(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mScale != 1f;
				return true;
			}
			SetScale(1f);
			return true;
		}

		public bool OnViewScaleSetCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				// Shown as a rounded percentage, e.g. scale 1.5 as "150%".
				cc.Value = String.Format("{0}%", Math.Round(mScale * 100f));
				return true;
			}
			Value val = new Value(cc.Argument);
			// An argument that Value does not mark as a percentage leaves the scale unchanged.
			if (val.IsPercent)
				SetScale((float)(val.NumberValue / 100f));
			return true;
		}

		private void SetScale(float scale)
		{
			// Every zoom change passes through here, so the scale never leaves
			// mMinScale..mMaxScale.
			mScale = Math.Min(Math.Max(scale, mMinScale), mMaxScale);
			UpdateScrollSize();
			Invalidate();
			if (mOwnerEditor != null)
				mOwnerEditor.UpdateUI();
		}

		#endregion
	}
}
