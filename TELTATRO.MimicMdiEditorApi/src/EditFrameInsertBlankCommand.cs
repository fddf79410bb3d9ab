/*
 * Gives a file-group command its appearance: a menu title, a shorter ribbon label and a tooltip,
 * plus two icons, a System.Drawing Image and a WPF BitmapSource.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class EditFrameInsertBlankCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Blank Frame"; }
		}

		public override string RibbonTitle
		{
			get { return "Blank"; }
		}

		public override string ToolTipText
		{
			get { return "Insert a blank frame after the current one"; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\EditFrameInsertBlankCommand.Image"); 
			}
		}

		/// <summary>
		/// LargeImage uses the one-argument LoadImage overload with a .png path, while Image also
		/// passes typeof(Resources).
		/// </summary>
		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("Mimic/EditFrameInsertBlankCommand.LargeImage.png");
			}
		}
	}
}
