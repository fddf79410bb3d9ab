/*
 * Builds property pages for several shape kinds from the ShapePageLayout helpers. Each constructor
 * lays out labelled controls in group boxes with AddGroup and passes the returned y on to
 * AddPreview, which appends a preview box and sizes the page; pages without a preview set
 * ClientSize themselves. The helper controls are named sync_attribute_ plus an attribute name, and
 * combo boxes get their entries in OnDialogInit. Pages with a preview refresh it in OnUpdateUI
 * unless a focus-change update is running or PreviewMode is set, and the shadow page also enables
 * its detail controls only while its checkbox is ticked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorKit
{
	/// <summary>
	/// The property pages of the shape kinds that had none (CaptureEditorPaneView.4.cs,
	/// LineDecorationsDialogPage). Their controls bind to the shape attributes by name
	/// (sync_attribute_X), as in the pages beside them; each page ends with a preview.
	/// </summary>
	internal static class ShapePageLayout
	{
		/// <summary>Adds a group box with one labelled row per control; returns the y below it.</summary>
		public static int AddGroup(Dialog page, string title, int y, params object[] labelsAndControls)
		{
			GroupBox group = new GroupBox();
			group.Text = title;
			group.Location = new Point(12, y);
			group.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			// First row offset inside the box; each row then advances by the control's height (at
			// least 20) plus 8, so two 20-px rows end at 22 + 28 + 28 = 78.
			int row = 22;
			// Items are read as (label text, control) pairs; an odd last item is ignored, and a
			// wrong type throws on the cast.
			for (int i = 0; i + 1 < labelsAndControls.Length; i += 2)
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Text = (string)labelsAndControls[i];
				// Labels sit 3 px below their control's top; all controls share the column at x
				// 150.
				label.Location = new Point(13, row + 3);
				Control c = (Control)labelsAndControls[i + 1];
				c.Location = new Point(150, row);
				group.Controls.Add(label);
				group.Controls.Add(c);
				row += Math.Max(c.Height, 20) + 8;
			}
			// The box is the rows plus 4 px (82 for the two-row example); the returned y adds an 8
			// px gap, so a start of 12 gives 102.
			group.Size = new Size(470, row + 4);
			page.Controls.Add(group);
			return y + group.Height + 8;
		}

		/// <summary>The preview of the edited shape under the groups.</summary>
		public static EditorShapePreviewControl AddPreview(Dialog page, int y)
		{
			GroupBox group = new GroupBox();
			group.Text = "Preview";
			group.Location = new Point(12, y);
			group.Size = new Size(470, 150);
			// Anchored on all four sides so the preview grows with the page, unlike AddGroup's
			// boxes, which are not anchored to the bottom.
			group.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			EditorShapePreviewControl preview = new EditorShapePreviewControl();
			preview.Location = new Point(6, 19);
			preview.Size = new Size(458, 125);
			preview.Anchor = group.Anchor;
			group.Controls.Add(preview);
			page.Controls.Add(group);
			// The page height is y plus the 150 px box and a 10 px margin.
			page.ClientSize = new Size(494, y + 160);
			return preview;
		}

		public static CustomNumericUpDown Number(string attribute, decimal min, decimal max, int decimals)
		{
			CustomNumericUpDown n = new CustomNumericUpDown();
			n.Name = "sync_attribute_" + attribute;
			n.Minimum = min;
			n.Maximum = max;
			n.DecimalPlaces = decimals;
			// Whole-number fields step by 1, fractional ones by 0.05 whatever their decimal
			// places.
			n.Increment = decimals == 0 ? 1 : 0.05m;
			n.Size = new Size(74, 20);
			return n;
		}

		public static ColorToolStripDropDownButtonToolStrip Color(string attribute)
		{
			ColorToolStripDropDownButtonToolStrip c = new ColorToolStripDropDownButtonToolStrip();
			c.Name = "sync_attribute_" + attribute;
			c.Size = new Size(35, 25);
			return c;
		}

		public static CheckBox Check(string attribute, string text)
		{
			CheckBox c = new CheckBox();
			c.Name = "sync_attribute_" + attribute;
			c.Text = text;
			c.AutoSize = true;
			return c;
		}

		public static ComboBox List(string attribute)
		{
			ComboBox c = new ComboBox();
			c.Name = "sync_attribute_" + attribute;
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			c.Size = new Size(160, 21);
			return c;
		}
	}

	/// <summary>The drop shadow: on/off, colour, offset and transparency (0 opaque … 1 clear).</summary>
	public class ShadowDialogPage : Dialog
	{
		private CheckBox sync_attribute_EnableShadow;
		/// <summary>
		/// Enabled only while the shadow checkbox is ticked; the constructor places items 0..3 by
		/// index, so their order fixes the rows.
		/// </summary>
		private Control[] mShadowControls;
		private EditorShapePreviewControl mPreview;

		public ShadowDialogPage() : this(false)
		{
		}

		public ShadowDialogPage(bool hidePreview)
		{
			Text = "Shadow";
			sync_attribute_EnableShadow = ShapePageLayout.Check("EnableShadow", "Enable shadow");
			mShadowControls = new Control[] {
				ShapePageLayout.Color("ShadowColor"), ShapePageLayout.Number("ShadowDX", -100, 100, 0),
				ShapePageLayout.Number("ShadowDY", -100, 100, 0), ShapePageLayout.Number("ShadowTransparency", 0, 1, 2) };
			int y = ShapePageLayout.AddGroup(this, "Shadow", 12, "", sync_attribute_EnableShadow, "Color:", mShadowControls[0],
				"Horizontal offset:", mShadowControls[1], "Vertical offset:", mShadowControls[2], "Transparency:", mShadowControls[3]);
			// With hidePreview, mPreview stays null and no preview box is added.
			if (!hidePreview)
				mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			// Nothing changes during a focus-change update pass.
			if (CommandRouter.InChangedFocusUpdate)
				return;
			foreach (Control c in mShadowControls)
				c.Enabled = sync_attribute_EnableShadow.Checked;
			// The null check covers pages built with hidePreview.
			if (!PreviewMode && mPreview != null)
				mPreview.UpdatePreview();
		}
	}

	/// <summary>The look of a shape's inner path (flow chart shapes, line symbols).</summary>
	public class AppearanceInnerDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public AppearanceInnerDialogPage()
		{
			Text = "Inner Appearance";
			int y = ShapePageLayout.AddGroup(this, "Inner path", 12, "Fill color:", ShapePageLayout.Color("InnerBackgroundColor"),
				"Line color:", ShapePageLayout.Color("InnerLineColor"), "Line width:", ShapePageLayout.Number("InnerLineWidth", 0, 50, 0));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview();
		}
	}

	/// <summary>The block arrow: the curve of its sides, the head's turn and size.</summary>
	public class ArrowShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public ArrowShapeDialogPage()
		{
			Text = "Arrow";
			int y = ShapePageLayout.AddGroup(this, "Arrow", 12,
				"Top side curve:", ShapePageLayout.Number("TopSideCurveFactor", -1, 1, 2),
				"Bottom side curve:", ShapePageLayout.Number("BottomSideCurveFactor", -1, 1, 2),
				"Head rotation:", ShapePageLayout.Number("HeadRotation", -180, 180, 0),
				"Head length:", ShapePageLayout.Number("ArrowHeadLength", 0, 500, 0),
				"Head width:", ShapePageLayout.Number("ArrowHeadWidth", 0, 500, 0));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			// Single-kind pages name their shape to UpdatePreview; the shadow, inner-appearance
			// and colour pages use the parameterless call.
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("Arrow");
		}
	}

	/// <summary>The colours of the block and split arrows.</summary>
	public class ArrowShapeColorsDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public ArrowShapeColorsDialogPage()
		{
			Text = "Colors";
			// The split arrow page edits LineWidth, ArrowHeadLength and ArrowHeadWidth too, so
			// both pages write those attributes where they overlap.
			int y = ShapePageLayout.AddGroup(this, "Colors", 12, "Fill color:", ShapePageLayout.Color("BackgroundColor"),
				"Line color:", ShapePageLayout.Color("LineColor"), "Line width:", ShapePageLayout.Number("LineWidth", 0, 50, 0),
				"Head color:", ShapePageLayout.Color("ArrowHeadColor"));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview();
		}
	}

	/// <summary>The split arrow (tail, body and head): its line and head size.</summary>
	public class SplitArrowShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public SplitArrowShapeDialogPage()
		{
			Text = "Split Arrow";
			int y = ShapePageLayout.AddGroup(this, "Split arrow", 12, "Line width:", ShapePageLayout.Number("LineWidth", 0, 50, 0),
				"Head length:", ShapePageLayout.Number("ArrowHeadLength", 0, 500, 0), "Head width:", ShapePageLayout.Number("ArrowHeadWidth", 0, 500, 0));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("SplitArrow");
		}
	}

	/// <summary>The hand-drawn loop: its line (the loop has no fill).</summary>
	public class LoopShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public LoopShapeDialogPage()
		{
			Text = "Loop";
			int y = ShapePageLayout.AddGroup(this, "Loop", 12, "Line color:", ShapePageLayout.Color("LineColor"),
				"Line width:", ShapePageLayout.Number("LineWidth", 1, 50, 0));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("Loop");
		}
	}

	/// <summary>The input box: the entries counted as correct (one a line, as the shape reads them) and the attempts allowed (0: no limit).</summary>
	public class InputBoxDialogPage : Dialog
	{
		private TextBox sync_attribute_InputCorrectEntries;

		public InputBoxDialogPage()
		{
			Text = "Input Box";
			sync_attribute_InputCorrectEntries = new TextBox();
			sync_attribute_InputCorrectEntries.Name = "sync_attribute_InputCorrectEntries";
			// Multiline so each correct entry can take its own line; at 100 px high its row
			// advances 108 px in AddGroup.
			sync_attribute_InputCorrectEntries.Multiline = true;
			sync_attribute_InputCorrectEntries.ScrollBars = ScrollBars.Vertical;
			sync_attribute_InputCorrectEntries.Size = new Size(300, 100);
			int y = ShapePageLayout.AddGroup(this, "Input", 12, "Correct entries:", sync_attribute_InputCorrectEntries,
				"Attempts:", ShapePageLayout.Number("InputAttempts", 0, 99, 0));
			// No preview here, so the page height is AddGroup's y.
			ClientSize = new Size(494, y);
		}
	}

	/// <summary>The regular polygon: its number of sides.</summary>
	public class XagonShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public XagonShapeDialogPage()
		{
			Text = "Polygon";
			// Three is the fewest sides a polygon has; the up-down holds values to 3..24.
			int y = ShapePageLayout.AddGroup(this, "Polygon", 12, "Sides:", ShapePageLayout.Number("SideCount", 3, 24, 0));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("Xagon");
		}
	}

	/// <summary>The triangle: where its top corner sits along the top edge (0 left … 1 right).</summary>
	public class TriangleShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public TriangleShapeDialogPage()
		{
			Text = "Triangle";
			// Two decimals with Number's 0.05 step; 0.5 puts the corner midway along the top edge.
			int y = ShapePageLayout.AddGroup(this, "Triangle", 12, "Top corner:", ShapePageLayout.Number("TopPoint", 0, 1, 2));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("Triangle");
		}
	}

	/// <summary>The arrow box; its point follows its size, so the page shows the shape only.</summary>
	public class ArrowBoxShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public ArrowBoxShapeDialogPage()
		{
			Text = "Arrow Box";
			// With no groups the preview starts at y 12, giving a page 172 high.
			mPreview = ShapePageLayout.AddPreview(this, 12);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("ArrowBox");
		}
	}

	/// <summary>The box of a rectangle (or a line symbol): its corner radius.</summary>
	public class RectangleCoreShapeDialogPage : Dialog
	{
		private EditorShapePreviewControl mPreview;

		public RectangleCoreShapeDialogPage()
		{
			Text = "Rectangle";
			// Radius 0 to 500 in whole steps.
			int y = ShapePageLayout.AddGroup(this, "Rectangle", 12, "Corner radius:", ShapePageLayout.Number("CornerRadius", 0, 500, 0));
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("Rectangle");
		}
	}

	/// <summary>The arrow heads of a line: which ends get one, their size and colours, and the line's course.</summary>
	public class ArrowDialogPage : Dialog
	{
		private ComboBox sync_attribute_ArrowHeads;
		private ComboBox sync_attribute_LineType;
		private EditorShapePreviewControl mPreview;

		public ArrowDialogPage()
		{
			Text = "Arrow";
			sync_attribute_ArrowHeads = ShapePageLayout.List("ArrowHeads");
			sync_attribute_LineType = ShapePageLayout.List("LineType");
			int y = ShapePageLayout.AddGroup(this, "Arrow heads", 12, "Arrow heads:", sync_attribute_ArrowHeads,
				"Length:", ShapePageLayout.Number("ArrowHeadLength", 0, 500, 0), "Width:", ShapePageLayout.Number("ArrowHeadWidth", 0, 500, 0),
				"Center length:", ShapePageLayout.Number("ArrowHeadCenterLength", 0, 500, 0), "Head color:", ShapePageLayout.Color("ArrowHeadColor"),
				"Tail color:", ShapePageLayout.Color("ArrowTailColor"), "Line type:", sync_attribute_LineType);
			mPreview = ShapePageLayout.AddPreview(this, y);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			// AddAsIsList is called on each combo box before its entries, and each entry pairs a
			// lower-case token with a display text.
			AddAsIsList(sync_attribute_ArrowHeads);
			AddList(sync_attribute_ArrowHeads, "none", "None");
			AddList(sync_attribute_ArrowHeads, "end", "At the end");
			AddList(sync_attribute_ArrowHeads, "start", "At the start");
			AddList(sync_attribute_ArrowHeads, "ends", "At both ends");
			AddAsIsList(sync_attribute_LineType);
			AddList(sync_attribute_LineType, "straight", "Straight");
			AddList(sync_attribute_LineType, "curve", "Curved");
			AddList(sync_attribute_LineType, "right-angle", "Right angles");
		}

		protected override void OnUpdateUI(Control e)
		{
			if (!CommandRouter.InChangedFocusUpdate && !PreviewMode)
				mPreview.UpdatePreview("Polyline");
		}
	}
}
