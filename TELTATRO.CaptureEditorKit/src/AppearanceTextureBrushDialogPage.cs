/*
 * A dialog page for picking an image from the owning pane view's resource images and a wrap mode
 * from a list, with a preview below. OnDialogInit attaches the wrap-mode list, builds the grid's
 * columns and fills it through LoadTable. The import button has the pane view insert a new image
 * resource, then reloads the grid with that resource selected. OnUpdateUI redraws the preview as a
 * rectangle while not in preview mode.
 */
namespace TELTATRO.CaptureEditorKit
{
	using System;
	using System.Xml;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using Microsoft.Win32;

	using TELTATRO;
	using TELTATRO.CoreKit;
	using TELTATRO.AppKit;
	using TELTATRO.MoviePlayerKit;
    using TELTATRO.CaptureEditorApi;

	/// <summary>
	/// Summary description for AppearanceTextureBrushDialogPage.
	/// </summary>
	public class AppearanceTextureBrushDialogPage : Dialog
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox mTopSplitPane;
		private TELTATRO.AppKit.CustomDataGridView sync_attribute_BackgroundTextureStyle;
		private EditorShapePreviewControl mPreview;
		private System.Windows.Forms.GroupBox mBottomSplitPane;
		private System.Windows.Forms.ListBox sync_attribute_BackgroundTextureWrapMode;
		private System.Windows.Forms.Button mAdd;
		private System.Windows.Forms.Label label1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public CaptureEditorPaneView CaptureEditorPaneView
		{
			get
			{
				// Yields null when no root dialog exists or when its top caller is not a
				// CaptureEditorPaneView.
				if (RootDialog == null) return null;
				return RootDialog.TopCaller as CaptureEditorPaneView;
			}
		}

		public AppearanceTextureBrushDialogPage()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the designer container; finalizer calls go
			// straight to the base.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit (e);

			AddList(sync_attribute_BackgroundTextureWrapMode, new WrapModeDialogItemList(true, true), true);

			CustomDataGridView grid = sync_attribute_BackgroundTextureStyle;

			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.AllowUserToResizeRows = true;
			grid.AllowUserToResizeColumns = true;
			grid.BorderStyle = BorderStyle.Fixed3D;
			grid.MultiSelect = false;
			grid.RowHeadersVisible = false;
			grid.BackgroundColor = Color.White;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			// LoadTable looks cells up by the names "Image", "Name" and "Source", so these column
			// names must stay in step with it.
			DataGridViewScaledImageColumn imageColumn = new DataGridViewScaledImageColumn();
			imageColumn.Name = "Image";
			imageColumn.HeaderText = "Image";

			grid.Columns.Add(imageColumn);
			grid.AddStandardTextColumn("Name", "Name");
			grid.AddStandardTextColumn("Source", "Source");
			grid.AddFillerColumn();

