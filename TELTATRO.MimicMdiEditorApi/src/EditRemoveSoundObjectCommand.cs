/*
 * Gives an edit-group command a menu title and tooltip for removing a sound, with no icon
 * override.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[EditCommandGroup]
	public class EditRemoveSoundObjectCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Remove Sound"; }
		}

		public override string ToolTipText
		{
			get { return "Remove this sound from this frame"; }
		}
	}
}
