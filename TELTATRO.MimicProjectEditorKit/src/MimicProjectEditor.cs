/*
 * Edits a project (shown to the user as a "Collection") through a property-page dialog, and
 * provides one of its pages. MimicProjectEditor holds a MimicProject. Open1 or OnOpened supplies
 * it, and OnOpened registers the editor as the project's CurrentEditor. Property reads and writes
 * are routed on their first two path segments: some go to the project's sections node, skin,
 * variables, condition tag, target set files or linked-project attribute, and the rest go to the
 * base editor. LoadPropertyPages builds the pages and passes project data to the conditions and
 * targets pages. BasicDialogPage is the "Options" page. It fills an output-type list from
 * MimicTargetTypes, enables controls for the selected type, and applies each options sub-dialog's
 * changes as one RunOperation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicControlsKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.MimicSkinEditorKit;

namespace TELTATRO.MimicProjectEditorKit
{
   public class MimicProjectEditor : PropertiesEditor, IMimicProjectEditor
   {
      /// <summary>
      /// The project being edited. It is null when the constructor is given null, and is then
      /// created and loaded from CurrentUrl by Open1 or OnOpened.
      /// </summary>
      MimicProject mProject;

      public MimicProject Project
      {
         get { return mProject; }
      }
      
      public override string RegistryRoot
      {
          get { return "MimicProjectEditor"; }
      }

      public override string TypeLabel
      {
          get { return "Collection Editor"; }
      }

      public MimicProjectEditor(MimicProject proj)
         : base()
      {
         mProject = proj;
         HideExtension = true;
         HelpSystemCSHID = "Project_Editor";
      }

      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);
      }

      /// <summary>
      /// Any nonzero Modified value adds a marker, so an edited project shows "Collection*" and an
      /// unedited one shows "Collection".
      /// </summary>
      public override string ComputeTitle()
      {
         string title = "Collection";
         if (Modified != 0)
         {
            title += "*";
         }
         return title;
      }

      public override void Init()
      {
         base.Init();
      }

      /// <summary>
      /// These are set after the base call, so they override whatever the base set: this editor
      /// offers neither Save As nor Save To.
      /// </summary>
      protected override void PostInitCapabilities()
      {
         base.PostInitCapabilities();

         CanSaveAs = false;
         CanSaveTo = false;
      }

      protected override void OnFormClosing(FormClosingEventArgs e)
      {
         // Reset on every close attempt, so an earlier Cancel or Yes does not leave Aborted set
         // for a later, ordinary close.
         Aborted = false;

         // The prompt is shown only when the root editor is not already closing. During a
         // root-driven close the form closes directly, and CurrentEditor is not cleared on that
         // path.
         if (RootEditor.WithinClosing == 0)
         {
            // if we exit the project editor cancel the whole project
            UA.Format (
               "Do you want to close the collection and all open documents?\n" +
               "\n" +
               "Click 'No' to just close the Collection Editor.\n" +
               "You can reopen the Collection Editor with the 'Collection Properties' option in the 'Collection Menu'");

            // Cancel keeps everything open. Yes also cancels this form's own close and hands the
            // work to RootEditor.CloseCurrentProject. No detaches the editor and lets only this
            // form close.
            DialogResult result = UA.ConfirmYesNoCancel ();
            if (result == DialogResult.Cancel)
            {
               Aborted = true;
               e.Cancel = true;
               return;
            }
            else if (result == DialogResult.Yes)
            {
               Aborted = true;
               e.Cancel = true;
               RootEditor.CloseCurrentProject();
               return;
            }
            else
            {
               // Drops the back-reference set in OnOpened, so the project no longer points at an
               // editor whose form is closing.
               mProject.CurrentEditor = null;
            }
         }

         base.OnFormClosing(e);
      }

      /// <summary>
      /// The base items come first, then a separator, then the project explorer, new movie, import
      /// movie and PowerPoint import commands, in that order.
      /// </summary>
      protected override void BuildStandardToolStripItems(ToolStrip strip)
      {
         base.BuildStandardToolStripItems(strip);
         Command.AddSeparatorTo(strip);
         new ViewOpenProjectExplorerCommand().AddTo(this, strip);
         new ProjectNewMovieCommand().AddTo(this, strip);
         new ProjectImportMovieCommand().AddTo(this, strip);
         new ProjectImportPowerPointCommand().AddTo(this, strip);
      }

      protected override void LoadPropertyPages ()
      {
         // Names the page selected when the dialog opens. It matches the title of the first page
         // added below.
         StartupPage = "Sections";

         PropertiesDialog.AddPage (new SectionsDialogPage(),
            "Sections", "Sections");
         PropertiesDialog.AddPage (new BasicDialogPage(),
            "Options", "Options");
         PropertiesDialog.AddPage (new SkinDialogPage(),
            "Skin", "Skin");
         PropertiesDialog.AddPage (new XmlLanguageDialogPage(), 
            "Language", "Language");
         PropertiesDialog.AddPage (new VariablesDialogPage(), 
            "Variables", "Variables");
         PropertiesDialog.AddPage (new ConditionsDialogPage(), 
            "Condition Tags", "Condition Tags");
         // condition expressions
         ConditionalExpressionDialogPage p =
             new ConditionalExpressionDialogPage (this.Project.ConditionTagSetFile.Name);
         PropertiesDialog.AddPage(p, "Conditions", "Conditions");

         // targets
         TargetsDialogPage t = new TargetsDialogPage();
         // The targets page gets the source URL, the output folder, a factory for its per-target
         // properties dialog, and the names of the condition tag sets it can use.
         t.SourceUrl = CurrentUrl;
         t.OutputFolder = this.Project.OutputFolder;
         t.CreateTargetPropertiesDialog = 
             delegate() { return new ProjectTargetPropertiesDialog(); };
         t.LocalConditionTagSetFileName = 
             this.Project.ConditionTagSetFile.Name;
         // Adds one foreign tag set file per movie in the project. A project with no movies gives
         // the page only its local set.
         foreach (MimicMovieFile mmf in Project.Movies)
         {
             t.ForeignConditionTagSetFiles.Add(mmf.ConditionTagSetFile);
         }
         
         PropertiesDialog.AddPage(t, "Targets", "Targets");
         PropertiesDialog.AddPage (new ProjectLinkDialogPage(),
             "ProjectLink", "Project Link");
      }
      
      protected override void OnOpened()
      {
         // construct/initialize project
         if (mProject == null)
         {
            mProject = new MimicProject();
            // Only reached when no project was passed in and Open1 did not create one. The project
            // is then loaded from the document's current URL.
            mProject.Load(CurrentUrl);
         }

         // tell project editor reference to us.
         // for OAM call backs
         mProject.CurrentEditor = this;

         // call base
         base.OnOpened();
      }

      /// <summary>
      /// A project already loaded by the caller travels in url.Tag and is reused as is. Otherwise a
      /// new one is loaded from CurrentUrl. In both cases the base editor's Document is the
      /// project's own Document, so edits through the editor land in the project's XML.
      /// </summary>
      protected override void Open1(IUrl url)
      {
         // initialize 
         if (url.Tag is MimicProject)
         {
            mProject = url.Tag as MimicProject;
            Document = mProject.Document;
         }
         else
         {
            mProject = new MimicProject();
            mProject.Load(CurrentUrl);
            Document = mProject.Document;
         }

     }

      /// <summary>
      /// Left empty, so renames made outside the application get no handling here.
      /// </summary>
      public override void OnFileRenamedOutside(RenamedEventArgs e)
      {
      }

      /// <summary>
      /// The base result is returned unchanged. On success, if the target is the project's own
      /// source URL, the root editor's current project reloads its document so it matches what was
      /// just written.
      /// </summary>
      public override bool SaveTo(IUrl url)
      {
         if (base.SaveTo(url))
         {
            if (url.Equals(this.mProject.SourceUrl))
            {
               // force an internal reload if we saved ourselves
               MimicProject proj = this.RootEditor.GetCurrentProject() as MimicProject;
               // Reloads the project returned by RootEditor.GetCurrentProject, not mProject, and
               // relies on the cast to MimicProject succeeding.
               proj.ReloadDocument();
            }            
            return true;
         }
         else
         {
            return false;
         }
      }

      public override object GetDefaultValue(PropertyPath path, object defValue)
      {
          // The project's default wins. A null result from the project means "no default here" and
          // falls back to the base, so the project cannot supply null itself as a default.
          object result = mProject.GetDefaultValue(path, defValue);

          if (result != null)
          {
              return result;
          }

          return base.GetDefaultValue(path, defValue);
      }

      public override void SetProperty(PropertyPath path, object value)
      {
         // The first two path segments choose the target, e.g. path "prop/Skin" gives pri "prop"
         // and pri2 "Skin".
         string pri = path.TryGetAt(0);
         string pri2 = path.TryGetAt(1);

         // The value, as a string, replaces the whole inner XML of the sections node. The dialog
         // control is then updated to show the new value.
         if (pri == "sections")
         {
            // Sections specific
            // Replace the content of the document.
            Project.AquireSections().InnerXml = Value.GetStringValue(value);
            PropertiesDialog.SetControl(path, value);

         }
         else if (pri == "prop")
         {
            // Project specific
            if (pri2 == "Skin")
            {
                // note: can now set value to "no value"
                // used by skin editor
                // which means we should revert to standard
                // tattletale gui.
                mProject.SkinFile.ReplaceRootContent(Value.GetStringValue(value, null));
                PropertiesDialog.SetControl(path, value);

            }
            else if (pri2 == "VariableSet")
            {
                // project will update command line variables
                Project.VariablesFile.LoadRootContents(Value.GetStringValue(value, null));
                PropertiesDialog.SetControl(path, value);

            }
             else if (pri2 == "ConditionTagSet")
            {
                Project.ConditionTagSetFile.LoadRootContents(Value.GetStringValue(value, null));
                PropertiesDialog.SetControl(path, value);
            }
             else if (pri2 == "TargetSet")
             {
                 Project.TargetSetFile.LoadRootContents(Value.GetStringValue(value, null));
                 PropertiesDialog.SetControl(path, value);
             }
             else if (pri2 == "LinkedProject")
            {
                // Unlike the other cases, this one writes an attribute on the project root,
                // reloads the linked project's condition tag set files, and does not update a
                // dialog control.
                XmlNodeWrapper.SetAttribute (Project.Root, pri2, value);
                Project.LoadLinkedProjectConditionTagSetFiles();
            }
            else
            {
                // Any other name under "prop", such as unknown project settings, is stored by the
                // base editor.
                base.SetProperty(path, value);
            }
         }
         else
         {
            // leave it for document to save
            base.SetProperty(path, value);
         }
      }

      /// <summary>
      /// Mirrors SetProperty for reads. Sections return the node's inner XML, while each project
      /// file returns the outer XML of its root element. Names without a case here fall through to
      /// the base.
      /// </summary>
      public override object TryGetProperty(PropertyPath path, object defValue)
      {
         string pri = path.TryGetAt(0);
         string pri2 = path.TryGetAt(1);

         if (pri == "sections")
         {
            // from in memmory
            return Project.AquireSections().InnerXml;
         }
         else if (pri == "prop")
         {
            // Project specific
            if (pri2 == "Skin")
            {
                // grab from project if it exists
                return Project.SkinFile.Root.OuterXml;

            }
            else if (pri2 == "VariableSet")
            {
                // grab from project if it exists
                return Project.VariablesFile.Root.OuterXml;
            }
            else if (pri2 == "ConditionTagSet")
            {
                // grab from project if it exists
                return Project.ConditionTagSetFile.Root.OuterXml;
            }
             else if (pri2 == "TargetSet")
             {
                 // grab from project if it exists
                 return Project.TargetSetFile.Root.OuterXml;
             }
             else if (pri2 == "LinkedProject")
            {
                // Returns null when the attribute is absent, not defValue.
                return XmlNodeWrapper.GetAttributeString (Project.Root, pri2, null);
            }
         }

         return base.TryGetProperty(path, defValue);
      }

      public override bool OnCommand(CommandContext cc)
      {
         return base.OnCommand (cc);
      }

       #region IMimicProjectEditor Members

      /// <summary>
      /// Explicit interface member that lets code holding IMimicProjectEditor read or set the
      /// editor's modified count, which also drives the "*" in ComputeTitle.
      /// </summary>
      int IMimicProjectEditor.Modified
      {
          get { return this.Modified; }
          set { this.Modified = value; }
      }

       #endregion
   }

    /// <summary>
    /// The "Options" page of the project properties dialog. It edits output type, options, home
    /// page and comment, and opens per-output-type option dialogs.
    /// </summary>
    public class BasicDialogPage
        : Dialog
    {
        private System.ComponentModel.IContainer components = null;

       private Label mLabel;
       private TextBox sync_attribute_Comment;
       private Label label1;
       private Button mOutputOptions;
       private ListBox sync_attribute_OutputType;
       private CheckBox sync_attribute_SingleFileOutput;
       private CheckBox sync_attribute_CompressMovies;
       private Label label3;
       private NumericUpDown sync_attribute_ImageCompressionFactor;
       private Label label2;
       private CheckBox sync_attribute_InsertMOTW;
       private TextBox sync_attribute_HomePageURL;
       private Label label4;
       private CheckBox sync_attribute_MergeMovies;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The compress-movies box, its factor label and spinner, and the merge
        /// box start hidden. OnUpdateUI changes only their Enabled state, so they stay hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.mLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.mOutputOptions = new System.Windows.Forms.Button();
            this.sync_attribute_Comment = new System.Windows.Forms.TextBox();
            this.sync_attribute_OutputType = new System.Windows.Forms.ListBox();
            this.sync_attribute_SingleFileOutput = new System.Windows.Forms.CheckBox();
            this.sync_attribute_CompressMovies = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_ImageCompressionFactor = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_InsertMOTW = new System.Windows.Forms.CheckBox();
            this.sync_attribute_HomePageURL = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.sync_attribute_MergeMovies = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageCompressionFactor)).BeginInit();
            this.SuspendLayout();
            // 
            // mLabel
            // 
            this.mLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mLabel.AutoSize = true;
            this.mLabel.Location = new System.Drawing.Point(5, 9);
            this.mLabel.Name = "mLabel";
            this.mLabel.Size = new System.Drawing.Size(79, 13);
            this.mLabel.TabIndex = 0;
            this.mLabel.Text = "Default Output:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 212);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Comment:";
            // 
            // mOutputOptions
            // 
            this.mOutputOptions.Location = new System.Drawing.Point(313, 68);
            this.mOutputOptions.Name = "mOutputOptions";
            this.mOutputOptions.Size = new System.Drawing.Size(130, 23);
            this.mOutputOptions.TabIndex = 2;
            this.mOutputOptions.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_Comment
            // 
            this.sync_attribute_Comment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_Comment.Location = new System.Drawing.Point(105, 209);
            this.sync_attribute_Comment.Name = "sync_attribute_Comment";
            this.sync_attribute_Comment.Size = new System.Drawing.Size(432, 20);
            this.sync_attribute_Comment.TabIndex = 9;
            // 
            // sync_attribute_OutputType
            // 
            this.sync_attribute_OutputType.FormattingEnabled = true;
            this.sync_attribute_OutputType.Location = new System.Drawing.Point(105, 9);
            this.sync_attribute_OutputType.Name = "sync_attribute_OutputType";
            this.sync_attribute_OutputType.Size = new System.Drawing.Size(202, 82);
            this.sync_attribute_OutputType.TabIndex = 1;
            // 
            // sync_attribute_SingleFileOutput
            // 
            this.sync_attribute_SingleFileOutput.AutoSize = true;
            this.sync_attribute_SingleFileOutput.Location = new System.Drawing.Point(105, 143);
            this.sync_attribute_SingleFileOutput.Name = "sync_attribute_SingleFileOutput";
            this.sync_attribute_SingleFileOutput.Size = new System.Drawing.Size(164, 17);
            this.sync_attribute_SingleFileOutput.TabIndex = 5;
            this.sync_attribute_SingleFileOutput.Text = "Single File Output (per movie)";
            this.sync_attribute_SingleFileOutput.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_CompressMovies
            // 
            this.sync_attribute_CompressMovies.AutoSize = true;
            this.sync_attribute_CompressMovies.Location = new System.Drawing.Point(105, 263);
            this.sync_attribute_CompressMovies.Name = "sync_attribute_CompressMovies";
            this.sync_attribute_CompressMovies.Size = new System.Drawing.Size(109, 17);
            this.sync_attribute_CompressMovies.TabIndex = 7;
            this.sync_attribute_CompressMovies.Text = "Compress Movies";
            this.sync_attribute_CompressMovies.UseVisualStyleBackColor = true;
            this.sync_attribute_CompressMovies.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(102, 290);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(121, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Image Compress Factor:";
            this.label3.Visible = false;
            // 
            // sync_attribute_ImageCompressionFactor
            // 
            this.sync_attribute_ImageCompressionFactor.Location = new System.Drawing.Point(229, 288);
            this.sync_attribute_ImageCompressionFactor.Name = "sync_attribute_ImageCompressionFactor";
            this.sync_attribute_ImageCompressionFactor.Size = new System.Drawing.Size(59, 20);
            this.sync_attribute_ImageCompressionFactor.TabIndex = 9;
            this.sync_attribute_ImageCompressionFactor.Visible = false;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Options:";
            // 
            // sync_attribute_InsertMOTW
            // 
            this.sync_attribute_InsertMOTW.AutoSize = true;
            this.sync_attribute_InsertMOTW.Location = new System.Drawing.Point(105, 120);
            this.sync_attribute_InsertMOTW.Name = "sync_attribute_InsertMOTW";
            this.sync_attribute_InsertMOTW.Size = new System.Drawing.Size(268, 17);
            this.sync_attribute_InsertMOTW.TabIndex = 4;
            this.sync_attribute_InsertMOTW.Text = "Insert Mark of the Web (in generated HTML pages)";
            this.sync_attribute_InsertMOTW.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_HomePageURL
            // 
            this.sync_attribute_HomePageURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_HomePageURL.Location = new System.Drawing.Point(105, 180);
            this.sync_attribute_HomePageURL.Name = "sync_attribute_HomePageURL";
            this.sync_attribute_HomePageURL.Size = new System.Drawing.Size(432, 20);
            this.sync_attribute_HomePageURL.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 183);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Home Page:";
            // 
            // sync_attribute_MergeMovies
            // 
            this.sync_attribute_MergeMovies.AutoSize = true;
            this.sync_attribute_MergeMovies.Location = new System.Drawing.Point(105, 318);
            this.sync_attribute_MergeMovies.Name = "sync_attribute_MergeMovies";
            this.sync_attribute_MergeMovies.Size = new System.Drawing.Size(100, 17);
            this.sync_attribute_MergeMovies.TabIndex = 5;
            this.sync_attribute_MergeMovies.Text = "Merge Sections";
            this.sync_attribute_MergeMovies.UseVisualStyleBackColor = true;
            this.sync_attribute_MergeMovies.Visible = false;
            // 
            // BasicDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(549, 253);
            this.Controls.Add(this.sync_attribute_MergeMovies);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.sync_attribute_HomePageURL);
            this.Controls.Add(this.sync_attribute_InsertMOTW);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.sync_attribute_ImageCompressionFactor);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.sync_attribute_CompressMovies);
            this.Controls.Add(this.sync_attribute_SingleFileOutput);
            this.Controls.Add(this.sync_attribute_OutputType);
            this.Controls.Add(this.sync_attribute_Comment);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mLabel);
            this.Controls.Add(this.mOutputOptions);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 290);
            this.Name = "BasicDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Basic";
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageCompressionFactor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// The editor we're editing.
        /// </summary>
        public MimicProjectEditor Editor
        {
            get
            {
                // Finds the editor that opened this page from Caller. Any editor other than a
                // MimicProjectEditor gives null.
                Editor editor = CommandRouter.FindEditor(Caller);
                MimicProjectEditor mimicEditor = (editor as MimicProjectEditor);
                return mimicEditor;
            }
        }

        /// <summary>
        /// The project we're editing.
        /// </summary>
        public MimicProject Project
        {
            get
            {
                // Null when no MimicProjectEditor could be found.
                MimicProjectEditor mimicEditor = Editor;
                if (mimicEditor == null)
                    return null;
                return mimicEditor.Project;
            }
        }

        public BasicDialogPage()
        {
           InitializeComponent();
        }

        #region Output Options

        private void EditFlashOptions()
        {
            // Starts from the root dialog's current property values. Any result other than OK
            // discards the edits. Changes are written to a fresh bag and applied as a single named
            // operation only when at least one value was saved. The other Edit methods follow the
            // same steps.
            using (FlashVideoDialogPage dialog = new FlashVideoDialogPage())
            {
                dialog.PropertyBag = RootDialog.PropertyBag;
                DialogResult result = dialog.Run(this);

                if (result != DialogResult.OK)
                {
                    return;
                }

                PropertyBag bag = new PropertyBag();

                dialog.SaveToPropertyBag(bag);

                if (bag.Count > 0)
                {
                    RunOperation(bag, "Edit Flash Options");
                }
            }
        }

        private void EditAdobeAirOptions()
        {
            using (AdobeAirMimicOptionsDialog dialog = new AdobeAirMimicOptionsDialog())
            {
                dialog.PropertyBag = RootDialog.PropertyBag;
                DialogResult result = dialog.Run(this);

                if (result != DialogResult.OK)
                {
                    return;
                }

                PropertyBag bag = new PropertyBag();

                dialog.SaveToPropertyBag(bag);

                if (bag.Count > 0)
                {
                    RunOperation(bag, "Edit Adobe AIR Options");
                }
            }
        }

        /// <summary>
        /// Edit page setup options common to PDF and XPS
        /// </summary>
        private void EditPageSetupOptions()
        {
            // Shared by the "xps" and "pdf" output types. Page settings are loaded from the root
            // dialog's bag and shown in a page setup dialog. Only a non-empty saved bag is
            // applied.
            PageSettingsWrapper pageSettings = new PageSettingsWrapper();
            pageSettings.LoadPageSettings(RootDialog.PropertyBag);

            DialogResult result = pageSettings.ShowPageSetupDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }

            PropertyBag bag = new PropertyBag();

            pageSettings.SavePageSettings(bag);

            if (bag.Count > 0)
            {
                RunOperation(bag, "Page Setup");
            }
        }

        private void EditSilverlightOptions()
        {
            using (SilverlightOptionsDialog dialog = new SilverlightOptionsDialog())
            {
                dialog.PropertyBag = RootDialog.PropertyBag;
                DialogResult result = dialog.Run(this);

                if (result != DialogResult.OK)
                {
                    return;
                }

                PropertyBag bag = new PropertyBag();
                
                dialog.SaveToPropertyBag(bag);

                if (bag.Count > 0)
                {
                    RunOperation(bag, "Edit Silverlight Options");
                }
            }
        }

        private void EditHtml5Options()
        {
            using (Html5OptionsDialog dialog = new Html5OptionsDialog())
            {
                dialog.PropertyBag = RootDialog.PropertyBag;
                DialogResult result = dialog.Run(this);

                if (result != DialogResult.OK)
                {
                    return;
                }

                PropertyBag bag = new PropertyBag();

                dialog.SaveToPropertyBag(bag);

                if (bag.Count > 0)
                {
                    RunOperation(bag, "Edit HTML5 Options");
                }
            }
        }

        #endregion

        #region Dialog Overrides

        protected override void OnSetPath(PropertyPath path, Object val)
        {
            base.OnSetPath(path, val);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        /// <summary>
        /// Handles only the options button and dispatches on the selected output type. Types with
        /// no case, such as "flex", still return true, so the click counts as handled and nothing
        /// opens.
        /// </summary>
        protected override bool OnControlClicked(Control c)
        {
            if (c == mOutputOptions)
            {
                string outputType = GetControlString(sync_attribute_OutputType);
                switch (outputType)
                {
                    case "adobeair":
                        EditAdobeAirOptions();
                        return true;
                    case "flash":
                        EditFlashOptions();
                        return true;
                    case "silverlight":
                        EditSilverlightOptions();
                        return true;
                    case "html5":
                        EditHtml5Options();
                        return true;
                    case "xps":
                    case "pdf":
                        EditPageSetupOptions();
                        return true;
                }
                return true;
            }

            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(System.EventArgs e)
        {
            // Sets the 1 to 50 range before base.OnDialogInit runs. NumericUpDown rejects any
            // Value set outside its Minimum and Maximum.
            sync_attribute_ImageCompressionFactor.Minimum = 1;
            sync_attribute_ImageCompressionFactor.Maximum = 50;

            // Adds one list entry per tuple in MimicTargetTypes.TargetTypes. The list must be
            // filled before the selected output type can be read from it.
            foreach (Tuple<string, string> tuple in MimicTargetTypes.TargetTypes)
            {
                AddList(sync_attribute_OutputType, tuple.Item2, tuple.Item1);
            }
            
            base.OnDialogInit(e);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        public override void OnFileSystemChangedOutside(FileSystemEventArgs e)
        {
            base.OnFileSystemChangedOutside(e);
        }

        /// <summary>
        /// Derives which controls are enabled, and the options button's text and visibility, from
        /// the selected output type. For example, "html5" disables Mark of the Web, enables
        /// single-file output, turns compression off, enables the home page and shows "HTML5
        /// Options..." at width 99.
        /// </summary>
        protected override void OnUpdateUI(Control c)
        {
            // Update UI

            string currentOutputType = GetControlString(sync_attribute_OutputType);

            sync_attribute_InsertMOTW.Enabled =
                (currentOutputType == "silverlight" ||
                 currentOutputType == "flash" ||
                 currentOutputType == "flex" ||
                 currentOutputType == "adobeair");
            
            sync_attribute_SingleFileOutput.Enabled =
                (currentOutputType == "mcmovie" ||
                 currentOutputType == "html5");

            // Drives the enabled state of the three compression controls together, even though
            // InitializeComponent keeps them hidden.
            bool enableCompression =
                (currentOutputType == "mcmovie" ||
                 currentOutputType == "flash" ||
                 currentOutputType == "flex" ||
                 currentOutputType == "adobeair");

            sync_attribute_CompressMovies.Enabled = enableCompression;
            label3.Enabled = enableCompression;
            sync_attribute_ImageCompressionFactor.Enabled = enableCompression;

            bool enableHomePage =
                (currentOutputType == "silverlight" ||
                 currentOutputType == "flash" ||
                 currentOutputType == "flex" ||
                 currentOutputType == "adobeair" ||
                 currentOutputType == "html5");

            label4.Enabled = enableHomePage;
            sync_attribute_HomePageURL.Enabled = enableHomePage;

            // The button cases match the types handled in OnControlClicked. "flex" and "mcmovie"
            // have no case here, so the button is hidden for them.
            if (currentOutputType == "adobeair")
            {
                mOutputOptions.Text = "AIR Options...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else if (currentOutputType == "flash")
            {
                mOutputOptions.Text = "Flash Options...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else if (currentOutputType == "xps" ||
                     currentOutputType == "pdf")
            {
                mOutputOptions.Text = "Page Setup...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else if (currentOutputType == "silverlight")
            {
                mOutputOptions.Text = "Silverlight Options...";
                // Wider than the other cases so the longer caption fits. The designer's width of
                // 130 also matches this case.
                mOutputOptions.Width = 130;
                mOutputOptions.Visible = true;
            }
            else if (currentOutputType == "html5")
            {
                mOutputOptions.Text = "HTML5 Options...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else
            {
                mOutputOptions.Visible = false;
            }
            
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        #endregion
    }
}
