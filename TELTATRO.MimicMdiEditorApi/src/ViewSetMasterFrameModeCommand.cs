using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Change point of view.
    /// </summary>
    [ViewCommandGroup]
    public class ViewSetMasterFrameModeCommand : Command
    {
        /// <summary>
        /// User-friendly name of the menu item,
        /// button, or whatever.
        /// </summary>
        /// 
        public override string MenuTitle
        {
            // The command is a drop-down button titled "Master Frame"; its entries are added in
            // PostInit.
            get { return "Master Frame"; }
        }

        /// <summary>
        /// Description of the item for contextual help.
        /// </summary>
        /// 
        public override string ToolTipText
        {
            get { return "Change how master frames are displayed"; }
        }

        /// <summary>
        /// Expand to collapse it.
        /// </summary>
        /// 
        public override CommandControlType PrimaryControlType
        {
            // DropDownButton gives the command a drop-down that PostInit fills.
            get { return CommandControlType.DropDownButton; }
        }

        /// <summary>
        /// Wider than others.
        /// </summary>
        /// 
        public override int Width
        {
            // This fixed width of 200 is used for this control wherever Width is read.
            get { return 200; }
        }

        /// <summary>
        /// Add the master frame commands to the drop-down.
        /// </summary>
        /// 
        public override void PostInit(ToolStripItem item)
        {
            // The base runs first so that the item is set up before its drop-down is looked for.
            base.PostInit(item);

            // The drop-down may be absent for some item kinds, so a null result is checked.
            ToolStripDropDown d = this.GetDropDown(item);

            // With no drop-down nothing is added, and the item works as a plain control.
            if (d != null)
            {
                // Items appear in the order they are added, with the explorer command first.
                new ViewOpenMovieMasterFramesExplorerCommand().
                    AddTo(this.Router.FirstResponder, d);
                // The separator splits the explorer command from the four display mode commands.
                Command.AddSeparatorTo(d);
                // Each entry is routed to the first responder as it stands when PostInit runs.
                new ViewShowAllMasterFrameCommand().
                    AddTo(this.Router.FirstResponder, d);
                new ViewShowTopMasterFrameCommand().
                    AddTo(this.Router.FirstResponder, d);
                new ViewShowBottomMasterFrameCommand().
                    AddTo(this.Router.FirstResponder, d);
                new ViewHideMasterFrameCommand().
                    AddTo(this.Router.FirstResponder, d);
            }
        }
    }
}
