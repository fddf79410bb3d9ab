using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.DataKit;

namespace TELTATRO.AppKit
{
	/// <summary>Flags a page sets on a control with SetControlProperty.</summary>
	public enum ControlProperties
	{
		/// <summary>Saved into the bag on accept even when the user did not change it.</summary>
		alwaysSync,
		/// <summary>An empty text stands for no value (null).</summary>
		emptyStringIsNull,
		/// <summary>The value is kept in the dialog's registry and shown again next time.</summary>
		savevalue,
		/// <summary>A combo box remembers the texts entered in it (ten, newest first).</summary>
		saveitems,
	}

	public partial class Dialog
	{
		// What changed a control: a click, a value, a list selection, a text, the end of a text edit.
		private enum Change { Click, Value, Selection, Text, TextEnded }

		// The values the controls showed when they were loaded: a control whose value differs was changed.
		private Dictionary<Control, object> mLoaded = new Dictionary<Control, object>();
		// The controls the user changed since then (a list whose items changed, not its value).
		private HashSet<Control> mTouched = new HashSet<Control>();
		private Dictionary<Control, Dictionary<string, object>> mControlProperties = new Dictionary<Control, Dictionary<string, object>>();

		/// <summary>The value a default list entry stands for: the property is removed.</summary>
		public const string DefaultValueString = "$default$";

		#region Controls and their events

		/// <summary>The controls of this dialog, containers searched, other pages and value controls not.</summary>
		protected IEnumerable<Control> AllControls()
		{
			Stack<Control> stack = new Stack<Control>();
			stack.Push(this);
			while (stack.Count > 0)
			{
				Control parent = stack.Pop();
				for (int n = parent.Controls.Count - 1; n >= 0; n--)
				{
					Control c = parent.Controls[n];
					if (c is Dialog)
						continue;
					yield return c;
					if (IsContainer(c))
						stack.Push(c);
				}
			}
		}

		private static bool IsContainer(Control c)
		{
			return !(c is IValueControl) && (c is Panel || c is GroupBox || c is TabControl || c is SplitContainer
				|| (c.GetType() == typeof(UserControl)));
		}

		private void HookControls(Control root)
		{
			foreach (Control c in AllControls())
				Hook(c);
			// Tags such as "props:saveitems;validate=integer" or "autosync:sync_attribute_X".
			foreach (Control c in AllControls())
			{
				string tag = c.Tag as string;
				if (tag == null)
					continue;
				if (tag.StartsWith("props:"))
				{
					foreach (string item in tag.Substring(6).Split(';'))
					{
						int eq = item.IndexOf('=');
						if (eq < 0)
							SetControlProperty(c, item.Trim(), true);
						else
							SetControlProperty(c, item.Substring(0, eq).Trim(), item.Substring(eq + 1).Trim());
					}
				}
				else if (tag.StartsWith("autosync:"))
				{
					Control target = FindControl(tag.Substring(9));
					if (target != null)
					{
						SetControlProperty(c, "autosync", target);
						SetControlProperty(target, "autosync", c);
					}
				}
			}
		}

