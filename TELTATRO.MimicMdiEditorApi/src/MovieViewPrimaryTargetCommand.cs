/*
 * Describes the project-group command for viewing the generated movie. Its small icon is shared
 * with the other two view commands, and it adds a large PNG image, menu and tooltip text, and a
 * shortcut.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using System.Windows.Forms;
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit.ObjectModel;
    using TELTATRO.CoreKit;
    using TELTATRO.MetafileFramework;

    [ProjectCommandGroup]
    public class MovieViewPrimaryTargetCommand : Command
    {
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ProjectViewPrimaryTargetCommand.Image");

        /// <summary>
        /// Same large image as ProjectViewPrimaryTargetCommand.
        /// </summary>
        public override BitmapSource LargeImage => LoadImage("Mimic\\MovieViewPrimaryTargetCommand.LargeImage.Png");

        public override string MenuTitle => "View";

        public override string ToolTipText => "View the Generated Movie";

        public override void PostInit(ToolStripItem item)
        {
            base.PostInit(item);
        }

        /// <summary>
        /// Same key combination as CurrentViewPrimaryTargetCommand.
        /// </summary>
        public override Keys ShortcutKeys => Keys.F6 | Keys.Shift;
    }
}
