/*
 * Configures the project-group Build command for the output movie: small and large icons, menu
 * title, tooltip and the F6 shortcut.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class MovieBuildPrimaryTargetCommand : Command
	{
		public override Image Image
		{
			get
			{ 
				// The small image is named after ProjectBuildPrimaryTargetCommand, while
				// LargeImage uses this class's own name.
				return LoadImage(typeof(Resources), "Mimic\\ProjectBuildPrimaryTargetCommand.Image"); 
			}
		}

		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("Mimic\\MovieBuildPrimaryTargetCommand.LargeImage.png");
			}
		}

		public override string MenuTitle
		{
			get { return "Build"; }
		}

		public override string ToolTipText
		{
			get { return "Build the Output Movie"; }
		}
		

		public override Keys ShortcutKeys
		{
			get { return Keys.F6; }
		}

		/// <summary>
		/// PostInit only calls the base version and adds nothing.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
		}
	}
}
