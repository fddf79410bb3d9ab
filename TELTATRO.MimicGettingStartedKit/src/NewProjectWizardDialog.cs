using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicGettingStartedKit
{
	/// <summary>
	/// The new-collection wizard: a template, name, folder and language ("Template"), the primary
	/// target among the template's targets ("SelectType"), then Finish makes the collection
	/// ("Generate"), which opens it and, when the action is "Generate", builds it.
	/// </summary>
	public class NewProjectWizardDialog : WizardDialog
	{
		public NewProjectWizardDialog()
		{
			AddPage(new NewProjectTemplateDialogPage(), "Template");
			AddPage(new NewProjectSelectTypeDialogPage(), "SelectType");
			AddPage(new NewProjectGenerateDialogPage(), "Generate");
			WizardIcon = ExternalImageManager.Shared.GetImage(new Url("resources:Images/MimicWizard.ico"));
			WizardHeading = "New Collection";
			Text = "New Collection Wizard";
			MinimumSize = new Size(560, 420);
			HelpSystemCSHID = "New_Collection_Wizard";
		}

		protected override void OnDialogInit(EventArgs e)
		{
			Url folder = MimicProject.MyProjectsPath.ToUrl();
			PropertyBag = new PropertyBag(DialogPropertyPath.Delimiter);
			PropertyBag["attribute_Folder"] = folder.ToFileSystemPath();
			PropertyBag["attribute_Name"] = FileSystem.Shared.GenerateUniqueUrl(folder.AddFolder("New Collection")).Name;
			PropertyBag["attribute_Action"] = "Create";
			PropertyBag["attribute_Language"] = "en";
			// The pages leave their values in this same bag, where the later pages read them.
			AcceptPropertyBag = PropertyBag;
			base.OnDialogInit(e);
		}

		protected override bool OnControlClicked(Control c)
		{
			// Finish on the template page goes on to the primary target; there it goes on to the
			// page that makes the collection, which closes the wizard when done.
			if (c == AcceptButton && CurrentPage is NewProjectTemplateDialogPage)
			{
				GoNext();
				return true;
			}
			if (c == AcceptButton && CurrentPage is NewProjectSelectTypeDialogPage)
			{
				SetNextPage("Generate");
				if (GoNext())
					ClearPageHistory();
				else
					SetNextPage(null);
				return true;
			}
			return base.OnControlClicked(c);
		}
	}

	/// <summary>
	/// First page of the new-collection wizard: the template (a collection file among the factory
	/// and user templates), the new collection's name, folder, language and what Finish does.
	/// </summary>
	public class NewProjectTemplateDialogPage : Dialog
	{
		private ListBox sync_attribute_Template;
		private TextBox sync_attribute_Name;
		private TextBox sync_attribute_Folder;
		private Button mBrowse;
		private ComboBox sync_attribute_Language;
		private ComboBox sync_attribute_Action;

		public NewProjectTemplateDialogPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			sync_attribute_Template = new ListBox { Name = "sync_attribute_Template", Location = new Point(100, 10), Size = new Size(300, 95), IntegralHeight = false, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			sync_attribute_Name = new TextBox { Name = "sync_attribute_Name", Location = new Point(100, 114), Size = new Size(300, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			sync_attribute_Folder = new TextBox { Name = "sync_attribute_Folder", Location = new Point(100, 141), Size = new Size(267, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			mBrowse = new Button { Text = "...", Location = new Point(373, 139), Size = new Size(27, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			sync_attribute_Language = new ComboBox { Name = "sync_attribute_Language", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 168), Size = new Size(200, 21) };
			sync_attribute_Action = new ComboBox { Name = "sync_attribute_Action", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 195), Size = new Size(200, 21) };
			string[] labels = { "Template:", "Name:", "Folder:", "Language:", "Finish:" };
			int[] tops = { 13, 117, 144, 171, 198 };
			for (int i = 0; i < labels.Length; i++)
				Controls.Add(new Label { Text = labels[i], AutoSize = true, Location = new Point(8, tops[i]) });
			Controls.AddRange(new Control[] { sync_attribute_Template, sync_attribute_Name, sync_attribute_Folder, mBrowse, sync_attribute_Language, sync_attribute_Action });
			ClientSize = new Size(412, 230);
			Name = "NewProjectTemplateDialogPage";
			Text = "Template";
		}

		protected override void OnDialogInit(EventArgs e)
		{
			// Factory templates, then the user's (Documents/User Templates/Mimic Collections).
			UrlList templates = new UrlList();
			Url user = new Url(Url.UserDocumentsPath);
			user.AppendFolder(SharedStrings.UserTemplates);
			user.AppendFolder("Mimic Collections");
			foreach (Url folder in new Url[] { new Url("applanguage:/Templates/Mimic Collections"), user })
				if (folder.DoesDirectoryExist())
					FileSystem.Shared.CollectFiles(folder, templates, "*." + MimicProject.Extension, FileTreeOperation.Recursive);
			foreach (Url url in templates)
				AddList(sync_attribute_Template, url.ToString(), url.GetFileName());
			foreach (XmlLanguage language in XmlLanguageManager.Shared)
				AddList(sync_attribute_Language, language.Code, language.Language);
			AddList(sync_attribute_Action, "Create", "Create the collection");
			AddList(sync_attribute_Action, "Generate", "Create the collection and build it");
			base.OnDialogInit(e);
			if (GetControl(sync_attribute_Template) == null && templates.Count > 0)
				SelectItemAt(sync_attribute_Template, 0);
		}

		protected override void OnDialogActivated(EventArgs e)
		{
			base.OnDialogActivated(e);
			if (!PreviewMode)
				WizardDialog.WizardSubheading = "Select a template and name the collection...";
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mBrowse)
			{
				using (FolderBrowserDialog dlg = new FolderBrowserDialog())
				{
					dlg.SelectedPath = sync_attribute_Folder.Text;
					if (dlg.ShowDialog(this) == DialogResult.OK)
						sync_attribute_Folder.Text = dlg.SelectedPath;
				}
				return true;
			}
			return base.OnControlClicked(c);
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			if (!ValidateNonEmpty(sync_attribute_Template, "Template") || !ValidateFileName(sync_attribute_Name, "Collection name", false)
				|| !ValidateNonEmpty(sync_attribute_Folder, "Folder"))
			{
				e.Cancel = true;
				return;
			}
			IUrl folder = new Url(sync_attribute_Folder.Text.Trim()).AddFolder(sync_attribute_Name.Text.Trim());
			if (folder.DoesDirectoryExist())
			{
				UA.Format("The folder {0} exists. Please enter another name", folder.ToFileSystemPath());
				UA.ReportException();
				ShowValidationError(sync_attribute_Name);
				e.Cancel = true;
				return;
			}
			base.OnValidateInput(e);
		}

		// Every value goes into the bag, changed or not: the later pages read them all from it.
		public override void SaveToPropertyBag(PropertyBag bag)
		{
			SaveAllToPropertyBag(bag);
		}
	}
}
