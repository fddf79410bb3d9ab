/*
 * Describes a command with no command-group attribute, shown as a track bar 100 wide for the
 * timeline scale. It sets the bar's range and step once the item is created.
 */
namespace TELTATRO.MimicMdiEditorApi
{
    using TELTATRO.AppKit;
    using TELTATRO.CaptureEditorApi;
    using TELTATRO.CoreKit;

    public class TimeLineScaleTrackBarCommand : Command
    {
        /// <summary>
        /// Static bounds, readable without an instance. The range runs from 5 to 200, and with a
        /// small change of 5 that is 39 steps from end to end.
        /// </summary>
        public static int Maximum => 200;

        public static int Minimum => 5;
        
        public override string MenuTitle => "Timeline Scale";

        public override int Width => 100;

        public override CommandControlType PrimaryControlType => CommandControlType.TrackBar;

        public override void PostInit(System.Windows.Forms.ToolStripItem item)
        {
            base.PostInit(item);

            TrackBarToolStripHost trackBar = item as TrackBarToolStripHost;

            if (trackBar != null)
            {
                trackBar.SmallChange = 5;
                trackBar.Minimum = Minimum;
                trackBar.Maximum = Maximum;
            }
        }
    }
}
