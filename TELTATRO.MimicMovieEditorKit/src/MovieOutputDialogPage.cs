/*
 * Implements the movie output options page, plus two undoable movie edits: inserting frames and
 * removing a sound node. On init the page fills the output-type list from MimicTargetTypes.
 * OnUpdateUI then enables, relabels or hides controls according to the selected target string.
 * Button clicks open per-target sub-dialogs, or the skin editor. These work on the root dialog's
 * property bag and record changes through RunOperation. Skin XML is read once from the "prop_Skin"
 * path into a cached skin file, which both the preview and the skin editor use.
 * InsertFrameMimicMovieEditorChange copies sounds for frames that come from another document, and
 * its Undo reverses each of those steps.
 */
using System;
using System.ComponentModel;
using System.Drawing.Text;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicControlsKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieEditorKit
{
    /// <summary>
    /// Everything here keys off the string returned by GetControlString for the output-type list,
    /// such as "flash", "html5" or "pdf", so a new target needs cases in OnUpdateUI,
    /// OnControlClicked and UpdatePreview.
    /// </summary>
    public class MovieOutputDialogPage
        : Dialog
    {
        /// <summary>
        /// Skin cache filled by AquireSkinFile on first use. It is never reset in this class, so
        /// later changes to "prop_Skin" made elsewhere are not reloaded into it.
        /// </summary>
        MimicSkinFile mSkinFile;

        #region Designer code

        /// <summary>
        /// InitializeComponent does not create this container, so Dispose disposes it only when it
        /// is non-null.
        /// </summary>
        System.ComponentModel.IContainer components;
        ListBox sync_attribute_OutputType;
        System.Windows.Forms.Button mOutputOptions;
        System.Windows.Forms.Button mEditSkin;
        System.Windows.Forms.GroupBox groupBox1;
        System.Windows.Forms.GroupBox groupBox2;
        TELTATRO.MimicControlsKit.SkinPreviewControl mPreview;
        System.Windows.Forms.Label label1;
        System.Windows.Forms.Label label4;
        System.Windows.Forms.TextBox sync_attribute_HomePageURL;
        System.Windows.Forms.CheckBox sync_attribute_InsertMOTW;
        System.Windows.Forms.Label label3;
        System.Windows.Forms.NumericUpDown sync_attribute_ImageCompressionFactor;
        System.Windows.Forms.CheckBox sync_attribute_CompressMovies;
        System.Windows.Forms.CheckBox sync_attribute_SingleFileOutput;
        System.Windows.Forms.CheckBox sync_attribute_EmbeddedSkin_Enable;

        /// <summary>
        /// Builds two groups: "Default Output" for target and format options, and "Skin" for home
        /// page, embedded skin, edit button and preview. The compress checkbox, factor box and
        /// label3 are created hidden, and mOutputOptions gets no text here because OnUpdateUI sets
        /// its caption per target.
        /// </summary>
        void InitializeComponent()
        {
            this.sync_attribute_OutputType = new System.Windows.Forms.ListBox();
            this.mEditSkin = new System.Windows.Forms.Button();
            this.mOutputOptions = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_ImageCompressionFactor = new System.Windows.Forms.NumericUpDown();
            this.sync_attribute_CompressMovies = new System.Windows.Forms.CheckBox();
            this.sync_attribute_SingleFileOutput = new System.Windows.Forms.CheckBox();
            this.sync_attribute_InsertMOTW = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.sync_attribute_HomePageURL = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_EmbeddedSkin_Enable = new System.Windows.Forms.CheckBox();
            this.mPreview = new TELTATRO.MimicControlsKit.SkinPreviewControl();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageCompressionFactor)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // sync_attribute_OutputType
            // 
            this.sync_attribute_OutputType.FormattingEnabled = true;
            this.sync_attribute_OutputType.Location = new System.Drawing.Point(16, 23);
            this.sync_attribute_OutputType.Name = "sync_attribute_OutputType";
            this.sync_attribute_OutputType.Size = new System.Drawing.Size(222, 82);
            this.sync_attribute_OutputType.TabIndex = 0;
            // 
            // mEditSkin
            // 
            this.mEditSkin.Location = new System.Drawing.Point(16, 71);
            this.mEditSkin.Name = "mEditSkin";
            this.mEditSkin.Size = new System.Drawing.Size(134, 23);
            this.mEditSkin.TabIndex = 2;
            this.mEditSkin.Text = "Edit Embedded Skin...";
            this.mEditSkin.UseVisualStyleBackColor = true;
            // 
            // mOutputOptions
            // 
            this.mOutputOptions.Location = new System.Drawing.Point(244, 82);
            this.mOutputOptions.Name = "mOutputOptions";
            this.mOutputOptions.Size = new System.Drawing.Size(130, 23);
            this.mOutputOptions.TabIndex = 1;
            this.mOutputOptions.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.sync_attribute_ImageCompressionFactor);
            this.groupBox1.Controls.Add(this.mOutputOptions);
            this.groupBox1.Controls.Add(this.sync_attribute_CompressMovies);
            this.groupBox1.Controls.Add(this.sync_attribute_SingleFileOutput);
            this.groupBox1.Controls.Add(this.sync_attribute_InsertMOTW);
            this.groupBox1.Controls.Add(this.sync_attribute_OutputType);
            this.groupBox1.Location = new System.Drawing.Point(13, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(430, 222);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Default Output";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 192);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(121, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Image Compress Factor:";
            this.label3.Visible = false;
            // 
            // sync_attribute_ImageCompressionFactor
            // 
            this.sync_attribute_ImageCompressionFactor.Location = new System.Drawing.Point(140, 190);
            this.sync_attribute_ImageCompressionFactor.Name = "sync_attribute_ImageCompressionFactor";
            this.sync_attribute_ImageCompressionFactor.Size = new System.Drawing.Size(59, 20);
            this.sync_attribute_ImageCompressionFactor.TabIndex = 6;
            this.sync_attribute_ImageCompressionFactor.Visible = false;
            // 
            // sync_attribute_CompressMovies
            // 
            this.sync_attribute_CompressMovies.AutoSize = true;
            this.sync_attribute_CompressMovies.Location = new System.Drawing.Point(16, 167);
            this.sync_attribute_CompressMovies.Name = "sync_attribute_CompressMovies";
            this.sync_attribute_CompressMovies.Size = new System.Drawing.Size(104, 17);
            this.sync_attribute_CompressMovies.TabIndex = 4;
            this.sync_attribute_CompressMovies.Text = "Compress Movie";
            this.sync_attribute_CompressMovies.UseVisualStyleBackColor = true;
            this.sync_attribute_CompressMovies.Visible = false;
            // 
            // sync_attribute_SingleFileOutput
            // 
            this.sync_attribute_SingleFileOutput.AutoSize = true;
            this.sync_attribute_SingleFileOutput.Location = new System.Drawing.Point(16, 144);
            this.sync_attribute_SingleFileOutput.Name = "sync_attribute_SingleFileOutput";
            this.sync_attribute_SingleFileOutput.Size = new System.Drawing.Size(109, 17);
            this.sync_attribute_SingleFileOutput.TabIndex = 3;
            this.sync_attribute_SingleFileOutput.Text = "Single File Output";
            this.sync_attribute_SingleFileOutput.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_InsertMOTW
            // 
            this.sync_attribute_InsertMOTW.AutoSize = true;
            this.sync_attribute_InsertMOTW.Location = new System.Drawing.Point(16, 121);
            this.sync_attribute_InsertMOTW.Name = "sync_attribute_InsertMOTW";
            this.sync_attribute_InsertMOTW.Size = new System.Drawing.Size(268, 17);
            this.sync_attribute_InsertMOTW.TabIndex = 2;
            this.sync_attribute_InsertMOTW.Text = "Insert Mark of the Web (in generated HTML pages)";
            this.sync_attribute_InsertMOTW.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Home Page:";
            // 
            // sync_attribute_HomePageURL
            // 
            this.sync_attribute_HomePageURL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sync_attribute_HomePageURL.Location = new System.Drawing.Point(85, 34);
            this.sync_attribute_HomePageURL.Name = "sync_attribute_HomePageURL";
            this.sync_attribute_HomePageURL.Size = new System.Drawing.Size(330, 20);
            this.sync_attribute_HomePageURL.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.sync_attribute_EmbeddedSkin_Enable);
            this.groupBox2.Controls.Add(this.mPreview);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.mEditSkin);
            this.groupBox2.Controls.Add(this.sync_attribute_HomePageURL);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(13, 240);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(430, 360);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Skin";
            // 
            // sync_attribute_EmbeddedSkin_Enable
            // 
            this.sync_attribute_EmbeddedSkin_Enable.AutoSize = true;
            this.sync_attribute_EmbeddedSkin_Enable.Location = new System.Drawing.Point(156, 75);
            this.sync_attribute_EmbeddedSkin_Enable.Name = "sync_attribute_EmbeddedSkin_Enable";
            this.sync_attribute_EmbeddedSkin_Enable.Size = new System.Drawing.Size(195, 17);
            this.sync_attribute_EmbeddedSkin_Enable.TabIndex = 3;
            this.sync_attribute_EmbeddedSkin_Enable.Text = "Enable Embedded Skin (Flash Only)";
            this.sync_attribute_EmbeddedSkin_Enable.UseVisualStyleBackColor = true;
            // 
            // mPreview
            // 
            this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mPreview.Location = new System.Drawing.Point(16, 130);
            this.mPreview.Name = "mPreview";
            this.mPreview.Sections = null;
            this.mPreview.Size = new System.Drawing.Size(399, 214);
            this.mPreview.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 111);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Preview:";
            // 
            // MovieOutputDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(455, 612);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(411, 650);
            this.Name = "MovieOutputDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Movie Output";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_ImageCompressionFactor)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Only the controls are built here; the output-type list stays empty until OnDialogInit
        /// adds the target types.
        /// </summary>
        public MovieOutputDialogPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved through Editor on every read rather than stored, and yields null when no movie
        /// editor is found.
        /// </summary>
        public MimicProject Project
        {
            get
            {
                var editor = Editor;
                if (editor == null)
                {
                    return null;
                }

                var project = editor.Project;
                return project;
            }
        }

        /// <summary>
        /// The as-cast gives null both when FindEditor returns nothing and when the found editor is
        /// not a MimicMovieEditor.
        /// </summary>
        public MimicMovieEditor Editor
        {
            get
            {
                var editor = CommandRouter.FindEditor(Caller);
                var movieEditor = editor as MimicMovieEditor;
                return movieEditor;
            }
        }

        protected override void OnAcceptInput(System.EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        /// <summary>
        /// The two buttons return true without calling the base handler. Clicks on the list and the
        /// checkboxes run their extra step and then fall through to the base.
        /// </summary>
        protected override bool OnControlClicked(Control c)
        {
            #region mEditSkin

            if (c == mEditSkin)
            {
                // Silverlight always opens the full skin editor. Flash and AIR open the
                // embedded-skin dialog only when that checkbox is visible, enabled and checked,
                // and otherwise open the full skin editor. HTML5 and any other target do nothing;
                // OnUpdateUI also disables the button for HTML5.
                switch (GetControlString(sync_attribute_OutputType))
                {
                case "silverlight":
                    EditSkin();
                    break;

                case "flash":
                case "adobeair":
                    if (sync_attribute_EmbeddedSkin_Enable.Visible && sync_attribute_EmbeddedSkin_Enable.Enabled && sync_attribute_EmbeddedSkin_Enable.Checked)
                    {
                        EditFlashEmbeddedSkin();
                    }
                    else
                    {
                        EditSkin();
                    }
                    break;

                case "html5":
                default:
                    break;
                }

                return true;
            }

            #endregion
            #region mOutputOptions

            if (c == mOutputOptions)
            {
                // Targets without a case, such as "mcmovie" or "flex", do nothing here; OnUpdateUI
                // hides the button for exactly those targets.
                switch (GetControlString(sync_attribute_OutputType))
                {
                case "adobeair":
                    EditAdobeAirOptions();
                    break;

                case "flash":
                    EditFlashOptions();
                    break;

                case "silverlight":
                    EditSilverlightOptions();
                    break;

                case "xps":
                case "pdf":
                    EditPageSetupOptions();
                    break;

                case "html5":
                    EditHtml5Options();
                    break;
                }

                return true;
            }

            #endregion
            #region sync_attribute_OutputType, sync_attribute_EmbeddedSkin_Enable

            // A new target or embedded-skin toggle changes which preview source UpdatePreview
            // picks. No return follows, so the base handler still sees the click.
            if (c == sync_attribute_OutputType || c == sync_attribute_EmbeddedSkin_Enable)
            {
                if (! PreviewMode)
                {
                    UpdatePreview();
                }
            }

            #endregion
            #region sync_attribute_SingleFileOutput

            // Ticking single-file output with HTML5 only warns and never unticks the box. Windows
            // XP gets one message; elsewhere the installed browser version is checked.
            if (c == sync_attribute_SingleFileOutput)
            {
                var val = GetControlBool(sync_attribute_SingleFileOutput, false);
                var format = GetControlString(sync_attribute_OutputType);
                if (val && format == "html5")
                {
                    #region Windows XP
                    
                    if (GlobalVariables.IsWindowsXp)
                    {
                        UA.ReportWarning("Mimic does not support single file HTML5 generation on Windows XP.\n\nFully interactive HTML5 movies will still be supported and generated as designed.");
                    }
                    
                    #endregion
                    #region IE Not Found
                    
                    else
                    {
                        // The browser control is created only to read its Version and is disposed
                        // right after; a major version below 9 triggers the warning.
                        using (var w = new WebBrowser())
                        {
                            if (w.Version.Major < 9)
                            {
                                UA.ReportWarning("Single file HTML5 generation requires Internet Explorer 9 or higher be installed on the system.\n\nGo to http://www.microsoft.com/ie to download and install the latest version of Internet Explorer.");
                            }
                        }
                    }
                    
                    #endregion
                }
            }
            #endregion

            return base.OnControlClicked(c);
        }

        /// <summary>
        /// The base init runs first, and then every tuple in MimicTargetTypes.TargetTypes is passed
        /// to AddList in order.
        /// </summary>
        protected override void OnDialogInit(System.EventArgs e)
        {
            base.OnDialogInit(e);

            foreach (var t in MimicTargetTypes.TargetTypes)
            {
                AddList(sync_attribute_OutputType, t.Item2, t.Item1);
            }

            if (!PreviewMode)
            {
                // The list is locked only when the root caller is a movie pane view and its
                // project is not temporary; for any other caller it stays enabled.
                if (RootDialog.Caller is MimicMovieEditorPaneView editor)
                {
                    // Disable output changes for saved projects - shared project only.
                    sync_attribute_OutputType.Enabled = editor.Movie.Project.IsTemporaryProject;
                }
            }
        }

        /// <summary>
        /// Rebuilds the preview each time the page is shown, except in PreviewMode.
        /// </summary>
        protected override void OnDialogVisible(System.EventArgs e)
        {
            base.OnDialogVisible(e);

            if (!PreviewMode)
            {
                UpdatePreview();
            }
        }

        public override void OnFileSystemChangedOutside(System.IO.FileSystemEventArgs e)
        {
            base.OnFileSystemChangedOutside(e);
        }

        protected override void OnSetPath(PropertyPath path, object val)
        {
            base.OnSetPath(path, val);
        }

        /// <summary>
        /// Derives control states from the target string. For example, "flash" enables Mark of the
        /// Web, compression, home page, the skin group and the embedded-skin box, and shows "Flash
        /// Options...". "mcmovie" enables single-file output and compression, disables the skin
        /// group and hides the options button.
        /// </summary>
        protected override void OnUpdateUI(Control c)
        {
            var targetType = GetControlString(sync_attribute_OutputType);
            sync_attribute_InsertMOTW.Enabled = (targetType == "silverlight" || targetType == "flash" || targetType == "flex" || targetType == "adobeair");
            sync_attribute_SingleFileOutput.Enabled = (targetType == "mcmovie" || targetType == "html5");

            #region Compress Options

            {
                // One flag drives the compress checkbox, its label and the factor box, which are
                // all hidden by InitializeComponent.
                var enableSoundCompression = (targetType == "mcmovie" || targetType == "flash" || targetType == "flex" || targetType == "adobeair");
                sync_attribute_CompressMovies.Enabled = enableSoundCompression;
                label3.Enabled = enableSoundCompression;
                sync_attribute_ImageCompressionFactor.Enabled = enableSoundCompression;
            }

            #endregion
            #region Home Page Options

            {
                var enableHomePageOption = (targetType == "silverlight" || targetType == "flash" || targetType == "flex" || targetType == "adobeair");
                label4.Enabled = enableHomePageOption;
                sync_attribute_HomePageURL.Enabled = enableHomePageOption;
            }

            #endregion
            #region Skin panel Options

            {
                // Disabling the group also disables every child inside it, which includes the
                // preview, home page box, edit button and embedded checkbox, whatever the later
                // lines set on them.
                var enablePreview = (targetType == "silverlight" || targetType == "flash" || targetType == "flex" || targetType == "adobeair" || targetType == "html5");
                groupBox2.Enabled = enablePreview;
            }

            #endregion
            #region mOutputOptions

            // The width is set by hand: 130 fits the longer Silverlight caption and 99 fits the
            // others. The designer starts the button at 130.
            if (targetType == "adobeair")
            {
                mOutputOptions.Text = "AIR Options...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else if (targetType == "flash")
            {
                mOutputOptions.Text = "Flash Options...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else if (targetType == "xps" || targetType == "pdf")
            {
                mOutputOptions.Text = "Page Setup...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else if (targetType == "silverlight")
            {
                mOutputOptions.Text = "Silverlight Options...";
                mOutputOptions.Width = 130;
                mOutputOptions.Visible = true;
            }
            else if (targetType == "html5")
            {
                mOutputOptions.Text = "HTML5 Options...";
                mOutputOptions.Width = 99;
                mOutputOptions.Visible = true;
            }
            else
            {
                mOutputOptions.Visible = false;
            }

            #endregion
            #region mEditSkin

            // The embedded-skin box is only enabled for Flash and AIR, and the button caption
            // follows its Checked state. OnControlClicked also requires Enabled, so a box left
            // checked from a Flash target is ignored under other targets.
            var editText = "Edit Skin...";
            if (targetType == "flash" || targetType == "adobeair")
            {
                sync_attribute_EmbeddedSkin_Enable.Enabled = true;

                if (sync_attribute_EmbeddedSkin_Enable.Checked)
                {
                    mEditSkin.Text = "Edit Embedded Skin...";
                }
                else
                {
                    mEditSkin.Text = editText;
                }
            }
            else
            {
                sync_attribute_EmbeddedSkin_Enable.Enabled = false;
                mEditSkin.Text = editText;
            }

            // HTML5 shows a fixed screenshot instead of an editable skin, so the edit button is
            // turned off.
            mEditSkin.Enabled = targetType != "html5";

            #endregion

            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        #region Custom Non-Designer Code

        /// <summary>
        /// Each Edit*Options method follows the same pattern. The sub-dialog is handed the root
        /// property bag and run modally. On OK it saves into a fresh bag, and RunOperation is
        /// called only when that bag holds at least one entry, so an empty save records nothing.
        /// </summary>
        void EditFlashOptions()
        {
            using (var dlg = new FlashVideoDialogPage())
            {
                dlg.PropertyBag = RootDialog.PropertyBag;
                var result = dlg.Run(this);
                if (result != DialogResult.OK)
                {
                    return;
                }

                var pb = new PropertyBag();
                dlg.SaveToPropertyBag(pb);
                if (pb.Count > 0)
                {
                    RunOperation(pb, "Edit Flash Options");
                }
            }
        }

        void EditAdobeAirOptions()
        {
            using (var dlg = new AdobeAirMimicOptionsDialog())
            {
                dlg.PropertyBag = RootDialog.PropertyBag;
                var result = dlg.Run(this);
                if (result != DialogResult.OK)
                {
                    return;
                }

                var pb = new PropertyBag();
                dlg.SaveToPropertyBag(pb);
                if (pb.Count > 0)
                {
                    RunOperation(pb, "Edit Adobe AIR Options");
                }
            }
        }

        /// <summary>
        /// Unlike the other options methods, this wrapper loads its settings from the root bag and
        /// shows the page setup dialog directly, without a using block.
        /// </summary>
        void EditPageSetupOptions()
        {
            var dlg = new PageSettingsWrapper();
            dlg.LoadPageSettings(RootDialog.PropertyBag);
            var result = dlg.ShowPageSetupDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }

            var pb = new PropertyBag();
            dlg.SavePageSettings(pb);
            if (pb.Count > 0)
            {
                RunOperation(pb, "Page Setup");
            }
        }

        void EditSilverlightOptions()
        {
            using (var dlg = new SilverlightOptionsDialog())
            {
                dlg.PropertyBag = RootDialog.PropertyBag;
                var result = dlg.Run(this);
                if (result != DialogResult.OK)
                {
                    return;
                }

                var pb = new PropertyBag();
                dlg.SaveToPropertyBag(pb);
                if (pb.Count > 0)
                {
                    RunOperation(pb, "Edit Silverlight Options");
                }
            }
        }

        void EditHtml5Options()
        {
            using (var dlg = new Html5OptionsDialog())
            {
                dlg.PropertyBag = RootDialog.PropertyBag;
                var result = dlg.Run(this);
                if (result != DialogResult.OK)
                {
                    return;
                }

                var pb = new PropertyBag();
                dlg.SaveToPropertyBag(pb);
                if (pb.Count > 0)
                {
                    RunOperation(pb, "Edit Html5 Options");
                }
            }
        }

        /// <summary>
        /// Before running, the root dialog's NewPropertyBag, when present, is included into the bag
        /// the sub-dialog received, so values held there are visible to it. The result is recorded
        /// under the same operation name as EditFlashOptions.
        /// </summary>
        void EditFlashEmbeddedSkin()
        {
            using (var dlg = new EmbeddedSkinOptionsDialog())
            {
                dlg.PropertyBag = RootDialog.PropertyBag;
                if (RootDialog.NewPropertyBag != null)
                {
                    dlg.PropertyBag.Include(RootDialog.NewPropertyBag);
                }
                var result = dlg.Run(this);
                if (result != DialogResult.OK)
                {
                    return;
                }

                var pb = new PropertyBag();
                dlg.SaveToPropertyBag(pb);
                if (pb.Count > 0)
                {
                    RunOperation(pb, "Edit Flash Options");
                }
            }
        }

        /// <summary>
        /// Any result other than Cancel is taken as accept. The cached skin's XML is then written
        /// to "prop_Skin" as one operation, NewPropertyBag is merged into PropertyBag, and the
        /// preview is rebuilt.
        /// </summary>
        protected void EditSkin()
        {
            using (var editor = new TELTATRO.MimicSkinEditorKit.MimicSkinEditor())
            {
                editor.SkinFile = AquireSkinFile();

                var result = global::TELTATRO.AppKit.Application.Shared.RunModalEditor(editor, null, this);
                if (result == DialogResult.Cancel)
                {
                    return;
                }

                var path = new DialogPropertyPath("prop_Skin");
                // mSkinFile is non-null here because AquireSkinFile filled it before the editor
                // ran.
                RunOperation(path, mSkinFile.Document.OuterXml, "Edit Skin");
                RootDialog.PropertyBag.Include(RootDialog.NewPropertyBag);
                UpdatePreview();
            }
        }

        /// <summary>
        /// Trace: "adobeair" with the box checked loads the embedded skin and greys the label;
        /// "html5" loads a fixed screenshot; "silverlight", or Flash and AIR unchecked, loads the
        /// cached skin and enables the label. Any other target leaves the preview as it was.
        /// </summary>
        protected void UpdatePreview()
        {
            var outputType = GetControlString(sync_attribute_OutputType);
            if (outputType != "silverlight" && outputType != "flash" && outputType != "adobeair" && outputType != "html5")
            {
                return;
            }

            var hasEmbeddedSkin = (outputType == "flash" || outputType == "adobeair");
            if (hasEmbeddedSkin && sync_attribute_EmbeddedSkin_Enable.Checked)
            {
                mPreview.LoadEmbeddedSkin();
                label1.Enabled = false;
            }
            else if (outputType == "html5")
            {
                mPreview.LoadPreviewScreenshot(new Url("applanguage:EmbeddedSkin/Html5.png"));
                label1.Enabled = false;
            }
            else
            {
                mPreview.LoadSkin(AquireSkinFile());
                label1.Enabled = true;
            }
        }

        /// <summary>
        /// The first call reads the skin XML from the root bag and loads it into a skin file bound
        /// to the shared temporary project. Later calls return that same instance.
        /// </summary>
        protected MimicSkinFile AquireSkinFile()
        {
            if (mSkinFile == null)
            {
                var path = new DialogPropertyPath("prop_Skin");
                var xml = RootDialog.PropertyBag.GetString(path);
                mSkinFile = new MimicSkinFile(MimicProject.SharedTemporaryProject);
                mSkinFile.LoadXml(xml);
            }

            return mSkinFile;
        }

        #endregion
    }

    #region MimicMovieEditorChange Classes

    /// <summary>
    /// Undoable insertion of frames next to a target frame. When frames come from another document,
    /// it first copies the sounds they reference into the destination movie and tracks them so Undo
    /// can remove them.
    /// </summary>
    public class InsertFrameMimicMovieEditorChange
        : MimicMovieEditorChange
    {
        /// <summary>
        /// The destination movie's sound manager; the sources come from each new frame's own movie.
        /// </summary>
        private MoviePlayerKit.SoundManager TargetSoundManager
        {
            get
            {
                return Movie.SoundManager;
            }
        }

        /// <summary>
        /// The frames passed in, not the clones that end up in the movie; the clones are kept in
        /// InsertedFrames.
        /// </summary>
        readonly System.Collections.Generic.List<MimicFrameFile> mNewFrames;
        /// <summary>
        /// May be null; Movie then falls back to the first new frame's movie, which needs the list
        /// to be non-empty.
        /// </summary>
        readonly MimicFrameFile mTargetNode;
        readonly InsertWhere mWhere;
        /// <summary>
        /// Set by Do when padding was removed, so Undo repeats the padding removal and realignment
        /// around its frame removals.
        /// </summary>
        bool mRealign;

        System.Collections.Generic.List<MimicFrameFile> mInsertedFrames;
        /// <summary>
        /// Created lazily with room for every new frame, and reset to null by Undo so a repeated Do
        /// starts with an empty list.
        /// </summary>
        private System.Collections.Generic.List<MimicFrameFile> InsertedFrames
        {
            get
            {
                if (mInsertedFrames == null)
                {
                    mInsertedFrames = new System.Collections.Generic.List<MimicFrameFile>(mNewFrames.Count);
                }
                return mInsertedFrames;
            }
            set
            {
                mInsertedFrames = value;
            }
        }

        StringList mAddedSounds;
        /// <summary>
        /// Holds only the sound names that CopySoundFrom actually added; null results are not
        /// tracked, so Undo removes nothing else.
        /// </summary>
        private StringList AddedSounds
        {
            get
            {
                if (mAddedSounds == null)
                {
                    mAddedSounds = new StringList();
                }
                return mAddedSounds;
            }
            set
            {
                mAddedSounds = value;
            }
        }

        /// <summary>
        /// With a null target and an empty frame list, indexing the first frame throws.
        /// </summary>
        private MimicMovieFile Movie
        {
            get
            {
                if (mTargetNode != null)
                {
                    return mTargetNode.Movie;
                }
                return mNewFrames[0].Movie;
            }
        }

        public InsertFrameMimicMovieEditorChange(System.Collections.Generic.List<MimicFrameFile> newFrames, MimicFrameFile target, InsertWhere where)
        {
            mNewFrames = newFrames;
            mTargetNode = target;
            mWhere = where;
        }

        /// <summary>
        /// Inserts each new frame in order, copying sounds first for frames from another document,
        /// then realigns once after all inserts if padding was removed. The last inserted clone
        /// becomes the current frame; with no new frames, it stays null.
        /// </summary>
        public override void Do()
        {
            MimicFrameFile last = null;
            mRealign = false;
            foreach (var newFrame in mNewFrames)
            {
                #region soundmans
                
                // Copying is skipped when there is no target or the frame shares the target's XML
                // document.
                if (mTargetNode != null && newFrame.Root.OwnerDocument != mTargetNode.Root.OwnerDocument)
                {
                    // Padding is removed once, before the first foreign frame, when the movie has an
                    // old version. The same flag later tells Do and Undo whether frames must be realigned.
                    if (! mRealign && Movie.AquireOldVersion() != null)
                    {
                        mRealign = true;
                        Movie.RemovePaddedness();
                    }

                    var sourceSoundMan = newFrame.Movie.SoundManager;
                    var addedSound = TargetSoundManager.CopySoundFrom(newFrame.Root, sourceSoundMan);

                    #region track new sounds
                    
                    if (addedSound != null)
                    {
                        AddedSounds.Add(addedSound);
                    }
                    
                    #endregion
                    #region copy shape sounds
                    
                    // Sounds are copied from the frame root, from each shape node and from each
                    // sound node, and each added sound is tracked.
                    foreach (System.Xml.XmlNode frShapeXml in newFrame.Shapes.ChildNodes)
                    {
                        addedSound = TargetSoundManager.CopySoundFrom(frShapeXml, sourceSoundMan);

                        #region track new sounds
                        
                        if (addedSound != null)
                        {
                            AddedSounds.Add(addedSound);
                        }
                        
                        #endregion
                    }
                    
                    #endregion
                    #region copy frame sounds
                    
                    // Sounds can be null, unlike Shapes, so it is checked before its children are
                    // walked.
                    if (newFrame.Sounds != null)
                    {
                        foreach (System.Xml.XmlNode frSoundXml in newFrame.Sounds.ChildNodes)
                        {
                            addedSound = TargetSoundManager.CopySoundFrom(frSoundXml, sourceSoundMan);

                            #region track new sounds

                            if (addedSound != null)
                            {
                                AddedSounds.Add(addedSound);
                            }

                            #endregion
                        }
                    }
                    
                    #endregion
                }
                
                #endregion

                // The clone returned here, not newFrame, is what actually lives in the movie. Undo
                // removes these clones, and the last one becomes the current frame. Frames going
                // after the target follow the one inserted before them, so they keep their order.
                last = Movie.InsertFrameWithClone(mWhere == InsertWhere.After && last != null ? last : mTargetNode, mWhere, newFrame);
                InsertedFrames.Add(last);
            }

            // Realigning once after all insertions, rather than per frame, covers every inserted
            // frame.
            if (mRealign)
            {
                Movie.TryRealignFrames(true);
            }

            Movie.CurrentFrameElement = last;
        }

        /// <summary>
        /// Mirrors Do: padding is removed again if needed, the inserted clones are removed in
        /// insertion order, frames are realigned, tracked sounds are removed, and the target is
        /// restored as current.
        /// </summary>
        public override void Undo()
        {
            try
            {
                #region soundmans
                
                if (mRealign)
                {
                    Movie.RemovePaddedness();
                }
                
                #endregion

                foreach (var insertedFrame in InsertedFrames)
                {
                    Movie.RemoveFrame(insertedFrame);
                }

                #region soundmans
                
                if (mRealign)
                {
                    Movie.TryRealignFrames(true);
                }
                
                #endregion

                #region remove added sounds

                foreach (var sound in AddedSounds)
                {
                    TargetSoundManager.RemoveSound(sound);
                }

                #endregion
                
                // The current frame goes back to the insertion target, which is null when none was
                // given.
                Movie.CurrentFrameElement = mTargetNode;
            }
            finally
            {
                // Both lists are cleared even if a step throws, so the next Do rebuilds them from
                // scratch.
                InsertedFrames = null;
                AddedSounds = null;
            }
        }
    }

    /// <summary>
    /// Undoable removal of one sound node from a frame. Undo appends the node back at the end of
    /// Sounds, so its original position among its siblings is not restored.
    /// </summary>
    public class RemoveSoundObjectEditorChange
        : MimicMovieEditorChange
    {
        readonly MimicFrameFile mFrame;
        readonly System.Xml.XmlNode mSound;

        public RemoveSoundObjectEditorChange(MimicFrameFile frame, System.Xml.XmlNode sound)
        {
            mFrame = frame;
            mSound = sound;
        }

        public override void Do()
        {
            mFrame.Sounds.RemoveChild(mSound);
            mFrame.UpdateSounds();
            // The counter is increased on both Do and Undo, so each step counts as a new change
            // and is never a reversal of one.
            mFrame.Movie.ShapesChangeCount += 1;
        }

        public override void Undo()
        {
            mFrame.Sounds.AppendChild(mSound);
            mFrame.UpdateSounds();
            mFrame.Movie.ShapesChangeCount += 1;
        }
    }
    #endregion
}
