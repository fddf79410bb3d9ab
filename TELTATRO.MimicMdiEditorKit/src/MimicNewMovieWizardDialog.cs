/*
 * Sets up a one-page wizard for choosing how to start a new movie: the constructor hides the
 * wizard's own navigation controls and adds one MimicNewMovieWizardDialogPage, whose buttons make
 * the choice, and each activation outside preview mode sets the heading text.
 */
using System;
using System.Drawing;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorKit
{
	public partial class MimicNewMovieWizardDialog : TELTATRO.AppKit.WizardDialog
	{
        #region Constructor
        public MimicNewMovieWizardDialog()
		{
			InitializeComponent();

            // Only the page buttons are used, so hide the wizard's own controls
            this.ShowCheckBox.Hide();
            this.BackButton.Hide();
            this.NextButton.Hide();
            this.FinishButton.Hide();

            // Set after InitializeComponent, so it replaces the designer's 586x293 client size;
            // the 445 width equals the designer's minimum width.
            this.Size = new Size(445, 400);
            this.HelpSystemCSHID = "New_Dialog";
            this.AddPage(new MimicNewMovieWizardDialogPage());
        }
        #endregion

        #region Overridden Dialog Events

        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            if (!base.PreviewMode)
            {
                base.WizardDialog.WizardHeading = "";
                base.WizardDialog.WizardSubheading = "What kind of movie would you like to create?";
            }
        }

        #endregion
    }
}
