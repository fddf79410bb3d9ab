// Stand-in for the WPF ribbon library RibbonControlsLibrary (namespace
// Microsoft.Windows.Controls.Ribbon), with what the ribbon markup of 006 (MovieSyncRibbon.xaml)
// and 026 (MimicRibbon.xaml) uses: a ribbon holds tabs, a tab holds groups, and tabs and groups
// have a header. They are plain WPF items controls; the ribbon's own look and behaviour are not
// here. WPF doesn't run under Mono, so this is checked by reading and by compiling the markup.
using System.Windows.Controls;

namespace Microsoft.Windows.Controls.Ribbon
{
	public class Ribbon : ItemsControl
	{
	}

	public class RibbonTab : HeaderedItemsControl
	{
	}

	public class RibbonGroup : HeaderedItemsControl
	{
	}
}
