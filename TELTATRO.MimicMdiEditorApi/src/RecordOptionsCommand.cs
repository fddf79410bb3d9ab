/*
 * Sets a tools-group command's menu title, tooltip, ribbon label and icon for changing recording
 * options.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ToolsCommandGroup]
	public class RecordOptionsCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Options..."; }
		}

		public override string ToolTipText
		{
			get { return "Change Mimic recording options"; }
		}

		public override string RibbonTitle
		{
			get { return "Recording Options"; }
		}

		public override Image Image
		{
			get { return LoadImage(typeof(Resources), "Mimic\\RecordOptionsCommand.Image"); }
		}
	}
}
