using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// Routes commands through the responder chain. An instance binds one item (menu item,
	/// tool-strip item) to its command and first responder: it runs the command when the item is
	/// used and shows the state the chain reports (enabled, checked, visible, caption, image,
	/// value). Menu items update when their drop-down opens, tool-strip items a few times a second.
	/// The statics route commands that code invokes and find the responder, editor or dialog of a
	/// control.
	/// </summary>
	public class CommandRouter
	{
		private static readonly List<CommandRouter> sStripRouters = new List<CommandRouter>();
		private static readonly ConditionalWeakTable<ToolStripItem, CommandRouter> sItemRouters = new ConditionalWeakTable<ToolStripItem, CommandRouter>();
		private static readonly ConditionalWeakTable<ToolStripDropDown, object> sWatchedDropDowns = new ConditionalWeakTable<ToolStripDropDown, object>();
		private static Timer sTimer;
		private static bool sInUpdateAll;
		private static Control sLastFocus;
		private static Control sSavedFocus;

		private Image mImage;
		private Image mCheckedImage;
		private bool mCheckedImageLoaded;
		private bool mInApply;
		private bool mItemsLoaded;
		private readonly List<ToolStripItem> mEntries = new List<ToolStripItem>();

		internal CommandRouter(Command command, IResponder firstResponder, ToolStripItem item)
		{
			Command = command;
			FirstResponder = firstResponder;
			Item = item;
			if (item != null)
				mImage = command.Image;
		}

		public Command Command { get; private set; }

		/// <summary>The responder the item was added for; routing starts at its first responder.</summary>
		public IResponder FirstResponder { get; private set; }

		public ToolStripItem Item { get; private set; }

		/// <summary>Free for the handlers, e.g. to mark a submenu as filled.</summary>
		public object Tag { get; set; }

		internal Image Image => mImage;

		/// <summary>True during the update that follows a change of focus.</summary>
		public static bool InChangedFocusUpdate { get; private set; }

		#region Routing

		/// <summary>
		/// Offers the command to the responders from start.GetFirstResponder() on, along
		/// GetNextResponder(), until one handles it.
		/// </summary>
		public static bool Route(IResponder start, CommandContext cc)
		{
			if (start == null)
				return false;
			HashSet<IResponder> seen = new HashSet<IResponder>();
			try
			{
				if (Walk(start.GetFirstResponder() ?? start, cc, seen))
					return true;
				// A first responder whose chain does not lead back to start (not yet parented, say).
				return !seen.Contains(start) && Walk(start, cc, seen);
			}
			catch (Exception e) when (!cc.InUpdate)
			{
				// What a handler throws (the code's own messages, say) is told to the user here, once,
				// and the command has failed.
				Editor editor = FindEditor(cc.Handler);
				if (editor != null)
					editor.ExecContext.LastException = e;
				(editor != null ? editor.UA : new UserAssistent()).ReportException(e.Message);
				cc.Failed = true;
				return true;
			}
		}

		private static bool Walk(IResponder responder, CommandContext cc, HashSet<IResponder> seen)
		{
			for (; responder != null && seen.Add(responder); responder = responder.GetNextResponder())
			{
				cc.Handler = responder;
				if (responder.OnCommand(cc))
					return true;
			}
			return false;
		}

		/// <summary>Runs the command from target's responder; true when it ran and was not aborted or failed.</summary>
		public static bool TryInvoke(object target, object sender, Command command)
		{
			bool handled;
			return TryInvoke(target, sender, command, command.DefaultArgument, out handled);
		}

		public static bool TryInvoke(object target, object sender, Command command, object argument, out bool handled)
		{
			IResponder responder = ResponderOf(target);
			CommandContext update = new CommandContext(command, sender, argument, true);
			Route(responder, update);
			CommandContext cc = new CommandContext(command, sender, argument, false) { Checked = update.Checked };
			handled = Route(responder, cc);
			if (handled)
				UpdateSoon();
			return handled && !cc.Aborted && !cc.Failed;
		}

		/// <summary>As above, for callers (dialog pages) that pass in the handled flag.</summary>
		public static bool TryInvoke(Control target, object sender, Command command, object argument, ref bool handled)
		{
			bool wasHandled;
			bool result = TryInvoke((object)target, sender, command, argument, out wasHandled);
			handled = wasHandled;
			return result;
		}

		private static IResponder ResponderOf(object target)
		{
			IResponder responder = target as IResponder;
			if (responder == null && target is Control)
				responder = FindResponder((Control)target);
			if (responder == null)
				responder = FindEditor(target);
			return responder;
		}

		#endregion

		#region Finding

		/// <summary>The control or its nearest parent that is a responder.</summary>
		public static IResponder FindResponder(Control control)
		{
			for (; control != null; control = control.Parent)
			{
				if (control is IResponder)
					return (IResponder)control;
			}
			return null;
		}

		/// <summary>
		/// The editor a control, dialog (through its caller), controller or responder belongs to.
		/// </summary>
		public static Editor FindEditor(object o)
		{
			for (int steps = 0; o != null && steps < 200; steps++)
			{
				if (o is Editor)
					return (Editor)o;
				if (o is ResponderController)
					return ((ResponderController)o).Editor;
				if (o is Dialog && ((Dialog)o).TopCaller != null)
					o = ((Dialog)o).TopCaller;
				else if (o is Form && ((Form)o).Parent == null)
					o = ((Form)o).Owner;
				else if (o is Control)
					o = ((Control)o).Parent;
				else if (o is IResponder)
					o = ((IResponder)o).GetNextResponder();
				else
					return null;
			}
			return null;
		}

		/// <summary>The nearest dialog page the control sits on, or null.</summary>
		public static Dialog FindDialog(Control control)
		{
			for (Control c = control; c != null; c = c.Parent)
			{
				if (c is Dialog)
					return (Dialog)c;
			}
			return null;
		}

		/// <summary>The control that has the keyboard focus in the active window.</summary>
		public static Control GetFocusedControl()
		{
			Form form = Form.ActiveForm;
			if (form != null && form.ActiveMdiChild != null)
				form = form.ActiveMdiChild;
			Control control = form;
			while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
				control = ((ContainerControl)control).ActiveControl;
			return control;
		}

		public static void SaveFocus()
		{
			sSavedFocus = GetFocusedControl();
		}

		public static void RestoreFocus()
		{
			if (sSavedFocus != null && !sSavedFocus.IsDisposed && sSavedFocus.CanFocus)
				sSavedFocus.Focus();
		}

		#endregion

		#region Items

		internal static CommandRouter RouterOf(ToolStripItem item)
		{
			CommandRouter router;
			return item != null && sItemRouters.TryGetValue(item, out router) ? router : null;
		}

		/// <summary>Hooks the item's events and schedules its updates; called once the item is in place.</summary>
		internal void Attach()
		{
			sItemRouters.Remove(Item);
			sItemRouters.Add(Item, this);
			// Items of a menu or drop-down update as it opens, the others on the timer.
			ToolStrip owner = Item.Owner;
			if (owner is ToolStripDropDown)
				WatchDropDown((ToolStripDropDown)owner);
			else
			{
				lock (sStripRouters)
					sStripRouters.Add(this);
				StartTimer();
			}

			if (Item is SelectCommandToolStripDropDownButton)
			{
				SelectCommandToolStripDropDownButton button = (SelectCommandToolStripDropDownButton)Item;
				button.ButtonClick += delegate
				{
					Command face = button.Command ?? Command;
					Run(face, face.DefaultArgument, false);
				};
				button.DropDownItemClicked += (s, e) => { if (e.ClickedItem.Tag is Command) button.Command = (Command)e.ClickedItem.Tag; };
			}
			else if (Item is ToolStripComboBox)
			{
				ToolStripComboBox combo = (ToolStripComboBox)Item;
				combo.DropDownStyle = Command.PrimaryControlType == CommandControlType.StringValue ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
				combo.DropDown += delegate { UpdateItem(true); };
				combo.SelectedIndexChanged += delegate
				{
					if (!mInApply && combo.SelectedItem != null)
						Run(Command, ValueOf(combo.SelectedItem), true);
				};
				combo.KeyDown += (s, e) =>
				{
					if (e.KeyCode == Keys.Enter && combo.DropDownStyle == ComboBoxStyle.DropDown)
					{
						e.Handled = true;
						Run(Command, combo.Text, true);
					}
				};
			}
			else if (Item is TrackBarToolStripHost)
			{
				TrackBarToolStripHost trackBar = (TrackBarToolStripHost)Item;
				trackBar.ValueChanged += delegate { if (!mInApply) Run(Command, trackBar.Value, true); };
			}
			else if (Item is NumericUpDownToolStripHost)
			{
				NumericUpDownToolStripHost upDown = (NumericUpDownToolStripHost)Item;
				upDown.NumericUpDown.ValueChanged += delegate { if (!mInApply) Run(Command, (int)upDown.NumericUpDown.Value, true); };
			}
			else if (!(Item is ToolStripLabel))
			{
				Item.Click += delegate
				{
					// An item with a submenu or a plain drop-down button only opens its list.
					ToolStripDropDownItem dropDownItem = Item as ToolStripDropDownItem;
					if (dropDownItem != null && (dropDownItem.HasDropDownItems || Item is ToolStripDropDownButton))
						return;
					Run(Command, Command.DefaultArgument, false);
				};
			}
		}

		private static object ValueOf(object listItem)
		{
			DialogItem dialogItem = listItem as DialogItem;
			return dialogItem != null ? dialogItem.Value : listItem;
		}

		private void Run(Command command, object argument, bool isValue)
		{
			if (FirstResponder == null)
				return;
			CommandContext update = new CommandContext(command, Item, argument, true);
			if (!Route(FirstResponder, update) || !update.Enabled)
				return;
			// A toggle's handler reads Checked to know which way to switch.
			CommandContext cc = new CommandContext(command, Item, argument, false) { Checked = update.Checked };
			if (isValue)
				cc.Value = argument;
			Route(FirstResponder, cc);
			UpdateSoon();
		}

		/// <summary>Asks the chain for the item's state and shows it.</summary>
		public void UpdateItem(bool loadNewItems)
		{
			if (FirstResponder == null || Item == null || Item.IsDisposed)
				return;
			CommandContext cc = new CommandContext(Command, Item, Command.DefaultArgument, true);
			// A combo box asks for its entries the first time and each time it drops down, a menu
			// item each time its menu opens.
			cc.LoadNewItems = loadNewItems || (Item is ToolStripComboBox && !mItemsLoaded) || IsListingMenuItem;
			bool handled;
			try
			{
				handled = Route(FirstResponder, cc);
				// A pick list whose value is not among its entries (a file opened since) asks for them again.
				ToolStripComboBox combo = Item as ToolStripComboBox;
				if (combo != null && handled && !cc.LoadNewItems && cc.Value != null && combo.DropDownStyle == ComboBoxStyle.DropDownList && IndexOfValue(combo, cc.Value) < 0)
				{
					cc = new CommandContext(Command, Item, Command.DefaultArgument, true);
					cc.LoadNewItems = true;
					handled = Route(FirstResponder, cc);
				}
			}
			catch (Exception)
			{
				// A handler that fails while asked for its state leaves the item disabled.
				handled = false;
			}
			mInApply = true;
			try
			{
				Apply(cc, handled);
			}
			finally
			{
				mInApply = false;
			}
		}

		private void Apply(CommandContext cc, bool handled)
		{
			ToolStripItem item = Item;
			ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
			SelectCommandToolStripDropDownButton select = item as SelectCommandToolStripDropDownButton;
			if (select != null && cc.Value is Command)
				select.Command = (Command)cc.Value;
			if (select != null && select.Command != null && !handled)
			{
				// The button face runs its chosen command, so it shows that command's state.
				CommandContext face = new CommandContext(select.Command, item, select.Command.DefaultArgument, true);
				handled = Route(FirstResponder, face);
				cc.Enabled = face.Enabled;
				cc.Checked = face.Checked;
			}

			// A command nobody handles is disabled, except an item that holds a submenu.
			bool enabled = handled ? cc.Enabled : dropDownItem != null && dropDownItem.HasDropDownItems;
			bool isChecked = handled && cc.Checked;
			if (item.Enabled != enabled)
				item.Enabled = enabled;
			if (item.Available != cc.Visible)
				item.Available = cc.Visible;

			string title = cc.Caption ?? Command.Caption ?? (isChecked ? Command.CheckedMenuTitle : Command.MenuTitle);
			string toolTip = cc.ToolTipText ?? (isChecked ? Command.CheckedToolTipText : Command.ToolTipText);
			if (item is ToolStripMenuItem)
			{
				((ToolStripMenuItem)item).Checked = isChecked && Command.HighlightCheckedState;
				SetText(item, title);
			}
			else if (item is ToolStripButton)
			{
				((ToolStripButton)item).Checked = isChecked && Command.HighlightCheckedState;
				SetText(item, Command.StripTitle(title));
			}
			else if (item is ToolStripLabel || dropDownItem != null)
				SetText(item, dropDownItem != null ? Command.StripTitle(title) : title);
			if (select == null && item.ToolTipText != toolTip)
				item.ToolTipText = toolTip;

			if (select == null && !(item is ToolStripControlHost))
			{
				// An image the handler supplies (a preview, say) stays until it supplies another.
				if (cc.Image != null)
					mImage = cc.Image;
				Image image = isChecked && cc.Image == null ? CheckedImage ?? mImage : mImage;
				if (item.Image != image)
					item.Image = image;
			}

			ApplyValue(cc);
		}

		private Image CheckedImage
		{
			get
			{
				if (!mCheckedImageLoaded)
				{
					mCheckedImage = Command.CheckedImage;
					mCheckedImageLoaded = true;
				}
				return mCheckedImage;
			}
		}

		private static void SetText(ToolStripItem item, string text)
		{
			if (item.Text != text)
				item.Text = text;
		}

		// A leaf menu item in a menu can stand for a list (recent files, say).
		private bool IsListingMenuItem => Item is CustomToolStripMenuItem && Item.Owner is ToolStripDropDown && !((ToolStripMenuItem)Item).HasDropDownItems;

		private void ApplyValue(CommandContext cc)
		{
			if (IsListingMenuItem && (cc.Items != null || mEntries.Count > 0))
				ApplyEntries(cc);
			else if (Item is ToolStripComboBox)
			{
				ToolStripComboBox combo = (ToolStripComboBox)Item;
				if (cc.Items != null)
				{
					mItemsLoaded = true;
					combo.Items.Clear();
					foreach (object o in cc.Items)
						combo.Items.Add(o);
				}
				if (cc.Value != null && !combo.Focused && !combo.DroppedDown)
				{
					int index = IndexOfValue(combo, cc.Value);
					if (index >= 0)
						combo.SelectedIndex = index;
					else if (combo.DropDownStyle == ComboBoxStyle.DropDown)
						combo.Text = cc.Value.ToString();
				}
			}
			else if (Item is TrackBarToolStripHost && cc.Value is int)
			{
				TrackBarToolStripHost trackBar = (TrackBarToolStripHost)Item;
				trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, (int)cc.Value));
			}
			else if (Item is NumericUpDownToolStripHost && cc.Value != null)
			{
				NumericUpDown upDown = ((NumericUpDownToolStripHost)Item).NumericUpDown;
				decimal value;
				if (decimal.TryParse(cc.Value.ToString(), out value))
					upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
			}
		}

		private static int IndexOfValue(ToolStripComboBox combo, object value)
		{
			for (int i = 0; i < combo.Items.Count; i++)
			{
				object o = combo.Items[i];
				if (Equals(o, value) || Equals(ValueOf(o), value) || o.ToString() == value.ToString())
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Shows the entries the handler listed in place of the menu item, each running the
		/// command with its value; the entry equal to cc.Value is checked.
		/// </summary>
		private void ApplyEntries(CommandContext cc)
		{
			ToolStripItemCollection items = Item.Owner.Items;
			foreach (ToolStripItem entry in mEntries)
			{
				items.Remove(entry);
				entry.Dispose();
			}
			mEntries.Clear();
			if (cc.Items == null)
				return;
			int index = items.IndexOf(Item);
			foreach (object o in cc.Items)
			{
				object value = ValueOf(o);
				CustomToolStripMenuItem entry = new CustomToolStripMenuItem();
				entry.Text = o.ToString();
				entry.Enabled = Item.Enabled;
				entry.Checked = cc.Value != null && Equals(value, cc.Value);
				entry.Click += delegate { Run(Command, value, true); };
				items.Insert(++index, entry);
				mEntries.Add(entry);
			}
			Item.Available = false;
		}

		#endregion

		#region Updates

		/// <summary>Updates the items of a menu or drop-down each time it opens.</summary>
		internal static void WatchDropDown(ToolStripDropDown dropDown)
		{
			object marker;
			if (sWatchedDropDowns.TryGetValue(dropDown, out marker))
				return;
			sWatchedDropDowns.Add(dropDown, dropDown);
			dropDown.Opening += delegate { UpdateItems(dropDown.Items); };
		}

		internal static void UpdateItems(ToolStripItemCollection items)
		{
			// A copy: updates may add entries to the list.
			ToolStripItem[] copy = new ToolStripItem[items.Count];
			items.CopyTo(copy, 0);
			foreach (ToolStripItem item in copy)
			{
				CommandRouter router = RouterOf(item);
				if (router != null)
					router.UpdateItem(false);
			}
		}

		private static void StartTimer()
		{
			if (sTimer != null)
				return;
			sTimer = new Timer();
			sTimer.Interval = 250;
			sTimer.Tick += delegate { UpdateAll(); };
			sTimer.Start();
		}

		private static void UpdateSoon()
		{
			if (sTimer != null)
			{
				sTimer.Stop();
				sTimer.Interval = 50;
				sTimer.Start();
			}
		}

		/// <summary>
		/// Updates the items of the given tool strip now; for any other source, the items of all
		/// visible tool strips and menu bars.
		/// </summary>
		public static void UpdateUI(object source)
		{
			if (source is ToolStrip)
				UpdateItems(((ToolStrip)source).Items);
			else
				UpdateStripItems();
		}

		private static void UpdateStripItems()
		{
			CommandRouter[] routers;
			lock (sStripRouters)
			{
				sStripRouters.RemoveAll(r => r.Item.IsDisposed);
				routers = sStripRouters.ToArray();
			}
			foreach (CommandRouter router in routers)
			{
				if (router.Item.Owner != null && router.Item.Owner.Visible)
					router.UpdateItem(false);
			}
		}

		// The timer's pass: the strip items, then a refresh of the visible views that ask for one.
		private static void UpdateAll()
		{
			if (sInUpdateAll)
				return;
			sInUpdateAll = true;
			if (sTimer != null)
				sTimer.Interval = 250;
			Control focus = GetFocusedControl();
			InChangedFocusUpdate = focus != sLastFocus;
			sLastFocus = focus;
			try
			{
				UpdateStripItems();
				List<Form> forms = new List<Form>();
				foreach (Form form in System.Windows.Forms.Application.OpenForms)
					forms.Add(form);
				foreach (Form form in forms)
				{
					if (form.Visible)
						PollConsumers(form);
				}
			}
			finally
			{
				InChangedFocusUpdate = false;
				sInUpdateAll = false;
			}
		}

		private static void PollConsumers(Control control)
		{
			if (control is IUIUpdateConsumer)
			{
				try
				{
					((IUIUpdateConsumer)control).InitiateUpdate();
				}
				catch (Exception e)
				{
					// Polled a few times a second: one failing view must not stop the others.
					Trace.WriteLine(e);
				}
			}
			Control[] children = new Control[control.Controls.Count];
			control.Controls.CopyTo(children, 0);
			foreach (Control child in children)
			{
				if (child.Visible)
					PollConsumers(child);
			}
		}

		#endregion
	}
}
