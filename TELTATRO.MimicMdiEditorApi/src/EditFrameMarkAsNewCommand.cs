/*
 * Supplies the edit-group command's menu title, its tooltip about marking a frame as new, and a
 * small icon taken from the Resources type.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.MimicMdiEditorApi
{
	[EditCommandGroup]
	public class EditFrameMarkAsNewCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Mark As New Frame"; }
		}

		public override string ToolTipText
		{
			get { return "Mark this frame as 'new'"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\EditFrameMarkAsNewCommand.Image"); 
			}
		}
	}
}
