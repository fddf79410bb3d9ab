/*
 * Builds the start page from painted, clickable cells. A ControlCell draws its image and text
 * itself and runs its Command when clicked. A RoundCornerCellControl keeps a list of such cells;
 * each layout pass brings its child controls in line with that list and stacks them below a title.
 * StartPageView fills one box with tasks and another with recent files, and adds a News link and
 * an "Opened" line that a timer clears. Callers change a box's Cells list and then call
 * PerformLayout to show the change. StartPage is a pane that hosts one StartPageView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.AppKit.ExtendedControls;
using TELTATRO.CoreKit;

namespace TELTATRO.StartPageKit
{
	// A clickable line with an image and a text; a click runs its command.
	public class ControlCell : Control
	{
		/// <summary>
		/// Picks both the height (22 px for Cell, 28 px for Task) and the font size used when
		/// painting.
		/// </summary>
		private CellStyle mCellStyle = CellStyle.Cell;
		private Command mCommand;
		private Image mImage;
		private string mToolTipText;
		/// <summary>
		/// True while the mouse is over the cell; OnPaint then underlines the text and draws it in
		/// the HotTrack colour.
		/// </summary>
		private bool mHot;

		public event EventHandler OnCellClicked;

		public ControlCell()
		{
			// The cell paints itself with double buffering, and ResizeRedraw repaints it on resize
			// because the text is cut to the width with an ellipsis.
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			Height = 22;
		}

		public CellStyle CellStyle
		{
			get { return mCellStyle; }
			set
			{
				mCellStyle = value;
				// The layout of RoundCornerCellControl reads this height to stack cells, so a
				// change only shows after that control lays out again.
				Height = value == CellStyle.Task ? 28 : 22;
				Invalidate();
			}
		}

		public Command Command
		{
			get { return mCommand; }
			set { mCommand = value; }
		}

		public Image Image
		{
			get { return mImage; }
			set
			{
				mImage = value;
				Invalidate();
			}
		}

		public string ToolTipText
		{
			get { return mToolTipText; }
			set
			{
				mToolTipText = value;
				ApplicationResources.Shared.ToolTip.SetToolTip(this, value);
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			mHot = true;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			mHot = false;
			Invalidate();
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			// base.OnClick has already raised Click; this check keeps a disabled cell, such as the
			// empty-list placeholder, from running its command or OnCellClicked.
			if (!Enabled)
			{
				return;
			}
			if (mCommand != null)
			{
				// The command runs before any OnCellClicked handler.
				CommandRouter.TryInvoke(this, this, mCommand);
			}
			if (OnCellClicked != null)
			{
				OnCellClicked(this, e);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = 4;
			if (mImage != null)
			{
				// The image is 16×16 and centred vertically: in a 28 px Task cell its top is at 6.
				// The text then starts at x = 26 instead of 4.
				e.Graphics.DrawImage(mImage, new Rectangle(x, (Height - 16) / 2, 16, 16));
				x += 22;
			}
			FontStyle style = mHot && Enabled ? FontStyle.Underline : FontStyle.Regular;
			// Task text is 1.5 points larger than the control's font.
			float size = mCellStyle == CellStyle.Task ? Font.Size + 1.5f : Font.Size;
			using (Font font = new Font(Font.FontFamily, size, style))
			{
				// Disabled cells use GrayText, hovered cells HotTrack, all others ForeColor.
				Color color = Enabled ? (mHot ? SystemColors.HotTrack : ForeColor) : SystemColors.GrayText;
				TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(x, 0, Width - x, Height), color, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			}
		}
	}

	public interface IStartPage
	{
		StartPageView StartPageView { get; }
	}

	// The start page pane.
	public class StartPage : PaneView, IStartPage
	{
		private StartPageView mStartPageView = new StartPageView();
		private Image mSmallTypeImage;

		public StartPage()
		{
			mStartPageView.Dock = DockStyle.Fill;
			Controls.Add(mStartPageView);
		}

		public StartPageView StartPageView
		{
			get { return mStartPageView; }
		}

		public Image SmallTypeImage
		{
			get { return mSmallTypeImage; }
			set { mSmallTypeImage = value; }
		}
	}

	// Tasks on the left, recent files on the right, and a line for what was opened last.
	public class StartPageView : Panel
	{
		private RoundCornerCellControl mTasks = new RoundCornerCellControl();
		private RoundCornerCellControl mRecent = new RoundCornerCellControl();
		private LinkLabel mNews = new LinkLabel();
		private Label mLoaded = new Label();
		private Timer mLoadedTimer = new Timer();
		/// <summary>
		/// While this is null the News link stays hidden, so its click handler never runs without a
		/// URL.
		/// </summary>
		private IUrl mDownloadUrl;

		public StartPageView()
		{
			BackColor = Color.WhiteSmoke;
			Padding = new Padding(12);
			mTasks.Text = "Tasks";
			mTasks.Dock = DockStyle.Left;
			mTasks.Width = 320;
			mRecent.Text = "Recent Files";
			mRecent.Dock = DockStyle.Fill;
			// A 12 px spacer between the tasks box and the recent-files box.
			Panel gap = new Panel();
			gap.Dock = DockStyle.Left;
			gap.Width = 12;
			mLoaded.Dock = DockStyle.Bottom;
			mLoaded.Height = 24;
			mLoaded.TextAlign = ContentAlignment.MiddleLeft;
			mLoaded.ForeColor = SystemColors.HotTrack;
			mNews.Dock = DockStyle.Bottom;
			mNews.Height = 24;
			mNews.Text = "News";
			mNews.Visible = false;
			mNews.LinkClicked += delegate
			{
				new UserAssistent().TrySendFile("default", mDownloadUrl);
			};
			// The timer acts once: its first tick stops it and clears the "Opened" text, 4 s after
			// the last start.
			mLoadedTimer.Interval = 4000;
			mLoadedTimer.Tick += delegate
			{
				mLoadedTimer.Stop();
				mLoaded.Text = "";
			};
			// WinForms docks the last-added control first, so News and then the Opened line take
			// the bottom, Tasks and the gap take the left, and Recent (added first) fills what is
			// left.
			Controls.Add(mRecent);
			Controls.Add(gap);
			Controls.Add(mTasks);
			Controls.Add(mLoaded);
			Controls.Add(mNews);
		}

		public RoundCornerCellControl RecentListControl
		{
			get { return mRecent; }
		}

		// The page of news the start page links to.
		public IUrl DownloadUrl
		{
			get { return mDownloadUrl; }
			set
			{
				mDownloadUrl = value;
				mNews.Visible = value != null;
			}
		}

		public ControlCell AddTask(Command command)
		{
			ControlCell cell = new ControlCell();
			cell.CellStyle = CellStyle.Task;
			cell.Command = command;
			cell.Image = command.Image;
			cell.Text = Command.StripTitle(command.MenuTitle);
			cell.Cursor = Cursors.Hand;
			// Without PerformLayout the new cell would not become a child control or be
			// positioned.
			mTasks.Cells.Add(cell);
			mTasks.PerformLayout();
			return cell;
		}

		// Lists the files (each once, at most 12), a click opens one.
		public void LoadRecentList(UrlList urls)
		{
			mRecent.Cells.Clear();
			List<string> seen = new List<string>();
			foreach (IUrl url in urls)
			{
				// Duplicates are matched on the lower-cased URL text, so "C:\A.txt" and "c:\a.TXT"
				// give one cell, keeping the first casing.
				string key = url.ToString().ToLowerInvariant();
				// Once 12 cells exist, every remaining URL is skipped.
				if (seen.Contains(key) || mRecent.Cells.Count >= 12)
				{
					continue;
				}
				seen.Add(key);
				ControlCell cell = new ControlCell();
				// Each cell gets its own command carrying its URL as DefaultArgument, so a click
				// opens that file through CommandRouter.
				cell.Command = new FileOpenRecentFileCommand();
				cell.Command.DefaultArgument = url;
				cell.Image = ExternalImageManager.Shared.GetSmallImageForExtension(url);
				cell.Text = url.NameWithoutExtension;
				cell.ToolTipText = url.ToUIString();
				cell.Cursor = Cursors.Hand;
				mRecent.Cells.Add(cell);
			}
			if (mRecent.Cells.Count == 0)
			{
				// The placeholder is disabled, so it paints grey and ignores clicks.
				ControlCell empty = new ControlCell();
				empty.Text = "(The recent file list is empty)";
				empty.Enabled = false;
				mRecent.Cells.Add(empty);
			}
			// Clearing Cells does not remove the old controls; this layout pass removes them and
			// attaches the new cells.
			mRecent.PerformLayout();
		}

		// Shows for a moment which file was opened.
		public void StartLoadedAnimation(IUrl url)
		{
			mLoaded.Text = "Opened " + url.ToUIString();
			// Stopping before starting restarts the 4 s countdown, so a second open keeps its text
			// on screen for the full interval.
			mLoadedTimer.Stop();
			mLoadedTimer.Start();
		}
	}
}

// The two pieces 012's getting-started page takes from here through TELTATRO.AppKit.ExtendedControls.
namespace TELTATRO.AppKit.ExtendedControls
{
	using TELTATRO.StartPageKit;

	/// <summary>
	/// Selects a ControlCell's height and text size.
	/// </summary>
	public enum CellStyle
	{
		// A line of a list (e.g. a recent file).
		Cell,
		// A task: a command in larger type.
		Task
	}

	// A titled box with round corners around a column of cells.
	public class RoundCornerCellControl : Control
	{
		/// <summary>
		/// Height of the title band; the first cell starts 4 px below it, at y = 30.
		/// </summary>
		private const int TitleHeight = 26;
		private List<ControlCell> mCells = new List<ControlCell>();

		public RoundCornerCellControl()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			BackColor = Color.White;
		}

		// The cells, top to bottom; PerformLayout shows changes.
		public List<ControlCell> Cells
		{
			get { return mCells; }
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			// Removes every child that is not in Cells. The loop runs backward so that RemoveAt
			// does not shift indices not yet visited.
			for (int n = Controls.Count - 1; n >= 0; --n)
			{
				if (!mCells.Contains(Controls[n] as ControlCell))
				{
					Controls.RemoveAt(n);
				}
			}
			int y = TitleHeight + 4;
			foreach (ControlCell cell in mCells)
			{
				if (cell.Parent != this)
				{
					Controls.Add(cell);
				}
				cell.BackColor = BackColor;
				// Cells are inset 8 px on each side, with at least 10 px width. In a 320 px box
				// they are 304 px wide, and Task cells sit at y = 30, 60, 90.
				cell.SetBounds(8, y, Math.Max(10, Width - 16), cell.Height);
				y += cell.Height + 2;
			}
			base.OnLayout(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
			using (Pen pen = new Pen(SystemColors.ControlDark))
			{
				GraphicsHelper.DrawRoundRect(e.Graphics, pen, r, 6);
				// The separator under the title, inset to clear the rounded corners.
				e.Graphics.DrawLine(pen, 6, TitleHeight, Width - 7, TitleHeight);
			}
			using (Font font = new Font(Font, FontStyle.Bold))
			{
				TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(8, 0, Width - 16, TitleHeight), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
			}
		}
	}
}
