/*
 * Builds the getting-started wizard window around the initial page, with the Back, Next and Finish
 * buttons hidden. OnDialogInit fills the property bag with a target folder, a project name made
 * unique on disk, and an action, each read from the registry with defaults. A click on the accept
 * button is dispatched by FinishAction to one of the start routines, or to switching to the
 * "Generate" page. OnClosed writes the show-on-launch choice and the bag's values back to the
 * registry.
 */
using System;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicGettingStartedKit;

namespace TELTATRO.MimicGettingStartedKit
{
	//===========================================================================
	public class GettingStartedWizardDialog: WizardDialog
	//===========================================================================
	{
		
		/// <summary>
		/// The URL list is handed to the initial page, where it fills the recent-files panel.
		/// </summary>
		public GettingStartedWizardDialog( UrlList urls )
		{

			// The animated cancel of the base wizard is turned off.
			this.CancelWithAnimation = false;

			// Initialize the dialog's controls
			InitLocalizedStrings();

			// Show Check Box
			ShowCheckBox.Visible = true;
			// Its checked state is loaded in OnDialogInit and saved in OnClosed under
			// "ShowStartupWizard".
			ShowCheckBox.Text = "Show this dialog on launch";

			// Back, Next, and Finish
			this.BackButton.Hide();
			// The pages supply their own buttons, so the wizard's navigation buttons are hidden.
			this.NextButton.Hide();
			this.FinishButton.Hide();
			
            // Add pages
			this.AddPage(new GettingStartedInitialDialogPage( urls ), "Initial");

			// Images & Strings
			TELTATRO.CoreKit.Url mimicWizardImageUrl = new TELTATRO.CoreKit.Url("resources:Images/MimicWizard.ico");
			// The icon is loaded from a resources: URL through the shared image manager.
			this.WizardIcon = TELTATRO.AppKit.ExternalImageManager.Shared.GetImage( mimicWizardImageUrl );

			this.WizardHeading = "";
			this.WizardSubheading = "";
            // A null FinishAction matches none of the branches in OnControlClicked.
            this.FinishAction = null;

			// Identify this dialog
			this.Text = "Getting Started Wizard";

			// Set the minimum size so that this dialog always show all of its content
			this.MinimumSize = new System.Drawing.Size(594, 450);

            // Indicate the help file for this dialog
			this.HelpSystemCSHID = "Getting_Started_Wizard";

		}

		//------------------------------------------------------------------------
		protected override void OnAcceptInput( System.EventArgs e )
		//------------------------------------------------------------------------
		{
			// Continue
			base.OnAcceptInput(e);
		}

		//------------------------------------------------------------------------
		protected override void OnClosed(System.EventArgs e)
		//------------------------------------------------------------------------
		{
            // Any exception while saving settings is swallowed, so base.OnClosed still runs.
            try
            {
                Editor editor = FindCallerEditor();
                // This setting goes to the editor's registry, while the loop below writes to the
                // dialog's own registry.
                editor.Registry.Set("ShowStartupWizard", ShowCheckBox.Checked);

                string section, obj;
                foreach (PropertyPath path in this.PropertyBag)
                {
                    // The second element of each property path becomes the registry key, and the
                    // bag value at that path is stored under it.
                    section = path.TryGetAt(1);
                    obj = PropertyBag.GetString(path);
                    Registry.Set(section, obj);
                }
            }
            catch
            {
            }

			base.OnClosed( e );
		}

		//------------------------------------------------------------------------
		protected override bool OnControlClicked( Control c )
		//------------------------------------------------------------------------
		{
            // Every accept-button click returns true, even when FinishAction matches no branch, so
            // the base handler never sees it.
            if (c == AcceptButton)
            {
                if (FinishAction == "Sample")
                {
                    // The bag is saved and the page history is cleared before jumping to
                    // "Generate". FinishAction is reset so that a later accept click does not
                    // start the step again.
                    SaveToPropertyBag(AcceptPropertyBag);
                    ClearPageHistory();
                    SetNextPage( null );
                    FinishAction = null;
                    SelectPage( "Generate" );
                    OnUpdateUI(null); // this clears the errors and warnings...
                    return true;
                }
                else if (this.FinishAction == "Movie")
                {
                    StartMovie();
                    return true;
                }
                else if (this.FinishAction == "Import")
                {
                    StartImport();
                    return true;
                }
                else if (this.FinishAction == "Tutorial")
                {
                    StartTutorial();
                    return true;
                }
                else if (this.FinishAction == "StartProject")
                {
                    StartProject();
                    return true;
                }

                return true;
            }

            return base.OnControlClicked(c);
		}

		//------------------------------------------------------------------------
		protected override void OnDialogInit( EventArgs e )
		//------------------------------------------------------------------------
		{
            // The default folder is the Samples subfolder of the projects path.
            Url docsProjects = MimicProject.MyProjectsPath.ToUrl();

            docsProjects.AppendFolder("Samples");

            string folder = Registry.GetString("Folder", null);
            if (string.IsNullOrEmpty(folder))
                folder = docsProjects.ToFileSystemPath();

            string name = Registry.GetString("Name", null);
            if (string.IsNullOrEmpty(name))
                name = "SampleProject";

            Url folderUrl = new Url( folder );
            // GenerateUniqueUrl turns the folder-plus-name URL into one that does not clash on
            // disk. Its Name then replaces the stored name, so the project folder and file are
            // created under that unique name.
            IUrl sampleUrl = folderUrl.AddFolder(name);
            sampleUrl = FileSystem.Shared.GenerateUniqueUrl(sampleUrl);

            name = sampleUrl.Name;

            string action = Registry.GetString("Action", null);
            // Only a null action falls back to "Create"; an empty string is kept as is.
            if (action == null)
                action = "Create";

            this.PropertyBag = new PropertyBag(DialogPropertyPath.Delimiter);
            this.PropertyBag["attribute_Folder"] = folder;
            this.PropertyBag["attribute_Action"] = action;
            this.PropertyBag["attribute_Name"] = name;

            // The accept bag is the same object as PropertyBag, not a separate copy.
            AcceptPropertyBag = PropertyBag;

            Editor editor = FindCallerEditor();
            // The check box is unchecked unless the editor's registry holds true.
            this.ShowCheckBox.Checked = editor.Registry.GetBool("ShowStartupWizard", false);

            MakeCancelButtonCloseButton(); // turns the X button into a Close button also.

            base.OnDialogInit(e);
		}

        protected override void OnUpdateUI( Control c)
        {
            base.OnUpdateUI(c);

            if (FinishAction == "Sample")
            {

                // The page values are saved into the root bag first, so the check below sees the
                // current input.
                SaveToPropertyBag(RootDialog.PropertyBag);

                string formattedSample = RootDialog.PropertyBag.GetString("attribute_Sample");
                string settingsName = RootDialog.PropertyBag.GetString("attribute_Name");
                string settingsFolder = RootDialog.PropertyBag.GetString("attribute_Folder");

                // OK is enabled only when the sample, name and folder are all non-empty.
                bool canGenerate = !string.IsNullOrEmpty(formattedSample) && !string.IsNullOrEmpty(settingsName) && !string.IsNullOrEmpty(settingsFolder);
                EnableOkButton(canGenerate);

            }

        }

        protected void StartImport()
        {
            // The editor is captured before the dialog closes, and the import command is then run
            // on the main thread.
            Editor editor = FindCallerEditor();

            CloseDialog(DialogResult.OK);

            TELTATRO.MimicMdiEditorApi.FileImportProjectCommand command = new TELTATRO.MimicMdiEditorApi.FileImportProjectCommand();
            editor.TryInvokeInMainThread(editor, null,  command);
        }

        protected void StartMovie()
        {
            // Here the dialog closes before the editor is looked up, and the sample movie is
            // opened as a template.
            CloseDialog(DialogResult.OK);

            Editor editor = FindCallerEditor();

            Url url = new Url("applanguage:Movies/Sample Movie.mimovf/Sample Movie.mimov");
            url.OpenAsTemplate = true;
            editor.Open(url);

        }

        protected void StartProject()
        {
         
            // Same order as StartImport: capture the editor, close the dialog, then run the
            // new-project command on the main thread.
            Editor editor = FindCallerEditor();

            CloseDialog(DialogResult.OK);

            TELTATRO.MimicMdiEditorApi.FileNewProjectCommand command = new TELTATRO.MimicMdiEditorApi.FileNewProjectCommand();
            editor.TryInvokeInMainThread(editor, null,  command);
        }


        protected void StartTutorial()
        {
            // The tutorial opens as a help movie, and the dialog is left open.
            Editor editor = FindCallerEditor();

            Url url = new Url("applanguage:Movies/Tutorial/How to Create Movies.mcmoviesysf/How to Create Movies.mcmoviesys");
            url.OpenAs = "helpmovie";
            editor.Open(url);
        }

		private void InitializeComponent() 
		{ 
			this.SuspendLayout();
			// 
			// GettingStartedWizardDialog
			// 
			this.ClientSize = new System.Drawing.Size(586, 562);
            this.MinimumSize = new System.Drawing.Size(594, 600);
			this.Name = "GettingStartedWizardDialog";

			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}
}
