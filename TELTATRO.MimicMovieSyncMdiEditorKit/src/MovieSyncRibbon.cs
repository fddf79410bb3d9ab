using TELTATRO.AppKit;
using TELTATRO.RibbonKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit
{
	public partial class MovieSyncRibbon : Microsoft.Windows.Controls.Ribbon.Ribbon
	{
	}
}
