namespace TELTATRO.MimicMdiEditorApi
{
    using System.Drawing;
    using TELTATRO.AppKit;

    /// <summary>
    /// Starts the MovieSync tool on the active movie (handled by MimicMdiEditor).
    /// </summary>
    [ToolsCommandGroup]
    public class ToolsLaunchMovieSyncCommand : Command
    {
        public override string MenuTitle => "Launch &MovieSync...";

        public override string ToolTipText => "Compare the active movie with its old version in MovieSync";

        public override Image Image => LoadImage(typeof(Resources), "Mimic\\ToolsLaunchMovieSyncCommand.Image");
    }
}
