/*
 * Declares an empty user control based on MovieNodeUserControl.
 */
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.MimicMovieEditorKit
{
	public class SyncControl : MovieNodeUserControl
	{
	}
}
