/*
 * Edits font settings. There are text boxes for family and size, each paired with a list picker,
 * plus bold, italic and underline check boxes and a color picker. OnDialogInit fills the family
 * list with installed fonts and the size list with fixed point sizes, then wires handlers that
 * keep each text box and its list in step. The shared InSetControl counter stops those paired
 * handlers from re-triggering each other. On validation the family list's choice is copied into
 * the text box, the base checks run, and then the size is range-checked.
 */
namespace TELTATRO.CaptureEditorKit
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using TELTATRO;
	using TELTATRO.CommonInterfacesKit;
	using TELTATRO.CoreKit;
	using TELTATRO.ControlsKit;
	using TELTATRO.XmlKit;
	using TELTATRO.AppKit;

	public class TextFontDialogPage : Dialog
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label2;
		private TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip sync_attribute_Color;
		private System.Windows.Forms.CheckBox sync_attribute_FontBold;
		private System.Windows.Forms.CheckBox sync_attribute_FontItalic;
		private FontFamilyListBox mFamilyList;
		private System.Windows.Forms.ListBox mSizeList;
		private System.Windows.Forms.TextBox sync_attribute_FontSize;
		private System.Windows.Forms.TextBox sync_attribute_FontFamily;
		private System.Windows.Forms.CheckBox sync_attribute_Underline;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) 
                components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Drawing.StringFormat familyStringFormat = new System.Drawing.StringFormat();
            this.label2 = new System.Windows.Forms.Label();
            this.sync_attribute_Color = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.sync_attribute_FontBold = new System.Windows.Forms.CheckBox();
            this.sync_attribute_FontItalic = new System.Windows.Forms.CheckBox();
            this.mFamilyList = new TELTATRO.ControlsKit.FontFamilyListBox();
            this.mSizeList = new System.Windows.Forms.ListBox();
            this.sync_attribute_FontSize = new System.Windows.Forms.TextBox();
            this.sync_attribute_FontFamily = new System.Windows.Forms.TextBox();
            this.sync_attribute_Underline = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Color:";
            // 
            // sync_attribute_Color
            // 
            this.sync_attribute_Color.AddAsIs = true;
            this.sync_attribute_Color.AddDefault = true;
            this.sync_attribute_Color.AddTransparent = false;
            this.sync_attribute_Color.AllowMerge = false;
            this.sync_attribute_Color.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_Color.ColorSource = null;
            this.sync_attribute_Color.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_Color.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_Color.Location = new System.Drawing.Point(47, 13);
            this.sync_attribute_Color.Name = "sync_attribute_Color";
            this.sync_attribute_Color.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_Color.TabIndex = 1;
            this.sync_attribute_Color.TabStop = true;
            this.sync_attribute_Color.Text = "colorToolStripDropDownButtonToolStrip1";
            this.sync_attribute_Color.Value = null;
            // 
            // sync_attribute_FontBold
            // 
            this.sync_attribute_FontBold.AutoSize = true;
            this.sync_attribute_FontBold.Location = new System.Drawing.Point(15, 41);
            this.sync_attribute_FontBold.Name = "sync_attribute_FontBold";
            this.sync_attribute_FontBold.Size = new System.Drawing.Size(47, 17);
            this.sync_attribute_FontBold.TabIndex = 4;
            this.sync_attribute_FontBold.Text = "Bold";
            this.sync_attribute_FontBold.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_FontItalic
            // 
            this.sync_attribute_FontItalic.AutoSize = true;
            this.sync_attribute_FontItalic.Location = new System.Drawing.Point(15, 64);
            this.sync_attribute_FontItalic.Name = "sync_attribute_FontItalic";
            this.sync_attribute_FontItalic.Size = new System.Drawing.Size(48, 17);
            this.sync_attribute_FontItalic.TabIndex = 5;
            this.sync_attribute_FontItalic.Text = "Italic";
            this.sync_attribute_FontItalic.UseVisualStyleBackColor = true;
            // 
            // mFamilyList
            // 
            this.mFamilyList.AddAsIsItem = false;
            this.mFamilyList.AddDefaultItem = true;
            this.mFamilyList.AddGeneric = true;
            this.mFamilyList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.mFamilyList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.mFamilyList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.mFamilyList.FormattingEnabled = true;
            this.mFamilyList.HotIndex = -1;
            this.mFamilyList.Location = new System.Drawing.Point(114, 37);
            this.mFamilyList.Name = "mFamilyList";
            this.mFamilyList.Size = new System.Drawing.Size(220, 211);
            familyStringFormat.Alignment = System.Drawing.StringAlignment.Near;
            familyStringFormat.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
            familyStringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            familyStringFormat.LineAlignment = System.Drawing.StringAlignment.Near;
            familyStringFormat.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.mFamilyList.StringFormat = familyStringFormat;
            this.mFamilyList.TabIndex = 7;
            this.mFamilyList.Value = null;
            // 
            // mSizeList
            // 
            this.mSizeList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));

            this.mSizeList.FormattingEnabled = true;
            this.mSizeList.IntegralHeight = false;
            this.mSizeList.Location = new System.Drawing.Point(340, 37);
            this.mSizeList.Name = "mSizeList";
            this.mSizeList.Size = new System.Drawing.Size(74, 211);
            this.mSizeList.TabIndex = 8;
            // 
            // sync_attribute_FontSize
            // 
            this.sync_attribute_FontSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));

            this.sync_attribute_FontSize.Location = new System.Drawing.Point(340, 11);
            this.sync_attribute_FontSize.Name = "sync_attribute_FontSize";
            this.sync_attribute_FontSize.Size = new System.Drawing.Size(74, 20);
            this.sync_attribute_FontSize.TabIndex = 3;
            // 
            // sync_attribute_FontFamily
            // 
            this.sync_attribute_FontFamily.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));

            this.sync_attribute_FontFamily.Location = new System.Drawing.Point(114, 11);
            this.sync_attribute_FontFamily.Name = "sync_attribute_FontFamily";
            this.sync_attribute_FontFamily.Size = new System.Drawing.Size(220, 20);
            this.sync_attribute_FontFamily.TabIndex = 2;
            // 
            // sync_attribute_Underline
            // 
            this.sync_attribute_Underline.AutoSize = true;
            this.sync_attribute_Underline.Location = new System.Drawing.Point(15, 87);
            this.sync_attribute_Underline.Name = "sync_attribute_Underline";
            this.sync_attribute_Underline.Size = new System.Drawing.Size(71, 17);
            this.sync_attribute_Underline.TabIndex = 6;
            this.sync_attribute_Underline.Text = "Underline";
            this.sync_attribute_Underline.UseVisualStyleBackColor = true;
            // 
            // TextFontDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(426, 258);
            this.Controls.Add(this.sync_attribute_Underline);
            this.Controls.Add(this.sync_attribute_FontFamily);
            this.Controls.Add(this.sync_attribute_FontSize);
            this.Controls.Add(this.mSizeList);
            this.Controls.Add(this.mFamilyList);
            this.Controls.Add(this.sync_attribute_FontItalic);
            this.Controls.Add(this.sync_attribute_FontBold);
            this.Controls.Add(this.sync_attribute_Color);
            this.Controls.Add(this.label2);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(434, 176);
            this.Name = "TextFontDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Font";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Only builds the controls. The list contents and the change handlers are added later, in
		/// OnDialogInit.
		/// </summary>
		public TextFontDialogPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            // pickers
            mFamilyList.AddDefaultItem = true;
            // These run after InitializeComponent, so they override the designer's settings: an
            // as-is entry is added and generic families are left out.
            mFamilyList.AddAsIsItem = true;
            mFamilyList.AddGeneric = false;
            mFamilyList.LoadWithInstalledFonts();

            // size
            AddDefaultList(mSizeList);
            // The default and as-is entries are added before the point sizes, so they head the
            // list.
            AddAsIsList(mSizeList);
            AddList(mSizeList, "6pt");
            AddList(mSizeList, "7pt");
            AddList(mSizeList, "8pt");
            AddList(mSizeList, "9pt");
            AddList(mSizeList, "10pt");
            AddList(mSizeList, "11pt");
            AddList(mSizeList, "12pt");
            AddList(mSizeList, "14pt");
            AddList(mSizeList, "16pt");
            AddList(mSizeList, "18pt");
            AddList(mSizeList, "20pt");
            AddList(mSizeList, "22pt");
            AddList(mSizeList, "24pt");
            AddList(mSizeList, "26pt");
            AddList(mSizeList, "28pt");
            AddList(mSizeList, "30pt");
            AddList(mSizeList, "36pt");
            AddList(mSizeList, "48pt");
            AddList(mSizeList, "96pt");

            // The handlers are wired in pairs, text box to list and list to text box, and each
            // pair depends on InSetControl to break the loop.
            sync_attribute_FontSize.TextChanged += new EventHandler(sync_attribute_FontSize_TextChanged);
            mSizeList.SelectedIndexChanged += new EventHandler(mSizeList_SelectedIndexChanged);
            sync_attribute_FontFamily.TextChanged += new EventHandler(sync_attribute_FontFamily_TextChanged);
            mFamilyList.SelectedIndexChanged += new EventHandler(mFamilyList_SelectedIndexChanged);
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            // handle list first
            string val = GetControlString(mFamilyList);
            // A prefix match completes partial typing. Typing "Ari" with "Arial" selected in the
            // list turns the box into "Arial". Empty text matches any non-null value, because
            // StartsWith("") is true.
            if (val != null && val.StartsWith(sync_attribute_FontFamily.Text))
            {
                sync_attribute_FontFamily.Text = val;
            }
            base.OnValidateInput(e);
            // If base validation has already cancelled, the size is not checked.
            if (e.Cancel)
                return;

            // validate font size
            Value sizeValue = new Value(sync_attribute_FontSize.Text);
            // Both bounds are inclusive, so 1638 passes and 1639 fails. A failure reports the
            // message, flags the size box and keeps the dialog from accepting.
            if (sizeValue.NumberValue < 0 || sizeValue.NumberValue > 1638)
            {
                string error = "Invalid font size";
                UA.ReportException(error);
                ShowValidationError(sync_attribute_FontSize);
                e.Cancel = true;
            }
        }

        private void mFamilyList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A positive counter means a paired handler is setting this control right now, so the
            // change is ignored.
            if (InSetControl > 0)
                return;

            object val = GetControl(mFamilyList);
            ++InSetControl;
            // A MultiplePropertyValue, or no value at all, blanks the text box instead of showing
            // text.
            if (val is MultiplePropertyValue)
            {
                sync_attribute_FontFamily.Text = "";
            }
            else if (val != null)
            {
                sync_attribute_FontFamily.Text = val.ToString();
            }
            else
            {
                sync_attribute_FontFamily.Text = "";
            }
            --InSetControl;
        }

        private void mSizeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (InSetControl > 0)
                return;

            object val = GetControl(mSizeList);
            ++InSetControl;
            if (val is MultiplePropertyValue)
            {
                sync_attribute_FontSize.Text = "";
            }
            else if (val != null)
            {
                sync_attribute_FontSize.Text = val.ToString();
            }
            else
            {
                sync_attribute_FontSize.Text = "";
            }
            --InSetControl;
        }

        private void sync_attribute_FontFamily_TextChanged(object sender, EventArgs e)
        {
            if (InSetControl > 0)
                return;

            // The counter is raised before SelectedItem is set, so the list's SelectedIndexChanged
            // handler returns early and does not write back into this box.
            ++InSetControl;
            string custom = ((Control)sender).Text;
            foreach (object o in mFamilyList.Items)
            {
                DialogItem item = o as DialogItem;
                // The first item in list order whose value starts with the typed text is selected.
                // Items with a null value are skipped. If nothing matches, the current selection
                // stays.
                if (item.Value != null && item.Value.ToString().StartsWith(custom))
                {
                    mFamilyList.SelectedItem = o;
                    break;
                }
            }
            --InSetControl;
        }

        private void sync_attribute_FontSize_TextChanged(object sender, EventArgs e)
        {
            if (InSetControl > 0)
                return;

            ++InSetControl;
            string custom = ((Control)sender).Text;
            foreach (object o in mSizeList.Items)
            {
                DialogItem item = o as DialogItem;
                // Matching works the same way as for the family list. Among the point sizes,
                // typing "1" selects "10pt", because it is the first of them to start with "1".
                if (item.Value != null && item.Value.ToString().StartsWith(custom))
                {
                    mSizeList.SelectedItem = o;
                    break;
                }
            }
            --InSetControl;
        }
	}
}
