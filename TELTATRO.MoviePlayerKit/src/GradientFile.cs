/*
 * Keeps a gradient as attributes on one XML element and turns them into GDI+ brushes. Paths
 * starting "attribute" read and write those attributes directly, and unset ones are answered from
 * the defaults table. "prop/ComputedGradientColors" reads or writes the stop list, with its end
 * colours tied to BackgroundColor and BackgroundColorAlt. CreateBrush builds a path brush for the
 * radial types and a linear brush otherwise, and ParseBlend and ParseFactors feed it stops.
 * GradientPreviewControl paints the brush in an inset oval or rectangle and writes a clicked point
 * back as the centre.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>
	/// A gradient (.mcgrad): a &lt;Gradient&gt; element whose attributes are the fill attributes a
	/// shape takes over (BackgroundType, colours, Gradient*). GradientColors lists the stops as
	/// "position%:color:factor;…" (first and last are BackgroundColor and BackgroundColorAlt);
	/// GradientBlend says how they blend: None, Color (the stop colours) or Blend (the factors).
	/// </summary>
	public class GradientFile : IPropertyHolder, TELTATRO.ControlsKit.IGradient
	{
		/// <summary>
		/// mRoot may be a node inside someone else's document (see the XmlNode constructor), so
		/// every attribute write lands in that document.
		/// </summary>
		XmlDocument mDocument;
		XmlNode mRoot;

		/// <summary>The shape attributes a gradient sets, besides the Gradient* ones.</summary>
		public static readonly string[] ShapeProperties = { "BackgroundType", "BackgroundColor", "BackgroundColorAlt" };

		/// <summary>
		/// Answers reads of attributes that are not set. CreateBrush passes its own fallbacks to
		/// the parsers and does not consult this table.
		/// </summary>
		static readonly Dictionary<string, string> sDefaults = new Dictionary<string, string>
		{
			{ "BackgroundType", "GradientNS" }, { "BackgroundColor", "#ffffff" }, { "BackgroundColorAlt", "#4169e1" },
			{ "GradientAngle", "90" }, { "GradientCenterX", "0.5" }, { "GradientCenterY", "0.5" }, { "GradientWrapMode", "Clamp" },
			{ "GradientFocusScaleH", "0" }, { "GradientFocusScaleV", "0" }, { "GradientScaleTransformX", "1" }, { "GradientScaleTransformY", "1" },
			{ "GradientTranslateTransformX", "0" }, { "GradientTranslateTransformY", "0" }, { "GradientShapeFocus", "1" }, { "GradientShapeScale", "1" }
		};

		public GradientFile()
		{
			mDocument = new XmlDocument();
			mDocument.LoadXml("<Gradient/>");
			mRoot = mDocument.DocumentElement;
		}

		public GradientFile(XmlNode node)
		{
			mRoot = node;
			// No copy is made: edits through this object change the given node in place.
			mDocument = node.OwnerDocument;
		}

		public XmlDocument XmlDocument { get { return mDocument; } }
		public XmlNode Root { get { return mRoot; } }

		public void LoadDocument(XmlDocument doc)
		{
			mDocument = doc;
			mRoot = doc.DocumentElement;
		}

		public GradientFile CloneFile()
		{
			XmlDocument doc = new XmlDocument();
			// ImportNode with deep true copies the root and all its children into the new
			// document, so later edits to the clone leave this file's node untouched.
			doc.AppendChild(doc.ImportNode(mRoot, true));
			GradientFile f = new GradientFile();
			f.LoadDocument(doc);
			return f;
		}

		public string GetSourceAttribute(string name, string def)
		{
			return Shape.GetAttr(mRoot, name, def);
		}

		public float SourceCenterX { get { return Shape.GetFloat(mRoot, "GradientCenterX", 0.5f); } }
		public float SourceCenterY { get { return Shape.GetFloat(mRoot, "GradientCenterY", 0.5f); } }

		public object GetDefaultValue(string name)
		{
			string v;
			return sDefaults.TryGetValue(name, out v) ? v : null;
		}

		public object GetDefaultValue(PropertyPath path, object defValue)
		{
			// Only "attribute" paths have defaults; a name missing from the table falls back to
			// defValue.
			return path.TryGetAt(0) == "attribute" ? GetDefaultValue(path.Last) ?? defValue : defValue;
		}

		/// <summary>Takes the attribute paths (the gradient's own); false for anything else.</summary>
		public bool OnSetProperty(PropertyPath path, object value)
		{
			// The computed stop list is handled before the attribute branch, because its first
			// segment is "prop".
			if (path.TryGetAt(0) == "prop" && path.Last == "ComputedGradientColors")
			{
				SetComputedColors(mRoot, Value.GetStringValue(value));
				return true;
			}
			if (path.TryGetAt(0) != "attribute")
				return false;
			// Every "attribute" path is accepted and written as a string. A null value passes null
			// on to Shape.SetAttr.
			Shape.SetAttr(mRoot, path.Last, value == null ? null : Value.GetStringValue(value));
			return true;
		}

		/// <summary>The stops of a gradient or shape node; at least the two end colours.</summary>
		public static string GetComputedColors(XmlNode node)
		{
			// The result always has at least two stops, and its end colours always come from the
			// background attributes, overriding whatever colour the stored end stops carry.
			StringList stops = new StringList(Shape.GetAttr(node, "GradientColors", null), ';');
			string c1 = Shape.GetAttr(node, "BackgroundColor", null) ?? sDefaults["BackgroundColor"];
			string c2 = Shape.GetAttr(node, "BackgroundColorAlt", null) ?? sDefaults["BackgroundColorAlt"];
			if (stops.Count < 2)
				return "0%:" + c1 + ":0;100%:" + c2 + ":1";
			// Only the colour field changes. For "0%:#000:0" with BackgroundColor #fff, the first
			// stop becomes "0%:#fff:0".
			stops[0] = SetStopColor(stops[0], c1);
			stops[stops.Count - 1] = SetStopColor(stops[stops.Count - 1], c2);
			return stops.ToString();
		}

		/// <summary>Keeps the stops, and the end colours as BackgroundColor and BackgroundColorAlt.</summary>
		public static void SetComputedColors(XmlNode node, string stops)
		{
			StringList list = new StringList(stops, ';');
			// An empty or null list is stored as null rather than as an empty attribute.
			Shape.SetAttr(node, "GradientColors", string.IsNullOrEmpty(stops) ? null : stops);
			if (list.Count < 2)
				return;
			// The ends become the background colours. For "0%:#111:0;50%:#888:0.5;100%:#222:1"
			// they are #111 and #222. A one-stop list leaves them unchanged.
			Shape.SetAttr(node, "BackgroundColor", new StringList(list[0], ':').TryGetAt(1, null));
			Shape.SetAttr(node, "BackgroundColorAlt", new StringList(list[list.Count - 1], ':').TryGetAt(1, null));
		}

		static string SetStopColor(string stop, string color)
		{
			StringList parts = new StringList(stop, ':');
			// Keeps the stop's position and factor, defaulting each to "0" when the field is
			// missing.
			return parts.TryGetAt(0, "0") + ":" + color + ":" + parts.TryGetAt(2, "0");
		}

		public bool OnGetProperty(PropertyPath path, object defValue, out object result)
		{
			result = null;
			// Mirrors OnSetProperty: the computed stops first, then "attribute" paths, and false
			// for everything else.
			if (path.TryGetAt(0) == "prop" && path.Last == "ComputedGradientColors")
			{
				result = GetComputedColors(mRoot);
				return true;
			}
			if (path.TryGetAt(0) != "attribute")
				return false;
			// An attribute not set shows what the gradient is drawn with (GradientAngle 90 …).
			result = Shape.GetAttr(mRoot, path.Last, null) ?? GetDefaultValue(path.Last) ?? defValue;
			return true;
		}

		public void SetProperty(PropertyPath path, object value)
		{
			OnSetProperty(path, value);
		}

		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			object r;
			// When no handler claims the path, the caller's default comes back, not the null set
			// in OnGetProperty.
			return OnGetProperty(path, defaultValue, out r) ? r : defaultValue;
		}

		/// <summary>The gradient's brush for the path's bounds.</summary>
		public Brush CreateBrush(ShapePaintEventArgs se, GraphicsPath path)
		{
			RectangleF r = path.GetBounds();
			// The second arguments are the fallbacks used when an attribute is missing:
			// top-to-bottom, white and royal blue.
			BackgroundType type = Style.ParseBackgroundType(GetSourceAttribute("BackgroundType", null), BackgroundType.TopToBottom);
			Color c1 = Style.ParseColor(GetSourceAttribute("BackgroundColor", null), Color.White);
			Color c2 = Style.ParseColor(GetSourceAttribute("BackgroundColorAlt", null), Color.RoyalBlue);
			return CreateBrush(mRoot, r, type, c1, c2);
		}

		/// <summary>A gradient brush from Gradient* attributes of a node (a gradient or a shape), or null when the type is no gradient.</summary>
		internal static Brush CreateBrush(XmlNode attrs, RectangleF r, BackgroundType type, Color c1, Color c2)
		{
			// Clamps degenerate bounds to one pixel, because a brush over a zero-width or
			// zero-height rectangle cannot be made.
			if (r.Width < 1) r.Width = 1;
			if (r.Height < 1) r.Height = 1;
			Brush brush;
			// The path and radial types fill an ellipse inscribed in the bounds, so colour runs
			// from the centre point out to that ellipse.
			if (type == BackgroundType.Path || type == BackgroundType.RadialULtoLR || type == BackgroundType.RadialLRtoUL)
			{
				GraphicsPath p = new GraphicsPath();
				p.AddEllipse(r);
				PathGradientBrush pb = new PathGradientBrush(p);
				// The centre is a fraction of the bounds. For r = (10, 20, 100, 50), CenterX 0.5
				// and CenterY 0.2, the point is (60, 30).
				pb.CenterPoint = new PointF(r.X + r.Width * Shape.GetFloat(attrs, "GradientCenterX", 0.5f), r.Y + r.Height * Shape.GetFloat(attrs, "GradientCenterY", 0.5f));
				// RadialLRtoUL swaps the colours, putting c2 at the centre and c1 at the rim.
				pb.CenterColor = type == BackgroundType.RadialLRtoUL ? c2 : c1;
				pb.SurroundColors = new[] { type == BackgroundType.RadialLRtoUL ? c1 : c2 };
				float fh = Shape.GetFloat(attrs, "GradientFocusScaleH", 0), fv = Shape.GetFloat(attrs, "GradientFocusScaleV", 0);
				// Focus scales are set only when one is positive, so the brush otherwise keeps its
				// own default.
				if (fh > 0 || fv > 0)
					pb.FocusScales = new PointF(fh, fv);
				// reverse is true here because a path brush's blend positions run from the rim (0)
				// to the centre (1). Reversing keeps the first stop at the centre.
				ColorBlend cb = ParseBlend(attrs, c1, c2, true);
				// In Blend mode the stop positions carry factors that mix only the two end
				// colours, and the stop colours are ignored. In Color mode the stop colours
				// themselves are interpolated.
				if (cb != null && Shape.GetAttr(attrs, "GradientBlend", null) == "Blend")
					pb.Blend = new Blend(cb.Positions.Length) { Positions = cb.Positions, Factors = ParseFactors(attrs, true) };
				else if (cb != null)
					pb.InterpolationColors = cb;
				brush = pb;
			}
			else
			{
				float angle;
				// A table angle in degrees per linear type: 0 runs left to right, 90 top to
				// bottom, 45 toward the lower right.
				switch (type)
				{
					case BackgroundType.LeftToRight: case BackgroundType.HorizontalLRtoRL: angle = 0; break;
					case BackgroundType.RightToLeft: case BackgroundType.HorizontalRLtoLR: angle = 180; break;
					case BackgroundType.BottomToTop: case BackgroundType.VerticalBTtoTB: angle = 270; break;
					case BackgroundType.TopLeftToBottomRight: angle = 45; break;
					case BackgroundType.BottomLeftToTopRight: angle = 315; break;
					case BackgroundType.TopToBottom: case BackgroundType.VerticalTBtoBT: case BackgroundType.Linear: angle = 90; break;
					// Any other type is not a gradient, so no brush is made and callers must
					// handle null.
					default: return null;
				}
				// A stored GradientAngle overrides the table angle.
				angle = Shape.GetFloat(attrs, "GradientAngle", angle);
				LinearGradientBrush lb = new LinearGradientBrush(r, c1, c2, angle, Value.GetBooleanValue(Shape.GetAttr(attrs, "GradientAngleIsScalable", null), false));
				ColorBlend cb = ParseBlend(attrs, c1, c2, false);
				if (cb != null && Shape.GetAttr(attrs, "GradientBlend", null) == "Blend")
					lb.Blend = new Blend(cb.Positions.Length) { Positions = cb.Positions, Factors = ParseFactors(attrs, false) };
				else if (cb != null)
					lb.InterpolationColors = cb;
				// The sigma-bell and triangular falloffs replace any blend set above, and
				// sigma-bell wins when both flags are set.
				if (Value.GetBooleanValue(Shape.GetAttr(attrs, "GradientEnableSigmaBellShape", null), false))
					lb.SetSigmaBellShape(Shape.GetFloat(attrs, "GradientShapeFocus", 1), Shape.GetFloat(attrs, "GradientShapeScale", 1));
				else if (Value.GetBooleanValue(Shape.GetAttr(attrs, "GradientEnableTriangularShape", null), false))
					lb.SetBlendTriangularShape(Shape.GetFloat(attrs, "GradientShapeFocus", 1), Shape.GetFloat(attrs, "GradientShapeScale", 1));
				WrapMode wm;
				// A missing wrap mode parses as Tile, which the brush already uses, and Clamp is
				// skipped because a linear gradient brush does not accept it.
				if (Enum.TryParse(Shape.GetAttr(attrs, "GradientWrapMode", "Tile"), true, out wm) && wm != WrapMode.Clamp)
					lb.WrapMode = wm;
				brush = lb;
			}
			return brush;
		}

		/// <summary>The GradientColors stops (positions 0..1, end colours c1 and c2) when GradientBlend is Color or Blend; else null.</summary>
		static ColorBlend ParseBlend(XmlNode attrs, Color c1, Color c2, bool reverse)
		{
			string mode = Shape.GetAttr(attrs, "GradientBlend", null);
			StringList stops = new StringList(Shape.GetAttr(attrs, "GradientColors", null), ';');
			// Reads as (mode is neither Color nor Blend) or (fewer than two stops), because &&
			// binds tighter than ||.
			if (mode != "Color" && mode != "Blend" || stops.Count < 2)
				return null;
			List<float> pos = new List<float>();
			List<Color> colors = new List<Color>();
			foreach (string stop in stops)
			{
				StringList p = new StringList(stop, ':');
				// The first field is read as a percentage and clamped to 0..1, so "50%" becomes
				// 0.5 and "140%" becomes 1.
				pos.Add(Math.Min(Math.Max(new Value(p.TryGetAt(0, "0"), Unit.Percentage).NumberValue / 100, 0), 1));
				colors.Add(Style.ParseColor(p.TryGetAt(1, null), Color.Black));
			}
			// The ends are pinned to 0 and 1 and to the background colours, as a colour blend
			// needs stops at both ends.
			pos[0] = 0;
			pos[pos.Count - 1] = 1;
			colors[0] = c1;
			colors[colors.Count - 1] = c2;
			// Positions are made non-decreasing. For 0, 0.6, 0.4, 1 the result is 0, 0.6, 0.6, 1.
			for (int i = 1; i < pos.Count; i++)
				pos[i] = Math.Max(pos[i], pos[i - 1]);
			if (reverse)
			{
				// Mirrors the blend. Positions 0, 0.3, 1 reverse to 1, 0.3, 0 and then become 0,
				// 0.7, 1, with the colour order reversed to match.
				pos.Reverse();
				colors.Reverse();
				for (int i = 0; i < pos.Count; i++)
					pos[i] = 1 - pos[i];
			}
			return new ColorBlend(pos.Count) { Positions = pos.ToArray(), Colors = colors.ToArray() };
		}

		/// <summary>The stop factors (0..1, the share of the end colour), in ParseBlend's order.</summary>
		static float[] ParseFactors(XmlNode attrs, bool reverse)
		{
			List<float> factors = new List<float>();
			foreach (string stop in new StringList(Shape.GetAttr(attrs, "GradientColors", null), ';'))
				factors.Add(Math.Min(Math.Max(Value.GetFloatValue(new StringList(stop, ':').TryGetAt(2, "0"), 0), 0), 1));
			if (reverse)
			{
				// Reverses and inverts the factors so they line up with ParseBlend's reversed
				// positions. Factors 0, 0.4, 1 become 0, 0.6, 1.
				factors.Reverse();
				for (int i = 0; i < factors.Count; i++)
					factors[i] = 1 - factors[i];
			}
			return factors.ToArray();
		}
	}

	/// <summary>
	/// Shows a gradient filling an oval or a rectangle (ShapeTypeSource), for the gradient editor;
	/// a click or drag in it moves the gradient's centre there and tells the dialog (ValueChanged).
	/// </summary>
	public class GradientPreviewControl : Panel, TELTATRO.DataKit.IValueControl
	{
		GradientFile mGradient;

		public GradientPreviewControl()
		{
			// Double buffering keeps the repeated repaints during a drag from flickering.
			DoubleBuffered = true;
		}

		public GradientFile GradientFile { get { return mGradient; } set { mGradient = value; Invalidate(); } }
		public string ShapeTypeSource { get; set; }
		public Color PreviewColor { get; set; }
		public bool UseAltHotState { get; set; }
		public bool AlwaysUseAltHotState { get; set; }
		public object Value { get; set; }
		public event ValueEventHandler ValueChanged;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			MoveCenter(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			MoveCenter(e);
		}

		void MoveCenter(MouseEventArgs e)
		{
			Rectangle r = ClientRectangle;
			// Uses the same 8-pixel inset as OnPaint, so the centre fractions match the drawn
			// shape.
			r.Inflate(-8, -8);
			// Only a left-button press or drag inside the inset area moves the centre.
			if (mGradient == null || e.Button != MouseButtons.Left || !r.Contains(e.Location))
				return;
			// With a 116 by 116 client, the inset rectangle is (8, 8, 100, 100), and a click at
			// (58, 28) stores X 0.5 and Y 0.2. Invariant culture always writes a decimal point.
			Shape.SetAttr(mGradient.Root, "GradientCenterX", Math.Round((double)(e.X - r.X) / r.Width, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
			Shape.SetAttr(mGradient.Root, "GradientCenterY", Math.Round((double)(e.Y - r.Y) / r.Height, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
			Invalidate();
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}

		public void LoadPreview(GradientFile gradient)
		{
			GradientFile = gradient;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (mGradient == null)
				return;
			Rectangle r = ClientRectangle;
			r.Inflate(-8, -8);
			// Below two pixels per side, nothing is drawn.
			if (r.Width < 2 || r.Height < 2)
				return;
			using (GraphicsPath p = new GraphicsPath())
			{
				if (ShapeTypeSource == "Oval")
					p.AddEllipse(r);
				else
					p.AddRectangle(r);
				ShapePaintEventArgs se = new ShapePaintEventArgs(e, this);
				// CreateBrush returns null for non-gradient types. Then only the outline below is
				// drawn.
				using (Brush b = mGradient.CreateBrush(se, p))
				{
					if (b != null)
						e.Graphics.FillPath(b, p);
				}
				// An unset PreviewColor is empty, so the outline falls back to gray.
				using (Pen pen = new Pen(PreviewColor.IsEmpty ? Color.Gray : PreviewColor))
					e.Graphics.DrawPath(pen, p);
			}
		}
	}
}
