/*
 * Code-behind whose constructor only loads the window's XAML-defined content.
 */
using System.Windows.Controls;

namespace TELTATRO.MimicRecorderKit
{
    public partial class CaptureScreenRegionControlWindow
    {
        public CaptureScreenRegionControlWindow()
        {
            InitializeComponent();
        }
    }
}
