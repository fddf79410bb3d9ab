using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// How the shape layers of a profile are brought into an image when the profile is applied.
	/// Layers that came from a profile carry a Profile attribute.
	/// </summary>
	public enum ProfileShapesApplicationMode
	{
		DoNotApply,
		AddOnTop,
		AddOnBottom,
		ReplaceOnTop,
		ReplaceOnBottom,
		/// <summary>Profile layers are replaced where they are; with none, the new ones go on top.</summary>
		PreserveLayerOrBestFit,
		/// <summary>Only profile layers already in the image are replaced, where they are.</summary>
		ReapplyProfileToExistingImage
	}

	public class ProfileApplicationSettings
	{
		public ProfileShapesApplicationMode ShapesMode { get; set; }
	}

	/// <summary>
	/// What an application of a profile changed, so that ProfileFile.UndoApplyTo can put it back.
	/// </summary>
	public class ProfileApplicationState
	{
		internal readonly List<KeyValuePair<XmlNode, KeyValuePair<string, string>>> mAttributes = new List<KeyValuePair<XmlNode, KeyValuePair<string, string>>>();
		internal readonly List<XmlNode> mAdded = new List<XmlNode>();
		// Removed nodes with their parent and the sibling they stood before.
		internal readonly List<XmlNode[]> mRemoved = new List<XmlNode[]>();
	}

	/// <summary>
	/// A capture profile (.capro): image settings (export format, effects, print medium) on its
	/// ImageOverlay element, output folder and file name, and shape layers that are added to every
	/// image the profile is applied to. Applying stamps the image with the profile's location and a
	/// hash of its content, so that a later edit of the profile shows.
	/// </summary>
	public class ProfileFile : IDisposable
	{
		// Attributes of an image that belong to the document, not to its look.
		static readonly string[] smDocumentAttributes = { "Profile", "ProfileHash", "ScreenRectangle", "CapturedWindow", "HasImage",
			"ignoredWords", "LinkedProject", "AbsoluteLinkedProject", "Format", "xml:lang" };

		XmlDocument mDocument;
		XmlNode mRoot;
		IUrl mSourceUrl;

		public ProfileFile()
		{
			mDocument = new XmlDocument();
			mDocument.InnerXml = "<fileProperties><ImageOverlay/></fileProperties>";
			mRoot = mDocument.DocumentElement.FirstChild;
		}

		public XmlNode Root { get { return mRoot; } }
		public IUrl SourceUrl { get { return mSourceUrl; } set { mSourceUrl = value; } }

		/// <summary>The folder new images are saved to; empty when the profile names none.</summary>
		public IUrl Folder { get { return new Url(mRoot.GetAttributeString("Folder", "")); } }
		public string FileName { get { return mRoot.GetAttributeString("FileName", null); } }
		public string ExportFormat { get { return mRoot.GetAttributeString("ExportFormat", null); } }

		public void Load(IUrl url)
		{
			mDocument = new XmlDocument();
			mDocument.Load(url.ToFileSystemPath());
			mRoot = mDocument.DocumentElement.LookupChild("ImageOverlay") ?? mDocument.DocumentElement;
			mSourceUrl = url;
		}

		public void Save()
		{
			Directory.CreateDirectory(mSourceUrl.ToFolder().ToFileSystemPath());
			mDocument.Save(mSourceUrl.ToFileSystemPath());
		}

		/// <summary>
		/// The profile's folder; a relative one, or none, is taken from the source image's folder.
		/// </summary>
		public IUrl GetOutputFolder(IUrl sourceFile)
		{
			string folder = mRoot.GetAttributeString("Folder", "");
			return new Url(sourceFile.ToFolder(), folder).AddFolder("");
		}

		/// <summary>A hash of the profile's content, as the ProfileHash attribute of an image keeps it.</summary>
		public string ComputeHash()
		{
			using (MD5 md5 = MD5.Create())
				return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(mRoot.OuterXml)));
		}

		/// <summary>
		/// A new profile holding the look of an image overlay: the settings of its OriginalImage (or
		/// of the overlay itself when it has none) and the layers that came from a profile.
		/// </summary>
		public static ProfileFile CreateFrom(XmlNode overlay)
		{
			ProfileFile profile = new ProfileFile();
			XmlNode settings = overlay.LookupChild("OriginalImage") ?? overlay;
			foreach (XmlAttribute a in settings.Attributes)
				if (Array.IndexOf(smDocumentAttributes, a.Name) < 0)
					profile.mRoot.SetAttribute(a.Name, a.Value);
			foreach (XmlNode n in settings.ChildNodes)
				if (n.Name == "Medium")
					profile.mRoot.AppendChild(profile.mDocument.ImportNode(n, true));
			foreach (XmlNode n in overlay.ChildNodes)
			{
				if (n.Name == "Shapes" && n.Attributes["Profile"] != null)
				{
					XmlNode layer = profile.mRoot.AppendChild(profile.mDocument.ImportNode(n, true));
					layer.Attributes.RemoveNamedItem("Profile");
				}
			}
			return profile;
		}

		public static IUrl GenerateUniqueUrl(IUrl folder, string fileName, string format, bool shortForm)
		{
			if (shortForm)
				return FileSystem.Shared.GenerateUniqueUrl(folder.AddFile(fileName, format));
			// The long form always numbers: "Capture001.png", "Capture002.png" ….
			for (int i = 1; ; i++)
			{
				IUrl u = folder.AddFile(fileName + i.ToString("000"), format);
				if (!u.DoesFileExist())
					return u;
			}
		}

		public void ApplyTo(XmlNode overlay)
		{
			ApplyTo(overlay, new ProfileApplicationSettings { ShapesMode = ProfileShapesApplicationMode.PreserveLayerOrBestFit }, null);
		}

		public void ApplyTo(XmlNode overlay, ProfileApplicationSettings settings)
		{
			ApplyTo(overlay, settings, null);
		}

		/// <summary>
		/// Copies the profile's image settings onto the overlay's OriginalImage, stamps the overlay
		/// with Profile and ProfileHash, and brings in the profile layers as the settings say. Every
		/// change is recorded in the state when one is given.
		/// </summary>
		public void ApplyTo(XmlNode overlay, ProfileApplicationSettings settings, ProfileApplicationState state)
		{
			if (state == null)
				state = new ProfileApplicationState();
			XmlDocument doc = overlay.OwnerDocument;
			string location = mSourceUrl != null ? mSourceUrl.ToString() : "";

			XmlNode image = overlay.LookupChild("OriginalImage");
			if (image == null)
			{
				image = doc.CreateElement("OriginalImage");
				Add(state, overlay, image, overlay.FirstChild);
			}
			foreach (XmlAttribute a in mRoot.Attributes)
				if (Array.IndexOf(smDocumentAttributes, a.Name) < 0 && a.Name != "Folder" && a.Name != "FileName")
					SetAttribute(state, image, a.Name, a.Value);
			foreach (XmlNode n in Children(image, "Medium"))
				Remove(state, n);
			foreach (XmlNode n in Children(mRoot, "Medium"))
				Add(state, image, doc.ImportNode(n, true), null);

			SetAttribute(state, overlay, "Profile", location);
			SetAttribute(state, overlay, "ProfileHash", ComputeHash());

			ProfileShapesApplicationMode mode = settings != null ? settings.ShapesMode : ProfileShapesApplicationMode.DoNotApply;
			if (mode == ProfileShapesApplicationMode.DoNotApply)
				return;

			List<XmlNode> old = new List<XmlNode>();
			foreach (XmlNode n in Children(overlay, "Shapes"))
				if (n.Attributes["Profile"] != null)
					old.Add(n);
			bool inPlace = mode == ProfileShapesApplicationMode.PreserveLayerOrBestFit || mode == ProfileShapesApplicationMode.ReapplyProfileToExistingImage;
			if (mode == ProfileShapesApplicationMode.ReapplyProfileToExistingImage && old.Count == 0)
				return;
			bool bottom = mode == ProfileShapesApplicationMode.AddOnBottom || mode == ProfileShapesApplicationMode.ReplaceOnBottom;

			// The new layers go where the first old profile layer stood, or on top (last), or on
			// the bottom (before the first layer).
			XmlNode before = null;
			if (inPlace && old.Count > 0)
				before = old[0];
			else if (bottom)
				before = FirstChild(overlay, "Shapes");
			foreach (XmlNode n in Children(mRoot, "Shapes"))
			{
				XmlNode layer = doc.ImportNode(n, true);
				((XmlElement)layer).SetAttribute("Profile", location);
				Add(state, overlay, layer, before);
			}
			if (mode != ProfileShapesApplicationMode.AddOnTop && mode != ProfileShapesApplicationMode.AddOnBottom)
				foreach (XmlNode n in old)
					Remove(state, n);
		}

		/// <summary>Puts back what ApplyTo recorded in the state, last change first.</summary>
		public static void UndoApplyTo(XmlNode overlay, ProfileApplicationState state)
		{
			if (state == null)
				return;
			for (int i = state.mAdded.Count - 1; i >= 0; i--)
			{
				XmlNode n = state.mAdded[i];
				if (n.ParentNode != null)
					n.ParentNode.RemoveChild(n);
			}
			for (int i = state.mRemoved.Count - 1; i >= 0; i--)
			{
				XmlNode[] r = state.mRemoved[i];
				r[1].InsertBefore(r[0], r[2] != null && r[2].ParentNode == r[1] ? r[2] : null);
			}
			for (int i = state.mAttributes.Count - 1; i >= 0; i--)
			{
				var a = state.mAttributes[i];
				if (a.Value.Value == null)
					((XmlElement)a.Key).RemoveAttribute(a.Value.Key);
				else
					((XmlElement)a.Key).SetAttribute(a.Value.Key, a.Value.Value);
			}
			state.mAdded.Clear();
			state.mRemoved.Clear();
			state.mAttributes.Clear();
		}

		public void Dispose()
		{
			mDocument = null;
			mRoot = null;
		}

		static List<XmlNode> Children(XmlNode node, string name)
		{
			List<XmlNode> list = new List<XmlNode>();
			foreach (XmlNode n in node.ChildNodes)
				if (n.Name == name)
					list.Add(n);
			return list;
		}

		static XmlNode FirstChild(XmlNode node, string name)
		{
			List<XmlNode> list = Children(node, name);
			return list.Count > 0 ? list[0] : null;
		}

		static void SetAttribute(ProfileApplicationState state, XmlNode node, string name, string value)
		{
			XmlAttribute old = node.Attributes[name];
			state.mAttributes.Add(new KeyValuePair<XmlNode, KeyValuePair<string, string>>(node, new KeyValuePair<string, string>(name, old != null ? old.Value : null)));
			((XmlElement)node).SetAttribute(name, value);
		}

		static void Add(ProfileApplicationState state, XmlNode parent, XmlNode node, XmlNode before)
		{
			parent.InsertBefore(node, before);
			state.mAdded.Add(node);
		}

		static void Remove(ProfileApplicationState state, XmlNode node)
		{
			state.mRemoved.Add(new XmlNode[] { node, node.ParentNode, node.NextSibling });
			node.ParentNode.RemoveChild(node);
		}
	}
}
