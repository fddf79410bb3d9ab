/*
 * Gives a view-group command for hiding master frames the same text as both menu title and
 * tooltip.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ViewCommandGroup]
	public class ViewHideMasterFrameCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Hide Master Frames"; }
		}

		public override string ToolTipText
		{
			get { return "Hide Master Frames"; }
		}
	}
}
