/*
 * Provides the XmlStylesEditor variant for language skin files. It titles its window with the full
 * language name and the file name, and always uses one fixed master stylesheet. CreateEditor and
 * Opens decide which files it claims from the "milng" open-as value or file extension.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlStylesEditorKit;

namespace TELTATRO.MimicLanguageSkinKit
{
  public class MimicLanguageSkinEditor : XmlStylesEditor
  {
    public override string RegistryRoot
    {
      get
      {
        return "MimicLanguageSkinEditor";
      }
    }

    public override string TypeLabel
    {
      get
      {
        return "Language Skin Editor";
      }
    }

    public MimicLanguageSkinEditor()
      : base()
    {
      base.HelpSystemCSHID = "Language_Skin_Editor";
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// With no current file, the base title is used. Otherwise the title has the form "full
    /// language name (file name)".
    /// </summary>
    public override string ComputeTitleFile()
    {
      if (CurrentUrl == null)
      {
        return base.ComputeTitleFile();
      }

      string language =
        XmlLanguageManager.Shared.GetFullName(
          CurrentUrl.GetFileName());

      string title =
        String.Format(
          "{0} ({1})",
          language,
          CurrentUrl.Name);

      return title;
    }

    /// <summary>
    /// An OpenAs of "milng" wins outright, and only an empty or null OpenAs falls back to the
    /// extension. Any other OpenAs returns null, even for a .milng file.
    /// </summary>
    public static Editor CreateEditor(IUrl url)
    {
      if (url.OpenAs == "milng")
      {
        return new MimicLanguageSkinEditor();
      }
      if (String.IsNullOrEmpty(url.OpenAs) &&
        url.HasExtensionIn("milng"))
      {
        return new MimicLanguageSkinEditor();
      }
      return null;
    }

    /// <summary>
    /// The url argument has no effect: every skin gets the same master stylesheet.
    /// </summary>
    protected override IUrl GetMasterStyles(IUrl url)
    {
      Url styles =
        new Url("resources:Stylesheets/MasterMimicSkin.xmlstylesdef");
      return styles;
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
    }

    /// <summary>
    /// Both null and "milng" are accepted, while an empty string returns false, unlike
    /// CreateEditor, which treats empty like null.
    /// </summary>
    public override bool Opens(string openAs)
    {
      if (openAs == null)
      {
        return true;
      }
      if (openAs == "milng")
      {
        return true;
      }
      return false;
    }

    protected override void BuildStandardToolStripItems(ToolStrip strip)
    {
      base.BuildStandardToolStripItems(strip);
    }
  }
}
