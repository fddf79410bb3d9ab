/*
 * Edit-group command for adjusting volume that supplies only display data: a localized menu title,
 * a tool tip and a toolbar image.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.SoundEditorApi
{
	[EditCommandGroup]
	public class EditAdjustVolumeCommand : TELTATRO.AppKit.Command
	{
		public override string MenuTitle
		{
			get
			{
				return Strings.Get(13, "Adjust volume");
			}
		}

		public override Image Image
		{
			get
			{
				return LoadImage(typeof(Resources), "SoundEditor/EditAdjustVolumeCommand.Image");
			}
		}

		public override string ToolTipText
		{
			get
			{
				// This uses its own string id, separate from the title's 13, although the default
				// text is the same.
				return Strings.Get(14, "Adjust volume");
			}
		}
	}
}
