using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.DataKit;

namespace TELTATRO.ControlsKit
{
	/// <summary>
	/// A list of font families, each drawn in its own font; its items are DialogItems valued by the
	/// family name, with "(default)", "(as is)" and the generic CSS families as included.
	/// </summary>
	public class FontFamilyListBox : ListBox
	{
		private static readonly string[] sGeneric = { "serif", "sans-serif", "monospace", "cursive", "fantasy" };

		public FontFamilyListBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 18;
			HotIndex = -1;
		}

		public bool AddAsIsItem { get; set; }

		public bool AddDefaultItem { get; set; }

		public bool AddGeneric { get; set; }

		/// <summary>The item under the mouse (drawn highlighted), or -1.</summary>
		public int HotIndex { get; set; }

		public StringFormat StringFormat { get; set; }

		/// <summary>The selected family (null for the default).</summary>
		public object Value
		{
			get
			{
				DialogItem item = SelectedItem as DialogItem;
				return item == null || item.Value as string == Dialog.DefaultValueString ? null : item.Value;
			}
			set
			{
				for (int n = 0; n < Items.Count; n++)
				{
					DialogItem item = Items[n] as DialogItem;
					if (item != null && (Equals(item.Value, value) || (value == null && item.Value as string == Dialog.DefaultValueString)))
					{
						SelectedIndex = n;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		/// <summary>Fills the list with the fonts installed on the system.</summary>
		public void LoadWithInstalledFonts()
		{
			BeginUpdate();
			Items.Clear();
			if (AddDefaultItem)
				Items.Add(new DialogItem(Dialog.DefaultValueString, SharedStrings.DefaultValue));
			if (AddAsIsItem)
				Items.Add(new DialogItem(MultiplePropertyValue.Shared, SharedStrings.AsIsCaption));
			if (AddGeneric)
				foreach (string g in sGeneric)
					Items.Add(new DialogItem(g));
			using (InstalledFontCollection fonts = new InstalledFontCollection())
				foreach (FontFamily family in fonts.Families)
					Items.Add(new DialogItem(family.Name));
			EndUpdate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			int hot = IndexFromPoint(e.Location);
			if (hot != HotIndex)
			{
				HotIndex = hot;
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index < 0 || e.Index >= Items.Count)
				return;
			DialogItem item = Items[e.Index] as DialogItem;
			string name = item != null ? TELTATRO.CoreKit.Value.GetStringValue(item.Value, null) : null;
			Font font = Font;
			Font own = null;
			try
			{
				if (name != null && name != Dialog.DefaultValueString && Array.IndexOf(sGeneric, name) < 0)
					font = own = new Font(name, Font.Size);
			}
			catch (ArgumentException)
			{
				font = Font;
			}
			Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : e.Index == HotIndex ? SystemColors.HotTrack : ForeColor;
			using (Brush brush = new SolidBrush(color))
				e.Graphics.DrawString(Items[e.Index].ToString(), font, brush, e.Bounds, StringFormat ?? System.Drawing.StringFormat.GenericDefault);
			if (own != null)
				own.Dispose();
			e.DrawFocusRectangle();
		}
	}

	/// <summary>An image of an ImageListBox (its Tag may hold the image's url).</summary>
	public class ImageListBoxItem
	{
		public ImageListBoxItem(Image image)
		{
			Image = image;
		}

		public Image Image { get; set; }

		public override string ToString()
		{
			return Image != null && Image.Tag != null ? Image.Tag.ToString() : "";
		}
	}

	/// <summary>A list of images (ImageListBoxItems) drawn ImageHeight high.</summary>
	public class ImageListBox : ListBox
	{
		public ImageListBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			ImageHeight = 48;
			HotIndex = -1;
		}

		public bool AddAsIsItem { get; set; }

		public bool AddDefaultItem { get; set; }

		public int HotIndex { get; set; }

		public StringFormat StringFormat { get; set; }

		public int ImageHeight
		{
			get { return ItemHeight - 4; }
			set { ItemHeight = Math.Min(255, value + 4); }
		}

		public Image SelectedImage
		{
			get
			{
				ImageListBoxItem item = SelectedItem as ImageListBoxItem;
				return item == null ? null : item.Image;
			}
			set
			{
				for (int n = 0; n < Items.Count; n++)
				{
					ImageListBoxItem item = Items[n] as ImageListBoxItem;
					if (item != null && item.Image == value)
					{
						SelectedIndex = n;
						return;
					}
				}
				SelectedIndex = -1;
			}
		}

		/// <summary>The selected image.</summary>
		public object Value
		{
			get { return SelectedImage; }
			set { SelectedImage = value as Image; }
		}

		/// <summary>Removes the selected image and selects the one now in its place.</summary>
		public void RemoveSelected()
		{
			int n = SelectedIndex;
			if (n < 0)
				return;
			Items.RemoveAt(n);
			SelectedIndex = Math.Min(n, Items.Count - 1);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0 && e.Index < Items.Count)
			{
				ImageListBoxItem item = Items[e.Index] as ImageListBoxItem;
				if (item != null && item.Image != null)
				{
					Rectangle r = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Width - 4, e.Bounds.Height - 4);
					float scale = Math.Min((float)r.Width / item.Image.Width, (float)r.Height / item.Image.Height);
					scale = Math.Min(scale, 1);
					int w = (int)(item.Image.Width * scale), h = (int)(item.Image.Height * scale);
					e.Graphics.DrawImage(item.Image, r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
				}
			}
			e.DrawFocusRectangle();
		}
	}

