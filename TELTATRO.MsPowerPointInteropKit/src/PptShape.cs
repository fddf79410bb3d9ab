// Part of the PowerPoint stand-in (see PptApplication.cs): a shape of a slide read from the .pptx
// markup, with its place (in points and in pixels at 96 dpi), line, fill, text and animation.
// Placeholders without a place of their own take it from the layout or master, as PowerPoint does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using TELTATRO.CoreKit;

namespace TELTATRO.MsPowerPointInteropKit
{
	public class PptShape
	{
		internal const string PNamespace = "http://schemas.openxmlformats.org/presentationml/2006/main";

		/// <summary>Maps a group's child coordinates (EMU) to slide coordinates.</summary>
		internal struct Transform
		{
			public static readonly Transform Identity = new Transform { ScaleX = 1, ScaleY = 1 };
			public double OffsetX, OffsetY, ScaleX, ScaleY;

			public double X(double x) { return OffsetX + x * ScaleX; }
			public double Y(double y) { return OffsetY + y * ScaleY; }
		}

		private readonly PptSlide mSlide;
		private readonly OpenXmlElement mElement;
		private readonly int mZOrder;
		private readonly Transform mTransform;

		internal PptShape(PptSlide slide, OpenXmlElement element, int zOrder, Transform transform)
		{
			mSlide = slide;
			mElement = element;
			mZOrder = zOrder;
			mTransform = transform;
		}

		internal static IEnumerable<OpenXmlElement> ShapeElements(OpenXmlElement tree)
		{
			return tree.Elements().Where(e => e.LocalName == "sp" || e.LocalName == "pic" || e.LocalName == "grpSp" || e.LocalName == "cxnSp" || e.LocalName == "graphicFrame");
		}

		internal static OpenXmlElement Child(OpenXmlElement element, string name)
		{
			return element == null ? null : element.Elements().FirstOrDefault(e => e.LocalName == name);
		}

		internal static string Attribute(OpenXmlElement element, string name)
		{
			return element == null ? null : element.GetAttributes().FirstOrDefault(a => a.LocalName == name).Value;
		}

		internal static long Number(OpenXmlElement element, string name, long otherwise)
		{
			string value = Attribute(element, name);
			return value == null ? otherwise : long.Parse(value, CultureInfo.InvariantCulture);
		}

		private OpenXmlElement NonVisual
		{
			get { return mElement.Elements().FirstOrDefault(e => e.LocalName.StartsWith("nv")); }
		}

		private OpenXmlElement Properties
		{
			get { return Child(mElement, "spPr") ?? Child(mElement, "grpSpPr"); }
		}

		internal OpenXmlElement TextBody
		{
			get { return Child(mElement, "txBody"); }
		}

		internal PptSlide Slide
		{
			get { return mSlide; }
		}

		private uint Id
		{
			get { return (uint)Number(Child(NonVisual, "cNvPr"), "id", 0); }
		}

		public string Name
		{
			get { return Attribute(Child(NonVisual, "cNvPr"), "name") ?? ""; }
		}

		/// <summary>One-based position among the shapes beside it, back to front.</summary>
		public int ZOrderPosition
		{
			get { return mZOrder; }
		}

		private string Geometry
		{
			get { return Attribute(Child(Properties, "prstGeom"), "prst") ?? ""; }
		}

		public PptShapeType Type
		{
			get
			{
				switch (mElement.LocalName)
				{
					case "grpSp": return PptShapeType.Group;
					case "pic": return PptShapeType.Picture;
					case "cxnSp": return PptShapeType.Line;
					case "sp":
						if (Geometry == "line" || Geometry == "straightConnector1")
						{
							return PptShapeType.Line;
						}
						return Geometry.IndexOf("Callout", StringComparison.OrdinalIgnoreCase) >= 0 ? PptShapeType.Callout : PptShapeType.AutoShape;
					default: return PptShapeType.Other;
				}
			}
		}

		public PptAutoShapeType AutoShapeType
		{
			get { return Geometry == "ellipse" ? PptAutoShapeType.Oval : PptAutoShapeType.Other; }
		}

		#region Place

