using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// A dialog that shows its pages one at a time under a heading: Next goes to the page the
	/// current one names with SetNextPage (by default the one added after it), Back returns along
	/// the pages visited, Finish (the accept button) validates and accepts like any dialog.
	/// </summary>
	public class WizardDialog : Dialog
	{
		private List<Dialog> mPages = new List<Dialog>();
		private List<string> mNames = new List<string>();
		private Stack<Dialog> mHistory = new Stack<Dialog>();
		private Dialog mCurrent;
		private string mNextPage;
		private bool mIsGoingBack;
		private string mFinishAction;
		private bool mCancelWithAnimation = true;

		private Panel mHeader;
		private Label mHeading;
		private Label mSubheading;
		private PictureBox mIcon;
		private Panel mBody;
		private Panel mButtons;
		private CheckBox mShowCheckBox;
		private Button mBack;
		private Button mNext;
		private Button mFinish;
		private Button mCancel;

		public WizardDialog()
		{
			SuspendLayout();
			mHeader = new Panel();
			mHeader.Dock = DockStyle.Top;
			mHeader.Height = 58;
			mHeader.BackColor = SystemColors.Window;
			mHeading = new Label();
			mHeading.Font = new Font(Font, FontStyle.Bold);
			mHeading.SetBounds(12, 9, 400, 18);
			mHeading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mSubheading = new Label();
			mSubheading.SetBounds(24, 30, 400, 18);
			mSubheading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mIcon = new PictureBox();
			mIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			mIcon.Dock = DockStyle.Right;
			mIcon.Width = 58;
			mHeader.Controls.Add(mHeading);
			mHeader.Controls.Add(mSubheading);
			mHeader.Controls.Add(mIcon);

			mButtons = new Panel();
			mButtons.Dock = DockStyle.Bottom;
			mButtons.Height = 42;
			mShowCheckBox = new CheckBox();
			mShowCheckBox.SetBounds(12, 12, 220, 20);
			mShowCheckBox.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			mBack = NewButton("< Back", 4);
			mNext = NewButton("Next >", 3);
			mFinish = NewButton("Finish", 2);
			mCancel = NewButton("Cancel", 1);
			mCancel.DialogResult = DialogResult.Cancel;
			mButtons.Controls.Add(mShowCheckBox);
			mButtons.Controls.AddRange(new Control[] { mBack, mNext, mFinish, mCancel });

			mBody = new Panel();
			mBody.Dock = DockStyle.Fill;

			Controls.Add(mBody);
			Controls.Add(mButtons);
			Controls.Add(mHeader);
			AcceptButton = mFinish;
			CancelButton = mCancel;
			ClientSize = new Size(540, 400);
			ResumeLayout(false);
		}

		private Button NewButton(string text, int slot)
		{
			Button b = new Button();
			b.Text = text;
			b.Size = new Size(75, 23);
			b.Location = new Point(mButtons.Width - 12 - slot * 81, 10);
			b.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			return b;
		}

		#region Parts

		public string WizardHeading
		{
			get { return mHeading.Text; }
			set { mHeading.Text = value; }
		}

		public string WizardSubheading
		{
			get { return mSubheading.Text; }
			set { mSubheading.Text = value; }
		}

		public Image WizardIcon
		{
			get { return mIcon.Image; }
			set { mIcon.Image = value; }
		}

		public CheckBox ShowCheckBox
		{
			get { return mShowCheckBox; }
		}

		public Button BackButton
		{
			get { return mBack; }
		}

		public Button NextButton
		{
			get { return mNext; }
		}

		public Button FinishButton
		{
			get { return mFinish; }
		}

		/// <summary>What Finish does, as the pages name it (null while there is nothing to finish).</summary>
		public string FinishAction
		{
			get { return mFinishAction; }
			set { mFinishAction = value; }
		}

		/// <summary>Whether Cancel fades the wizard out; it closes at once either way here.</summary>
		public bool CancelWithAnimation
		{
			get { return mCancelWithAnimation; }
			set { mCancelWithAnimation = value; }
		}

		/// <summary>True while the wizard goes back a page (pages validate less then).</summary>
		public bool IsGoingBack
		{
			get { return mIsGoingBack; }
		}

		public Dialog CurrentPage
		{
			get { return mCurrent; }
		}

		#endregion

		#region Pages

		protected override IEnumerable<Dialog> ChildPages
		{
			get { return mPages; }
		}

		public void AddPage(Dialog page)
		{
			AddPage(page, page.Name);
		}

		public void AddPage(Dialog page, string name)
		{
			mPages.Add(page);
			mNames.Add(name ?? page.Name);
			EmbedPage(page, mBody);
			page.Visible = false;
		}

		private Dialog FindPage(string name)
		{
			int n = mNames.IndexOf(name);
			return n < 0 ? null : mPages[n];
		}

		/// <summary>Names the page Next goes to from the current page (null: there is none).</summary>
		public void SetNextPage(string name)
		{
			mNextPage = name;
			UpdateButtons();
		}

		/// <summary>Shows the named page; the current one is remembered for Back.</summary>
		public void SelectPage(string name)
		{
			Dialog page = FindPage(name);
			if (page == null)
				return;
			if (mCurrent != null)
				mHistory.Push(mCurrent);
			ShowPage(page);
		}

		/// <summary>Forgets the pages visited, so Back can't return to them.</summary>
		public void ClearPageHistory()
		{
			mHistory.Clear();
			UpdateButtons();
		}

		private void ShowPage(Dialog page)
		{
			if (mCurrent != null)
				mCurrent.Visible = false;
			mCurrent = page;
			// The page after this one in the order is Next's default, until the page names another.
			int n = mPages.IndexOf(page);
			mNextPage = n + 1 < mPages.Count ? mNames[n + 1] : null;
			page.Visible = true;
			page.BringToFront();
			UpdateButtons();
			if (HasInit)
				page.ActivatePage();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			mBack.Enabled = mHistory.Count > 0;
			mNext.Enabled = mNextPage != null && FindPage(mNextPage) != null;
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			if (mCurrent == null && mPages.Count > 0)
			{
				mCurrent = mPages[0];
				mCurrent.Visible = true;
				int n = 0;
				mNextPage = n + 1 < mPages.Count ? mNames[n + 1] : null;
				UpdateButtons();
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (mCurrent != null)
				mCurrent.ActivatePage();
			UpdateButtons();
		}

		/// <summary>Moves on to the next page once the current one validates.</summary>
		public bool GoNext()
		{
			Dialog next = mNextPage == null ? null : FindPage(mNextPage);
			if (next == null || !LeavePage())
				return false;
			mHistory.Push(mCurrent);
			ShowPage(next);
			return true;
		}

		/// <summary>Returns to the page visited before; the current page is validated going back too.</summary>
		public bool GoBack()
		{
			if (mHistory.Count == 0)
				return false;
			mIsGoingBack = true;
			try
			{
				if (!LeavePage())
					return false;
				ShowPage(mHistory.Pop());
			}
			finally
			{
				mIsGoingBack = false;
			}
			return true;
		}

		// Validates the current page and saves it into the accept bag.
		private bool LeavePage()
		{
			if (mCurrent == null)
				return true;
			CancelEventArgs ce = new CancelEventArgs();
			mCurrent.ValidatePage(ce);
			if (ce.Cancel)
				return false;
			if (AcceptPropertyBag != null)
				mCurrent.SaveToPropertyBag(AcceptPropertyBag);
			return true;
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mNext)
			{
				GoNext();
				return true;
			}
			if (c == mBack)
			{
				GoBack();
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void SelectPageOf(Dialog page)
		{
			if (page != mCurrent && mPages.Contains(page))
				ShowPage(page);
		}

		#endregion
	}
}
