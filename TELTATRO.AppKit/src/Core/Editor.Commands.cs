/*
 * Handles the editor's standard commands. The command router finds each handler by name and calls
 * it in one of two modes. When cc.InUpdate is set, the handler only reports Enabled, Checked,
 * Caption or Items for menus and tool strips. Otherwise it runs the action and marks the result as
 * Failed (an error) or Aborted (the user cancelled). Returning false reports the command as not
 * handled by this editor. State shared across documents, such as recent files, sub editors and the
 * status strip, is read through RootEditor, so any editor in the tree acts on the same lists. Most
 * actions call ClearUI before they open a dialog or change the document.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// The handlers of the standard commands; the router finds them by name
	// (On<CommandClassName>). Each reports the command's state when cc.InUpdate is set.
	public partial class Editor
	{
		// A document of an MDI window leaves it to the window's open.
		protected virtual bool OnFileOpenCommand(CommandContext cc)
		{
			// This test comes before the InUpdate branch, so in both modes a contained document
			// reports the command as unhandled rather than as disabled.
			if (!CanOpenFiles || (RootEditor != this && RootEditor.IsMdiEditor))
			{
				return false;
			}
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			ClearUI();
			IUrl url = AskOpenUrl();
			if (url == null)
			{
				// A null url counts as a cancel, not a failure, so nothing is opened and no error
				// is reported.
				cc.Aborted = true;
				return true;
			}
			cc.Failed = !OpenFile(url);
			return true;
		}

		// Opens the url of the argument (or DefaultArgument).
		protected bool OnFileOpenThisFileCommand(CommandContext cc)
		{
			IUrl url = cc.Argument as IUrl;
			if (cc.InUpdate)
			{
				cc.Enabled = url != null;
				return true;
			}
			// In update mode a missing url only disables the item; when executed without one, the
			// command is reported as unhandled.
			if (url == null)
			{
				return false;
			}
			cc.Failed = !OpenFile(url);
			return true;
		}

		// In the root of an MDI editor a file opens in a new contained editor; a single-document
		// editor replaces its document after asking to save the old one.
		private bool OpenFile(IUrl url)
		{
			Editor root = RootEditor;
			if (root.IsMdiEditor)
			{
				return root.OpenContainedEditor(url);
			}
			// SaveBeforeOpen gives one of three answers: Cancel stops, Yes saves first and stops
			// if that save fails, and No goes on and drops the changes.
			DialogResult r = SaveBeforeOpen();
			if (r == DialogResult.Cancel || (r == DialogResult.Yes && !Save()))
			{
				return false;
			}
			if (Open(url))
			{
				// Only a file that opened successfully enters the recent list.
				AddRecentFile(url);
				return true;
			}
			return false;
		}

		// The recent files: the menu item lists them (Items), an entry opens its file (Argument).
		protected bool OnFileOpenRecentFileCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				UrlList urls = RootEditor.GetRecentFiles();
				// An entry carries its own url and stays enabled; the parent item needs at least
				// one recent file.
				cc.Enabled = CanOpenFiles && (cc.Argument is IUrl || urls.Count > 0);
				// Items are rebuilt only for the list item itself, and only when the caller asks
				// for new items.
				if (cc.LoadNewItems && !(cc.Argument is IUrl))
				{
					cc.Items = NewUrlItems(urls);
				}
				return true;
			}
			IUrl url = cc.Argument as IUrl;
			if (url == null)
			{
				return false;
			}
			cc.Failed = !OpenFile(url);
			return true;
		}

		internal static DialogItemList NewUrlItems(UrlList urls)
		{
			DialogItemList items = new DialogItemList();
			foreach (IUrl url in urls)
			{
				items.Add(new DialogItem(url, url.ToUIString()));
			}
			return items;
		}

		protected bool OnMenuRecentFilesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanOpenFiles;
				return true;
			}
			// The item only holds the submenu, so executing it does nothing but still reports the
			// command as handled.
			return true;
		}

		// Shows or hides the tool strip named by the argument.
		protected bool OnViewOpenToolStripCommand(CommandContext cc)
		{
			string name = cc.Argument as string;
			// The strip is looked up by name on every call. Checked mirrors its visibility, and
			// executing the command flips that visibility.
			ToolStrip strip = RootToolStrips().Find(s => s.Name == name);
			if (cc.InUpdate)
			{
				cc.Enabled = strip != null && CanChangeUI;
				cc.Checked = strip != null && strip.Visible;
				return true;
			}
			if (strip == null)
			{
				return false;
			}
			strip.Visible = !strip.Visible;
			return true;
		}

		protected bool OnToolsManageRecentFilesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanOpenFiles;
				return true;
			}
			Editor root = RootEditor;
			using (TELTATRO.FileBrowserKit.ManageRecentFilesDialog dlg = new TELTATRO.FileBrowserKit.ManageRecentFilesDialog())
			{
				dlg.FileList = root.GetRecentFiles();
				if (dlg.Run(this) == DialogResult.OK)
				{
					// Only OK writes the edited list back; Cancel leaves the recent files as they
					// were and marks the command aborted.
					root.SetRecentFiles(dlg.FileList);
				}
				else
				{
					cc.Aborted = true;
				}
			}
			return true;
		}

		protected bool OnFileSaveCommand(CommandContext cc)
		{
			if (!CanSave)
			{
				return false;
			}
			if (cc.InUpdate)
			{
				// Also enabled for a document that must go through Save As and already has a url,
				// even when EnableSaveCommand says no.
				cc.Enabled = EnableSaveCommand() || (CanSave && NeedsSaveAs() && mCurrentUrl != null);
				return true;
			}
			ClearUI();
			// mSaveCommand holds the running command only while Save runs; the finally clears it
			// even if Save throws.
			mSaveCommand = cc.Command;
			try
			{
				cc.Failed = !Save();
			}
			finally
			{
				mSaveCommand = null;
			}
			return true;
		}

		protected bool OnFileSaveAsCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanSaveAs;
				return true;
			}
			ClearUI();
			mSaveCommand = cc.Command;
			try
			{
				cc.Failed = !SaveAs();
			}
			finally
			{
				mSaveCommand = null;
			}
			return true;
		}

		protected bool OnFileSaveToCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanSaveTo;
				return true;
			}
			ClearUI();
			cc.Failed = !SaveToCopy();
			return true;
		}

		// Saves this editor and every changed sub editor.
		protected bool OnFileSaveAllCommand(CommandContext cc)
		{
			Editor root = RootEditor;
			if (cc.InUpdate)
			{
				// Enabled if the root or any sub editor has something to save.
				bool any = root.EnableSaveCommand();
				foreach (Editor e in root.mSubEditors)
				{
					any |= e.EnableSaveCommand();
				}
				cc.Enabled = any;
				return true;
			}
			ClearUI();
			// Saves without asking (SaveDirtyContainedEditors of an MDI window asks for each).
			foreach (Editor e in root.mSubEditors.ToArray())
			{
				// The first failed save stops everything. With three sub editors where the second
				// fails, the third and the root stay unsaved.
				if (e.EnableSaveCommand() && !e.Save())
				{
					cc.Failed = true;
					return true;
				}
			}
			if (root.EnableSaveCommand() && !root.Save())
			{
				cc.Failed = true;
			}
			return true;
		}

		protected virtual bool OnFileRenameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanSaveAs && mCurrentUrl != null && mCurrentUrl.DoesFileExist();
				return true;
			}
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = "Rename";
				InitSaveFileDialog(dlg);
				dlg.InitialDirectory = mCurrentUrl.ToFolder().ToFileSystemPath();
				dlg.FileName = mCurrentUrl.Name;
				// Choosing a file that already exists asks before the rename goes ahead.
				dlg.OverwritePrompt = true;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					cc.Aborted = true;
					return true;
				}
				cc.Failed = !Rename(new Url(dlg.FileName));
			}
			return true;
		}

		// Sends the file to a program; the argument's OpenAs is "openwith:<program>".
		protected virtual bool OnFileSendToCommand(CommandContext cc)
		{
			IUrl url = cc.Argument as IUrl ?? mCurrentUrl;
			if (cc.InUpdate)
			{
				cc.Enabled = url != null && url.DoesFileExist();
				return true;
			}
			if (url == null)
			{
				return false;
			}
			// "openwith:" has 9 characters, so Substring(9) keeps only the program part, e.g.
			// "openwith:email" gives "email".
			string program = url.OpenAs != null && url.OpenAs.StartsWith("openwith:") ? url.OpenAs.Substring(9) : null;
			if (program == "email")
			{
				// The mail program gets a new message naming the file.
				string mail = "mailto:?subject=" + Uri.EscapeDataString(url.Name) + "&body=" + Uri.EscapeDataString(url.ToFileSystemPath());
				cc.Failed = !UA.TrySendFile("default", new Url(mail));
				return true;
			}
			// With no program named, or a program path that does not exist, the file goes to the
			// default handler instead.
			if (string.IsNullOrEmpty(program) || !File.Exists(program))
			{
				cc.Failed = !UA.TrySendFile("default", url);
				return true;
			}
			try
			{
				// The path is quoted so that spaces in it stay part of one argument.
				Process.Start(program, "\"" + url.ToFileSystemPath() + "\"");
			}
			catch (Exception e)
			{
				// A start failure is reported to the user and marks the command failed instead of
				// throwing.
				UA.ReportException(string.Format("Cannot start {0}: {1}", program, e.Message));
				cc.Failed = true;
			}
			return true;
		}

		protected bool OnMenuSendToCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mCurrentUrl != null && mCurrentUrl.DoesFileExist();
				// A tool strip's button is filled as it opens, not on the strip's timer.
				ToolStripDropDownItem item = cc.SenderItem as ToolStripDropDownItem;
				// The submenu is built only while enabled, and only when new items are requested
				// or the item is a menu item.
				if (cc.Enabled && item != null && (cc.LoadNewItems || item is ToolStripMenuItem))
				{
					BuildSendToMenu(item);
				}
				return true;
			}
			return true;
		}

		protected bool OnFileOpenContainingFolderCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mCurrentUrl != null && mCurrentUrl.ToFolder().DoesDirectoryExist();
				return true;
			}
			cc.Failed = !UA.TrySendFile("default", mCurrentUrl.ToFolder());
			return true;
		}

		protected bool OnFileReloadCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanReload && mCurrentUrl != null && mCurrentUrl.DoesFileExist();
				return true;
			}
			// Asks only when there are unsaved changes; a cancel leaves the document and its
			// changes as they were.
			if (HasChangesToSave())
			{
				UA.Format("Discard the changes to {0} and read the file again?", ComputeTitleFile());
				if (!UA.ConfirmOKCancel())
				{
					cc.Aborted = true;
					return true;
				}
			}
			cc.Failed = !Reload();
			return true;
		}

		// Closes the editor (in an MDI editor: the active document).
		protected bool OnFileCloseCommand(CommandContext cc)
		{
			Editor target = this;
			if (IsMdiEditor)
			{
				// In an MDI editor the target is the active document, which is null when no
				// document is open, so the command is disabled or unhandled.
				target = ((MdiEditor)this).ActiveContainedEditor;
			}
			if (cc.InUpdate)
			{
				cc.Enabled = target != null;
				return true;
			}
			if (target == null)
			{
				return false;
			}
			// A refused close counts as an abort, not a failure.
			cc.Aborted = !target.TryClose();
			return true;
		}

		protected bool OnFileExitCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			// Closes the root, so exiting from any contained editor closes the whole window.
			cc.Aborted = !RootEditor.TryClose();
			return true;
		}

		// Dialog mode: OK keeps the changes, Cancel drops them.
		protected bool OnFileDialogOkCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = Modal;
				return true;
			}
			ClearUI();
			// If the input does not validate, DialogResult stays unset, so the modal form stays
			// open and the command is marked failed.
			if (!ValidateInput())
			{
				cc.Failed = true;
				return true;
			}
			DialogResult = DialogResult.OK;
			return true;
		}

		protected bool OnFileDialogCancelCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = Modal;
				return true;
			}
			// Cancel skips validation; setting DialogResult on a modal form closes it.
			DialogResult = DialogResult.Cancel;
			return true;
		}

		protected bool OnFilePrintCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanPrint;
				return true;
			}
			ClearUI();
			using (PrintDocument doc = NewPrintDocument())
			using (PrintDialog dlg = new PrintDialog())
			{
				dlg.Document = doc;
				dlg.UseEXDialog = true;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					cc.Aborted = true;
					return true;
				}
				// Printing starts only after OK; both the dialog and the document are disposed
				// when the using block ends.
				doc.Print();
			}
			return true;
		}

		protected bool OnFilePrintPreviewCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanPrintPreview;
				return true;
			}
			ClearUI();
			using (PrintDocument doc = NewPrintDocument())
			using (PrintPreviewDialog dlg = new PrintPreviewDialog())
			{
				dlg.Document = doc;
				// The preview's result is ignored, so this command is never marked aborted.
				dlg.ShowDialog(this);
			}
			return true;
		}

		protected bool OnFilePrintPageSetupCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = CanPrintPageSetup;
				return true;
			}
			using (PageSetupDialog dlg = new PageSetupDialog())
			{
				dlg.PageSettings = AquirePageSettings();
				// On OK the dialog writes the user's choices into the same PageSettings object it
				// was given; on Cancel the command is only marked aborted.
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					cc.Aborted = true;
				}
			}
			return true;
		}

		protected bool OnEditUndoCommand(CommandContext cc)
		{
			OperationManager om = OperationManager;
			if (cc.InUpdate)
			{
				cc.Enabled = om != null && om.CanUndo;
				// The caption names the next operation, e.g. "&Undo Delete"; it is null when there
				// is nothing to undo or the operation has no name.
				cc.Caption = cc.Enabled && om.FirstUndo.Name != null ? "&Undo " + om.FirstUndo.Name : null;
				return true;
			}
			ClearUI();
			om.Undo();
			return true;
		}

		protected bool OnEditRedoCommand(CommandContext cc)
		{
			OperationManager om = OperationManager;
			if (cc.InUpdate)
			{
				cc.Enabled = om != null && om.CanRedo;
				cc.Caption = cc.Enabled && om.FirstRedo.Name != null ? "&Redo " + om.FirstRedo.Name : null;
				return true;
			}
			ClearUI();
			om.Redo();
			return true;
		}

		protected bool OnViewToggleShowStatusBarCommand(CommandContext cc)
		{
			StatusStrip status = RootEditor.mStatusStrip;
			if (cc.InUpdate)
			{
				cc.Enabled = status != null;
				cc.Checked = status != null && status.Visible;
				return true;
			}
			if (status != null)
			{
				status.Visible = !status.Visible;
				// The new visibility is stored in the root's registry under "ShowStatusBar".
				RootEditor.Registry.Set("ShowStatusBar", status.Visible);
			}
			return true;
		}

		// The issues of the document, as the tool strip label shows them.
		protected bool OnMiscCurrentWarningCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enabled only while there are errors or warnings; the caption falls back to "No
				// Issues".
				cc.Enabled = mErrorCount + mWarningCount > 0;
				cc.Caption = mCurrentWarning ?? "No Issues";
				cc.ToolTipText = mCurrentLongWarning;
				return true;
			}
			if (mCurrentLongWarning != null)
			{
				// Shows the long text in an OK prompt; when there is none, nothing is shown.
				UA.ConfirmOK(mCurrentLongWarning);
			}
			return true;
		}

		protected bool OnHelpContentsCommand(CommandContext cc)
		{
			TELTATRO.HelpViewerKit.HelpSystem help = FindHelpSystem();
			if (cc.InUpdate)
			{
				// Help comes only from an MdiEditor root; any other root gives null, and the
				// command stays disabled.
				cc.Enabled = help != null && help.IsLoaded;
				return true;
			}
			cc.Failed = !help.ShowManual(UA);
			return true;
		}

		internal TELTATRO.HelpViewerKit.HelpSystem FindHelpSystem()
		{
			MdiEditor mdi = RootEditor as MdiEditor;
			return mdi != null ? mdi.HelpViewer : null;
		}

		protected bool OnHelpAboutCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				return true;
			}
			string title = Application.Shared.Title;
			// Title and version are joined by a space; Trim removes the spare space when one of
			// the two parts is blank.
			UA.Prompt(string.Format("{0} {1}", title, GlobalVariables.ProgramVersion).Trim(), "About " + title, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return true;
		}

		// The window menu of the notify icon brings the minimized window back.
		protected bool OnWindowRestoreCommand(CommandContext cc)
		{
			Editor root = RootEditor;
			if (cc.InUpdate)
			{
				// Enabled while the root window is minimized or hidden.
				cc.Enabled = root.WindowState == FormWindowState.Minimized || !root.Visible;
				return true;
			}
			// Show makes the window visible, Normal restores its size, and Activate then brings it
			// to the front.
			root.Show();
			root.WindowState = FormWindowState.Normal;
			root.Activate();
			return true;
		}
	}
}