		private void Hook(Control c)
		{
			if (c is IValueControl)
				((IValueControl)c).ValueChanged += delegate { ControlChanged(c, Change.Value); };
			else if (c is CheckBox)
			{
				((CheckBox)c).CheckedChanged += delegate { ControlChanged(c, Change.Value); };
				c.Click += delegate { ControlChanged(c, Change.Click); };
			}
			else if (c is RadioButton)
			{
				((RadioButton)c).CheckedChanged += delegate { if (((RadioButton)c).Checked) ControlChanged(c, Change.Value); };
				c.Click += delegate { ControlChanged(c, Change.Click); };
			}
			else if (c is ButtonBase || c is PictureBox)
				c.Click += delegate { ControlChanged(c, Change.Click); };
			else if (c is LinkLabel)
				((LinkLabel)c).LinkClicked += delegate { ControlChanged(c, Change.Click); };
			else if (c is ComboBox)
			{
				ComboBox box = (ComboBox)c;
				box.SelectedIndexChanged += delegate { ControlChanged(c, Change.Selection); };
				box.TextChanged += delegate { if (box.DropDownStyle != ComboBoxStyle.DropDownList && box.SelectedIndex < 0) ControlChanged(c, Change.Text); };
				box.Leave += delegate { ControlChanged(c, Change.TextEnded); };
			}
			else if (c is ListBox)
				((ListBox)c).SelectedIndexChanged += delegate { ControlChanged(c, Change.Selection); };
			else if (c is DataGridView)
			{
				DataGridView grid = (DataGridView)c;
				grid.SelectionChanged += delegate { ControlChanged(c, Change.Selection); };
				grid.CellValueChanged += delegate { ControlChanged(c, Change.Value); };
			}
			else if (c is NumericUpDown)
			{
				((NumericUpDown)c).ValueChanged += delegate { ControlChanged(c, Change.Value); };
				c.TextChanged += delegate { ControlChanged(c, Change.Text); };
			}
			else if (c is TrackBar)
				((TrackBar)c).ValueChanged += delegate { ControlChanged(c, Change.Value); };
			else if (c is DateTimePicker)
				((DateTimePicker)c).ValueChanged += delegate { ControlChanged(c, Change.Value); };
			else if (c is TextBoxBase)
			{
				c.TextChanged += delegate { ControlChanged(c, Change.Text); };
				c.Leave += delegate { ControlChanged(c, Change.TextEnded); };
			}
			else if (c is TabControl)
				((TabControl)c).SelectedIndexChanged += delegate { ControlChanged(c, Change.Selection); };
		}

		// What the page's handlers throw (a device's failure, say) is told to the user here, once.
		private void ControlChanged(Control c, Change change)
		{
			try
			{
				ApplyControlChange(c, change);
			}
			catch (Exception e)
			{
				ExecContext.LastException = e;
				UA.ReportException(e.Message);
			}
		}

		// A user change: marks the control, mirrors its autosync partner, runs the page's event,
		// applies it at once in a live (editor) dialog, then updates the UI.
		private void ApplyControlChange(Control c, Change change)
		{
			if (!mHasInit || mInSetControl > 0 || RootDialog.mInSetControl > 0 || mDisposing || RootDialog.mDisposing)
				return;
			if (c is CustomDataGridView && ((CustomDataGridView)c).InLoad)
				return;
			if (change == Change.Click)
			{
				OnControlClicked(c);
				return;
			}
			if (change != Change.TextEnded)
				mTouched.Add(c);
			Control partner = GetControlProperty(c, "autosync") as Control;
			if (partner != null && change != Change.TextEnded)
			{
				SetControl(partner, GetControl(c));
			}
			RootDialog.InValueChanged++;
			try
			{
				switch (change)
				{
				case Change.Value:
					OnValueChanged(c);
					if (c is NumericUpDown)
						OnControlClicked(c);
					break;
				case Change.Selection:
					OnSelectedIndexChanged(c);
					break;
				case Change.Text:
					OnTextChanged(c);
					break;
				case Change.TextEnded:
					OnTextEditingEnded(c);
					break;
				}
			}
			finally
			{
				RootDialog.InValueChanged--;
			}
			if (c.Name.StartsWith("registry_") && change != Change.TextEnded)
				Registry.Set(c.Name.Substring(9), GetControlString(c));
			// In an editor every change is applied at once (a text when its editing ends).
			if (RootDialog.LiveApply && !(change == Change.Text && c is TextBoxBase))
				RunOperation();
			RootDialog.UpdateUITree(c);
		}

		/// <summary>A value control (CustomControlBase) tells its page that the user changed it.</summary>
		internal void NotifyValueChanged(Control c)
		{
			ControlChanged(c, Change.Value);
		}

