/*
 * View-group play command with a localized title and tool tip and two toolbar images, one for the
 * normal state and one for the checked state.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.SoundEditorApi
{
	[ViewCommandGroup]
	public class ViewPlayCommand : TELTATRO.AppKit.Command
	{
		public override string MenuTitle
		{
			get
			{
				return Strings.Get(21, "Play");
			}
		}

		public override Image Image
		{
			get
			{
				return LoadImage(typeof(Resources), "SoundEditor/ViewPlayCommand.Image");
			}
		}

		public override Image CheckedImage
		{
			get
			{
				return LoadImage(typeof(Resources), "SoundEditor/ViewPlayCommand.Image.Checked");
			}
		}

		public override string ToolTipText
		{
			get
			{
				// The tool tip is more specific than the "Play" title because it names the
				// selection.
				return Strings.Get(22, "Play selection");
			}
		}
	}
}
