/*
 * A dialog page that lists a default entry and the languages in XmlLanguageManager.Shared in a
 * read-only table, for choosing the xml:lang value. A language is shown in bold when it has spell
 * check dictionaries or is "none". Its Localized Skins cell shows yes when the language skins
 * include one for it. A checkbox with a saved value hides languages without dictionaries; toggling
 * it rebuilds the table and reapplies the previous selection. Each Language cell's Tag holds the
 * code, and $default$ marks the default row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicControlsKit
{
	public class XmlLanguageDialogPage : Dialog
	{
		MimicProject mProject;
		/// <summary>
		/// When true, the "none" language is left out; it is read each time LoadTable runs.
		/// </summary>
		bool mHideNone;
		
		private IContainer components;
		private Label mLabel;
		private DataGridView mTable;
		private CheckBox mHide;
		
		public XmlLanguageDialogPage()
		{
			InitializeComponent();
			SetControlProperty(mHide,"savevalue",true);
		}
		
		public MimicProject Project {
			get { return mProject; }
			set { mProject=value; }
		}
		
		public bool HideNone {
			get { return mHideNone; }
			set { mHideNone=value; }
		}
		
		public string MainLabel {
			get { return mLabel.Text; }
			set { mLabel.Text=value; }
		}
		
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			
			// Single-selection, whole-row, read-only list without row headers; the white grid
			// color blends the cell lines into the white background.
			mTable.MultiSelect=false;
			mTable.AllowUserToAddRows=false;
			mTable.AllowUserToDeleteRows=false;
			mTable.AllowUserToResizeRows=false;
			mTable.BackgroundColor=Color.White;
			mTable.RowHeadersVisible=false;
			mTable.SelectionMode=DataGridViewSelectionMode.FullRowSelect;
			mTable.GridColor=Color.White;
			mTable.ColumnHeadersVisible=true;
			
			DataGridViewTextBoxColumn c;
			
			// Three columns: the language name, the localized-skin marker, and a fill column that
			// takes the leftover width so the first two stay sized to their contents.
			c=new DataGridViewTextBoxColumn();
			c.Name="Language";
			c.HeaderText="Language";
			c.AutoSizeMode=DataGridViewAutoSizeColumnMode.AllCells;
			c.ReadOnly=true;
			c.DefaultCellStyle=new DataGridViewCellStyle();
			mTable.Columns.Add(c);
			
			c=new DataGridViewTextBoxColumn();
			c.Name="Localized";
			c.HeaderText="Localized Skins";
			c.AutoSizeMode=DataGridViewAutoSizeColumnMode.AllCells;
			c.ReadOnly=true;
			mTable.Columns.Add(c);
			
			c=new DataGridViewTextBoxColumn();
			c.Name="Filler";
			c.HeaderText="";
			c.AutoSizeMode=DataGridViewAutoSizeColumnMode.Fill;
			c.ReadOnly=true;
			mTable.Columns.Add(c);
			
			this.SetControlProperty(mHide,"savevalue",true);
			
			// Must run after the columns exist, because LoadTable addresses cells by column name.
			LoadTable();
		}
		
		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}
		
		public override DialogPropertyPath GetSyncName(Control c)
		{
			if(c==mTable) {
				return new DialogPropertyPath("prop","xml:lang");
			}
			return base.GetSyncName(c);
		}
		
		protected override bool OnControlClicked(Control c)
		{
			// The current selection string is read before the rebuild and applied to the new rows
			// after it.
			if(c==mHide) {
				string s=GetControlString(mTable);
				LoadTable();
				SetControl(mTable,s);
				return true;
			}
			return base.OnControlClicked(c);
		}
		
		protected override void OnSelectedIndexChanged(Control c)
		{
			base.OnSelectedIndexChanged(c);
		}
		
		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
		}
		
		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
		}
		
		/// <summary>
		/// Fill the table with the default entry and the known languages
		/// </summary>
		protected void LoadTable()
		{
			// Fetched once and searched for each language below.
			UrlList skins=MimicProject.GetLangaugeSkins();
			
			InSetControl++;
		
			mTable.SuspendLayout();
			mTable.Rows.Clear();
			
			// The index is read before Add, so it points at the new row; after Clear it is 0 for
			// the default row.
			int i=mTable.RowCount;
			mTable.Rows.Add();
			DataGridViewRow r=mTable.Rows[i];
			
			DataGridViewTextBoxCell cell;
			cell=r.Cells["Language"] as DataGridViewTextBoxCell;
			cell.Value=SharedStrings.DefaultValue;
			cell.Tag="$default$";
			
			// A language without dictionaries is skipped only while the hide box is checked, and
			// "none" is exempt from that rule. HideNone is the only thing that drops "none".
			foreach(XmlLanguage l in XmlLanguageManager.Shared) {
				
				// languages without spell check dictionaries are left out 
				// when the user asked to hide them. 
				if(l.SSCEDictionaries.Count==0 && l.Code!="none") {
					if(mHide.Checked) continue;
				}
				
				if(mHideNone && l.Code=="none") {
					continue;
				}
				
				i=mTable.RowCount;
				mTable.Rows.Add();
				r=mTable.Rows[i];
				
				cell=r.Cells["Language"] as DataGridViewTextBoxCell;
				cell.Value=l.Language;
				cell.Tag=l.Code;
				
				// Bold marks spell check support, as the label states; "none" is bolded as well.
				if(l.SSCEDictionaries.Count>0 || l.Code=="none") {
					cell.Style=new DataGridViewCellStyle();
					cell.Style.Font=new Font(this.Font,FontStyle.Bold);
				}
				
				// The "none" row gets no Localized value or tag. Other rows show yes only when
				// FindLanguageSkinFile finds a skin for the code in the list fetched above.
				if(l.Code!="none") {
					cell=r.Cells["Localized"] as DataGridViewTextBoxCell;
					Url px=MimicProject.FindLanguageSkinFile(skins,l.Code);
					if(px!=null) {
						cell.Value=SharedStrings.DialogYes;
					}
					cell.Tag=l.Code;
				}
			}
			
			mTable.ResumeLayout(true);
			
			// Lowered to match the increment made before the rows were rebuilt.
			InSetControl--;
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds only the label, the table and the checkbox; the columns and rows are set up later
		/// in OnDialogInit.
		/// </summary>
		private void InitializeComponent()
		{
			this.mLabel = new System.Windows.Forms.Label();
			this.mTable = new System.Windows.Forms.DataGridView();
			this.mHide = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// mLabel
			// 
			this.mLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.mLabel.Location = new System.Drawing.Point(12, 9);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(443, 36);
			this.mLabel.TabIndex = 0;
			this.mLabel.Text = "Languages supported by the spell checker are displayed in bold.";
			// 
			// mTable
			// 
			this.mTable.AllowUserToAddRows = false;
			this.mTable.AllowUserToDeleteRows = false;
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left)));
			this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mTable.Location = new System.Drawing.Point(16, 71);
			this.mTable.Name = "mTable";
			this.mTable.ReadOnly = true;
			this.mTable.Size = new System.Drawing.Size(359, 172);
			this.mTable.TabIndex = 1;
			// 
			// mHide
			// 
			this.mHide.AutoSize = true;
			this.mHide.Location = new System.Drawing.Point(16, 48);
			this.mHide.Name = "mHide";
			this.mHide.Size = new System.Drawing.Size(232, 17);
			this.mHide.TabIndex = 2;
			this.mHide.Text = "Hide languages with no spell check support";
			this.mHide.UseVisualStyleBackColor = true;
			// 
			// XmlLanguageDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(467, 266);
			this.Controls.Add(this.mHide);
			this.Controls.Add(this.mTable);
			this.Controls.Add(this.mLabel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(407, 234);
			this.Name = "XmlLanguageDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Language";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