	/// <summary>
	/// A rich text editor: its value is the RTF; FontChanged tells when the selection's font or
	/// color changed; keys reach ProcessCmdKeyInRtfControl first.
	/// </summary>
	public class RichTextControl : UserControl, IValueControl
	{
		private RtfBox mBox;

		/// <summary>Above zero while the owner changes the text from code: no change events then.</summary>
		public int DisableUpdateUI;
		private Font mLastFont;
		private Color mLastColor;

		public event ValueEventHandler ValueChanged;

		/// <summary>Raised when the user changes the font or color of the selection.</summary>
		public new event ValueEventHandler FontChanged;

		public RichTextControl()
		{
			mBox = new RtfBox(this);
			mBox.Dock = DockStyle.Fill;
			Controls.Add(mBox);
			mBox.TextChanged += delegate
			{
				if (DisableUpdateUI == 0 && ValueChanged != null)
					ValueChanged(this, EventArgs.Empty);
			};
			mBox.SelectionChanged += delegate { CheckFont(); };
		}

		public RichTextBox RichTextBox
		{
			get { return mBox; }
		}

		/// <summary>Whether text variables (%name%) may be inserted.</summary>
		public bool SupportVariables { get; set; }

		public object Value
		{
			get { return mBox.Rtf; }
			set
			{
				string s = value as string;
				if (s != null && s.StartsWith("{\\rtf"))
					mBox.Rtf = s;
				else
					mBox.Text = TELTATRO.CoreKit.Value.GetStringValue(value, "");
				mLastFont = mBox.SelectionFont;
				mLastColor = mBox.SelectionColor;
			}
		}

		/// <summary>Font and color changes made through the box's own commands show here.</summary>
		internal void CheckFont()
		{
			Font f = mBox.SelectionFont;
			Color c = mBox.SelectionColor;
			bool changed = !Equals(f, mLastFont) || c != mLastColor;
			mLastFont = f;
			mLastColor = c;
			if (changed && DisableUpdateUI == 0 && mBox.Focused && FontChanged != null)
				FontChanged(this, EventArgs.Empty);
		}

		/// <summary>The keys the rich text box gets, before it handles them.</summary>
		public virtual bool ProcessCmdKeyInRtfControl(ref Message msg, Keys keyData)
		{
			return false;
		}

		private class RtfBox : CustomRichTextBox
		{
			private RichTextControl mOwner;

			public RtfBox(RichTextControl owner)
			{
				mOwner = owner;
			}

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				if (mOwner.ProcessCmdKeyInRtfControl(ref msg, keyData))
					return true;
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}
	}
}

namespace TELTATRO.ControlsKit.Controls
{
	public delegate void ButtonWithContextMenuEventHandler(object sender, ButtonWithContextMenuEventArgs e);

	/// <summary>What a ButtonWithContextMenu was clicked for: a menu item's value, or null for the button.</summary>
	public class ButtonWithContextMenuEventArgs : EventArgs
	{
		public ButtonWithContextMenuEventArgs(object itemValue)
		{
			ItemValue = itemValue;
		}

		public object ItemValue { get; private set; }
	}

	/// <summary>
	/// A button with a menu of alternatives: once items are added, its right edge opens the menu;
	/// Click tells which item (or the button itself) was chosen.
	/// </summary>
	public class ButtonWithContextMenu : Button
	{
		private ContextMenuStrip mMenu = new ContextMenuStrip();
		private const int ArrowWidth = 16;

		public new event ButtonWithContextMenuEventHandler Click;

		public void AddMenuItem(string text, object value, Image image)
		{
			mMenu.Items.Add(text, image, delegate { RaiseClick(value); });
			Invalidate();
		}

		private void RaiseClick(object value)
		{
			if (Click != null)
				Click(this, new ButtonWithContextMenuEventArgs(value));
		}

		protected override void OnClick(EventArgs e)
		{
			Point p = PointToClient(MousePosition);
			if (mMenu.Items.Count > 0 && p.X >= Width - ArrowWidth)
				mMenu.Show(this, new Point(0, Height));
			else
				RaiseClick(null);
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			base.OnPaint(pevent);
			if (mMenu.Items.Count == 0)
				return;
			int x = Width - ArrowWidth, y = Height / 2 - 2;
			pevent.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 5);
			pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new Point[] { new Point(x + 4, y), new Point(x + 11, y), new Point(x + 7, y + 4) });
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				mMenu.Dispose();
			base.Dispose(disposing);
		}
	}
}
