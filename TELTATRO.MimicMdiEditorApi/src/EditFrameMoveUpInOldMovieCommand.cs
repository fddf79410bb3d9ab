/*
 * Gives an edit-group command a menu title, tooltip and small icon for moving the selected frame
 * up.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.MimicMdiEditorApi
{
	[EditCommandGroup]
	public class EditFrameMoveUpInOldMovieCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Move Frame Up"; }
		}

		public override string ToolTipText
		{
			get { return "Move selected frame up"; }
		}

		public override Image Image
		{
			get
			{ 
				// The resource name drops the InOldMovie part of the class name.
				return LoadImage(typeof(Resources), "Mimic\\EditFrameMoveUpCommand.Image"); 
			}
		}
	}
}
