/*
 * Edit-group command for inserting silence that supplies only display data: a localized menu
 * title, a tool tip and a toolbar image.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.SoundEditorApi
{
	[EditCommandGroup]
	public class EditInsertSilenceCommand : TELTATRO.AppKit.Command
	{
		public override string MenuTitle
		{
			get
			{
				return Strings.Get(17, "Insert silence");
			}
		}

		public override Image Image
		{
			get
			{
				return LoadImage(typeof(Resources), "SoundEditor/EditInsertSilenceCommand.Image");
			}
		}

		public override string ToolTipText
		{
			get
			{
				// This uses its own string id, separate from the title's 17, although the default
				// text is the same.
				return Strings.Get(18, "Insert silence");
			}
		}
	}
}
