/*
 * Declares the Tools-group spelling commands. Each carries only what a menu or toolbar shows: a
 * title and a tooltip, plus an image and the F7 shortcut for the pane command. The two word
 * commands can also carry a default argument, while whatever handles the commands does the actual
 * work.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CaptureEditorApi;

// The capture editor's spelling commands: titles, images and controls; the views handle them.
namespace TELTATRO.SpellCheckKit
{
	[ToolsCommandGroup]
	public class ToolsSpellCheckPaneCommand : Command
	{
		public override string MenuTitle => "Spelling...";
		public override string ToolTipText => "Check the spelling of the texts";
		/// <summary>
		/// SpellCheckPaneViews.CreatePaneView builds a throwaway instance of this command to give
		/// the Spelling pane this same image.
		/// </summary>
		public override Image Image => LoadImage(typeof(CaptureEditorApi.Resources), "CaptureEditor/ToolsSpellCheckPaneCommand.Image");
		public override Keys ShortcutKeys => Keys.F7;
	}

	[ToolsCommandGroup]
	public class ToolsSpellCheckIgnoredWordsDialogCommand : Command
	{
		public override string MenuTitle => "Ignored Words...";
		public override string ToolTipText => "Edit the words that this file ignores";
	}

	[ToolsCommandGroup]
	public class ToolsSpellCheckEditDictionaryCommand : Command
	{
		public override string MenuTitle => "Edit Dictionary...";
		public override string ToolTipText => "Edit the words you added to the dictionary";
	}

	[ToolsCommandGroup]
	public class ToolsSpellCheckAddToDictionaryCommand : Command
	{
		public ToolsSpellCheckAddToDictionaryCommand() { }
		/// <summary>
		/// The parameterless constructor leaves DefaultArgument unset; this one stores the given
		/// error there for the command's handler.
		/// </summary>
		public ToolsSpellCheckAddToDictionaryCommand(SpellError arg) { DefaultArgument = arg; }
		public override string MenuTitle => "Add to Dictionary";
		public override string ToolTipText => "Add the word to the dictionary";
	}

	[ToolsCommandGroup]
	public class ToolsSpellCheckIgnoreAllCommand : Command
	{
		public ToolsSpellCheckIgnoreAllCommand() { }
		/// <summary>
		/// Same pattern as above, but the default argument is the word itself rather than a
		/// SpellError.
		/// </summary>
		public ToolsSpellCheckIgnoreAllCommand(string word) { DefaultArgument = word; }
		public override string MenuTitle => "Ignore All";
		public override string ToolTipText => "Ignore the word everywhere in this file";
	}
}
