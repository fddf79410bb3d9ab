/*
 * Callback contract that tells a movie explorer its current frame has changed.
 */
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicProjectKit {
	public interface IMimicMovieExplorer {
		void CurrentFrameWasChanged();
	}
}
