// Found at run time by AppKit's DrawContext.LoadXpsSaver (017 CaptureEditor.cs saves a capture as
// XPS through it). WPF doesn't run under Mono, so this is checked by reading.
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.XpsKit
{
	/// <summary>Writes a drawing as an XPS document of one page of the drawing's size.</summary>
	public class XpsSaver : IXpsSaver
	{
		public void Save(IDrawContextRenderable renderable, IUrl url)
		{
			XpsDocumentWriterWrapper wrap = new XpsDocumentWriterWrapper(url);
			XpsDrawContext xpsDC = new XpsDrawContext(wrap);
			DrawContext dc = new DrawContext(xpsDC);
			wrap.OpenPackage();
			wrap.OpenDocument();
			wrap.OpenFixedDocument();
			xpsDC.OpenFixedPage(renderable.DrawingSize.Width, renderable.DrawingSize.Height);
			renderable.DrawInto(dc);
			dc.Commit();
			xpsDC.CloseFixedPage();
			wrap.CloseFixedDocument();
			wrap.CloseDocument();
			wrap.ClosePackage();
		}
	}
}
