/*
 * Holds grid settings (snap, show, spacing, colour), snaps points to multiples of the spacing,
 * draws grid lines inside a rectangle and stores itself under four registry keys.
 * GridOptionsDialog takes a Griddifier through Grid, copies its values into the controls in
 * OnDialogInit and writes them back into that same object in OnAcceptInput.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// The editor's grid: while Enabled, points snap to the nearest grid point; while Show, the
	/// grid is drawn over the picture. Kept in the view settings (CaptureEditorPaneViewSettings).
	/// </summary>
	public class Griddifier
	{
		private bool mEnabled;
		private bool mShow;
		/// <summary>
		/// Default spacing; the Spacing setter keeps later values at 2 or more.
		/// </summary>
		private int mSpacing = 10;
		private Color mColor = Color.LightGray;

		public bool Enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool Show { get { return mShow; } set { mShow = value; } }

		/// <summary>The distance between grid lines, at least 2.</summary>
		public int Spacing { get { return mSpacing; } set { mSpacing = Math.Max(value, 2); } }
		public Color Color { get { return mColor; } set { mColor = value; } }

		public void Griddify(ref Point p)
		{
			if (!mEnabled)
				return;
			// Rounds to the nearest multiple: with spacing 10, 14 gives 10 and 16 gives 20;
			// midpoints use Math.Round's to-even rule, so 15 gives 20 and 25 also gives 20.
			p.X = (int)Math.Round((double)p.X / mSpacing) * mSpacing;
			p.Y = (int)Math.Round((double)p.Y / mSpacing) * mSpacing;
		}

		public void Draw(DrawContext dc, Rectangle r)
		{
			using (Pen pen = new Pen(mColor))
			{
				// Lines start one spacing in from the left and top of r and stop before its right
				// and bottom, so r's own borders are not drawn and the grid is counted from r's
				// corner.
				for (int x = r.Left + mSpacing; x < r.Right; x += mSpacing)
					dc.DrawLine(pen, x, r.Top, x, r.Bottom);
				for (int y = r.Top + mSpacing; y < r.Bottom; y += mSpacing)
					dc.DrawLine(pen, r.Left, y, r.Right, y);
			}
		}

		public Griddifier Clone()
		{
			// A shallow copy suffices since every field is a value type (bool, int, Color).
			return (Griddifier)MemberwiseClone();
		}

		public void LoadSettings(Registry registry)
		{
			mEnabled = registry.GetBool("GridEnabled", mEnabled);
			mShow = registry.GetBool("GridShow", mShow);
			// Set through the property so a stored spacing below 2 is raised to 2.
			Spacing = registry.GetInt("GridSpacing", mSpacing);
			// The current colour is handed to ParseColor as the fallback value.
			mColor = Dialog.ParseColor(registry.GetString("GridColor", null), mColor);
		}

		public void SaveSettings(Registry registry)
		{
			registry.Set("GridEnabled", mEnabled);
			registry.Set("GridShow", mShow);
			registry.Set("GridSpacing", mSpacing);
			registry.Set("GridColor", Dialog.FormatColor(mColor));
		}
	}

	/// <summary>Edits a grid (a copy of the editor's, handed in and read back through Grid).</summary>
	public class GridOptionsDialog : Dialog
	{
		private Griddifier mGrid = new Griddifier();
		private CheckBox mEnabled;
		private CheckBox mShow;
		private NumericUpDown mSpacing;
		private Button mOK;
		private Button mCancel;

		public GridOptionsDialog()
		{
			Text = "Grid Options";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			mEnabled = new CheckBox { Text = "Snap to grid", AutoSize = true, Location = new Point(16, 16) };
			mShow = new CheckBox { Text = "Show grid", AutoSize = true, Location = new Point(16, 42) };
			Label label = new Label { Text = "Grid spacing:", AutoSize = true, Location = new Point(16, 74) };
			mSpacing = new NumericUpDown { Minimum = 2, Maximum = 500, Location = new Point(120, 72), Size = new Size(60, 20) };
			mOK = new Button { Text = "OK", Location = new Point(110, 110) };
			mCancel = new Button { Text = "Cancel", Location = new Point(192, 110), DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { mEnabled, mShow, label, mSpacing, mOK, mCancel });
			AcceptButton = mOK;
			CancelButton = mCancel;
			ClientSize = new Size(280, 146);
		}

		public Griddifier Grid
		{
			get { return mGrid; }
			set { mGrid = value; }
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			mEnabled.Checked = mGrid.Enabled;
			mShow.Checked = mGrid.Show;
			// Clamped because setting NumericUpDown.Value outside Minimum..Maximum throws.
			mSpacing.Value = Math.Min(Math.Max(mGrid.Spacing, 2), 500);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
			mGrid.Enabled = mEnabled.Checked;
			mGrid.Show = mShow.Checked;
			// Since the up-down stops at 500, a loaded spacing above 500 comes back as 500 once
			// the dialog is accepted.
			mGrid.Spacing = (int)mSpacing.Value;
		}
	}
}
