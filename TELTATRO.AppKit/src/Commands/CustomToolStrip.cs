using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>A tool strip whose command items update with the rest of the UI or on request.</summary>
	public class CustomToolStrip : ToolStrip
	{
		/// <summary>The look of the small strips at the top of a pane.</summary>
		public void SetupStandardToolstrip()
		{
			Dock = DockStyle.Top;
			GripStyle = ToolStripGripStyle.Hidden;
			AllowItemReorder = false;
			AllowMerge = false;
			Renderer = new CustomToolStripProfessionalRenderer { EnableRenderToolStripBorder = false };
		}

		/// <summary>For strips that build themselves in their constructor.</summary>
		protected static ToolStripSeparator AddSeparatorTo(ToolStrip strip)
		{
			return Command.AddSeparatorTo(strip);
		}

		/// <summary>Updates the state of the strip's command items now.</summary>
		public void UpdateUI()
		{
			CommandRouter.UpdateItems(Items);
		}
	}

	/// <summary>The menu item that Command.AddTo puts in menus and drop-downs.</summary>
	public class CustomToolStripMenuItem : ToolStripMenuItem
	{
		private static readonly Keys[] sTextKeys = { Keys.Delete, Keys.Control | Keys.A, Keys.Control | Keys.C, Keys.Control | Keys.V, Keys.Control | Keys.X, Keys.Control | Keys.Z, Keys.Control | Keys.Y };

		// A menu item updates when its menu opens, so before its shortcut works it updates first.
		// Editing keys stay with a text box that has the focus.
		protected override bool ProcessCmdKey(ref Message m, Keys keyData)
		{
			if (keyData == ShortcutKeys && keyData != Keys.None)
			{
				if (CommandRouter.GetFocusedControl() is TextBoxBase && Array.IndexOf(sTextKeys, keyData) >= 0)
					return false;
				CommandRouter router = CommandRouter.RouterOf(this);
				if (router != null)
					router.UpdateItem(false);
			}
			return base.ProcessCmdKey(ref m, keyData);
		}
	}

	/// <summary>
	/// A split button: the face runs the selected command, the arrow lists the commands; picking
	/// one from the list makes it the selected command.
	/// </summary>
	public class SelectCommandToolStripDropDownButton : ToolStripSplitButton
	{
		private Command mCommand;

		public Command Command
		{
			get { return mCommand; }
			set
			{
				if (mCommand == value)
					return;
				mCommand = value;
				if (value != null)
				{
					Image = value.Image;
					ToolTipText = value.ToolTipText;
					DisplayStyle = Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
					Text = TELTATRO.AppKit.Command.StripTitle(value.Caption ?? value.MenuTitle);
				}
			}
		}
	}

	/// <summary>A track bar on a tool strip.</summary>
	public class TrackBarToolStripHost : ToolStripControlHost
	{
		public TrackBarToolStripHost()
			: base(new TrackBar { AutoSize = false, Height = 22, TickStyle = TickStyle.None })
		{
		}

		public TrackBar TrackBar => (TrackBar)Control;

		public int Minimum
		{
			get { return TrackBar.Minimum; }
			set { TrackBar.Minimum = value; }
		}

		public int Maximum
		{
			get { return TrackBar.Maximum; }
			set { TrackBar.Maximum = value; }
		}

		public int SmallChange
		{
			get { return TrackBar.SmallChange; }
			set { TrackBar.SmallChange = value; }
		}

		public int Value
		{
			get { return TrackBar.Value; }
			set { TrackBar.Value = value; }
		}

		public event EventHandler ValueChanged
		{
			add { TrackBar.ValueChanged += value; }
			remove { TrackBar.ValueChanged -= value; }
		}
	}

	/// <summary>A number field on a tool strip.</summary>
	internal class NumericUpDownToolStripHost : ToolStripControlHost
	{
		public NumericUpDownToolStripHost()
			: base(new NumericUpDown { Minimum = 0, Maximum = int.MaxValue })
		{
		}

		public NumericUpDown NumericUpDown => (NumericUpDown)Control;
	}

	/// <summary>The tool-strip renderer with switches for the strip border, background and rounded edges.</summary>
	public class CustomToolStripProfessionalRenderer : ToolStripProfessionalRenderer
	{
		public bool EnableRenderToolStripBorder { get; set; } = true;
		public bool EnableRenderToolStripBackground { get; set; } = true;

		public bool EnableRoundBorder
		{
			get { return RoundedEdges; }
			set { RoundedEdges = value; }
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			if (EnableRenderToolStripBorder)
				base.OnRenderToolStripBorder(e);
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			if (EnableRenderToolStripBackground)
				base.OnRenderToolStripBackground(e);
			else
			{
				using (Brush brush = new SolidBrush(e.ToolStrip.BackColor))
					e.Graphics.FillRectangle(brush, e.AffectedBounds);
			}
		}
	}
}
