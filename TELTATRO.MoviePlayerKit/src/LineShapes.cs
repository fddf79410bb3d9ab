using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>Head and Tail are the End and Start of a line's arrow heads as some outputs name them.</summary>
	public enum ArrowPosition { Start, End, OffsetFromEnd, Head = End, Tail = Start }

	/// <summary>An arrow head on the segment Start→End: its tip at End (a head) or at Start (a tail).</summary>
	public class ArrowHead
	{
		public ArrowHead(float x0, float y0, float x1, float y1, ArrowPosition position, bool isHead)
		{
			Start = new PointF(x0, y0);
			End = new PointF(x1, y1);
			Position = position;
			IsHead = isHead;
			Length = 12;
			CenterLength = 12;
			Width = 12;
			FillColor = Color.Black;
			LineColor = Color.Black;
		}

		public PointF Start { get; set; }
		public PointF End { get; set; }
		public ArrowPosition Position { get; set; }
		public bool IsHead { get; set; }
		public float Length { get; set; }
		public float CenterLength { get; set; }
		public float Width { get; set; }
		public Color FillColor { get; set; }
		public Color LineColor { get; set; }
		/// <summary>The bend of the sides from the tip to the barbs, left and right of the way: × the side's length, outwards when positive.</summary>
		public float TopSideCurve { get; set; }
		public float BottomSideCurve { get; set; }

		/// <summary>The direction from a to b in degrees.</summary>
		public double LineSlope(PointF a, PointF b)
		{
			return Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI;
		}

		/// <summary>Tip, barb, notch, barb, around the tip on the line.</summary>
		public GraphicsPath GraphicsPath
		{
			get
			{
				bool atEnd = IsHead ? Position != ArrowPosition.Start : Position == ArrowPosition.End;
				PointF tip = atEnd ? End : Start;
				PointF from = atEnd ? Start : End;
				double a = Math.Atan2(tip.Y - from.Y, tip.X - from.X);
				float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
				Func<float, float, PointF> at = (back, side) => new PointF(tip.X - cos * back - sin * side, tip.Y - sin * back + cos * side);
				GraphicsPath p = new GraphicsPath();
				PointF bottom = at(Length, Width / 2), top = at(Length, -Width / 2);
				if (TopSideCurve == 0 && BottomSideCurve == 0)
					p.AddPolygon(new[] { tip, bottom, at(CenterLength, 0), top });
				else
				{
					Curves.AddBentLine(p, tip, bottom, BottomSideCurve);
					p.AddLines(new[] { bottom, at(CenterLength, 0), top });
					Curves.AddBentLine(p, top, tip, TopSideCurve);
					p.CloseFigure();
				}
				return p;
			}
		}

		public RectangleF GetBounds()
		{
			using (GraphicsPath p = GraphicsPath)
				return p.GetBounds();
		}

		public void Draw(Graphics g)
		{
			using (GraphicsPath p = GraphicsPath)
			using (Brush b = new SolidBrush(FillColor))
			using (Pen pen = new Pen(LineColor))
			{
				g.FillPath(b, p);
				g.DrawPath(pen, p);
			}
		}

		public void Draw(ShapePaintEventArgs se)
		{
			Draw(se.InnerContext.InnerGraphics);
		}
	}

	public class ArrowHeadCollection : List<ArrowHead>
	{
	}

	/// <summary>A shape given by the points of Coordinates ("x,y,x,y…", absolute).</summary>
	public class PolygonShape : Shape
	{
		List<PointF> mPoints;

		public PolygonShape(XmlNode src) : base(src) { }

		public static void SetDefaults(XmlNode node)
		{
			Defaults.Set(node, "LineWidth", "3", "LineColor", "#c00000", "BackgroundColor", "#ffffff");
		}

		public override void SetInitialProperties() { SetDefaults(mSource); }

		/// <summary>Only the line symbols set in a row (shape kinds, as Star) have a distance between them; Wave, ZigZag and Spiral are one line.</summary>
		public static bool SupportsLineSymbolGap(string symbol)
		{
			return SymbolKind(symbol, null) != null;
		}

		/// <summary>The kind a row symbol is drawn as, over the line's own node (its TipCount, DipLength … shape it).</summary>
		internal static Shape SymbolKind(string symbol, XmlNode node)
		{
			switch (symbol)
			{
				case "Star": return new StarShape(node);
				case "Triangle": return new TriangleShape(node);
				case "Xagon": return new XagonShape(node);
				case "Quadrilateral": return new QuadrilateralShape(node);
				case "Rectangle": return new RectangleShape(node);
			}
			return null;
		}

		public List<PointF> Points
		{
			get
			{
				if (mPoints == null)
				{
					mPoints = new List<PointF>();
					float[] c = ParseFloats(GetAttr(mSource, "Coordinates", null));
					for (int i = 0; i + 1 < c.Length; i += 2)
						mPoints.Add(new PointF(c[i], c[i + 1]));
					// A new split arrow keeps its points in its Tail, Body and Head children.
					foreach (string part in c.Length == 0 ? new[] { "Tail", "Body", "Head" } : new string[0])
					{
						XmlNode n = mSource.SelectSingleNode(part);
						if (n != null && GetAttr(n, "X", null) != null)
							mPoints.Add(new PointF(GetFloat(n, "X", 0), GetFloat(n, "Y", 0)));
					}
				}
				return mPoints;
			}
		}

		/// <summary>The points the line goes through: with LineType right-angle, an elbow between each two.</summary>
		protected List<PointF> DrawnPoints
		{
			get
			{
				List<PointF> p = Points;
				if (IsClosed || !string.Equals(Style.LineType, "right-angle", StringComparison.OrdinalIgnoreCase))
					return p;
				List<PointF> d = new List<PointF>();
				for (int i = 0; i < p.Count; i++)
				{
					if (i > 0 && p[i].X != p[i - 1].X && p[i].Y != p[i - 1].Y)
						d.Add(new PointF(p[i].X, p[i - 1].Y));
					d.Add(p[i]);
				}
				return d;
			}
		}

		protected override void OnInit()
		{
			mPoints = null;
		}

		protected virtual bool IsClosed { get { return true; } }
		protected bool IsCurve { get { return string.Equals(Style.LineType, "curve", StringComparison.OrdinalIgnoreCase); } }

		public override RectangleF DefiningRectangle
		{
			get
			{
				List<PointF> p = Points;
				if (p.Count == 0)
					return RectangleF.Empty;
				float x0 = p[0].X, y0 = p[0].Y, x1 = x0, y1 = y0;
				foreach (PointF q in p)
				{
					x0 = Math.Min(x0, q.X); y0 = Math.Min(y0, q.Y);
					x1 = Math.Max(x1, q.X); y1 = Math.Max(y1, q.Y);
				}
				return RectangleF.FromLTRB(x0, y0, x1, y1);
			}
		}

		protected override void AddOutline(GraphicsPath path, RectangleF r)
		{
			PointF[] p = DrawnPoints.ToArray();
			if (p.Length < 2)
				return;
			if (IsCurve)
			{
				if (IsClosed) path.AddClosedCurve(p); else path.AddCurve(p);
			}
			else if (IsClosed)
				path.AddPolygon(p);
			else
				path.AddLines(p);
		}

		protected override bool FillsPath { get { return IsClosed; } }
		public override bool SupportsText { get { return IsClosed; } }

		protected void WriteCoordinates(PropertyBag bag, IEnumerable<PointF> points)
		{
			List<float> c = new List<float>();
			foreach (PointF p in points)
			{
				c.Add((float)Math.Round(p.X, 2));
				c.Add((float)Math.Round(p.Y, 2));
			}
			bag["attribute", "Coordinates"] = FormatFloats(c);
		}

		/// <summary>Moves every point; a size change stretches the points over the bounds.</summary>
		public override void Reshape(PropertyBag bag, int dx, int dy, int dw, int dh)
		{
			RectangleF r = DefiningRectangle;
			float sx = r.Width > 0 ? (r.Width + dw) / r.Width : 1, sy = r.Height > 0 ? (r.Height + dh) / r.Height : 1;
			List<PointF> pts = new List<PointF>();
			foreach (PointF p in Points)
				pts.Add(new PointF(r.X + dx + (p.X - r.X) * sx, r.Y + dy + (p.Y - r.Y) * sy));
			WriteCoordinates(bag, pts);
		}

		public override void Scale(float sx, float sy)
		{
			List<PointF> pts = new List<PointF>();
			foreach (PointF p in Points)
				pts.Add(new PointF(p.X * sx, p.Y * sy));
			PropertyBag bag = new PropertyBag();
			WriteCoordinates(bag, pts);
			ReadBag(bag);
		}

		/// <summary>A Waypoint per point, and a Centerpoint between each pair for inserting one.</summary>
		protected override void CreateKnobbies()
		{
			mKnobbies.Clear();
			mInsertKnobbies.Clear();
			List<PointF> p = Points;
			for (int i = 0; i < p.Count; i++)
			{
				Knobbie k = new Knobbie(this, KnobbieHandle.Waypoint, p[i]);
				k.SourceIndex = i;
				k.IsConnectorTip = !IsClosed && (i == 0 || i == p.Count - 1);
				mKnobbies.Add(k);
			}
			int n = IsClosed ? p.Count : p.Count - 1;
			for (int i = 0; i < n && p.Count > 1; i++)
			{
				PointF a = p[i], b = p[(i + 1) % p.Count];
				Knobbie k = new Knobbie(this, KnobbieHandle.Centerpoint, new PointF((a.X + b.X) / 2, (a.Y + b.Y) / 2));
				k.SourceIndex = i;
				k.InsertIndex = i + 1;
				mInsertKnobbies.Add(k);
			}
		}

		public override Knobbie AddKnobbie(Knobbie after, int x, int y)
		{
			int index = after == null || after.InsertIndex < 0 ? Points.Count : after.InsertIndex;
			PropertyBag bag = new PropertyBag();
			InsertKnobbie(bag, index, x, y);
			ReadBag(bag);
			return index < mKnobbies.Count ? mKnobbies[index] : null;
		}

		public override void InsertKnobbie(PropertyBag bag, int index, int x, int y)
		{
			List<PointF> pts = new List<PointF>(Points);
			pts.Insert(Math.Min(Math.Max(index, 0), pts.Count), new PointF(x, y));
			WriteCoordinates(bag, pts);
		}

		public override void DeleteKnobbie(PropertyBag bag, Knobbie knobbie)
		{
			List<PointF> pts = new List<PointF>(Points);
			if (knobbie == null || knobbie.SourceIndex < 0 || knobbie.SourceIndex >= pts.Count || pts.Count <= 2)
				return;
			pts.RemoveAt(knobbie.SourceIndex);
			WriteCoordinates(bag, pts);
		}

		/// <summary>Drops the inner points that lie on the straight line between their neighbours.</summary>
		public override void DeleteExtraKnobbies(PropertyBag bag)
		{
			List<PointF> pts = new List<PointF>(Points);
			for (int i = pts.Count - 2; i >= 1; i--)
			{
				PointF a = pts[i - 1], b = pts[i], c = pts[i + 1];
				if (Math.Abs((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) < 1)
					pts.RemoveAt(i);
			}
			WriteCoordinates(bag, pts);
		}
	}

	/// <summary>Polylines (open, with arrow heads and connectable ends) and polygons (closed).</summary>
	public class PolylinePolygonShape : PolygonShape
	{
		public PolylinePolygonShape(XmlNode src) : base(src) { }

		public static new void SetDefaults(XmlNode node)
		{
			Defaults.Set(node, "Type", "Polyline", "LineWidth", "3", "LineColor", "#c00000", "ArrowHeadLength", "12", "ArrowHeadCenterLength", "12", "ArrowHeadColor", "#c00000");
		}

		public override void SetInitialProperties() { SetDefaults(mSource); }

		protected override bool IsClosed { get { return GetAttr(mSource, "Type", "Polyline") == "Polygon"; } }
		public override bool IsConnectorSourceCandidate { get { return !IsClosed; } }
		public override bool IsConnectorTargetCandidate { get { return IsClosed; } }

		ArrowHead NewArrow(PointF a, PointF b, ArrowPosition pos, bool head)
		{
			ArrowHead h = new ArrowHead(a.X, a.Y, b.X, b.Y, pos, head);
			float lw = Math.Max(Style.LineWidth, 1);
			h.Length = GetFloat(mSource, "ArrowHeadLength", 4 * lw);
			h.CenterLength = GetFloat(mSource, "ArrowHeadCenterLength", h.Length);
			h.Width = GetFloat(mSource, "ArrowHeadWidth", h.Length);
			h.FillColor = Style.Alpha(head ? Style.ArrowHeadColor : Style.ArrowTailColor);
			h.LineColor = h.FillColor;
			return h;
		}

		/// <summary>The head at the last point, unless ArrowHeads is "none".</summary>
		public virtual ArrowHeadCollection ArrowHeads
		{
			get
			{
				ArrowHeadCollection c = new ArrowHeadCollection();
				List<PointF> p = DrawnPoints;
				string mode = GetAttr(mSource, "ArrowHeads", GetAttr(mSource, "ArrowHeadLength", null) != null ? "end" : "none");
				if (!IsClosed && p.Count > 1 && mode != "none" && mode != "start")
					c.Add(NewArrow(p[p.Count - 2], p[p.Count - 1], ArrowPosition.Head, true));
				return c;
			}
		}

		/// <summary>The tail at the first point, for ArrowHeads "ends" or "start".</summary>
		public virtual ArrowHeadCollection ArrowTails
		{
			get
			{
				ArrowHeadCollection c = new ArrowHeadCollection();
				List<PointF> p = DrawnPoints;
				string mode = GetAttr(mSource, "ArrowHeads", "end");
				if (!IsClosed && p.Count > 1 && (mode == "ends" || mode == "start"))
					c.Add(NewArrow(p[0], p[1], ArrowPosition.Tail, false));
				return c;
			}
		}

		protected internal override void Paint(Graphics g, Image image, string state, Point imagePosition)
		{
			if (LineSymbol == null)
				base.Paint(g, image, state, imagePosition);
			else
				PaintSymbols(g, state);
			foreach (ArrowHead h in ArrowHeads)
				h.Draw(g);
			foreach (ArrowHead h in ArrowTails)
				h.Draw(g);
		}

		/// <summary>Line symbols, too, are this drawing's own.</summary>
		public override bool NeedsPrecompile()
		{
			return base.NeedsPrecompile() || LineSymbol != null;
		}

		/// <summary>The decoration of an open line (LineSymbol), null for none.</summary>
		string LineSymbol
		{
			get
			{
				string s = GetAttr(mSource, "LineSymbol", null);
				return IsClosed || string.IsNullOrEmpty(s) || s == "None" ? null : s;
			}
		}

		/// <summary>The line flattened to points, with each point's distance along the line.</summary>
		List<PointF> FlatPoints(List<float> at)
		{
			List<PointF> pts = new List<PointF>();
			using (GraphicsPath flat = CreateLinePath() ?? (GraphicsPath)GraphicsPath.Clone())
			{
				flat.Flatten();
				if (flat.PointCount > 0)
					pts.AddRange(flat.PathPoints);
			}
			for (int i = 0; i < pts.Count; i++)
				at.Add(i == 0 ? 0 : at[i - 1] + (float)Math.Sqrt((pts[i].X - pts[i - 1].X) * (pts[i].X - pts[i - 1].X) + (pts[i].Y - pts[i - 1].Y) * (pts[i].Y - pts[i - 1].Y)));
			return pts;
		}

		/// <summary>The point s along the line and the line's direction there (a unit vector).</summary>
		static PointF PointAt(List<PointF> pts, List<float> at, float s, out PointF dir)
		{
			int i = 0;
			while (i < pts.Count - 2 && (at[i + 1] < s || at[i + 1] == at[i]))
				i++;
			float len = at[i + 1] - at[i], t = len > 0 ? Math.Min(Math.Max((s - at[i]) / len, 0), 1) : 0;
			PointF a = pts[i], b = pts[i + 1];
			dir = len > 0 ? new PointF((b.X - a.X) / len, (b.Y - a.Y) / len) : new PointF(1, 0);
			return new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
		}

		/// <summary>The symbol's size: LineSymbolWidth × LineSymbolHeight, pixels or a percentage of the line's length.</summary>
		SizeF SymbolSize(float length)
		{
			return new SizeF(Math.Max(Style.GetLength("LineSymbolWidth", length, 20), 2), Math.Max(Style.GetLength("LineSymbolHeight", length, 20), 0));
		}

		/// <summary>
		/// The line drawn with its symbol in place of the stroke: Wave, ZigZag and Spiral bend it,
		/// a period LineSymbolWidth long and LineSymbolHeight across; a row symbol (a shape kind)
		/// is set along it at that size, LineSymbolGap apart (pixels or a percentage of the width),
		/// filled like the shape and outlined with its line (or in its Inner* fill, line colour and width).
		/// </summary>
		void PaintSymbols(Graphics g, string state)
		{
			List<float> at = new List<float>();
			List<PointF> pts = FlatPoints(at);
			if (pts.Count < 2)
				return;
			float total = at[at.Count - 1];
			SizeF size = SymbolSize(total);
			float w = size.Width, h = size.Height;
			Style st = Style;
			PointF dir;
			using (Pen pen = st.CreatePen(state))
			{
				Shape kind = SymbolKind(LineSymbol, mSource);
				if (kind != null)
				{
					// The symbol options' Inner Appearance: the symbols' own fill, line colour and width.
					Color fill = Style.ParseColor(GetAttr(mSource, "InnerBackgroundColor", null), Color.Empty);
					string innerLine = GetAttr(mSource, "InnerLineColor", null);
					if (innerLine != null)
						pen.Color = st.Alpha(Style.ParseColor(innerLine, pen.Color));
					pen.Width = GetFloat(mSource, "InnerLineWidth", pen.Width);
					bool outlined = GetFloat(mSource, "InnerLineWidth", st.LineWidth) > 0;
					float gap = Math.Max(st.GetLength("LineSymbolGap", w, 0), 0);
					for (float s = w / 2; s <= Math.Max(total - w / 2, w / 2) + 0.01f; s += w + gap)
					{
						PointF p = PointAt(pts, at, s, out dir);
						using (GraphicsPath sp = new GraphicsPath())
						using (Matrix m = new Matrix())
						{
							kind.AddOutlineTo(sp, new RectangleF(-w / 2, -h / 2, w, h));
							m.Translate(p.X, p.Y);
							m.Rotate((float)(Math.Atan2(dir.Y, dir.X) * 180 / Math.PI));
							sp.Transform(m);
							if (!fill.IsEmpty)
								using (Brush b = new SolidBrush(st.Alpha(fill)))
									g.FillPath(b, sp);
							else if (st.PaintsBackground)
								using (Brush b = st.CreateBrush(sp.GetBounds(), state))
									g.FillPath(b, sp);
							if (outlined)
								g.DrawPath(pen, sp);
						}
					}
					return;
				}
				List<PointF> line = new List<PointF>();
				float r = h / 2;
				for (float s = 0; s <= total + 0.5f; s += 1)
				{
					double phase = 2 * Math.PI * Math.Min(s, total) / w;
					float along = Math.Min(s, total), across;
					if (LineSymbol == "ZigZag")
						across = r * (float)(2 / Math.PI * Math.Asin(Math.Sin(phase)));
					else if (LineSymbol == "Spiral")
					{
						// Loops: a turn of radius r rolled along the line.
						across = r * (float)Math.Sin(phase);
						along += r * (1 - (float)Math.Cos(phase));
					}
					else
						across = r * (float)Math.Sin(phase);
					PointF p = PointAt(pts, at, along, out dir);
					line.Add(new PointF(p.X + dir.Y * across, p.Y - dir.X * across));
				}
				if (line.Count > 1 && pen.Width > 0)
					g.DrawLines(pen, line.ToArray());
			}
		}

		public override Rectangle GetDisplayRect()
		{
			Rectangle r = base.GetDisplayRect();
			if (LineSymbol != null)
			{
				List<float> at = new List<float>();
				FlatPoints(at);
				SizeF s = SymbolSize(at.Count > 0 ? at[at.Count - 1] : 0);
				int d = (int)Math.Ceiling(s.Width + s.Height) / 2;
				r.Inflate(d, d);
			}
			return r;
		}

		/// <summary>Ends connected through HeadTarget/TailTarget follow the centre of their target's edge.</summary>
		public override void Route()
		{
			PropertyBag bag = new PropertyBag();
			UpdateOutgoingConnectors(bag);
			if (bag.Count > 0)
				ReadBag(bag);
		}

		public override void UpdateOutgoingConnectors(PropertyBag bag)
		{
			List<PointF> pts = new List<PointF>(Points);
			if (pts.Count < 2)
				return;
			bool changed = false;
			Shape head = FindTarget(GetAttr(mSource, "HeadTarget", null));
			if (head != null)
			{
				pts[pts.Count - 1] = EdgePoint(head, pts[pts.Count - 2], GetAttr(mSource, "HeadTargetPoint", null));
				changed = true;
			}
			Shape tail = FindTarget(GetAttr(mSource, "TailTarget", null));
			if (tail != null)
			{
				pts[0] = EdgePoint(tail, pts[1], GetAttr(mSource, "TailTargetPoint", null));
				changed = true;
			}
			if (changed && !pts.SequenceEqual(Points))
				WriteCoordinates(bag, pts);
		}

		/// <summary>The named point of the target's box (Center, Top, TopLeft …), or for Auto where the line from the other end meets the box.</summary>
		static PointF EdgePoint(Shape target, PointF from, string targetPoint)
		{
			RectangleF r = target.DefiningRectangle;
			PointF c = new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
			switch (targetPoint)
			{
				case "Center": return c;
				case "Top": return new PointF(c.X, r.Top);
				case "Bottom": return new PointF(c.X, r.Bottom);
				case "Left": return new PointF(r.Left, c.Y);
				case "Right": return new PointF(r.Right, c.Y);
				case "TopLeft": return new PointF(r.Left, r.Top);
				case "TopRight": return new PointF(r.Right, r.Top);
				case "BottomLeft": return new PointF(r.Left, r.Bottom);
				case "BottomRight": return new PointF(r.Right, r.Bottom);
			}
			float dx = from.X - c.X, dy = from.Y - c.Y;
			if (dx == 0 && dy == 0)
				return c;
			float t = Math.Min(dx == 0 ? float.MaxValue : Math.Abs(r.Width / 2 / dx), dy == 0 ? float.MaxValue : Math.Abs(r.Height / 2 / dy));
			return new PointF(c.X + dx * Math.Min(t, 1), c.Y + dy * Math.Min(t, 1));
		}

		/// <summary>Connects the end of the knobbie (head if it is the last point) to target, or disconnects it when target is null.</summary>
		public override void Connect(PropertyBag sourceBag, PropertyBag targetBag, Knobbie knobbie, Shape target, Knobbie targetKnobbie)
		{
			if (knobbie == null)
				return;
			bool head = knobbie.SourceIndex == Points.Count - 1;
			string prefix = head ? "Head" : "Tail";
			if (target == null)
			{
				sourceBag["attribute", prefix + "Target"] = null;
				sourceBag["attribute", prefix + "TargetPoint"] = null;
				return;
			}
			sourceBag["attribute", prefix + "Target"] = target.AquireName();
			if (targetKnobbie != null)
				sourceBag["attribute", prefix + "TargetPoint"] = targetKnobbie.TargetPoint;
			if (targetBag != null)
				targetBag["attribute", "Name"] = target.AquireName();
		}

		public override void UpdateOutgoingConnectors()
		{
			Route();
			base.UpdateOutgoingConnectors();
		}
	}

	/// <summary>The path a shape is animated along, edited as a polyline in trajectory mode.</summary>
	public class TrajectoryPolylinePolygonShape : PolylinePolygonShape
	{
		public TrajectoryPolylinePolygonShape(XmlNode src) : base(src) { }
	}

	/// <summary>A line with a head at its end always.</summary>
	public class ArrowShape : PolylinePolygonShape
	{
		public ArrowShape(XmlNode src) : base(src) { }
		protected override bool IsClosed { get { return false; } }

		/// <summary>
		/// The line there and back (so that closing its figure adds nothing), then its heads: the
		/// compilers draw an arrow from this outline alone. Hit tests take the heads in too.
		/// </summary>
		protected override void AddOutline(GraphicsPath path, RectangleF r)
		{
			PointF[] p = DrawnPoints.ToArray();
			if (p.Length < 2)
				return;
			PointF[] back = p.Reverse().ToArray();
			if (IsCurve)
			{
				path.AddCurve(p);
				path.AddCurve(back);
			}
			else
				path.AddLines(p.Concat(back.Skip(1)).ToArray());
			foreach (ArrowHead h in ArrowHeads.Concat(ArrowTails))
				using (GraphicsPath hp = h.GraphicsPath)
					path.AddPath(hp, false);
		}

		/// <summary>The editor strokes the line alone and fills the heads in their own colour.</summary>
		protected override GraphicsPath CreateLinePath()
		{
			GraphicsPath line = new GraphicsPath();
			RectangleF r = DefiningRectangle;
			base.AddOutline(line, r);
			if (Rotation != 0)
				using (Matrix m = new Matrix())
				{
					m.RotateAt(Rotation, new PointF(r.X + r.Width / 2, r.Y + r.Height / 2));
					line.Transform(m);
				}
			return line;
		}

		public override ArrowHeadCollection ArrowHeads
		{
			get
			{
				ArrowHeadCollection c = base.ArrowHeads;
				List<PointF> p = Points;
				if (c.Count == 0 && p.Count > 1)
				{
					SetAttr(mSource, "ArrowHeads", "end");
					c = base.ArrowHeads;
				}
				foreach (ArrowHead h in c)
				{
					h.TopSideCurve = GetFloat(mSource, "TopSideCurveFactor", 0);
					h.BottomSideCurve = GetFloat(mSource, "BottomSideCurveFactor", 0);
				}
				// HeadRotation turns the head about its tip, in degrees clockwise.
				double turn = GetFloat(mSource, "HeadRotation", 0) * Math.PI / 180;
				foreach (ArrowHead h in turn == 0 ? new ArrowHeadCollection() : c)
				{
					float x = h.Start.X - h.End.X, y = h.Start.Y - h.End.Y;
					h.Start = new PointF(h.End.X + x * (float)Math.Cos(turn) - y * (float)Math.Sin(turn), h.End.Y + x * (float)Math.Sin(turn) + y * (float)Math.Cos(turn));
				}
				return c;
			}
		}
	}

	/// <summary>An arrow drawn in three parts, Tail, Body and Head children, each with its own look.</summary>
	public class SplitArrowShape : ArrowShape
	{
		public SplitArrowShape(XmlNode src) : base(src) { }

		protected internal override void Paint(Graphics g, Image image, string state, Point imagePosition)
		{
			base.Paint(g, image, state, imagePosition);
			foreach (string part in new[] { "Tail", "Body", "Head" })
			{
				XmlNode n = mSource.SelectSingleNode(part);
				if (n == null)
					continue;
				Color c = Style.ParseColor(GetAttr(n, "LineColor", null), Color.Empty);
				if (c.IsEmpty)
					continue;
				List<PointF> p = Points;
				if (p.Count < 2)
					continue;
				int i = part == "Tail" ? 0 : part == "Head" ? p.Count - 2 : (p.Count - 1) / 2;
				using (Pen pen = new Pen(c, Math.Max(Style.LineWidth, 1)))
					g.DrawLine(pen, p[i], p[i + 1]);
			}
		}
	}
}
