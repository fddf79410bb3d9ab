/*
 * Moves print page settings between a property holder's Print* attributes and a PageSettings
 * object. The static LoadPageSettings fills a target from the attributes. The instance
 * LoadPageSettings also keeps a clone as a baseline, and SavePageSettings writes back only the
 * values that differ from it, so the instance load must come first. ShowPageSetupDialog edits the
 * same PageSettings object in place, so changes made in the dialog show up in the next save.
 */
using System;
using TELTATRO.CoreKit;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace TELTATRO.MimicProjectKit {

public class PageSettingsWrapper {
	
	PageSettings mPageSettings = new PageSettings();

	PageSettings OriginalPageSettings {
		get { return mOriginalPageSettings; }
		set { mOriginalPageSettings = value; }
	}
	PageSettings mOriginalPageSettings = new PageSettings();

	PageSettings PageSettings {
		get { return mPageSettings; }
		set { mPageSettings = value; }
	}

	// --- methods ---
	
	/// <summary>Loads the page settings from the specified property holder.</summary>
	public static void LoadPageSettings(PageSettings target, IPropertyHolder source) {
		
		// Each value falls back to the target's current value when the attribute is absent.
		var p = new PropertyPath("attribute", "PrintLandscape");
		target.Landscape = Value.GetBooleanValue(
			source.TryGetProperty(p, null), 
			target.Landscape);
		
		p = new PropertyPath("attribute", "PrintMarginLeft");
		target.Margins.Left = Value.GetIntValue(
			source.TryGetProperty(p, null), 
			target.Margins.Left);
		
		p = new PropertyPath("attribute", "PrintMarginRight");
		target.Margins.Right = Value.GetIntValue(
			source.TryGetProperty(p, null), 
			target.Margins.Right);
		
		p = new PropertyPath("attribute", "PrintMarginTop");
		target.Margins.Top = Value.GetIntValue(
			source.TryGetProperty(p, null), 
			target.Margins.Top);
		
		p = new PropertyPath("attribute", "PrintMarginBottom");
		target.Margins.Bottom = Value.GetIntValue(
			source.TryGetProperty(p, null), 
			target.Margins.Bottom);

		bool customPaperSizeWanted = true;
		p = new PropertyPath("attribute", "PrintPaperKind");
		string paperKind = Value.GetStringValue(
			source.TryGetProperty(p, null), 
			null);
		// A named paper kind is matched, ignoring case, against the enum names of the printer's
		// paper sizes. If none is named or none matches, the custom width and height are tried
		// instead.
		if (!string.IsNullOrEmpty(paperKind)) {
			var printerSettings = new PrinterSettings();
			foreach (PaperSize paperSize in printerSettings.PaperSizes) {
				if (paperSize.Kind.ToString().Equals(paperKind, StringComparison.InvariantCultureIgnoreCase)) {
					target.PaperSize = paperSize;
					customPaperSizeWanted = false;
					break;
				}
			}
		}
		if (customPaperSizeWanted) {

			p = new PropertyPath("attribute", "PrintPaperWidth");
			int width = Value.GetIntValue(
				source.TryGetProperty(p, null), 
				int.MinValue);
	
			p = new PropertyPath("attribute", "PrintPaperHeight");
			int height = Value.GetIntValue(
				source.TryGetProperty(p, null), 
				int.MinValue);
	
			// A custom size is built if either dimension is given, and the other dimension comes
			// from the current paper size. For example, a width of 850 alone with a current height
			// of 1100 gives a custom size of 850 x 1100.
			if (width > int.MinValue || height > int.MinValue){
				if (width == int.MinValue) {
					width = target.PaperSize.Width;
				}
				if (height == int.MinValue) {
					height = target.PaperSize.Height;
				}
	
				target.PaperSize = new PaperSize("custom", width, height); 
			}
		}
	}
	/// <summary>Loads the page settings from the bag and remembers them as the original ones.</summary>
	public void LoadPageSettings(PropertyBag bag) {
		LoadPageSettings(this.PageSettings, bag);
		// The clone is the baseline that SavePageSettings compares against.
		OriginalPageSettings = (PageSettings)this.PageSettings.Clone();
	}
	
	public void SavePageSettings(PropertyBag bag) {
		// Only changed values are written, so unchanged settings leave the bag untouched.
		if (PageSettings.Landscape != OriginalPageSettings.Landscape) {
			bag["attribute", "PrintLandscape"] = PageSettings.Landscape;
		}
		
		if (PageSettings.Margins.Left != OriginalPageSettings.Margins.Left) {
			bag["attribute", "PrintMarginLeft"] = PageSettings.Margins.Left;
		}
		if (PageSettings.Margins.Right != OriginalPageSettings.Margins.Right) {
			bag["attribute", "PrintMarginRight"] = PageSettings.Margins.Right;
		}
		if (PageSettings.Margins.Top != OriginalPageSettings.Margins.Top) {
			bag["attribute", "PrintMarginTop"] = PageSettings.Margins.Top;
		}
		if (PageSettings.Margins.Bottom != OriginalPageSettings.Margins.Bottom) {
			bag["attribute", "PrintMarginBottom"] = PageSettings.Margins.Bottom;
		}

		// Paper kinds are compared and stored by enum name, which matches how LoadPageSettings
		// looks them up.
		if (PageSettings.PaperSize.Kind.ToString() != OriginalPageSettings.PaperSize.Kind.ToString()) {
			bag["attribute", "PrintPaperKind"] = PageSettings.PaperSize.Kind.ToString();
		}

		if (PageSettings.PaperSize.Width != OriginalPageSettings.PaperSize.Width) {
			bag["attribute", "PrintPaperWidth"] = PageSettings.PaperSize.Width;
		}
		if (PageSettings.PaperSize.Height != OriginalPageSettings.PaperSize.Height) {
			bag["attribute", "PrintPaperHeight"] = PageSettings.PaperSize.Height;
		}

	}
	
	public DialogResult ShowPageSetupDialog(IWin32Window owner) {
		DialogResult result = DialogResult.Cancel;
		using (var dlg = new PageSetupDialog()) {
			// A new PrinterSettings targets the default printer. The dialog edits this wrapper's
			// PageSettings directly, so an edit is kept even if the dialog is cancelled.
			dlg.PrinterSettings = new PrinterSettings();
			dlg.PageSettings = PageSettings;
			result = dlg.ShowDialog(owner);
		}
		return result;
	}
}

}
