// Part of the PowerPoint stand-in (see PptApplication.cs): a slide or a notes page, with its shapes,
// its layout, its transition and the entrance animations of its shapes. Export and
// ExportBackground write a blank picture, since drawing a slide is PowerPoint's rendering.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using TELTATRO.CoreKit;
using P = DocumentFormat.OpenXml.Presentation;

namespace TELTATRO.MsPowerPointInteropKit
{
	public class PptSlide
	{
		private readonly OpenXmlPart mPart;
		private readonly P.CommonSlideData mData;
		private readonly int mIndex;
		private readonly int mId;
		private readonly List<OpenXmlElement> mShapes;
		private Dictionary<uint, KeyValuePair<int, PptAdvanceMode>> mAnimationOrder;
		private Dictionary<uint, PptEffect> mAnimationEffect;

		internal PptSlide(OpenXmlPart part, P.CommonSlideData data, int index, int id)
		{
			mPart = part;
			mData = data;
			mIndex = index;
			mId = id;
			mShapes = data.ShapeTree == null ? new List<OpenXmlElement>() : PptShape.ShapeElements(data.ShapeTree).ToList();
		}

		internal OpenXmlPart Part
		{
			get { return mPart; }
		}

		/// <summary>One-based position in the presentation.</summary>
		public int SlideIndex
		{
			get { return mIndex; }
		}

		/// <summary>The slide's id in the presentation's slide list.</summary>
		public int SlideId
		{
			get { return mId; }
		}

		/// <summary>The name the slide has in the file, or "Slide" and its id, as PowerPoint names slides.</summary>
		public string Name
		{
			get { return mData.Name != null && mData.Name.Value.Length > 0 ? mData.Name.Value : "Slide" + mId; }
		}

		/// <summary>The name of the slide's layout.</summary>
		public string MasterName
		{
			get
			{
				SlidePart slide = mPart as SlidePart;
				if (slide == null || slide.SlideLayoutPart == null || slide.SlideLayoutPart.SlideLayout.CommonSlideData.Name == null)
				{
					return "";
				}
				return slide.SlideLayoutPart.SlideLayout.CommonSlideData.Name.Value;
			}
		}

		/// <summary>True when the slide has no background of its own.</summary>
		public bool FollowMasterBackground
		{
			get { return mData.Background == null; }
		}

		public int ShapeCount
		{
			get { return mShapes.Count; }
		}

		/// <summary>The shape at a zero-based index, back to front.</summary>
		public PptShape WrapShape(int index)
		{
			return new PptShape(this, mShapes[index], index + 1, PptShape.Transform.Identity);
		}

		public int NotesPageCount
		{
			get
			{
				SlidePart slide = mPart as SlidePart;
				return slide != null && slide.NotesSlidePart != null ? 1 : 0;
			}
		}

		public PptSlide WrapNotesPage(int index)
		{
			NotesSlidePart notes = ((SlidePart)mPart).NotesSlidePart;
			return new PptSlide(notes, notes.NotesSlide.CommonSlideData, mIndex, mId);
		}

		/// <summary>
		/// The slide's transition: the first p:transition whose effect is a plain PowerPoint one
		/// (newer effects come with a plain fallback).
		/// </summary>
		private OpenXmlElement Transition
		{
			get
			{
				OpenXmlElement root = mPart.RootElement;
				List<OpenXmlElement> transitions = root.Descendants().Where(e => e.LocalName == "transition" && e.NamespaceUri == PptShape.PNamespace).ToList();
				return transitions.FirstOrDefault(t => t.FirstChild == null || t.FirstChild.NamespaceUri == PptShape.PNamespace) ?? transitions.FirstOrDefault();
			}
		}

		public bool AdvanceOnTime
		{
			get { return Transition != null && Transition.GetAttributes().Any(a => a.LocalName == "advTm"); }
		}

		public int AdvanceTimeMS
		{
			get { return AdvanceOnTime ? int.Parse(Transition.GetAttributes().First(a => a.LocalName == "advTm").Value) : 0; }
		}

