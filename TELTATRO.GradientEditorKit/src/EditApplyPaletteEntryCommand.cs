/*
 * Defines only how the apply-gradient command looks: an image loaded from resources, the menu
 * title and the tooltip, with the command grouped under file commands.
 */
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.GradientEditorKit {
	[FileCommandGroup]
	public class EditApplyPaletteEntryCommand : Command {
		public override Image Image {
			get { return LoadImage (typeof (Resources), "GradientEditor/EditApplyPaletteEntryCommand.Image"); }
		}
		public override string MenuTitle {
			get { return "Apply Gradient"; }
		}
		public override string ToolTipText {
			get { return "Apply the gradient on the current selection"; }
		}
	}
}
