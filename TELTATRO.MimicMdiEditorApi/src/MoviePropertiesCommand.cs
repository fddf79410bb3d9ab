/*
 * Gives the project-group command that opens the movie properties editor its menu and ribbon
 * titles, a tooltip and both icons.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class MoviePropertiesCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Properties"; }
		}

		public override string RibbonTitle
		{
			get { return "Properties"; }
		}

		public override string ToolTipText
		{
			get { return "Open the Movie Properties editor"; }
		}

		public override Image Image
		{
			get 
			{ 
				// Both icons are looked up by FilePropertiesCommand names, the small one through
				// typeof(Editor) rather than Resources.
				return LoadImage(typeof(Editor), "FilePropertiesCommand.Image"); 
			}

		}

		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("FilePropertiesCommand.LargeImage.png");
			}
		}
	}
}
