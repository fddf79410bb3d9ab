/*
 * Adds a word to one language's spell dictionary as an undoable change, and removes it again on
 * undo. Do saves the dictionary and drops the word from each shape's existing error list. Undo
 * saves the removal, then clears the spell results of every shape that had any and marks it
 * unchecked.
 */
namespace TELTATRO.CaptureEditorKit {
  using TELTATRO.MoviePlayerKit;
  using TELTATRO.SpellCheckKit;

  /// <summary>
  /// Summary for AddToDictionaryTextChange.
  /// </summary>
  public class AddToDictionaryTextChange : CaptureEditorChange {
    public AddToDictionaryTextChange (string word, string language) {
      mWord = word;
      mLanguage = language;
    }

    public override void Do() {
      // The direct cast throws if the originator is not a CaptureEditorPaneView; Undo relies on
      // the same cast.
      CaptureEditorPaneView view = (CaptureEditorPaneView) Operation.Originator;
      SpellDictionary dictionary = view.DictionaryManager.Get(mLanguage);

      dictionary.Add(mWord);
      dictionary.Save();

      // Remove errors from the shapes; could rescan but at extra processing cost.
      foreach (Shape shape in view.Shapes) {
        if (shape.SpellErrors != null) {
          SpellErrorList errorList = (SpellErrorList)shape.SpellErrors;

          // Only errors for this word go; every other error already found on the shape stays in
          // the list.
          errorList.Remove(mWord);
        }
      }
    }

    public override void Undo() {
      CaptureEditorPaneView view = (CaptureEditorPaneView) Operation.Originator;
      SpellDictionary dictionary = view.DictionaryManager.Get(mLanguage);

      dictionary.Remove(mWord);
      dictionary.Save();

      // Remove spell checks from shapes.
      foreach (Shape shape in view.Shapes) {
        if (shape.SpellErrors != null) {
          // Undo cannot put back just the errors Do removed, so the whole result is dropped;
          // shapes whose SpellErrors is null are left as they are.
          shape.SpellChecked = false;
          shape.SpellErrors = null;
        }
      }
    }

    private string mWord;
    private string mLanguage;
  }
}
