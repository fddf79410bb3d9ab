/*
 * Shows the Spelling pane and the ignored-words dialog. OnCommand opens or focuses a right-docked
 * pane named kPaneName, and CreatePaneView fills a pane of that name with a SpellCheckPaneView.
 * The view always works on SpellCheckEngineManager.CurrentSpellCheckable, read afresh on each
 * click. Every button goes through Run, which fetches the current error when none is held, runs
 * the action and redraws the result. The auto-change and auto-ignore lists live in the view, so
 * they grow for as long as it exists. IgnoredWordsDialog edits a list-box copy and writes it into
 * its dictionary only in OnAcceptInput.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.SpellCheckKit
{
	/// <summary>
	/// The Spelling pane of an editor: ToolsSpellCheckPaneCommand opens it, ToolsSpellCheckEditDictionaryCommand
	/// opens the user's dictionary of the current language. Hosts call OnCommand and CreatePaneView.
	/// </summary>
	public static class SpellCheckPaneViews
	{
		/// <summary>
		/// OnCommand looks the pane up and installs it under this name, and CreatePaneView only
		/// answers panes with this name, so the two must match.
		/// </summary>
		const string kPaneName = "SpellCheck";

		public static IPaneView CreatePaneView(Pane pane)
		{
			if (pane.Name != kPaneName)
				return null;
			pane.Title = "Spelling";
			pane.Image = new ToolsSpellCheckPaneCommand().Image;
			return new SpellCheckPaneView();
		}

		public static bool OnCommand(Editor editor, CommandContext cc)
		{
			if (cc.Command is ToolsSpellCheckPaneCommand)
			{
				Pane pane = editor.PaneDock.FindPane(kPaneName);
				// During the update pass nothing is installed: the menu item is enabled only when
				// the editor may change its UI, and it is checked while the pane is open.
				if (cc.InUpdate)
				{
					cc.Enabled = editor.CanChangeUI;
					cc.Checked = pane != null;
					return true;
				}
				if (pane == null)
				{
					pane = new Pane();
					pane.Name = kPaneName;
					pane.PaneStyle = PaneStyle.None;
					pane.Dock = DockStyle.Right;
					pane.Width = 240;
					// The pane returned by InstallPane is the one kept and loaded, not the local
					// instance built above.
					pane = editor.PaneDock.InstallPane(pane);
					editor.LoadPaneView(pane);
				}
				// An already open pane is brought forward and focused again, so the command never
				// closes it.
				pane.BringPaneToFrontAndFocus();
				return true;
			}
			if (cc.Command is ToolsSpellCheckEditDictionaryCommand)
			{
				if (cc.InUpdate)
				{
					cc.Enabled = true;
					return true;
				}
				ISpellCheckable target = SpellCheckEngineManager.CurrentSpellCheckable;
				// A missing target or the language "none" falls back to "en"; a target in "de-CH"
				// opens Dictionaries/de-CH.mcdic under the user's application data.
				string language = target != null && target.Language != "none" ? target.Language : "en";
				IUrl url = SpellDictionaryManager.GetUserDictionaryUrl(language);
				// The editor opens files only, so an empty dictionary is written first.
				if (!url.DoesFileExist())
					new SpellDictionary(url).Save();
				// SpellDictionaryEditor.CreateEditor claims .mcdic URLs unless they are opened as
				// text.
				editor.RootEditor.OpenContainedEditor(url);
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Walks through the spelling errors of the current spell-checkable view: shows the word and
	/// its suggestions, and ignores, adds, changes or deletes it.
	/// </summary>
	public class SpellCheckPaneView : PaneView
	{
		readonly TextBox mWord = new TextBox();
		readonly ListBox mSuggestions = new ListBox();
		readonly Label mStatus = new Label();
		/// <summary>
		/// These two lists have no file, so Save leaves them in memory. ChangeAll and IgnoreAll add
		/// to them, and every Check passes them to the target.
		/// </summary>
		readonly SpellDictionary mAutoChange = new SpellDictionary();
		readonly IgnoredWordsDictionary mAutoIgnore = new IgnoredWordsDictionary();
		/// <summary>
		/// This is null before the first Check and after the last error.
		/// </summary>
		SpellError mError;

		public SpellCheckPaneView()
		{
			mStatus.SetBounds(8, 8, 220, 34);
			mStatus.Text = "Click Check to find the misspelt words.";
			mWord.SetBounds(8, 44, 220, 20);
			mSuggestions.SetBounds(8, 70, 220, 120);
			// The selected suggestion becomes the replacement text that Change and ChangeAll read
			// from the word box.
			mSuggestions.SelectedIndexChanged += delegate { if (mSuggestions.SelectedItem != null) mWord.Text = (string)mSuggestions.SelectedItem; };
			mSuggestions.DoubleClick += delegate { Run(Change); };
			Controls.AddRange(new Control[] { mStatus, mWord, mSuggestions });
			string[] titles = { "Check", "Ignore", "Ignore All", "Add to Dictionary", "Change", "Change All", "Delete" };
			Action[] actions = { Check, Ignore, IgnoreAll, AddToDictionary, Change, ChangeAll, Delete };
			for (int i = 0; i < titles.Length; i++)
			{
				Button b = new Button();
				b.Text = titles[i];
				// Buttons go in two columns and rows of 28 pixels: i = 4 ("Change") lands at x 8,
				// y 254, and i = 5 at x 120, y 254.
				b.SetBounds(8 + (i % 2) * 112, 198 + (i / 2) * 28, 108, 24);
				// Each pass gets its own copy, so every click handler keeps its own action rather
				// than the last one.
				Action a = actions[i];
				b.Click += delegate { Run(a); };
				Controls.Add(b);
			}
		}

		static ISpellCheckable Target { get { return SpellCheckEngineManager.CurrentSpellCheckable; } }

		void Run(Action action)
		{
			if (Target == null)
			{
				mStatus.Text = "There is no text to check here.";
				return;
			}
			// Check always runs. Every other action first asks the target for its current error,
			// and it does nothing at all, leaving the status as it was, when there is none.
			if (action != Check && mError == null)
				mError = Target.GetCurrentSpellError();
			if (action != Check && mError == null)
				return;
			action();
			Show(mError);
		}

		void Check() { mError = Target.SpellCheck(mAutoChange, mAutoIgnore); }
		/// <summary>
		/// Only Ignore passes false for afterChange, since the text was left as it was.
		/// </summary>
		void Ignore() { mError = Target.GotoNextSpellError(false); }
		void IgnoreAll() { mAutoIgnore[mError.Word] = mError.Word; Target.AddCurrentToIgnoreList(); mError = Target.GotoNextSpellError(true); }
		void AddToDictionary() { Target.AddCurrentToDictionary(); mError = Target.GotoNextSpellError(true); }
		void Change() { Target.ChangeCurrent(mWord.Text); mError = Target.GotoNextSpellError(true); }
		/// <summary>
		/// After a new auto-change pair is added, the whole target is checked again so that the
		/// pair applies everywhere.
		/// </summary>
		void ChangeAll() { mAutoChange.Add(mError.Word, mWord.Text); mError = Target.SpellCheck(mAutoChange, mAutoIgnore); }
		void Delete() { Target.DeleteCurrent(); mError = Target.GotoNextSpellError(true); }

		void Show(SpellError error)
		{
			mSuggestions.Items.Clear();
			if (error == null)
			{
				mStatus.Text = "No more spelling errors.";
				mWord.Text = "";
				return;
			}
			// Suggestions are fetched only once per error.
			error.LoadSuggestions();
			mStatus.Text = "Not in the dictionary:";
			mWord.Text = error.Word;
			foreach (string s in error.Suggestions)
				mSuggestions.Items.Add(s);
			if (mSuggestions.Items.Count > 0)
				mSuggestions.SelectedIndex = 0;
		}
	}

	/// <summary>
	/// Lists the words a document ignores and lets the user add and remove some; on OK the
	/// dictionary given holds the new list.
	/// </summary>
	public class IgnoredWordsDialog : Dialog
	{
		readonly ListBox mList = new ListBox();
		readonly TextBox mNew = new TextBox();
		readonly Button mAdd = new Button();
		readonly Button mRemove = new Button();
		readonly Button mOK = new Button();
		readonly Button mCancel = new Button();

		public IgnoredWordsDialog()
		{
			Text = "Ignored Words";
			ClientSize = new Size(300, 260);
			mList.SetBounds(10, 10, 190, 200);
			mNew.SetBounds(10, 222, 190, 20);
			mAdd.SetBounds(210, 220, 80, 24);
			mAdd.Text = "Add";
			mRemove.SetBounds(210, 10, 80, 24);
			mRemove.Text = "Remove";
			mOK.SetBounds(210, 150, 80, 24);
			mOK.Text = "OK";
			mOK.DialogResult = DialogResult.OK;
			mCancel.SetBounds(210, 180, 80, 24);
			mCancel.Text = "Cancel";
			mCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = mOK;
			CancelButton = mCancel;
			Controls.AddRange(new Control[] { mList, mNew, mAdd, mRemove, mOK, mCancel });
			HelpSystemCSHID = "Ignored_Words_Dialog";
		}

		/// <summary>
		/// This must be set before the dialog opens, because OnDialogInit lists its keys.
		/// </summary>
		public IgnoredWordsDictionary IgnoredWordsDictionary { get; set; }

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			mList.Items.Clear();
			foreach (string w in IgnoredWordsDictionary.Keys)
				mList.Items.Add(w);
		}

		protected override bool OnControlClicked(Control c)
		{
			// The typed word is trimmed, and it is added only when it is non-empty and not already
			// listed; the box is cleared only when a word was added.
			if (c == mAdd && mNew.Text.Trim().Length > 0 && !mList.Items.Contains(mNew.Text.Trim()))
			{
				mList.Items.Add(mNew.Text.Trim());
				mNew.Text = "";
				return true;
			}
			if (c == mRemove && mList.SelectedIndex >= 0)
			{
				mList.Items.RemoveAt(mList.SelectedIndex);
				return true;
			}
			// Clicks that are not handled here, such as OK and Cancel, go to the base dialog.
			return base.OnControlClicked(c);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			// Until this point the edits live only in the list box; here they replace the
			// dictionary's whole content.
			IgnoredWordsDictionary.Clear();
			foreach (string w in mList.Items)
				IgnoredWordsDictionary[w] = w;
			base.OnAcceptInput(e);
		}
	}
}
