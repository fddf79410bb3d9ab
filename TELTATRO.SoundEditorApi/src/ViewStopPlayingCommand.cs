/*
 * View-group stop command that supplies only display data: a localized menu title, a tool tip and
 * a toolbar image.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.SoundEditorApi
{
	[ViewCommandGroup]
	public class ViewStopPlayingCommand : TELTATRO.AppKit.Command
	{
		public override string MenuTitle
		{
			get
			{
				return Strings.Get(19, "Stop");
			}
		}

		public override Image Image
		{
			get
			{
				return LoadImage(typeof(Resources), "SoundEditor/ViewStopPlayingCommand.Image");
			}
		}

		public override string ToolTipText
		{
			get
			{
				// Id 20 pairs with the title's 19, and the default text is the same for both.
				return Strings.Get(20, "Stop");
			}
		}
	}
}
