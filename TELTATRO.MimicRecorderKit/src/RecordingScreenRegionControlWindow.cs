/*
 * Code-behind of a WPF component whose constructor loads its markup-defined content, then creates
 * a VisualStateManager.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;

namespace TELTATRO.MimicRecorderKit
{
    public partial class RecordingScreenRegionControlWindow
    {
        public RecordingScreenRegionControlWindow()
        {
            InitializeComponent();
            new VisualStateManager();
        }
    }
}
