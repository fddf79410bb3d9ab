/*
 * Describes the file-group command for adding the current frame to a library, with a menu title, a
 * shorter ribbon title, a tooltip, and a small and a large image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppKit;
    using TELTATRO.AppKit.Dialogs;
    using TELTATRO.CoreKit;
    using TELTATRO.CoreKit.ObjectModel;

    [FileCommandGroup]
    public class EditAddToLibraryCommand : Command
    {
        public override string MenuTitle => "Add Frame to Library";
        
        public override string RibbonTitle => "Add to Library";

        public override string ToolTipText => "Add this frame to current library";

        public override Image Image => LoadImage(typeof(Resources), "Mimic/EditAddToLibraryCommand.Image");

        /// <summary>
        /// The large image is a WPF BitmapSource loaded by its relative path alone.
        /// </summary>
        public override BitmapSource LargeImage => LoadImage("Mimic/EditAddToLibraryCommand.LargeImage.png");
    }
}
