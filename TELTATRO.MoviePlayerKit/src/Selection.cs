using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using TELTATRO.CoreKit;

namespace TELTATRO.MoviePlayerKit
{
	/// <summary>
	/// Selected shapes, in the order selected; the last one added is the primary shape. As a
	/// property holder it reads a value shared by all (else MultiplePropertyValue) and writes to all.
	/// </summary>
	public class Selection : IPropertyHolder, IEnumerable<Shape>
	{
		readonly List<Shape> mShapes = new List<Shape>();

		public Selection() { }

		public Selection(Shape shape)
		{
			if (shape != null)
				mShapes.Add(shape);
		}

		public Selection(Selection other)
		{
			if (other != null)
				mShapes.AddRange(other.mShapes);
		}

		public Selection Duplicate()
		{
			return new Selection(this);
		}

		public void Add(Shape shape)
		{
			if (shape != null && !mShapes.Contains(shape))
				mShapes.Add(shape);
		}

		public void Remove(Shape shape) { mShapes.Remove(shape); }
		public bool Contains(Shape shape) { return mShapes.Contains(shape); }

		/// <summary>The same shapes in the same order (017 Repeat compares the operation's selection with the current one).</summary>
		public bool EqualTo(Selection other)
		{
			if (other == null || other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
			{
				if (mShapes[i] != other.mShapes[i])
					return false;
			}
			return true;
		}
		public int Count { get { return mShapes.Count; } }
		public Shape this[int index] { get { return mShapes[index]; } }
		public bool IsEmpty { get { return mShapes.Count == 0; } }
		public Shape PrimaryShape { get { return mShapes.Count == 0 ? null : mShapes[mShapes.Count - 1]; } }
		public IEnumerator<Shape> GetEnumerator() { return mShapes.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return mShapes.GetEnumerator(); }

		/// <summary>Orders the shapes as in their layer (for grouping in drawing order).</summary>
		public void SortOnChildIndex()
		{
			Shape primary = PrimaryShape;
			mShapes.Sort((a, b) => a.ChildIndex.CompareTo(b.ChildIndex));
			if (primary != null)
			{
				mShapes.Remove(primary);
				mShapes.Add(primary);
			}
		}

		/// <summary>The Type shared by all shapes, else MultiplePropertyValue; null when empty.</summary>
		public object ShapeType
		{
			get { return TryGetProperty(new PropertyPath("attribute", "Type"), null) ?? (IsEmpty ? null : "Rectangle"); }
		}

		public bool IsSingleType { get { return !IsEmpty && !(ShapeType is MultiplePropertyValue); } }

		/// <summary>
		/// True when every shape lies in a normal frame of a movie (under its Frames element, not
		/// under MasterFrames); a frame's alter ego stands for its frame.
		/// </summary>
		public bool ContainsOnlyNormalFrameShapes()
		{
			return All(s => InFrameList(s.XmlSource) == "Frames");
		}

		/// <summary>True when a frame of the selection (a frame's alter ego) plays a video.</summary>
		public bool ContainsVideoFrames()
		{
			foreach (Shape s in mShapes)
			{
				if (s is MovieAlterEgoShape && !string.IsNullOrEmpty(Shape.GetAttr(s.XmlSource, "Video", null)))
					return true;
			}
			return false;
		}

		// The name of the frame list (Frames or MasterFrames) the node lies in, else null.
		static string InFrameList(System.Xml.XmlNode node)
		{
			for (; node != null; node = node.ParentNode)
			{
				if (node.Name == "Frame" && node.ParentNode != null)
					return node.ParentNode.Name;
			}
			return null;
		}

		bool All(Func<Shape, bool> f)
		{
			if (IsEmpty)
				return false;
			foreach (Shape s in mShapes)
			{
				if (!f(s))
					return false;
			}
			return true;
		}

		static bool Normal(Shape s)
		{
			return !(s is MovieAlterEgoShape) && !(s is ImageShape && (((ImageShape)s).IsBackground || ((ImageShape)s).IsCanvas));
		}

		public bool CanCopy { get { return All(Normal); } }
		public bool CanCut { get { return All(s => Normal(s) && !s.LockedInEditor); } }
		public bool CanDelete { get { return CanCut; } }
		public bool CanChangeRectangle { get { return All(s => Normal(s) && !s.LockedInEditor); } }
		public bool CanRotate { get { return All(s => Normal(s) && s.SupportsRotation); } }
		public bool CanSetAppearance { get { return All(s => !(s is CursorOvalShape) && !(s is AnimationShape)); } }
		public bool CanEditPathProperties { get { return All(s => s is PolygonShape || s is RectangleShape || s is ImageShape && !((ImageShape)s).IsBackground); } }
		public bool CanRunProperties { get { return !IsEmpty; } }
		public bool CanSetTrajectory { get { return Count == 1 && Normal(PrimaryShape); } }
		public bool CanCaptureArea { get { return Count == 1 && PrimaryShape.CanCaptureArea; } }
		public bool SupportsText { get { return All(s => s.SupportsText); } }

		object Attr(string name) { return TryGetProperty(new PropertyPath("attribute", name), null); }

		public object BackgroundColor { get { return Attr("BackgroundColor"); } }
		public object Color { get { return Attr("Color"); } }
		public object LineColor { get { return Attr("LineColor"); } }
		public object LineWidth { get { return Attr("LineWidth"); } }
		public object LineType { get { return Attr("LineType"); } }
		public object Transparency { get { return Attr("Transparency"); } }
		public object EnableShadow { get { return Attr("EnableShadow"); } }
		public object EnableInnerShadow { get { return Attr("EnableInnerShadow"); } }
		public object EnableLightEffect { get { return Attr("EnableLightEffect"); } }
		public object FontFamily { get { return Attr("FontFamily"); } }
		public object FontSize { get { return Attr("FontSize"); } }
		public object FontStyle { get { return Attr("FontStyle") ?? (Value.GetBooleanValue(Attr("FontItalic"), false) ? "italic" : null); } }
		public object FontWeight { get { return Attr("FontWeight") ?? (Value.GetBooleanValue(Attr("FontBold"), false) ? "bold" : null); } }
		public object Underline { get { return Attr("Underline"); } }

		/// <summary>The StringAlignment shared by all, else MultiplePropertyValue.</summary>
		public object TextAlign { get { return Aligned(s => s.Style.TextAlign); } }
		public object VerticalAlign { get { return Aligned(s => s.Style.VerticalAlign); } }

		object Aligned(Func<Shape, StringAlignment> f)
		{
			if (IsEmpty)
				return null;
			StringAlignment a = f(mShapes[0]);
			foreach (Shape s in mShapes)
			{
				if (f(s) != a)
					return MultiplePropertyValue.Shared;
			}
			return a;
		}

		public void SetProperty(PropertyPath path, object value)
		{
			foreach (Shape s in mShapes)
				s.SetProperty(path, value);
		}

		public object TryGetProperty(PropertyPath path, object defaultValue)
		{
			// The primary shape's XML (a page's preview shows that shape), also when the shapes differ.
			if (path.TryGetAt(0) == "prop" && path.Last == "PrimaryShapeOuterXml")
				return PrimaryShape == null ? "" : PrimaryShape.XmlSource.OuterXml;
			object val = null;
			bool first = true;
			foreach (Shape s in mShapes)
			{
				object v = s.TryGetProperty(path, null);
				if (!first && !Equals(val, v))
					return MultiplePropertyValue.Shared;
				val = v;
				first = false;
			}
			return val ?? defaultValue;
		}
	}
}
