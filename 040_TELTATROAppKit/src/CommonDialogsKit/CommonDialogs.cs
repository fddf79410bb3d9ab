using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CommonDialogsKit
{
	/// <summary>The language page of the objects' properties: their xml:lang, from the known languages.</summary>
	public class CommonXmlLanguageDialogPage : Dialog
	{
		private Label mLabel = new Label();
		private ListBox mList = new ListBox();

		public CommonXmlLanguageDialogPage()
		{
			Text = "Language";
			Name = "Language";
			mLabel.Text = "Language of the text:";
			mLabel.SetBounds(12, 12, 300, 16);
			mList.SetBounds(12, 32, 396, 230);
			mList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mList.IntegralHeight = false;
			Controls.Add(mLabel);
			Controls.Add(mList);
			ClientSize = new Size(420, 275);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			ClearList(mList);
			AddDefaultList(mList);
			AddAsIsList(mList);
			foreach (XmlLanguage lang in XmlLanguageManager.Shared)
				AddList(mList, lang.Code, lang.Language);
		}

		public override DialogPropertyPath GetSyncName(Control c)
		{
			if (c == mList)
				return new DialogPropertyPath("attribute", "xml:lang");
			return base.GetSyncName(c);
		}
	}

	/// <summary>
	/// The condition page of the objects' properties: the tags of the tag sets (ForeignFiles) to
	/// check; the objects' "Conditions" attribute holds the checked tags, comma separated.
	/// </summary>
	public class SelectConditionTagsDialogPage : Dialog
	{
		private Label mLabel = new Label();
		private CheckedListBox mTags = new CheckedListBox();
		private List<ConditionTagSetFile> mForeignFiles = new List<ConditionTagSetFile>();
		private PropertyPath mPath = new PropertyPath("attribute", "Conditions");
		private bool mAsIs;
		private bool mChanged;

		public SelectConditionTagsDialogPage()
		{
			Text = "Conditions";
			Name = "Conditions";
			mLabel.Text = "Show only when these condition tags apply:";
			mLabel.SetBounds(12, 12, 396, 16);
			mTags.SetBounds(12, 32, 396, 230);
			mTags.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mTags.IntegralHeight = false;
			mTags.CheckOnClick = true;
			mTags.ItemCheck += delegate
			{
				if (InSetControl == 0)
					mChanged = true;
			};
			Controls.Add(mLabel);
			Controls.Add(mTags);
			ClientSize = new Size(420, 275);
		}

		/// <summary>The tag sets whose tags are offered.</summary>
		public List<ConditionTagSetFile> ForeignFiles
		{
			get { return mForeignFiles; }
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			mTags.Items.Clear();
			StringList names = new StringList();
			foreach (ConditionTagSetFile file in mForeignFiles)
				if (file != null)
					names.AddUnique(file.CollectLongNames());
			foreach (string name in names)
				mTags.Items.Add(name);
		}

		protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag(bag);
			object value = bag == null ? null : bag[mPath];
			mAsIs = value is MultiplePropertyValue;
			StringList tags = new StringList(Value.GetStringValue(value, "") ?? "", ',');
			InSetControl++;
			for (int n = 0; n < mTags.Items.Count; n++)
			{
				bool check = tags.Exists(delegate (string t) { return t.Trim() == (string)mTags.Items[n]; });
				mTags.SetItemChecked(n, check);
			}
			InSetControl--;
			mChanged = false;
		}

		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag(bag);
			// Objects whose conditions differ keep them until the user checks or unchecks a tag.
			if (!mChanged)
				return;
			StringList tags = new StringList();
			foreach (object o in mTags.CheckedItems)
				tags.Add((string)o);
			bag[mPath] = tags.Count == 0 ? null : tags.Save(",");
		}
	}

	/// <summary>Picks a text variable from the variable sets in Files; Selected is "Set.Name".</summary>
	public class SelectVariableDialog : Dialog
	{
		private List<VariablesFile> mFiles = new List<VariablesFile>();
		private ListView mList = new ListView();
		private Button mOK = new Button();
		private Button mCancel = new Button();

		public SelectVariableDialog()
		{
			Text = "Insert Variable";
			mList.View = View.Details;
			mList.FullRowSelect = true;
			mList.MultiSelect = false;
			mList.HideSelection = false;
			mList.Columns.Add("Variable", 180);
			mList.Columns.Add("Value", 200);
			mList.SetBounds(12, 12, 396, 220);
			mList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			mList.DoubleClick += delegate
			{
				if (mList.SelectedItems.Count == 1)
					OnControlClicked(mOK);
			};
			mOK.Text = SharedStrings.DialogOK;
			mOK.SetBounds(252, 240, 75, 23);
			mOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			mCancel.Text = SharedStrings.DialogCancel;
			mCancel.DialogResult = DialogResult.Cancel;
			mCancel.SetBounds(333, 240, 75, 23);
			mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { mList, mOK, mCancel });
			AcceptButton = mOK;
			CancelButton = mCancel;
			ClientSize = new Size(420, 275);
		}

		/// <summary>The variable sets to choose from (the caller fills it before Run).</summary>
		public List<VariablesFile> Files
		{
			get { return mFiles; }
		}

		/// <summary>The chosen variable as "SetName.VariableName".</summary>
		public string Selected { get; private set; }

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			mList.Items.Clear();
			foreach (VariablesFile file in mFiles)
			{
				if (file == null)
					continue;
				foreach (string name in file.Names)
				{
					ListViewItem item = new ListViewItem(file.Name + "." + name);
					item.SubItems.Add(file.Lookup(name) ?? "");
					mList.Items.Add(item);
				}
			}
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
			EnableOkButton(mList.SelectedItems.Count == 1);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
			if (mList.SelectedItems.Count != 1)
			{
				e.Cancel = true;
				return;
			}
			Selected = mList.SelectedItems[0].Text;
		}
	}
}

namespace TELTATRO.AppKit
{
	/// <summary>A message with "Don't show this again"; once checked, the message stays away (per key).</summary>
	public static class ShowOnceDialog
	{
		public static void RunOKDialog(object owner, string message, string key)
		{
			using (Registry r = new Registry(Registry.Shared, "ShowOnce"))
			{
				if (r.GetBool(key, false))
					return;
				using (TELTATRO.ControlsKit.CheckBoxYesNoDialog dlg = new TELTATRO.ControlsKit.CheckBoxYesNoDialog())
				{
					dlg.Caption = Application.Shared != null ? Application.Shared.Title : "";
					dlg.Message = message;
					dlg.CheckBoxText = "Don't show this message again";
					dlg.MakeOKOnly();
					dlg.Run(owner);
					if (dlg.CheckBoxChecked)
						r.Set(key, true);
				}
			}
		}
	}
}
