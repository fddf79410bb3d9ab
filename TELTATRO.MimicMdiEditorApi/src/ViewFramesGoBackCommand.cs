/*
 * Supplies a file-group command's menu title, tooltip and icon for going back to the previous
 * frame in view.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class ViewFramesGoBackCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Back to last frame"; }
		}

		public override string ToolTipText
		{
			get { return "Go back to the previous frame in view"; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ViewFramesGoBackCommand.Image"); 
			}
		}
	}
}
