/*
 * Supplies the edit-group command's menu title, its tooltip about marking the selected frame as
 * removed, and a small icon from the Resources type.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[EditCommandGroup]
	public class EditFrameMarkAsRemovedCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Mark As Removed Frame"; }
		}

		public override string ToolTipText
		{
			get { return "Mark selected frame as 'removed'"; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\EditFrameMarkAsRemovedCommand.Image"); 
			}
		}
	}
}
