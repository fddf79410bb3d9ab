using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// The file facts of File Properties (CaptureEditorPaneView.Dialogs.cs): name, type, folder,
	/// dates and size, which the background shape reads from the editor (FileEditorImageShape).
	/// </summary>
	public class BasicFilePropertyDialogPage : Dialog
	{
		public BasicFilePropertyDialogPage()
		{
			Text = "File";
			int y = ShapePageLayout.AddGroup(this, "File", 12, "Name:", Field("name"), "Type:", Field("type"), "Location:", Field("location"),
				"Size:", Field("size"), "Created:", Field("created"), "Modified:", Field("modified"));
			ClientSize = new Size(494, y);
		}

		private static TextBox Field(string prop)
		{
			TextBox t = new TextBox();
			t.Name = "sync_prop_" + prop;
			t.ReadOnly = true;
			t.BorderStyle = BorderStyle.None;
			t.Size = new Size(300, 20);
			return t;
		}
	}

	/// <summary>The fill of a drawing's canvas (a document without a background picture).</summary>
	public class DrawingDialogPage : Dialog
	{
		private ComboBox sync_attribute_BackgroundType;

		public DrawingDialogPage()
		{
			Text = "Drawing";
			sync_attribute_BackgroundType = ShapePageLayout.List("BackgroundType");
			int y = ShapePageLayout.AddGroup(this, "Canvas", 12, "Fill:", sync_attribute_BackgroundType,
				"Color:", ShapePageLayout.Color("BackgroundColor"), "Second color:", ShapePageLayout.Color("BackgroundColorAlt"));
			ClientSize = new Size(494, y);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			AddList(sync_attribute_BackgroundType, new BackgroundDialogItemList(true, true), true);
		}
	}
}
