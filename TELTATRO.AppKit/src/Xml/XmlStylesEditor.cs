/*
 * A grid editor for a stylesheet laid over master styles. Fill lists a row for each class, each of
 * its items and each property that any sheet sets, showing the value the computed document
 * resolves. Editing the Value column runs an undoable operation that sets the attribute on the
 * local sheet's style node. A new item is added as an AddStyleChange. After an operation, either
 * the values alone are refreshed or the whole grid is rebuilt. mFilling keeps the grid's own
 * writes from being taken as edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlStylesKit;

namespace TELTATRO.XmlStylesEditorKit
{
	[EditCommandGroup]
	public class EditNewStyleCommand : Command
	{
		public override string MenuTitle => "New Style";
		public override string ToolTipText => "Add a style to the selected style class";
	}

	/// <summary>
	/// Edits a stylesheet laid over master styles: one row per class, item and property, showing
	/// the value in force. An edit sets the value in the local sheet as an undoable operation.
	/// Opens a stylesheet file (over GetMasterStyles) or, embedded, a computed document.
	/// </summary>
	public class XmlStylesEditor : Editor
	{
		private XmlComputedStylesDocument mStyles;
		private DataGridView mTable = new DataGridView();
		/// <summary>
		/// True while the code writes cells, so OnCellValueChanged ignores those writes.
		/// </summary>
		private bool mFilling;

		public XmlStylesEditor()
		{
			CanUsePanes = false;
			mTable.Dock = DockStyle.Fill;
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.RowHeadersVisible = false;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			foreach (string column in new string[] { "Style", "Item", "Property", "Value" })
				mTable.Columns.Add(column, column);
			// Style, Item and Property are fixed; only Value can be edited.
			for (int i = 0; i < 3; i++)
				mTable.Columns[i].ReadOnly = true;
			mTable.CellValueChanged += OnCellValueChanged;
			EditorBody.Controls.Add(mTable);
		}

		/// <summary>Shows a computed document; edits go to its local sheet.</summary>
		public void Open(XmlComputedStylesDocument styles)
		{
			mStyles = styles;
			Fill();
		}

		/// <summary>The master styles a stylesheet file is laid over; none in the base.</summary>
		protected virtual IUrl GetMasterStyles(IUrl url)
		{
			return null;
		}

		public virtual bool Opens(string openAs)
		{
			// Opens only a request with no openAs kind.
			return openAs == null;
		}

		protected override void Open1(IUrl url)
		{
			base.Open1(url);
			XmlStylesDocument local = new XmlStylesDocument();
			local.Load(url);
			XmlStylesDocument master = new XmlStylesDocument();
			IUrl masterUrl = GetMasterStyles(url);
			// Without an existing master file, the master stays an empty document.
			if (masterUrl != null && masterUrl.DoesFileExist())
				master.Load(masterUrl);
			Open(new XmlComputedStylesDocument(master, local));
		}

		public override MemoryStream SaveToMemory(IUrl url)
		{
			// Only the local sheet is saved; master values are not written back.
			return mStyles == null ? null : XmlDocumentWrapper.SaveToMemory(mStyles.Local.Root.OwnerDocument);
		}

		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);
			Command.AddSeparatorTo(strip);
			new EditNewStyleCommand().AddTo(this, strip);
		}

		#region Rows

		IEnumerable<XmlStylesDocument> Sheets
		{
			get
			{
				// Sheets are visited as language, local, then master; a missing sheet or one
				// without a root is skipped.
				foreach (XmlStylesDocument sheet in new XmlStylesDocument[] { mStyles.LanguageDocument, mStyles.Local, mStyles.Master })
					if (sheet != null && sheet.Root != null)
						yield return sheet;
			}
		}

		// Each class with the properties that any sheet sets on it or on one of its items.
		SortedDictionary<string, StringList> CollectProperties()
		{
			// Keys are class names, kept sorted. Values are attribute names other than Name found
			// on the Style node or its Class children, each listed once.
			SortedDictionary<string, StringList> classes = new SortedDictionary<string, StringList>();
			foreach (XmlStylesDocument sheet in Sheets)
			{
				foreach (XmlNode style in XmlNodeWrapper.LookupChildren(sheet.Root, "Style"))
				{
					string name = XmlNodeWrapper.GetAttributeString(style, "Name", "");
					StringList properties;
					if (!classes.TryGetValue(name, out properties))
						classes[name] = properties = new StringList();
					List<XmlNode> nodes = new List<XmlNode>();
					nodes.Add(style);
					foreach (XmlNode item in XmlNodeWrapper.LookupChildren(style, "Class"))
						nodes.Add(item);
					foreach (XmlNode node in nodes)
						foreach (XmlAttribute attr in node.Attributes)
							if (attr.Name != "Name")
								properties.AddUnique(attr.Name);
				}
			}
			return classes;
		}

		void Fill()
		{
			// The current row index is kept so the cursor can return after rebuilding. Row 40
			// becomes the last row if only 30 remain.
			int current = mTable.CurrentRow != null ? mTable.CurrentRow.Index : 0;
			mFilling = true;
			try
			{
				mTable.Rows.Clear();
				if (mStyles == null)
					return;
				foreach (KeyValuePair<string, StringList> c in CollectProperties())
				{
					StringList items = new StringList();
					mStyles.CollectClasses(c.Key, items);
					items.Sort();
					// The null item stands for the class itself and comes first. A class with 2
					// items and 3 properties gives 3 × 3 = 9 rows.
					items.Insert(0, null);
					c.Value.Sort();
					foreach (string item in items)
						foreach (string property in c.Value)
							mTable.Rows.Add(c.Key, item, property, mStyles.LookupString(new XmlStyleSelector(c.Key, item), property, ""));
				}
				if (mTable.Rows.Count > 0)
					mTable.CurrentCell = mTable.Rows[Math.Min(current, mTable.Rows.Count - 1)].Cells[3];
			}
			finally
			{
				mFilling = false;
			}
		}

		static XmlStyleSelector SelectorOf(DataGridViewRow row)
		{
			return new XmlStyleSelector((string)row.Cells[0].Value, (string)row.Cells[1].Value);
		}

		void UpdateValues()
		{
			mFilling = true;
			try
			{
				// The row set stays the same; only the resolved values are read again.
				foreach (DataGridViewRow row in mTable.Rows)
					row.Cells[3].Value = mStyles.LookupString(SelectorOf(row), (string)row.Cells[2].Value, "");
			}
			finally
			{
				mFilling = false;
			}
		}

		#endregion

		#region Operations

		void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Only user edits of the Value column, with a document open, become operations.
			if (mFilling || e.RowIndex < 0 || e.ColumnIndex != 3 || mStyles == null)
				return;
			DataGridViewRow row = mTable.Rows[e.RowIndex];
			string value = Value.GetStringValue(row.Cells[3].Value, "");
			PropertyBag bag = new PropertyBag();
			// An empty cell sets the attribute to null.
			bag[new PropertyPath("attribute", (string)row.Cells[2].Value)] = value == "" ? null : value;
			Operation op = StartOperation("Change Style");
			op.AddChange(new PropertyChange(new XmlNodeWrapper(mStyles.Local.AquireStyle(SelectorOf(row))), bag));
			op.TryRunWithUI();
		}

		// Adds an item to a class of the local sheet.
		class AddStyleChange : Change
		{
			private XmlStylesDocument mSheet;
			private XmlStyleSelector mSelector;

			public AddStyleChange(XmlStylesDocument sheet, XmlStyleSelector selector)
			{
				mSheet = sheet;
				mSelector = selector;
			}

			public override void Do()
			{
				mSheet.AquireStyle(mSelector);
			}

			public override void Undo()
			{
				// Undo removes whatever node the selector finds in the sheet.
				XmlNode node = mSheet.LookupStyle(mSelector);
				if (node != null)
					node.ParentNode.RemoveChild(node);
			}
		}

		protected bool OnEditNewStyleCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// During the update pass, the command is only enabled with a document open, a
				// current row, and a writable editor.
				cc.Enabled = mStyles != null && mTable.CurrentRow != null && !ReadOnly;
				return true;
			}
			string styleClass = (string)mTable.CurrentRow.Cells[0].Value;
			StringList items = new StringList();
			mStyles.CollectClasses(styleClass, items);
			// Picks the lowest unused "StyleN": with Style1 and Style2 present, it adds Style3.
			int n = 1;
			while (items.Contains("Style" + n))
				n++;
			Operation op = StartOperation("New Style");
			op.AddChange(new AddStyleChange(mStyles.Local, new XmlStyleSelector(styleClass, "Style" + n)));
			return op.TryRunWithUI();
		}

		public override void OnAfterDoOperation(Operation op)
		{
			base.OnAfterDoOperation(op);
			// Adding an item changes the set of rows, so the grid is rebuilt; other operations
			// only change values.
			if (op.Changes.Count > 0 && op.Changes[0] is AddStyleChange)
				Fill();
			else
				UpdateValues();
		}

		public override void OnAfterUndoOperation(Operation op)
		{
			base.OnAfterUndoOperation(op);
			// An undo can remove an item, so the grid is always rebuilt.
			Fill();
		}

		#endregion
	}
}
