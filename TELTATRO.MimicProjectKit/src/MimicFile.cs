/*
 * Holds the XML document behind a mimic file and reads and writes its settings as properties
 * addressed by a PropertyPath. Load and LoadXml both end in LoadDocument, which stores the
 * document, calls the Clear hook and then the Cache hook; saving calls the Uncache hook before
 * serializing. TryGetProperty and SetProperty share one rule for paths: the first segment picks
 * the kind, the last segment names the attribute, and the segments between them name child
 * elements under Root. Names in ChildNodeAttributeList are kept as whole child elements instead of
 * attributes. Missing values fall back through GetDefaultValue, and
 * LookupInheritableAttributeString falls back further to the owning project.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicProjectKit {
public class MimicFile : Controller, IDisposable, IPropertyHolder {

	#region Constructors
	
	/// <summary>
	/// The project is used as the next step for inheritable attribute lookups, and Dispose releases
	/// it.
	/// </summary>
	public MimicFile(MimicProject project) {
		mProject = project;
	}
	
	#endregion
	#region Methods
	
	/// <summary>
	/// Subclass hook that builds state from the XML. It runs after LoadDocument, ReloadDocument and
	/// ReplaceRootContent.
	/// </summary>
	protected virtual void Cache() {
	}
	
	public void Load(IUrl url) {
		var doc = new XmlDocument();
		XmlDocumentWrapper.Load(doc, url);
		LoadDocument(doc);
		// Set only after LoadDocument returns, so a load that throws leaves the previous URL in
		// place. It also overrides any URL that LoadDocument took from the document's BaseURI.
		mSourceUrl = url;
	}
	
	public void ReloadDocument() {
		// Reads the remembered URL into the existing document object and reruns Cache. Unlike
		// LoadDocument it does not call Clear, so it needs an earlier successful load.
		XmlDocumentWrapper.Load(mDocument, mSourceUrl);
		Cache();
	}
		
	public void LoadDocument(XmlDocument doc) {
		
		// A document read from a file carries its BaseURI. That value becomes the source only when
		// none is set yet, so an explicit SourceUrl takes precedence.
		if (!string.IsNullOrEmpty(doc.BaseURI) && SourceUrl == null) {
			mSourceUrl = new Url(doc.BaseURI);
		}
		
		mDocument = doc;
		// Clear runs before Cache so that subclasses drop state built from the previous document
		// before they rebuild it.
		Clear();
		Cache();
	}	
	
	public void LoadXml(string xml)	{
		XmlDocument xmlDoc = new XmlDocument();
		// Starts from a shallow copy of the current root element, with its name and attributes but
		// no children, so a null xml yields an empty document with the same root. This needs a
		// current Root.
		xmlDoc.InnerXml = Root.CloneNode(false).OuterXml;
		
		if (xml != null) {									// may be null when an empty document is wanted
			// Non-null xml replaces that content entirely, so it must supply its own root element.
			xmlDoc.InnerXml = xml;
		}
		
		LoadDocument(xmlDoc);
	}

	public void ReplaceRootContent(string xml) {
		Clear();
		
		// The first node returned by ReplaceWith becomes a Root override, which Root returns ahead
		// of the document element.
		this.Root = XmlNodeWrapper.ReplaceWith(this.Root, xml)[0];
		Cache();
	}
	
	public virtual void Save() {
		// Writes back to the URL the file was loaded from. The change count is reset only after
		// the write returns.
		using (MemoryStream s = SaveToMemory(mSourceUrl)) {
			FileSystem.Shared.WriteToDisk(s, mSourceUrl);
		}
		mChangeCount = 0;
	}
	
	public MemoryStream SaveToMemory(IUrl url) {
		// Uncache lets subclasses push cached state back into the XML before it is serialized.
		Uncache();
		return XmlDocumentWrapper.SaveToMemory(mDocument);
	}
	
	public bool TryLoad(IUrl url) {
		// Cleared first so a caller sees only an exception from this attempt.
		ExecContext.LastException = null;
		try {
			Load(url);
			return true;
		} catch (Exception ex) {
			ExecContext.LastException = ex;
		}
		return false;		
	}
	
	protected virtual void Uncache() {
	}

	public StringList GetConditions() {
		// The path has no middle segments, so Conditions is read from the root element. It holds a
		// comma-separated list; for example "A,B" gives a list of A and B.
		string conditions =  TryGetProperty(new PropertyPath("prop", "Conditions"), null) as string;
		if (!string.IsNullOrEmpty(conditions)) {
			return new StringList(conditions, ',');
		}
		
		return new StringList();
	}
	public string GetConditionsUIString(StringList definedConditions) {
		// Only conditions that are also defined are shown. For example, a file with A,B and
		// defined conditions B,C gives "Conditions: B". When nothing remains the result is null.
		StringList conditionsToShow = GetConditions().Intersect(definedConditions);

		if (conditionsToShow.Count > 0) {
			return "Conditions: " + conditionsToShow.Save(", ");
		}
		
		return null;
	}
	
	/// <summary>
	///	Returns the string value of the current MimicFile's LinkedProject 
	/// attribute or null.
	/// </summary>
	public string GetLinkedProject() {
		// When this file lacks the attribute, the inheritable lookup takes it from the project.
		return LookupInheritableAttributeString("LinkedProject", null);
	}
	
	/// <summary>
	///	Loads/(re-loads) any ConditionTagSetFiles (*.flcts) present in the 
	/// specified LinkedProject's Project/ConditionTagSets folder, if any.
	/// </summary>
	public void LoadLinkedProjectConditionTagSetFiles() {
		// Cleared first so that a reload, an unlinked project or a missing project leaves no stale
		// entries.
		mLinkedProjectConditionTagSetFiles.Clear();

		string linkedProjectFileName = GetLinkedProject();

		if (!string.IsNullOrEmpty(linkedProjectFileName)) {
			// The linked project name is resolved relative to this file's folder, so SourceUrl
			// must be set.
			IUrl linkedProjUrl = new Url(this.SourceUrl.ToFolder(), linkedProjectFileName);

			if (!linkedProjUrl.DoesFileExist()) {
				string errMsg = string.Format("Missing linked project: {0}", linkedProjectFileName);
				// A missing linked project is logged and leaves the list empty instead of
				// throwing.
				ExecContext.LogException(errMsg);
				return;
			}

			IUrl conditionTagSetsFolderUrl = linkedProjUrl.
				ToFolder().AddFolder("Project").AddFolder("ConditionTagSets");

			// Collect/load any ConditionTagSet files (*.flcts, *.blcts) present in the linked project
			UrlList conditionTagSetFileUrls = FileSystem.Shared.CollectFiles(
				conditionTagSetsFolderUrl, "*.flcts;*.blcts", FileTreeOperation.All);

			foreach (Url ctsUrl in conditionTagSetFileUrls) {
				ConditionTagSetFile ctsFile = new ConditionTagSetFile();
				 
				// A file that fails to load is logged with its exception text and skipped, and the
				// remaining files still load.
				if(!ctsFile.TryLoad(ctsUrl)) {
					string errMsg = string.Format("Failed to load linked condition tag set file: {0} [{1}]",
						ctsUrl, ctsFile.LastExceptionString);
					ExecContext.LogException(errMsg);
					continue;
				}

				// After being added, each file is named by its path relative to the
				// ConditionTagSets folder, not by its full URL.
				this.LinkedProjectConditionTagSetFiles.Add(ctsFile);

				// set relative name
				ctsFile.Name = ctsUrl.ToRelativeFileName(conditionTagSetsFolderUrl);
			}
		}
	}

	/// <summary>
	/// Resolves src against the folder that holds this file.
	/// </summary>
	protected IUrl ResolveUrl(string src) {
		return new Url(
			BaseUrl,
			src);
	}

	#endregion
	#region Properties
	
	public IUrl BaseUrl {
		get {
			if (SourceUrl == null) {
				return null;
			}
			return this.SourceUrl.ToFolder();
		}
	}
	
	public XmlDocument Document {
		get { return mDocument; }
		internal set { mDocument = value; }
	}
	
	public MimicProject Project {
		get { return mProject;	}
	}
	
	public XmlNode Root {
		get {
			// A Root set by ReplaceRootContent or by this setter wins over the document element.
			// The result is null when nothing is loaded.
			if (mRoot != null) {
				return mRoot;
			}
			if (mDocument == null) { 
				return null;
			}
			return mDocument.DocumentElement;
		}
		
		set { mRoot = value; }
	}
	
	public IUrl SourceUrl {
		get { return mSourceUrl; }
		set { mSourceUrl = value; }
	}
	
	/// <summary>
	/// Incremented by each supported SetProperty call and reset to zero by Save.
	/// </summary>
	public int ChangeCount {
		get { return mChangeCount; }
		set { mChangeCount = value; }
	}

	public virtual int ImageQuality {
		get {
			// A missing or empty attribute falls back to the default "80", which parses to 80.
			// int.Parse throws if the stored text is not an integer.
			string rs = LookupAttributeString("ImageQuality", null);
			if (string.IsNullOrEmpty(rs)) {
				rs = GetDefaultAttributeValue("ImageQuality", null) as string;
			}
			return int.Parse(rs);
		}
	}

	public virtual string ConditionTagExpression {
		get {
			return this.LookupAttributeString("ConditionTagExpression", null);
		}
	}	

	/// <summary>
	/// 	The condition tag set files loaded from the project linked to this one
	/// 	by LoadLinkedProjectConditionTagSetFiles().
	/// </summary>
	public List<ConditionTagSetFile> LinkedProjectConditionTagSetFiles {
		get {return this.mLinkedProjectConditionTagSetFiles;}
	}
	private List<ConditionTagSetFile> mLinkedProjectConditionTagSetFiles = new List<ConditionTagSetFile>();
	#endregion Properties
	#region Field
	
	protected MimicProject mProject;
	
	XmlDocument mDocument;
	XmlNode mRoot;
	IUrl mSourceUrl;
	int mChangeCount;
	bool mDisposed;

	/// <summary>
	/// Built lazily on first use of ChildNodeAttributeList and shared by all instances.
	/// </summary>
	static IList<string> smChildNodeAttributeList;
	#endregion
	#region IDisposable Members

	public bool IsDisposed {
		get { return mDisposed; }
	}

	/// <summary>
	/// Subclass hook that runs before Cache in LoadDocument, at the start of ReplaceRootContent,
	/// and in Dispose.
	/// </summary>
	protected virtual void Clear() {
	}

	/// <summary>
	/// Dispose(bool disposing) executes in two distinct scenarios.
	/// If disposing equals true, the method has been called directly
	/// or indirectly by a user's code. Managed and unmanaged resources
	/// can be disposed.
	/// If disposing equals false, the method has been called by the
	/// runtime from inside the finalizer and you should not reference
	/// other objects. Only unmanaged resources can be disposed.
	/// </summary>
	private void Dispose(bool disposing) {
		// Check to see if Dispose has already been called.
		if(mDisposed)
			return;

		// Mark as disposed
		mDisposed = true;

		// If disposing equals true, dispose all managed
		// and unmanaged resources.
		if(disposing) {
			Clear();
			mProject = null;
			mDocument = null;
		}
	}

	/// <summary>
	/// Call this to dispose
	/// </summary>
	public void Dispose() {		
		// Call Dispose with true.
		Dispose(true);
		// Take yourself off the Finalization queue
		// to prevent finalization code for this object
		// from executing a second time.
		GC.SuppressFinalize(this);
	}
	#endregion
	#region IPropertyHolder Members

	/// <summary>
	/// These property names are stored as whole child elements whose outer XML is the value, not as
	/// attributes on a node.
	/// </summary>
	public static IList<string> ChildNodeAttributeList {
		get {
			if (smChildNodeAttributeList == null) {
				StringList sl = new StringList(5);
				sl.Add("MasterFrames");
				sl.Add("Skin");
				sl.Add("Variables");
				sl.Add("TargetSet");
				sl.Add("ConditionTagSet");
				smChildNodeAttributeList = sl;
			}

			return smChildNodeAttributeList;
		}
	}
	
	public virtual object GetDefaultAttributeValue(string attribute, object defValue) {
		// A NoDefaultValue marker suppresses every built-in default and yields null.
		if (NoDefaultValue.IsNoDefaultValue(defValue)) {
			return null;
		}

		if (attribute == "FlashVideoFrameRate") {
			return "0";
		}

		if (attribute == "SingleFileOutput") {
			return "true";
		}

		if (attribute == "CompressMovies") {
			return "true";
		}

		if (attribute == "ImageCompressionFactor") {
			return "16";
		}

		if (attribute == "ImageQuality") {
			return "80";
		}
		
		if (attribute == "OutputType") {
			return "mcmovie";
		}

		if (attribute == "InsertMOTW") {
			return "false";
		}

		if (attribute == "HomePageURL") {
			return "http://www.madcapsoftware.com";
		}

		// Because ConditionTagSet is a child-element property, its default is an XML fragment
		// holding two condition tags.
		if (attribute == "ConditionTagSet") {
		  return "<ConditionTag Name=\"Advanced\" BackgroundColor=\"#0000ff\" />" +
			  "<ConditionTag Name=\"Beginner\" BackgroundColor=\"#ff0000\" />";
		}

		// Any attribute not listed above gets the caller's defValue.
		return defValue;
	}
	
	public virtual object GetDefaultValue(PropertyPath path, object defValue) {
		string type = path.TryGetAt(0);

		// Only attribute, nattribute and iattribute paths receive built-in defaults. Every other
		// kind returns defValue unchanged.
		if (type == "attribute" || type == "nattribute" || type == "iattribute") {
			string property = path.Last;
				
			return GetDefaultAttributeValue(property, defValue);
		} else if (type == "ndattribute") {
			return defValue;
		}
		
		return defValue;
	}

	public virtual bool LookupAttributeBool(string prop) {
		// A missing value becomes false.
		return Value.GetBooleanValue(LookupAttributeString(prop, null), false);
	}

	public virtual string LookupAttributeString(string prop, string def) {
		PropertyPath path = new PropertyPath("attribute", prop);

		return Value.GetStringValue(
			TryGetProperty(path, null), 
			def);
	}

	public virtual void SetProperty(PropertyPath path, object value) {
		XmlNode root = this.Root;
		
		string type = path.TryGetAt(0);
				
		// Every supported kind is written the same way, except pattribute, which sets the
		// attribute on the parent of the named node.
		if (type == "prop" || type == "attribute" || type == "ndattribute" || type == "iattribute" || type == "nattribute" || type == "pattribute") {
			string property = path.Last;

			if (ChildNodeAttributeList.Contains(property)) {
				// A child-element property is written by replacing the whole child, created first
				// if absent, with the value, which must be an XML string.
				XmlNode node = XmlNodeWrapper.AquireChild(this.Root, property);
				XmlNodeWrapper.ReplaceWith(node, (string) value);
			} else {
				// The segments between the first and the last name the element path, which is
				// created under root if needed. For example, ("attribute","X") sets X on the root
				// itself.
				PropertyPath nameSubpath = path.Subpath(1, path.Count - 2);
				XmlNode node = XmlNodeWrapper.CreateSimplePath(root, nameSubpath);
				if (type == "pattribute") {
					XmlNodeWrapper.SetAttribute(node.ParentNode, property, value);
				} else {
					XmlNodeWrapper.SetAttribute(node, property, value);
				}
			}
			// Counted for every supported write, even when the value is unchanged.
			ChangeCount++;
		} else {
			throw new ArgumentException("SetProperty:Unsupported property path type " + path);
		}
	}
	
	public virtual object TryGetProperty(PropertyPath path, object defValue) {
		// With no document and no root override, every lookup returns defValue.
		if (Root == null) {
			return defValue;
		}

		XmlNode root = this.Root;

		string type = path.TryGetAt(0);

		if (type == "prop" || type == "attribute" || type == "ndattribute" || type == "nattribute" || type == "iattribute" || type == "pattribute") {
			string property = path.Last;
			
			if (ChildNodeAttributeList.Contains(property)) {
				// A child-element property is returned as the child's outer XML, or as the default
				// when the child is absent.
				XmlNode node = XmlNodeWrapper.LookupChild(this.Root, property);
				if (node == null) {
					return GetDefaultValue(path, defValue);
				}
				return node.OuterXml;
			}

			PropertyPath subPath = path.Subpath(1, path.Count - 2);
			XmlNode sourceNode = XmlNodeWrapper.LookupSimplePath(root, subPath);

			if (sourceNode == null) {
				return GetDefaultValue(path, defValue);
			}
			
			if (type == "iattribute") {
				// iattribute reads through GetInheritedAttributeString with defValue and skips
				// GetDefaultValue. defValue must be a string or null because of the cast.
				return XmlNodeWrapper.GetInheritedAttributeString(sourceNode, property, (string) defValue); 
			} else if (type == "pattribute") {
				// pattribute reads the attribute from the parent of the named node.
				sourceNode = sourceNode.ParentNode;
				if (sourceNode == null) {
					return GetDefaultValue(path, defValue);
				}
			}
			
			object attrValue = XmlNodeWrapper.GetAttributeString(sourceNode, property, null);
			// An absent attribute falls back to the defaults.
			if (attrValue == null) {
				return GetDefaultValue(path, defValue);
			}
			
			return attrValue;
		}

		throw new ArgumentException("TryGetProperty: Unsupported property path type " + path);
	}

	public virtual string LookupInheritableAttributeString(string prop, string def) {
		string rs = LookupAttributeString(prop, null);
		if (rs != null) {
			return rs;
		}
		// The project ends the chain. For any other file, the project's own lookup, which stops at
		// the project itself, supplies the value.
		if (this == mProject) {
			return def;
		}
		return mProject.LookupInheritableAttributeString(prop, def);
	}
	#endregion
}

}