			// A null node leaves every image row unselected on first load.
			LoadTable(null);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible (e);
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput (e);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput (e);
		}

		protected override  bool OnControlClicked(Control e)
		{
			if (e == mAdd)
			{
				CaptureEditorPaneView view = this.CaptureEditorPaneView;
				// The returned node goes to LoadTable so the freshly inserted resource's row comes
				// back selected; returning true marks the click as handled.
				XmlNode nowNode = view.RunInsertNewImageResource(this); 
				this.LoadTable(nowNode);
				return true;
			}
			return base.OnControlClicked(e);
		}

		protected override  void OnUpdateUI(Control e)
		{
			// Skips preview redraws that happen only because focus moved.
			if (CommandRouter.InChangedFocusUpdate) return;

			if (!PreviewMode) 
			{
				mPreview.UpdatePreview("Rectangle");
			}
		}
		
		protected void LoadTable(XmlNode node) 
		{
			// InSetControl is raised for the whole rebuild and lowered at the end, with BeginLoad
			// and EndLoad paired inside it.
			InSetControl++;
			sync_attribute_BackgroundTextureStyle.BeginLoad();

			sync_attribute_BackgroundTextureStyle.Rows.Clear();

			// Two fixed rows always come first: a default row tagged null and an as-is row tagged
			// MultiplePropertyValue.Shared. With three resource images the grid holds five rows.
			DataGridViewRow row0 = AddRow(sync_attribute_BackgroundTextureStyle);
			row0.Cells["Image"].Tag = null;
			row0.Cells["Image"].Value = SharedStrings.DefaultValue;

			DataGridViewRow row1 = AddRow(sync_attribute_BackgroundTextureStyle);
			row1.Cells["Image"].Tag = MultiplePropertyValue.Shared;
			row1.Cells["Image"].Value = SharedStrings.AsIsCaption;

			foreach (TELTATRO.MoviePlayerKit.Shape shape in CaptureEditorPaneView.AllResourceImages)
			{
				DataGridViewRow row = AddRow(sync_attribute_BackgroundTextureStyle);
				// Only image rows get the taller height so thumbnails fit; the two fixed rows keep
				// the default.
				row.Height = 32;
				row.Cells["Image"].Value = shape.AsTextureBitmap;
				// The image cell's tag holds the shape's name, unlike the null and Shared tags on
				// the fixed rows.
				row.Cells["Image"].Tag = shape.AquireName();
				row.Cells["Name"].Value = shape.GetSourceAttributeString("Name", "");
				string url = shape.GetSourceAttributeString("Source", "");
				row.Cells["Source"].Value = new Url(url).ToUIString();

				// Selection matches by node reference, not by name or source.
				if (shape.XmlSource == node)
				{
					row.Selected = true;
				}
			}
			sync_attribute_BackgroundTextureStyle.EndLoad();
			InSetControl--;
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
			this.label2 = new System.Windows.Forms.Label();
			this.mTopSplitPane = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_BackgroundTextureWrapMode = new System.Windows.Forms.ListBox();
			this.mAdd = new System.Windows.Forms.Button();
			this.sync_attribute_BackgroundTextureStyle = new TELTATRO.AppKit.CustomDataGridView();
			this.mPreview = new TELTATRO.CaptureEditorKit.EditorShapePreviewControl();
			this.mBottomSplitPane = new System.Windows.Forms.GroupBox();
			this.mTopSplitPane.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_BackgroundTextureStyle)).BeginInit();
			this.mBottomSplitPane.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(349, 35);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(66, 13);
			this.label2.TabIndex = 24;
			this.label2.Text = "Wrap Mode:";
			// 
			// mTopSplitPane
			// 
			this.mTopSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mTopSplitPane.Controls.Add(this.label1);
			this.mTopSplitPane.Controls.Add(this.sync_attribute_BackgroundTextureWrapMode);
			this.mTopSplitPane.Controls.Add(this.mAdd);
			this.mTopSplitPane.Controls.Add(this.sync_attribute_BackgroundTextureStyle);
			this.mTopSplitPane.Controls.Add(this.label2);
			this.mTopSplitPane.Location = new System.Drawing.Point(12, 12);
			this.mTopSplitPane.Name = "mTopSplitPane";
			this.mTopSplitPane.Size = new System.Drawing.Size(480, 342);
			this.mTopSplitPane.TabIndex = 1;
			this.mTopSplitPane.TabStop = false;
			this.mTopSplitPane.Text = "Image";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(95, 13);
			this.label1.TabIndex = 29;
			this.label1.Text = "Resource Objects:";
			// 
			// sync_attribute_BackgroundTextureWrapMode
			// 
			this.sync_attribute_BackgroundTextureWrapMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_BackgroundTextureWrapMode.FormattingEnabled = true;
			this.sync_attribute_BackgroundTextureWrapMode.Location = new System.Drawing.Point(352, 51);
			this.sync_attribute_BackgroundTextureWrapMode.Name = "sync_attribute_BackgroundTextureWrapMode";
			this.sync_attribute_BackgroundTextureWrapMode.Size = new System.Drawing.Size(109, 108);
			this.sync_attribute_BackgroundTextureWrapMode.TabIndex = 28;
			// 
			// mAdd
			// 
			this.mAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mAdd.Location = new System.Drawing.Point(352, 174);
			this.mAdd.Name = "mAdd";
			this.mAdd.Size = new System.Drawing.Size(109, 23);
			this.mAdd.TabIndex = 27;
			this.mAdd.Text = "Import Image...";
			this.mAdd.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_BackgroundTextureStyle
			// 
			this.sync_attribute_BackgroundTextureStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_BackgroundTextureStyle.AutoCommitCheckBoxes = false;
			this.sync_attribute_BackgroundTextureStyle.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.sync_attribute_BackgroundTextureStyle.AutoSaveSettings = true;
			this.sync_attribute_BackgroundTextureStyle.AutoSelectOnRightClick = true;
			this.sync_attribute_BackgroundTextureStyle.BackgroundColor = System.Drawing.Color.White;
			this.sync_attribute_BackgroundTextureStyle.BorderColor = System.Drawing.Color.DarkGray;
			this.sync_attribute_BackgroundTextureStyle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sync_attribute_BackgroundTextureStyle.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.sync_attribute_BackgroundTextureStyle.DisplayRowIndeces = false;
			this.sync_attribute_BackgroundTextureStyle.HandleClipboardCommands = true;
			this.sync_attribute_BackgroundTextureStyle.ListValueColumn = null;
			this.sync_attribute_BackgroundTextureStyle.Location = new System.Drawing.Point(18, 42);
			this.sync_attribute_BackgroundTextureStyle.Name = "sync_attribute_BackgroundTextureStyle";
			this.sync_attribute_BackgroundTextureStyle.RemoveRowsOnDelete = false;
			this.sync_attribute_BackgroundTextureStyle.RemoveSelectedRowsOnDelete = false;
			stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
			stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
			stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
			this.sync_attribute_BackgroundTextureStyle.RowIndexFormat = stringFormat1;
			this.sync_attribute_BackgroundTextureStyle.RowIndexFormatRightMargin = 5;
			this.sync_attribute_BackgroundTextureStyle.SaveColumnOrder = true;
			this.sync_attribute_BackgroundTextureStyle.Size = new System.Drawing.Size(316, 283);
			this.sync_attribute_BackgroundTextureStyle.SupportsFind = false;
			this.sync_attribute_BackgroundTextureStyle.SupportsReplace = false;
			this.sync_attribute_BackgroundTextureStyle.SyncXml = false;
			this.sync_attribute_BackgroundTextureStyle.SyncXmlChild = "Node";
			this.sync_attribute_BackgroundTextureStyle.SyncXmlFromChildValues = false;
			this.sync_attribute_BackgroundTextureStyle.SyncXmlRoot = "Root";
			this.sync_attribute_BackgroundTextureStyle.TabIndex = 26;
			this.sync_attribute_BackgroundTextureStyle.UpdateSelectedCheckBoxesInBulk = false;
			this.sync_attribute_BackgroundTextureStyle.WithinInit = false;
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(18, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(443, 91);
			this.mPreview.TabIndex = 43;
			// 
			// mBottomSplitPane
			// 
			this.mBottomSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mBottomSplitPane.Controls.Add(this.mPreview);
			this.mBottomSplitPane.Location = new System.Drawing.Point(12, 360);
			this.mBottomSplitPane.Name = "mBottomSplitPane";
			this.mBottomSplitPane.Size = new System.Drawing.Size(480, 116);
			this.mBottomSplitPane.TabIndex = 44;
			this.mBottomSplitPane.TabStop = false;
			this.mBottomSplitPane.Text = "Preview";
			// 
			// AppearanceTextureBrushDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(504, 488);
			this.Controls.Add(this.mBottomSplitPane);
			this.Controls.Add(this.mTopSplitPane);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(462, 512);
			this.Name = "AppearanceTextureBrushDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Texture Brush";
			this.mTopSplitPane.ResumeLayout(false);
			this.mTopSplitPane.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_BackgroundTextureStyle)).EndInit();
			this.mBottomSplitPane.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

    }
}
