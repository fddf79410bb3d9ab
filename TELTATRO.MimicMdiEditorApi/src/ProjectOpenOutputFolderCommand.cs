/*
 * Describes the project-group command for opening the output folder in Windows Explorer. Its menu
 * and tooltip text match MovieOpenOutputFolderCommand, and only the icon resource name differs.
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
    public class ProjectOpenOutputFolderCommand : Command
    {
        public override string MenuTitle => "Open Output Folder";

        public override string ToolTipText => "Opens the Output Folder with the Windows Explorer";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectOpenOutputFolderCommand.Image");
    }
}
