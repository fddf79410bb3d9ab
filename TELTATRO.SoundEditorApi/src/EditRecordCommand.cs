/*
 * Edit-group record command that supplies only display data: a localized menu title, a tool tip
 * and a toolbar image.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.SoundEditorApi
{
	[EditCommandGroup]
	public class EditRecordCommand : TELTATRO.AppKit.Command
	{
		public override string MenuTitle
		{
			get
			{
				return Strings.Get(15, "Record");
			}
		}

		public override Image Image
		{
			get
			{
				return LoadImage(typeof(Resources), "SoundEditor/EditRecordCommand.Image");
			}
		}

		public override string ToolTipText
		{
			get
			{
				// This uses its own string id, separate from the title's 15, although the default
				// text is the same.
				return Strings.Get(16, "Record");
			}
		}
	}
}
