namespace TELTATRO.CaptureEditorKit {
  using System.Xml;
  using TELTATRO.MoviePlayerKit;
  using TELTATRO.SpellCheckKit;
  using TELTATRO.XmlKit;

  /// <summary>
  /// Summary for IgnoreWordTextChange.
  /// </summary>
  public class IgnoreWordTextChange : CaptureEditorChange {
    public IgnoreWordTextChange (string word) {
      mWord = word;
    }

    public override void Do() {
      CaptureEditorPaneView view = (CaptureEditorPaneView) Operation.Originator;
      XmlNode captureEditor = view.Root;

      // Update XML store with absent word added.      
      view.IgnoredWords[mWord] = mWord;

      // The old attribute is saved before it is overwritten so Undo can restore it exactly; it is
      // null when the attribute was absent.
      mSaved = XmlNodeWrapper.GetAttributeString(captureEditor, "ignoredWords", null);
      XmlNodeWrapper.SetAttribute(captureEditor, "ignoredWords", view.IgnoredWords.ToString());

      // Remove errors from the shapes; could rescan but at extra processing cost.
      foreach (Shape shape in view.Shapes) {
        // Only shapes that already have an error list are touched; the ignored word is removed
        // from that list instead of rescanning the shape.
        if (shape.SpellErrors != null) {
          SpellErrorList errorList = (SpellErrorList)shape.SpellErrors;

          errorList.Remove(mWord);
        }
      }
    }

    public override void Undo() {
      CaptureEditorPaneView view = (CaptureEditorPaneView) Operation.Originator;
      XmlNode captureEditor = view.Root;

      XmlNodeWrapper.SetAttribute(captureEditor, "ignoredWords", mSaved);
      // Undo does not take the word back out of the in-memory list; it clears the list and leaves
      // the restored XML attribute as the only record.
      view.IgnoredWords = null;

      // Remove errors from the shapes; could rescan but at extra processing cost.
      foreach (Shape shape in view.Shapes) {
        if (shape.SpellErrors != null) {
          // Removed errors cannot be recovered from the list, so the cached results are dropped
          // and the shape is marked unchecked.
          shape.SpellErrors = null;
          shape.SpellChecked = false;
        }
      }
    }

    private string mWord;
    private string mSaved;
  }
}
