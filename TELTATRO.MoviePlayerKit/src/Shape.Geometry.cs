using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	public partial class Shape
	{
		#region Geometry

		/// <summary>The unrotated box the shape is laid out in: X, Y, Width, Height.</summary>
		public virtual RectangleF DefiningRectangle
		{
			get { return new RectangleF(GetFloat(mSource, "X", 0), GetFloat(mSource, "Y", 0), GetFloat(mSource, "Width", 100), GetFloat(mSource, "Height", 50)); }
		}

		/// <summary>Degrees, clockwise around the centre of the defining rectangle.</summary>
		public int Rotation
		{
			get { return SupportsRotation ? (int)Math.Round(GetFloat(mSource, "Rotate", 0)) : 0; }
		}

		/// <summary>Adds the kind's outline, unrotated, to the path.</summary>
		protected virtual void AddOutline(GraphicsPath path, RectangleF r)
		{
			path.AddRectangle(r);
		}

		/// <summary>The kind's outline in r, for a line symbol drawn as this kind.</summary>
		internal void AddOutlineTo(GraphicsPath path, RectangleF r)
		{
			AddOutline(path, r);
		}

		/// <summary>The outline, rotated, in shape coordinates.</summary>
		public GraphicsPath GraphicsPath
		{
			get
			{
				if (mPath == null)
				{
					mPath = new GraphicsPath();
					RectangleF r = DefiningRectangle;
					AddOutline(mPath, r);
					if (Rotation != 0)
					{
						using (Matrix m = new Matrix())
						{
							m.RotateAt(Rotation, new PointF(r.X + r.Width / 2, r.Y + r.Height / 2));
							mPath.Transform(m);
						}
					}
				}
				return mPath;
			}
		}

		public RectangleF GetPathBounds()
		{
			return GraphicsPath.PointCount == 0 ? DefiningRectangle : GraphicsPath.GetBounds();
		}

		/// <summary>The pixels the shape touches: the path with its line and shadow.</summary>
		public virtual Rectangle GetDisplayRect()
		{
			RectangleF r = GetPathBounds();
			int lw = Style.LineWidth;
			r.Inflate(lw / 2f + 1, lw / 2f + 1);
			if (Style.EnableShadow)
			{
				RectangleF s = r;
				s.Offset(Style.ShadowDX, Style.ShadowDY);
				r = RectangleF.Union(r, s);
			}
			if (Style.EnableZoomEffect && !ZoomEffectOffset.IsEmpty)
			{
				RectangleF v = r;
				v.Offset(ZoomEffectOffset);
				v.Inflate(Style.ZoomEffectLineWidth, Style.ZoomEffectLineWidth);
				r = RectangleF.Union(r, v);
			}
			return Rectangle.Ceiling(r);
		}

		/// <summary>The display rectangle clipped to the image, or empty when the shape lies outside it.</summary>
		public RectangleF ComputeCoveredRectangle(RectangleF imageRectangle)
		{
			RectangleF r = GetDisplayRect();
			r.Intersect(imageRectangle);
			return r;
		}

		/// <summary>The box the text is laid out in: the defining rectangle less line and padding.</summary>
		public virtual RectangleF TextBounds
		{
			get
			{
				RectangleF r = DefiningRectangle;
				float lw = Style.LineWidth;
				r = RectangleF.FromLTRB(r.Left + Style.PaddingLeft + lw, r.Top + Style.PaddingTop + lw, r.Right - Style.PaddingRight - lw, r.Bottom - Style.PaddingBottom - lw);
				if (r.Width < 0) r.Width = 0;
				if (r.Height < 0) r.Height = 0;
				return r;
			}
		}

		/// <summary>Hit test in shape coordinates: inside the outline or on its line.</summary>
		public virtual bool Contains(Point p)
		{
			GraphicsPath path = GraphicsPath;
			if (path.PointCount == 0)
				return false;
			if (FillsPath && path.IsVisible(p))
				return true;
			using (Pen pen = new Pen(Color.Black, Math.Max(Style.LineWidth, 6)))
				return path.IsOutlineVisible(p, pen);
		}

		/// <summary>The outline that is filled, or null for open line kinds.</summary>
		public GraphicsPath FillPath
		{
			get { return FillsPath ? GraphicsPath : null; }
		}

		/// <summary>False for open line kinds, which are hit only on the line.</summary>
		protected virtual bool FillsPath { get { return true; } }

		/// <summary>Where the action point of the shape is, relative to its position (the cursor's hot spot).</summary>
		public virtual Point GetHotSpotOffset()
		{
			return Point.Empty;
		}

		/// <summary>Puts into the bag the attributes that move the shape by dx,dy and grow it by dw,dh.</summary>
		public virtual void Reshape(PropertyBag bag, int dx, int dy, int dw, int dh)
		{
			RectangleF r = DefiningRectangle;
			bag["attribute", "X"] = Fmt(r.X + dx);
			bag["attribute", "Y"] = Fmt(r.Y + dy);
			if (dw != 0 || dh != 0)
			{
				bag["attribute", "Width"] = Fmt(Math.Max(r.Width + dw, 1));
				bag["attribute", "Height"] = Fmt(Math.Max(r.Height + dh, 1));
			}
		}

		/// <summary>Moves the shape so its path bounds start at x,y.</summary>
		public void Normalize(int x, int y)
		{
			RectangleF r = GetPathBounds();
			PropertyBag bag = new PropertyBag();
			Reshape(bag, (int)Math.Round(x - r.X), (int)Math.Round(y - r.Y), 0, 0);
			ReadBag(bag);
		}

		/// <summary>Scales position and size (as for palette thumbnails).</summary>
		public virtual void Scale(float sx, float sy)
		{
			RectangleF r = DefiningRectangle;
			SetAttr(mSource, "X", Fmt(r.X * sx));
			SetAttr(mSource, "Y", Fmt(r.Y * sy));
			SetAttr(mSource, "Width", Fmt(r.Width * sx));
			SetAttr(mSource, "Height", Fmt(r.Height * sy));
			Reinit();
		}

		#endregion

		#region Knobbies

		public List<Knobbie> Knobbies { get { return mKnobbies; } }
		public List<Knobbie> InsertKnobbies { get { return mInsertKnobbies; } }

		public int SelectedKnobbie
		{
			get { return mSelectedKnobbie; }
			set { mSelectedKnobbie = value; }
		}

		public Knobbie SelectedKnobbieObject
		{
			get { return mSelectedKnobbie >= 0 && mSelectedKnobbie < mKnobbies.Count ? mKnobbies[mSelectedKnobbie] : null; }
		}

		/// <summary>The handles: the eight box handles for box kinds.</summary>
		protected virtual void CreateKnobbies()
		{
			mKnobbies.Clear();
			mInsertKnobbies.Clear();
			RectangleF r = DefiningRectangle;
			float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.NorthWest, new PointF(r.Left, r.Top)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.North, new PointF(cx, r.Top)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.NorthEast, new PointF(r.Right, r.Top)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.East, new PointF(r.Right, cy)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.SouthEast, new PointF(r.Right, r.Bottom)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.South, new PointF(cx, r.Bottom)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.SouthWest, new PointF(r.Left, r.Bottom)));
			mKnobbies.Add(new Knobbie(this, KnobbieHandle.West, new PointF(r.Left, cy)));
		}

		public Knobbie GetKnobbieFromPoint(Point p)
		{
			for (int i = mKnobbies.Count - 1; i >= 0; i--)
			{
				if (mKnobbies[i].Bounds.Contains(p))
					return mKnobbies[i];
			}
			foreach (Knobbie k in mInsertKnobbies)
			{
				if (k.Bounds.Contains(p))
					return k;
			}
			return null;
		}

		/// <summary>Adds a point after the knobbie's point (line kinds); returns the new knobbie.</summary>
		public virtual Knobbie AddKnobbie(Knobbie after, int x, int y)
		{
			return null;
		}

		/// <summary>Puts into the bag the coordinates with a new point at index (line kinds).</summary>
		public virtual void InsertKnobbie(PropertyBag bag, int index, int x, int y)
		{
		}

		/// <summary>Puts into the bag the coordinates without the knobbie's point (line kinds).</summary>
		public virtual void DeleteKnobbie(PropertyBag bag, Knobbie knobbie)
		{
		}

		/// <summary>Puts into the bag the coordinates without points that lie on a straight line.</summary>
		public virtual void DeleteExtraKnobbies(PropertyBag bag)
		{
		}

		#endregion

		#region Connectors and anchors

		/// <summary>The shape a line's head or tail is connected to, by its Name.</summary>
		protected Shape FindTarget(string name)
		{
			if (string.IsNullOrEmpty(name) || mShapes == null)
				return null;
			foreach (Shape s in mShapes)
			{
				if (s != this && GetAttr(s.XmlSource, "Name", null) == name)
					return s;
			}
			return null;
		}

		/// <summary>Lines of the collection whose head or tail is connected to this shape.</summary>
		public List<Shape> GetIncomingConnectors()
		{
			List<Shape> list = new List<Shape>();
			string name = GetAttr(mSource, "Name", null);
			if (string.IsNullOrEmpty(name) || mShapes == null)
				return list;
			foreach (Shape s in mShapes)
			{
				if (s != this && (GetAttr(s.XmlSource, "HeadTarget", null) == name || GetAttr(s.XmlSource, "TailTarget", null) == name))
					list.Add(s);
			}
			return list;
		}

		/// <summary>Re-routes the lines connected to this shape after it moved.</summary>
		public virtual void UpdateOutgoingConnectors()
		{
			foreach (Shape s in GetIncomingConnectors())
				s.Route();
		}

		/// <summary>Puts into the bag what routing this connector to its targets changes (line kinds).</summary>
		public virtual void UpdateOutgoingConnectors(PropertyBag bag)
		{
		}

		/// <summary>Recomputes a connector's end points from its targets (line kinds).</summary>
		public virtual void Route()
		{
		}

		/// <summary>Puts into the bags the attributes that connect the knobbie's end to target.</summary>
		public virtual void Connect(PropertyBag sourceBag, PropertyBag targetBag, Knobbie knobbie, Shape target, Knobbie targetKnobbie)
		{
		}

		/// <summary>The anchor arrow (Left, Top, Right, Bottom) under the point, for anchorable kinds.</summary>
		public AnchorIndicator GetAnchorIndicatorFromPoint(Point p)
		{
			if (!(this is IAnchorableShape))
				return null;
			foreach (AnchorIndicator a in AnchorIndicator.Create(this))
			{
				if (a.Bounds.Contains(p))
					return a;
			}
			return null;
		}

		/// <summary>Preview connectors of the connections dialog point to named preview shapes.</summary>
		public void SetPreviewTargets(string tail, string head)
		{
			SetAttr(mSource, "TailTarget", tail);
			SetAttr(mSource, "HeadTarget", head);
		}

		#endregion
	}
}
