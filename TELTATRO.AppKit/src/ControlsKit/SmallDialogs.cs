/*
 * Small stand-alone dialogs: a yes/no question with a check box that can be cut down to one OK
 * button, a wrapper around the system color dialog that remembers the last color in the shared
 * registry, a full-screen dropper that reads one pixel from a screenshot, and a page of text boxes
 * for an output's title, file name, folder and description. The two Dialog subclasses answer
 * button clicks through OnControlClicked. The two color pickers return a DialogResult from Run and
 * hold the chosen Color afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.ControlsKit
{
	/// <summary>A yes/no question with a check box ("Do this for all conflicts").</summary>
	public class CheckBoxYesNoDialog : Dialog
	{
		private Label mMessage = new Label();
		private CheckBox mCheckBox = new CheckBox();
		private Button mYes = new Button();
		private Button mNo = new Button();

		public CheckBoxYesNoDialog()
		{
			// The message fills the space above the check box and the buttons, and it grows with
			// the form because it is anchored on all sides.
			mMessage.SetBounds(12, 12, 396, 70);
			mMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			mCheckBox.SetBounds(12, 92, 240, 20);
			mCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			mYes.Text = SharedStrings.DialogYes;
			mYes.DialogResult = DialogResult.Yes;
			mYes.SetBounds(252, 120, 75, 23);
			mYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			mNo.Text = "No";
			mNo.DialogResult = DialogResult.No;
			mNo.SetBounds(333, 120, 75, 23);
			mNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Controls.AddRange(new Control[] { mMessage, mCheckBox, mYes, mNo });
			ClientSize = new Size(420, 155);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			// Enter answers Yes and Escape answers No.
			AcceptButton = mYes;
			CancelButton = mNo;
		}

		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		public string Message
		{
			get { return mMessage.Text; }
			set { mMessage.Text = value; }
		}

		public string CheckBoxText
		{
			get { return mCheckBox.Text; }
			set { mCheckBox.Text = value; }
		}

		public bool CheckBoxChecked
		{
			get { return mCheckBox.Checked; }
			set { mCheckBox.Checked = value; }
		}

		// A message to acknowledge only (ShowOnceDialog): one OK button.
		internal void MakeOKOnly()
		{
			// The Yes button becomes the only button and moves into the No button's slot at the
			// right edge. Because it is also made the cancel button, Escape closes the dialog with
			// OK as well.
			mYes.Text = SharedStrings.DialogOK;
			mYes.DialogResult = DialogResult.OK;
			mNo.Visible = false;
			mYes.Left = mNo.Left;
			CancelButton = mYes;
		}

		protected override bool OnControlClicked(Control c)
		{
			// Both buttons close the dialog with their own DialogResult, and returning true tells
			// the base class that the click is handled.
			if (c == mYes || c == mNo)
			{
				CloseDialog(((Button)c).DialogResult);
				return true;
			}
			return base.OnControlClicked(c);
		}
	}

	/// <summary>Asks for a color (the system color dialog, opened at the color used last).</summary>
	public class PickColorDialog : IDisposable
	{
		private Color mColor = Color.Empty;

		public Color Color
		{
			get { return mColor; }
			set { mColor = value; }
		}

		public DialogResult Run(object caller)
		{
			using (ColorDialog dlg = new ColorDialog())
			using (Registry r = new Registry(Registry.Shared, "Dialogs/PickColorDialog"))
			{
				dlg.FullOpen = true;
				// A preset Color wins. When it is empty, the dialog opens at the color saved after
				// the last OK, or at black when none was saved.
				dlg.Color = mColor.IsEmpty ? Dialog.ParseColor(r.GetString("Color", null), Color.Black) : mColor;
				Control c = caller as Control;
				// An owner window is passed only when the caller is a control; any other caller
				// gets a dialog with no owner.
				DialogResult result = dlg.ShowDialog(c != null ? c.FindForm() : null);
				// Only an accepted choice updates Color and the saved registry value; Cancel
				// leaves both as they were.
				if (result == DialogResult.OK)
				{
					mColor = dlg.Color;
					r.Set("Color", Dialog.FormatHtmlColor(mColor));
				}
				return result;
			}
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Picks a color from the screen: a full-screen picture of the screen; a click takes the color
	/// under the mouse, Escape cancels.
	/// </summary>
	public class ColorDropperForm : Form
	{
		private Bitmap mScreen;
		private Color mColor = Color.Empty;

		public ColorDropperForm()
		{
			// The form is borderless and sized to the virtual screen, so it covers every monitor
			// and its client coordinates line up with the screenshot taken in Run.
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			// KeyPreview lets OnKeyDown see Escape wherever the focus is.
			KeyPreview = true;
			Cursor = Cursors.Cross;
			Bounds = SystemInformation.VirtualScreen;
		}

		public Color Color
		{
			get { return mColor; }
		}

		public DialogResult Run()
		{
			// The screen is captured before ShowDialog, so the picture does not contain this form.
			// Shown as the background, it makes the screen look frozen while the user aims.
			Rectangle screen = SystemInformation.VirtualScreen;
			mScreen = new Bitmap(screen.Width, screen.Height);
			using (Graphics g = Graphics.FromImage(mScreen))
				g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
			BackgroundImage = mScreen;
			return ShowDialog();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// A client point equals the bitmap pixel because the form starts at the virtual
			// screen's origin. Outside the bitmap, Color stays empty, yet any click still closes
			// the form with OK.
			if (mScreen != null && e.X < mScreen.Width && e.Y < mScreen.Height)
				mColor = mScreen.GetPixel(e.X, e.Y);
			DialogResult = DialogResult.OK;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Escape)
				DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing)
		{
			// The screenshot belongs to this form and is freed with it.
			if (disposing && mScreen != null)
				mScreen.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The first page of a target's or output's properties: its title, file name, folder and
	/// description (callers hide the fields they don't use).
	/// </summary>
	public class BasicOutputConfigDialogPage : Dialog
	{
		private Label mTitleLabel = new Label();
		private TextBox sync_attribute_Title = new TextBox();
		private Label mFileNameLabel = new Label();
		private TextBox sync_attribute_FileName = new TextBox();
		private Label mFolderLabel = new Label();
		private TextBox sync_attribute_Folder = new TextBox();
		private Button mBrowse = new Button();
		private TextBox sync_attribute_Description = new TextBox();

		public BasicOutputConfigDialogPage()
		{
			Text = "Basic";
			Name = "Basic";
			// y is the top of the next row; Row adds 28 each time, so after three rows it is 96.
			int y = 12;
			Row(mTitleLabel, "Title:", sync_attribute_Title, ref y);
			Row(mFileNameLabel, "File name:", sync_attribute_FileName, ref y);
			Row(mFolderLabel, "Folder:", sync_attribute_Folder, ref y);
			// The folder box gives up 36 pixels (312 becomes 276, ending at 372) to make room for
			// the browse button. The button sits 6 pixels after the box and is 30 wide, so it ends
			// at 408 like the other boxes.
			sync_attribute_Folder.Width -= 36;
			mBrowse.Text = "...";
			mBrowse.SetBounds(sync_attribute_Folder.Right + 6, sync_attribute_Folder.Top, 30, 21);
			mBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			sync_attribute_Description.Name = "sync_attribute_Description";
			sync_attribute_Description.Multiline = true;
			// The description starts 6 pixels below the last row, at 102, and stretches with the
			// page.
			sync_attribute_Description.SetBounds(12, y + 6, 396, 120);
			sync_attribute_Description.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
			Controls.AddRange(new Control[] { mBrowse, sync_attribute_Description });
			ClientSize = new Size(420, 280);
		}

		private void Row(Label label, string text, TextBox box, ref int y)
		{
			label.Text = text;
			label.SetBounds(12, y + 3, 80, 16);
			// The box's Name is built from the label text, so it equals the box's field name. For
			// example, "File name:" becomes "FileName:", then "FileName", giving
			// "sync_attribute_FileName"; "Title:" gives "sync_attribute_Title".
			box.Name = "sync_attribute_" + text.Replace(" name", "Name").TrimEnd(':').Replace(" ", "");
			box.SetBounds(96, y, 312, 20);
			box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(label);
			Controls.Add(box);
			y += 28;
		}

		public string TitleLabelText
		{
			get { return mTitleLabel.Text; }
			// A colon is added unless one is already there: "Name" shows as "Name:".
			set { mTitleLabel.Text = value.EndsWith(":") ? value : value + ":"; }
		}

		public Label FileNameLabel { get { return mFileNameLabel; } }
		public TextBox FileName { get { return sync_attribute_FileName; } }
		public Label FolderLabel { get { return mFolderLabel; } }
		public TextBox Folder { get { return sync_attribute_Folder; } }
		public Button FolderBrowseButton { get { return mBrowse; } }
		public TextBox Description { get { return sync_attribute_Description; } }

		protected override bool OnControlClicked(Control c)
		{
			if (c == mBrowse)
			{
				using (FolderBrowserDialog dlg = new FolderBrowserDialog())
				{
					// The browser opens at the folder already typed, and only OK writes the chosen
					// path back.
					dlg.SelectedPath = sync_attribute_Folder.Text;
					if (dlg.ShowDialog(this) == DialogResult.OK)
						sync_attribute_Folder.Text = dlg.SelectedPath;
				}
				return true;
			}
			return base.OnControlClicked(c);
		}
	}
}
