/*
 * Describes a file-group command with a menu title, a shorter ribbon label and a tooltip, and
 * overrides only LargeImage, so it supplies no small Image of its own.
 */
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class EditFrameRecordNewCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Record New Frames..."; }
		}

		public override string RibbonTitle
		{
			get { return "Recording"; }
		}

		public override string ToolTipText
		{
			get { return "Record new frames and insert after current frame"; }
		}

		public override System.Windows.Media.Imaging.BitmapSource LargeImage
		{
			get
			{
				return LoadImage("Mimic/EditFrameRecordNewCommand.LargeImage.png");
			}
		}
	}
}
