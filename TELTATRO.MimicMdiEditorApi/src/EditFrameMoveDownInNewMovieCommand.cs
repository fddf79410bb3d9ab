/*
 * Gives an edit-group command a menu title, tooltip and small icon for moving the selected frame
 * down.
 */
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
	[EditCommandGroup]
	public class EditFrameMoveDownInNewMovieCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Move Frame Down"; }
		}

		public override string ToolTipText
		{
			get { return "Move selected frame down"; }
		}

		public override Image Image
		{
			get
			{ 
				// The resource name drops the InNewMovie part of the class name.
				return LoadImage(typeof(Resources), "Mimic\\EditFrameMoveDownCommand.Image"); 
			}
		}
	}
}
