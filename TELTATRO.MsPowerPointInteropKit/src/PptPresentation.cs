// Part of the PowerPoint stand-in (see PptApplication.cs): a presentation read from a .pptx file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using TELTATRO.CoreKit;
using P = DocumentFormat.OpenXml.Presentation;

namespace TELTATRO.MsPowerPointInteropKit
{
	public class PptPresentation
	{
		/// <summary>English metric units: 12700 per point, 9525 per pixel at 96 dpi.</summary>
		internal const double EmuPerPoint = 12700.0;
		internal const double EmuPerPixel = 9525.0;

		private readonly string mPath;
		private readonly PresentationDocument mDocument;
		private readonly List<KeyValuePair<int, SlidePart>> mSlides = new List<KeyValuePair<int, SlidePart>>();
		private readonly long mWidth;
		private readonly long mHeight;

		internal PptPresentation(string path, PresentationDocument document)
		{
			mPath = path;
			mDocument = document;
			PresentationPart part = document.PresentationPart;
			P.SlideSize size = part.Presentation.SlideSize;
			// 10 x 7.5 inches is the size a presentation has when the file names none.
			mWidth = size != null && size.Cx != null ? size.Cx.Value : 9144000;
			mHeight = size != null && size.Cy != null ? size.Cy.Value : 6858000;
			if (part.Presentation.SlideIdList != null)
			{
				foreach (P.SlideId id in part.Presentation.SlideIdList.Elements<P.SlideId>())
				{
					mSlides.Add(new KeyValuePair<int, SlidePart>((int)id.Id.Value, (SlidePart)part.GetPartById(id.RelationshipId)));
				}
			}
		}

		public int SlideCount
		{
			get { return mSlides.Count; }
		}

		public float SlideWidthPt
		{
			get { return (float)(mWidth / EmuPerPoint); }
		}

		public float SlideHeightPt
		{
			get { return (float)(mHeight / EmuPerPoint); }
		}

		public int SlideWidthPx
		{
			get { return ToPixels(mWidth); }
		}

		public int SlideHeightPx
		{
			get { return ToPixels(mHeight); }
		}

		internal static int ToPixels(double emu)
		{
			return (int)Math.Round(emu / EmuPerPixel);
		}

		/// <summary>The slide at a zero-based index.</summary>
		public PptSlide WrapSlide(int index)
		{
			KeyValuePair<int, SlidePart> slide = mSlides[index];
			return new PptSlide(slide.Value, slide.Value.Slide.CommonSlideData, index + 1, slide.Key);
		}

		/// <summary>
		/// Saves a copy in the given format. The file read is already Open XML, so the copy is that
		/// file, with its relationships' targets written as PowerPoint writes them: relative to the
		/// part that holds them (other writers may name parts from the package root, such as
		/// "/ppt/slides/slide1.xml"). Fonts can't be embedded without PowerPoint, so
		/// embedTrueTypeFonts changes nothing.
		/// </summary>
		public void SaveCopyAs(IUrl target, PptFileType format, bool embedTrueTypeFonts)
		{
			File.Copy(mPath, target.ToFileSystemPath(), true);
			using (ZipArchive zip = ZipFile.Open(target.ToFileSystemPath(), ZipArchiveMode.Update))
			{
				foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.FullName.EndsWith(".rels")).ToList())
				{
					// "x/_rels/part.xml.rels" holds the relationships of "x/part.xml".
					int rels = entry.FullName.LastIndexOf("_rels/");
					Uri source = new Uri("http://package/" + entry.FullName.Substring(0, rels) + entry.FullName.Substring(rels + 6, entry.FullName.Length - rels - 11));
					XDocument document;
					using (Stream stream = entry.Open())
					{
						document = XDocument.Load(stream);
					}
					foreach (XElement relationship in document.Root.Elements())
					{
						XAttribute to = relationship.Attribute("Target");
						if (to != null && to.Value.StartsWith("/") && (string)relationship.Attribute("TargetMode") != "External")
						{
							to.Value = Uri.UnescapeDataString(source.MakeRelativeUri(new Uri("http://package" + to.Value)).ToString());
						}
					}
					string name = entry.FullName;
					entry.Delete();
					using (Stream stream = zip.CreateEntry(name).Open())
					{
						document.Save(stream);
					}
				}
			}
		}
	}
}
