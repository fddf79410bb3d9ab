/*
 * Binds the target-point list to its item source when the dialog initialises. After that, each UI
 * update that is not a focus change and not in preview mode redraws the preview through
 * UpdatePreview. UpdatePreview builds a sample drawing once, then on each call copies the selected
 * shape's XML when it can be a connector source. It then reads the dialog's property bag and this
 * page's values into that shape, and routes and repaints the preview. Nothing is drawn unless the
 * root dialog's caller is a CaptureEditorPaneView.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using TELTATRO;
using TELTATRO.Text;
using TELTATRO.Editing;
using TELTATRO.Xml;
using TELTATRO.Xml.Text;
using TELTATRO.Formats;
using TELTATRO.Formats.Video;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MoviePlayerKit.Commands;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CapturePaletteViewerKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// Dialog page for connector settings; each control named sync_ndattribute_X edits the
	/// attribute X, and the page redraws a preview whenever the UI updates.
	/// </summary>
	public class ConnectionsDialogPage : TELTATRO.AppKit.Dialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox4;
		/// <summary>
		/// Its Shape stays null until the first UpdatePreview call, and that null check is what
		/// limits the sample setup to one run.
		/// </summary>
		private TELTATRO.CapturePaletteViewerKit.ShapePreviewControl mPreview;
		private System.Windows.Forms.Label label4;
		private TELTATRO.ControlsKit.CssLengthControl sync_ndattribute_TargetOffset;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox sync_ndattribute_TargetPoint;
		private System.Windows.Forms.GroupBox groupBox2;
		private TELTATRO.ControlsKit.CssLengthControl sync_ndattribute_JumpHeight;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private TELTATRO.ControlsKit.CssLengthControl sync_ndattribute_JumpDistance;
		private TELTATRO.AppKit.BooleanComboBox sync_ndattribute_EnableJumping;
		private System.Windows.Forms.Label label5;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			TELTATRO.AppKit.DialogItem dialogItem1 = new TELTATRO.AppKit.DialogItem();
			TELTATRO.AppKit.DialogItem dialogItem2 = new TELTATRO.AppKit.DialogItem();
			TELTATRO.CoreKit.MultiplePropertyValue multiplePropertyValue1 = new TELTATRO.CoreKit.MultiplePropertyValue();
			TELTATRO.AppKit.DialogItem dialogItem3 = new TELTATRO.AppKit.DialogItem();
			TELTATRO.AppKit.DialogItem dialogItem4 = new TELTATRO.AppKit.DialogItem();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.mPreview = new TELTATRO.CapturePaletteViewerKit.ShapePreviewControl();
			this.label4 = new System.Windows.Forms.Label();
			this.sync_ndattribute_TargetOffset = new TELTATRO.ControlsKit.CssLengthControl();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sync_ndattribute_TargetPoint = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.sync_ndattribute_EnableJumping = new TELTATRO.AppKit.BooleanComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.sync_ndattribute_JumpHeight = new TELTATRO.ControlsKit.CssLengthControl();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.sync_ndattribute_JumpDistance = new TELTATRO.ControlsKit.CssLengthControl();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_ndattribute_EnableJumping)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.mPreview);
			this.groupBox4.Location = new System.Drawing.Point(12, 259);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(565, 177);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// mPreview
			// 
			this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.mPreview.Location = new System.Drawing.Point(6, 19);
			this.mPreview.Name = "mPreview";
			this.mPreview.SimulatePrint = false;
			this.mPreview.Size = new System.Drawing.Size(548, 136);
			this.mPreview.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(17, 84);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(68, 13);
			this.label4.TabIndex = 23;
			this.label4.Text = "Target Point:";
			// 
			// sync_ndattribute_TargetOffset
			// 
			this.sync_ndattribute_TargetOffset.BorderColor = System.Drawing.Color.LightGray;
			this.sync_ndattribute_TargetOffset.DefaultValue = "0";
			this.sync_ndattribute_TargetOffset.IncludeAsIs = true;
			this.sync_ndattribute_TargetOffset.IncludeAuto = false;
			this.sync_ndattribute_TargetOffset.IncludeDefault = true;
			this.sync_ndattribute_TargetOffset.IncludeInherit = false;
			this.sync_ndattribute_TargetOffset.IncludeNormal = false;
			this.sync_ndattribute_TargetOffset.IncludeNumber = false;
			this.sync_ndattribute_TargetOffset.IncludePercentage = true;
			this.sync_ndattribute_TargetOffset.Location = new System.Drawing.Point(166, 29);
			this.sync_ndattribute_TargetOffset.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_TargetOffset.Name = "sync_ndattribute_TargetOffset";
			this.sync_ndattribute_TargetOffset.Size = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_TargetOffset.TabIndex = 22;
			this.sync_ndattribute_TargetOffset.Value = null;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(17, 29);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(129, 13);
			this.label1.TabIndex = 20;
			this.label1.Text = "Distance To Target Point:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.sync_ndattribute_TargetPoint);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.sync_ndattribute_TargetOffset);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(284, 241);
			this.groupBox1.TabIndex = 26;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Connections";
			// 
			// sync_ndattribute_TargetPoint
			// 
			this.sync_ndattribute_TargetPoint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.sync_ndattribute_TargetPoint.FormattingEnabled = true;
			this.sync_ndattribute_TargetPoint.IntegralHeight = false;
			this.sync_ndattribute_TargetPoint.Location = new System.Drawing.Point(20, 100);
			this.sync_ndattribute_TargetPoint.Name = "sync_ndattribute_TargetPoint";
			this.sync_ndattribute_TargetPoint.Size = new System.Drawing.Size(176, 124);
			this.sync_ndattribute_TargetPoint.TabIndex = 24;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.sync_ndattribute_EnableJumping);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.sync_ndattribute_JumpHeight);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.sync_ndattribute_JumpDistance);
			this.groupBox2.Location = new System.Drawing.Point(302, 12);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(275, 241);
			this.groupBox2.TabIndex = 27;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Jumps";
			// 
			// sync_ndattribute_EnableJumping
			// 
			this.sync_ndattribute_EnableJumping.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.sync_ndattribute_EnableJumping.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.sync_ndattribute_EnableJumping.EnableAsIsItem = true;
			this.sync_ndattribute_EnableJumping.EnableDefaultItem = true;
			dialogItem1.Label = "(default)";
			dialogItem1.Value = "$default$";
			dialogItem2.Label = "(as is)";
			dialogItem2.Value = multiplePropertyValue1;
			dialogItem3.Label = "No";
			dialogItem3.Value = "false";
			dialogItem4.Label = "Yes";
			dialogItem4.Value = "true";
			this.sync_ndattribute_EnableJumping.Items.AddRange(new object[] {
            dialogItem1,
            dialogItem2,
            dialogItem3,
            dialogItem4});
			this.sync_ndattribute_EnableJumping.Location = new System.Drawing.Point(135, 29);
			this.sync_ndattribute_EnableJumping.Name = "sync_ndattribute_EnableJumping";
			this.sync_ndattribute_EnableJumping.Size = new System.Drawing.Size(90, 21);
			this.sync_ndattribute_EnableJumping.TabIndex = 25;
			this.sync_ndattribute_EnableJumping.UseTrueFalse = false;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(19, 32);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(85, 13);
			this.label5.TabIndex = 25;
			this.label5.Text = "Enable Jumping:";
			// 
			// sync_ndattribute_JumpHeight
			// 
			this.sync_ndattribute_JumpHeight.BorderColor = System.Drawing.Color.LightGray;
			this.sync_ndattribute_JumpHeight.DefaultValue = "0";
			this.sync_ndattribute_JumpHeight.IncludeAsIs = true;
			this.sync_ndattribute_JumpHeight.IncludeAuto = false;
			this.sync_ndattribute_JumpHeight.IncludeDefault = true;
			this.sync_ndattribute_JumpHeight.IncludeInherit = false;
			this.sync_ndattribute_JumpHeight.IncludeNormal = false;
			this.sync_ndattribute_JumpHeight.IncludeNumber = false;
			this.sync_ndattribute_JumpHeight.IncludePercentage = true;
			this.sync_ndattribute_JumpHeight.Location = new System.Drawing.Point(135, 84);
			this.sync_ndattribute_JumpHeight.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_JumpHeight.Name = "sync_ndattribute_JumpHeight";
			this.sync_ndattribute_JumpHeight.Size = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_JumpHeight.TabIndex = 24;
			this.sync_ndattribute_JumpHeight.Value = null;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(19, 84);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(69, 13);
			this.label3.TabIndex = 23;
			this.label3.Text = "Jump Height:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(19, 149);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 13);
			this.label2.TabIndex = 20;
			this.label2.Text = "Jump Distance:";
			// 
			// sync_ndattribute_JumpDistance
			// 
			this.sync_ndattribute_JumpDistance.BorderColor = System.Drawing.Color.LightGray;
			this.sync_ndattribute_JumpDistance.DefaultValue = "0";
			this.sync_ndattribute_JumpDistance.IncludeAsIs = true;
			this.sync_ndattribute_JumpDistance.IncludeAuto = false;
			this.sync_ndattribute_JumpDistance.IncludeDefault = true;
			this.sync_ndattribute_JumpDistance.IncludeInherit = false;
			this.sync_ndattribute_JumpDistance.IncludeNormal = false;
			this.sync_ndattribute_JumpDistance.IncludeNumber = false;
			this.sync_ndattribute_JumpDistance.IncludePercentage = true;
			this.sync_ndattribute_JumpDistance.Location = new System.Drawing.Point(135, 149);
			this.sync_ndattribute_JumpDistance.MinimumSize = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_JumpDistance.Name = "sync_ndattribute_JumpDistance";
			this.sync_ndattribute_JumpDistance.Size = new System.Drawing.Size(90, 44);
			this.sync_ndattribute_JumpDistance.TabIndex = 22;
			this.sync_ndattribute_JumpDistance.Value = null;
			// 
			// ConnectionsDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(589, 448);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox4);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(605, 439);
			this.Name = "ConnectionsDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Connections";
			this.groupBox4.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sync_ndattribute_EnableJumping)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// The constructor only builds the designer controls; the target-point list gets its items
		/// later, in OnDialogInit.
		/// </summary>
		public ConnectionsDialogPage() 
		{
			InitializeComponent();
		}
		
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit (e);
			// Binds the target-point list to its item source; the two true flags are passed
			// through as they stand to the list and to AddList.
			base.AddList(sync_ndattribute_TargetPoint, new TELTATRO.CaptureEditorApi.TargetPointDialogItemList(true, true), true);
		
		}
		
		/// <summary>
		/// This override and the two after it only forward to the base class.
		/// </summary>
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
		
		protected override void OnUpdateUI(Control e)
		{
			// Skip preview rebuilds while focus is merely moving, so tabbing between fields does
			// not re-route the preview each time.
			if (CommandRouter.InChangedFocusUpdate)
				return;
				
			// In preview mode the preview is not rebuilt from here.
			if (!PreviewMode)
				UpdatePreview();
		}
		protected void UpdatePreview()
		{
			// The preview needs the calling pane's selection and formatter; with any other caller
			// nothing is drawn.
			CaptureEditorPaneView paneView = RootDialog.Caller as CaptureEditorPaneView;
			if (paneView != null)
			{
				// The shape collection's container is reset to the preview's current bounds on
				// every call, so a resized dialog is picked up on the next update.
				mPreview.Shapes.ContainerRectangle = mPreview.Bounds;
				
				// Built once: the selected shape's type (Polyline if unset) drawn as a diagonal
				// from 10,10 to 100,100, plus a light gray line crossing it the other way, so
				// target offset and jumps have something to show against.
				if (mPreview.Shape == null)
				{
					mPreview.SetShapeType(paneView.DialogSelection.PrimaryShape != null ? paneView.DialogSelection.PrimaryShape.GetSourceAttributeString("Type", "Polyline") : "Polyline");
					mPreview.Shape.SetSourceAttribute("Coordinates", "10, 10, 100, 100");
					
					// Prepended so the crossing line sits before the edited shape.
					Shape path = mPreview.PrependShape("Polyline");
					path.SetSourceAttribute("Coordinates", "10, 100, 100, 10");
					path.SetSourceAttribute("LineWidth", "1");
					path.SetSourceAttribute("LineColor", "Lightgray");
					
					// The sample pair uses "tail2"/"head2", a separate pair from the "tail"/"head"
					// targets given to the edited shape below.
					mPreview.SetPreviewTargets2("tail2", "head2");
					path.SetPreviewTargets("tail2", "head2");
					path.Reinit();
					// The connector update runs twice here, as it does for the edited shape
					// further down; keep the two places in step if either changes.
					path.UpdateOutgoingConnectors();
					path.UpdateOutgoingConnectors();
				}
				
				// Copy the real shape's XML only when it can be a connector source; otherwise the
				// sample diagonal stays.
				if (paneView.DialogSelection.PrimaryShape != null &&
				    paneView.DialogSelection.PrimaryShape.IsConnectorSourceCandidate)
					mPreview.Shape.XmlSource = paneView.DialogSelection.PrimaryShape.XmlSource.CloneNode(true);
				
				// The pane's formatter is handed over again on every call, so the preview always
				// uses the one the pane has now.
				mPreview.Shape.Shapes.VariableFormatter = paneView.Shapes.VariableFormatter;
				// Targets are set after any XML copy above, so a replaced source still gets the
				// "tail"/"head" pair.
				mPreview.SetPreviewTargets("tail", "head");
				mPreview.Shape.SetPreviewTargets("tail", "head");
				
				// The dialog's new property bag is read first, then the page's current control
				// values on top, so unsaved edits win over the bag.
				mPreview.Shape.ReadBag(RootDialog.NewPropertyBag);
				// A fresh bag each call means values saved on earlier updates do not linger; only
				// the page's current control values are layered on.
				PropertyBag tempBag = new PropertyBag();
				this.SaveAllToPropertyBag(tempBag);
				mPreview.Shape.ReadBag(tempBag);
				
				// Normalize, reinit and connector updates must run after the bags are read so
				// geometry reflects the new values before routing.
				mPreview.Shape.Normalize(5, 5);
				mPreview.Shape.Reinit();
				mPreview.Shape.UpdateOutgoingConnectors();
				mPreview.Shape.UpdateOutgoingConnectors();

				// Routing covers the whole preview collection, the crossing line included;
				// Invalidate then only schedules the repaint.
				mPreview.Shapes.Route();
				mPreview.Invalidate();
			}
		}
	}
}
