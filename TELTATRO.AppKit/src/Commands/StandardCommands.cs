/*
 * Defines the framework's standard commands as Command subclasses that carry only presentation
 * data: a menu title with an & access key, a tooltip, an optional shortcut and an image looked up
 * by resource name. A few classes also set a control type or a default argument. Each class has
 * one group attribute, and for some that group differs from the class name's prefix.
 * CommonViewModel builds ribbon data from these overrides, preferring Caption over the titles. Its
 * RibbonCommand routes the command through the focused window's responders and passes
 * DefaultArgument when the ribbon supplies no parameter.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	// The standard commands of the framework: titles, shortcuts and images (embedded in this
	// assembly as "<ClassName>.Image" when present). The editors and views handle them.
	[FileCommandGroup]
	public class FileNewCommand : Command
	{
		/// <summary>
		/// In a WinForms menu the character after &amp; becomes the access key, so this title shows
		/// as New with N underlined. CommonViewModel passes Caption ?? MenuTitle through
		/// Command.StripTitle before using it as a tooltip title.
		/// </summary>
		public override string MenuTitle => "&New";
		public override string ToolTipText => "Create a new file";
		public override Keys ShortcutKeys => Keys.Control | Keys.N;
		/// <summary>
		/// Every image property follows this pattern. typeof(Command) anchors the lookup to the
		/// assembly that declares Command, and the resource name is a literal string, so renaming a
		/// class does not rename its resource. Each read of Image calls LoadImage again.
		/// </summary>
		public override Image Image => LoadImage(typeof(Command), "FileNewCommand.Image");
	}

	[FileCommandGroup]
	public class FileNewProjectCommand : Command
	{
		public override string MenuTitle => "New &Project...";
		public override string ToolTipText => "Create a new project";
		public override Image Image => LoadImage(typeof(Command), "FileNewProjectCommand.Image");
	}

	[FileCommandGroup]
	public class FileOpenCommand : Command
	{
		public override string MenuTitle => "&Open...";
		public override string ToolTipText => "Open an existing file";
		public override Keys ShortcutKeys => Keys.Control | Keys.O;
		public override Image Image => LoadImage(typeof(Command), "FileOpenCommand.Image");
	}

	[FileCommandGroup]
	public class FileOpenThisFileCommand : Command
	{
		/// <summary>
		/// This parameterless constructor is what lets the class satisfy the new() constraint in
		/// CommonViewModel.GetControlData&lt;TCommand&gt;.
		/// </summary>
		public FileOpenThisFileCommand()
		{
		}

		public FileOpenThisFileCommand(IUrl url)
		{
			// RibbonCommand falls back to DefaultArgument when the ribbon passes a null parameter,
			// so a ribbon entry built from this instance opens this url.
			DefaultArgument = url;
		}

		public override string MenuTitle => "Open";
		public override string ToolTipText => "Open this file";
		public override Image Image => LoadImage(typeof(Command), "FileOpenThisFileCommand.Image");
	}

	[FileCommandGroup]
	public class FileOpenRecentFileCommand : Command
	{
		public override string MenuTitle => "Recent File";
		public override string ToolTipText => "Open a recently used file";
		public override Image Image => LoadImage(typeof(Command), "FileOpenRecentFileCommand.Image");
	}

	[FileCommandGroup]
	public class FileOpenRecentProjectCommand : Command
	{
		public override string MenuTitle => "Recent Project";
		public override string ToolTipText => "Open a recently used project";
		public override Image Image => LoadImage(typeof(Command), "FileOpenRecentProjectCommand.Image");
	}

	[FileCommandGroup]
	public class FileCloseCommand : Command
	{
		public override string MenuTitle => "&Close";
		public override string ToolTipText => "Close the file";
		/// <summary>
		/// Ctrl+F4 is not among the editing keys that CustomToolStripMenuItem leaves to a focused
		/// text box, so this shortcut still reaches the menu item while the user is typing.
		/// </summary>
		public override Keys ShortcutKeys => Keys.Control | Keys.F4;
		public override Image Image => LoadImage(typeof(Command), "FileCloseCommand.Image");
	}

	[FileCommandGroup]
	public class FileCloseProjectCommand : Command
	{
		public override string MenuTitle => "Close &Project";
		public override string ToolTipText => "Close the project";
		public override Image Image => LoadImage(typeof(Command), "FileCloseProjectCommand.Image");
	}

	[FileCommandGroup]
	public class FileSaveCommand : Command
	{
		public override string MenuTitle => "&Save";
		public override string ToolTipText => "Save the file";
		public override Keys ShortcutKeys => Keys.Control | Keys.S;
		public override Image Image => LoadImage(typeof(Command), "FileSaveCommand.Image");
	}

	[FileCommandGroup]
	public class FileSaveAsCommand : Command
	{
		public override string MenuTitle => "Save &As...";
		public override string ToolTipText => "Save the file under a new name";
		public override Image Image => LoadImage(typeof(Command), "FileSaveAsCommand.Image");
	}

	[FileCommandGroup]
	public class FileSaveAllCommand : Command
	{
		public override string MenuTitle => "Save A&ll";
		public override string ToolTipText => "Save all modified files";
		public override Keys ShortcutKeys => Keys.Control | Keys.Shift | Keys.S;
		public override Image Image => LoadImage(typeof(Command), "FileSaveAllCommand.Image");
	}

	[FileCommandGroup]
	public class FileSaveToCommand : Command
	{
		public override string MenuTitle => "Save a Cop&y...";
		public override string ToolTipText => "Save a copy of the file under another name";
		public override Image Image => LoadImage(typeof(Command), "FileSaveToCommand.Image");
	}

	[FileCommandGroup]
	public class FilePrintCommand : Command
	{
		public override string MenuTitle => "&Print...";
		public override string ToolTipText => "Print the file";
		public override Keys ShortcutKeys => Keys.Control | Keys.P;
		public override Image Image => LoadImage(typeof(Command), "FilePrintCommand.Image");
	}

	[FileCommandGroup]
	public class FilePrintPageSetupCommand : Command
	{
		public override string MenuTitle => "Page Set&up...";
		public override string ToolTipText => "Set up the printed page";
		public override Image Image => LoadImage(typeof(Command), "FilePrintPageSetupCommand.Image");
	}

	[FileCommandGroup]
	public class FilePreviewCommand : Command
	{
		public override string MenuTitle => "Pre&view";
		public override string ToolTipText => "Preview the file";
		public override Image Image => LoadImage(typeof(Command), "FilePreviewCommand.Image");
	}

	[FileCommandGroup]
	public class FilePropertiesCommand : Command
	{
		public override string MenuTitle => "P&roperties...";
		public override string ToolTipText => "Show the properties of the file";
		/// <summary>
		/// EditPropertiesCommand uses the same "P&amp;roperties..." menu title, and this longer
		/// alternate title tells the two apart.
		/// </summary>
		public override string AlternateMenuTitle => "File P&roperties...";
		public override Image Image => LoadImage(typeof(Command), "FilePropertiesCommand.Image");
	}

	[FileCommandGroup]
	public class FileExitCommand : Command
	{
		public override string MenuTitle => "E&xit";
		public override string ToolTipText => "Quit the application";
		/// <summary>
		/// Alt+F4 is not in CustomToolStripMenuItem's text-key list, so a focused text box does not
		/// hold it back.
		/// </summary>
		public override Keys ShortcutKeys => Keys.Alt | Keys.F4;
		public override Image Image => LoadImage(typeof(Command), "FileExitCommand.Image");
	}

	[FileCommandGroup]
	public class FileSetStartUpFileCommand : Command
	{
		public override string MenuTitle => "Set as Start-up File";
		public override string ToolTipText => "Make this file the one that opens first";
		public override Image Image => LoadImage(typeof(Command), "FileSetStartUpFileCommand.Image");
	}

	[FileCommandGroup]
	public class FileDialogOkCommand : Command
	{
		public override string MenuTitle => "OK";
		public override string ToolTipText => "Accept the changes and close";
		public override Image Image => LoadImage(typeof(Command), "FileDialogOkCommand.Image");
	}

	[FileCommandGroup]
	public class FileDialogCancelCommand : Command
	{
		public override string MenuTitle => "Cancel";
		public override string ToolTipText => "Discard the changes and close";
		public override Image Image => LoadImage(typeof(Command), "FileDialogCancelCommand.Image");
	}

	[FileCommandGroup]
	public class FileSendToCommand : Command
	{
		/// <summary>
		/// This class has no Image override, so it shows whatever image Command gives by default.
		/// With a null image, SelectCommandToolStripDropDownButton falls back to text display.
		/// </summary>
		public override string MenuTitle => "Send To";
		public override string ToolTipText => "Send the file to another program";
	}

	[EditCommandGroup]
	public class EditUndoCommand : Command
	{
		public override string MenuTitle => "&Undo";
		public override string ToolTipText => "Undo the last change";
		/// <summary>
		/// Ctrl+Z, and the Redo, Cut, Copy, Paste, Delete and Select All shortcuts below, are
		/// exactly the seven keys in CustomToolStripMenuItem's list. While a TextBoxBase has focus,
		/// its ProcessCmdKey returns false for them so the text box handles the key instead of the
		/// menu.
		/// </summary>
		public override Keys ShortcutKeys => Keys.Control | Keys.Z;
		public override Image Image => LoadImage(typeof(Command), "EditUndoCommand.Image");
	}

	[EditCommandGroup]
	public class EditRedoCommand : Command
	{
		public override string MenuTitle => "&Redo";
		public override string ToolTipText => "Redo the last undone change";
		public override Keys ShortcutKeys => Keys.Control | Keys.Y;
		public override Image Image => LoadImage(typeof(Command), "EditRedoCommand.Image");
	}

	[EditCommandGroup]
	public class EditCutCommand : Command
	{
		public override string MenuTitle => "Cu&t";
		public override string ToolTipText => "Cut the selection to the clipboard";
		public override Keys ShortcutKeys => Keys.Control | Keys.X;
		public override Image Image => LoadImage(typeof(Command), "EditCutCommand.Image");
	}

	[EditCommandGroup]
	public class EditCopyCommand : Command
	{
		public override string MenuTitle => "&Copy";
		public override string ToolTipText => "Copy the selection to the clipboard";
		public override Keys ShortcutKeys => Keys.Control | Keys.C;
		public override Image Image => LoadImage(typeof(Command), "EditCopyCommand.Image");
	}

	[EditCommandGroup]
	public class EditPasteCommand : Command
	{
		public override string MenuTitle => "&Paste";
		public override string ToolTipText => "Paste from the clipboard";
		public override Keys ShortcutKeys => Keys.Control | Keys.V;
		public override Image Image => LoadImage(typeof(Command), "EditPasteCommand.Image");
	}

	[EditCommandGroup]
	public class EditDeleteCommand : Command
	{
		public override string MenuTitle => "&Delete";
		public override string ToolTipText => "Delete the selection";
		/// <summary>
		/// Delete is the only key without a modifier in that text-key list. Without the list,
		/// pressing Delete in a focused text box would run this command instead of deleting
		/// characters.
		/// </summary>
		public override Keys ShortcutKeys => Keys.Delete;
		public override Image Image => LoadImage(typeof(Command), "EditDeleteCommand.Image");
	}

	[EditCommandGroup]
	public class EditSelectAllCommand : Command
	{
		public override string MenuTitle => "Select &All";
		public override string ToolTipText => "Select everything";
		public override Keys ShortcutKeys => Keys.Control | Keys.A;
		public override Image Image => LoadImage(typeof(Command), "EditSelectAllCommand.Image");
	}

	[EditCommandGroup]
	public class EditTextCommand : Command
	{
		public override string MenuTitle => "Edit &Text";
		public override string ToolTipText => "Edit the text of the selection";
		/// <summary>
		/// F2 is not in the text-key list, so it reaches this command even while a text box has the
		/// focus.
		/// </summary>
		public override Keys ShortcutKeys => Keys.F2;
		public override Image Image => LoadImage(typeof(Command), "EditTextCommand.Image");
	}

	[EditCommandGroup]
	public class EditPropertiesCommand : Command
	{
		public override string MenuTitle => "P&roperties...";
		public override string ToolTipText => "Show the properties of the selection";
		public override Keys ShortcutKeys => Keys.Alt | Keys.Enter;
		public override Image Image => LoadImage(typeof(Command), "EditPropertiesCommand.Image");
	}

	[EditCommandGroup]
	public class EditMoveLeftCommand : Command
	{
		public override string MenuTitle => "Move &Left";
		public override string ToolTipText => "Move the selection left";
		public override Image Image => LoadImage(typeof(Command), "EditMoveLeftCommand.Image");
	}

	[EditCommandGroup]
	public class EditMoveRightCommand : Command
	{
		public override string MenuTitle => "Move &Right";
		public override string ToolTipText => "Move the selection right";
		public override Image Image => LoadImage(typeof(Command), "EditMoveRightCommand.Image");
	}

	[EditCommandGroup]
	public class EditMoveUpCommand : Command
	{
		public override string MenuTitle => "Move &Up";
		public override string ToolTipText => "Move the selection up";
		public override Image Image => LoadImage(typeof(Command), "EditMoveUpCommand.Image");
	}

	[EditCommandGroup]
	public class EditMoveDownCommand : Command
	{
		public override string MenuTitle => "Move &Down";
		public override string ToolTipText => "Move the selection down";
		public override Image Image => LoadImage(typeof(Command), "EditMoveDownCommand.Image");
	}

	/// <summary>
	/// The name starts with Text, but the attribute places this class in the edit group.
	/// </summary>
	[EditCommandGroup]
	public class TextInsertVariableCommand : Command
	{
		public override string MenuTitle => "&Variable...";
		public override string ToolTipText => "Insert a variable at the caret";
		public override Image Image => LoadImage(typeof(Command), "TextInsertVariableCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewScale100Command : Command
	{
		public override string MenuTitle => "&Actual Size";
		public override string ToolTipText => "Show at 100 %";
		/// <summary>
		/// Keys.D0 is the 0 key on the top row, not the numeric keypad. Combined with Control it
		/// gives Ctrl+0.
		/// </summary>
		public override Keys ShortcutKeys => Keys.Control | Keys.D0;
		public override Image Image => LoadImage(typeof(Command), "ViewScale100Command.Image");
	}

	[ViewCommandGroup]
	public class ViewScaleIncreaseCommand : Command
	{
		public override string MenuTitle => "Zoom &In";
		public override string ToolTipText => "Enlarge the view";
		/// <summary>
		/// Oemplus is the key that carries = and +, so the shortcut works without Shift. OemMinus
		/// below is its counterpart for zooming out.
		/// </summary>
		public override Keys ShortcutKeys => Keys.Control | Keys.Oemplus;
		public override Image Image => LoadImage(typeof(Command), "ViewScaleIncreaseCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewScaleDecreaseCommand : Command
	{
		public override string MenuTitle => "Zoom &Out";
		public override string ToolTipText => "Reduce the view";
		public override Keys ShortcutKeys => Keys.Control | Keys.OemMinus;
		public override Image Image => LoadImage(typeof(Command), "ViewScaleDecreaseCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewOpenStartPageCommand : Command
	{
		public override string MenuTitle => "&Start Page";
		public override string ToolTipText => "Show the start page";
		public override Image Image => LoadImage(typeof(Command), "ViewOpenStartPageCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewOpenOutputCommand : Command
	{
		public override string MenuTitle => "&Output";
		public override string ToolTipText => "Show the output pane";
		public override Image Image => LoadImage(typeof(Command), "ViewOpenOutputCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleShowStatusBarCommand : Command
	{
		public override string MenuTitle => "Status &Bar";
		public override string ToolTipText => "Show or hide the status bar";
		public override Image Image => LoadImage(typeof(Command), "ViewToggleShowStatusBarCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewOpenSelectionCommand : Command
	{
		public override string MenuTitle => "&Open";
		public override string ToolTipText => "Open the selected item";
		public override Image Image => LoadImage(typeof(Command), "ViewOpenSelectionCommand.Image");
	}

	[ViewCommandGroup]
	public class ViewToggleShowConditionsCommand : Command
	{
		public override string MenuTitle => "Show &Conditions";
		public override string ToolTipText => "Show or hide the condition tags";
		public override Image Image => LoadImage(typeof(Command), "ViewToggleShowConditionsCommand.Image");
	}

	/// <summary>
	/// Despite the Window prefix, this class sits in the view group.
	/// </summary>
	[ViewCommandGroup]
	public class WindowRestoreCommand : Command
	{
		public override string MenuTitle => "&Restore";
		public override string ToolTipText => "Restore the main window";
		public override Image Image => LoadImage(typeof(Command), "WindowRestoreCommand.Image");
	}

	[MiscCommandGroup]
	public class HelpAboutCommand : Command
	{
		public override string MenuTitle => "&About...";
		public override string ToolTipText => "Show the program version";
		public override Image Image => LoadImage(typeof(Command), "HelpAboutCommand.Image");
	}

	[MiscCommandGroup]
	public class HelpContentsCommand : Command
	{
		public override string MenuTitle => "&Contents";
		public override string ToolTipText => "Open the help";
		public override Keys ShortcutKeys => Keys.F1;
		public override Image Image => LoadImage(typeof(Command), "HelpContentsCommand.Image");
	}

	[MiscCommandGroup]
	public class HelpBrowseVideoTutorialsCommand : Command
	{
		public override string MenuTitle => "Video &Tutorials";
		public override string ToolTipText => "Browse the video tutorials";
		public override Image Image => LoadImage(typeof(Command), "HelpBrowseVideoTutorialsCommand.Image");
	}

	[MiscCommandGroup]
	public class HelpGotoUserForumsCommand : Command
	{
		public override string MenuTitle => "User &Forums";
		public override string ToolTipText => "Visit the user forums";
		public override Image Image => LoadImage(typeof(Command), "HelpGotoUserForumsCommand.Image");
	}

	/// <summary>
	/// Like MenuBuildCommand and MenuRecentFilesCommand, this class derives from Command rather
	/// than MenuCommand and does not override PrimaryControlType, so it keeps Command's default
	/// control type.
	/// </summary>
	[MenuCommandGroup]
	public class MenuPdfGuidesCommand : Command
	{
		public override string MenuTitle => "&PDF Guides";
		public override string ToolTipText => "Browse the PDF manuals";
	}

	[ToolsCommandGroup]
	public class ToolsManageRecentFilesCommand : Command
	{
		public override string MenuTitle => "&Manage Recent Files...";
		public override string ToolTipText => "Edit the list of recent files";
		public override Image Image => LoadImage(typeof(Command), "ToolsManageRecentFilesCommand.Image");
	}

	/// <summary>
	/// Both Debug commands carry the tools attribute rather than a group of their own.
	/// </summary>
	[ToolsCommandGroup]
	public class DebugReportBugCommand : Command
	{
		public override string MenuTitle => "Report a &Bug...";
		public override string ToolTipText => "Send a bug report";
		public override Image Image => LoadImage(typeof(Command), "DebugReportBugCommand.Image");
	}

	[ToolsCommandGroup]
	public class DebugSlowDownThreadsCommand : Command
	{
		public override string MenuTitle => "&Slow Down Threads";
		public override string ToolTipText => "Run background work slowly, for testing";
		public override Image Image => LoadImage(typeof(Command), "DebugSlowDownThreadsCommand.Image");
	}

	[MenuCommandGroup]
	public class MenuBuildCommand : Command
	{
		public override string MenuTitle => "&Build";
		public override string ToolTipText => "Build";
	}

	[MenuCommandGroup]
	public class MenuSendToCommand : Command
	{
		public override string MenuTitle => "Sen&d To";
		public override string ToolTipText => "Send the file to another program";
		/// <summary>
		/// This matches what MenuCommand sets; this class declares it itself because it derives
		/// from Command directly.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		// A tool strip's button asks for the programs as it opens (a menu item: as its menu opens).
		public override void PostInit(ToolStripItem item)
		{
			// Command's own PostInit work still runs for every item type, and only a drop-down
			// button gets the handler added below.
			base.PostInit(item);
			// Router is read once here, and the anonymous handler keeps that value. Later changes
			// to Router do not reach this item's handler.
			CommandRouter router = Router;
			// Neither ToolStripMenuItem nor ToolStripSplitButton (and so
			// SelectCommandToolStripDropDownButton) derives from ToolStripDropDownButton, so both
			// skip this handler.
			if (item is ToolStripDropDownButton)
				((ToolStripDropDownButton)item).DropDownOpening += delegate { router.UpdateItem(true); };
		}
	}

	[MenuCommandGroup]
	public class MenuRecentFilesCommand : Command
	{
		public override string MenuTitle => "Recent &Files";
		public override string ToolTipText => "Recently used files";
	}

	/// <summary>
	/// Both Navigate commands carry the view attribute.
	/// </summary>
	[ViewCommandGroup]
	public class NavigateUpCommand : Command
	{
		public override string MenuTitle => "&Up";
		public override string ToolTipText => "Go to the item above";
		public override Image Image => LoadImage(typeof(Command), "NavigateUpCommand.Image");
	}

	[ViewCommandGroup]
	public class NavigateDownCommand : Command
	{
		public override string MenuTitle => "&Down";
		public override string ToolTipText => "Go to the item below";
		public override Image Image => LoadImage(typeof(Command), "NavigateDownCommand.Image");
	}

	[MiscCommandGroup]
	public class MiscDisplayUserCountCommand : Command
	{
		public override string MenuTitle => "Users";
		public override string ToolTipText => "Number of users";
		/// <summary>
		/// The Label control type gives this command a display-only item, and its title names what
		/// is counted.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.Label;
	}

	[ViewCommandGroup]
	public class LabelZoomFactorCommand : Command
	{
		/// <summary>
		/// The title is fixed at 100 %. Code that reads Caption first, such as the ribbon data and
		/// the split button, shows a Caption in place of this text.
		/// </summary>
		public override string MenuTitle => "Zoom: 100 %";
		public override string ToolTipText => "Zoom factor";
		public override CommandControlType PrimaryControlType => CommandControlType.Text;
	}

	/// <summary>Shows or hides the tool strip whose Name it is given; the name is the argument.</summary>
	[ViewCommandGroup]
	public class ViewOpenToolStripCommand : Command
	{
		/// <summary>
		/// The only constructor takes the name. This class therefore cannot satisfy the new()
		/// constraint of CommonViewModel.GetControlData&lt;TCommand&gt; and has to be constructed
		/// directly.
		/// </summary>
		public ViewOpenToolStripCommand(string name)
		{
			DefaultArgument = name;
		}

		/// <summary>
		/// For example, the name Standard gives "Standard Toolbar" and the tooltip "Show or hide
		/// the Standard toolbar". If DefaultArgument is null, string concatenation treats it as
		/// empty and the title becomes " Toolbar".
		/// </summary>
		public override string MenuTitle => DefaultArgument + " Toolbar";
		public override string ToolTipText => "Show or hide the " + DefaultArgument + " toolbar";
	}
}
