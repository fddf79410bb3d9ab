/*
 * Options page holding one checkbox whose designer name begins with sync_rootregistry_; both
 * overrides only forward to the base Dialog, so default values and UI updates for that checkbox
 * come wholly from the base class.
 */
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMdiEditorKit
{
    public partial class MimicOptionsDialogPage : Dialog
    {
        #region Constructor
        public MimicOptionsDialogPage()
        {
            InitializeComponent();
        }
        #endregion

        #region Overridden Dialog Impelementation
        public override object GetDefaultValue(Control c)
        {
            return base.GetDefaultValue(c);
        }
        #endregion

        #region Overriden Ui and Property Methods
        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }
        #endregion
    }
}
