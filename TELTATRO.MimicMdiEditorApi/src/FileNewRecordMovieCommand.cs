/*
 * Describes the file-group command for recording a new movie, with a full menu title, a shorter
 * ribbon title, a tooltip, and a small and a large image.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using System.Windows.Media.Imaging;
    using TELTATRO.AppControls;
    using TELTATRO.AppKit;
    using TELTATRO.CoreKit;
    using TELTATRO.CoreKit.Extensibility.Settings;
    using TELTATRO.WpfKit;
    using TELTATRO.WpfKit.Controls;

    [FileCommandGroup]
    public class FileNewRecordMovieCommand : Command
    {
        public override string MenuTitle => "Record New Movie";

        public override string RibbonTitle => "Record";

        public override string ToolTipText => "Record New Movie";

        /// <summary>
        /// This small-icon resource name matches MenuNewMovieCommand, not this class, and
        /// MenuNewRecordMovieCommand loads the same one.
        /// </summary>
        public override Image Image => LoadImage(typeof(Resources), "Mimic\\MenuNewMovieCommand.Image");

        public override BitmapSource LargeImage => LoadImage("Mimic/FileNewRecordMovieCommand.LargeImage.png");
    }
}
