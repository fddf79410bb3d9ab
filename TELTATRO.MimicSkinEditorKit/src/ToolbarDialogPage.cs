/*
 * Edits the ordered button list of one skin toolbar. The right grid lists every class found under
 * ToolbarItem in the calling editor's computed stylesheet, and the left grid shows the buttons
 * chosen so far. mButtonList holds the working list. Each add, remove or move edits it, and
 * RunButtonsOperation then commits it as one '|'-joined string through RunOperation and rebuilds
 * the left grid from it. The toolbar name given at construction replaces the Toolbar token in
 * synced paths, so one page class can serve the top or the bottom toolbar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlStylesKit;

namespace TELTATRO.MimicSkinEditorKit
{
	public class ToolbarDialogPage : Dialog
		{
		#region -- Constructors and Destructors --
		public ToolbarDialogPage() : base()
			{
			InitializeComponent();
			}

		/// <summary>
		/// The given name replaces the Toolbar token in every mapped path and, for ToolbarBottom,
		/// the group caption; the parameterless constructor keeps ToolbarTop.
		/// </summary>
		public ToolbarDialogPage(string name) : base()
			{
			mToolbarName = name;
			InitializeComponent();
			}
		#endregion

		#region -- Getters and Setters --
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Working copy of the toolbar's button names in display order. The left grid is rebuilt
		/// from it after every change, so grid row indexes match list indexes.
		/// </summary>
		private StringList mButtonList = new StringList();
		private string mToolbarName = "ToolbarTop";
		private Label label4;
		private CustomDataGridView mButtons;
		private Button mAdd;
		private Button mRemove;
		private CustomDataGridView mAll;
		private Button mUp;
		private Button mDown;
		private GroupBox groupBox2;
        private CheckBox sync_attribute_Toolbar_EnableCustomLayout;
		private CheckBox sync_attribute_Toolbar_FitToMovieWidth;
		#endregion

		#region -- Dialog events --
		protected override void OnAcceptInput(EventArgs e)
			{
			base.OnAcceptInput (e);
			}

		protected override bool OnControlClicked(Control c)
			{
			if (c == mAdd)
				{
				AddButtons();
				return true;
				}
			if (c == mRemove)
				{
				RemoveButtons();
				return true;
				}
			if (c == mUp)
				{
				MoveUp();
				return true;
				}
			if (c == mDown)
				{
				MoveDown();
				return true;
				}
			return base.OnControlClicked(c);
			}

		protected override void OnDialogActivated(EventArgs e)
			{
			base.OnDialogActivated(e);

			if (!PreviewMode)
               {
				LoadAll();
               }
			}

		protected override void OnDialogInit(EventArgs e)
			{
			base.OnDialogInit (e);

			// The page made for the bottom toolbar gets the bottom caption.
			if (mToolbarName == "ToolbarBottom")
			{
				groupBox2.Text = "Bottom Toolbar Buttons:";
			}

			mUp.ImageList = ExternalImageManager.Shared.GetImageList(new TELTATRO.CoreKit.Url("resources:Images/MoveUp.bmp"));
			mUp.ImageIndex = 0;

			mDown.ImageList = ExternalImageManager.Shared.GetImageList(new TELTATRO.CoreKit.Url("resources:Images/MoveDown.bmp"));
			mDown.ImageIndex = 0;

			mButtons.AllowUserToAddRows = false;
			mButtons.AllowUserToDeleteRows = false;
			mButtons.AllowUserToResizeRows = false;
			mButtons.RowHeadersVisible = false;
			mButtons.GridColor = Color.White;
			mButtons.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			DataGridViewTextBoxColumn name;

			name = new DataGridViewTextBoxColumn();
			name.Name = "Selected";
			name.HeaderText = "Selected";
			name.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			name.Resizable = DataGridViewTriState.False;
			name.ReadOnly = true;
			mButtons.Columns.Add(name);

			mButtons.CellDoubleClick += new DataGridViewCellEventHandler(mButtons_CellDoubleClick);

			mAll.AllowUserToAddRows = false;
			mAll.AllowUserToDeleteRows = false;
			mAll.AllowUserToResizeRows = false;
			mAll.RowHeadersVisible = false;
			mAll.GridColor = Color.White;
			mAll.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			name = new DataGridViewTextBoxColumn();
			name.Name = "Available";
			name.HeaderText = "Available";
			name.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			name.Resizable = DataGridViewTriState.False;
			name.ReadOnly = true;
			mAll.Columns.Add(name);

			mAll.CellDoubleClick += new DataGridViewCellEventHandler(mAll_CellDoubleClick);
			}

		private void mAll_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
			{
			// RowIndex is -1 on the column header, so header double-clicks do nothing; checking
			// mAdd.Enabled makes a double-click obey the same rules OnUpdateUI sets for the
			// button.
			if (e.RowIndex >= 0 && mAdd.Enabled)
				{
				AddButtons();
				}
			}

		private void mButtons_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
			{
			if (e.RowIndex >= 0 && mRemove.Enabled)
				{
				RemoveButtons();
				}
			}
		protected override void OnDialogVisible(EventArgs e)
			{
			base.OnDialogVisible (e);
			}

		protected override void OnUpdateUI(Control c)
			{
			base.OnUpdateUI (c);

			// While custom layout is unchecked, both grids and all four buttons are disabled.
			bool enable = sync_attribute_Toolbar_EnableCustomLayout.Checked;

			mAll.Enabled = enable;
			mButtons.Enabled = enable;

			// Up needs exactly one selected row that is not the first, and Down one that is not
			// the last; this keeps MoveUp's index-1 and MoveDown's index+2 inside the list.
			mUp.Enabled = enable && mButtons.SelectedRows.Count == 1 && mButtons.SelectedRows[0].Index > 0;
			mDown.Enabled = enable && mButtons.SelectedRows.Count == 1 && mButtons.SelectedRows[0].Index < mButtons.Rows.Count - 1;

			mAdd.Enabled = enable && mAll.SelectedRows.Count > 0;
			mRemove.Enabled = enable && mButtons.SelectedRows.Count > 0;
			}
			
		protected override void LoadFromPropertyBag(PropertyBag bag)
			{
			base.LoadFromPropertyBag (bag);

			// load buttons
			string buttons = (string)bag[MapSyncName("attribute_Toolbar_Buttons")];
			// The stored value is one string of names joined by '|'; for example,
			// "Back|Separator|Next" becomes three rows.
			mButtonList = new StringList(buttons, '|');

			LoadButtons(mButtonList);
			}

		protected override DialogPropertyPath MapSaveSyncName(DialogPropertyPath path)
			{
			if (null == path)
				{
				return null;
				}

			// Dynamically load data for proper ToolbarType 
			if (path.TryGetAt(1) == "Toolbar")
				{
				// Cloning leaves the caller's path untouched; on the bottom page,
				// attribute/Toolbar/Buttons becomes attribute/ToolbarBottom/Buttons.
				DialogPropertyPath ret = (DialogPropertyPath) path.Clone();
				ret.Tokens[1] = mToolbarName;
				return ret;
				}

			return base.MapSaveSyncName(path);
			}

		protected override DialogPropertyPath MapSyncName(DialogPropertyPath path)
			{
			if (null == path)
				{
				return null;
				}

			// Dynamically load data for proper ToolbarType 
			if (path.TryGetAt(1) == "Toolbar")
				{
				// Reads use the same mapping as saves, so both address the same toolbar's
				// attributes.
				DialogPropertyPath ret = (DialogPropertyPath) path.Clone();
				ret.Tokens[1] = mToolbarName;
				return ret;
				}

			return base.MapSyncName(path);
			}

		protected override void OnSetPath(PropertyPath path, object val)
			{
			// An outside change to this page's toolbar's Buttons reloads this grid from the new
			// string instead of going through the default sync.
			if (path.TryGetAt(0) == "attribute")
				{
				if (path.TryGetAt(1) == mToolbarName)
					{
					if (path.TryGetAt(2) == "Buttons")
						{
						mButtonList = new StringList((string)val, '|');
						LoadButtons(mButtonList);
						return;
						}
					}
				}

			base.OnSetPath(path, val);
			}

		public override void SaveToPropertyBag(PropertyBag bag)
			{
			// Buttons is written only while custom layout is checked, and it is taken from the
			// grid rows rather than from mButtonList; with the box cleared, this method writes no
			// Buttons value.
			if(sync_attribute_Toolbar_EnableCustomLayout.Checked == true)
				{
				bag[MapSyncName("attribute_Toolbar_Buttons")] = GetList(mButtons).Save("|");
                }
                
			base.SaveToPropertyBag(bag);
			}

		#endregion

		#region -- Others --

		protected void AddButtons()
			{
			// insertpoint is where the next name goes, and lastinsert counts the names actually
			// inserted.
			int insertpoint = 0, lastinsert = 0;

			if (mButtons.SelectedRows.Count > 0)
				{
				// New buttons go before the first row in SelectedRows, or at the top when nothing
				// is selected.
				insertpoint = mButtons.SelectedRows[0].Index;
				}
			
			int start = insertpoint;

			foreach (DataGridViewRow row in mAll.SelectedRows)
				{
				string name = row.Cells[0].Value.ToString();
				// Separator and Filler may appear any number of times; any other name already in
				// the list is skipped.
				if ( (name != "Separator") && (name != "Filler") )
                    {
    				if (mButtonList.Contains(name))
					    {
						continue;
                        }
					}				

				// Incrementing keeps the added names in their iteration order: with [A,B,C] and B
				// selected, adding X and Y gives [A,X,Y,B,C].
				mButtonList.Insert(insertpoint++, name);
				lastinsert++;
				}

			if (lastinsert > 0)
				{
				RunButtonsOperation("Add Buttons");

				// RunButtonsOperation rebuilds the rows, so the new ones are selected afterwards;
				// in the example above, rows 1 and 2.
				mButtons.ClearSelection();

				for (int i=0; i<lastinsert; i++)
					{
					mButtons.Rows[start+i].Selected = true;
					}
				}
			}

		protected void LoadAll()
			{
			// The direct cast requires the caller to be a MimicSkinEditor and throws for any other
			// editor type.
			MimicSkinEditor editor = (MimicSkinEditor)FindCallerEditor();
			XmlComputedStylesDocument doc = editor.SkinFile.ComputedStylesheet;

			// load all classes under <ToolbarItem
			StringList slist = new StringList();
			doc.CollectClasses("ToolbarItem", slist);
			// Sorting gives the available grid alphabetical order regardless of stylesheet order.
			slist.Sort();

			// load grid
			mAll.SuspendLayout();

			ClearList(mAll);

			foreach (string name in slist)
				{
				AddRow(mAll, name);
				}

			mAll.ResumeLayout(true);
			}

		protected void LoadButtons(StringList slist)
			{
			mButtons.SuspendLayout();

			ClearList(mButtons);

			foreach (string name in slist)
				{
				AddRow(mButtons, name);
				}

			mButtons.ResumeLayout(true);
			}

		protected void MoveDown()
			{
			int index = mButtons.SelectedRows[0].Index;

			// A copy is inserted two slots down before the original is removed: [A,B,C] with index
			// 0 gives [A,B,A,C], then [B,A,C].
			mButtonList.Insert(index+2, mButtonList[index]);
			mButtonList.RemoveAt(index);

			SuspendUpdateUI();
			RunButtonsOperation("Move Down");
			mButtons.ClearSelection ();
			// The moved item now sits at index+1; it is selected only after RunButtonsOperation
			// has reloaded the grid.
			mButtons.Rows[index+1].Selected = true;
			ResumeUpdateUI();
			}

		protected void RunButtonsOperation(string pretty)
			{
			// The whole list is committed as one '|'-joined value under the mapped Buttons path,
			// with pretty naming the operation; the grid is then rebuilt and button states are
			// re-evaluated.
			RunOperation(MapSyncName("attribute_Toolbar_Buttons"), mButtonList.Save("|"), pretty);

			LoadButtons(mButtonList);
			OnUpdateUI (mButtons);
			}

		protected void MoveUp()
			{
			int index = mButtons.SelectedRows[0].Index;

			// A copy is inserted one slot up before the old entry, now at index+1, is removed:
			// [A,C,B] comes from [A,B,C] with index 2 via [A,C,B,C].
			mButtonList.Insert(index-1, mButtonList[index]);
			mButtonList.RemoveAt(index+1);

			SuspendUpdateUI();
			RunButtonsOperation("Move Up");
			mButtons.ClearSelection ();
			mButtons.Rows[index-1].Selected = true;
			ResumeUpdateUI();
			}

		protected void RemoveButtons()
			{
			// Names are collected from the selected rows before anything changes, because the grid
			// is rebuilt only once all of them have been removed.
			foreach (DataGridViewRow row in mButtons.SelectedRows)
				{
				string name = row.Cells[0].Value.ToString();
				mButtonList.Remove(name);
				}

			RunButtonsOperation("Remove Buttons");
			}

		#endregion
		#region -- Windows Form Designer generated code --
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if (components != null) 
					{
					components.Dispose();
					}
				}
			base.Dispose( disposing );
	 		}


		private void InitializeComponent()
			{
			System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
			System.Drawing.StringFormat stringFormat2 = new System.Drawing.StringFormat();
			this.label4 = new System.Windows.Forms.Label();
			this.mButtons = new TELTATRO.AppKit.CustomDataGridView();
			this.mAdd = new System.Windows.Forms.Button();
			this.mRemove = new System.Windows.Forms.Button();
			this.mAll = new TELTATRO.AppKit.CustomDataGridView();
			this.mUp = new System.Windows.Forms.Button();
			this.mDown = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.sync_attribute_Toolbar_EnableCustomLayout = new System.Windows.Forms.CheckBox();
			this.sync_attribute_Toolbar_FitToMovieWidth = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.mButtons)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mAll)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label4
			// 
			this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label4.Location = new System.Drawing.Point(8, 383);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(261, 37);
			this.label4.TabIndex = 7;
			this.label4.Text = "To create a new custom button, use \"Add Class\" on the ToolbarItem in the Styles " +
				"section";
			// 
			// mButtons
			// 
			this.mButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
			this.mButtons.AutoCommitCheckBoxes = false;
			this.mButtons.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.mButtons.AutoSaveSettings = true;
			this.mButtons.AutoSelectOnRightClick = true;
			this.mButtons.BackgroundColor = System.Drawing.Color.White;
			this.mButtons.BorderColor = System.Drawing.Color.DarkGray;
			this.mButtons.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mButtons.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mButtons.DisplayRowIndeces = false;
			this.mButtons.HandleClipboardCommands = true;
			this.mButtons.ListValueColumn = null;
			this.mButtons.Location = new System.Drawing.Point(11, 71);
			this.mButtons.Name = "mButtons";
			this.mButtons.RemoveRowsOnDelete = false;
			this.mButtons.RemoveSelectedRowsOnDelete = false;
			stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
			stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
			stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
			this.mButtons.RowIndexFormat = stringFormat1;
			this.mButtons.RowIndexFormatRightMargin = 5;
			this.mButtons.SaveColumnOrder = true;
			this.mButtons.SaveUniqueColumnOrder = true;
			this.mButtons.ShowColumnHeaderContextMenu = false;
			this.mButtons.Size = new System.Drawing.Size(156, 297);
			this.mButtons.SupportsFind = false;
			this.mButtons.SupportsReplace = false;
			this.mButtons.SyncXml = false;
			this.mButtons.SyncXmlChild = "Node";
			this.mButtons.SyncXmlFromChildValues = false;
			this.mButtons.SyncXmlRoot = "Root";
			this.mButtons.TabIndex = 1;
			this.mButtons.UpdateSelectedCheckBoxesInBulk = false;
			this.mButtons.WithinInit = false;
			// 
			// mAdd
			// 
			this.mAdd.Location = new System.Drawing.Point(173, 92);
			this.mAdd.Name = "mAdd";
			this.mAdd.Size = new System.Drawing.Size(36, 23);
			this.mAdd.TabIndex = 2;
			this.mAdd.Text = "<<<";
			this.mAdd.UseVisualStyleBackColor = true;
			// 
			// mRemove
			// 
			this.mRemove.Location = new System.Drawing.Point(173, 121);
			this.mRemove.Name = "mRemove";
			this.mRemove.Size = new System.Drawing.Size(36, 23);
			this.mRemove.TabIndex = 3;
			this.mRemove.Text = ">>>";
			this.mRemove.UseVisualStyleBackColor = true;
			// 
			// mAll
			// 
			this.mAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
			this.mAll.AutoCommitCheckBoxes = false;
			this.mAll.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.mAll.AutoSaveSettings = true;
			this.mAll.AutoSelectOnRightClick = true;
			this.mAll.BackgroundColor = System.Drawing.Color.White;
			this.mAll.BorderColor = System.Drawing.Color.DarkGray;
			this.mAll.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mAll.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mAll.DisplayRowIndeces = false;
			this.mAll.HandleClipboardCommands = true;
			this.mAll.ListValueColumn = null;
			this.mAll.Location = new System.Drawing.Point(215, 71);
			this.mAll.Name = "mAll";
			this.mAll.RemoveRowsOnDelete = false;
			this.mAll.RemoveSelectedRowsOnDelete = false;
			stringFormat2.Alignment = System.Drawing.StringAlignment.Far;
			stringFormat2.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			stringFormat2.LineAlignment = System.Drawing.StringAlignment.Center;
			stringFormat2.Trimming = System.Drawing.StringTrimming.Character;
			this.mAll.RowIndexFormat = stringFormat2;
			this.mAll.RowIndexFormatRightMargin = 5;
			this.mAll.SaveColumnOrder = true;
			this.mAll.SaveUniqueColumnOrder = true;
			this.mAll.ShowColumnHeaderContextMenu = false;
			this.mAll.Size = new System.Drawing.Size(156, 297);
			this.mAll.SupportsFind = false;
			this.mAll.SupportsReplace = false;
			this.mAll.SyncXml = false;
			this.mAll.SyncXmlChild = "Node";
			this.mAll.SyncXmlFromChildValues = false;
			this.mAll.SyncXmlRoot = "Root";
			this.mAll.TabIndex = 6;
			this.mAll.UpdateSelectedCheckBoxesInBulk = false;
			this.mAll.WithinInit = false;
			// 
			// mUp
			// 
			this.mUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mUp.Location = new System.Drawing.Point(173, 316);
			this.mUp.Name = "mUp";
			this.mUp.Size = new System.Drawing.Size(23, 23);
			this.mUp.TabIndex = 4;
			this.mUp.UseVisualStyleBackColor = true;
			// 
			// mDown
			// 
			this.mDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mDown.Location = new System.Drawing.Point(173, 345);
			this.mDown.Name = "mDown";
			this.mDown.Size = new System.Drawing.Size(22, 23);
			this.mDown.TabIndex = 5;
			this.mDown.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox2.Controls.Add(this.sync_attribute_Toolbar_FitToMovieWidth);
            this.groupBox2.Controls.Add(this.sync_attribute_Toolbar_EnableCustomLayout);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.mDown);
			this.groupBox2.Controls.Add(this.mButtons);
			this.groupBox2.Controls.Add(this.mUp);
			this.groupBox2.Controls.Add(this.mAdd);
			this.groupBox2.Controls.Add(this.mAll);
			this.groupBox2.Controls.Add(this.mRemove);
			this.groupBox2.Location = new System.Drawing.Point(12, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(389, 423);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Top Toolbar Buttons:";
        	// 
			// sync_attribute_Toolbar_EnableCustomLayout
			// 
            this.sync_attribute_Toolbar_EnableCustomLayout.AutoSize = true;
            this.sync_attribute_Toolbar_EnableCustomLayout.Location = new System.Drawing.Point(11, 48);
            this.sync_attribute_Toolbar_EnableCustomLayout.Name = "sync_attribute_Toolbar_EnableCustomLayout";
            this.sync_attribute_Toolbar_EnableCustomLayout.Size = new System.Drawing.Size(132, 17);
            this.sync_attribute_Toolbar_EnableCustomLayout.TabIndex = 0;
            this.sync_attribute_Toolbar_EnableCustomLayout.Text = "Enable Custom Layout";
            this.sync_attribute_Toolbar_EnableCustomLayout.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_Toolbar_FitToMovieWidth
			// 
            this.sync_attribute_Toolbar_FitToMovieWidth.AutoSize = true;
            this.sync_attribute_Toolbar_FitToMovieWidth.Location = new System.Drawing.Point(11, 25);
            this.sync_attribute_Toolbar_FitToMovieWidth.Name = "sync_attribute_Toolbar_FitToMovieWidth";
            this.sync_attribute_Toolbar_FitToMovieWidth.Size = new System.Drawing.Size(81, 17);
            this.sync_attribute_Toolbar_FitToMovieWidth.TabIndex = 8;
			this.sync_attribute_Toolbar_FitToMovieWidth.Text = "Fit to Movie";
			this.sync_attribute_Toolbar_FitToMovieWidth.UseVisualStyleBackColor = true;
			// 
			// ToolbarDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(415, 455);
			this.Controls.Add(this.groupBox2);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(431, 304);
			this.Name = "ToolbarDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Toolbar";
			((System.ComponentModel.ISupportInitialize)(this.mButtons)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mAll)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

			}
		#endregion
		}

	}
