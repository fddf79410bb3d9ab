/*
 * Describes the project-group command for importing an existing presentation, with a menu title, a
 * tooltip and a small icon from the Resources type.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using TELTATRO.AppKit;
    using TELTATRO.CoreKit;

    [ProjectCommandGroup]
    public class ProjectImportPowerPointCommand : Command
    {
        public override string MenuTitle => "Import PowerPoint Presentation...";

        public override string ToolTipText => "Import existing PowerPoint presentation";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectImportPowerPointCommand.Image");
    }
}
