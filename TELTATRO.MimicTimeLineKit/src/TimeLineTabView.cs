/*
 * Draws the timeline's left header column: a 22-pixel header band with lock-all and hide-all
 * buttons, and below it each shape node's own buttons, clipped so they stay under the band. Mouse
 * moves update which header button is hot, are passed to every node, and then refresh the hovered
 * node type, cursor and tooltip. A click on a header button briefly selects all nodes, runs one
 * property operation over them and restores the prior selection; other clicks go to the nodes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicTimeLineKit
{
	/// <summary>
	/// Pairs a mouse event with the header column it came from; nodes see only its Location.
	/// </summary>
	internal class HeaderColumnMouseEventArgs
	{
		readonly MouseEventArgs MouseEventArgs;
		internal readonly HeaderColumnControl HeaderColumn;

		internal Point Location
		{
			get {
				return MouseEventArgs.Location;
			}
		}

		internal HeaderColumnMouseEventArgs(HeaderColumnControl headerColumn, MouseEventArgs e)
		{
			HeaderColumn = headerColumn;
			MouseEventArgs = e;
		}
	}

	internal class HeaderColumnControl: CustomControl
	{
		TimeLineView TimeLineView
		{
			get {
				return ((TimeLinePaneView)Parent).TimeLineView;
			}
		}

		TimeLineNodeCollection NodeCollection
		{
			get {
				return TimeLineView.ShapeNodes;
			}
		}

		/// <summary>
		/// The lock button spans x 0 to 22 and the eye button 22 to 44, both inside the 22-pixel
		/// header band.
		/// </summary>
		static readonly Rectangle smLockBounds = new Rectangle(0, 0, 22, 22);
		Rectangle LockBounds { get { return smLockBounds; } }
		static readonly Rectangle smEyeBounds = new Rectangle(22, 0, 22, 22);
		Rectangle EyeBounds { get { return smEyeBounds; } }

		/// <summary>
		/// Hover flags; a change invalidates only that button's rectangle so its image is redrawn.
		/// </summary>
		bool mLockButtonIsHot = false;
		bool LockButtonIsHot
		{
			get { return mLockButtonIsHot; }
			set { mLockButtonIsHot = value; }
		}

		bool mEyeButtonIsHot = false;
		bool EyeButtonIsHot
		{
			get { return mEyeButtonIsHot; }
			set { mEyeButtonIsHot = value; }
		}

		/// <summary>
		/// Holds the last text passed to SetToolTip, so the tooltip is reset only when the text
		/// changes.
		/// </summary>
		string mLastToolTip;
		string LastToolTip
		{
			get { return mLastToolTip; }
			set { mLastToolTip = value; }
		}

		public HeaderColumnControl()
		{
			SuspendLayout();

			Width = 66;
			Dock = DockStyle.Left;

			ResizeRedraw = true;
			DoubleBuffered = true;

			ResumeLayout();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			int headerHeight = 22;
			// paint TimeLineBar:
			using (Brush bb = new SolidBrush(SystemColors.ButtonFace)) {
				g.FillRectangle(bb, new Rectangle(Bounds.Left, Bounds.Top, Bounds.Width, headerHeight));
			}
			g.DrawLine(Pens.Black, new Point(0, headerHeight - 1), new Point(Bounds.Right, headerHeight - 1));
			g.DrawLine(Pens.Black, new Point(Bounds.Right - 1, 0), new Point(Bounds.Right - 1, Bounds.Bottom));

			DrawButtons(g);

			Rectangle nodeArea = Bounds;
			nodeArea.Y = headerHeight;
			nodeArea.Height -= headerHeight;

			// Clipping to the area under the header keeps node buttons off the header band. The
			// previous clip is restored in finally even if a node's drawing throws.
			using (Region region = new Region(nodeArea)) {
				Region saveClip = g.Clip;
				try {
					g.Clip = region;
					foreach (TimeLineNode node in NodeCollection) {
						node.DrawButtons(g);
					}
				} finally {
					g.Clip = saveClip;
				}
			}
		}

		void DrawButtons(Graphics g)
		{
			int padding = 2;

			// No nodes gives inactive, hovered gives hover, all locked gives active, none locked
			// gives inactive, and a mix gives partial. The eye works the other way round: all
			// hidden shows inactive and none hidden shows active.
			Image image = !NodeCollection.Any()
				? TimeLineNode.InactiveLockButtonImage
				: LockButtonIsHot
					? TimeLineNode.HoverLockButtonImage
					: NodeCollection.All(node => node.LockedInEditor)
						? TimeLineNode.ActiveLockButtonImage
						: NodeCollection.All(node => !node.LockedInEditor)
							? TimeLineNode.InactiveLockButtonImage
							: TimeLineNode.PartialLockButtonImage;

			Point p;
			p = LockBounds.Location;
			p.Offset(padding, padding);
			g.DrawImage(image, new Rectangle(p, image.Size));
			image = !NodeCollection.Any()
				? TimeLineNode.InactiveEyeButtonImage
				: EyeButtonIsHot
					? TimeLineNode.HoverEyeButtonImage
					: NodeCollection.All(node => node.HiddenInEditor)
						? TimeLineNode.InactiveEyeButtonImage
						: NodeCollection.All(node => !node.HiddenInEditor)
							? TimeLineNode.ActiveEyeButtonImage
							: TimeLineNode.PartialEyeButtonImage;
			p = EyeBounds.Location;
			p.Offset(padding, padding);
			g.DrawImage(image, new Rectangle(p, image.Size));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			bool oldLockButtonIsHot = LockButtonIsHot;
			bool newLockButtonIsHot = LockBounds.Contains(e.Location);
			// Invalidate only queues a repaint, so setting the flag afterwards still paints the
			// new state.
			if (oldLockButtonIsHot != newLockButtonIsHot) {
				Invalidate(LockBounds);
				LockButtonIsHot = newLockButtonIsHot;
			}
			bool oldEyeButtonIsHot = EyeButtonIsHot;
			bool newEyeButtonIsHot = EyeBounds.Contains(e.Location);
			if (oldEyeButtonIsHot != newEyeButtonIsHot) {
				Invalidate(EyeBounds);
				EyeButtonIsHot = newEyeButtonIsHot;
			}
			var args = new HeaderColumnMouseEventArgs(this, e);
			foreach (TimeLineNode node in NodeCollection) {
				node.OnHeaderColumnMouseMove(args);
			}
			// These run after the nodes have handled the move, so they read the nodes' updated
			// state.
			UpdateHotNodeType();
			UpdateCursor();
			UpdateToolTip();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// With no nodes the header buttons do nothing.
			if (!NodeCollection.Any()) {
				return;
			}

			// All nodes are selected so the one LockedInEditor operation applies to each of them.
			// The target is locked only when no node is locked, so a mixed set unlocks: with 3
			// nodes and 1 locked, it runs Unlock All. The prior selection is restored in finally
			// even if the operation throws.
			if (LockBounds.Contains(e.Location)) {
				Selection oldSelection = TimeLineView.Selection;
				try {
					Selection newSelection = new Selection();
					foreach (TimeLineNode node in NodeCollection) {
						newSelection.Add(node);
					}
					TimeLineView.SetSelection(newSelection);
					TimeLineView.SyncSelection();
					bool lockedInEditor = NodeCollection.All(node => !node.LockedInEditor);

					string commandName = lockedInEditor ? "Lock All" : "Unlock All";
					TimeLineView.StartOperation(commandName);
					TimeLineView.RunSetPropertyOperation("LockedInEditor", Value.GetStringValue(lockedInEditor), null);
					TimeLineView.RunOperation();
				} finally {
					TimeLineView.SetSelection(oldSelection);
					TimeLineView.SyncSelection();
				}
			} else if (EyeBounds.Contains(e.Location)) {
				Selection oldSelection = TimeLineView.Selection;
				try {
					Selection newSelection = new Selection();
					foreach (TimeLineNode node in NodeCollection) {
						newSelection.Add(node);
					}
					TimeLineView.SetSelection(newSelection);
					TimeLineView.SyncSelection();
					// Works like the lock branch: nodes are hidden only when none is hidden, so a
					// mixed set is revealed.
					bool hiddenInEditor = NodeCollection.All(node => !node.HiddenInEditor);

					string commandName = hiddenInEditor ? "Hide All" : "Reveal All";
					TimeLineView.StartOperation(commandName);
					TimeLineView.RunSetPropertyOperation("HiddenInEditor", Value.GetStringValue(hiddenInEditor), null);
					TimeLineView.RunOperation();
				} finally {
					TimeLineView.SetSelection(oldSelection);
					TimeLineView.SyncSelection();
				}
			} else {
				// Clicks outside both header buttons go to every node.
				var args = new HeaderColumnMouseEventArgs(this, e);
				foreach (TimeLineNode node in NodeCollection) {
					node.OnHeaderColumnMouseUp(args);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			var args = new HeaderColumnMouseEventArgs(this, e);
			foreach (TimeLineNode node in NodeCollection) {
				node.OnHeaderColumnMouseDown(args);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// Leaving clears both hover flags, tells each node, and then clears HotNodeType.
			bool oldLockButtonIsHot = LockButtonIsHot;
			bool newLockButtonIsHot = false;
			if (oldLockButtonIsHot != newLockButtonIsHot) {
				Invalidate(LockBounds);
				LockButtonIsHot = newLockButtonIsHot;
			}

			bool oldEyeButtonIsHot = EyeButtonIsHot;
			bool newEyeButtonIsHot = false;
			if (oldEyeButtonIsHot != newEyeButtonIsHot) {
				Invalidate(EyeBounds);
				EyeButtonIsHot = newEyeButtonIsHot;
			}
			foreach (TimeLineNode node in NodeCollection) {
				node.OnHeaderColumnMouseLeave(this);
			}

			TimeLineView.HotNodeType = null;
		}


		/// <summary>
		/// The first node whose shape button is hot sets HotNodeType; if none is hot, it is
		/// cleared.
		/// </summary>
		void UpdateHotNodeType()
		{
			bool found = false;
			foreach (TimeLineNode node in NodeCollection) {
				if (node.ShapeButtonIsHot) {
					TimeLineView.HotNodeType = node.TypeLabel;
					found = true;
					break;
				}
			}
			if (!found) {
				TimeLineView.HotNodeType = null;
			}
		}

		/// <summary>
		/// Order of priority: no nodes gives the arrow, a hot header button gives the hand, and
		/// otherwise the first node that offers a cursor wins; the arrow is the fallback.
		/// </summary>
		void UpdateCursor()
		{
			Cursor c = null;
			if (!NodeCollection.Any()) {
				c = null;
			} else if (LockButtonIsHot || EyeButtonIsHot) {
				c = Cursors.Hand;
			} else {
				foreach (TimeLineNode node in NodeCollection) {
					Cursor c2 = node.GetHeaderColumnCursor();
					if (c2 != null) {
						c = c2;
						break;
					}
				}
			}
			if (c == null) {
				c = Cursors.Arrow;
			}
			Cursor = c;
		}

		/// <summary>
		/// Follows the same priority as the cursor. The lock and eye texts name the action a click
		/// would run, matching the choice made in OnMouseUp.
		/// </summary>
		void UpdateToolTip()
		{
			string s = null;
			if (!NodeCollection.Any()) {
				s = null;
			} else if (LockButtonIsHot) {
				s = NodeCollection.All(node => !node.LockedInEditor) ? "Lock All" : "Unlock All";
			} else if (EyeButtonIsHot) {
				s = NodeCollection.All(node => !node.HiddenInEditor) ? "Hide All" : "Reveal All";
			} else {
				foreach (TimeLineNode node in NodeCollection) {
					string s2 = node.GetHeaderColumnToolTip();
					if (!string.IsNullOrEmpty(s2)) {
						s = s2;
						break;
					}
				}
			}

			if (s != mLastToolTip) {
				SetToolTip(s);
				mLastToolTip = s;
			}
		}
	}
}
