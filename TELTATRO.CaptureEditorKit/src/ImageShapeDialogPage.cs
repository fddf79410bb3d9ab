/*
 * Edits an image shape's position, size and transparency through numeric boxes whose names tie
 * them to attributes, with a track bar placed beside the transparency box. The designer code lays
 * out the controls, and OnDialogInit then sets each box's range.
 */
using System;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CaptureEditorKit
{
public class ImageShapeDialogPage : TELTATRO.AppKit.Dialog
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
this.label3 = new System.Windows.Forms.Label();
this.sync_attribute_X = new TELTATRO.AppKit.CustomNumericUpDown();
this.label4 = new System.Windows.Forms.Label();
this.sync_attribute_Y = new TELTATRO.AppKit.CustomNumericUpDown();
this.label5 = new System.Windows.Forms.Label();
this.sync_attribute_Width = new TELTATRO.AppKit.CustomNumericUpDown();
this.label6 = new System.Windows.Forms.Label();
this.sync_attribute_Height = new TELTATRO.AppKit.CustomNumericUpDown();
this.label10 = new System.Windows.Forms.Label();
this.label2 = new System.Windows.Forms.Label();
this.sync_attribute_TransparencyPercentage = new TELTATRO.AppKit.CustomNumericUpDown();
this.groupBox1 = new System.Windows.Forms.GroupBox();
this.label11 = new System.Windows.Forms.Label();
this.label9 = new System.Windows.Forms.Label();
this.label8 = new System.Windows.Forms.Label();
this.label7 = new System.Windows.Forms.Label();
this.groupBox2 = new System.Windows.Forms.GroupBox();
this.read_attribute_TransparencyPercentage = new System.Windows.Forms.TrackBar();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_X)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Y)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Width)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Height)).BeginInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TransparencyPercentage)).BeginInit();
this.groupBox1.SuspendLayout();
this.groupBox2.SuspendLayout();
((System.ComponentModel.ISupportInitialize)(this.read_attribute_TransparencyPercentage)).BeginInit();
this.SuspendLayout();
// 
// label3
// 
this.label3.AutoSize = true;
this.label3.Location = new System.Drawing.Point(19, 28);
this.label3.Name = "label3";
this.label3.Size = new System.Drawing.Size(17, 13);
this.label3.TabIndex = 0;
this.label3.Text = "X:";
// 
// sync_attribute_X
// 
this.sync_attribute_X.DecimalValue = new decimal(new int[] {
0,
0,
0,
0});
this.sync_attribute_X.Location = new System.Drawing.Point(59, 26);
this.sync_attribute_X.MultiPropertyValue = ((object)(new decimal(new int[] {
0,
0,
0,
0})));
this.sync_attribute_X.Name = "sync_attribute_X";
this.sync_attribute_X.Size = new System.Drawing.Size(61, 20);
this.sync_attribute_X.TabIndex = 1;
// 
// label4
// 
this.label4.AutoSize = true;
this.label4.Location = new System.Drawing.Point(19, 54);
this.label4.Name = "label4";
this.label4.Size = new System.Drawing.Size(17, 13);
this.label4.TabIndex = 3;
this.label4.Text = "Y:";
// 
// sync_attribute_Y
// 
this.sync_attribute_Y.DecimalValue = new decimal(new int[] {
0,
0,
0,
0});
this.sync_attribute_Y.Location = new System.Drawing.Point(59, 52);
this.sync_attribute_Y.MultiPropertyValue = ((object)(new decimal(new int[] {
0,
0,
0,
0})));
this.sync_attribute_Y.Name = "sync_attribute_Y";
this.sync_attribute_Y.Size = new System.Drawing.Size(61, 20);
this.sync_attribute_Y.TabIndex = 4;
// 
// label5
// 
this.label5.AutoSize = true;
this.label5.Location = new System.Drawing.Point(19, 92);
this.label5.Name = "label5";
this.label5.Size = new System.Drawing.Size(38, 13);
this.label5.TabIndex = 6;
this.label5.Text = "Width:";
// 
// sync_attribute_Width
// 
this.sync_attribute_Width.DecimalValue = new decimal(new int[] {
0,
0,
0,
0});
this.sync_attribute_Width.Location = new System.Drawing.Point(59, 89);
this.sync_attribute_Width.MultiPropertyValue = ((object)(new decimal(new int[] {
0,
0,
0,
0})));
this.sync_attribute_Width.Name = "sync_attribute_Width";
this.sync_attribute_Width.Size = new System.Drawing.Size(61, 20);
this.sync_attribute_Width.TabIndex = 7;
// 
// label6
// 
this.label6.AutoSize = true;
this.label6.Location = new System.Drawing.Point(19, 117);
this.label6.Name = "label6";
this.label6.Size = new System.Drawing.Size(41, 13);
this.label6.TabIndex = 9;
this.label6.Text = "Height:";
// 
// sync_attribute_Height
// 
this.sync_attribute_Height.DecimalValue = new decimal(new int[] {
0,
0,
0,
0});
this.sync_attribute_Height.Location = new System.Drawing.Point(59, 115);
this.sync_attribute_Height.MultiPropertyValue = ((object)(new decimal(new int[] {
0,
0,
0,
0})));
this.sync_attribute_Height.Name = "sync_attribute_Height";
this.sync_attribute_Height.Size = new System.Drawing.Size(61, 20);
this.sync_attribute_Height.TabIndex = 10;
// 
// label10
// 
this.label10.AutoSize = true;
this.label10.Location = new System.Drawing.Point(159, 28);
this.label10.Name = "label10";
this.label10.Size = new System.Drawing.Size(43, 13);
this.label10.TabIndex = 2;
this.label10.Text = "percent";
// 
// label2
// 
this.label2.AutoSize = true;
this.label2.Location = new System.Drawing.Point(18, 28);
this.label2.Name = "label2";
this.label2.Size = new System.Drawing.Size(75, 13);
this.label2.TabIndex = 0;
this.label2.Text = "Transparency:";
// 
// sync_attribute_TransparencyPercentage
// 
this.sync_attribute_TransparencyPercentage.DecimalValue = new decimal(new int[] {
0,
0,
0,
0});
this.sync_attribute_TransparencyPercentage.Location = new System.Drawing.Point(103, 26);
this.sync_attribute_TransparencyPercentage.MultiPropertyValue = ((object)(new decimal(new int[] {
0,
0,
0,
0})));
this.sync_attribute_TransparencyPercentage.Name = "sync_attribute_TransparencyPercentage";
this.sync_attribute_TransparencyPercentage.Size = new System.Drawing.Size(50, 20);
this.sync_attribute_TransparencyPercentage.TabIndex = 1;
// 
// groupBox1
// 
this.groupBox1.Controls.Add(this.label11);
this.groupBox1.Controls.Add(this.label9);
this.groupBox1.Controls.Add(this.label8);
this.groupBox1.Controls.Add(this.label7);
this.groupBox1.Controls.Add(this.label3);
this.groupBox1.Controls.Add(this.sync_attribute_X);
this.groupBox1.Controls.Add(this.label4);
this.groupBox1.Controls.Add(this.sync_attribute_Y);
this.groupBox1.Controls.Add(this.label5);
this.groupBox1.Controls.Add(this.sync_attribute_Width);
this.groupBox1.Controls.Add(this.sync_attribute_Height);
this.groupBox1.Controls.Add(this.label6);
this.groupBox1.Location = new System.Drawing.Point(12, 7);
this.groupBox1.Name = "groupBox1";
this.groupBox1.Size = new System.Drawing.Size(164, 159);
this.groupBox1.TabIndex = 0;
this.groupBox1.TabStop = false;
this.groupBox1.Text = "Size and Position";
// 
// label11
// 
this.label11.AutoSize = true;
this.label11.Location = new System.Drawing.Point(126, 117);
this.label11.Name = "label11";
this.label11.Size = new System.Drawing.Size(18, 13);
this.label11.TabIndex = 11;
this.label11.Text = "px";
// 
// label9
// 
this.label9.AutoSize = true;
this.label9.Location = new System.Drawing.Point(126, 93);
this.label9.Name = "label9";
this.label9.Size = new System.Drawing.Size(18, 13);
this.label9.TabIndex = 8;
this.label9.Text = "px";
// 
// label8
// 
this.label8.AutoSize = true;
this.label8.Location = new System.Drawing.Point(126, 54);
this.label8.Name = "label8";
this.label8.Size = new System.Drawing.Size(18, 13);
this.label8.TabIndex = 5;
this.label8.Text = "px";
// 
// label7
// 
this.label7.AutoSize = true;
this.label7.Location = new System.Drawing.Point(126, 28);
this.label7.Name = "label7";
this.label7.Size = new System.Drawing.Size(18, 13);
this.label7.TabIndex = 2;
this.label7.Text = "px";
// 
// groupBox2
// 
this.groupBox2.Controls.Add(this.read_attribute_TransparencyPercentage);
this.groupBox2.Controls.Add(this.label10);
this.groupBox2.Controls.Add(this.sync_attribute_TransparencyPercentage);
this.groupBox2.Controls.Add(this.label2);
this.groupBox2.Location = new System.Drawing.Point(182, 7);
this.groupBox2.Name = "groupBox2";
this.groupBox2.Size = new System.Drawing.Size(218, 159);
this.groupBox2.TabIndex = 1;
this.groupBox2.TabStop = false;
this.groupBox2.Text = "Transparency";
// 
// read_attribute_TransparencyPercentage
// 
this.read_attribute_TransparencyPercentage.LargeChange = 10;
this.read_attribute_TransparencyPercentage.Location = new System.Drawing.Point(16, 58);
this.read_attribute_TransparencyPercentage.Maximum = 100;
this.read_attribute_TransparencyPercentage.Name = "read_attribute_TransparencyPercentage";
this.read_attribute_TransparencyPercentage.Size = new System.Drawing.Size(186, 45);
this.read_attribute_TransparencyPercentage.TabIndex = 3;
this.read_attribute_TransparencyPercentage.TickFrequency = 5;
this.read_attribute_TransparencyPercentage.Tag = "autosync:sync_attribute_TransparencyPercentage";
this.read_attribute_TransparencyPercentage.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
// 
// ImageShapeDialogPage
// 
this.ClientSize = new System.Drawing.Size(426, 178);
this.Controls.Add(this.groupBox2);
this.Controls.Add(this.groupBox1);
this.MinimizeBox = false;
this.MinimumSize = new System.Drawing.Size(434, 212);
this.Name = "ImageShapeDialogPage";
this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
this.Text = "Image";
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_X)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Y)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Width)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_Height)).EndInit();
((System.ComponentModel.ISupportInitialize)(this.sync_attribute_TransparencyPercentage)).EndInit();
this.groupBox1.ResumeLayout(false);
this.groupBox1.PerformLayout();
this.groupBox2.ResumeLayout(false);
this.groupBox2.PerformLayout();
((System.ComponentModel.ISupportInitialize)(this.read_attribute_TransparencyPercentage)).EndInit();
this.ResumeLayout(false);
}
#endregion
public ImageShapeDialogPage() : base()
{
InitializeComponent();
}
string mType;
public ImageShapeDialogPage(string type) : base()
{
InitializeComponent();
this.mType = type;
}
#region Standard Dialog Attributes
protected override void OnDialogInit(EventArgs e)
{
base.OnDialogInit(e);
// X and Y run from -10000 to 10000, so negative positions are allowed. Width and Height run from 0
// to 10000. Transparency runs from 0 to 100, matching the track bar's Maximum of 100.
sync_attribute_X.Minimum = -10000;
sync_attribute_X.Maximum = 10000;
sync_attribute_Y.Minimum = -10000;
sync_attribute_Y.Maximum = 10000;
sync_attribute_Width.Minimum = 0;
sync_attribute_Width.Maximum = 10000;
sync_attribute_Height.Minimum = 0;
sync_attribute_Height.Maximum = 10000;
sync_attribute_TransparencyPercentage.Minimum = 0;
sync_attribute_TransparencyPercentage.Maximum = 100;
}
protected override void OnDialogVisible(EventArgs e)
{
base.OnDialogVisible(e);
}
protected override void OnAcceptInput(EventArgs e)
{
base.OnAcceptInput(e);
}
protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
{
base.OnValidateInput(e);
}
#endregion
private System.Windows.Forms.Label label3;
/// <summary>
/// Position and size boxes, measured in pixels according to the px labels beside them.
/// </summary>
private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_X;
private System.Windows.Forms.Label label4;
private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_Y;
private System.Windows.Forms.Label label5;
private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_Width;
private System.Windows.Forms.Label label6;
private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_Height;
private System.Windows.Forms.Label label10;
private System.Windows.Forms.Label label2;
private TELTATRO.AppKit.CustomNumericUpDown sync_attribute_TransparencyPercentage;
private System.Windows.Forms.GroupBox groupBox1;
private System.Windows.Forms.GroupBox groupBox2;
/// <summary>
/// Track bar running from 0 to 100, moving 10 per page with ticks every 5; its Tag names the
/// transparency box it is paired with.
/// </summary>
private System.Windows.Forms.TrackBar read_attribute_TransparencyPercentage;
private System.Windows.Forms.Label label11;
private System.Windows.Forms.Label label9;
private System.Windows.Forms.Label label8;
private System.Windows.Forms.Label label7;
}
}
