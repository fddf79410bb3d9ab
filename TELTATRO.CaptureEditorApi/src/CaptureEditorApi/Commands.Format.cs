/*
 * Declares the editor's format commands as Command subclasses: text style toggles with Ctrl
 * shortcuts, paragraph alignment, shadow and light effects, font, size and line-width combo boxes,
 * a transparency track bar, three color drop-down buttons with their pick, screen-pick, select and
 * default entries, and rotation steps. Most classes only override titles, tooltips, images and
 * sometimes a control type and width. The combo-box commands fill their lists in PostInit once
 * base.PostInit has run. The three color buttons instead fill their drop-down with child commands
 * bound to Router.FirstResponder. Each PostInit returns without change when the item is not the
 * control kind it expects.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

// The capture editor's format commands: titles, images and controls; the views handle them.
namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// Bold, Italic and Underline are the only commands here that set ShortcutKeys.
	/// </summary>
	[FormatCommandGroup]
	public class FormatTextBoldCommand : Command
	{
		public override string MenuTitle => "Bold";
		public override string ToolTipText => "Make the text bold";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatTextBoldCommand.Image");
		public override Keys ShortcutKeys => Keys.Control | Keys.B;
	}

	[FormatCommandGroup]
	public class FormatTextItalicCommand : Command
	{
		public override string MenuTitle => "Italic";
		public override string ToolTipText => "Make the text italic";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatTextItalicCommand.Image");
		public override Keys ShortcutKeys => Keys.Control | Keys.I;
	}

	[FormatCommandGroup]
	public class FormatTextUnderlineCommand : Command
	{
		public override string MenuTitle => "Underline";
		public override string ToolTipText => "Underline the text";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatTextUnderlineCommand.Image");
		public override Keys ShortcutKeys => Keys.Control | Keys.U;
	}

	[FormatCommandGroup]
	public class FormatTextUnformatCommand : Command
	{
		/// <summary>
		/// Sets no shortcut, unlike the three style toggles above.
		/// </summary>
		public override string MenuTitle => "Remove Formatting";
		public override string ToolTipText => "Remove the formatting inside the text";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatTextUnformatCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatParagraphAlignLeftCommand : Command
	{
		/// <summary>
		/// The three alignment commands each override only a title, a tooltip and an image.
		/// </summary>
		public override string MenuTitle => "Align Text Left";
		public override string ToolTipText => "Align the text left";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatParagraphAlignLeftCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatParagraphAlignCenterCommand : Command
	{
		public override string MenuTitle => "Center Text";
		public override string ToolTipText => "Center the text";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatParagraphAlignCenterCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatParagraphAlignRightCommand : Command
	{
		public override string MenuTitle => "Align Text Right";
		public override string ToolTipText => "Align the text right";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatParagraphAlignRightCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatEnableShadowCommand : Command
	{
		/// <summary>
		/// Shadow, Inner Shadow and Light Effect act on the selected shapes, per their tooltips,
		/// and set no control type.
		/// </summary>
		public override string MenuTitle => "Shadow";
		public override string ToolTipText => "Give the selected shapes a shadow";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatEnableShadowCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatEnableInnerShadowCommand : Command
	{
		public override string MenuTitle => "Inner Shadow";
		public override string ToolTipText => "Give the selected shapes an inner shadow";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatEnableInnerShadowCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatEnableLightEffectCommand : Command
	{
		public override string MenuTitle => "Light Effect";
		public override string ToolTipText => "Give the selected shapes a light effect";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatEnableLightEffectCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatTextFontFamilyCommand : Command
	{
		public override string MenuTitle => "Font";
		public override string ToolTipText => "The font of the text";
		/// <summary>
		/// Width 140 is the widest combo here; font size and line width use 50.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		public override int Width => 140;

		/// <summary>
		/// Receives the created ToolStripItem and fills the list only after base.PostInit has done
		/// its own setup.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			// The as cast gives null when the item is not a ToolStripComboBox, and the method then
			// returns with an empty list.
			ToolStripComboBox box = item as ToolStripComboBox;
			if (box == null)
				return;
			// Adds the Name of every family that FontFamily.Families returns; Items.Add does not
			// skip duplicates, so running this twice on the same box lists each font twice.
			foreach (FontFamily f in FontFamily.Families)
				box.Items.Add(f.Name);
		}
	}

	[FormatCommandGroup]
	public class FormatTextFontSizeCommand : Command
	{
		public override string MenuTitle => "Font Size";
		public override string ToolTipText => "The size of the text";
		public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		/// <summary>
		/// Width 50 suits short entries such as "72".
		/// </summary>
		public override int Width => 50;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripComboBox box = item as ToolStripComboBox;
			if (box == null)
				return;
			// The items are strings, not numbers, so code reading the selection gets "12" rather
			// than 12 and must parse it; steps are 1 from 8 to 12, 2 up to 20, 4 up to 36, then 48
			// and 72.
			box.Items.AddRange(new object[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "24", "28", "32", "36", "48", "72" });
		}
	}

	[FormatCommandGroup]
	public class FormatLineWidthCommand : Command
	{
		public override string MenuTitle => "Line Width";
		public override string ToolTipText => "The width of the lines";
		/// <summary>
		/// This is the only combo-box command here that also has an image.
		/// </summary>
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatLineWidthCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.ComboBox;
		public override int Width => 50;

		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripComboBox box = item as ToolStripComboBox;
			if (box == null)
				return;
			// The list starts at "0", so a zero width can be chosen; steps are 1 up to 6, then 8,
			// 10, 12 and 16, all as strings.
			box.Items.AddRange(new object[] { "0", "1", "2", "3", "4", "5", "6", "8", "10", "12", "16" });
		}
	}

	[FormatCommandGroup]
	public class FormatTransparencyCommand : Command
	{
		public override string MenuTitle => "Transparency";
		public override string ToolTipText => "The transparency of the selected shapes, in percent";
		/// <summary>
		/// Only the control type and a width of 100 are set here; the track bar's range is not set
		/// by this class, even though the tooltip speaks of percent.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.TrackBar;
		public override int Width => 100;
	}

	[FormatCommandGroup]
	public class FormatBackColorCommand : Command
	{
		public override string MenuTitle => "Fill Color";
		public override string ToolTipText => "The fill color of the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatBackColorCommand.Image");
		/// <summary>
		/// A drop-down button, whose entries are added by PostInit below.
		/// </summary>
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		/// <summary>
		/// Builds the fill-color drop-down from three child commands and one separator.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			// GetDropDown yields null for an item without a usable drop-down, and the method then
			// adds nothing.
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			// The first responder is read once, and the same value is passed to all three AddTo
			// calls.
			IResponder r = Router.FirstResponder;
			new FormatPickBackColorCommand().AddTo(r, d);
			new FormatPickScreenBackColorCommand().AddTo(r, d);
			// Pick and screen-pick are added before the separator and the default-color command
			// after it; keep this order when adding entries.
			AddSeparatorTo(d);
			new FormatUseDefaultBackColorCommand().AddTo(r, d);
		}
	}

	[FormatCommandGroup]
	public class FormatPickBackColorCommand : Command
	{
		public override string MenuTitle => "More Fill Colors...";
		public override string ToolTipText => "Pick a fill color";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatPickBackColorCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatPickScreenBackColorCommand : Command
	{
		public override string MenuTitle => "Pick Fill Color from Screen";
		public override string ToolTipText => "Take the fill color from a point on the screen";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatPickScreenBackColorCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatSelectBackColorCommand : Command
	{
		public override string MenuTitle => "Fill Color";
		public override string ToolTipText => "Use this fill color";
	}

	[FormatCommandGroup]
	public class FormatUseDefaultBackColorCommand : Command
	{
		public override string MenuTitle => "Default Fill Color";
		public override string ToolTipText => "Use the default fill color";
	}

	[FormatCommandGroup]
	public class FormatForeColorCommand : Command
	{
		public override string MenuTitle => "Text Color";
		public override string ToolTipText => "The text color of the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatForeColorCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		/// <summary>
		/// Same construction as FormatBackColorCommand.PostInit with the text-color commands, so a
		/// change to one of the three color buttons usually needs the same change in the other two.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new FormatPickForeColorCommand().AddTo(r, d);
			new FormatPickScreenForeColorCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new FormatUseDefaultForeColorCommand().AddTo(r, d);
		}
	}

	[FormatCommandGroup]
	public class FormatPickForeColorCommand : Command
	{
		public override string MenuTitle => "More Text Colors...";
		public override string ToolTipText => "Pick a text color";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatPickForeColorCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatPickScreenForeColorCommand : Command
	{
		public override string MenuTitle => "Pick Text Color from Screen";
		public override string ToolTipText => "Take the text color from a point on the screen";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatPickScreenForeColorCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatSelectForeColorCommand : Command
	{
		public override string MenuTitle => "Text Color";
		public override string ToolTipText => "Use this text color";
	}

	[FormatCommandGroup]
	public class FormatUseDefaultForeColorCommand : Command
	{
		public override string MenuTitle => "Default Text Color";
		public override string ToolTipText => "Use the default text color";
	}

	[FormatCommandGroup]
	public class FormatLineColorCommand : Command
	{
		public override string MenuTitle => "Line Color";
		public override string ToolTipText => "The line color of the selected shapes";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatLineColorCommand.Image");
		public override CommandControlType PrimaryControlType => CommandControlType.DropDownButton;

		/// <summary>
		/// Third copy of the color drop-down pattern, using the line-color pick, screen-pick and
		/// default commands.
		/// </summary>
		public override void PostInit(ToolStripItem item)
		{
			base.PostInit(item);
			ToolStripDropDown d = GetDropDown(item);
			if (d == null)
				return;
			IResponder r = Router.FirstResponder;
			new FormatPickLineColorCommand().AddTo(r, d);
			new FormatPickScreenLineColorCommand().AddTo(r, d);
			AddSeparatorTo(d);
			new FormatUseDefaultLineColorCommand().AddTo(r, d);
		}
	}

	[FormatCommandGroup]
	public class FormatPickLineColorCommand : Command
	{
		public override string MenuTitle => "More Line Colors...";
		public override string ToolTipText => "Pick a line color";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatPickLineColorCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatPickScreenLineColorCommand : Command
	{
		public override string MenuTitle => "Pick Line Color from Screen";
		public override string ToolTipText => "Take the line color from a point on the screen";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatPickScreenLineColorCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatSelectLineColorCommand : Command
	{
		public override string MenuTitle => "Line Color";
		public override string ToolTipText => "Use this line color";
	}

	[FormatCommandGroup]
	public class FormatUseDefaultLineColorCommand : Command
	{
		public override string MenuTitle => "Default Line Color";
		public override string ToolTipText => "Use the default line color";
	}

	[FormatCommandGroup]
	public class FormatRotate90ClockwiseCommand : Command
	{
		public override string MenuTitle => "Rotate Right 90°";
		public override string ToolTipText => "Rotate Right 90°";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotate90ClockwiseCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatRotate90CounterClockwiseCommand : Command
	{
		public override string MenuTitle => "Rotate Left 90°";
		public override string ToolTipText => "Rotate Left 90°";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotate90CounterClockwiseCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatRotate45ClockwiseCommand : Command
	{
		public override string MenuTitle => "Rotate Right 45°";
		public override string ToolTipText => "Rotate Right 45°";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotate45ClockwiseCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatRotate45CounterClockwiseCommand : Command
	{
		public override string MenuTitle => "Rotate Left 45°";
		public override string ToolTipText => "Rotate Left 45°";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotate45CounterClockwiseCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatRotate1ClockwiseCommand : Command
	{
		public override string MenuTitle => "Rotate Right 1°";
		public override string ToolTipText => "Rotate Right 1°";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotate1ClockwiseCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatRotate1CounterClockwiseCommand : Command
	{
		public override string MenuTitle => "Rotate Left 1°";
		public override string ToolTipText => "Rotate Left 1°";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotate1CounterClockwiseCommand.Image");
	}

	[FormatCommandGroup]
	public class FormatRotateResetCommand : Command
	{
		public override string MenuTitle => "Remove Rotation";
		public override string ToolTipText => "Remove Rotation";
		public override Image Image => LoadImage(typeof(Resources), "CaptureEditor/FormatRotateResetCommand.Image");
	}
}
