/*
 * Configures a properties dialog for a target. In OnDialogInit, it hides every field on the basic
 * output page except the title, relabels that field "Target Name", adds the pages in a fixed order
 * and opens on "Basic". Before the dialog is shown, ExistingTargetNames is filled through its
 * getter, and LoadConditionTagSetFiles supplies the condition page with its foreign files.
 */
namespace TELTATRO.MimicControlsKit {
using System.ComponentModel;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;

public class TargetPropertiesDialog : PropertiesDialog
{

  /// <summary>
  /// OnValidateInput compares names against this list ignoring case; if the list is empty, only the
  /// blank-name check applies.
  /// </summary>
  public StringList ExistingTargetNames { get { return mExistingTargetNames; } }
  private readonly StringList mExistingTargetNames = new StringList();

  ///<summary> Page shown in the dialog - the output config page </summary>
  private readonly BasicOutputConfigDialogPage mBasicOutputConfigDialogPage = new BasicOutputConfigDialogPage();

  private readonly ConditionalExpressionDialogPage mConditionalExpressionDialogPage = new ConditionalExpressionDialogPage();


  public TargetPropertiesDialog()
  {
  }

  public void LoadConditionTagSetFiles(System.Collections.Generic.IEnumerable<XmlKit.ConditionTagSetFile> fileSet)
  {
    // Clearing first means repeated calls replace the file set instead of adding to it.
    mConditionalExpressionDialogPage.ForeignFiles.Clear();
    foreach(var file in fileSet)
	mConditionalExpressionDialogPage.ForeignFiles.Add(file);
  }
	
  /// <summary>
  /// Validate dialog changes before finishing
  /// </summary>
  protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
  {
    string errorMessage = null;
    PropertyPath titlePath = new PropertyPath("attribute", "Title");

    // The edited value is used first; if it is null because the title was not changed, the stored
    // one is used. For example, an unchanged "Main" is still checked, so it is rejected if "Main"
    // appears in ExistingTargetNames.
    string title = NewPropertyBag.GetString(titlePath)??PropertyBag.GetString(titlePath);
    if (string.IsNullOrEmpty(title))
      errorMessage = "Target name cannot be blank. Please enter a target name.";
    else if (ExistingTargetNames.ContainsNoCase(title))
      errorMessage = "Target name already exists. Please enter a different name.";

    
    if (!string.IsNullOrEmpty(errorMessage))
    {
      UA.ReportException(errorMessage);
      e.Cancel = true;
      return;
    }
    base.OnValidateInput(e);
  }

  protected override void OnDialogInit(System.EventArgs e)
  {
    base.OnDialogInit(e);

    //Hide all fields except title
    mBasicOutputConfigDialogPage.TitleLabelText = "Target Name";
    mBasicOutputConfigDialogPage.FileNameLabel.Visible = false;
    mBasicOutputConfigDialogPage.FileName.Visible = false;
    mBasicOutputConfigDialogPage.FolderLabel.Visible = false;
    mBasicOutputConfigDialogPage.Folder.Visible = false;
    mBasicOutputConfigDialogPage.FolderBrowseButton.Visible = false;
    mBasicOutputConfigDialogPage.Description.Visible = false;


    // The name "Basic" given here is the one SelectPage uses to choose the starting page.
    AddPage(mBasicOutputConfigDialogPage, "Basic");
    AddOutputFormatDialogPage();
    AddSkinDialogPage();
    AddPage(new TELTATRO.XmlFormatKit.RedefineVariablesDialogPage());

    AddPage(mConditionalExpressionDialogPage);

    SelectPage("Basic");
  }

  /// <summary>
  /// Both hooks are empty here; a subclass overrides them to add its pages at this point, between
  /// the basic page and the variables page.
  /// </summary>
  protected virtual void AddOutputFormatDialogPage()
  {
  }

  protected virtual void AddSkinDialogPage()
  {
  }
}
}
