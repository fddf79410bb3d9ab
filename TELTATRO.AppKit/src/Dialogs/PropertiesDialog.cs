using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A dialog with its pages on tabs (and optionally one more page below them, behind a splitter).
	/// The pages show the bag's values; a tab that is left saves its changes into NewPropertyBag, so
	/// the other pages see them. OK applies NewPropertyBag as one undoable operation of the caller
	/// (its RunApplyPropertyBagOperation, or OnAcceptOperationOriginator); a dialog run from a
	/// page leaves that to the page, which reads NewPropertyBag.
	/// </summary>
	public class PropertiesDialog : Dialog
	{
		private List<Dialog> mPages = new List<Dialog>();
		private TabControl mTabs;
		private Panel mBody;
		private ButtonBar mButtonBar;
		private Dialog mBottomPage;
		private CustomSplitContainer mSplitter;
		private bool mEnableSplitter;
		private string mStartupPage;
		private IOperationOriginator mOnAcceptOperationOriginator;
		private Size mPageSize = new Size(360, 240);
		private int mBottomHeight;

		public PropertiesDialog()
		{
			SuspendLayout();
			mButtonBar = new ButtonBar();
			mButtonBar.Dock = DockStyle.Bottom;
			mTabs = new TabControl();
			mTabs.Dock = DockStyle.Fill;
			mTabs.Deselecting += delegate (object sender, TabControlCancelEventArgs e)
			{
				Dialog page = PageOf(e.TabPage);
				if (page != null && page.HasInit)
					page.SaveToPropertyBag(NewPropertyBag);
			};
			mTabs.SelectedIndexChanged += delegate
			{
				Dialog page = PageOf(mTabs.SelectedTab);
				if (page != null && Visible)
					page.ActivatePage();
			};
			mBody = new Panel();
			mBody.Dock = DockStyle.Fill;
			mBody.Controls.Add(mTabs);
			Controls.Add(mBody);
			Controls.Add(mButtonBar);
			AcceptButton = mButtonBar.OKButton;
			CancelButton = mButtonBar.CancelButton;
			MinimizeBox = false;
			SizeGripStyle = SizeGripStyle.Show;
			Text = SharedStrings.DialogProperties;
			ResumeLayout(false);
		}

		public ButtonBar ButtonBar
		{
			get { return mButtonBar; }
		}

		public IEnumerable<Dialog> Pages
		{
			get { return mPages; }
		}

		protected override IEnumerable<Dialog> ChildPages
		{
			get
			{
				foreach (Dialog page in mPages)
					yield return page;
				if (mBottomPage != null)
					yield return mBottomPage;
			}
		}

		/// <summary>The page selected first (its name).</summary>
		public string StartupPage
		{
			get { return mStartupPage; }
			set
			{
				mStartupPage = value;
				if (value != null && mTabs.TabPages.ContainsKey(value))
					mTabs.SelectedTab = mTabs.TabPages[value];
			}
		}

		/// <summary>When set, OK runs the changes as an operation of this editor (its AddPropertyBagChanges).</summary>
		public IOperationOriginator OnAcceptOperationOriginator
		{
			get { return mOnAcceptOperationOriginator; }
			set { mOnAcceptOperationOriginator = value; }
		}

		public void AddPage(Dialog page)
		{
			AddPage(page, page.Name, page.Text);
		}

		public void AddPage(Dialog page, string name)
		{
			AddPage(page, name, page.Text);
		}

		/// <summary>Adds a tab titled with the title (the page's Text when null) for the page.</summary>
		public void AddPage(Dialog page, string name, string title)
		{
			Size size = page.ClientSize;
			TabPage tab = new TabPage(string.IsNullOrEmpty(title) ? (page.Text ?? name) : title);
			tab.Name = name ?? page.Name;
			mTabs.TabPages.Add(tab);
			mPages.Add(page);
			EmbedPage(page, tab);
			mPageSize = new Size(Math.Max(mPageSize.Width, size.Width), Math.Max(mPageSize.Height, size.Height));
			if (!HasInit)
				FitToPages();
			if (mStartupPage == tab.Name)
				mTabs.SelectedTab = tab;
		}

		/// <summary>The first page (or the bottom page) of the type, or null.</summary>
		public Dialog FindPageOfType(Type type)
		{
			foreach (Dialog page in ChildPages)
				if (type.IsInstanceOfType(page))
					return page;
			return null;
		}

		/// <summary>Shows the named page.</summary>
		public void SelectPage(string name)
		{
			if (name != null && mTabs.TabPages.ContainsKey(name))
				mTabs.SelectedTab = mTabs.TabPages[name];
		}

		private void FitToPages()
		{
			int bottom = mBottomPage != null ? mBottomHeight + 6 : 0;
			ClientSize = new Size(mPageSize.Width + 8, mPageSize.Height + 30 + bottom + mButtonBar.Height);
		}

		private Dialog PageOf(TabPage tab)
		{
			if (tab == null)
				return null;
			foreach (Control c in tab.Controls)
				if (c is Dialog)
					return (Dialog)c;
			return null;
		}

		/// <summary>A page shown below the tabs (a preview), for all of them.</summary>
		public Dialog BottomPage
		{
			get { return mBottomPage; }
			set
			{
				mBottomPage = value;
				mBottomHeight = value.ClientSize.Height;
				EmbedPage(value, Splitter.Panel2);
				if (!HasInit)
					FitToPages();
			}
		}

		/// <summary>Whether the user may move the line between the tabs and the bottom page.</summary>
		public bool EnableSplitter
		{
			get { return mEnableSplitter; }
			set
			{
				mEnableSplitter = value;
				Splitter.IsSplitterFixed = !value;
			}
		}

		/// <summary>The split between the tabs (above) and the bottom page (below).</summary>
		public CustomSplitContainer Splitter
		{
			get
			{
				if (mSplitter == null)
				{
					mSplitter = new CustomSplitContainer();
					mSplitter.Dock = DockStyle.Fill;
					mSplitter.Orientation = Orientation.Horizontal;
					mSplitter.IsSplitterFixed = !mEnableSplitter;
					mBody.Controls.Remove(mTabs);
					mSplitter.Panel1.Controls.Add(mTabs);
					mBody.Controls.Add(mSplitter);
				}
				return mSplitter;
			}
		}

		protected override void SelectPageOf(Dialog page)
		{
			foreach (TabPage tab in mTabs.TabPages)
				if (PageOf(tab) == page)
					mTabs.SelectedTab = tab;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The bottom page gets its own height, the tabs the rest.
			if (mSplitter != null && mBottomPage != null)
			{
				int distance = mSplitter.Height - mBottomHeight - mSplitter.SplitterWidth;
				int max = mSplitter.Height - mSplitter.Panel2MinSize - mSplitter.SplitterWidth;
				if (max > mSplitter.Panel1MinSize)
					mSplitter.SplitterDistance = Math.Max(mSplitter.Panel1MinSize, Math.Min(distance, max));
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Dialog page = PageOf(mTabs.SelectedTab);
			if (page != null)
				page.ActivatePage();
			if (mBottomPage != null)
				mBottomPage.ActivatePage();
		}

		/// <summary>
		/// Applies the changes when the dialog was run for a view or editor (not from another
		/// dialog's page, which applies them itself).
		/// </summary>
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
			if (RootDialog != this || LiveApply || NewPropertyBag.Count == 0 || PreviewMode)
				return;
			if (mOnAcceptOperationOriginator != null)
			{
				// The editor adds the changes that apply the bag to what it edits (its selected entries).
				Editor editor = mOnAcceptOperationOriginator as Editor;
				if (editor != null)
				{
					Operation op = editor.StartOperation(Text);
					op.Originator = mOnAcceptOperationOriginator;
					editor.AddPropertyBagChanges(op, NewPropertyBag);
					op.Run();
				}
				return;
			}
			if (Caller != TopCaller)
				return;
			ApplyPropertyBag(NewPropertyBag, Text);
		}
	}

	/// <summary>The row of buttons under a properties dialog's pages: an extra button (hidden), OK, Cancel.</summary>
	public class ButtonBar : Panel
	{
		private Button mExtra;
		private Button mOK;
		private Button mCancel;

		public ButtonBar()
		{
			Height = 40;
			mExtra = NewButton("", 12, AnchorStyles.Left);
			mExtra.Visible = false;
			mOK = NewButton(SharedStrings.DialogOK, 0, AnchorStyles.Right);
			mCancel = NewButton(SharedStrings.DialogCancel, 0, AnchorStyles.Right);
			mCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { mExtra, mOK, mCancel });
			Layout += delegate
			{
				mCancel.Location = new Point(Width - 12 - mCancel.Width, 8);
				mOK.Location = new Point(mCancel.Left - 6 - mOK.Width, 8);
			};
		}

		private Button NewButton(string text, int x, AnchorStyles side)
		{
			Button b = new Button();
			b.Text = text;
			b.Size = new Size(75, 25);
			b.Location = new Point(x, 8);
			b.Anchor = side | AnchorStyles.Bottom;
			return b;
		}

		/// <summary>A button the caller can show for its own action (left side).</summary>
		public Button ExtraButton
		{
			get { return mExtra; }
		}

		public Button OKButton
		{
			get { return mOK; }
		}

		public Button CancelButton
		{
			get { return mCancel; }
		}
	}
}
