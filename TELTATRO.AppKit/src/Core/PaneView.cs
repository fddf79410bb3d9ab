using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// Base of the views shown in panes. The services come from the editor the view sits in.
	public class PaneView : UserControl, IPaneView, IResponder
	{
		private string mHelpSystemCSHID;
		private bool mEnableInfoBar;
		private PaneInfoBar mInfoBar;
		private Label mEmptyNote;

		public string HelpSystemCSHID
		{
			get { return mHelpSystemCSHID; }
			set { mHelpSystemCSHID = value; }
		}

		public Editor OwnerEditor
		{
			get { return CommandRouter.FindEditor(Parent); }
		}

		public Editor RootEditor
		{
			get { return OwnerEditor != null ? OwnerEditor.RootEditor : null; }
		}

		public virtual OperationManager OperationManager
		{
			get { return OwnerEditor != null ? OwnerEditor.OperationManager : null; }
		}

		public virtual UserAssistent UA
		{
			get { return OwnerEditor != null ? OwnerEditor.UA : new UserAssistent(this); }
		}

		public virtual Registry Registry
		{
			get { return OwnerEditor != null ? OwnerEditor.Registry : Registry.Shared; }
		}

		// A line of help text above the view.
		public bool EnableInfoBar
		{
			get { return mEnableInfoBar; }
			set
			{
				mEnableInfoBar = value;
				if (value && mInfoBar == null)
				{
					mInfoBar = new PaneInfoBar();
					Controls.Add(mInfoBar);
					InitInfoBar();
				}
				if (mInfoBar != null)
				{
					mInfoBar.Visible = value;
				}
			}
		}

		protected PaneInfoBar InfoBar
		{
			get { return mInfoBar; }
		}

		protected virtual void InitInfoBar()
		{
		}

		// A note in the middle of an empty view.
		protected void SetEmptyNote(string text)
		{
			if (mEmptyNote == null)
			{
				mEmptyNote = new Label();
				mEmptyNote.TextAlign = ContentAlignment.MiddleCenter;
				mEmptyNote.ForeColor = SystemColors.GrayText;
				mEmptyNote.BackColor = Color.Transparent;
				mEmptyNote.AutoSize = false;
				mEmptyNote.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				mEmptyNote.SetBounds(0, ClientSize.Height / 3, ClientSize.Width, 40);
				Controls.Add(mEmptyNote);
			}
			mEmptyNote.Text = text;
			mEmptyNote.Visible = true;
			mEmptyNote.BringToFront();
		}

		protected void ResetEmptyNote()
		{
			if (mEmptyNote != null)
			{
				mEmptyNote.Visible = false;
			}
		}

		public virtual void SelectPrimary()
		{
			Focus();
		}

		public virtual void UpdateUI()
		{
		}

		// Called when the pane of the view is closed; false keeps it open.
		public virtual bool PerformClose()
		{
			return true;
		}

		public virtual IResponder GetFirstResponder()
		{
			return this;
		}

		// A view in a pane of an MDI window passes on to the document in front, whose chain ends
		// in the window.
		public virtual IResponder GetNextResponder()
		{
			IResponder next = Parent != null ? CommandRouter.FindResponder(Parent) : null;
			MdiEditor mdi = next as MdiEditor;
			return mdi != null && mdi.ActiveContainedEditor != null ? mdi.ActiveContainedEditor : next;
		}

		public virtual bool OnCommand(CommandContext cc)
		{
			return CommandHandlers.TryInvoke(this, cc);
		}

		public virtual void OnBeginPrint(object sender, PrintEventArgs e)
		{
		}

		public virtual void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			e.HasMorePages = false;
		}
	}

	public class PaneInfoBar : Label
	{
		public PaneInfoBar()
		{
			Dock = DockStyle.Top;
			AutoSize = false;
			Height = 20;
			BackColor = SystemColors.Info;
			ForeColor = SystemColors.InfoText;
			TextAlign = ContentAlignment.MiddleLeft;
		}

		public string InfoText
		{
			get { return Text; }
			set { Text = value; }
		}
	}
}
