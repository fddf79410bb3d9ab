/*
 * Describes a file-group command only by how it appears: a fixed menu title, a tooltip about
 * appending a frame to the movie, and a small image passed through LoadImage with the Resources
 * type.
 */
using TELTATRO.AppKit;
using System.Drawing;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class EditAddNormalFrameFromLibraryCommand : Command
	{
		public override string MenuTitle
		{
			get { return "Add Frame to Movie"; }
		}

		public override string ToolTipText
		{
			get { return "Add this frame to the end of the current movie"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic/EditAddNormalFrameFromLibraryCommand.Image"); 
			}

		}
	}
}
