/*
 * Gives a tools-group command a menu title and tooltip for snapping a rectangle to a chosen
 * window.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ToolsCommandGroup]
	public class RecordSnapToWindowCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Snap to Window..."; }
		}

		public override string ToolTipText
		{
			get { return "Select a window and snap rectangle to its size"; }
		}
	}
}
