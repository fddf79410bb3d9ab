/*
 * Exposes ribbon control data for two view commands, each looked up in the shared view model by
 * command type, button control type and a string key.
 */
using TELTATRO.AppKit;
using TELTATRO.RibbonKit;
using TELTATRO.MimicMovieSyncMdiEditorApi;
using TELTATRO.MimicMovieEditorKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
    public static class MovieSyncViewModel
    {
        public static ControlData FramesWindow
        {
            get { return CommonViewModel.GetControlData<ViewOpenMovieSyncExplorerCommand, ButtonData>("FramesWindow"); }
        }
        public static ControlData MovieSyncProperties
        {
            get { return CommonViewModel.GetControlData<ViewOpenMovieSyncPropertiesCommand, ButtonData>("MovieSyncProperties"); }
        }
    }
}
