using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    /// <summary>
    /// Something for a user to see on the screen.
    /// </summary>
    public class LabelMimicMovieEditorLabelCommand : Command
    {
        #region Properties
        /// <summary>
        /// Expand to collapse it.
        /// </summary>
        /// 
        public override CommandControlType PrimaryControlType
        {
            // Returning Label makes this command show as a label rather than as a clickable
            // button.
            get { return CommandControlType.Label; }
        }
        #endregion
    }
}
