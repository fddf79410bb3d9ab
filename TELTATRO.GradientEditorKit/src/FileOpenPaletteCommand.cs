/*
 * Defines a file-group command shown as a string-value control, with localized label, menu title
 * and tooltip text and a fixed width of 150 for the palette entry.
 */
using TELTATRO.AppKit;

namespace TELTATRO.GradientEditorKit
{
	[FileCommandGroupAttribute]
	public class FileOpenPaletteCommand : Command
	{
		//******** Properties *********

		public override CommandControlType PrimaryControlType
		{ 
			get { return CommandControlType.StringValue; }
		} 

		public override string Label
		{
            get { return S.Get(14, "Palette: "); }
		}

		public override string MenuTitle
		{
            get { return S.Get(15, "Open palette"); }
		}

		public override string ToolTipText
		{
            get { return S.Get(16, "Open selected palette"); }
		}

		public override int Width
		{
			get { return 150; }
		}
		
	}
}
