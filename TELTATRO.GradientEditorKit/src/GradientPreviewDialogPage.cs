/*
 * Shows a preview of the gradient being edited, drawn on a chosen shape over a chosen background
 * colour. OnDialogInit fills the shape list and then loads settings. Shape selection changes and
 * UI updates call UpdatePreview, which clones the caller's gradient, applies the values saved from
 * every dialog page, and loads the result into the preview control. When the enabled preview
 * reports a value change, the basic page reads it back through ReadFromPreview, so the two pages
 * stay linked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;

namespace TELTATRO.GradientEditorKit
{
	/// <summary>
	/// Property page that previews a copy of the current gradient on a chosen shape and background
	/// colour.
	/// </summary>
	public class GradientPreviewDialogPage : Dialog
	{
		//************************

		#region Members

		//************************

		private IContainer components;
		private System.Windows.Forms.GroupBox mBottomSplitPane;
		/// <summary>
		/// The selected item's text becomes the preview's ShapeTypeSource in UpdatePreview.
		/// </summary>
		private System.Windows.Forms.ComboBox registry_PreviewType;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// This control both displays the cloned gradient and reports value changes that
		/// OnValueChanged passes on to the basic page.
		/// </summary>
		private TELTATRO.MoviePlayerKit.GradientPreviewControl mPreview;
		private Label label3;
		/// <summary>
		/// Despite the field name, its colour sets the preview's background (PreviewColor), not a
		/// gradient stop.
		/// </summary>
		private ColorToolStripDropDownButtonToolStrip registry_StartColor;

		#endregion

		//****************************

		#region Public Properties

		//****************************

		public GradientBasicDialogPage GradientBasicDialogPage
		{
			get
			{
				// The cast means a page found that is not a GradientBasicDialogPage throws rather
				// than returning null.
				return (GradientBasicDialogPage)this.PropertiesDialog.FindPageOfType(typeof(GradientBasicDialogPage));
			}
		}

		public GradientFile GradientFile
		{
			get
			{
				// The gradient comes from whichever editor opened the dialog; any other editor
				// type yields null.
				Editor callerEditor = this.FindCallerEditor();
				if (callerEditor is GradientEditor)
				{
					return ((GradientEditor)callerEditor).GradientFile;
				}
				else if (callerEditor is PaletteViewer)
				{
					// From a palette viewer the page works on the palette's primary gradient.
					return ((PaletteViewer)callerEditor).PaletteView.PrimaryGradient;
				}
				return null;
			}
		}

		public GradientPreviewControl Preview
		{
			get
			{
				return mPreview;
			}
		}

		#endregion

		//****************************

		#region Constructor

		//****************************

		public GradientPreviewDialogPage()
		{
			this.InitializeComponent();
			// Defaults are given as the item text, so they must match the entries added in
			// OnDialogInit.
			this.SetDefaultValue(registry_PreviewType, "Rectangle");
			this.SetDefaultValue(registry_StartColor, "Blue");
		}

		#endregion

		//********************************

		#region Protected Methods

		//********************************
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			// Clearing first keeps repeated inits from listing the shapes twice.
			ClearList(this.registry_PreviewType);
			AddList(this.registry_PreviewType, "Oval", "Oval");
			AddList(this.registry_PreviewType, "Rectangle", "Rectangle");
			AddList(this.registry_PreviewType, "Triangle", "Triangle");
			// Settings load after the list is filled so a saved shape name can find its item.
			this.LoadSettings();
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		/// <summary>
		/// Only the shape list triggers a rebuild here; other selection changes reach just the base
		/// handler.
		/// </summary>
		protected override void OnSelectedIndexChanged(Control c)
		{
			base.OnSelectedIndexChanged(c);
			if (c == registry_PreviewType)
			{
				UpdatePreview();
			}
		}

		/// <summary>
		/// An update with no control attached leaves the preview as it is.
		/// </summary>
		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI(c);
			// Focus-change updates are skipped so moving focus alone does not rebuild the preview.
			if (CommandRouter.InChangedFocusUpdate)
			{
				return;
			}
			if (c != null)
			{
				UpdatePreview();
			}
		}
		
		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
			if (c == mPreview)
			{
				// A disabled preview is not read back, so its value cannot overwrite the basic
				// page.
				if (!mPreview.Enabled)
				{
					return;
				}
				GradientBasicDialogPage.ReadFromPreview();
			}
		}
		

		#endregion

		//************************

		#region Public Methods

		//************************

		public void UpdatePreview()
		{
			// The preview works on a clone so that the dialog's values never change the gradient
			// being edited. A null GradientFile throws here.
			GradientFile gradient = (GradientFile)GradientFile.CloneFile();
			PropertyBag properties = new PropertyBag();
			// Values from every page are gathered and applied to the clone before it is shown.
			this.RootDialog.SaveAllToPropertyBag(properties);
			properties.Set(gradient);
			// The shape is passed as the item text, for example "Triangle", which is both the text
			// and the value given to AddList in OnDialogInit.
			mPreview.ShapeTypeSource = GetControlString(registry_PreviewType);
			// The default "Blue" set in the constructor shows up here until the user picks another
			// colour.
			mPreview.PreviewColor = this.registry_StartColor.Color;
			mPreview.LoadPreview(gradient);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// components is disposed only on an explicit Dispose call, while the base class is always
		/// given the chance to release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Builds a "Preview" group box that holds both labels, the shape list, the colour button
		/// and the preview control. The group box and preview are anchored on all sides so they
		/// stretch with the page, while the labels and pickers keep fixed positions. Layout stays
		/// suspended until every child has been added.
		/// </summary>
		private void InitializeComponent()
		{
            this.mBottomSplitPane = new System.Windows.Forms.GroupBox();
            this.mPreview = new TELTATRO.MoviePlayerKit.GradientPreviewControl();
            this.registry_PreviewType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.registry_StartColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.mBottomSplitPane.SuspendLayout();
            this.SuspendLayout();
            // 
            // mBottomSplitPane
            // 
            this.mBottomSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mBottomSplitPane.Controls.Add(this.label3);
            this.mBottomSplitPane.Controls.Add(this.registry_StartColor);
            this.mBottomSplitPane.Controls.Add(this.mPreview);
            this.mBottomSplitPane.Controls.Add(this.registry_PreviewType);
            this.mBottomSplitPane.Controls.Add(this.label1);
            this.mBottomSplitPane.Location = new System.Drawing.Point(12, 12);
            this.mBottomSplitPane.Name = "mBottomSplitPane";
            this.mBottomSplitPane.Size = new System.Drawing.Size(726, 207);
            this.mBottomSplitPane.TabIndex = 18;
            this.mBottomSplitPane.TabStop = false;
            this.mBottomSplitPane.Text = "Preview";
            // 
            // mPreview
            // 
            this.mPreview.AlwaysUseAltHotState = false;
            this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreview.BackColor = System.Drawing.Color.White;
            this.mPreview.GradientFile = null;
            this.mPreview.Location = new System.Drawing.Point(6, 69);
            this.mPreview.Name = "mPreview";
            this.mPreview.Size = new System.Drawing.Size(714, 132);
            this.mPreview.TabIndex = 18;
            this.mPreview.UseAltHotState = false;
            this.mPreview.Value = null;
            // 
            // registry_PreviewType
            // 
            this.registry_PreviewType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.registry_PreviewType.FormattingEnabled = true;
            this.registry_PreviewType.Location = new System.Drawing.Point(113, 30);
            this.registry_PreviewType.Name = "registry_PreviewType";
            this.registry_PreviewType.Size = new System.Drawing.Size(124, 21);
            this.registry_PreviewType.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Shape Type:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(274, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 21;
            this.label3.Text = "Background Color:";
            // 
            // registry_StartColor
            // 
            this.registry_StartColor.AddAsIs = true;
            this.registry_StartColor.AddDefault = true;
            this.registry_StartColor.AddTransparent = false;
            this.registry_StartColor.AllowMerge = false;
            this.registry_StartColor.Color = System.Drawing.Color.Empty;
            this.registry_StartColor.ColorSource = null;
            this.registry_StartColor.Dock = System.Windows.Forms.DockStyle.None;
            this.registry_StartColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.registry_StartColor.Location = new System.Drawing.Point(382, 26);
            this.registry_StartColor.Name = "registry_StartColor";
            this.registry_StartColor.Size = new System.Drawing.Size(35, 25);
            this.registry_StartColor.TabIndex = 20;
            this.registry_StartColor.Text = "button1";
            this.registry_StartColor.Value = null;
            // 
            // GradientPreviewDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(750, 231);
            this.Controls.Add(this.mBottomSplitPane);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(518, 267);
            this.Name = "GradientPreviewDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Setup";
            this.mBottomSplitPane.ResumeLayout(false);
            this.mBottomSplitPane.PerformLayout();
            this.ResumeLayout(false);

		}
	}
}