		public PptEffect EntryEffect
		{
			get
			{
				OpenXmlElement transition = Transition;
				OpenXmlElement effect = transition == null ? null : transition.FirstChild;
				if (effect == null)
				{
					return PptEffect.None;
				}
				bool vertical = effect.GetAttributes().Any(a => a.LocalName == "dir" && a.Value == "vert");
				switch (effect.LocalName)
				{
					case "fade": return PptEffect.Fade;
					case "dissolve": return PptEffect.Dissolve;
					case "blinds": return vertical ? PptEffect.BlindsVertical : PptEffect.None;
					case "checker": return vertical ? PptEffect.CheckerboardDown : PptEffect.CheckerboardAcross;
					case "randomBar": return PptEffect.RandomBars;
					case "zoom": return PptEffect.Zoom;
					case "circle": return PptEffect.Circle;
					case "diamond": return PptEffect.Diamond;
					default: return PptEffect.None;
				}
			}
		}

		/// <summary>
		/// Reads the main animation sequence once: each shape with an entrance effect gets its
		/// one-based order, how it starts (a click, or with or after the one before) and its effect.
		/// </summary>
		private void ReadAnimations()
		{
			if (mAnimationOrder != null)
			{
				return;
			}
			mAnimationOrder = new Dictionary<uint, KeyValuePair<int, PptAdvanceMode>>();
			mAnimationEffect = new Dictionary<uint, PptEffect>();
			foreach (P.CommonTimeNode node in mPart.RootElement.Descendants<P.CommonTimeNode>())
			{
				if (node.PresetClass == null || node.PresetClass.Value != P.TimeNodePresetClassValues.Entrance)
				{
					continue;
				}
				P.ShapeTarget target = node.Descendants<P.ShapeTarget>().FirstOrDefault();
				uint id;
				if (target == null || !uint.TryParse(target.ShapeId, out id) || mAnimationOrder.ContainsKey(id))
				{
					continue;
				}
				bool onClick = node.NodeType != null && node.NodeType.Value == P.TimeNodeValues.ClickEffect;
				mAnimationOrder[id] = new KeyValuePair<int, PptAdvanceMode>(mAnimationOrder.Count + 1, onClick ? PptAdvanceMode.OnClick : PptAdvanceMode.OnTime);
				mAnimationEffect[id] = ToEffect(node.PresetId == null ? 0 : node.PresetId.Value, node.PresetSubtype == null ? 0 : node.PresetSubtype.Value);
			}
		}

		/// <summary>PowerPoint's entrance preset ids and direction subtypes (1 top, 2 right, 4 bottom, 8 left, 5 vertical, 10 across, 16 in, 32 out).</summary>
		private static PptEffect ToEffect(int preset, int subtype)
		{
			switch (preset)
			{
				case 2: return subtype == 8 ? PptEffect.FlyLeft : subtype == 4 ? PptEffect.FlyUp : PptEffect.None;
				case 3: return subtype == 5 ? PptEffect.BlindsVertical : PptEffect.None;
				case 4: return subtype == 32 ? PptEffect.BoxOut : PptEffect.BoxIn;
				case 5: return subtype == 5 ? PptEffect.CheckerboardDown : PptEffect.CheckerboardAcross;
				case 6: return PptEffect.Circle;
				case 8: return PptEffect.Diamond;
				case 9: return PptEffect.Dissolve;
				case 10: return PptEffect.Fade;
				case 12: return PptEffect.PeekIn;
				case 14: return PptEffect.RandomBars;
				case 23: return PptEffect.Zoom;
				default: return PptEffect.None;
			}
		}

		internal bool TryGetAnimation(uint shapeId, out int order, out PptAdvanceMode mode, out PptEffect effect)
		{
			ReadAnimations();
			KeyValuePair<int, PptAdvanceMode> entry;
			bool found = mAnimationOrder.TryGetValue(shapeId, out entry);
			order = entry.Key;
			mode = entry.Value;
			effect = found ? mAnimationEffect[shapeId] : PptEffect.None;
			return found;
		}

		/// <summary>Rendering stand-in: writes a blank (white) picture of the given size.</summary>
		public void Export(IUrl target, int width, int height)
		{
			WriteBlank(target, width, height);
		}

		/// <summary>Rendering stand-in: writes a blank (white) picture of the given size.</summary>
		public void ExportBackground(IUrl target, int width, int height)
		{
			WriteBlank(target, width, height);
		}

		internal static void WriteBlank(IUrl target, int width, int height)
		{
			using (Bitmap bitmap = new Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.White);
				}
				bitmap.Save(target.ToFileSystemPath(), FormatOf(target.ToFileSystemPath()));
			}
		}

		internal static ImageFormat FormatOf(string path)
		{
			string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
			return extension == ".png" ? ImageFormat.Png : extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg : ImageFormat.Bmp;
		}
	}
}
