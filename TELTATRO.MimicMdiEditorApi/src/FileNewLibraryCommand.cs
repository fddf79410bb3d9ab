/*
 * Describes a file-group command with a menu title, a tooltip about creating a library, and a
 * small icon.
 */
using System.Drawing;
using TELTATRO.AppKit;
using System.Windows.Forms;

namespace TELTATRO.MimicMdiEditorApi
{
	[FileCommandGroup]
	public class FileNewLibraryCommand : Command
	{
		public override string MenuTitle
		{
			get { return "New Library..."; }
		}

		public override string ToolTipText
		{
			get { return "Create a new library"; }
		}

		public override Image Image
		{
			get 
			{ 
				return LoadImage(typeof(Resources), "Mimic/FileNewLibraryCommand.Image"); 
			}

		}
	}
}
