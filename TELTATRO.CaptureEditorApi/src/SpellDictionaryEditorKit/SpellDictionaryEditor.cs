using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.SpellCheckKit;

namespace TELTATRO.SpellDictionaryEditorKit
{
	/// <summary>
	/// Edits a user dictionary (.mcdic): the words added to a language's spell checking, one a
	/// line, in a sorted list with a box to add words and a button to remove the selected ones.
	/// </summary>
	public class SpellDictionaryEditor : Editor
	{
		readonly ListBox mWords = new ListBox();
		readonly TextBox mNew = new TextBox();
		readonly Button mAdd = new Button();
		readonly Button mRemove = new Button();

		/// <summary>A dictionary editor for .mcdic files, else null.</summary>
		public static Editor CreateEditor(IUrl url)
		{
			if (url.HasExtensionIn("mcdic") && url.OpenAs != "text")
				return new SpellDictionaryEditor();
			return null;
		}

		public SpellDictionaryEditor()
		{
			mWords.Dock = DockStyle.Fill;
			mWords.Sorted = true;
			mWords.SelectionMode = SelectionMode.MultiExtended;
			Panel bar = new Panel();
			bar.Dock = DockStyle.Top;
			bar.Height = 30;
			mNew.SetBounds(4, 4, 200, 20);
			mAdd.SetBounds(210, 3, 80, 24);
			mAdd.Text = "Add";
			mRemove.SetBounds(296, 3, 80, 24);
			mRemove.Text = "Remove";
			mAdd.Click += delegate { AddWord(); };
			mRemove.Click += delegate { RemoveSelected(); };
			bar.Controls.AddRange(new Control[] { mNew, mAdd, mRemove });
			EditorBody.Controls.Add(mWords);
			EditorBody.Controls.Add(bar);
			HelpSystemCSHID = "Spell_Dictionary_Editor";
		}

		public override string TypeLabel { get { return "Dictionary"; } }

		protected override void Open1(IUrl url)
		{
			base.Open1(url);
			SpellDictionary d = new SpellDictionary(url);
			mWords.Items.Clear();
			foreach (string w in d.Words)
				mWords.Items.Add(w);
		}

		public override bool SaveTo(IUrl url)
		{
			SpellDictionary d = new SpellDictionary();
			foreach (string w in mWords.Items)
				d.Add(w);
			d.SourceUrl = url;
			d.Save();
			return url.DoesFileExist();
		}

		void AddWord()
		{
			string w = mNew.Text.Trim();
			if (ReadOnly || w.Length == 0 || mWords.Items.Contains(w))
				return;
			mWords.Items.Add(w);
			mNew.Text = "";
			++Modified;
		}

		void RemoveSelected()
		{
			if (ReadOnly)
				return;
			while (mWords.SelectedItems.Count > 0)
			{
				mWords.Items.Remove(mWords.SelectedItems[0]);
				++Modified;
			}
		}
	}
}
