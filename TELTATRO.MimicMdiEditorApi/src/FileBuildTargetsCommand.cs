/*
 * Sets a file-group command's menu title and small icon; it overrides no tooltip.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class FileBuildTargetsCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Build Targets..."; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\FileBuildTargetsCommand.Image"); 
			}
		}
	}
}
