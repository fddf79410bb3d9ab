using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.DataKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// Edits a shape's Anchors ("Left,Top,Right,Bottom,Width,Height", comma separated, as
	/// RectangleShape reads them): one check box per edge around a box, and the two fixed sizes
	/// inside it. RectangleShapeDialogPage puts it in place of its designer placeholder.
	/// </summary>
	public class AnchorsControl : UserControl, IValueControl
	{
		private static readonly string[] Names = { "Left", "Top", "Right", "Bottom", "Width", "Height" };
		private CheckBox[] mBoxes = new CheckBox[Names.Length];
		private bool mSetting;

		public event ValueEventHandler ValueChanged;

		public AnchorsControl()
		{
			Point[] at = { new Point(4, 120), new Point(50, 30), new Point(90, 120), new Point(50, 220), new Point(42, 100), new Point(42, 140) };
			for (int i = 0; i < Names.Length; i++)
			{
				mBoxes[i] = new CheckBox { Text = Names[i], AutoSize = true, Location = at[i] };
				mBoxes[i].CheckedChanged += delegate
				{
					if (!mSetting && ValueChanged != null)
						ValueChanged(this, EventArgs.Empty);
					Invalidate();
				};
				Controls.Add(mBoxes[i]);
			}
		}

		/// <summary>The anchors as the attribute holds them; null when there are none.</summary>
		public object Value
		{
			get
			{
				StringList list = new StringList();
				for (int i = 0; i < Names.Length; i++)
				{
					if (mBoxes[i].Checked)
						list.Add(Names[i]);
				}
				return list.Count == 0 ? null : list.ToString(',');
			}
			set
			{
				StringList list = new StringList(value as string ?? "", ',');
				mSetting = true;
				try
				{
					for (int i = 0; i < Names.Length; i++)
						mBoxes[i].Checked = list.Contains(Names[i]);
				}
				finally
				{
					mSetting = false;
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The shape between the edge boxes.
			e.Graphics.DrawRectangle(Pens.Gray, 36, 60, 76, 150);
		}
	}
}
