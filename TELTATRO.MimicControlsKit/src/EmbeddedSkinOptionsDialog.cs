/*
 * Edits two colour text boxes named after their EmbeddedSkin attributes, plus one check box per
 * toolbar button; the Buttons list is read from and written to the bag by this class itself
 * through smButtonsPath.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicControlsKit
{
	/// <summary>
	/// The toolbar that Flash and AIR output embed below a movie: its gradient colors and its
	/// buttons, kept as attributes of the EmbeddedSkin element (Buttons is a '|' list).
	/// </summary>
	public class EmbeddedSkinOptionsDialog : Dialog
	{
		// The buttons the compiler knows, in toolbar order; the defaults are its own.
		private static readonly string[] smButtons = { "Progress", "Pause", "First", "Back", "Forward", "Volume" };
		private const string DefaultButtons = "Pause|First|Back|Forward";
		private static readonly DialogPropertyPath smButtonsPath = new DialogPropertyPath("attribute_EmbeddedSkin_Buttons");

		private TextBox sync_attribute_EmbeddedSkin_BackgroundColor;
		private TextBox sync_attribute_EmbeddedSkin_BackgroundColorAlt;
		private CheckBox[] mButtons = new CheckBox[smButtons.Length];
		private Button mOK;
		private Button mCancel;
		private string mLoadedButtons;

		public EmbeddedSkinOptionsDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "Embedded_Skin_Options_Dialog";
		}

		/// <summary>
		/// Check boxes sit three to a row, 85 px apart, with each row 24 px lower, so Back (index
		/// 3) lands at (130, 92).
		/// </summary>
		private void InitializeComponent()
		{
			sync_attribute_EmbeddedSkin_BackgroundColor = new TextBox { Name = "sync_attribute_EmbeddedSkin_BackgroundColor", Location = new Point(130, 12), Size = new Size(80, 20) };
			sync_attribute_EmbeddedSkin_BackgroundColorAlt = new TextBox { Name = "sync_attribute_EmbeddedSkin_BackgroundColorAlt", Location = new Point(130, 39), Size = new Size(80, 20) };
			Controls.Add(new Label { Text = "Top color:", AutoSize = true, Location = new Point(12, 15) });
			Controls.Add(new Label { Text = "Bottom color:", AutoSize = true, Location = new Point(12, 42) });
			Controls.Add(new Label { Text = "Buttons:", AutoSize = true, Location = new Point(12, 70) });
			Controls.AddRange(new Control[] { sync_attribute_EmbeddedSkin_BackgroundColor, sync_attribute_EmbeddedSkin_BackgroundColorAlt });
			for (int i = 0; i < smButtons.Length; i++)
			{
				mButtons[i] = new CheckBox { Text = smButtons[i], AutoSize = true, Location = new Point(130 + (i % 3) * 85, 68 + (i / 3) * 24) };
				Controls.Add(mButtons[i]);
			}
			mOK = new Button { Name = "mOK", Text = "OK", Location = new Point(224, 124), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(305, 124), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Controls.AddRange(new Control[] { mOK, mCancel });
			ClientSize = new Size(392, 159);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "EmbeddedSkinOptionsDialog";
			Text = "Embedded Toolbar";
		}

		// The checked buttons as the compiler reads them.
		private string ButtonList
		{
			get
			{
				StringList names = new StringList();
				for (int i = 0; i < smButtons.Length; i++)
					if (mButtons[i].Checked)
						names.Add(smButtons[i]);
				return string.Join("|", names.ToArray());
			}
		}

		protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag(bag);
			// A null bag or a missing value falls back to DefaultButtons, which checks Pause,
			// First, Back and Forward and leaves Progress and Volume clear.
			mLoadedButtons = (bag == null ? null : bag.GetString(smButtonsPath)) ?? DefaultButtons;
			for (int i = 0; i < smButtons.Length; i++)
				mButtons[i].Checked = Array.IndexOf(mLoadedButtons.Split('|'), smButtons[i]) >= 0;
		}

		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag(bag);
			// The list is written only when it changed. Because ButtonList follows toolbar order,
			// a stored Back|Pause comes out as Pause|Back and is rewritten even though the same
			// boxes are checked.
			if (ButtonList != mLoadedButtons)
				bag[smButtonsPath] = ButtonList;
		}
	}
}
