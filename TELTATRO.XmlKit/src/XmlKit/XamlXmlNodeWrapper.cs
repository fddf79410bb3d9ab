/*
 * Wraps one XmlNode of a XAML document and reads and writes its attributes as typed properties, so
 * callers build Silverlight markup without handling attribute strings. Numbers go through the
 * invariant culture, colours become #AARRGGBB and millisecond values become TimeSpan text, all
 * stored straight on the wrapped node. Children are created in the parent's namespace, and
 * property elements are found or made on demand, so a tree is built top-down by chaining AddChild,
 * RenderTransform or Resources. A wrapper holds no state beyond its node, so two wrappers over the
 * same node see each other's edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace TELTATRO.XmlKit
{
	/// <summary>
	/// Builds (Silverlight) XAML: one element, its attributes as typed properties, and its
	/// children as wrappers. Times are in milliseconds and written as time spans.
	/// </summary>
	public class XamlXmlNodeWrapper
	{
		/// <summary>
		/// The namespace behind the x: prefix; Name reads and writes x:Name in it.
		/// </summary>
		public const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

		private XmlNode mNode;

		public XamlXmlNodeWrapper(XmlNode node)
		{
			mNode = node;
		}

		public XmlNode Node
		{
			get { return mNode; }
		}

		#region Helpers

		/// <summary>
		/// Gives the TimeSpan text that BeginTime, Duration and KeyTime expect: 1500 ms gives
		/// "00:00:01.5000000".
		/// </summary>
		public static string ToTimeSpan(double ms)
		{
			return TimeSpan.FromMilliseconds(ms).ToString();
		}

		/// <summary>
		/// The invariant culture keeps a dot as the decimal separator whatever the machine's
		/// locale, so 0.5 is written "0.5" and never "0,5".
		/// </summary>
		static string Num(double d)
		{
			return d.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Alpha comes first, as XAML expects: a half-transparent red (A 128, R 255, G 0, B 0)
		/// gives "#80FF0000".
		/// </summary>
		static string ToXamlColor(Color c)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
		}

		string Get(string name)
		{
			return XmlNodeWrapper.GetAttributeString(mNode, name, null);
		}

		void Set(string name, string value)
		{
			XmlNodeWrapper.SetAttributeString(mNode, name, value);
		}

		double GetDouble(string name)
		{
			return XmlNodeWrapper.GetAttributeDouble(mNode, name, 0);
		}

		void SetDouble(string name, double value)
		{
			Set(name, Num(value));
		}

		#endregion

		#region Children

		public XamlXmlNodeWrapper AddChild(string name)
		{
			// The child gets the parent's namespace URI. Without it the element would fall out of
			// the XAML default namespace and be written with xmlns="". Returns a wrapper over the
			// newly appended element.
			return new XamlXmlNodeWrapper(mNode.AppendChild(mNode.OwnerDocument.CreateElement(name, mNode.NamespaceURI)));
		}

		public void AppendChild(XamlXmlNodeWrapper child)
		{
			// child.Node must belong to this node's document, or XmlNode.AppendChild throws; a
			// node made by Clone qualifies.
			mNode.AppendChild(child.Node);
		}

		/// <summary>A deep copy that belongs to no parent yet.</summary>
		public XamlXmlNodeWrapper Clone()
		{
			// CloneNode(true) keeps the owner document, so the copy can be placed anywhere in the
			// same document through AppendChild.
			return new XamlXmlNodeWrapper(mNode.CloneNode(true));
		}

		public List<XamlXmlNodeWrapper> ChildNodes
		{
			get
			{
				// Builds a fresh list on each call and keeps only elements, skipping text and
				// comments. The wrappers edit the live nodes, not copies.
				List<XamlXmlNodeWrapper> list = new List<XamlXmlNodeWrapper>();
				foreach (XmlNode child in mNode.ChildNodes)
					if (child.NodeType == XmlNodeType.Element)
						list.Add(new XamlXmlNodeWrapper(child));
				return list;
			}
		}

		XamlXmlNodeWrapper PropertyElement(string property)
		{
			// Uses XAML property-element syntax: on a Rectangle this looks for a
			// "Rectangle.RenderTransform" child and appends one only when none exists, so repeated
			// calls reuse the same element. The name uses LocalName, so any prefix of the owner is
			// left out.
			return new XamlXmlNodeWrapper(XmlNodeWrapper.LookupChild(mNode, mNode.LocalName + "." + property) ?? AddChild(mNode.LocalName + "." + property).Node);
		}

		public XamlXmlNodeWrapper RenderTransform
		{
			get { return PropertyElement("RenderTransform"); }
		}

		public XamlXmlNodeWrapper Resources
		{
			get { return PropertyElement("Resources"); }
		}

		#endregion

		#region Layout

		public string Name
		{
			// The cast requires mNode to be an element; GetAttribute returns "" when x:Name is not
			// set.
			get { return ((XmlElement)mNode).GetAttribute("Name", XamlNamespace); }
			set
			{
				// SetNamedItem replaces an existing attribute with the same local name and
				// namespace, so setting the name twice leaves a single x:Name.
				XmlAttribute attr = mNode.OwnerDocument.CreateAttribute("x", "Name", XamlNamespace);
				attr.Value = value;
				mNode.Attributes.SetNamedItem(attr);
			}
		}

		public double Width { get { return GetDouble("Width"); } set { SetDouble("Width", value); } }
		public double Height { get { return GetDouble("Height"); } set { SetDouble("Height", value); } }
		public double CanvasLeft { get { return GetDouble("Canvas.Left"); } set { SetDouble("Canvas.Left", value); } }
		public double CanvasTop { get { return GetDouble("Canvas.Top"); } set { SetDouble("Canvas.Top", value); } }
		public int CanvasZIndex { get { return XmlNodeWrapper.GetAttributeInt(mNode, "Canvas.ZIndex", 0); } set { Set("Canvas.ZIndex", value.ToString(CultureInfo.InvariantCulture)); } }
		/// <summary>
		/// Passes 1 rather than 0 as the fallback, since a XAML element without Opacity is fully
		/// opaque.
		/// </summary>
		public double Opacity { get { return XmlNodeWrapper.GetAttributeDouble(mNode, "Opacity", 1); } set { SetDouble("Opacity", value); } }
		public double Angle { get { return GetDouble("Angle"); } set { SetDouble("Angle", value); } }
		public double CenterX { get { return GetDouble("CenterX"); } set { SetDouble("CenterX", value); } }
		public double CenterY { get { return GetDouble("CenterY"); } set { SetDouble("CenterY", value); } }
		public double X { get { return GetDouble("X"); } set { SetDouble("X", value); } }
		public double Y { get { return GetDouble("Y"); } set { SetDouble("Y", value); } }
		public double Offset { get { return GetDouble("Offset"); } set { SetDouble("Offset", value); } }

		/// <summary>The rounding of a Rectangle's corners (RadiusX and RadiusY).</summary>
		public double CornerRadius
		{
			// Reads RadiusX only; the setter writes both radii, so they stay equal when set
			// through this property.
			get { return GetDouble("RadiusX"); }
			set
			{
				SetDouble("RadiusX", value);
				SetDouble("RadiusY", value);
			}
		}

		public bool Visible
		{
			// Only "Collapsed" counts as hidden, so a missing Visibility attribute reads as
			// visible.
			get { return Get("Visibility") != "Collapsed"; }
			set { Set("Visibility", value ? "Visible" : "Collapsed"); }
		}

		public void SetPosition(double left, double top)
		{
			CanvasLeft = left;
			CanvasTop = top;
		}

		public void SetSize(double width, double height)
		{
			Width = width;
			Height = height;
		}

		#endregion

		#region Brushes and geometry

		/// <summary>
		/// These are write-only: the colour is stored as ARGB text and not parsed back.
		/// </summary>
		public Color Fill { set { Set("Fill", ToXamlColor(value)); } }
		public Color Background { set { Set("Background", ToXamlColor(value)); } }
		public Color Color { set { Set("Color", ToXamlColor(value)); } }

		public void SetStroke(double thickness, Color color)
		{
			SetDouble("StrokeThickness", thickness);
			Set("Stroke", ToXamlColor(color));
		}

		public void SetOpacityAndColor(double opacity, Color color)
		{
			Opacity = opacity;
			Fill = color;
		}

		/// <summary>
		/// System.Drawing.Point holds ints, so (10, 20) is written "10,20". SetPoint and
		/// SetStartPoint take doubles and go through Num.
		/// </summary>
		public Point StartPoint { set { Set("StartPoint", value.X + "," + value.Y); } }
		public Point EndPoint { set { Set("EndPoint", value.X + "," + value.Y); } }
		public string Points { get { return Get("Points"); } set { Set("Points", value); } }
		public bool IsClosed { set { Set("IsClosed", value ? "True" : "False"); } }

		public void SetPoint(double x, double y)
		{
			Set("Point", Num(x) + "," + Num(y));
		}

		public void SetStartPoint(double x, double y)
		{
			Set("StartPoint", Num(x) + "," + Num(y));
		}

		#endregion

		#region Media, events and text attributes

		public string Source { get { return Get("Source"); } set { Set("Source", value); } }
		public string Tag { get { return Get("Tag"); } set { Set("Tag", value); } }
		public string Cursor { get { return Get("Cursor"); } set { Set("Cursor", value); } }
		public string Stretch { get { return Get("Stretch"); } set { Set("Stretch", value); } }
		public bool AutoPlay { set { Set("AutoPlay", value ? "True" : "False"); } }
		public string MouseEnter { get { return Get("MouseEnter"); } set { Set("MouseEnter", value); } }
		public string MouseLeave { get { return Get("MouseLeave"); } set { Set("MouseLeave", value); } }
		public string MouseLeftButtonDown { get { return Get("MouseLeftButtonDown"); } set { Set("MouseLeftButtonDown", value); } }
		public string MouseLeftButtonUp { get { return Get("MouseLeftButtonUp"); } set { Set("MouseLeftButtonUp", value); } }
		public string MediaEnded { get { return Get("MediaEnded"); } set { Set("MediaEnded", value); } }
		public string Completed { get { return Get("Completed"); } set { Set("Completed", value); } }

		#endregion

		#region Animation

		/// <summary>
		/// Takes milliseconds and writes TimeSpan text through ToTimeSpan; there is no getter to
		/// read the value back.
		/// </summary>
		public double BeginTimeMS { set { Set("BeginTime", ToTimeSpan(value)); } }
		public double DurationMS { set { Set("Duration", ToTimeSpan(value)); } }
		public double KeyTimeMS { set { Set("KeyTime", ToTimeSpan(value)); } }
		public bool AutoReverse { set { Set("AutoReverse", value ? "True" : "False"); } }
		public string RepeatBehavior { get { return Get("RepeatBehavior"); } set { Set("RepeatBehavior", value); } }
		/// <summary>
		/// True writes "Forever"; false passes null to the RepeatBehavior setter.
		/// </summary>
		public bool RepeatForever { set { RepeatBehavior = value ? "Forever" : null; } }
		public string KeySpline { get { return Get("KeySpline"); } set { Set("KeySpline", value); } }
		/// <summary>
		/// These attributes carry the owner-type prefix, as Storyboard's attached properties are
		/// written on an animation.
		/// </summary>
		public string StoryboardTargetName { get { return Get("Storyboard.TargetName"); } set { Set("Storyboard.TargetName", value); } }
		public string StoryboardTargetProperty { get { return Get("Storyboard.TargetProperty"); } set { Set("Storyboard.TargetProperty", value); } }

		public void SetFrom(double value) { SetDouble("From", value); }
		public void SetTo(double value) { SetDouble("To", value); }

		public void SetFromTo(double from, double to)
		{
			SetFrom(from);
			SetTo(to);
		}

		public void SetValue(double value) { SetDouble("Value", value); }
		/// <summary>
		/// Writes a point value as "x,y" from int coordinates, unlike the double overload, which
		/// goes through Num.
		/// </summary>
		public void SetValue(Point value) { Set("Value", value.X + "," + value.Y); }

		#endregion
	}
}
