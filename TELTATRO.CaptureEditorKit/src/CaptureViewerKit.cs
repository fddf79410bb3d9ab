/*
 * Provides two dialog pages and one undoable change. The system brush page sets up a one-column
 * image grid on init and loads it: two fixed rows for the default and "as is" values, then one row
 * per texture file found under the Basic texture folder, each tagged with its path relative to the
 * Texture folder. The edge effects page offers an effect list, four edge check boxes and wave size
 * fields, and rebuilds its preview from those values when shown and on later UI updates.
 * ToggleAnchorChange undoes an anchor toggle by running it again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using TELTATRO.AppKit;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CaptureControllerKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlTextApi;
using TELTATRO.XmlFormatKit;

using TELTATRO.SpellCheckKit;

namespace TELTATRO.CaptureEditorKit {
	/// <summary>
	/// Dialog page that lists the texture choices in a grid, where each row keeps its value in the
	/// tag of its Image cell.
	/// </summary>
	public class AppearanceTextureSystemBrushDialogPage : Dialog {
		private System.ComponentModel.IContainer components;
    	private System.Windows.Forms.GroupBox mTopSplitPane;
    	private CustomDataGridView sync_attribute_BackgroundSystemTextureStyle;
    	private EditorShapePreviewControl mPreview;
		private GroupBox mBottomSplitPane;
		private Label label1;
		/// <summary>
		/// Texture file list for this page instance, filled on the first LoadTable call and left as
		/// is afterwards.
		/// </summary>
		private UrlList smFiles;

		#region Constructor, destructor & dispose
		protected override void Dispose(bool disposing) {
			// The container is disposed only on an explicit dispose, while the base class is
			// disposed in both cases.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The top group stretches only in width, while the grid inside it, the bottom group and
		/// the preview grow in both directions when the page is resized.
		/// </summary>
		private void InitializeComponent() {
			this.mTopSplitPane = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.sync_attribute_BackgroundSystemTextureStyle = new TELTATRO.AppKit.CustomDataGridView();
			this.mPreview = new EditorShapePreviewControl();
			this.mBottomSplitPane = new System.Windows.Forms.GroupBox();
			this.mTopSplitPane.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_BackgroundSystemTextureStyle)).BeginInit();
			this.mBottomSplitPane.SuspendLayout();
			this.SuspendLayout();
			// 
			// mTopSplitPane
			// 
			this.mTopSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.mTopSplitPane.Controls.Add(this.label1);
			this.mTopSplitPane.Controls.Add(this.sync_attribute_BackgroundSystemTextureStyle);
			this.mTopSplitPane.Location = new System.Drawing.Point(12, 12);
			this.mTopSplitPane.Name = "mTopSplitPane";
			this.mTopSplitPane.Size = new System.Drawing.Size(475, 342);
			this.mTopSplitPane.TabIndex = 1;
			this.mTopSplitPane.TabStop = false;
			this.mTopSplitPane.Text = "Image";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(15, 25);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 13);
			this.label1.TabIndex = 29;
			this.label1.Text = "System Texture Images:";
			// 
			// sync_attribute_BackgroundSystemTextureStyle
			// 
			this.sync_attribute_BackgroundSystemTextureStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.sync_attribute_BackgroundSystemTextureStyle.AutoCommitCheckBoxes = false;
			this.sync_attribute_BackgroundSystemTextureStyle.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.sync_attribute_BackgroundSystemTextureStyle.AutoSaveSettings = true;
			this.sync_attribute_BackgroundSystemTextureStyle.AutoSelectOnRightClick = true;
			this.sync_attribute_BackgroundSystemTextureStyle.BackgroundColor = System.Drawing.Color.White;
			this.sync_attribute_BackgroundSystemTextureStyle.BorderColor = System.Drawing.Color.DarkGray;
			this.sync_attribute_BackgroundSystemTextureStyle.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sync_attribute_BackgroundSystemTextureStyle.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.sync_attribute_BackgroundSystemTextureStyle.DisplayRowIndeces = false;
			this.sync_attribute_BackgroundSystemTextureStyle.HandleClipboardCommands = true;
			this.sync_attribute_BackgroundSystemTextureStyle.ListValueColumn = ((string)(null));
			this.sync_attribute_BackgroundSystemTextureStyle.Location = new System.Drawing.Point(18, 41);
			this.sync_attribute_BackgroundSystemTextureStyle.Name = "sync_attribute_BackgroundSystemTextureStyle";
			this.sync_attribute_BackgroundSystemTextureStyle.RemoveRowsOnDelete = false;
			this.sync_attribute_BackgroundSystemTextureStyle.RemoveSelectedRowsOnDelete = false;
            StringFormat f = new StringFormat();
            f.Alignment = StringAlignment.Far;
            f.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            f.LineAlignment = StringAlignment.Center;
            f.Trimming = StringTrimming.Character;
			this.sync_attribute_BackgroundSystemTextureStyle.RowIndexFormat = f;
			this.sync_attribute_BackgroundSystemTextureStyle.RowIndexFormatRightMargin = 5;
			this.sync_attribute_BackgroundSystemTextureStyle.SaveColumnOrder = true;
			this.sync_attribute_BackgroundSystemTextureStyle.Size = new System.Drawing.Size(438, 274);
			this.sync_attribute_BackgroundSystemTextureStyle.SupportsFind = false;
			this.sync_attribute_BackgroundSystemTextureStyle.SupportsReplace = false;
			this.sync_attribute_BackgroundSystemTextureStyle.SyncXml = false;
			this.sync_attribute_BackgroundSystemTextureStyle.SyncXmlChild = "Node";
			this.sync_attribute_BackgroundSystemTextureStyle.SyncXmlFromChildValues = false;
			this.sync_attribute_BackgroundSystemTextureStyle.SyncXmlRoot = "Root";
			this.sync_attribute_BackgroundSystemTextureStyle.TabIndex = 26;
			this.sync_attribute_BackgroundSystemTextureStyle.UpdateSelectedCheckBoxesInBulk = false;
			this.sync_attribute_BackgroundSystemTextureStyle.WithinInit = false;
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
			this.mPreview.Size = new System.Drawing.Size(438, 81);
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
			this.mBottomSplitPane.Size = new System.Drawing.Size(475, 106);
			this.mBottomSplitPane.TabIndex = 44;
			this.mBottomSplitPane.TabStop = false;
			this.mBottomSplitPane.Text = "Preview";
			// 
			// AppearanceTextureSystemBrushDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(499, 478);
			this.Controls.Add(this.mBottomSplitPane);
			this.Controls.Add(this.mTopSplitPane);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(462, 512);
			this.Name = "AppearanceTextureSystemBrushDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "System Brush";
			this.mTopSplitPane.ResumeLayout(false);
			this.mTopSplitPane.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_BackgroundSystemTextureStyle)).EndInit();
			this.mBottomSplitPane.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public CaptureEditorPaneView CaptureEditorPaneView {
			// This returns null until the page has a root dialog, and also when the top caller is
			// not a CaptureEditorPaneView.
			get {
				if (RootDialog == null)
					return null;
				return RootDialog.TopCaller as CaptureEditorPaneView;
			}
		}

    	public AppearanceTextureSystemBrushDialogPage() {
			//
			// InitializeComponent() is required by the VS designer
			//
			InitializeComponent();
		}

		/// <summary>
		/// The grid is configured and its Image column added before LoadTable runs, because
		/// LoadTable addresses every cell by the column name "Image".
		/// </summary>
		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			CustomDataGridView table = sync_attribute_BackgroundSystemTextureStyle;
			table.AllowUserToAddRows = false;
			table.AllowUserToDeleteRows = false;
			table.AllowUserToResizeRows = true;
      		table.AllowUserToResizeColumns = true;
			table.BorderStyle = BorderStyle.Fixed3D;
			table.MultiSelect = false;
			table.RowHeadersVisible = false;
			table.BackgroundColor = Color.White;
			table.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			DataGridViewScaledImageColumn column;
			column					= new DataGridViewScaledImageColumn();
	        column.Name				= "Image";
	        column.HeaderText		= "System Texture";
	        column.Width			= 300;

       		table.Columns.Add(column);
			// The filler column is added after the image column so the 300-pixel texture column
			// keeps its width.
			table.AddFillerColumn();
			LoadTable();
		}

		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
		}

		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(CancelEventArgs e) {
			base.OnValidateInput(e);
		}

		protected override bool OnControlClicked(Control e) {
			return base.OnControlClicked(e);
		}

		protected override void OnUpdateUI(Control e) {
      		// Focus-change updates are skipped. The preview is redrawn as a rectangle only when
      		// the page itself is not in preview mode.
      		if (CommandRouter.InChangedFocusUpdate)
        			return;

      		if (!PreviewMode)
				mPreview.UpdatePreview("Rectangle");
		}
    
		#region Internal
  		protected void LoadTable() {
      		// InSetControl is raised around the reload so the row changes made here are treated as
      		// set by code, not by the user. It must drop back by one at the end.
      		this.InSetControl++;
      		sync_attribute_BackgroundSystemTextureStyle.BeginLoad();

			// Clearing first means a repeated call rebuilds the list instead of adding to the rows
			// already there.
			sync_attribute_BackgroundSystemTextureStyle.Rows.Clear();

      		DataGridViewRow r;

			// The first two rows are fixed: a null tag stands for the default value and the shared
			// marker stands for "as is". Texture rows follow, tagged with their relative path.
			r						= base.AddRow(sync_attribute_BackgroundSystemTextureStyle);
        		r.Cells["Image"].Tag	 	= null;
        		r.Cells["Image"].Value		= SharedStrings.DefaultValue;

        	r						= base.AddRow(sync_attribute_BackgroundSystemTextureStyle);
        		r.Cells["Image"].Tag	 	= MultiplePropertyValue.Shared;
        		r.Cells["Image"].Value		= SharedStrings.AsIsCaption;

			// Used only to rewrite each file's path; the files themselves are collected from the
			// Basic subfolder below it.
			IUrl baseUrl = new Url("resources:Images/Texture/");
			
			// The file list is collected once and kept in the field, so later reloads reuse it
			// instead of scanning the resources again.
			if (smFiles == null) {
				smFiles = FileSystem.Shared.CollectFiles(new Url("resources:Images/Texture/Basic"), "*.jpg;*.png;*.bmp;*.gif", FileTreeOperation.Relative);	
			}
			
			// Each preview image is requested at 100 by 50 pixels, and the same height sets the
			// row height below.
			Size size = new System.Drawing.Size(100,50);
	
			DataGridViewRow row;
			Url url;
			
			foreach (IUrl file in smFiles) {
				row = base.AddRow(sync_attribute_BackgroundSystemTextureStyle);
				row.Height = 32;
				// Files are collected relative to the Basic folder, but each row's tag holds the
				// path relative to the parent Texture folder, so the stored value keeps its
				// subfolder name.
				url = file.ToRelative( baseUrl);
				
        		// The preview is built from the file as collected, while the tag gets the path
        		// rewritten against baseUrl.
        		row.Cells["Image"].Value	= TELTATRO.AppKit.ExternalImageManager.Shared.GetTexturePreview(file, size, PreviewShapeType.None);
        		row.Cells["Image"].Tag	 	= url.ToString();

				// The row height follows the 100x50 preview size plus 4, so each texture row ends
				// up 54 pixels tall. This replaces the 32 set above.
				row.Height = size.Height + 4;								
			}

      		// EndLoad runs before InSetControl drops back, so anything it triggers still counts as
      		// set by code.
      		sync_attribute_BackgroundSystemTextureStyle.EndLoad();
      		this.InSetControl--;
		}

		#endregion
	}

	/// <summary>
	/// Undoable change that flips one named anchor on a shape, holding the shape and name it was
	/// given at construction.
	/// </summary>
	public class ToggleAnchorChange : Change {
		private readonly IAnchorableShape mShape;
		private readonly string mAnchorName;

		public ToggleAnchorChange(IAnchorableShape shape, string anchorName) {
			mShape = shape;
			mAnchorName = anchorName;
		}

		/// <summary>
		/// Each call flips the anchor, so two calls in a row bring the shape back to where it
		/// started.
		/// </summary>
		public override void Do() {
			mShape.ToggleAnchor(mAnchorName);
		}

		/// <summary>
		/// Toggling is its own inverse, so undo runs the same toggle again. This holds only if Do
		/// and Undo alternate on the same shape and anchor name.
		/// </summary>
		public override void Undo() {
			Do();
		}
	}

	/// <summary>
	/// Dialog page for an edge effect: it has an effect list, the edges it applies to, and a wave
	/// length and height, with a preview of an image shape.
	/// </summary>
	public class EdgeEffectsDialogPage : Dialog {
		#region Locals
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label mLabel;
		private System.Windows.Forms.ComboBox sync_attribute_EdgeEffect;
		private System.Windows.Forms.CheckBox sync_attribute_TopEdgeEffect;
		private System.Windows.Forms.CheckBox sync_attribute_LeftEdgeEffect;
    	private System.Windows.Forms.CheckBox sync_attribute_RightEdgeEffect;
    	private System.Windows.Forms.CheckBox sync_attribute_BottomEdgeEffect;
    	private System.Windows.Forms.GroupBox group1;
    	private System.Windows.Forms.Label label1;
    	private System.Windows.Forms.Label label2;
    	private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_WaveLength;
    	private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_WaveHeight;
    	/// <summary>
    	/// Set to an image shape again on every UpdatePreview call, so no shape type set elsewhere
    	/// lasts past the next update.
    	/// </summary>
    	private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mPreview;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		#endregion
 
		#region Constructor, destructor & dispose
		public EdgeEffectsDialogPage() {
			//
			// InitializeComponent() is required by the VS designer
			//
      		InitializeComponent();
		}

		#endregion

		#region Behavior

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);

			// The default entry is added before "torn", so it comes first in the list.
			AddDefaultList(sync_attribute_EdgeEffect);
			AddList(sync_attribute_EdgeEffect, "torn", "Torn");

			// Wave length and height are limited to 1 through 500 here, after the designer code
			// has run.
			sync_attribute_WaveHeight.Minimum = 1;
			sync_attribute_WaveHeight.Maximum = 500;
			sync_attribute_WaveLength.Minimum = 1;
			sync_attribute_WaveLength.Maximum = 500;
		}

		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
			// Each time the page is shown, the preview is rebuilt from the controls' current
			// values.
			UpdatePreview();
		}

		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(CancelEventArgs e) {
			base.OnValidateInput(e);
		}

		protected override void OnUpdateUI(Control e) {
			// A null control or a focus-only update does not trigger a redraw. The first preview
			// is drawn when the page becomes visible.
			if (CommandRouter.InChangedFocusUpdate || e==null)
				return;
			
			UpdatePreview();
		}

      	protected override void OnSelectedIndexChanged(Control e) {
			// Choosing an effect while no edge is ticked turns on all four edges, so a newly
			// chosen effect is never left applying to nothing. Choosing the blank default entry
			// leaves the check boxes as they are. This branch returns early, so the base handler
			// never sees changes from this combo box.
			if (e==sync_attribute_EdgeEffect) {
		      	string edge=GetControlString(sync_attribute_EdgeEffect);
		      	// Example: picking "torn" with all four boxes clear ticks all four; picking it
		      	// with only Top ticked changes nothing.
		      	if (!(string.IsNullOrEmpty(edge) || sync_attribute_LeftEdgeEffect.Checked || sync_attribute_RightEdgeEffect.Checked || sync_attribute_TopEdgeEffect.Checked || sync_attribute_BottomEdgeEffect.Checked)) {
		      		sync_attribute_LeftEdgeEffect.Checked=true;
		      		sync_attribute_RightEdgeEffect.Checked=true;
		      		sync_attribute_TopEdgeEffect.Checked=true;
		      		sync_attribute_BottomEdgeEffect.Checked=true;
		      	}
		      	return ;
			}
		      
			base.OnSelectedIndexChanged(e);
		}
		#endregion
    protected void UpdatePreview() {
			// The preview is rebuilt on every call: the shape is set to an image, the current
			// dialog values are written into a fresh bag, and the shape reads that bag before it
			// is normalized and reinitialized.
			mPreview.SetShapeType("Image");
			((ImageShape)mPreview.Shape).Image = CaptureProfileInterchange.GetPreviewImage();
		
			// The bag is new on each call, so no values from an earlier preview carry over.
			PropertyBag bag = new PropertyBag();
			SaveAllToPropertyBag(bag);
			
			mPreview.Shape.ReadBag(bag);
			mPreview.Shape.Normalize(10,10);
			mPreview.Shape.Reinit();
		}


    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      // The container is disposed only when disposing is true, while the base class is disposed in
      // both cases.
      if( disposing ) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    
    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
			this.mLabel = new System.Windows.Forms.Label();
			this.sync_attribute_EdgeEffect = new System.Windows.Forms.ComboBox();
			this.sync_attribute_TopEdgeEffect = new System.Windows.Forms.CheckBox();
			this.sync_attribute_LeftEdgeEffect = new System.Windows.Forms.CheckBox();
			this.sync_attribute_RightEdgeEffect = new System.Windows.Forms.CheckBox();
			this.sync_attribute_BottomEdgeEffect = new System.Windows.Forms.CheckBox();
			this.group1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_attribute_WaveLength = new TELTATRO.AppKit.CustomNumericUpDown();
			this.sync_attribute_WaveHeight = new TELTATRO.AppKit.CustomNumericUpDown();
			this.mPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.group1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_WaveLength)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_WaveHeight)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mLabel
			// 
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(17, 27);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(66, 13);
			this.mLabel.TabIndex = 2;
			this.mLabel.Text = "Edge Effect:";
			// 
			// sync_attribute_EdgeEffect
			// 
			this.sync_attribute_EdgeEffect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sync_attribute_EdgeEffect.FormattingEnabled = true;
			this.sync_attribute_EdgeEffect.Location = new System.Drawing.Point(112, 23);
			this.sync_attribute_EdgeEffect.Name = "sync_attribute_EdgeEffect";
			this.sync_attribute_EdgeEffect.Size = new System.Drawing.Size(108, 21);
			this.sync_attribute_EdgeEffect.TabIndex = 4;
			// 
			// sync_attribute_TopEdgeEffect
			// 
			this.sync_attribute_TopEdgeEffect.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.sync_attribute_TopEdgeEffect.Location = new System.Drawing.Point(89, 14);
			this.sync_attribute_TopEdgeEffect.Name = "sync_attribute_TopEdgeEffect";
			this.sync_attribute_TopEdgeEffect.Size = new System.Drawing.Size(50, 31);
			this.sync_attribute_TopEdgeEffect.TabIndex = 6;
			this.sync_attribute_TopEdgeEffect.Text = "Top";
			this.sync_attribute_TopEdgeEffect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.sync_attribute_TopEdgeEffect.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_LeftEdgeEffect
			// 
			this.sync_attribute_LeftEdgeEffect.AutoSize = true;
			this.sync_attribute_LeftEdgeEffect.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.sync_attribute_LeftEdgeEffect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.sync_attribute_LeftEdgeEffect.Location = new System.Drawing.Point(59, 51);
			this.sync_attribute_LeftEdgeEffect.Name = "sync_attribute_LeftEdgeEffect";
			this.sync_attribute_LeftEdgeEffect.Size = new System.Drawing.Size(44, 17);
			this.sync_attribute_LeftEdgeEffect.TabIndex = 7;
			this.sync_attribute_LeftEdgeEffect.Text = "Left";
			this.sync_attribute_LeftEdgeEffect.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_RightEdgeEffect
			// 
			this.sync_attribute_RightEdgeEffect.AutoSize = true;
			this.sync_attribute_RightEdgeEffect.Location = new System.Drawing.Point(125, 51);
			this.sync_attribute_RightEdgeEffect.Name = "sync_attribute_RightEdgeEffect";
			this.sync_attribute_RightEdgeEffect.Size = new System.Drawing.Size(51, 17);
			this.sync_attribute_RightEdgeEffect.TabIndex = 8;
			this.sync_attribute_RightEdgeEffect.Text = "Right";
			this.sync_attribute_RightEdgeEffect.UseVisualStyleBackColor = true;
			// 
			// sync_attribute_BottomEdgeEffect
			// 
			this.sync_attribute_BottomEdgeEffect.CheckAlign = System.Drawing.ContentAlignment.TopCenter;
			this.sync_attribute_BottomEdgeEffect.Location = new System.Drawing.Point(89, 70);
			this.sync_attribute_BottomEdgeEffect.Name = "sync_attribute_BottomEdgeEffect";
			this.sync_attribute_BottomEdgeEffect.Size = new System.Drawing.Size(50, 31);
			this.sync_attribute_BottomEdgeEffect.TabIndex = 9;
			this.sync_attribute_BottomEdgeEffect.Text = "Bottom";
			this.sync_attribute_BottomEdgeEffect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.sync_attribute_BottomEdgeEffect.UseVisualStyleBackColor = true;
			// 
			// group1
			// 
			this.group1.Controls.Add(this.sync_attribute_RightEdgeEffect);
			this.group1.Controls.Add(this.sync_attribute_BottomEdgeEffect);
			this.group1.Controls.Add(this.sync_attribute_TopEdgeEffect);
			this.group1.Controls.Add(this.sync_attribute_LeftEdgeEffect);
			this.group1.Location = new System.Drawing.Point(15, 143);
			this.group1.Name = "group1";
			this.group1.Size = new System.Drawing.Size(233, 114);
			this.group1.TabIndex = 10;
			this.group1.TabStop = false;
			this.group1.Tag = "";
			this.group1.Text = "Edges";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(17, 63);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(75, 13);
			this.label1.TabIndex = 11;
			this.label1.Text = "Wave Length:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 90);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(73, 13);
			this.label2.TabIndex = 13;
			this.label2.Text = "Wave Height:";
			// 
			// sync_attribute_WaveLength
			// 
			this.sync_attribute_WaveLength.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_WaveLength.Location = new System.Drawing.Point(112, 61);
			this.sync_attribute_WaveLength.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_WaveLength.Name = "sync_attribute_WaveLength";
			this.sync_attribute_WaveLength.Size = new System.Drawing.Size(108, 20);
			this.sync_attribute_WaveLength.TabIndex = 15;
			// 
			// sync_attribute_WaveHeight
			// 
			this.sync_attribute_WaveHeight.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_WaveHeight.Location = new System.Drawing.Point(112, 87);
			this.sync_attribute_WaveHeight.MultiPropertyValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.sync_attribute_WaveHeight.Name = "sync_attribute_WaveHeight";
			this.sync_attribute_WaveHeight.Size = new System.Drawing.Size(108, 20);
			this.sync_attribute_WaveHeight.TabIndex = 16;
			// 
			// mPreview
			// 
			this.mPreview.AutoScroll = true;
			this.mPreview.AutoScrollMinSize = new System.Drawing.Size(2, 10);
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(17, 22);
			this.mPreview.Name = "mPreview";
			this.mPreview.Size = new System.Drawing.Size(185, 210);
			this.mPreview.TabIndex = 37;
			this.mPreview.Text = "shapePreviewControl1";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.mPreview);
			this.groupBox1.Location = new System.Drawing.Point(257, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(218, 245);
			this.groupBox1.TabIndex = 38;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Preview";
			this.groupBox1.UseCompatibleTextRendering = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.mLabel);
			this.groupBox2.Controls.Add(this.sync_attribute_EdgeEffect);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.sync_attribute_WaveHeight);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.sync_attribute_WaveLength);
			this.groupBox2.Location = new System.Drawing.Point(15, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(233, 125);
			this.groupBox2.TabIndex = 39;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Options";
			this.groupBox2.UseCompatibleTextRendering = true;
			// 
			// EdgeEffectsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(493, 274);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.group1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(501, 308);
			this.Name = "EdgeEffectsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Edge Effects";
			this.group1.ResumeLayout(false);
			this.group1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_WaveLength)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sync_attribute_WaveHeight)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
    #endregion
 

	}
}
