/*
 * Runs the wizard's project-creation step for a chosen sample. Once the page is activated outside
 * preview mode, it posts CreateProject to the message queue. CreateProject reads the sample path,
 * project name and target folder from the root dialog's property bag. It creates a folder named
 * after the project, copies the sample file into it as "<name>.miprj" and copies the rest of the
 * sample's folder beside it. It then opens the new project in the root editor and closes the
 * wizard with OK. Progress and messages go to this page's text box and progress bar.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicGettingStartedKit;

namespace TELTATRO.MimicGettingStartedKit
{
	//##########################################################################
	public class GettingStartedGenerateDialogPage: Dialog
	//##########################################################################
	{
		//========================================================================
		#region VS GENERATED

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Multiline text box that LogBox exposes as the page's log.
		/// </summary>
		private System.Windows.Forms.TextBox textBox1;
		/// <summary>
		/// Thin bar that the ProgressBar property exposes for step progress.
		/// </summary>
		private System.Windows.Forms.ProgressBar progressBar1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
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
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.AutoSize = false;
			this.textBox1.Location = new System.Drawing.Point(13, 39);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(460, 59);
			this.textBox1.TabIndex = 0;
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar1.Location = new System.Drawing.Point(13, 13);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(460, 10);
			this.progressBar1.TabIndex = 1;
			// 
			// GettingStartedGenerateDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(485, 359);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.textBox1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "GettingStartedGenerateDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Start";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>See base class definition.</summary>
		public override TextBox LogBox
		{
			get
			{
				// Returns the designer-built text box, so log output appears inside this page.
				return this.textBox1;
			}
		}

		/// <summary>See base class definition.</summary>
		public override ProgressBar ProgressBar
		{
			get
			{
				// Returns the designer-built bar, so progress steps appear inside this page.
				return this.progressBar1;
			}
		}

		#endregion VS GENERATED
		//========================================================================

		//------------------------------------------------------------------------
		public GettingStartedGenerateDialogPage()
		//------------------------------------------------------------------------
		{
			InitializeComponent();
		}

		//------------------------------------------------------------------------
		protected override bool OnControlClicked( Control c )
		//------------------------------------------------------------------------
		{
			return base.OnControlClicked( c );
		}
        
		//------------------------------------------------------------------------
		protected override void OnDialogActivated( EventArgs e )
		//------------------------------------------------------------------------
		{

			base.OnDialogActivated( e );

			// In preview mode the page returns here, so no project is created.
			if( PreviewMode )
				return;

			// Set the dialog's heading
			WizardDialog.WizardSubheading = "Creating the project...";

			// Prime the thread
			BeginInvoke( new CreateProjectDelegate(CreateProject) );
		}

		//------------------------------------------------------------------------
		protected override void OnDialogInit( EventArgs e )
		//------------------------------------------------------------------------
		{
			base.OnDialogInit( e );
		}

		//------------------------------------------------------------------------
		protected override void OnDialogVisible( EventArgs e )
		//------------------------------------------------------------------------
		{
			base.OnDialogVisible( e );
		}

		//------------------------------------------------------------------------
		protected override void OnSelectedIndexChanged( Control c )
		//------------------------------------------------------------------------
		{
			base.OnSelectedIndexChanged( c );
		}

		//------------------------------------------------------------------------
		protected override void OnUpdateUI( Control c )
		//------------------------------------------------------------------------
		{
			base.OnUpdateUI( c );
		}

		//------------------------------------------------------------------------
		protected override void OnValidateInput( System.ComponentModel.CancelEventArgs e )
		//------------------------------------------------------------------------
		{
			base.OnValidateInput( e );
		}







		//------------------------------------------------------------------------
		public void CreateProject()
		//------------------------------------------------------------------------
		{



			// Get the URLs
			string formattedSample = RootDialog.PropertyBag.GetString("attribute_Sample");
			// The name is used both as the new folder's name and as the project file's base name.
			string settingsName = RootDialog.PropertyBag.GetString("attribute_Name");
			string settingsFolder = RootDialog.PropertyBag.GetString("attribute_Folder");

            // The context is bound to this page, and the LogStandard and IncProgress calls below
            // go through it.
            ExecContext context = new ExecContext(this);
            // The range is 0 to 6, matching the six IncProgress(1) calls. The last of them comes
            // only after the project has opened.
            context.SetProgress(0, 6);
            (((Form)RootDialog).CancelButton as Button).Enabled = false;


            // Declared outside the try so the second block can open the file built in the first.
            Url newUrl = null;
            try
			{


				FileSystem fs = new FileSystem();
                
                Url sourceUrl = new Url( formattedSample );
				// The folder of the sample URL; it is the root of the contents copy below.
				IUrl templateFolder = sourceUrl.ToFolder();

                Url destinationFolder = new Url( settingsFolder );
				destinationFolder.AppendFolder( settingsName );

				newUrl = new Url( destinationFolder );
				// For example, folder C:\Projects and name Demo give the folder C:\Projects\Demo
				// and the file C:\Projects\Demo\Demo.miprj.
				newUrl.AppendFile( settingsName + ".miprj" );

				context.LogStandard("Creating project folder...");
				fs.CreateDirectory( destinationFolder );
				context.IncProgress(1);
				Sleep();

                context.LogStandard("Creating project file...");
                fs.CopyFile(sourceUrl, newUrl);
				// Clears the read-only flag the copied sample may carry, so the new project file
				// can be written.
				fs.SetReadOnly( newUrl, false );
				context.IncProgress(1);
				Sleep();

				context.LogStandard("Copying...");
                // Copies the template folder recursively with FileCopy.IgnoreExisting, skipping
                // *.scc files, creating subfolders and applying PostCopyAction.Unprotect.
                fs.CopyContents(FileCopy.IgnoreExisting, templateFolder, destinationFolder, "*", "*.scc", FileTreeOperation.Recursive, FolderCopy.Create, ReadOnlyAction.Leave, PostCopyAction.Unprotect);
				context.IncProgress( 1 );
				Sleep();

				// Advances with no work of its own, which keeps the total at six steps.
				context.IncProgress( 1 );
				Sleep();

				context.LogStandard("Configuring project...");
				context.IncProgress( 1 );
				Sleep();

				context.LogStandard("Done...");

			}
			catch( Exception ex )
			{
			    UA.Format( "Failed to create new project: {0}", ex.Message );
                UA.ReportException();
                // Returning here skips the open step, so the OK button is not enabled and the
                // dialog is not closed for a project that failed to be created.
                return;
			}

            try
            {
                context.LogStandard("Opening project...");

                // Opens in the caller's root editor rather than the editor that launched the
                // wizard directly.
                Editor editor = FindCallerEditor().RootEditor;
                editor.Open(newUrl);

                context.IncProgress(1);
                Sleep();

                // OK is enabled before CloseDialog reports DialogResult.OK.
                RootDialog.EnableOkButton(true);
                RootDialog.CloseDialog(DialogResult.OK);
            }
            catch (Exception ex)
            {
                // If opening fails, the error is reported and the wizard stays open; the project
                // files already created remain on disk.
                UA.Format("Failed to open new project: {0}", ex.Message);
                UA.ReportException();
            }
		}

		//------------------------------------------------------------------------
		protected void Sleep()
		//------------------------------------------------------------------------
		{
		}

		//------------------------------------------------------------------------
		private delegate void CreateProjectDelegate();
		//------------------------------------------------------------------------
	}
}
