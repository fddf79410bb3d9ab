/*
 * Undoable change that swaps the editor's ignored-words dictionary and marks affected shapes for a
 * fresh spell check. Do saves the document root's "ignoredWords" attribute before writing the new
 * one, and Undo writes that saved text back.
 */
#region Using directives

using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.SpellCheckKit;

#endregion

namespace TELTATRO.CaptureEditorKit
{
	public class IgnoreWordsTextChange : CaptureEditorChange
	{
		private string						mSaved;
		private IgnoredWordsDictionary		mNew;
		
		public IgnoreWordsTextChange( IgnoredWordsDictionary newDic )
		{
			mNew = newDic;
		}
		
		public override void Do()
		{
			CaptureEditorPaneView ed = Operation.Originator as CaptureEditorPaneView;
			XmlNode root = ed.Root;
			
			mSaved = root.GetAttributeString("ignoredWords", null);
			root.SetAttribute("ignoredWords", mNew.ToString());
			ed.IgnoredWords = mNew;
			// Only shapes that already hold spell errors are reset, so they are re-checked against
			// the new dictionary.
			foreach ( Shape sh in ed.Shapes )
			{
				if ( sh.SpellErrors != null )
				{
					sh.SpellChecked = false;
					sh.SpellErrors = null;
				}
			}
		}

		public override void Undo()
		{
			CaptureEditorPaneView ed = Operation.Originator as CaptureEditorPaneView;
			XmlNode root = ed.Root;
			
			root.SetAttribute("ignoredWords", mSaved);
			// Undo clears the in-memory dictionary rather than rebuilding it from mSaved; only the
			// XML attribute gets the saved text.
			ed.IgnoredWords = null;
			foreach ( Shape sh in ed.Shapes )
			{
				if ( sh.SpellErrors != null )
				{
					sh.SpellErrors = null;
					sh.SpellChecked = false;
				}
			}
		}
	}
}
