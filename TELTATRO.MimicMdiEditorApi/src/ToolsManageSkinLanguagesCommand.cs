/*
 * Describes the tools-group command that runs the language-skin management dialog. The ampersand
 * in its menu title marks M as the access key, and it adds a tooltip and a small and a large
 * image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;
    using TELTATRO.ControlsKit.Dialogs;
    using TELTATRO.WindowsKit;

    [ToolsCommandGroup]
    public class ToolsManageSkinLanguagesCommand : Command
    {
        public override string MenuTitle => "&Manage Language Skins...";

        public override string ToolTipText => "Run the Manage Language Skins dialog";

        public override Image Image => LoadImage(typeof(Resources), "Mimic/ToolsManageSkinLanguagesCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/ToolsManageSkinLanguagesCommand.LargeImage.png");
    }
}