		/// <summary>
		/// The a:xfrm that places the shape; a placeholder without one takes it from the shape with
		/// the same placeholder index (or type) on the layout, then on the master.
		/// </summary>
		private OpenXmlElement Placement
		{
			get
			{
				OpenXmlElement xfrm = Child(Properties, "xfrm") ?? Child(mElement, "xfrm");
				OpenXmlElement placeholder = Child(Child(NonVisual, "nvPr"), "ph");
				if (xfrm != null || placeholder == null)
				{
					return xfrm;
				}
				string index = Attribute(placeholder, "idx");
				string type = Attribute(placeholder, "type") ?? "body";
				foreach (OpenXmlPart part in InheritedParts())
				{
					foreach (OpenXmlElement other in part.RootElement.Descendants().Where(e => e.LocalName == "ph"))
					{
						bool same = index != null && Attribute(other, "idx") == index || index == null && (Attribute(other, "type") ?? "body") == type;
						OpenXmlElement shape = other.Parent == null || other.Parent.Parent == null ? null : other.Parent.Parent.Parent;
						OpenXmlElement found = same && shape != null ? Child(Child(shape, "spPr"), "xfrm") : null;
						if (found != null)
						{
							return found;
						}
					}
				}
				return null;
			}
		}

		private IEnumerable<OpenXmlPart> InheritedParts()
		{
			SlidePart slide = mSlide.Part as SlidePart;
			NotesSlidePart notes = mSlide.Part as NotesSlidePart;
			if (slide != null && slide.SlideLayoutPart != null)
			{
				yield return slide.SlideLayoutPart;
				if (slide.SlideLayoutPart.SlideMasterPart != null)
				{
					yield return slide.SlideLayoutPart.SlideMasterPart;
				}
			}
			else if (notes != null && notes.NotesMasterPart != null)
			{
				yield return notes.NotesMasterPart;
			}
		}

		/// <summary>The shape's rectangle on the slide in EMU: left, top, width, height.</summary>
		private double[] Bounds
		{
			get
			{
				OpenXmlElement xfrm = Placement;
				OpenXmlElement offset = Child(xfrm, "off");
				OpenXmlElement extent = Child(xfrm, "ext");
				double x = mTransform.X(Number(offset, "x", 0));
				double y = mTransform.Y(Number(offset, "y", 0));
				return new double[] { x, y, Number(extent, "cx", 0) * mTransform.ScaleX, Number(extent, "cy", 0) * mTransform.ScaleY };
			}
		}

		public float LeftPt { get { return (float)(Bounds[0] / PptPresentation.EmuPerPoint); } }
		public float TopPt { get { return (float)(Bounds[1] / PptPresentation.EmuPerPoint); } }
		public float WidthPt { get { return (float)(Bounds[2] / PptPresentation.EmuPerPoint); } }
		public float HeightPt { get { return (float)(Bounds[3] / PptPresentation.EmuPerPoint); } }
		public int LeftPx { get { return PptPresentation.ToPixels(Bounds[0]); } }
		public int TopPx { get { return PptPresentation.ToPixels(Bounds[1]); } }
		public int WidthPx { get { return PptPresentation.ToPixels(Bounds[2]); } }
		public int HeightPx { get { return PptPresentation.ToPixels(Bounds[3]); } }

		/// <summary>The ends of a line: from the top left to the bottom right, swapped where it is flipped.</summary>
		private double[] LineEnds
		{
			get
			{
				double[] b = Bounds;
				OpenXmlElement xfrm = Placement;
				bool flipH = Attribute(xfrm, "flipH") == "1" || Attribute(xfrm, "flipH") == "true";
				bool flipV = Attribute(xfrm, "flipV") == "1" || Attribute(xfrm, "flipV") == "true";
				return new double[] { flipH ? b[0] + b[2] : b[0], flipV ? b[1] + b[3] : b[1], flipH ? b[0] : b[0] + b[2], flipV ? b[1] : b[1] + b[3] };
			}
		}

		private static PointF ToPoints(double x, double y)
		{
			return new PointF((float)(x / PptPresentation.EmuPerPoint), (float)(y / PptPresentation.EmuPerPoint));
		}

		private static Point ToPixels(double x, double y)
		{
			return new Point(PptPresentation.ToPixels(x), PptPresentation.ToPixels(y));
		}

		public PointF LineBeginPt { get { double[] e = LineEnds; return ToPoints(e[0], e[1]); } }
		public Point LineBeginPx { get { double[] e = LineEnds; return ToPixels(e[0], e[1]); } }
		public PointF LineEndPt { get { double[] e = LineEnds; return ToPoints(e[2], e[3]); } }
		public Point LineEndPx { get { double[] e = LineEnds; return ToPixels(e[2], e[3]); } }

