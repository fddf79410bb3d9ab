/*
 * Gives a tools-group command separate start and stop menu titles for video recording, depending
 * on its checked state.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ToolsCommandGroup]
	public class RecordAnimationStartCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Start Video Recording"; }
		}

		public override string CheckedMenuTitle
		{
			get { return "Stop Video Recording"; }
		}

		/// <summary>
		/// Returning false turns off the highlighting of the checked state, so only the title shows
		/// it.
		/// </summary>
		public override bool HighlightCheckedState
		{
			get { return false; }
		}
	}
}
