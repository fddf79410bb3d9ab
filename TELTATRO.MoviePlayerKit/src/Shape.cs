using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MoviePlayerKit
{
	public enum ShapeState { Normal, NewWarning, Warning, Error }

	/// <summary>
	/// A live wrapper over a &lt;Shape Type="…"&gt; element. The XML is the truth: Reinit reads it
	/// into the style, the path and the knobbies; property writes go back into the XML.
	/// </summary>
	public partial class Shape : IPropertyHolder, IDisposable
	{
		protected XmlNode mSource;
		protected ShapeCollection mShapes;
		protected Style mStyle;
		protected GraphicsPath mPath;
		protected List<Knobbie> mKnobbies = new List<Knobbie>();
		protected List<Knobbie> mInsertKnobbies = new List<Knobbie>();
		protected BezierCurve mTrajectory;
		bool mDisposed;
		bool mInited;
		int mSelectedKnobbie = -1;
		string mErrorText;
		object mSpellErrors;

		public Shape(XmlNode src)
		{
			mSource = src;
		}

		#region Factory

		static readonly string[] sTypes = {
			"Rectangle", "Oval", "SemiOval", "Pie", "Bubble", "Annotation", "Cloud", "Loop", "Quadrilateral", "ArrowBox",
			"Xagon", "Triangle", "Star", "Polygon", "Polyline", "Arrow", "SplitArrow", "Button", "InputBox", "TypingBox",
			"RolloverCaption", "InputHintCaption", "InputSuccessCaption", "InputFailureCaption", "Cursor", "Animation",
			"Group", "Image", "FlowChart" };

		/// <summary>Builds the shape kind named by @Type, without Init.</summary>
		public static Shape AllocShape(XmlNode src)
		{
			switch (GetAttr(src, "Type", "Rectangle"))
			{
				case "Oval": return new OvalShape(src);
				case "SemiOval": return new SemiOvalShape(src);
				case "Pie": return new PieShape(src);
				case "Bubble": return new BubbleShape(src);
				case "Annotation": return new AnnotationShape(src);
				case "Cloud": return new CloudShape(src);
				case "Loop": return new LoopShape(src);
				case "Quadrilateral": return new QuadrilateralShape(src);
				case "ArrowBox": return new ArrowBoxShape(src);
				case "Xagon": return new XagonShape(src);
				case "Triangle": return new TriangleShape(src);
				case "Star": return new StarShape(src);
				case "Polygon": return new PolygonShape(src);
				case "Polyline": return new PolylinePolygonShape(src);
				case "Arrow": return new ArrowShape(src);
				case "SplitArrow": return new SplitArrowShape(src);
				case "Button": return new ButtonShape(src);
				case "InputBox": return new InputBoxShape(src);
				case "TypingBox": return new TypingBoxShape(src);
				case "RolloverCaption": return new RolloverCaptionBubbleShape(src);
				case "InputHintCaption": return new InputHintCaptionBubbleShape(src);
				case "InputSuccessCaption": return new InputSuccessCaptionBubbleShape(src);
				case "InputFailureCaption": return new InputFailureCaptionBubbleShape(src);
				case "Cursor": return new CursorOvalShape(src);
				case "Animation": return new AnimationShape(src);
				case "Group": return new GroupShape(src);
				case "Image": return new ImageShape(src);
				case "FlowChart": return new FlowChartShape(src);
				default: return new RectangleShape(src);
			}
		}

		public static Shape CreateShape(XmlNode src)
		{
			Shape shape = AllocShape(src);
			shape.Init();
			return shape;
		}

		/// <summary>A shape from its XML text, in a document of its own.</summary>
		public static Shape CreateShape(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes>" + xml + "</Shapes>");
			return CreateShape(doc.DocumentElement.FirstChild);
		}

		/// <summary>A new shape of the given type in a document of its own, with the kind's defaults.</summary>
		public static Shape CreateDefaultShape(string type)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<Shapes><Shape Type=\"" + type + "\"/></Shapes>");
			Shape shape = AllocShape(doc.DocumentElement.FirstChild);
			shape.SetInitialProperties();
			shape.Init();
			return shape;
		}

		public static StringList CollectShapeTypes(string category)
		{
			StringList list = new StringList();
			foreach (string t in sTypes)
			{
				if (string.IsNullOrEmpty(category) || GetCategory(t) == category)
					list.Add(t);
			}
			return list;
		}

		public static StringList CollectShapeCategories()
		{
			StringList list = new StringList();
			foreach (string t in sTypes)
			{
				string c = GetCategory(t);
				if (!list.Contains(c))
					list.Add(c);
			}
			return list;
		}

		static string GetCategory(string type)
		{
			switch (type)
			{
				case "Bubble": case "Annotation": case "Cloud": case "RolloverCaption":
				case "InputHintCaption": case "InputSuccessCaption": case "InputFailureCaption": return "Callouts";
				case "Polyline": case "Arrow": case "SplitArrow": return "Lines";
				case "Button": case "InputBox": case "TypingBox": case "Cursor": case "Animation": return "Actions";
				case "Group": case "Image": return "Other";
				default: return "Basic";
			}
		}

		/// <summary>Shifts X/Y (or Coordinates) and a callout's tip of a node from one origin to another, as for group children.</summary>
		public static void RelativizePosition(XmlNode node, Point from, Point to)
		{
			int dx = from.X - to.X, dy = from.Y - to.Y;
			string coords = GetAttr(node, "Coordinates", null);
			if (coords != null)
			{
				float[] c = ParseFloats(coords);
				for (int i = 0; i + 1 < c.Length; i += 2)
				{
					c[i] += dx;
					c[i + 1] += dy;
				}
				SetAttr(node, "Coordinates", FormatFloats(c));
			}
			if (GetAttr(node, "X", null) != null || coords == null)
			{
				SetAttr(node, "X", Fmt(GetFloat(node, "X", 0) + dx));
				SetAttr(node, "Y", Fmt(GetFloat(node, "Y", 0) + dy));
			}
			if (GetAttr(node, "TipX", null) != null)
			{
				SetAttr(node, "TipX", Fmt(GetFloat(node, "TipX", 0) + dx));
				SetAttr(node, "TipY", Fmt(GetFloat(node, "TipY", 0) + dy));
			}
		}

		/// <summary>The attribute names set on a shape node (Type excluded): the shape's look.</summary>
		public static IEnumerable<string> GetProperties(XmlNode node)
		{
			List<string> list = new List<string>();
			foreach (XmlAttribute a in node.Attributes)
			{
				if (a.Name != "Type" && !sGeometry.Contains(a.Name))
					list.Add(a.Name);
			}
			return list;
		}

		static readonly List<string> sGeometry = new List<string> { "X", "Y", "Width", "Height", "Coordinates", "TipX", "TipY", "Name", "Id" };

		/// <summary>The registry section that keeps the default look of this node's kind.</summary>
		public static Registry GetDefaultsRegistry(XmlNode node)
		{
			return Registry.Shared.GetSubRegistry("Default/" + GetAttr(node, "Type", "Rectangle"));
		}

		#endregion

		#region XML access

		internal static string GetAttr(XmlNode node, string name, string def)
		{
			XmlAttribute a = node == null || node.Attributes == null ? null : node.Attributes[name];
			return a == null ? def : a.Value;
		}

		internal static void SetAttr(XmlNode node, string name, string value)
		{
			XmlElement el = node as XmlElement;
			if (el == null)
				return;
			if (value == null)
				el.RemoveAttribute(name);
			else
				el.SetAttribute(name, value);
		}

		internal static float GetFloat(XmlNode node, string name, float def)
		{
			float f;
			string s = GetAttr(node, name, null);
			return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : def;
		}

		internal static string Fmt(double v)
		{
			return v.ToString(CultureInfo.InvariantCulture);
		}

		internal static float[] ParseFloats(string s)
		{
			if (string.IsNullOrEmpty(s))
				return new float[0];
			string[] parts = s.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
			float[] r = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out r[i]);
			return r;
		}

		internal static string FormatFloats(IEnumerable<float> values)
		{
			List<string> s = new List<string>();
			foreach (float f in values)
				s.Add(Fmt(f));
			return string.Join(",", s.ToArray());
		}

		public XmlNode XmlSource
		{
			get { return mSource; }
			set { mSource = value; }
		}

		public string GetSourceAttributeString(string name, string def)
		{
			return GetAttr(mSource, name, def);
		}

		public bool GetSourceAttributeBool(string name, bool def)
		{
			return Value.GetBooleanValue(GetAttr(mSource, name, null), def);
		}

		public int GetSourceAttributeInt(string name, int def)
		{
			return (int)Math.Round(GetFloat(mSource, name, def));
		}

		public double GetSourceAttributeDouble(string name, double def)
		{
			double d;
			string s = GetAttr(mSource, name, null);
			return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : def;
		}

		public void SetSourceAttribute(string name, object value)
		{
			SetAttr(mSource, name, value == null ? null : Value.GetStringValue(value));
		}

		public string LookupAttributeString(string name, string def = null)
		{
			return GetAttr(mSource, name, def);
		}

		public object LookupAttribute(string name)
		{
			return TryGetProperty(new PropertyPath("attribute", name), null);
		}

		public int LookupAttributeInt(string name, int def)
		{
			return GetSourceAttributeInt(name, def);
		}

		/// <summary>An attribute of the &lt;Medium Name="…"&gt; child, which overrides the shape for that output medium.</summary>
		public bool LookupMediumAttributeBool(string medium, string name, bool def)
		{
			return Value.GetBooleanValue(GetAttr(GetMediumNode(medium, false), name, null), def);
		}

		internal XmlNode GetMediumNode(string medium, bool create)
		{
			if (mSource == null)
				return null;
			foreach (XmlNode n in mSource.ChildNodes)
			{
				if (n.Name == "Medium" && GetAttr(n, "Name", null) == medium)
					return n;
			}
			if (!create)
				return null;
			XmlElement el = mSource.OwnerDocument.CreateElement("Medium");
			el.SetAttribute("Name", medium);
			mSource.AppendChild(el);
			return el;
		}

		/// <summary>A style attribute: the shape's own, else the collection's defaults.</summary>
		public string GetStyleProperty(string name, string def)
		{
			return GetAttr(mSource, name, null) ?? def;
		}

		public bool GetStylePropertyBool(string name, bool def)
		{
			return Value.GetBooleanValue(GetStyleProperty(name, null), def);
		}

		/// <summary>A style attribute looked up on the shape and then on its ancestors (layer, frame).</summary>
		public bool GetInheritedStylePropertyBool(string name, bool def)
		{
			for (XmlNode n = mSource; n != null && n.NodeType == XmlNodeType.Element; n = n.ParentNode)
			{
				string s = GetAttr(n, name, null);
				if (s != null)
					return Value.GetBooleanValue(s, def);
			}
			return def;
		}

		#endregion

		#region Init

		public virtual void Init()
		{
			Init1();
		}

		public virtual void Init1()
		{
			mInited = true;
			mStyle = CreateStyle();
			mPath = null;
			mTrajectory = null;
			OnInit();
			CreateKnobbies();
		}

		public virtual void Reinit()
		{
			if (mDisposed || mSource == null)
				return;
			Init1();
		}

		/// <summary>Kind-specific reading of the XML, after the style.</summary>
		protected virtual void OnInit()
		{
		}

		protected virtual Style CreateStyle()
		{
			return new Style(this);
		}

		/// <summary>Sets the kind's defaults on a new node (SetDefaults of the kind).</summary>
		public virtual void SetInitialProperties()
		{
			RectangleShape.SetDefaults(mSource);
		}

		public bool Inherits { get; set; }
		public bool Disposed { get { return mDisposed; } }

		public virtual void Dispose()
		{
			if (mPath != null)
				mPath.Dispose();
			mPath = null;
			mDisposed = true;
		}

		#endregion

		#region Collection and tree

		public ShapeCollection Shapes
		{
			get
			{
				if (mShapes == null)
				{
					mShapes = new ShapeCollection(null);
					mShapes.AddOwned(this);
				}
				return mShapes;
			}
			set { mShapes = value; }
		}

		internal ShapeCollection Owner { get { return mShapes; } set { mShapes = value; } }

		public Control View { get { return mShapes == null ? null : mShapes.View; } }

		public int ChildIndex
		{
			get { return mShapes == null ? -1 : mShapes.IndexOf(this); }
		}

		public Shape NextNode
		{
			get
			{
				int i = ChildIndex;
				return i < 0 || i + 1 >= mShapes.Count ? null : mShapes[i + 1];
			}
		}

		public Shape PrevNode
		{
			get
			{
				int i = ChildIndex;
				return i <= 0 ? null : mShapes[i - 1];
			}
		}

		/// <summary>Takes the shape out of its collection; its node stays where it is.</summary>
		public void Remove()
		{
			if (mShapes != null)
				mShapes.Remove(this);
		}

		public virtual void Invalidate()
		{
			Control view = View;
			if (view != null)
				view.Invalidate();
		}

		public Rectangle GetInvalidateRect()
		{
			Rectangle r = GetDisplayRect();
			r.Inflate(Knobbie.Size, Knobbie.Size);
			return r;
		}

		public void InvalidateForDrop()
		{
			Invalidate();
		}

		#endregion

		#region Names and state

		public virtual string PrettyName
		{
			get { return GetAttr(mSource, "Type", "Rectangle"); }
		}

		/// <summary>The shape's Name attribute, given a unique one (type + number) first if it has none.</summary>
		public string AquireName()
		{
			string name = GetAttr(mSource, "Name", null);
			if (!string.IsNullOrEmpty(name))
				return name;
			string type = GetAttr(mSource, "Type", "Shape");
			XmlNode parent = mSource.ParentNode;
			for (int i = 1; ; i++)
			{
				name = type + i;
				if (parent == null || parent.SelectSingleNode("*[@Name='" + name + "']") == null)
					break;
			}
			SetAttr(mSource, "Name", name);
			return name;
		}

		public ShapeState ShapeState { get; set; }

		public string ErrorText
		{
			get { return mErrorText; }
			set { mErrorText = value; }
		}

		public void AddErrorText(string text)
		{
			mErrorText = string.IsNullOrEmpty(mErrorText) ? text : mErrorText + "\n" + text;
		}

		/// <summary>The spell errors found in the text (a SpellErrorList, kept by the capture editor).</summary>
		public object SpellErrors
		{
			get { return mSpellErrors; }
			set { mSpellErrors = value; }
		}

		public bool SpellChecked { get; set; }

		public bool Hidden
		{
			get { return GetSourceAttributeBool("Hidden", false); }
			set { SetAttr(mSource, "Hidden", value ? "True" : null); }
		}

		public bool HiddenByDefault { get { return GetSourceAttributeBool("Hidden", false); } }
		public bool HiddenInEditor { get { return GetSourceAttributeBool("HiddenInEditor", false); } }
		public bool LockedInEditor { get { return GetSourceAttributeBool("LockedInEditor", false); } }

		/// <summary>True when the collection's condition applier excludes the shape.</summary>
		public bool ConditionallyHidden
		{
			get
			{
				if (mShapes == null || mShapes.ConditionApplyer == null)
					return false;
				return mShapes.ConditionApplyer.Exclude(mSource);
			}
		}

		public StringList GetConditions()
		{
			StringList list = new StringList();
			foreach (string s in (GetAttr(mSource, "ConditionTagExpression", "") ?? "").Split(new[] { ',', ';', ' ', '(', ')', '!', '&', '|' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (s != "and" && s != "or" && s != "not" && !list.Contains(s))
					list.Add(s);
			}
			return list;
		}

		/// <summary>The profile the shape came from; an empty Url when none (017 shows its name).</summary>
		public IUrl Profile
		{
			get
			{
				return new Url(GetAttr(mSource, "Profile", null) ?? "");
			}
		}

		public IUrl Url
		{
			get
			{
				string p = GetAttr(mSource, "Source", null);
				return string.IsNullOrEmpty(p) ? null : new Url(p);
			}
		}

		public virtual bool IsSelectable { get { return !LockedInEditor && !HiddenInEditor; } }
		public virtual bool SupportsText { get { return true; } }
		public virtual bool SupportsRotation { get { return true; } }
		public virtual bool SupportsTransparency { get { return true; } }
		public virtual bool SupportsAnchoredTip { get { return false; } }
		public virtual bool SupportsEmbeddedShapes { get { return false; } }
		// Shapes with an area of their own (not lines): they take a fill, a texture or a gradient.
		public virtual bool CanCaptureArea { get { return FillsPath; } }
		public virtual bool CanEditRichLabel { get { return SupportsText; } }
		public virtual bool CanEditLabel { get { return SupportsText && !LockedInEditor; } }
		/// <summary>Kinds whose outline has an inner area of its own look (flow chart boxes).</summary>
		public virtual bool SupportsInnerPath { get { return false; } }
		public virtual bool IsConnectorSourceCandidate { get { return false; } }
		public virtual bool IsConnectorTargetCandidate { get { return SupportsText; } }

		// The capture editor's and the palettes' (029 ShapeNode) shape format, so a copy pastes in either.
		public string ClipboardFormat { get { return "CapturePalette"; } }
		public string DragFileClipboardFormat { get { return DataFormats.FileDrop; } }
		public string DropFileClipboardFormat { get { return DataFormats.FileDrop; } }

		/// <summary>A copy of the node for the pasteboard, without what can't be copied.</summary>
		public XmlNode CreateCopySource()
		{
			XmlNode copy = mSource.CloneNode(true);
			SetAttr(copy, "Name", null);
			return copy;
		}

		public void RemoveUncopyableProperties()
		{
			SetAttr(mSource, "Name", null);
			SetAttr(mSource, "Profile", null);
			SetAttr(mSource, "ProfileHash", null);
		}

		/// <summary>Resources (layer images) the shape refers to by id become part of its own node.</summary>
		public void UnloadEmbeddedResources(LayerCollection layers)
		{
			string res = GetAttr(mSource, "ResourceId", null);
			if (res == null || layers == null)
				return;
			foreach (ShapeCollection sc in layers.ResourceLayers)
			{
				foreach (Shape s in sc)
				{
					if (GetAttr(s.XmlSource, "Id", null) == res)
					{
						mSource.InnerText = s.XmlSource.InnerText;
						SetAttr(mSource, "ResourceId", null);
						return;
					}
				}
			}
		}

		/// <summary>Master-frame shapes are locked in the frames that show them.</summary>
		public void MakeMasterFrameShape()
		{
			SetAttr(mSource, "LockedInEditor", "True");
		}

		/// <summary>Renames GotoFrame-style targets that name the old frame.</summary>
		public void UpdateFrameName(string oldName, string newName)
		{
			foreach (XmlAttribute a in mSource.Attributes)
			{
				if (a.Name.EndsWith("ActionArg") || a.Name == "Target" || a.Name.EndsWith("Target"))
				{
					if (a.Value == oldName)
						a.Value = newName;
				}
			}
		}

		/// <summary>Frame indices in action arguments move by dx when a frame is inserted or removed at index.
		/// Returns the number of arguments changed.</summary>
		public int FrameIndexWillChangeAt(int index, int dx)
		{
			int n = 0;
			foreach (XmlAttribute a in mSource.Attributes)
			{
				int v;
				if (a.Name.EndsWith("ActionArg") && int.TryParse(a.Value, out v) && v >= index + 1)
				{
					a.Value = (v + dx).ToString();
					n++;
				}
			}
			return n;
		}

		/// <summary>Named visual states (Hover, Pressed) are shown by copying the state's attributes over the normal ones.</summary>
		public void SetState(string prefix)
		{
			List<XmlAttribute> list = new List<XmlAttribute>();
			foreach (XmlAttribute a in mSource.Attributes)
				list.Add(a);
			foreach (XmlAttribute a in list)
			{
				if (!string.IsNullOrEmpty(prefix) && a.Name.StartsWith(prefix) && a.Name.Length > prefix.Length)
					SetAttr(mSource, a.Name.Substring(prefix.Length), a.Value);
			}
			Reinit();
		}

		public virtual bool OnCommand(CommandContext cc)
		{
			return false;
		}

		public void OnCutNodeTimerChange() { Invalidate(); }
		public void OnDraggedNodeTimerChange() { Invalidate(); }
		public void OnDropNodeTimerChange() { Invalidate(); }
		public void OnGotCutNodeStatus() { Invalidate(); }
		public void OnLostCutNodeStatus() { Invalidate(); }
		public void OnGotDraggedNodeStatus() { Invalidate(); }
		public void OnLostDraggedNodeStatus() { Invalidate(); }
		public void OnGotDropNodeStatus() { Invalidate(); }
		public void OnLostDropNodeStatus() { Invalidate(); }

		#endregion

		#region Properties (IPropertyHolder)

		public virtual void SetProperty(PropertyPath path, object value)
		{
			string cat = path.TryGetAt(0);
			string name = path.Last;
			// The editors write the text as attribute/innerText, innerRtf or innerRawText.
			if (cat == "attribute" && name.StartsWith("inner"))
				cat = "prop";
			string s = value == null ? null : Value.GetStringValue(value);
			switch (cat)
			{
				case "attribute":
				case "ndattribute":
				case "nattribute":
				case "iattribute":
					if (name == "zIndex")
						SetZIndex((int)Value.GetFloatValue(s, 0f));
					else if (IsDerived(name))
						SetDerived(name, value);
					else
						SetAttr(mSource, name, string.IsNullOrEmpty(s) && cat != "ndattribute" ? null : s);
					break;
				case "medium":
					SetAttr(GetMediumNode(path.TryGetAt(1), true), name, s);
					break;
				case "prop":
					if (name == "innerText")
						Text = s;
					else if (name == "innerRtf" || name == "innerRawText")
						Rtf = s;
					else if (name == "innerXml")
						mSource.InnerXml = s ?? "";
					else if (name == "ComputedGradientColors")
						GradientFile.SetComputedColors(mSource, s);
					else
						SetAttr(mSource, name, s);
					break;
				default:
					throw new ArgumentException("Not a property of shape: " + path);
			}
			if (mInited)
				Reinit();
		}

		public virtual object TryGetProperty(PropertyPath path, object defaultValue)
		{
			string cat = path.TryGetAt(0);
			string name = path.Last;
			if (cat == "attribute" && name.StartsWith("inner"))
				cat = "prop";
			switch (cat)
			{
				case "iattribute":
					// Inherited: the shape's own value, else the nearest enclosing element's (frame, movie).
					for (XmlNode n = mSource; n is XmlElement; n = n.ParentNode)
						if (((XmlElement)n).HasAttribute(name))
							return ((XmlElement)n).GetAttribute(name);
					return defaultValue;
				case "attribute":
				case "ndattribute":
				case "nattribute":
					if (name == "zIndex")
						return SiblingShapes().IndexOf(mSource);
					if (IsDerived(name))
						return GetDerived(name);
					return GetAttr(mSource, name, null) ?? defaultValue;
				case "medium":
					return GetAttr(GetMediumNode(path.TryGetAt(1), false), name, null) ?? defaultValue;
				case "prop":
					if (name == "innerText")
						return Text;
					if (name == "innerRtf" || name == "innerRawText")
						return Rtf ?? defaultValue;
					if (name == "innerXml")
						return mSource.InnerXml;
					if (name == "CanRotate")
						return SupportsRotation;
					if (name == "PrimaryShapeOuterXml")
						return mSource.OuterXml;
					if (name == "ComputedGradientColors")
						return GradientFile.GetComputedColors(mSource);
					return GetAttr(mSource, name, null) ?? defaultValue;
			}
			return defaultValue;
		}

		// Attributes the dialogs show in another unit or form than the XML keeps them: seconds and
		// percents of the frame for StartTime/EndTime (fractions of the frame), seconds for
		// TimeSpan and ShapeTimeSpan (ms), a percentage for Transparency (0 to 1), and check boxes
		// for FontWeight and FontStyle (also with the Hover and Pressed prefixes).
		static readonly string[] sDerived = { "StartTimeSeconds", "TimeLengthSeconds", "StartTimePercent", "TimeLengthPercent", "ShapeTimeSpanSeconds", "TimeSpanSeconds", "TransparencyPercentage" };

		static bool IsDerived(string name)
		{
			return Array.IndexOf(sDerived, name) >= 0 || name.EndsWith("FontBold") || name.EndsWith("FontItalic");
		}

		object GetDerived(string name)
		{
			double unit = name.EndsWith("Seconds") ? FrameTimeLength / 1000.0 : 100;
			switch (name)
			{
				case "StartTimeSeconds": case "StartTimePercent": return StartTimePercent * unit;
				case "TimeLengthSeconds": case "TimeLengthPercent": return (EndTimePercent - StartTimePercent) * unit;
				case "ShapeTimeSpanSeconds": return ShapeTimeSpan / 1000.0;
				case "TimeSpanSeconds": return GetFloat(mSource, "TimeSpan", 10000) / 1000.0;
				case "TransparencyPercentage": return GetFloat(mSource, "Transparency", 0) * 100.0;
			}
			bool bold = name.EndsWith("FontBold");
			string prefix = name.Substring(0, name.Length - (bold ? 8 : 10)), kept = bold ? "FontWeight" : "FontStyle";
			return string.Equals(GetAttr(mSource, prefix + kept, null) ?? GetAttr(mSource, kept, null), bold ? "bold" : "italic", StringComparison.OrdinalIgnoreCase);
		}

		void SetDerived(string name, object value)
		{
			double v = Value.GetDoubleValue(value, double.NaN);
			double unit = name.EndsWith("Seconds") ? FrameTimeLength / 1000.0 : 100;
			switch (name)
			{
				case "StartTimeSeconds": case "StartTimePercent":
					// The shape keeps its length.
					float length = EndTimePercent - StartTimePercent;
					SetAttr(mSource, "StartTime", double.IsNaN(v) ? null : Fmt(Math.Min(Math.Max(v / unit, 0), 1)));
					SetAttr(mSource, "EndTime", Fmt(Math.Min(StartTimePercent + length, 1)));
					return;
				case "TimeLengthSeconds": case "TimeLengthPercent":
					SetAttr(mSource, "EndTime", double.IsNaN(v) ? null : Fmt(Math.Min(StartTimePercent + Math.Max(v / unit, 0), 1)));
					return;
				case "ShapeTimeSpanSeconds": case "TimeSpanSeconds":
					SetAttr(mSource, name.Substring(0, name.Length - 7), double.IsNaN(v) ? null : Fmt(Math.Round(v * 1000)));
					return;
				case "TransparencyPercentage":
					SetAttr(mSource, "Transparency", double.IsNaN(v) ? null : Fmt(v / 100));
					return;
			}
			bool bold = name.EndsWith("FontBold");
			string prefix = name.Substring(0, name.Length - (bold ? 8 : 10));
			SetAttr(mSource, prefix + (bold ? "FontWeight" : "FontStyle"), value == null ? null : !Value.GetBooleanValue(value) ? "normal" : bold ? "bold" : "italic");
		}

		// "zIndex" is the shape's place among the shapes of its layer (0 is drawn first): setting it
		// moves the shape's node, and the shape in its collection, to that place.
		void SetZIndex(int index)
		{
			XmlNode parent = mSource.ParentNode;
			if (parent == null)
				return;
			List<XmlNode> others = SiblingShapes();
			others.Remove(mSource);
			index = Math.Max(0, Math.Min(index, others.Count));
			parent.RemoveChild(mSource);
			if (index < others.Count)
				parent.InsertBefore(mSource, others[index]);
			else if (others.Count > 0)
				parent.InsertAfter(mSource, others[others.Count - 1]);
			else
				parent.AppendChild(mSource);
			ShapeCollection owner = mShapes;
			if (owner != null && owner.IndexOf(this) >= 0)
			{
				owner.Remove(this);
				owner.Insert(null, InsertWhere.Before, this);
			}
		}

		List<XmlNode> SiblingShapes()
		{
			List<XmlNode> list = new List<XmlNode>();
			if (mSource.ParentNode != null)
				foreach (XmlNode n in mSource.ParentNode.ChildNodes)
					if (n.NodeType == XmlNodeType.Element && n.Name == "Shape")
						list.Add(n);
			return list;
		}

		/// <summary>Writes every value of the bag into the shape's XML and reinitialises it.</summary>
		public virtual void ReadBag(PropertyBag bag)
		{
			bool inited = mInited;
			mInited = false;
			foreach (PropertyPath path in bag)
				SetProperty(path, bag[path]);
			mInited = inited;
			Reinit();
		}

		#endregion

		#region Text

		/// <summary>The plain text: the node's own text, or the text of its &lt;Text&gt; child when it has children.</summary>
		public virtual string Text
		{
			get
			{
				if (mSource == null)
					return null;
				XmlNode rtf = FindChild("Rtf");
				foreach (XmlNode n in mSource.ChildNodes)
				{
					if (n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA)
						return IsRtf(n.Value) ? RtfParser.ToPlain(n.Value) : n.Value;
				}
				return rtf != null ? RtfParser.ToPlain(rtf.InnerText) : "";
			}
			set
			{
				List<XmlNode> texts = new List<XmlNode>();
				foreach (XmlNode n in mSource.ChildNodes)
				{
					if (n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA)
						texts.Add(n);
				}
				foreach (XmlNode n in texts)
					mSource.RemoveChild(n);
				if (!string.IsNullOrEmpty(value))
					mSource.PrependChild(mSource.OwnerDocument.CreateTextNode(value));
			}
		}

		public string PlainTextToEdit { get { return Text ?? ""; } }

		XmlNode FindChild(string name)
		{
			if (mSource == null)
				return null;
			foreach (XmlNode n in mSource.ChildNodes)
			{
				if (n.Name == name)
					return n;
			}
			return null;
		}

		static bool IsRtf(string s)
		{
			return s.TrimStart().StartsWith("{\\rtf");
		}

		/// <summary>The rich text, kept in an &lt;Rtf&gt; child, or as the node's own text (as the PowerPoint import writes it).</summary>
		public string Rtf
		{
			get
			{
				XmlNode n = FindChild("Rtf");
				if (n != null || mSource == null)
					return n == null ? null : n.InnerText;
				foreach (XmlNode t in mSource.ChildNodes)
				{
					if ((t.NodeType == XmlNodeType.Text || t.NodeType == XmlNodeType.CDATA) && IsRtf(t.Value))
						return t.Value;
				}
				// Plain text is what the rich text editor starts from (and what undo puts back).
				return Text;
			}
			set
			{
				XmlNode n = FindChild("Rtf");
				if (string.IsNullOrEmpty(value) || !IsRtf(value))
				{
					if (n != null)
						mSource.RemoveChild(n);
					if (value != null)
						Text = value;
					return;
				}
				if (n == null)
					n = mSource.AppendChild(mSource.OwnerDocument.CreateElement("Rtf"));
				n.InnerText = value;
				Text = RtfParser.ToPlain(value);
			}
		}

		public bool HasRtf { get { string rtf = Rtf; return !string.IsNullOrEmpty(rtf) && IsRtf(rtf); } }

		/// <summary>True when the rich text changes font, size, colour or style inside the text.</summary>
		public bool RtfHasLocalFormatting
		{
			get { return HasRtf && new RtfParser().HasLocalFormatting(Rtf); }
		}

		#endregion
	}
}
