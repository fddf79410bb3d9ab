using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.FilePackageKit;
using TELTATRO.MsPowerPointInteropKit;
using TELTATRO.XmlKit;

namespace TELTATRO.PowerPointConverterKit
{
	/// <summary>
	/// Converter that saves the presentation as an OpenXml copy, unpacks it and reads slide backgrounds
	/// and images directly from the unpacked files.
	/// </summary>
	public class OpenXmlPowerPointConverter
		: PowerPointConverter
	{
		private IUrl PptxUnpackedFolder
		{
			get { return mPptxUnpackedFolder; }
			set { mPptxUnpackedFolder = value; }
		}

		private IUrl mPptxUnpackedFolder;

		/// <summary>
		/// Each part is parsed once. Both dictionaries store these same cached root nodes, and
		/// because XmlNode keys compare by reference, a layout looked up later matches the node
		/// stored here.
		/// </summary>
		private Dictionary<IUrl, XmlNode> mXmlDocumentElementCache = new Dictionary<IUrl, XmlNode>();
		private Dictionary<XmlNode, XmlNode> mLayoutToMasterDictionary = new Dictionary<XmlNode, XmlNode>();

		private Dictionary<int, XmlNode> SlideDictionary
		{
			get { return mSlideDictionary; }
		}

		private Dictionary<int, XmlNode> mSlideDictionary = new Dictionary<int, XmlNode>();

		private Dictionary<XmlNode, XmlNode> LayoutToMasterDictionary
		{
			get { return mLayoutToMasterDictionary; }
		}

		/// <summary>
		/// Built lazily on first use from the files in ppt/slideLayouts, or an empty list if that
		/// folder is missing; Clear resets it.
		/// </summary>
		private UrlList SlideLayouts
		{
			get
			{
				if(mSlideLayouts == null)
				{
					IUrl folder = PptxUnpackedFolder.AddFolder("ppt/slideLayouts");
					mSlideLayouts = folder.DoesDirectoryExist()
						? FileSystem.Shared.CollectFiles(folder)
						: new UrlList();
				}
				return mSlideLayouts;
			}
		}

		private UrlList SlideMasters
		{
			get
			{
				if(mSlideMasters == null)
				{
					IUrl folder = PptxUnpackedFolder.AddFolder("ppt/slideMasters");
					mSlideMasters = folder.DoesDirectoryExist()
						? FileSystem.Shared.CollectFiles(folder)
						: new UrlList();
				}
				return mSlideMasters;
			}
		}

		private UrlList mSlideLayouts;
		private UrlList mSlideMasters;

		internal OpenXmlPowerPointConverter()
		{
		}

		private XmlNode GetDocumentElement(IUrl documentUrl)
		{
			if(!mXmlDocumentElementCache.ContainsKey(documentUrl))
			{
				var document = new XmlDocument();

				XmlDocumentWrapper.Load(document, documentUrl);
				mXmlDocumentElementCache[documentUrl] = document.DocumentElement;
			}
			return mXmlDocumentElementCache[documentUrl];
		}

		/// <summary>
		/// Resolves an OpenXML relationship. For ppt/slides/slide1.xml and id "rId2", it reads
		/// ppt/slides/_rels/slide1.xml.rels, finds the Relationship with Id "rId2", and resolves
		/// its Target against ppt/slides. It returns null if the .rels file, the entry, the Target
		/// or the target file is missing.
		/// </summary>
		private IUrl GetTargetUrl(IUrl sourceUrl, String relationshipId)
		{
			var relsUrl = sourceUrl.ToFolder().AddFile("_rels/" + sourceUrl.Name + ".rels");
			if(!relsUrl.DoesFileExist())
			{
				return null;
			}

			var relationships = GetDocumentElement(relsUrl);
			var relationship = XmlNodeWrapper.LookupChildWithAttribute(relationships, "Relationship", "Id", relationshipId);
			if(relationship == null)
			{
				return null;
			}

			var target = XmlNodeWrapper.GetAttributeString(relationship, "Target");
			if(target == null)
			{
				return null;
			}

			var targetUrl = sourceUrl.ToFolder().AddFile(target);
			if(!targetUrl.DoesFileExist())
			{
				return null;
			}
			return targetUrl;
		}

		/// <summary>
		/// The first a:blip under the node that has an r:embed attribute is taken. The owning
		/// document's BaseURI serves as the part's own location for finding its .rels file.
		/// </summary>
		private IUrl GetImageUrl(XmlNode node)
		{
			var blip = XmlNodeWrapper.LookupDescendantWithAttribute(node, "a:blip", "r:embed");
			if(blip == null)
			{
				return null;
			}
			var embedId = XmlNodeWrapper.GetAttributeString(blip, "r:embed");
			if(embedId == null)
			{
				return null;
			}
			var nodeUrl = new Url(node.OwnerDocument.BaseURI);
			return GetTargetUrl(nodeUrl, embedId);
		}

		protected override void Clear()
		{
			base.Clear();

			mSlideDictionary.Clear();
			mXmlDocumentElementCache.Clear();
			mLayoutToMasterDictionary.Clear();

			mSlideLayouts = null;
			mSlideMasters = null;
			mPptxUnpackedFolder = null;
		}

		protected override void OnPresentationOpened()
		{
			base.OnPresentationOpened();

			// ThrowOnAborted runs after the slow save, so a cancel stops the work before
			// unpacking.
			var temporaryPptxPath = TempFolder.AddFile("temp", "pptx");

			Presentation.SaveCopyAs(temporaryPptxPath, PptFileType.ppSaveAsOpenXMLPresentation, true);

			ThrowOnAborted();

			using(var temporaryPptxPackage = new FilePackage())
			{
				temporaryPptxPackage.Load(temporaryPptxPath);
				PptxUnpackedFolder = TempFolder.AddFolder("pptx_unpacked");
				temporaryPptxPackage.Unpack(PptxUnpackedFolder, false);
			}
			// Only the unpacked folder is kept; the packed copy is deleted.
			FileSystem.Shared.TryDeleteFile(temporaryPptxPath);

			var presentationPath = PptxUnpackedFolder.AddFile("ppt/presentation.xml");

			{
				var presentation = GetDocumentElement(presentationPath);

				var sldIdList = XmlNodeWrapper.LookupChild(presentation, "p:sldIdLst");
				// Entries without a numeric id (int.MinValue is the sentinel), without an r:id, or
				// with a target that cannot be resolved are skipped. The id is the key that
				// GetImageData matches against CurrentSlide.SlideId.
				foreach(XmlNode sldId in sldIdList)
				{
					var key = XmlNodeWrapper.GetAttributeInt(sldId, "id", int.MinValue);
					if(key == int.MinValue)
					{
						continue;
					}
					var embedId = XmlNodeWrapper.GetAttributeString(sldId, "r:id");
					if(embedId == null)
					{
						continue;
					}

					var targetUrl = GetTargetUrl(presentationPath, embedId);
					if(targetUrl == null)
					{
						continue;
					}
					SlideDictionary[key] = GetDocumentElement(targetUrl);
				}

				// Each layout listed in a master's p:sldLayoutIdLst is mapped to that master,
				// which serves as the fallback image source for backgrounds.
				foreach(Url masterUrl in SlideMasters)
				{
					var master = GetDocumentElement(masterUrl);

					var lidList = XmlNodeWrapper.LookupChild(master, "p:sldLayoutIdLst");
					if(lidList == null)
					{
						continue;
					}
					foreach(XmlNode lid in lidList)
					{
						var embedId = XmlNodeWrapper.GetAttributeString(lid, "r:id");
						if(embedId == null)
						{
							continue;
						}

						var layoutUrl = GetTargetUrl(masterUrl, embedId);
						if(layoutUrl == null)
						{
							continue;
						}
						var layout = GetDocumentElement(layoutUrl);
						LayoutToMasterDictionary[layout] = master;
					}
				}
			}
		}

		/// <summary>
		/// The first layout whose p:cSld name equals the slide's MasterName is chosen. Its embedded
		/// image is used, or else the image of its master.
		/// </summary>
		protected override IUrl SaveCurrentSlideBackground(string targetNameWithoutExtension)
		{
			XmlNode layout = null;
			foreach(Url url in SlideLayouts)
			{
				var document = GetDocumentElement(url);

				var cSld = XmlNodeWrapper.LookupDescendantWithAttribute(document, "p:cSld", "name", CurrentSlide.MasterName);
				if(cSld != null)
				{
					layout = document;
					break;
				}
			}

			if(layout != null)
			{
				var sourceUrl = GetImageUrl(layout);
				if(sourceUrl == null && LayoutToMasterDictionary.ContainsKey(layout))
				{
					var master = LayoutToMasterDictionary[layout];
					sourceUrl = GetImageUrl(master);
				}

				if(sourceUrl != null)
				{
					var targetUrl = OutputFolder.AddFile(targetNameWithoutExtension, sourceUrl.Extension);
					// The file is never overwritten. If "bg" plus the extension already exists, i
					// is appended to the name and tried with 1, 2 and so on until a free name is
					// found. A failed copy stops the loop and falls back to the base class.
					for(int i = 1; i < int.MaxValue; ++i)
					{
						if(!targetUrl.DoesFileExist())
						{
							bool success = FileSystem.Shared.TryCopyFile(sourceUrl, targetUrl);
							if(success)
							{
								return targetUrl;
							}
							break;
						}
						targetUrl = OutputFolder.AddFile(targetNameWithoutExtension + Value.GetStringValue(i), sourceUrl.Extension);
					}
				}
			}

			return base.SaveCurrentSlideBackground(targetNameWithoutExtension);
		}

		// PowerPoint's native interface will only return a metafile.  We want a real bitmap.  Load the
		// new OpenXml file format and extract the actual image referred to directly and save that to disk,
		// returning those raw image bytes.
		protected override byte[] GetImageData(PptShape imageShape)
		{
			// Matches the shape by its name attribute on any element, which is the p:cNvPr
			// element; its grandparent is the shape element that holds the a:blip. When names
			// repeat, only the first match is used.
			int slideId = CurrentSlide.SlideId;

			if(SlideDictionary.ContainsKey(slideId))
			{
				var documentElement = SlideDictionary[slideId];
				var nvPr = XmlNodeWrapper.LookupDescendantWithAttribute(documentElement, null, "name", imageShape.Name);
				if(nvPr != null)
				{
					var node = nvPr.ParentNode.ParentNode;
					var sourceUrl = GetImageUrl(node);

					if(sourceUrl != null)
					{
						// The source image is re-encoded through a temporary PNG file, so the
						// returned bytes are PNG whatever the stored format was. The finally block
						// deletes that file even if loading or saving throws.
						IUrl temporaryTargetUrl = Url.GenerateTemporary("png");
						try
						{
							using(var image = System.Drawing.Image.FromFile(sourceUrl.ToFileSystemPath()))
							{
								image.Save(temporaryTargetUrl.ToFileSystemPath(), System.Drawing.Imaging.ImageFormat.Png);
							}
							return FileSystem.Shared.ReadBytesFromDisk(temporaryTargetUrl);
						}
						finally
						{
							if(temporaryTargetUrl != null && temporaryTargetUrl.DoesFileExist())
							{
								FileSystem.Shared.TryDeleteFile(temporaryTargetUrl);
							}
						}
					}
				}
			}
			return base.GetImageData(imageShape);
		}
	}
}
