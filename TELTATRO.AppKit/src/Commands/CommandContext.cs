using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// One pass of a command through the responder chain. With InUpdate set, the handler only
	/// reports the state of the command (Enabled, Checked, Visible, Caption, Value, Items …);
	/// otherwise it runs the command and may report Aborted or Failed.
	/// </summary>
	public class CommandContext
	{
		public CommandContext(Command command, object sender, object argument, bool inUpdate)
		{
			Command = command;
			Sender = sender;
			SenderItem = sender as ToolStripItem;
			Argument = argument;
			InUpdate = inUpdate;
		}

		public Command Command { get; set; }
		public object Argument { get; set; }
		public bool InUpdate { get; set; }

		/// <summary>The item or control that started the command (a ToolStripItem for menus and strips).</summary>
		public object Sender { get; set; }
		public ToolStripItem SenderItem { get; set; }

		/// <summary>The responder whose OnCommand is running.</summary>
		public object Handler { get; set; }

		/// <summary>Set by code that calls a handler directly, not from a menu or strip.</summary>
		public bool NonUICall { get; set; }

		public bool Enabled { get; set; }
		public bool Checked { get; set; }
		public bool Visible { get; set; } = true;
		public bool Aborted { get; set; }
		public bool Failed { get; set; }

		// What the update asks the item to show; null leaves the command's own text and image.
		public string Caption { get; set; }
		public string RibbonCaption { get; set; }
		public string ToolTipText { get; set; }
		public Image Image { get; set; }

		/// <summary>The value a value item (combo box, text, track bar …) shows or was set to.</summary>
		public object Value { get; set; }

		/// <summary>Set in an update when a list item wants its entries; the handler then fills Items.</summary>
		public bool LoadNewItems { get; set; }
		public IEnumerable Items { get; set; }

		/// <summary>Name of the undo operation the command starts.</summary>
		public string OperationName => Command.OperationName;

		public ToolStripDropDown GetDropDown()
		{
			return Command.GetDropDown(SenderItem);
		}
	}
}
