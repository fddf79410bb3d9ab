/*
 * Sets how a file-group command is shown: menu title, ribbon label, a tooltip about inserting a
 * frame with the same bitmap, and small and large icons.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class EditFrameInsertSameBitmapCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Frame"; }
		}

		/// <summary>
		/// RibbonTitle returns different text from MenuTitle, so the two labels must be edited
		/// separately.
		/// </summary>
		public override string RibbonTitle
		{
			get { return "Duplicate"; }
		}

		public override string ToolTipText
		{
			get { return "Insert a frame using same bitmap after the selected one"; }
		}

		public override Image Image
		{
			get
			{ 
				return LoadImage(typeof(Resources), "Mimic\\EditFrameInsertSameBitmapCommand.Image"); 
			}
		}

		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("Mimic/EditFrameInsertSameBitmapCommand.LargeImage.png");
			}
		}
	}
}