		/// <summary>Remembers what every control shows now, as the unchanged state.</summary>
		internal void Snapshot()
		{
			mLoaded.Clear();
			mTouched.Clear();
			foreach (Control c in AllControls())
				Snapshot(c);
		}

		private void Snapshot(Control c)
		{
			if (!(c is ButtonBase) || c is CheckBox || c is RadioButton)
				mLoaded[c] = GetControl(c);
		}

		/// <summary>True when the user changed the control, or its value differs from the one it was loaded with.</summary>
		public bool IsModified(Control c)
		{
			if (mTouched.Contains(c))
				return true;
			object loaded;
			if (!mLoaded.TryGetValue(c, out loaded))
				return false;
			return !SameValue(loaded, GetControl(c));
		}

		/// <summary>Above zero while a page handles a user's change (OnValueChanged, OnSelectedIndexChanged …).</summary>
		public int InValueChanged { get; set; }

		/// <summary>Set by an editor that shows the dialog as its body: every change applies at once.</summary>
		internal bool LiveApply { get; set; }

		protected virtual void OnValueChanged(Control c)
		{
		}

		protected virtual void OnSelectedIndexChanged(Control c)
		{
		}

		protected virtual void OnTextChanged(Control c)
		{
		}

		protected virtual void OnTextEditingEnded(Control c)
		{
		}

		private Control FindControl(string name)
		{
			foreach (Control c in AllControls())
				if (c.Name == name)
					return c;
			return null;
		}

		/// <summary>Puts the replacement where the control was (same place, size, name and tab order).</summary>
		public void ReplaceControl(Control old, Control replacement)
		{
			Control parent = old.Parent;
			int index = parent.Controls.GetChildIndex(old);
			replacement.Bounds = old.Bounds;
			replacement.Anchor = old.Anchor;
			replacement.Dock = old.Dock;
			replacement.TabIndex = old.TabIndex;
			if (string.IsNullOrEmpty(replacement.Name))
				replacement.Name = old.Name;
			parent.Controls.Remove(old);
			parent.Controls.Add(replacement);
			parent.Controls.SetChildIndex(replacement, index);
			if (mHasInit)
			{
				Hook(replacement);
				Snapshot(replacement);
			}
		}

		#endregion

		#region Control properties

		// Names in any case: pages write both "savevalue" and "SaveValue".
		public void SetControlProperty(Control c, string name, object value)
		{
			Dictionary<string, object> d;
			if (!mControlProperties.TryGetValue(c, out d))
				mControlProperties[c] = d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			d[name] = value;
		}

		public void SetControlProperty(Control c, ControlProperties property, object value)
		{
			SetControlProperty(c, property.ToString(), value);
		}

		public object GetControlProperty(Control c, string name)
		{
			Dictionary<string, object> d;
			object v;
			return mControlProperties.TryGetValue(c, out d) && d.TryGetValue(name, out v) ? v : null;
		}

		private bool GetControlFlag(Control c, string name)
		{
			return Value.GetBooleanValue(GetControlProperty(c, name), false);
		}

		/// <summary>The value a registry_ control shows when nothing is stored (an item's text).</summary>
		public void SetDefaultValue(Control c, object value)
		{
			SetControlProperty(c, "default", value);
		}

		public virtual object GetDefaultValue(Control c)
		{
			return GetControlProperty(c, "default");
		}

		#endregion

		#region Sync names, loading and saving

		/// <summary>The path a control binds to: sync_attribute_Width is attribute/Width; null for other controls.</summary>
		public virtual DialogPropertyPath GetSyncName(Control c)
		{
			string name = c.Name;
			if (name == null || !name.StartsWith("sync_") || name.Length <= 5)
				return null;
			return new DialogPropertyPath(name.Substring(5));
		}

