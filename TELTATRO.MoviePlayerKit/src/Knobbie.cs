using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TELTATRO.MoviePlayerKit
{
	public enum KnobbieHandle
	{
		None, NorthWest, North, NorthEast, East, SouthEast, South, SouthWest, West,
		Waypoint, Centerpoint, BezierAnchor, BezierRay, Tip, TextInsertion, TextContentInsertion
	}

	/// <summary>A handle of a selected shape: a box corner or edge, a line point, or a point to insert one.</summary>
	public class Knobbie
	{
		public const int Size = 7;
		readonly Shape mShape;

		public Knobbie(Shape shape, KnobbieHandle handle, PointF center)
		{
			mShape = shape;
			Handle = handle;
			Center = center;
			SourceIndex = -1;
			InsertIndex = -1;
		}

		public Shape Shape { get { return mShape; } }
		public KnobbieHandle Handle { get; private set; }
		public PointF Center { get; set; }
		/// <summary>The index of the point in Coordinates that this knobbie moves, or -1.</summary>
		public int SourceIndex { get; set; }
		/// <summary>The index a new point is inserted at from this knobbie, or -1.</summary>
		public int InsertIndex { get; set; }
		/// <summary>The head or tail of a connector line.</summary>
		public bool IsConnectorTip { get; set; }
		/// <summary>The point of a target a connector attaches to at this handle: Top, TopLeft … (Auto for the others).</summary>
		public string TargetPoint
		{
			get
			{
				switch (Handle)
				{
					case KnobbieHandle.North: return "Top";
					case KnobbieHandle.South: return "Bottom";
					case KnobbieHandle.East: return "Right";
					case KnobbieHandle.West: return "Left";
					case KnobbieHandle.NorthWest: return "TopLeft";
					case KnobbieHandle.NorthEast: return "TopRight";
					case KnobbieHandle.SouthWest: return "BottomLeft";
					case KnobbieHandle.SouthEast: return "BottomRight";
					default: return "Auto";
				}
			}
		}

		public bool CanDelete
		{
			get { return Handle == KnobbieHandle.Waypoint && mShape is PolygonShape && ((PolygonShape)mShape).Points.Count > 2; }
		}

		public Rectangle Bounds
		{
			get { return new Rectangle((int)Math.Round(Center.X) - Size / 2, (int)Math.Round(Center.Y) - Size / 2, Size, Size); }
		}

		public void Invalidate(Control view)
		{
			if (view != null)
				view.Invalidate();
		}

		public void Draw(Graphics g, bool hot)
		{
			Rectangle r = Bounds;
			Brush fill = hot ? Brushes.Yellow : Handle == KnobbieHandle.Centerpoint || Handle == KnobbieHandle.BezierRay ? Brushes.LightGray : Brushes.White;
			if (Handle == KnobbieHandle.Waypoint || Handle == KnobbieHandle.Centerpoint || Handle == KnobbieHandle.Tip)
			{
				g.FillEllipse(fill, r);
				g.DrawEllipse(Pens.Black, r);
			}
			else
			{
				g.FillRectangle(fill, r);
				g.DrawRectangle(Pens.Black, r);
			}
		}
	}

	/// <summary>Shapes that keep their distance to the image edges named in Anchors (Left, Top, Right, Bottom).</summary>
	public interface IAnchorableShape
	{
		bool ContainsAnchor(string name);
		void ToggleAnchor(string name);
	}

	/// <summary>An arrow outside an anchorable shape's edge that toggles the anchor of that side.</summary>
	public class AnchorIndicator
	{
		public AnchorIndicator(string direction, Rectangle bounds, bool on)
		{
			Direction = direction;
			Bounds = bounds;
			On = on;
		}

		public string Direction { get; private set; }
		public Rectangle Bounds { get; private set; }
		public bool On { get; private set; }

		public string ToolTipText
		{
			get { return (On ? "Remove anchor to the " : "Anchor to the ") + Direction.ToLowerInvariant() + " edge"; }
		}

		public static List<AnchorIndicator> Create(Shape shape)
		{
			List<AnchorIndicator> list = new List<AnchorIndicator>();
			IAnchorableShape a = shape as IAnchorableShape;
			if (a == null)
				return list;
			Rectangle r = Rectangle.Round(shape.DefiningRectangle);
			const int s = 9, d = 14;
			list.Add(new AnchorIndicator("Left", new Rectangle(r.Left - d - s, r.Top + r.Height / 2 - s / 2, s, s), a.ContainsAnchor("Left")));
			list.Add(new AnchorIndicator("Top", new Rectangle(r.Left + r.Width / 2 - s / 2, r.Top - d - s, s, s), a.ContainsAnchor("Top")));
			list.Add(new AnchorIndicator("Right", new Rectangle(r.Right + d, r.Top + r.Height / 2 - s / 2, s, s), a.ContainsAnchor("Right")));
			list.Add(new AnchorIndicator("Bottom", new Rectangle(r.Left + r.Width / 2 - s / 2, r.Bottom + d, s, s), a.ContainsAnchor("Bottom")));
			return list;
		}
	}

	/// <summary>
	/// The path of a moving shape: a cubic Bézier from Start to End whose control points are the
	/// first and last inner points (or the thirds of the line when there are none).
	/// </summary>
	public class BezierCurve
	{
		readonly List<Point> mPoints = new List<Point>();

		public BezierCurve(IEnumerable<PointF> points)
		{
			foreach (PointF p in points)
				mPoints.Add(Point.Round(p));
			if (mPoints.Count == 0)
				mPoints.Add(Point.Empty);
		}

		public Point Start { get { return mPoints[0]; } }
		public Point End { get { return mPoints[mPoints.Count - 1]; } }

		public Point ControlPoint1
		{
			get { return mPoints.Count > 2 ? mPoints[1] : Lerp(Start, End, 1 / 3f); }
		}

		public Point ControlPoint2
		{
			get { return mPoints.Count > 3 ? mPoints[mPoints.Count - 2] : mPoints.Count == 3 ? mPoints[1] : Lerp(Start, End, 2 / 3f); }
		}

		static Point Lerp(Point a, Point b, float t)
		{
			return Point.Round(new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t));
		}

		/// <summary>The point at t (0..1) on the curve.</summary>
		public PointF GetPoint(float t)
		{
			float u = 1 - t;
			Point p0 = Start, p1 = ControlPoint1, p2 = ControlPoint2, p3 = End;
			return new PointF(
				u * u * u * p0.X + 3 * u * u * t * p1.X + 3 * u * t * t * p2.X + t * t * t * p3.X,
				u * u * u * p0.Y + 3 * u * u * t * p1.Y + 3 * u * t * t * p2.Y + t * t * t * p3.Y);
		}

		/// <summary>A trajectory of one point (no move) leaves the shape drawn alone, without the curve.</summary>
		public bool ShouldDrawSelectedShape()
		{
			return Start != End || mPoints.Count > 1;
		}

		public void Draw(Graphics g, bool withHandles)
		{
			using (Pen pen = new Pen(Color.FromArgb(160, Color.SteelBlue), 2))
			{
				pen.DashStyle = DashStyle.Dash;
				pen.EndCap = LineCap.ArrowAnchor;
				g.DrawBezier(pen, Start, ControlPoint1, ControlPoint2, End);
				if (withHandles)
				{
					pen.EndCap = LineCap.Flat;
					g.DrawLine(pen, Start, ControlPoint1);
					g.DrawLine(pen, End, ControlPoint2);
				}
			}
		}

		/// <summary>Draws the trajectory of the shape in trajectory mode, with a ghost of the shape at the end.</summary>
		public bool TryDrawCode(ShapePaintEventArgs se, Shape shape, bool ghostAtStart, bool withHandles)
		{
			if (se == null || shape == null)
				return false;
			Graphics g = se.InnerContext.InnerGraphics;
			Draw(g, withHandles);
			RectangleF r = shape.DefiningRectangle;
			Point at = ghostAtStart ? Start : End;
			using (Pen pen = new Pen(Color.Gray, 1))
			{
				pen.DashStyle = DashStyle.Dot;
				g.DrawRectangle(pen, at.X, at.Y, r.Width, r.Height);
			}
			return true;
		}
	}
}
