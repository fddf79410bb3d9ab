using System.Windows.Forms;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// The capture editor view that a palette hands shapes to (CapturePaletteInterchange.CurrentEditorView).
	/// </summary>
	public interface ICaptureEditorView
	{
		/// <summary>Adds the shape given as a Shape element's outer XML to the view.</summary>
		void AddFromPalette(string xml);
	}

	/// <summary>
	/// The shape palette that the capture editor adds shapes to (CapturePaletteInterchange.CurrentPaletteView).
	/// </summary>
	public interface ICapturePaletteView
	{
		bool ReadOnly { get; }
		void AddToPalette(string xml);
	}

	/// <summary>
	/// A view that shows and edits shapes; the capture editor pane and its subclasses implement it.
	/// </summary>
	public interface IShapeView
	{
	}

	/// <summary>
	/// A view that runs the shape and file properties dialogs.
	/// </summary>
	public interface IDialogService
	{
	}
}

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// A host that knows the link targets of a project (a help authoring tool the image belongs
	/// to): it lets the user pick the link of an area and gives it as an element with href, alt,
	/// title and target attributes, or null when cancelled.
	/// </summary>
	public interface IHyperlinkProvider
	{
		System.Xml.XmlNode PickAreaHyperlink(System.Xml.XmlNode area, Control owner);
	}
}