		/// <summary>
		/// The pointer of a callout, in EMU. Line callouts keep (y, x) pairs of their line's points
		/// as fractions (1/100000) of the height and width; wedge and cloud callouts keep the tip's
		/// offset from the centre, and their pointer runs from the edge of the box to the tip.
		/// </summary>
		private List<double[]> CalloutHandles
		{
			get
			{
				double[] b = Bounds;
				OpenXmlElement guides = Child(Child(Properties, "prstGeom"), "avLst");
				Func<string, long, long> adjust = (name, otherwise) =>
				{
					OpenXmlElement guide = guides == null ? null : guides.Elements().FirstOrDefault(g => Attribute(g, "name") == name);
					string formula = Attribute(guide, "fmla");
					return formula != null && formula.StartsWith("val ") ? long.Parse(formula.Substring(4), CultureInfo.InvariantCulture) : otherwise;
				};
				List<double[]> handles = new List<double[]>();
				if (Geometry.StartsWith("wedge") || Geometry == "cloudCallout")
				{
					double cx = b[0] + b[2] / 2, cy = b[1] + b[3] / 2;
					double dx = adjust("adj1", -20833) * b[2] / 100000.0, dy = adjust("adj2", 62500) * b[3] / 100000.0;
					double t = Math.Min(dx == 0 ? 1 : b[2] / 2 / Math.Abs(dx), dy == 0 ? 1 : b[3] / 2 / Math.Abs(dy));
					handles.Add(new double[] { cx + Math.Min(t, 1) * dx, cy + Math.Min(t, 1) * dy });
					handles.Add(new double[] { cx + dx, cy + dy });
					return handles;
				}
				long[] defaults = { 18750, -8333, 112500, -38333 };
				for (int i = 1; adjust("adj" + i, i <= defaults.Length ? defaults[i - 1] : long.MinValue) != long.MinValue; i += 2)
				{
					long y = adjust("adj" + i, defaults.Length >= i ? defaults[i - 1] : 0);
					long x = adjust("adj" + (i + 1), defaults.Length > i ? defaults[i] : 0);
					handles.Add(new double[] { b[0] + x * b[2] / 100000.0, b[1] + y * b[3] / 100000.0 });
				}
				return handles;
			}
		}

		public int CalloutHandlesCount
		{
			get { return Type == PptShapeType.Callout ? CalloutHandles.Count : 0; }
		}

		public PointF GetCalloutHandlePt(int index)
		{
			double[] handle = CalloutHandles[index];
			return ToPoints(handle[0], handle[1]);
		}

		public Point GetCalloutHandlePx(int index)
		{
			double[] handle = CalloutHandles[index];
			return ToPixels(handle[0], handle[1]);
		}

		#endregion

		#region Groups

		private List<OpenXmlElement> GroupItems
		{
			get { return Type == PptShapeType.Group ? ShapeElements(mElement).ToList() : new List<OpenXmlElement>(); }
		}

		public int GroupItemsCount
		{
			get { return GroupItems.Count; }
		}

		/// <summary>The item at a zero-based index, placed through the group's child coordinates.</summary>
		public PptShape WrapGroupItem(int index)
		{
			OpenXmlElement xfrm = Placement;
			double[] b = Bounds;
			double childX = Number(Child(xfrm, "chOff"), "x", 0), childY = Number(Child(xfrm, "chOff"), "y", 0);
			double childWidth = Number(Child(xfrm, "chExt"), "cx", 0), childHeight = Number(Child(xfrm, "chExt"), "cy", 0);
			Transform transform = new Transform();
			transform.ScaleX = childWidth == 0 ? mTransform.ScaleX : b[2] / childWidth;
			transform.ScaleY = childHeight == 0 ? mTransform.ScaleY : b[3] / childHeight;
			transform.OffsetX = b[0] - childX * transform.ScaleX;
			transform.OffsetY = b[1] - childY * transform.ScaleY;
			return new PptShape(mSlide, GroupItems[index], index + 1, transform);
		}

		#endregion

		#region Line and fill

		private OpenXmlElement StyleReference(string name)
		{
			OpenXmlElement reference = Child(Child(mElement, "style"), name);
			return Number(reference, "idx", 0) > 0 ? reference : null;
		}

		private OpenXmlElement Line
		{
			get { return Child(Properties, "ln"); }
		}

