/*
 * Describes a file-group command for jumping to the last frame, with a menu title, a shorter
 * ribbon label, a tooltip and both icons.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class ViewFramesGotoLastCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Last Frame"; }
		}

		public override string RibbonTitle
		{
			get { return "Last"; }
		}

		public override string ToolTipText
		{
			get { return "Go to the last frame"; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\ViewFramesGotoLastCommand.Image"); 
			}
		}

		/// <summary>
		/// LargeImage uses the one-argument LoadImage overload with a .png path, unlike Image.
		/// </summary>
		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("Mimic/ViewFramesGotoLastCommand.LargeImage.png");
			}
		}
	}
}
