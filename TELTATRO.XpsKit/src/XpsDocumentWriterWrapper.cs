// Writes an XPS document through WPF's XPS writer (System.Windows.Xps). WPF doesn't run under Mono,
// so this kit is built here and checked by reading; it runs on Windows.
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using TELTATRO.CoreKit;

namespace TELTATRO.XpsKit
{
	/// <summary>
	/// One XPS file: the package, its writer and one fixed document whose pages are written one
	/// by one. Open the package, the document and the fixed document in this order, write the
	/// pages (XpsDrawContext), then close them in the reverse order.
	/// </summary>
	public class XpsDocumentWriterWrapper
	{
		private readonly IUrl mPackageName;
		private XpsDocument mDocument;
		private XpsDocumentWriter mWriter;
		private SerializerWriterCollator mCollator;

		public XpsDocumentWriterWrapper(IUrl package)
		{
			mPackageName = package;
		}

		/// <summary>Starts a new file; one already there is replaced.</summary>
		public void OpenPackage()
		{
			string path = mPackageName.ToFileSystemPath();
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			mDocument = new XpsDocument(path, FileAccess.ReadWrite, CompressionOption.Maximum);
		}

		public void OpenDocument()
		{
			mWriter = XpsDocument.CreateXpsDocumentWriter(mDocument);
		}

		public void OpenFixedDocument()
		{
			mCollator = mWriter.CreateVisualsCollator();
			mCollator.BeginBatchWrite();
		}

		/// <summary>Writes a page of the given size, in WPF units (1/96 inch, the layout's pixels).</summary>
		internal void WritePage(Visual page, double width, double height)
		{
			PrintTicket ticket = new PrintTicket();
			ticket.PageMediaSize = new PageMediaSize(width, height);
			mCollator.Write(page, ticket);
		}

		public void CloseFixedDocument()
		{
			mCollator.EndBatchWrite();
			mCollator = null;
		}

		public void CloseDocument()
		{
			mWriter = null;
		}

		public void ClosePackage()
		{
			mDocument.Close();
			mDocument = null;
		}
	}
}