		/// <summary>The element that gives the line its colour: the line's own fill, or the style's line reference.</summary>
		private OpenXmlElement LineColorSource
		{
			get
			{
				OpenXmlElement line = Line;
				if (line != null && Child(line, "noFill") != null)
				{
					return null;
				}
				return Child(line, "solidFill") ?? StyleReference("lnRef");
			}
		}

		public bool LineVisible
		{
			get { return LineColorSource != null; }
		}

		public Color LineForeColor
		{
			get { return Theme.ResolveColor(mSlide, LineColorSource); }
		}

		public double LineTransparency
		{
			get { return 1 - LineForeColor.A / 255.0; }
		}

		/// <summary>The line width; a line that gives none is 0.75 pt wide, as PowerPoint draws it.</summary>
		public int LineWeightPx
		{
			get { return Math.Max(1, PptPresentation.ToPixels(Number(Line, "w", 9525))); }
		}

		private OpenXmlElement FillColorSource
		{
			get
			{
				OpenXmlElement properties = Properties;
				if (Child(properties, "noFill") != null)
				{
					return null;
				}
				// A gradient is given by its first stop's colour, a pattern by its foreground colour.
				OpenXmlElement gradient = Child(properties, "gradFill");
				OpenXmlElement fill = Child(properties, "solidFill") ?? Child(Child(properties, "pattFill"), "fgClr")
					?? (gradient == null ? null : gradient.Descendants().FirstOrDefault(e => e.LocalName == "gs"));
				return fill ?? StyleReference("fillRef");
			}
		}

		public bool FillVisible
		{
			get { return Type != PptShapeType.Picture && FillColorSource != null; }
		}

		public Color FillForeColor
		{
			get { return Theme.ResolveColor(mSlide, FillColorSource); }
		}

		public double FillTransparency
		{
			get { return 1 - FillForeColor.A / 255.0; }
		}

		#endregion

		#region Text

		/// <summary>The text, paragraphs ending in "\r" as PowerPoint gives them, or null for a shape without text.</summary>
		public string Text
		{
			get { return TextBody == null ? null : new PptTextRange(this).Text; }
		}

		public PptTextFrame TextFrame
		{
			get { return new PptTextFrame(this); }
		}

		#endregion

		#region Animation

		public bool HasAnimation
		{
			get
			{
				int order;
				PptAdvanceMode mode;
				PptEffect effect;
				return mSlide.TryGetAnimation(Id, out order, out mode, out effect);
			}
		}

		/// <summary>One-based place of the shape's entrance in the slide's animation sequence.</summary>
		public int AnimationOrder
		{
			get
			{
				int order;
				PptAdvanceMode mode;
				PptEffect effect;
				mSlide.TryGetAnimation(Id, out order, out mode, out effect);
				return order;
			}
		}

		public PptAdvanceMode AdvanceMode
		{
			get
			{
				int order;
				PptAdvanceMode mode;
				PptEffect effect;
				mSlide.TryGetAnimation(Id, out order, out mode, out effect);
				return mode;
			}
		}

		public PptEffect EntryEffect
		{
			get
			{
				int order;
				PptAdvanceMode mode;
				PptEffect effect;
				mSlide.TryGetAnimation(Id, out order, out mode, out effect);
				return effect;
			}
		}

		#endregion

		/// <summary>
		/// Writes a picture's own image to the file, in the format its extension names. Drawing any
		/// other shape is PowerPoint's rendering, which the stand-in doesn't do.
		/// </summary>
		public void Export(IUrl target)
		{
			string embed = Attribute(mElement.Descendants().FirstOrDefault(e => e.LocalName == "blip"), "embed");
			ImagePart part = embed == null ? null : mSlide.Part.GetPartById(embed) as ImagePart;
			if (part == null)
			{
				throw new NotSupportedException("Drawing a shape as a picture needs PowerPoint: " + Name);
			}
			using (System.IO.Stream stream = part.GetStream())
			using (Image image = Image.FromStream(stream))
			{
				image.Save(target.ToFileSystemPath(), PptSlide.FormatOf(target.ToFileSystemPath()));
			}
		}
	}

	public class PptTextFrame
	{
		private readonly PptShape mShape;

		internal PptTextFrame(PptShape shape)
		{
			mShape = shape;
		}

		public PptTextRange TextRange
		{
			get { return new PptTextRange(mShape); }
		}
	}
}
