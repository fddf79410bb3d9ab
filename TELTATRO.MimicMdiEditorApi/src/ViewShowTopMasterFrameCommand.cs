/*
 * Gives a view-group command for showing top master frames the same text as both menu title and
 * tooltip.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ViewCommandGroup]
	public class ViewShowTopMasterFrameCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Show Top Master Frames"; }
		}

		public override string ToolTipText
		{
			get { return "Show Top Master Frames"; }
		}
	}
}
