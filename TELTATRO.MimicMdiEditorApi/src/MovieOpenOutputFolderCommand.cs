/*
 * Describes the project-group command for opening a movie's output folder in Windows Explorer,
 * with a menu title, a tooltip and a small icon. ProjectOpenOutputFolderCommand shares the same
 * texts but has its own icon resource.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Forms;
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.ControlsKit;
    using TELTATRO.CoreKit;
    using TELTATRO.CoreKit.ObjectModel;
    using TELTATRO.MetafileFramework;
    using TELTATRO.WindowsKit;

    [ProjectCommandGroup]
    public class MovieOpenOutputFolderCommand : Command
    {
        public override string MenuTitle => "Open Output Folder";

        public override string ToolTipText => "Opens the Output Folder with the Windows Explorer";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\MovieOpenOutputFolderCommand.Image");
    }
}
