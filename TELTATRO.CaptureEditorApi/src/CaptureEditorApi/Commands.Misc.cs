using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

// The capture editor's misc commands: titles, images and controls; the views handle them.
namespace TELTATRO.CaptureEditorApi
{
	[MiscCommandGroup]
	public class MiscCurrentWarningCommand : Command
	{
		public override string MenuTitle => "Issues";
		public override string ToolTipText => "The issues found in this image";
		public override CommandControlType PrimaryControlType => CommandControlType.Label;
	}
}
