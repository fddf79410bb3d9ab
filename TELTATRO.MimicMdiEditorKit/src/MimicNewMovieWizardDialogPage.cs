using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TELTATRO.AppKit;
using TELTATRO.MimicMdiEditorApi;

namespace TELTATRO.MimicMdiEditorKit
{   
	public partial class MimicNewMovieWizardDialogPage : TELTATRO.AppKit.Dialog
	{
        /// <summary>
        /// Holds the six page buttons so the flat style below is applied to each in one loop.
        /// </summary>
        private List<Button> _ButtonList = new List<Button>();
        /// <summary>
        /// Alpha is 0, so the flat border color is fully transparent.
        /// </summary>
        private Color _ButtonColor = Color.FromArgb(0, 255, 255, 255);//transparent WHITE (ARGB)
       
        #region Constructor
        public MimicNewMovieWizardDialogPage()
		{
			InitializeComponent();

            // Add all buttons to list
            _ButtonList.Add(this.mRecordNewButton);
            _ButtonList.Add(this.mNewMovieCollectionButton);
            _ButtonList.Add(this.mNewMovieFromImageFileButton);
            _ButtonList.Add(this.mNewMovieFromScreenImageButton);
            _ButtonList.Add(this.mImportPowerPointButton);
            _ButtonList.Add(this.mNewBlankMovie);
            
            // Apply flat styles to button list
            foreach (Button b in _ButtonList)
            {
                // With no tab stop the buttons never take keyboard focus, so no focus rectangle is
                // drawn over the icons.
                b.TabStop = false; // get rid of the focus rectangle
                b.FlatStyle = FlatStyle.Flat;
                b.FlatAppearance.BorderSize = 0; // will erase the border
                b.FlatAppearance.BorderColor = _ButtonColor;     
            }
        }
        #endregion

        #region Overridden WizardApi Button Events

        /// <summary>
        /// Each button maps to one command; a click on any other control leaves handle_it false and
        /// goes straight to the base handler.
        /// </summary>
        protected override bool OnControlClicked(System.Windows.Forms.Control c)
        {
            bool handled = false; //initialize as not handled
            // Set to true only when one of the six page buttons matched.
            bool handle_it = false; //initialize as false so unknown cases get processed
            TELTATRO.AppKit.Command command = null; //initalize as no command yet

            //Determines which button was clicked and sets the appropriate
            //command to be executed
            if (c == (Control)this.mRecordNewButton)
            {
                handle_it = true;   
                command = new FileNewRecordRegionCommand();
            }
            if (c == (Control)this.mNewMovieCollectionButton)
            {
                handle_it = true;
                command = new TELTATRO.AppKit.FileNewProjectCommand();
            }
            if (c == (Control)this.mNewMovieFromImageFileButton)
            {
                handle_it = true;
                command = new FileNewMovieFromFileCommand();
            }
            if (c == (Control)this.mNewMovieFromScreenImageButton)
            {
                handle_it = true;
                command = new FileNewMovieFromCaptureRegionCommand();
            }
            if (c == (Control)this.mImportPowerPointButton)
            {
                handle_it = true;
                command = new ProjectImportPowerPointCommand();
            }
            if (c == (Control)this.mNewBlankMovie)
            {
                handle_it = true;
                command = new ProjectNewMovieCommand();
            }

            //If this is known to be the correct button
            if (handle_it && command != null)
            {
                //Close this wizard and invoke the appropriate command
                this.WizardDialog.Hide();
                // The wizard is hidden first so it is not in view while the command runs; when the
                // command reports it handled the click, the wizard is closed, otherwise it is
                // shown again.
                CommandRouter.TryInvoke(this, this, command, null, ref handled);
                if (handled)
                    this.WizardDialog.Close();
                else
                    this.WizardDialog.Show();
            }

            // The base handler runs for every click, whether or not a command was invoked.
            return base.OnControlClicked(c);
        }

        #endregion
    }
}
