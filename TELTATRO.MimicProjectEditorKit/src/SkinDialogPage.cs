/*
 * Shows a preview of the project's skin and opens an editor for it. The skin XML lives in the root
 * dialog's property bag under "prop_Skin". AquireSkinFile parses it into mSkinFile on demand, and
 * EditSkin hands that copy to a modal skin editor and writes the result back through RunOperation.
 * OnSetPath rebuilds the copy when a path whose second segment is "Skin" changes. When the
 * project's OutputType is html5, the edit button is disabled and the preview shows a fixed
 * screenshot instead of the skin.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

using TELTATRO.MimicControlsKit;
using TELTATRO.MimicProjectKit;

using TELTATRO.MimicSkinEditorKit;

namespace TELTATRO.MimicProjectEditorKit
{
	public partial class SkinDialogPage : Dialog
    {
        public SkinDialogPage()
        {
            InitializeComponent();
		}

		public MimicProjectEditor Editor
		{
			get { return CommandRouter.FindEditor(Caller) as MimicProjectEditor; }
		}

		public MimicProject Project
		{
			get
			{
				MimicProjectEditor editor = Editor;
				if (editor == null)
					return null;

				return editor.Project;
			}
		}
		string OutputType
		{
			get
			{
				// A missing attribute yields an empty string, which takes the non-html5 path
				// everywhere OutputType is tested.
				return XmlNodeWrapper.GetAttributeString(Project.Root, "OutputType", string.Empty);
			}
		}
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mEditSkin)
            {
                // The options dialog is used only when the checkbox is visible, enabled and
                // checked; the designer creates it hidden.
                if(sync_attribute_EmbeddedSkin_Enable.Visible && sync_attribute_EmbeddedSkin_Enable.Enabled && sync_attribute_EmbeddedSkin_Enable.Checked)
                {
                    EditFlashOptions();
                }
                else
                {
				    EditSkin();
                }
				return true;
			}

			return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e)
		{        
			base.OnDialogInit(e);
			if (PreviewMode) return;

			DialogPropertyPath dp = new DialogPropertyPath("prop_Skin");
			
			// This is the same parse as AquireSkinFile, done at init so the page starts with a
			// parsed skin.
			if (mSkinFile == null)
			{
				string originalSkin = RootDialog.PropertyBag.GetString(dp);
				mSkinFile = new MimicSkinFile(MimicProject.SharedTemporaryProject);
				mSkinFile.LoadXml(originalSkin);
			}
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			UpdatePreview();
			base.OnDialogVisible(e);
		}

		public override void OnFileSystemChangedOutside(System.IO.FileSystemEventArgs e)
		{
			base.OnFileSystemChangedOutside(e);
		}

		protected override void OnSetPath(PropertyPath path, object val)
		{
			if (path.TryGetAt(1) == "Skin")
			{
				// Unlike the lazy load, this copy is bound to the current Project rather than the
				// shared temporary project.
				mSkinFile = new MimicSkinFile(Project);
				mSkinFile.LoadXml((string)val);
				UpdatePreview();
			}

			base.OnSetPath(path, val);
		}

		protected override void OnUpdateUI(Control c)
        {
            if (sync_attribute_EmbeddedSkin_Enable.Visible && sync_attribute_EmbeddedSkin_Enable.Enabled && sync_attribute_EmbeddedSkin_Enable.Checked)
            {
                mEditSkin.Text = "Edit Embedded Skin...";
            }
            else
            {
                mEditSkin.Text = "Edit Skin...";
            }
			// The edit button is disabled for html5 output.
			mEditSkin.Enabled = OutputType != "html5";
			base.OnUpdateUI(c);
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}
	
		/// <summary>
		/// Cached parsed skin; null makes the next AquireSkinFile re-read "prop_Skin" from the root
		/// property bag.
		/// </summary>
		MimicSkinFile mSkinFile;

		protected MimicSkinFile AquireSkinFile()
		{
			if (mSkinFile == null)
			{
				DialogPropertyPath dp = new DialogPropertyPath("prop_Skin");
				string originalSkin = RootDialog.PropertyBag.GetString(dp);
				mSkinFile = new MimicSkinFile(MimicProject.SharedTemporaryProject);

				mSkinFile.LoadXml(originalSkin);
			}
			return mSkinFile;
		}

		protected void EditSkin()
		{
			DialogPropertyPath dp = new DialogPropertyPath("prop_Skin");
			
			using (MimicSkinEditor skin = new MimicSkinEditor())
			{
				skin.SkinFile = AquireSkinFile();

				DialogResult result = TELTATRO.AppKit.Application.Shared.RunModalEditor(skin, null, this);
				// Cancel drops the copy the editor may have changed, so the next read starts again
				// from the stored XML.
				if (result == DialogResult.Cancel)
				{
					mSkinFile = null;
					return;
				}

				// The edited XML becomes the new "prop_Skin" value, and the root bag takes in the
				// dialog's new bag before the preview is redrawn. Clearing the cache afterwards
				// makes later reads parse the stored value.
				RunOperation(dp, mSkinFile.Document.OuterXml, "Edit Skin");
				RootDialog.PropertyBag.Include(RootDialog.NewPropertyBag);
				
				UpdatePreview();
				mSkinFile = null;
			}
		}
        private void EditFlashOptions()
        {           
            using (EmbeddedSkinOptionsDialog dialog = new TELTATRO.MimicControlsKit.EmbeddedSkinOptionsDialog())
            {
                // The options dialog works on the root bag with any pending new values merged in.
                // Only a non-empty result from an OK close becomes an operation.
                dialog.PropertyBag = this.RootDialog.PropertyBag;
                if (RootDialog.NewPropertyBag != null)
                {
                    dialog.PropertyBag.Include(RootDialog.NewPropertyBag);
                }
                if (dialog.Run(this) != System.Windows.Forms.DialogResult.OK)
                    return;


                PropertyBag pb = new PropertyBag();
                dialog.SaveToPropertyBag(pb);

                if (pb.Count > 0)
                {
                    RunOperation(pb, "Edit Flash Options");
                }
            }
        }

		protected void UpdatePreview()
		{
			// For html5 output the preview skips loading the skin and shows the fixed screenshot.
			if(OutputType == "html5")
			{
				mPreview.LoadPreviewScreenshot(new Url("applanguage:EmbeddedSkin/Html5.png"));
				return;
			}

            mPreview.Sections = Project.CollectSectionUrls();
			mPreview.LoadSkin(AquireSkinFile());
		}
    }
}
