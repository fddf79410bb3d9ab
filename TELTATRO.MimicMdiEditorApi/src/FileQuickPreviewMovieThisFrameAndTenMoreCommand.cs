/*
 * Configures the project-group command for previewing the next ten frames with an icon, a menu
 * title and a tooltip.
 */
using TELTATRO.AppKit;
using System.Windows.Forms;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class FileQuickPreviewMovieThisFrameAndTenMoreCommand : Command
	{
		public override System.Drawing.Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\FileQuickPreviewMovieThisFrameAndTenMoreCommand.Image"); 
			}
		}

		public override string MenuTitle
		{
			get { return "Next 10 Frames"; }
		}

		public override string ToolTipText
		{
			get { return "Preview the next ten frames"; }
		}

		/// <summary>
		/// PostInit only calls the base version, so it adds nothing to the item.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
		}
	}
}
