/*
 * Two property editors that share the IValueControl contract: a CSS length editor that pairs a
 * number box with a list of units and keywords, and a tool-strip color button with a menu of
 * colors. Both hold their value as an object: text, null for the default, or the shared
 * MultiplePropertyValue for "as is". The Include and Add flags decide which special entries each
 * list offers. CssLengthControl stays silent while it rebuilds its list or takes a new Value, and
 * the color button raises ValueChanged only when a menu entry is picked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.DataKit;

namespace TELTATRO.ControlsKit
{
	/// <summary>
	/// A CSS length: a number box and a list of units and keywords ((default), (as is), auto,
	/// normal, inherit as included). Its value is the text ("12pt", "50%", "auto"), null for the
	/// default, or MultiplePropertyValue for "as is".
	/// </summary>
	public class CssLengthControl : UserControl, IValueControl
	{
		private NumericUpDown mNumber = new NumericUpDown();
		private ComboBox mUnit = new ComboBox();
		private Color mBorderColor = Color.Empty;
		private Unit mDefaultUnit = Unit.Pixel;
		/// <summary>
		/// True while the control changes its own boxes, so those changes don't raise ValueChanged.
		/// </summary>
		private bool mSetting;
		private bool mIncludeNumber = true;
		private bool mIncludePercentage = true;

		/// <summary>
		/// The units always listed, between the plain-number entry and the percentage entry.
		/// </summary>
		private static readonly Unit[] sLengthUnits = { Unit.Pixel, Unit.Point, Unit.EM, Unit.Inches };

		public event ValueEventHandler ValueChanged;

		public CssLengthControl()
		{
			// The size the two boxes fill: they stretch with the control from here (from the
			// UserControl's 150 x 150 a 90-wide control would leave them no width).
			Size = new Size(60, 43);
			// The box allows two decimal places within plus or minus 100000; DecimalValue clamps
			// its input to this range.
			mNumber.DecimalPlaces = 2;
			mNumber.Minimum = -100000;
			mNumber.Maximum = 100000;
			mNumber.SetBounds(0, 0, 60, 20);
			mNumber.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			mUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			// The unit list sits 2 pixels below the 20-pixel-high number box, so together they
			// fill the 43-pixel height.
			mUnit.SetBounds(0, 22, 60, 21);
			mUnit.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			Controls.Add(mNumber);
			Controls.Add(mUnit);
			mNumber.ValueChanged += delegate { Changed(); };
			// The number box is enabled only while a unit is selected, since "(default)", "(as
			// is)" and the keywords carry no number.
			mUnit.SelectedIndexChanged += delegate { mNumber.Enabled = mUnit.SelectedItem is Unit; Changed(); };
			// Units are listed by their CSS suffix from UnitText; all other entries show their own
			// text.
			mUnit.Format += delegate (object s, ListControlConvertEventArgs e)
			{
				if (e.ListItem is Unit)
					e.Value = UnitText((Unit)e.ListItem);
			};
			// With the starting flags the list holds the plain number, the four length units and
			// percent, and the pixel unit is selected.
			FillUnits();
		}

		private void Changed()
		{
			// Nothing is raised while mSetting is true, so rebuilding the list or assigning Value
			// stays silent.
			if (!mSetting && ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}

		#region Settings

		public Color BorderColor
		{
			get { return mBorderColor; }
			set { mBorderColor = value; Invalidate(); }
		}

		public Unit DefaultUnit
		{
			get { return mDefaultUnit; }
			// Every setting that changes the entries rebuilds the list at once.
			set { mDefaultUnit = value; FillUnits(); }
		}

		/// <summary>What "(default)" stands for, shown in the number box while it is selected.</summary>
		public string DefaultValue { get; set; }

		public bool IncludeAsIs { get { return mIncludeAsIs; } set { mIncludeAsIs = value; FillUnits(); } }
		public bool IncludeAuto { get { return mIncludeAuto; } set { mIncludeAuto = value; FillUnits(); } }
		public bool IncludeDefault { get { return mIncludeDefault; } set { mIncludeDefault = value; FillUnits(); } }
		public bool IncludeInherit { get { return mIncludeInherit; } set { mIncludeInherit = value; FillUnits(); } }
		public bool IncludeNormal { get { return mIncludeNormal; } set { mIncludeNormal = value; FillUnits(); } }
		public bool IncludeNumber { get { return mIncludeNumber; } set { mIncludeNumber = value; FillUnits(); } }
		public bool IncludePercentage { get { return mIncludePercentage; } set { mIncludePercentage = value; FillUnits(); } }

		/// <summary>
		/// These flags start false, so a new control offers none of these special entries.
		/// </summary>
		private bool mIncludeAsIs, mIncludeAuto, mIncludeDefault, mIncludeInherit, mIncludeNormal;

		private void FillUnits()
		{
			// The selection is remembered before the list is cleared and looked up again
			// afterwards. mSetting keeps the index changes made during the rebuild from raising
			// ValueChanged.
			object selected = mUnit.SelectedItem;
			mSetting = true;
			mUnit.Items.Clear();
			if (mIncludeDefault)
				mUnit.Items.Add(new DialogItem(Dialog.DefaultValueString, SharedStrings.DefaultValue));
			if (mIncludeAsIs)
				mUnit.Items.Add(new DialogItem(MultiplePropertyValue.Shared, SharedStrings.AsIsCaption));
			// The plain number is listed when asked for, and also whenever the default unit is
			// itself unitless, so the fallback selection below can find it.
			if (mIncludeNumber || mDefaultUnit == Unit.None || mDefaultUnit == Unit.Number)
				mUnit.Items.Add(Unit.None);
			foreach (Unit u in sLengthUnits)
				mUnit.Items.Add(u);
			// Percent is likewise listed whenever it is the default unit.
			if (mIncludePercentage || mDefaultUnit == Unit.Percentage)
				mUnit.Items.Add(Unit.Percentage);
			if (mIncludeAuto)
				mUnit.Items.Add("auto");
			if (mIncludeNormal)
				mUnit.Items.Add("normal");
			if (mIncludeInherit)
				mUnit.Items.Add("inherit");
			int i = selected != null ? mUnit.Items.IndexOf(selected) : -1;
			// The old entry is selected again when an equal one is still listed. Otherwise the
			// default unit is selected, with Number mapped to None, the entry that stands for a
			// plain number. When neither is found the index is -1 and nothing is selected.
			mUnit.SelectedIndex = i >= 0 ? i : mUnit.Items.IndexOf(mDefaultUnit == Unit.Number ? Unit.None : mDefaultUnit);
			mSetting = false;
		}

		private static string UnitText(Unit u)
		{
			switch (u)
			{
				case Unit.None: return "(number)";
				case Unit.Pixel: return "px";
				case Unit.Point: return "pt";
				case Unit.EM: return "em";
				case Unit.Inches: return "in";
				case Unit.Percentage: return "%";
			}
			// Units with no suffix here show their enum name.
			return u.ToString();
		}

		#endregion

		/// <summary>The number part.</summary>
		public decimal DecimalValue
		{
			get { return mNumber.Value; }
			// NumericUpDown rejects values outside its range, so the value is clamped first:
			// 250000 becomes 100000.
			set { mNumber.Value = Math.Max(mNumber.Minimum, Math.Min(mNumber.Maximum, value)); }
		}

		public object Value
		{
			get
			{
				object u = mUnit.SelectedItem;
				// "(default)" reads as null and "(as is)" as MultiplePropertyValue.Shared.
				if (u is DialogItem)
				{
					object v = ((DialogItem)u).Value;
					return v as string == Dialog.DefaultValueString ? null : v;
				}
				// A keyword such as "auto" is returned as its own text.
				if (u is string)
					return u;
				// Otherwise the number and unit make a CoreKit Value whose text is the result.
				// With no selection the default unit is used, and the plain-number entry None
				// becomes Unit.Number.
				Unit unit = u is Unit ? (Unit)u : mDefaultUnit;
				return new TELTATRO.CoreKit.Value((double)(mNumber.Value / 1.000000000000000000000000000000000m), unit == Unit.None ? Unit.Number : unit).ToString();
			}
			set
			{
				mSetting = true;
				try
				{
					// Null selects "(default)" and MultiplePropertyValue selects "(as is)", but
					// only when that entry is listed; otherwise the selection stays as it was. For
					// null the number box also shows DefaultValue's number, or 0 when that can't
					// be read.
					if (value == null || value is MultiplePropertyValue)
					{
						object key = value == null ? Dialog.DefaultValueString : MultiplePropertyValue.Shared;
						int i = -1;
						for (int n = 0; n < mUnit.Items.Count && i < 0; n++)
							if (mUnit.Items[n] is DialogItem && Equals(((DialogItem)mUnit.Items[n]).Value, key))
								i = n;
						if (i >= 0)
							mUnit.SelectedIndex = i;
						if (value == null && DefaultValue != null)
							DecimalValue = (decimal)TELTATRO.CoreKit.Value.GetDoubleValue(DefaultValue, 0);
						return;
					}
					string text = TELTATRO.CoreKit.Value.GetStringValue(value, "").Trim();
					// Keywords are matched after trimming and lowering the case, so " Auto"
					// selects the "auto" entry when it is listed.
					int keyword = mUnit.Items.IndexOf(text.ToLowerInvariant());
					if (keyword >= 0)
					{
						mUnit.SelectedIndex = keyword;
						return;
					}
					// Any other value is read as a length. Its number goes to the box, clamped,
					// and its unit is selected: a unitless number as None, and a unit that isn't
					// listed as the default unit.
					TELTATRO.CoreKit.Value v = value as TELTATRO.CoreKit.Value ?? new TELTATRO.CoreKit.Value(text);
					DecimalValue = (decimal)v.NumberValue;
					Unit unit = v.Unit == Unit.Number ? Unit.None : v.Unit;
					int idx = mUnit.Items.IndexOf(unit);
					mUnit.SelectedIndex = idx >= 0 ? idx : mUnit.Items.IndexOf(mDefaultUnit == Unit.Number ? Unit.None : mDefaultUnit);
				}
				finally
				{
					// This runs on every path, including the early returns. It clears mSetting and
					// sets the number box's enabled state from the final selection, even when the
					// index didn't change and no SelectedIndexChanged event arrived.
					mSetting = false;
					mNumber.Enabled = mUnit.SelectedItem is Unit;
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The border is drawn one pixel inside the right and bottom edges; a rectangle of the
			// full size would fall outside the control there.
			if (!mBorderColor.IsEmpty)
				using (Pen pen = new Pen(mBorderColor))
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}
	}

	/// <summary>
	/// A color picker in a tool strip: a drop-down button that shows the color, with standard
	/// colors, "(default)", "(as is)", "Transparent" (as included) and "More Colors…". Its value is
	/// the color's text (a name or #RRGGBB), null for the default, or MultiplePropertyValue.
	/// </summary>
	public class ColorToolStripDropDownButtonToolStrip : ToolStrip, IValueControl
	{
		private ToolStripDropDownButton mButton = new ToolStripDropDownButton();
		private object mValue;
		/// <summary>
		/// Flags for the special menu entries; they are read each time the menu is built.
		/// </summary>
		private bool mAddAsIs, mAddDefault, mAddTransparent;

		private static readonly System.Drawing.Color[] sColors = {
			System.Drawing.Color.Black, System.Drawing.Color.White, System.Drawing.Color.Gray, System.Drawing.Color.Silver, System.Drawing.Color.Red, System.Drawing.Color.Maroon, System.Drawing.Color.Yellow, System.Drawing.Color.Olive,
			System.Drawing.Color.Lime, System.Drawing.Color.Green, System.Drawing.Color.Aqua, System.Drawing.Color.Teal, System.Drawing.Color.Blue, System.Drawing.Color.Navy, System.Drawing.Color.Fuchsia, System.Drawing.Color.Purple };

		public event ValueEventHandler ValueChanged;

		public ColorToolStripDropDownButtonToolStrip()
		{
			GripStyle = ToolStripGripStyle.Hidden;
			mButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			// The menu is rebuilt on every opening, so flags changed after construction take
			// effect.
			mButton.DropDownOpening += delegate { FillMenu(); };
			Items.Add(mButton);
			mButton.Image = Swatch();
			FillMenu();
		}

		public bool AddAsIs { get { return mAddAsIs; } set { mAddAsIs = value; } }
		public bool AddDefault { get { return mAddDefault; } set { mAddDefault = value; } }
		public bool AddTransparent { get { return mAddTransparent; } set { mAddTransparent = value; } }

		/// <summary>Where the colors come from (the program's own list when null).</summary>
		public object ColorSource { get; set; }

		/// <summary>The color shown (empty for the default and "as is").</summary>
		public System.Drawing.Color Color
		{
			// The getter falls back to Color.Empty when no color can be read from the value's
			// text. Setting an empty color sets the default, null.
			get { return Dialog.ParseColor(TELTATRO.CoreKit.Value.GetStringValue(mValue, null), System.Drawing.Color.Empty); }
			set { Value = value.IsEmpty ? null : Dialog.FormatColor(value); }
		}

		public object Value
		{
			get { return mValue; }
			set
			{
				// Setting Value from code raises no ValueChanged; only Pick does.
				mValue = value;
				// The new swatch is put on the button before the old image is disposed.
				Image old = mButton.Image;
				mButton.Image = Swatch();
				if (old != null)
					old.Dispose();
				// The tooltip shows the "as is" caption, the color text, or the default caption
				// when there is no text.
				mButton.ToolTipText = value is MultiplePropertyValue ? SharedStrings.AsIsCaption
					: TELTATRO.CoreKit.Value.GetStringValue(value, SharedStrings.DefaultValue);
			}
		}

		private Image Swatch()
		{
			Bitmap b = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(b))
			{
				System.Drawing.Color c = Color;
				// Without a color the swatch is a gray diagonal line. In both cases a 15 x 15
				// outline frames the 16-pixel square.
				if (c.IsEmpty)
					g.DrawLine(Pens.Gray, 0, 15, 15, 0);
				else
					using (Brush brush = new SolidBrush(c))
						g.FillRectangle(brush, 0, 0, 16, 16);
				g.DrawRectangle(Pens.DimGray, 0, 0, 15, 15);
			}
			return b;
		}

		private void Pick(object value)
		{
			Value = value;
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}

		private void FillMenu()
		{
			mButton.DropDownItems.Clear();
			if (mAddDefault)
				mButton.DropDownItems.Add(SharedStrings.DefaultValue, null, delegate { Pick(null); });
			if (mAddAsIs)
				mButton.DropDownItems.Add(SharedStrings.AsIsCaption, null, delegate { Pick(MultiplePropertyValue.Shared); });
			if (mAddTransparent)
				mButton.DropDownItems.Add("Transparent", null, delegate { Pick("Transparent"); });
			foreach (System.Drawing.Color c in sColors)
			{
				// Each pass makes its own copy, so each menu handler captures its own color.
				System.Drawing.Color color = c;
				Bitmap swatch = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(swatch))
					g.Clear(color);
				// Standard colors store FormatColor's text, while More Colors stores
				// FormatHtmlColor's text.
				mButton.DropDownItems.Add(color.Name, swatch, delegate { Pick(Dialog.FormatColor(color)); });
			}
			mButton.DropDownItems.Add("More Colors...", null, delegate
			{
				using (ColorDialog dlg = new ColorDialog())
				{
					System.Drawing.Color current = Color;
					// The system dialog starts at the current color when there is one.
					if (!current.IsEmpty)
						dlg.Color = current;
					dlg.FullOpen = true;
					if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
						Pick(Dialog.FormatHtmlColor(dlg.Color));
				}
			});
		}
	}
}
