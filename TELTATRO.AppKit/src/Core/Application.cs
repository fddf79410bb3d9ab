using System;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// The running program: starts its editors (the first one as the main window) and runs
	// editors as dialogs.
	public class Application
	{
		private static Application smShared;
		private Editor mMainEditor;
		private IUrl mStartPageUrl;

		public static Application Shared
		{
			get
			{
				if (smShared == null)
				{
					smShared = new Application();
				}
				return smShared;
			}
		}

		public string Title
		{
			get { return GlobalVariables.ProgramTitle; }
		}

		public ReleaseStatus ReleaseStatus
		{
			get { return GlobalVariables.ReleaseStatus; }
		}

		// The page the start page shows news from.
		public IUrl StartPageUrl
		{
			get { return mStartPageUrl; }
			set { mStartPageUrl = value; }
		}

		// Starts the editor in a window of its own. The first editor is the main window: this call
		// returns when it closes (a later start of an MDI program hands its files to the running
		// instance and returns at once).
		public void RunEditor(Editor editor)
		{
			if (mMainEditor == null)
			{
				MdiEditor mdi = editor as MdiEditor;
				if (mdi != null && mdi.TryHandOver())
				{
					editor.Dispose();
					return;
				}
				mMainEditor = editor;
				editor.Init();
				editor.Run();
				try
				{
					System.Windows.Forms.Application.Run(editor);
				}
				finally
				{
					mMainEditor = null;
				}
				return;
			}
			editor.Init();
			editor.Run();
			editor.Show();
		}

		public DialogResult RunModalEditor(Editor editor, IUrl url)
		{
			return RunModalEditor(editor, url, null);
		}

		// Runs the editor as a dialog over the owner's window; OK when the user accepted.
		public DialogResult RunModalEditor(Editor editor, IUrl url, Control owner)
		{
			editor.Modal = true;
			if (url != null)
			{
				editor.StartUpUrl = url;
			}
			editor.StartPosition = FormStartPosition.CenterParent;
			editor.ShowInTaskbar = false;
			// Mono disables every other open form while one is modal, the dialogs in the editor too.
			editor.Load += delegate { EnableInnerForms(editor); };
			editor.Init();
			editor.Run();
			Form ownerForm = owner != null ? owner.FindForm() : null;
			while (ownerForm != null && !ownerForm.TopLevel && ownerForm.Parent != null)
			{
				ownerForm = ownerForm.Parent.FindForm();
			}
			return ownerForm != null ? editor.ShowDialog(ownerForm) : editor.ShowDialog();
		}

		private static void EnableInnerForms(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Form)
					c.Enabled = true;
				EnableInnerForms(c);
			}
		}

		// Shows the file (e.g. a generated page) in the program the system opens it with.
		public DialogResult RunModalEditor(IUrl url, Control owner)
		{
			return new UserAssistent(owner).TrySendFile("default", url) ? DialogResult.OK : DialogResult.Cancel;
		}

		// A view's first look at its messages: a key that is a shortcut of the main menu of its
		// window runs that menu item, and the view does not see it.
		public bool PreFilterMessage(Control control, ref Message m)
		{
			const int WM_KEYDOWN = 0x100;
			const int WM_SYSKEYDOWN = 0x104;
			if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN)
			{
				return false;
			}
			Keys keys = (Keys)(int)(long)m.WParam | Control.ModifierKeys;
			if ((keys & (Keys.Control | Keys.Alt)) == 0)
			{
				return false;
			}
			Form form = control.TopLevelControl as Form;
			ToolStripMenuItem item = form != null && form.MainMenuStrip != null ? FindShortcut(form.MainMenuStrip.Items, keys) : null;
			if (item == null || !item.Enabled)
			{
				return false;
			}
			item.PerformClick();
			return true;
		}

		private static ToolStripMenuItem FindShortcut(ToolStripItemCollection items, Keys keys)
		{
			foreach (ToolStripItem i in items)
			{
				ToolStripMenuItem item = i as ToolStripMenuItem;
				if (item == null)
				{
					continue;
				}
				if (item.ShortcutKeys == keys && !item.HasDropDownItems)
				{
					return item;
				}
				ToolStripMenuItem found = FindShortcut(item.DropDownItems, keys);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
