/*
 * Routes property reads and writes for an alter-ego shape. When the shape's view is a
 * MimicMovieEditorPaneView, "prop" paths named Skin, VariableSet, ConditionTagSet or TargetSet are
 * served from the XML of the movie's matching file, and the AdobeAir and EmbeddedSkin attributes
 * are passed to the movie as a MimicFile. Any other path, or any path when there is no such view,
 * goes to the base class. Reads of unhandled paths ask the movie first and use the base class only
 * when the movie returns null.
 */
using System.Xml;
using System.Windows.Forms;

using TELTATRO;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.AppKit;
using TELTATRO.CssKit;
using TELTATRO.CommonDialogsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieEditorKit
{
  public class MovieEditorAlterEgoShape : MovieAlterEgoShape
  {
    public MovieEditorAlterEgoShape(XmlNode src) : base(src)
    {
    }

    /// <summary>
    /// Each handled branch returns only when a pane view exists. With a null view, control falls
    /// through to base.SetProperty even for the special names.
    /// </summary>
    public override void SetProperty(PropertyPath path, object value)
    {
      MimicMovieEditorPaneView view = this.View as MimicMovieEditorPaneView;

      // Only the first two path segments choose a branch. For example, "prop/Skin" gives s0 "prop"
      // and s1 "Skin".
      string s0 = path.TryGetAt(0);
      string s1 = path.TryGetAt(1);

      if (s0 == "prop" && s1 == "Skin") 
      {
        if (view != null)
        {
          string skinXML = Value.GetStringValue(value);
          view.Movie.SkinFile.ReplaceRootContent(skinXML);
          return;
        }
      }
      else if (s0 == "prop" && s1 == "VariableSet") 
      {
        if (view != null)
        {
          string variableSetXml = Value.GetStringValue(value);
          view.Movie.VariablesFile.LoadRootContents(variableSetXml);
          // Update the connected variable set
          foreach (Shape shape in view.AllShapes)
          {
            shape.Reinit();
          }
          return;
        }
      }
      else if (s0 == "prop" && s1 == "ConditionTagSet") 
      {
        if (view != null)
        {
          string conditionTagSetXml = Value.GetStringValue(value);
          view.Movie.ConditionTagSetFile.LoadRootContents(conditionTagSetXml);
          // Update the connected condition tag set
          foreach (Shape shape in view.AllShapes)
          {
            shape.Reinit();
          }
          return;
        }
      }
      else if (s0 == "prop" && s1 == "TargetSet") 
      {
        if (view != null)
        {
          string targetSetXml = Value.GetStringValue(value);
          view.Movie.TargetSetFile.LoadRootContents(targetSetXml);
          return;
        }
      }
      else if (s0 == "attribute" && s1 == "AdobeAir")
      {
        if (view != null)
        {
          (view.Movie as MimicFile).SetProperty(path, value);
          return;
        }
      }
      else if (s0 == "attribute" && s1 == "EmbeddedSkin")
      {
        if (view != null)
        {
          (view.Movie as MimicFile).SetProperty(path, value);
          return;
        }
      }

      // Reached by every path not handled above, including LinkedProject.
      base.SetProperty(path, value);

      // The linked project's condition tag set files are reloaded only after the base setter has
      // run, and only when a pane view exists.
      if (s0 == "prop" && s1 == "LinkedProject")
      {
        if (view != null)
        {
          (view.Movie as MimicFile).LoadLinkedProjectConditionTagSetFiles();
        }
      }
    }

    public override object TryGetProperty(PropertyPath path, object defaultValue)
    {
      MimicMovieEditorPaneView view = this.View as MimicMovieEditorPaneView;

      string s0 = path.TryGetAt(0);
      string s1 = path.TryGetAt(1);

      if (s0 == "prop" && s1 == "Skin") 
      {
        if (view != null)
        {
          string skinXML = view.Movie.SkinFile.Root.OuterXml;
          return skinXML;
        }
      }
      else if (s0 == "prop" && s1 == "VariableSet") 
      {
        if (view != null)
        {
          string variableSetXml = view.Movie.VariablesFile.Root.OuterXml;
          return variableSetXml;
        }
      }
      else if (s0 == "prop" && s1 == "ConditionTagSet") 
      {
        if (view != null)
        {
          string tagSetXml = view.Movie.ConditionTagSetFile.Root.OuterXml;
          return tagSetXml;
        }
      }
      else if (s0 == "prop" && s1 == "TargetSet") 
      {
        if (view != null)
        {
          string targetSetXml = view.Movie.TargetSetFile.Root.OuterXml;
          return targetSetXml;
        }
      }
      else if (s0 == "attribute" && s1 == "EmbeddedSkin")
      {
        if (view != null)
        {
          // EmbeddedSkin passes the caller's default through. AdobeAir has no branch here, so its
          // read goes through the generic movie lookup below.
          return (view.Movie as MimicFile).TryGetProperty(path, defaultValue);
        }
      }

      if (view != null)
      {
        // Passing null as the default lets a null result mean "not found", so the base is then
        // consulted. A property that the movie returns as null cannot be told apart from a missing
        // one.
        object val = (view.Movie as MimicFile).TryGetProperty(path, null);
        if (val != null)
        {
          return val;
        }
      }

      return base.TryGetProperty(path, defaultValue);
    }
  }
}
