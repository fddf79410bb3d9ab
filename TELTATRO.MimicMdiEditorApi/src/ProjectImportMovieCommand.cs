/*
 * Gives the project-group command for importing an existing Mimic movie into the collection its
 * menu title, shorter ribbon label, tooltip and both icons.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[ProjectCommandGroup]
	public class ProjectImportMovieCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Import Mimic Movie..."; }
		}

		/// <summary>
		/// The ribbon label leaves out the product word and the ellipsis used in MenuTitle.
		/// </summary>
		public override string RibbonTitle
		{
			get { return "Import Movie"; }
		}

		public override string ToolTipText
		{
			get { return "Import existing Mimic movie into collection"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ProjectImportMovieCommand.Image"); 
			}
		}

		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("Mimic/ProjectImportMovieCommand.LargeImage.png");
			}
		}
	}
}