		/// <summary>The path a control is loaded from (pages redirect some paths).</summary>
		protected virtual DialogPropertyPath MapSyncName(DialogPropertyPath path)
		{
			return path;
		}

		protected DialogPropertyPath MapSyncName(string path)
		{
			return MapSyncName(new DialogPropertyPath(path));
		}

		/// <summary>The path a control is saved to.</summary>
		protected virtual DialogPropertyPath MapSaveSyncName(DialogPropertyPath path)
		{
			return path;
		}

		/// <summary>The value as it goes into the bag (pages turn units or formats here).</summary>
		protected virtual object NormalizeBagValue(PropertyPath path, object value)
		{
			return value;
		}

		/// <summary>Shows the bag's values in the bound controls.</summary>
		protected virtual void LoadFromPropertyBag(PropertyBag bag)
		{
			mInSetControl++;
			try
			{
				foreach (Control c in AllControls())
				{
					DialogPropertyPath path = MapSyncName(GetSyncName(c));
					if (path == null)
						continue;
					object v = bag == null ? null : bag[path];
					SetControl(c, v ?? GetDefaultValue(c));
					Control partner = GetControlProperty(c, "autosync") as Control;
					if (partner != null)
						SetControl(partner, GetControl(c));
				}
			}
			finally
			{
				mInSetControl--;
			}
		}

		/// <summary>Writes the bound controls the user changed (or marked alwaysSync) into the bag.</summary>
		public virtual void SaveToPropertyBag(PropertyBag bag)
		{
			SaveControls(bag, false);
		}

		/// <summary>Writes every bound control into the bag, changed or not.</summary>
		public void SaveAllToPropertyBag(PropertyBag bag)
		{
			SaveControls(bag, true);
		}

		private void SaveControls(PropertyBag bag, bool all)
		{
			foreach (Control c in AllControls())
			{
				if (!all && !IsModified(c) && !GetControlFlag(c, "alwaysSync"))
					continue;
				DialogPropertyPath path = MapSaveSyncName(GetSyncName(c));
				if (path == null)
					continue;
				object v = GetControl(c);
				if (MultiplePropertyValue.IsAsIsValue(v))
					continue;
				bag[path] = NormalizeBagValue(path, v);
			}
		}

		/// <summary>Saves a value the page computes for a control, when the control was changed.</summary>
		protected void SaveToBag(Control c, PropertyBag bag, PropertyPath path, object value)
		{
			if (IsModified(c) || GetControlFlag(c, "alwaysSync"))
				bag[path] = NormalizeBagValue(path, value);
		}

		/// <summary>Shows the bag again in this dialog and all its pages.</summary>
		public void ReloadFromPropertyBag(PropertyBag bag)
		{
			PropertyBag = bag;
			if (!mHasInit)
				return;
			ReloadTree(bag);
			UpdateUITree(null);
		}

		private void ReloadTree(PropertyBag bag)
		{
			LoadFromPropertyBag(bag);
			Snapshot();
			foreach (Dialog page in ChildPages)
				if (page.mHasInit)
					page.ReloadTree(bag);
		}

		/// <summary>A value changed outside the dialog (an undo, a live edit): every page shows it.</summary>
		public void SetControl(PropertyPath path, object value)
		{
			if (PropertyBag != null)
			{
				// The dialog's own live change: its controls show it already.
				if (Value.EqualStringValue(PropertyBag[path], value))
					return;
				PropertyBag[path] = value;
			}
			SetPathTree(path, value);
			UpdateUITree(null);
		}

		private void SetPathTree(PropertyPath path, object value)
		{
			if (mHasInit)
			{
				OnSetPath(path, value);
				Snapshot();
			}
			foreach (Dialog page in ChildPages)
				page.SetPathTree(path, value);
		}

		/// <summary>Shows the value in the controls bound to the path.</summary>
		protected virtual void OnSetPath(PropertyPath path, object val)
		{
			foreach (Control c in AllControls())
			{
				DialogPropertyPath p = MapSyncName(GetSyncName(c));
				if (p != null && p.Equals(path))
					SetControl(c, val);
			}
		}

