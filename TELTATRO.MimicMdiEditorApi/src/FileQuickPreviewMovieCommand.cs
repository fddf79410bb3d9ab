/*
 * Gives the project-group command for previewing the whole movie a small icon, a menu title and a
 * tooltip.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class FileQuickPreviewMovieCommand : Command
	{
		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\FileQuickPreviewMovieCommand.Image"); 
			}
		}

		public override string MenuTitle
		{
			get { return "Movie"; }
		}

		public override string ToolTipText
		{
			get { return "Quick-preview Movie"; }
		}
	}
}
