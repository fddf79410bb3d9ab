/*
 * Lays out one labelled text box per row of smFields, each named sync_attribute_AdobeAir_ plus its
 * attribute, and adds a browse button that fills the last box, the certificate path, from a file
 * picker.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicControlsKit
{
	/// <summary>
	/// Adobe AIR options of a collection or movie: the packaging settings kept as attributes of its
	/// AdobeAir element (read by the AIR compiler), and the digital certificate that signs it.
	/// </summary>
	public class AdobeAirMimicOptionsDialog : Dialog
	{
		// Attribute of the AdobeAir element, and its label.
		private static readonly string[,] smFields =
		{
			{ "Title", "Title:" }, { "ID", "Application ID:" }, { "Version", "Version:" },
			{ "Filename", "File name:" }, { "Copyright", "Copyright:" }, { "Description", "Description:" },
			{ "ProgramMenuFolder", "Program menu folder:" }, { "InstallFolder", "Install folder:" },
			{ "DigitalCertificate", "Digital certificate:" },
		};

		private TextBox mCertificate;
		private Button mBrowse;
		private Button mOK;
		private Button mCancel;

		public AdobeAirMimicOptionsDialog()
		{
			InitializeComponent();
			HelpSystemCSHID = "Adobe_AIR_Options_Dialog";
		}

		/// <summary>
		/// Rows start at y = 12 and step 27, so after nine rows y is 255. The browse button at y −
		/// 28 = 227 then sits beside the last row at 228, whose box is 250 wide instead of 282 to
		/// leave it room. OK and Cancel go at 263.
		/// </summary>
		private void InitializeComponent()
		{
			int y = 12;
			for (int i = 0; i < smFields.GetLength(0); i++, y += 27)
			{
				TextBox box = new TextBox { Name = "sync_attribute_AdobeAir_" + smFields[i, 0], Location = new Point(130, y), Size = new Size(i == smFields.GetLength(0) - 1 ? 250 : 282, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
				Controls.Add(new Label { Text = smFields[i, 1], AutoSize = true, Location = new Point(12, y + 3) });
				Controls.Add(box);
				mCertificate = box;
			}
			mBrowse = new Button { Text = "...", Location = new Point(386, y - 28), Size = new Size(27, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			mOK = new Button { Name = "mOK", Text = "OK", Location = new Point(257, y + 8), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			mCancel = new Button { Name = "mCancel", Text = "Cancel", Location = new Point(338, y + 8), Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Controls.AddRange(new Control[] { mBrowse, mOK, mCancel });
			ClientSize = new Size(425, y + 43);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AdobeAirMimicOptionsDialog";
			Text = "Adobe AIR Options";
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mBrowse)
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.Filter = "Certificate files (*.p12;*.pfx)|*.p12;*.pfx|All files (*.*)|*.*";
					dlg.CheckFileExists = true;
					RestoreNamedFileDialog(dlg, "AdobeAirCertificate");
					if (dlg.ShowDialog(this) == DialogResult.OK)
						mCertificate.Text = new Url(dlg.FileName).ToFileSystemPath();
					StoreNamedFileDialog(dlg, "AdobeAirCertificate");
				}
				return true;
			}
			return base.OnControlClicked(c);
		}
	}
}