		#endregion

		#region Control values

		/// <summary>The control's value: checked state, selected item's value, number or text.</summary>
		public object GetControl(Control c)
		{
			if (c is IValueControl)
				return ((IValueControl)c).Value;
			if (c is CheckBox)
			{
				CheckBox box = (CheckBox)c;
				return box.CheckState == CheckState.Indeterminate ? MultiplePropertyValue.Shared : box.Checked;
			}
			if (c is RadioButton)
				return ((RadioButton)c).Checked;
			if (c is CustomNumericUpDown)
				return ((CustomNumericUpDown)c).ControlValue;
			if (c is NumericUpDown)
				return ((NumericUpDown)c).Value / 1.000000000000000000000000000000000m;
			if (c is CustomTrackBar)
				return ((CustomTrackBar)c).ControlValue;
			if (c is TrackBar)
				return ((TrackBar)c).Value;
			if (c is DateTimePicker)
				return ((DateTimePicker)c).Value;
			if (c is ComboBox)
			{
				ComboBox box = (ComboBox)c;
				// In a box the user types in, a text other than the chosen entry's is the value.
				if (box.SelectedIndex >= 0 && (box.DropDownStyle == ComboBoxStyle.DropDownList || box.Text == box.GetItemText(box.SelectedItem)))
					return ItemValue(box.SelectedItem);
				return box.DropDownStyle == ComboBoxStyle.DropDownList ? null : EmptyToNull(c, box.Text);
			}
			if (c is ListBox)
			{
				ListBox box = (ListBox)c;
				return box.SelectedIndex >= 0 ? ItemValue(box.SelectedItem) : null;
			}
			if (c is DataGridView)
			{
				DataGridView grid = (DataGridView)c;
				if (grid.SelectedRows.Count > 0)
					return RowValue(grid.SelectedRows[0]);
				if (grid.CurrentRow != null)
					return RowValue(grid.CurrentRow);
				return null;
			}
			if (c is PictureBox)
				return GetControlBitmapString(c, ImageFormat.Png);
			return EmptyToNull(c, c.Text);
		}

		private object EmptyToNull(Control c, string text)
		{
			return text == "" && GetControlFlag(c, "emptyStringIsNull") ? null : text;
		}

		private static object ItemValue(object item)
		{
			DialogItem di = item as DialogItem;
			if (di == null)
				return item;
			return di.Value as string == DefaultValueString ? null : di.Value;
		}

		private static object RowValue(DataGridViewRow row)
		{
			if (row.Tag != null)
				return row.Tag as string == DefaultValueString ? null : row.Tag;
			return row.Cells.Count > 0 ? row.Cells[0].Value : null;
		}

		public string GetControlString(Control c)
		{
			object v = GetControl(c);
			return v is MultiplePropertyValue ? v.ToString() : Value.GetStringValue(v, null);
		}

		public int GetControlInt(Control c, int defValue)
		{
			return Value.GetIntValue(GetControl(c), defValue);
		}

		public bool GetControlBool(Control c, bool defValue)
		{
			return Value.GetBooleanValue(GetControl(c), defValue);
		}

		/// <summary>Shows the value in the control; the change is not taken as a user edit.</summary>
		public void SetControl(Control c, object value)
		{
			mInSetControl++;
			try
			{
				SetControlValue(c, value);
			}
			finally
			{
				mInSetControl--;
			}
		}

