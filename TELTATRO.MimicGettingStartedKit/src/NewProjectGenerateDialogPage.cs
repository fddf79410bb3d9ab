/*
 * Final page of the new-project wizard: it builds the project on disk from the choices stored in
 * the root dialog's property bag, then opens it. Activation queues CreateProject with BeginInvoke,
 * so the work starts after activation has returned. CreateProject creates the folder and copies
 * the template's project file and content. It then saves the language and output type into the new
 * project, opens it in the root editor and closes the wizard. For the "Generate" action it also
 * starts a build of the primary target. Progress runs over five steps, four for creation and one
 * for opening.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using TELTATRO.CoreKit;

using TELTATRO.AppKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicGettingStartedKit
{
	public class NewProjectGenerateDialogPage : TELTATRO.AppKit.Dialog
	{
		#region Form Controls
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.TextBox textBox1;
	    private System.Windows.Forms.ProgressBar progressBar1;

        /// <summary>
        /// Overrides of the base Dialog's LogBox and ProgressBar properties that return this page's
        /// own text box and progress bar.
        /// </summary>
        public override TextBox LogBox
        {
            get { return textBox1; }
        }

        public override ProgressBar ProgressBar
        {
            get { return progressBar1; }
        }
        #endregion

		public NewProjectGenerateDialogPage()
			: base()
		{
			InitializeComponent();
		}

		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}

        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            if (PreviewMode)
                return;

            WizardDialog.WizardSubheading = "Creating the project...";
            // BeginInvoke posts CreateProject to the form's message queue, so the page finishes
            // activating and painting before the long-running copy starts.
            BeginInvoke(new CreateProjectDelegate(CreateProject));
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        public void CreateProject()
        {
            // These keys are read from RootDialog's property bag, where the earlier wizard pages'
            // choices are gathered.
            string primaryTarget = RootDialog.PropertyBag.GetString("attribute_PrimaryTarget");
		    string action = RootDialog.PropertyBag.GetString("attribute_Action");
		    string url = RootDialog.PropertyBag.GetString("attribute_Template");
		    string name = RootDialog.PropertyBag.GetString("attribute_Name");
		    string folder = RootDialog.PropertyBag.GetString("attribute_Folder");
		    string language = RootDialog.PropertyBag.GetString("attribute_Language");

		    ExecContext xc = new ExecContext(this as IConsole);
		    // The range of 5 matches the five IncProgress calls: folder, project file, content,
		    // configuration and opening.
		    xc.SetProgress(0, 5);

		    // Disable cancel button
		    (RootDialog.CancelButton as Button).Enabled = false;
		
		    Url projectUri = null;
		    try
		    {
		        // Create folder structure                
		        FileSystem fs = new FileSystem();
		        Url templateFolder = new Url(url);
                // attribute_Template names the template's project file; its folder is the source
                // of the content copied later.
                IUrl dataFolder = templateFolder.ToFolder();

		        Url projectFolder = new Url(folder);
		        projectFolder.AppendFolder(name);
		
		        projectUri = new Url(projectFolder);
		        // The new project file is named after the project, e.g. name "Demo" gives
		        // Demo.miprj in the new folder.
		        projectUri.AppendFile(name + ".miprj");
		
		        xc.LogStandard("Creating project folder...");
		        fs.CreateDirectory(projectFolder);
		        xc.IncProgress();
		        Sleep();
		
		        xc.LogStandard("Creating project file...");
		        // The template project file is copied under the new name, and read-only is cleared
		        // so that the Save below can write it.
		        fs.CopyFile(templateFolder, projectUri);
		        fs.SetReadOnly(projectUri, false);
		        xc.IncProgress();
		        Sleep();

		        xc.LogStandard("Copying content...");
		        // The content copy gets "*.scc;*.miprj" as its second pattern; the project file
		        // itself was already copied under its new name in the step above.
		        fs.CopyContents( 
			        FileCopy.If_Newer, dataFolder, projectFolder, "*", "*.scc;*.miprj",
			        FileTreeOperation.InitialFolder, FolderCopy.Always,
			        ReadOnlyAction.Remove, PostCopyAction.None
		            );
		        xc.IncProgress();
		        Sleep();
		
		        xc.LogStandard("Configuring project...");
		        MimicProject mp = new MimicProject();
                // The freshly copied project is loaded so that the wizard's choices can be written
                // into it.
                mp.Load(projectUri);
		        mp.Language = language;
		        // The primary target's output type (its extension, see the target page) is the collection's.
		        mp.OutputType = new Url(primaryTarget).Extension;
		        mp.Save();
		        xc.IncProgress();
		        Sleep();
		
		        xc.LogStandard("Done...");
	
	        }
            catch (System.Exception e)
            {
		        UA.Format("Failed to create new project: {0}", e.Message);
		        UA.ReportException();
		        // A creation failure is reported and the method returns, so nothing is opened and
		        // the wizard is not closed.
		        return;
	        }

            try
            {
                xc.LogStandard("Opening project...");
                // The project is opened in the root editor of the editor that launched the wizard.
                Editor e = FindCallerEditor().RootEditor;

                e.Open(projectUri);
                xc.IncProgress();
                Sleep();

                // The wizard closes with OK before the optional build, so the build does not run
                // while the wizard is still open.
                RootDialog.CloseDialog(DialogResult.OK);

                if (action == "Generate")
                {
                    ProjectBuildPrimaryTargetCommand cmd = new ProjectBuildPrimaryTargetCommand();
                    // The build is handed to the editor's main thread rather than run inline from
                    // this dialog callback.
                    e.TryInvokeInMainThread(e, null, cmd);
                }
	        }
            catch (System.Exception e)
            {
		        UA.Format("Failed to open new project: {0}", e.Message);
		        UA.ReportException();
	        }
        }
        
        protected void Sleep()
        {
		}

	    /// <summary> 
	    /// Clean up any resources being used.
	    /// </summary>
	    protected override void Dispose(bool disposing)
	    {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
	    }

	    #region Component Designer generated code
	    /// <summary> 
	    /// Required method for Designer support - do not modify 
	    /// the contents of this method with the code editor.
	    /// </summary>
	    private void InitializeComponent()
	    {
	        this.textBox1 = new System.Windows.Forms.TextBox();
	        this.progressBar1 = new System.Windows.Forms.ProgressBar();
	        this.SuspendLayout();
	        // 
	        // textBox1
	        // 
	        this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
	        this.textBox1.AutoSize = false;
	        this.textBox1.Location = new System.Drawing.Point(13, 39);
	        this.textBox1.Multiline = true;
	        this.textBox1.Name = "textBox1";
	        this.textBox1.Size = new System.Drawing.Size(460, 59);
	        this.textBox1.TabIndex = 1;
	        // 
	        // progressBar1
	        // 
	        this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
	        this.progressBar1.Location = new System.Drawing.Point(13, 13);
	        this.progressBar1.Name = "progressBar1";
	        this.progressBar1.Size = new System.Drawing.Size(460, 10);
	        this.progressBar1.TabIndex = 0;
	        // 
	        // NewProjectGenerateDialogPage
	        // 
	        this.ClientSize = new System.Drawing.Size(485, 359);
	        this.Controls.Add(this.progressBar1);
	        this.Controls.Add(this.textBox1);
	        this.MinimizeBox = false;
	        this.MinimumSize = new System.Drawing.Size(434, 176);
	        this.Name = "NewProjectGenerateDialogPage";
	        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
	        this.Text = "Start";
	        this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Parameterless delegate matching CreateProject, needed for the BeginInvoke call in
        /// OnDialogActivated.
        /// </summary>
        private delegate void CreateProjectDelegate();
    }
}
