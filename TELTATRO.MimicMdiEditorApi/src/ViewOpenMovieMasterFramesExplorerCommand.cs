/*
 * Describes the view-group command that opens the master-frames explorer window, with a menu
 * title, a tooltip and a small icon from the Resources type.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using TELTATRO.AppKit;
    
    [ViewCommandGroup]
    public class ViewOpenMovieMasterFramesExplorerCommand : Command
    {
        public override string MenuTitle => "Master Frames";

        public override string ToolTipText => "Open the Master Frames Explorer window";

        public override Image Image => LoadImage(typeof(Resources), "Mimic/ViewOpenMovieMasterFramesExplorerCommand.Image");
    }
}