		private void SetControlValue(Control c, object value)
		{
			bool asIs = value is MultiplePropertyValue;
			if (c is IValueControl)
				((IValueControl)c).Value = value;
			else if (c is CheckBox)
			{
				CheckBox box = (CheckBox)c;
				if (asIs && box.ThreeState)
					box.CheckState = CheckState.Indeterminate;
				else
					box.Checked = Value.GetBooleanValue(value, false);
			}
			else if (c is RadioButton)
				((RadioButton)c).Checked = Value.GetBooleanValue(value, false);
			else if (c is CustomNumericUpDown)
				((CustomNumericUpDown)c).ControlValue = value;
			else if (c is NumericUpDown)
			{
				NumericUpDown n = (NumericUpDown)c;
				decimal d = (decimal)Value.GetDoubleValue(value, (double)n.Value);
				n.Value = Math.Max(n.Minimum, Math.Min(n.Maximum, d));
			}
			else if (c is CustomTrackBar)
				((CustomTrackBar)c).ControlValue = value;
			else if (c is TrackBar)
			{
				TrackBar t = (TrackBar)c;
				t.Value = Math.Max(t.Minimum, Math.Min(t.Maximum, Value.GetIntValue(value, t.Value)));
			}
			else if (c is ComboBox || c is ListBox)
				SelectListValue((ListControl)c, value);
			else if (c is DataGridView)
			{
				DataGridView grid = (DataGridView)c;
				grid.ClearSelection();
				foreach (DataGridViewRow row in grid.Rows)
				{
					if (SameValue(RowValue(row), value))
					{
						row.Selected = true;
						if (row.Cells.Count > 0 && row.Cells[0].Visible)
							grid.CurrentCell = row.Cells[0];
						break;
					}
				}
			}
			else if (c is PictureBox)
				SetControlBitmapString(c, Value.GetStringValue(value, null));
			else if (!(c is ButtonBase))
				c.Text = asIs ? "" : Value.GetStringValue(value, "");
		}

		private static bool SameValue(object a, object b)
		{
			if (a is MultiplePropertyValue || b is MultiplePropertyValue)
				return a is MultiplePropertyValue && b is MultiplePropertyValue;
			if (a == null || b == null)
				return a == null && b == null;
			return a.Equals(b) || Value.EqualStringValue(a, b);
		}

		private static void SelectListValue(ListControl list, object value)
		{
			System.Collections.IList items = list is ComboBox ? ((ComboBox)list).Items : ((ListBox)list).Items;
			int found = -1;
			for (int n = 0; n < items.Count && found < 0; n++)
				if (SameValue(ItemValue(items[n]), value))
					found = n;
			ComboBox box = list as ComboBox;
			if (found < 0 && box != null && box.DropDownStyle != ComboBoxStyle.DropDownList)
			{
				box.SelectedIndex = -1;
				box.Text = value is MultiplePropertyValue ? "" : Value.GetStringValue(value, "");
				return;
			}
			list.SelectedIndex = found;
		}

		/// <summary>Sets a multi-line text box from text with any line ends.</summary>
		public void SetMultilineText(TextBox c, string text)
		{
			SetControl(c, text == null ? "" : text.Replace("\r\n", "\n").Replace("\n", "\r\n"));
		}

		#endregion

		#region Lists

		// Lists filled from code (rows added, values set) make no user change.
		public void ClearList(Control c)
		{
			mInSetControl++;
			if (c is ComboBox)
				((ComboBox)c).Items.Clear();
			else if (c is ListBox)
				((ListBox)c).Items.Clear();
			else if (c is DataGridView)
				((DataGridView)c).Rows.Clear();
			mInSetControl--;
		}

		/// <summary>Adds an item showing its value as text.</summary>
		public void AddList(Control c, object value)
		{
			AddList(c, value, Value.GetStringValue(value, ""));
		}

		/// <summary>Adds an item: the value is what GetControl gives, the label what the list shows.</summary>
		public void AddList(Control c, object value, string label)
		{
			AddItem(c, new DialogItem(value, label));
		}

		/// <summary>Adds the items of a list, first emptying the control when clear is set.</summary>
		public void AddList(Control c, DialogItemList list, bool clear)
		{
			if (clear)
				ClearList(c);
			foreach (DialogItem item in list)
				AddItem(c, item);
		}

