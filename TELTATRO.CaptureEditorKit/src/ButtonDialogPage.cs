/*
 * Lets the user pick one button action from a grid and give it an optional argument, stored as the
 * attribute named by Attribute under "iattribute" in a PropertyBag. OnDialogInit builds the grid
 * from ButtonActions.xml, and each row keeps its XML node in a hidden column. Selecting a row
 * enables the argument box only when that node declares a parameter. Ending an edit there writes
 * "action(argument)" into the row. LoadFromPropertyBag selects the row matching a stored value,
 * and SaveToPropertyBag folds any pending argument into the row before saving.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using System.Xml;

namespace TELTATRO.CaptureEditorKit
{
	public class ButtonDialogPage : TELTATRO.AppKit.Dialog
	{
                protected override void Dispose(bool disposing)
                {
                    if (disposing && components != null)
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }
                #region Windows Form Designer generated code
                /// <summary>
                /// Required designer variable.
                /// </summary>
                private System.ComponentModel.IContainer components;

                private void InitializeComponent()
                {
                    this.mTable = new System.Windows.Forms.DataGridView();
                    this.mArgumentLabel = new System.Windows.Forms.Label();
                    this.mArgument = new System.Windows.Forms.ComboBox();
                    this.sync_attribute_ActionOnDoubleClick = new System.Windows.Forms.CheckBox();
                    this.label1 = new System.Windows.Forms.Label();
                    ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
                    this.SuspendLayout();
                    // 
                    // mTable
                    // 
                    this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                | System.Windows.Forms.AnchorStyles.Left)
                                | System.Windows.Forms.AnchorStyles.Right));
                    this.mTable.BackgroundColor = System.Drawing.SystemColors.Window;
                    this.mTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                    this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                    this.mTable.Location = new System.Drawing.Point(12, 21);
                    this.mTable.Name = "mTable";
                    this.mTable.Size = new System.Drawing.Size(472, 343);
                    this.mTable.TabIndex = 36;
                    // 
                    // mArgumentLabel
                    // 
                    this.mArgumentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                    this.mArgumentLabel.AutoSize = true;
                    this.mArgumentLabel.Location = new System.Drawing.Point(12, 428);
                    this.mArgumentLabel.Name = "mArgumentLabel";
                    this.mArgumentLabel.Size = new System.Drawing.Size(55, 13);
                    this.mArgumentLabel.TabIndex = 37;
                    this.mArgumentLabel.Text = "Argument:";
                    // 
                    // mArgument
                    // 
                    this.mArgument.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                                | System.Windows.Forms.AnchorStyles.Right)));
                    this.mArgument.FormattingEnabled = true;
                    this.mArgument.Location = new System.Drawing.Point(98, 425);
                    this.mArgument.Name = "mArgument";
                    this.mArgument.Size = new System.Drawing.Size(386, 21);
                    this.mArgument.TabIndex = 39;
                    // 
                    // sync_attribute_ActionOnDoubleClick
                    // 
                    this.sync_attribute_ActionOnDoubleClick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
                    this.sync_attribute_ActionOnDoubleClick.AutoSize = true;
                    this.sync_attribute_ActionOnDoubleClick.Location = new System.Drawing.Point(302, 379);
                    this.sync_attribute_ActionOnDoubleClick.Name = "sync_attribute_ActionOnDoubleClick";
                    this.sync_attribute_ActionOnDoubleClick.Size = new System.Drawing.Size(182, 17);
                    this.sync_attribute_ActionOnDoubleClick.TabIndex = 38;
                    this.sync_attribute_ActionOnDoubleClick.Text = "Perform action on \"Double Click\"";
                    this.sync_attribute_ActionOnDoubleClick.UseVisualStyleBackColor = true;
                    // 
                    // label1
                    // 
                    this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
                    this.label1.AutoSize = true;
                    this.label1.Location = new System.Drawing.Point(12, 390);
                    this.label1.Name = "label1";
                    this.label1.Size = new System.Drawing.Size(0, 13);
                    this.label1.TabIndex = 40;
                    // 
                    // ButtonDialogPage
                    // 
                    this.ClientSize = new System.Drawing.Size(496, 477);
                    this.Controls.Add(this.label1);
                    this.Controls.Add(this.sync_attribute_ActionOnDoubleClick);
                    this.Controls.Add(this.mArgument);
                    this.Controls.Add(this.mArgumentLabel);
                    this.Controls.Add(this.mTable);
                    this.MinimizeBox = false;
                    this.MinimumSize = new System.Drawing.Size(308, 297);
                    this.Name = "ButtonDialogPage";
                    this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
                    this.Text = "Button Action";
                    ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
                    this.ResumeLayout(false);
                    this.PerformLayout();

                }
                #endregion

                private System.Windows.Forms.DataGridView mTable;
                private System.Windows.Forms.Label mArgumentLabel;
                private System.Windows.Forms.ComboBox mArgument;
                private System.Windows.Forms.CheckBox sync_attribute_ActionOnDoubleClick;
                private System.Windows.Forms.Label label1;

		/// <summary>
		/// Name of the attribute under the "iattribute" path that both LoadFromPropertyBag and
		/// SaveToPropertyBag use; it defaults to "Action" and is read at call time.
		/// </summary>
		public string Attribute
		{
			get {return mAttribute;}
			set {mAttribute = value;}
		}
		string mAttribute = "Action";

		public CheckBox DoubleClickCheckBox
		{
			get{return sync_attribute_ActionOnDoubleClick;}
		}

		/// <summary>
		/// Text of the label above the argument row; it starts empty, so nothing shows until a
		/// caller sets it.
		/// </summary>
		public string FailureActionBlurb
		{
			get { return this.label1.Text; }
			set { this.label1.Text = value; }
		}

		public ButtonDialogPage() : base()
		{
                    InitializeComponent();
		}
		#region Standard Dialog Attributes		
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToResizeColumns = false;
			mTable.AllowUserToAddRows = false;
			mTable.BorderStyle = BorderStyle.Fixed3D;
			mTable.AllowUserToResizeRows = false;
			mTable.MultiSelect = true;
			mTable.RowHeadersVisible = false;
			mTable.BackgroundColor = System.Drawing.Color.White;
			// Grid lines take the background colour, so they vanish against the white background.
			mTable.GridColor = mTable.BackgroundColor;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mTable.MultiSelect = false;
			
			mTable.CellDoubleClick += new DataGridViewCellEventHandler(this.AcceptOnDoubleClick);
			
			DataGridViewTextBoxColumn col1 = new DataGridViewTextBoxColumn();
			col1.Name = "Action";
			col1.HeaderText = "Action";
			col1.ReadOnly = true;
			col1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			mTable.Columns.Add(col1);						

			DataGridViewTextBoxColumn col2 = new DataGridViewTextBoxColumn();
			col2.Name = "Comment";
			col2.HeaderText = "Comment";
			col2.ReadOnly = true;
			col2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			mTable.Columns.Add(col2);						

			DataGridViewTextBoxColumn col3 = new DataGridViewTextBoxColumn();
			col3.Name = "Filler";
			col3.HeaderText = "";
			col3.ReadOnly = true;
			// Fill makes this blank column take whatever width the two content columns leave, so
			// the grid spans its full width.
			col3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			mTable.Columns.Add(col3);						

			// Hidden column holding each row's ButtonAction XmlNode, from which the parameter and
			// the bare action name are read back later.
			DataGridViewTextBoxColumn col4 = new DataGridViewTextBoxColumn();
			col4.Name = "ActionNode";
			col4.ReadOnly = true;
			col4.Visible = false;
			mTable.Columns.Add(col4);									

			AddAsIsList(mTable);
			AddDefaultList(mTable);
			
			Url url = new Url("resources:Misc/ButtonActions.xml");
			XmlDocument doc = new XmlDocument();
			XmlDocumentWrapper.Load(doc, url);
			// Only ButtonAction elements with an Action attribute become rows, and a missing
			// Comment leaves that cell null. Tag keeps the bare action name that
			// LoadFromPropertyBag matches against.
			foreach (XmlNode child in doc.DocumentElement.ChildNodes)
			{
				if (child.Name == "ButtonAction")
				{
					string action = XmlNodeWrapper.GetAttributeString(child, "Action", null);
					string comment = XmlNodeWrapper.GetAttributeString(child, "Comment", null);
					if (action != null)
					{
						DataGridViewRow row = AddRow(mTable, new object[] { action, comment });
						row.Tag = action;
						row.Cells["ActionNode"].Value = child;
					}
				}
			}			
			// Sets the argument box to match whatever row is selected once the grid is filled.
			OnSelectedIndexChanged(mTable);
		}
	
		
		/// <summary>
		/// Only the grid is handled here; other controls go to the base class. The argument box is
		/// enabled only when exactly one row is selected, its node has a Parameter attribute, and a
		/// Parameter child with that Name exists. Otherwise the label and text are reset and the
		/// box is disabled.
		/// </summary>
		protected override void OnSelectedIndexChanged(Control e)
		{
			if (e == mTable)
			{
				string parameter = null;
				XmlNode actionNode = null;
				XmlNode parameterNode = null;
				if (mTable.SelectedRows.Count == 1)
				{
					DataGridViewRow row = mTable.SelectedRows[0];
					actionNode = row.Cells["ActionNode"].Value as XmlNode;
					if (actionNode != null)
					{
						parameter = XmlNodeWrapper.GetAttributeString(actionNode, "Parameter", null);
						if (parameter != null)
						{
							parameterNode = XmlNodeWrapper.LookupChildWithAttribute(actionNode, "Parameter", "Name", parameter);
						}
					}
				}
				if (parameterNode != null)
				{
					// English gives the label text and falls back to the parameter name, so
					// Parameter="Path" with no English attribute shows "Path:".
					string blurb = XmlNodeWrapper.GetAttributeString(parameterNode, "English", parameter);
					string valueType = XmlNodeWrapper.GetAttributeString(parameterNode, "ValueType", null);
					string initialValue = "";
					string rest = GetControlString(mTable);
					StringHelpers.ExtractFunction(rest, out initialValue);
					SetControl(mArgument, initialValue);
					LoadValueTypeList(mArgument, valueType);
					mArgumentLabel.Text = String.Format("{0}:", blurb);
					mArgument.Enabled = true;
					mArgument.Select();
				}
				else
				{
					mArgumentLabel.Text = "Argument:";
					SetControl(mArgument, "");
					mArgument.Enabled = false;
				}
			}
			else
			{
				base.OnSelectedIndexChanged(e);
			}
		}
		
		// The argument box offers the values of the parameter's ValueType (ButtonActions.xml):
		// true and false for a Boolean; other types are typed in.
		private void LoadValueTypeList(ComboBox box, string valueType)
		{
			// Clearing first drops the choices left over from the previously selected parameter.
			box.Items.Clear();
			if (valueType == "Boolean")
			{
				box.Items.Add("true");
				box.Items.Add("false");
			}
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		/// <summary>
		/// When editing of the argument box ends, the selected row's Action cell is rebuilt from
		/// the node's Action attribute. For action Open and text a.png it becomes "Open(a.png)",
		/// and empty text restores plain "Open".
		/// </summary>
		protected override void OnTextEditingEnded(Control c)
		{
			if (c == this.mArgument)
			{
				// With no row selected there is nowhere to store the argument, so the text is
				// dropped.
				if (mTable.SelectedRows.Count == 0)
				{
					return;
				}
				string text = GetControlString(c);
				DataGridViewRow row = mTable.SelectedRows[0];
				XmlNode actionNode = row.Cells["ActionNode"].Value as XmlNode;
				string action = XmlNodeWrapper.GetAttributeString(actionNode, "Action", null);
				
				if (String.IsNullOrEmpty(text))
				{
				    row.Cells["Action"].Value = action;
				}
				else
				{
					string value = String.Format("{0}({1})", action, text);
				    row.Cells["Action"].Value = value;
				}
			}
			else
			{
			    base.OnTextEditingEnded(c);
			}
			
		}
		
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
	  }
	 	
	  protected override void LoadFromPropertyBag(PropertyBag bag)
		{
			base.LoadFromPropertyBag(bag);
			
			// Null and MultiplePropertyValue go straight to SetControl; only a single concrete
			// value is matched against the rows.
			object value = bag["iattribute", mAttribute];
			if (value == null || value is MultiplePropertyValue)
			{
				SetControl(mTable, value);
			}
			else
			{
				mTable.ClearSelection();
				string str = value.ToString();
				// Only the part before the first "(" is compared, so "Open(file.png)" selects the
				// row whose Tag is "Open" or begins with "Open("; the first such row wins.
				if (str.IndexOf("(") > 0)
				{
					str = str.Substring(0, str.IndexOf("("));
				}
				foreach (DataGridViewRow row in mTable.Rows)				    
				{
					string s = Value.GetStringValue(row.Tag, null);
					if (s != null && (s == str || s.StartsWith(str + "(")))
					{
						// The matched row takes the full stored value, argument included, as both
						// Tag and Action text. The StartsWith test lets such a row still match
						// when a value is loaded again.
						row.Tag = value;
						row.Cells["Action"].Value = value;
						row.Selected = true;
						break;
					}
				}
			}
		}
		
		public override void SaveToPropertyBag(PropertyBag bag)
		{
			base.SaveToPropertyBag(bag);
		    // Nothing is written while the grid holds the as-is value, so the stored value stays
		    // untouched.
		    if (MultiplePropertyValue.IsAsIsValue(GetControl(mTable)) == false)
			{
				// Folds any argument still in the box into the Action cell first; otherwise an
				// edit that never ended would be missing from the saved text.
				OnTextEditingEnded(mArgument);
				string text = GetControlString(mTable);
				SaveToBag(mTable, bag, new PropertyPath("iattribute", mAttribute), text);
			}
		}
		#endregion		
	}
}
