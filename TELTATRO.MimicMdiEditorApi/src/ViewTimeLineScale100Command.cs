/*
 * Describes a view-group command that resets the timeline scale, with matching tooltip and menu
 * title and an icon loaded through typeof(Editor).
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ViewCommandGroup]
	public class ViewTimeLineScale100Command : Command
	{
		public override string ToolTipText
		{
			get { return "Reset Timeline Scale"; }
		}
		public override string MenuTitle
		{
			get { return "Reset Timeline Scale"; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Editor), "ViewScale100Command.Image"); 
			}
		}
	}
}