		private void AddItem(Control c, DialogItem item)
		{
			if (c is ComboBox)
				((ComboBox)c).Items.Add(item);
			else if (c is ListBox)
				((ListBox)c).Items.Add(item);
			else if (c is DataGridView)
				AddRow((DataGridView)c, item.Label).Tag = item.Value ?? DefaultValueString;
		}

		/// <summary>Adds the "(default)" entry, which removes the property.</summary>
		public void AddDefaultList(Control c)
		{
			AddItem(c, new DialogItem(DefaultValueString, SharedStrings.DefaultValue));
		}

		/// <summary>Adds the "(as is)" entry, shown when the selected objects differ; it leaves them as they are.</summary>
		public void AddAsIsList(Control c)
		{
			AddItem(c, new DialogItem(MultiplePropertyValue.Shared, MultiplePropertyValue.Shared.ToString()));
		}

		/// <summary>Adds files valued by their url and shown by file name (with or without extension).</summary>
		public void AddFileNameOnlyList(Control c, UrlList urls, bool showExtension)
		{
			foreach (IUrl url in urls)
				AddList(c, url, showExtension ? url.Name : url.NameWithoutExtension);
		}

		public void SelectItemAt(Control c, int index)
		{
			if (c is ListControl)
				((ListControl)c).SelectedIndex = index;
			else if (c is DataGridView)
			{
				DataGridView grid = (DataGridView)c;
				grid.ClearSelection();
				if (index >= 0 && index < grid.Rows.Count)
					grid.Rows[index].Selected = true;
			}
		}

		/// <summary>Adds a row with the cell values (as many as given).</summary>
		public DataGridViewRow AddRow(DataGridView grid, params object[] values)
		{
			mInSetControl++;
			// The row is filled before it goes in, so a page's own SelectionChanged handler (the
			// first row becomes current) sees its values.
			object[] cells = new object[Math.Min(values.Length, grid.ColumnCount)];
			Array.Copy(values, cells, cells.Length);
			DataGridViewRow row = (DataGridViewRow)grid.RowTemplate.Clone();
			row.CreateCells(grid, cells);
			int n = grid.Rows.Add(row);
			mInSetControl--;
			return grid.Rows[n];
		}

		/// <summary>A grid cell's value (null for an empty cell).</summary>
		public object GetCellValue(DataGridViewCell cell)
		{
			return cell == null || cell.Value is DBNull ? null : cell.Value;
		}

		/// <summary>The values of a list's rows or items, in order.</summary>
		public StringList GetList(Control c)
		{
			StringList list = new StringList();
			if (c is DataGridView)
			{
				foreach (DataGridViewRow row in ((DataGridView)c).Rows)
					if (!row.IsNewRow)
						list.Add(Value.GetStringValue(RowValue(row), ""));
			}
			else if (c is ListBox || c is ComboBox)
			{
				System.Collections.IList items = c is ComboBox ? ((ComboBox)c).Items : ((ListBox)c).Items;
				foreach (object o in items)
					list.Add(Value.GetStringValue(ItemValue(o), ""));
			}
			return list;
		}

		private static DataGridViewCell CheckCell(DataGridViewRow row)
		{
			foreach (DataGridViewCell cell in row.Cells)
				if (cell is DataGridViewCheckBoxCell)
					return cell;
			return null;
		}

		/// <summary>Flips the check box of the row (the first check box column).</summary>
		public void ToggleCheckedAt(DataGridView grid, int rowIndex)
		{
			DataGridViewCell cell = CheckCell(grid.Rows[rowIndex]);
			if (cell == null)
				return;
			grid.EndEdit();
			cell.Value = !Value.GetBooleanValue(cell.Value, false);
			grid.RefreshEdit();
		}

