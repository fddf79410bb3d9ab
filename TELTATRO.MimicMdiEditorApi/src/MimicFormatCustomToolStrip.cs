/*
 * Builds the Format toolbar: a CustomToolStrip whose text, shadow, color, line, alignment and
 * rotate commands are all attached to the responder passed in. Items appear in the order added,
 * with separators between groups, and Stretch is set last.
 */
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CaptureEditorApi;

namespace TELTATRO.MimicMdiEditorApi
{
	public class MimicFormatCustomToolStrip : CustomToolStrip
	{
		public MimicFormatCustomToolStrip(IResponder r)
		{
			Name = "CaptureFormat";
			Text = "Format";
			// The responder is also kept in Tag, so code holding only the strip can reach it.
			Tag = r;
			new FormatTextFontFamilyCommand().AddTo(r, this);
			new FormatTextFontSizeCommand().AddTo(r, this);
			new FormatTextBoldCommand().AddTo(r, this);
			new FormatTextItalicCommand().AddTo(r, this);
			new FormatTextUnderlineCommand().AddTo(r, this);
			new FormatTextUnformatCommand().AddTo(r, this);
			AddSeparatorTo(this);
			new FormatEnableShadowCommand().AddTo(r, this);
			AddSeparatorTo(this);

			new FormatTransparencyCommand().AddTo(r, this);
			new FormatBackColorCommand().AddTo(r, this);
			AddSeparatorTo(this);

			new FormatForeColorCommand().AddTo(r, this);
			AddSeparatorTo(this);

			new FormatLineWidthCommand().AddTo(r, this);
			new FormatLineColorCommand().AddTo(r, this);
			AddSeparatorTo(this);

			new FormatParagraphAlignLeftCommand().AddTo(r, this);
			new FormatParagraphAlignCenterCommand().AddTo(r, this);
			new FormatParagraphAlignRightCommand().AddTo(r, this);
			AddSeparatorTo(this);

			// The vertical alignment commands are qualified with XmlTextApi, unlike the other
			// commands added here.
			new XmlTextApi.FormatVerticalAlignTopCommand().AddTo(r, this);
			new XmlTextApi.FormatVerticalAlignMiddleCommand().AddTo(r, this);
			new XmlTextApi.FormatVerticalAlignBottomCommand().AddTo(r, this);
			AddSeparatorTo(this);

			new MenuRotateCommand().AddTo(r, this);
			// Stretch is set only after all items have been added.
			Stretch = true;
		}
	}
}
