/*
 * Describes the project-group command for deleting all generated output files, with its menu
 * title, a tooltip and a small icon from the Resources type.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.CoreKit;
    using TELTATRO.CoreKit.ObjectModel;

    [ProjectCommandGroup]
    public class MovieCleanCommand : Command
    {
        public override string MenuTitle => "Clean Movie Output...";

        public override string ToolTipText => "Delete all generated output files";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\MovieCleanCommand.Image");
    }
}