		public int CheckedCount(DataGridView grid)
		{
			int n = 0;
			foreach (DataGridViewRow row in grid.Rows)
			{
				DataGridViewCell cell = CheckCell(row);
				if (cell != null && Value.GetBooleanValue(cell.Value, false))
					n++;
			}
			return n;
		}

		/// <summary>The first cell's text of every checked row.</summary>
		public StringList GetCheckedListItemsList(DataGridView grid)
		{
			StringList list = new StringList();
			foreach (DataGridViewRow row in grid.Rows)
			{
				DataGridViewCell cell = CheckCell(row);
				if (cell != null && Value.GetBooleanValue(cell.Value, false))
					list.Add(Value.GetStringValue(row.Cells[0].Value, ""));
			}
			return list;
		}

		/// <summary>Fills a combo box with the recent files of an editor (registry path under the shared TorbeTra key) that have the extension.</summary>
		public void LoadRecentFiles(string registryPath, Control c, string extension)
		{
			StringList files = new Registry(Registry.SharedTorbeTra, registryPath).GetStringList();
			ComboBox box = c as ComboBox;
			foreach (string f in files)
			{
				IUrl url = new Url(f);
				if (extension != null && !url.HasExtensionIn(extension))
					continue;
				string path = url.ToFileSystemPath();
				if (box != null)
				{
					if (box.FindStringExact(path) < 0)
						box.Items.Add(path);
				}
				else
					AddList(c, path);
			}
		}

		#endregion

		#region Bitmaps and colors

		/// <summary>Shows the image file in the picture box; returns it as base64 in the format.</summary>
		public string SetControlBitmap(Control c, IUrl url, ImageFormat format)
		{
			string s = null;
			if (url != null && url.DoesFileExist())
			{
				using (Image image = Image.FromFile(url.ToFileSystemPath()))
				using (MemoryStream m = new MemoryStream())
				{
					image.Save(m, format);
					s = Convert.ToBase64String(m.ToArray());
				}
			}
			SetControlBitmapString(c, s);
			return s;
		}

		/// <summary>Shows a base64 image in the picture box (null clears it).</summary>
		public void SetControlBitmapString(Control c, string base64)
		{
			PictureBox box = c as PictureBox;
			if (box == null)
				return;
			Image old = box.Image;
			box.Image = null;
			if (!string.IsNullOrEmpty(base64))
			{
				using (MemoryStream m = new MemoryStream(Convert.FromBase64String(base64)))
				using (Image image = Image.FromStream(m))
					box.Image = new Bitmap(image);
			}
			if (old != null)
				old.Dispose();
		}

		/// <summary>The picture box's image as base64 in the format, or null.</summary>
		public string GetControlBitmapString(Control c, ImageFormat format)
		{
			PictureBox box = c as PictureBox;
			if (box == null || box.Image == null)
				return null;
			using (MemoryStream m = new MemoryStream())
			{
				box.Image.Save(m, format);
				return Convert.ToBase64String(m.ToArray());
			}
		}

		/// <summary>Parses a color by name, #RGB, #RRGGBB or #AARRGGBB; the default when it can't.</summary>
		public static Color ParseColor(string text, Color defValue)
		{
			if (string.IsNullOrEmpty(text))
				return defValue;
			text = text.Trim();
			try
			{
				if (text.StartsWith("#") && text.Length == 9)
					return Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber));
				Color c = ColorTranslator.FromHtml(text);
				return c.IsEmpty ? defValue : c;
			}
			catch (Exception)
			{
				return defValue;
			}
		}

		/// <summary>A color's name when it has one, else #RRGGBB (#AARRGGBB when transparent).</summary>
		public static string FormatColor(Color c)
		{
			if (c.IsNamedColor && !c.IsSystemColor)
				return c.Name;
			return c.A < 255 ? string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B) : FormatHtmlColor(c);
		}

		public static string FormatHtmlColor(Color c)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
		}

		#endregion
	}
}
