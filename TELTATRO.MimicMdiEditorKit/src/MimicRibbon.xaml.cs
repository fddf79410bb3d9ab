using System.Windows.Controls;

namespace TELTATRO.MimicMdiEditorKit
{
	/// <summary>
	/// Interaction logic for MimicRibbon.xaml
	/// </summary>
	public partial class MimicRibbon : Microsoft.Windows.Controls.Ribbon.Ribbon
	{       
        /// <summary>
        /// The tabs and groups are declared in MimicRibbon.xaml; this class only loads that markup.
        /// </summary>
        public MimicRibbon()
		{
			this.InitializeComponent();
        }
	}
}
