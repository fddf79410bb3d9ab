/*
 * Builds a dialog page for choosing a language for the xml:lang attribute, and shows an OK-only
 * message once per key. The page lays out its label and list when constructed, refills the list on
 * each dialog init, and maps the list to the attribute's property path. ShowOnceDialog records an
 * opt-out flag per key under a "ShowOnce" registry section.
 */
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
			// Clearing first keeps a repeated init from adding every entry twice.
			ClearList(mList);
			AddDefaultList(mList);
			AddAsIsList(mList);
			foreach (XmlLanguage lang in XmlLanguageManager.Shared)
				AddList(mList, lang.Code, lang.Language);
		}

		public override DialogPropertyPath GetSyncName(Control c)
		{
			// Maps the list to the xml:lang attribute path; other controls use the base mapping.
			if (c == mList)
				return new DialogPropertyPath("attribute", "xml:lang");
			return base.GetSyncName(c);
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
				// A key already set to true means the user opted out before, so nothing is shown.
				if (r.GetBool(key, false))
					return;
				using (TELTATRO.ControlsKit.CheckBoxYesNoDialog dlg = new TELTATRO.ControlsKit.CheckBoxYesNoDialog())
				{
					dlg.Caption = Application.Shared != null ? Application.Shared.Title : "";
					dlg.Message = message;
					dlg.CheckBoxText = "Don't show this message again";
					dlg.MakeOKOnly();
					dlg.Run(owner);
					// The key is recorded only when the box was checked, so the message shows
					// again next time otherwise.
					if (dlg.CheckBoxChecked)
						r.Set(key, true);
				}
			}
		}
	}
}
