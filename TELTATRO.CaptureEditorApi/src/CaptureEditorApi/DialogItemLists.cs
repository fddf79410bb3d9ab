/*
 * Builds the entry lists for the shape dialogs' list boxes. Each list class fills itself in its
 * constructor through ShapeDialogItems.Fill, so the optional "(default)" and "(as is)" entries
 * always come first, followed by value and label pairs in the order given. The hatch style list
 * adds its entries from the GDI+ enum after those. The profile shapes list also turns a chosen
 * value back into a ProfileShapesApplicationMode.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CaptureEditorApi
{
	/// <summary>
	/// The value lists of the shape dialogs' list boxes: each starts with the "(default)" and
	/// "(as is)" entries when asked, then holds the attribute values with their labels.
	/// </summary>
	static class ShapeDialogItems
	{
		/// <summary>
		/// valueLabelPairs alternates stored value and shown label, so it should hold an even
		/// number of strings.
		/// </summary>
		public static void Fill(DialogItemList list, bool includeDefault, bool includeAsIs, params string[] valueLabelPairs)
		{
			// The "$default$" value marks the default choice, apart from any real attribute value.
			if (includeDefault)
				list.Add(new DialogItem("$default$", "(default)"));
			// The "(as is)" entry carries MultiplePropertyValue.Shared rather than a string, so a
			// dialog can leave a value unchanged across differing shapes.
			if (includeAsIs)
				list.Add(new DialogItem(MultiplePropertyValue.Shared, "(as is)"));
			// Reads the strings two at a time and stops when no full pair is left: with 5 strings,
			// pairs at 0 and 2 are added and the fifth is dropped; an empty array adds nothing.
			for (int i = 0; i + 1 < valueLabelPairs.Length; i += 2)
				list.Add(new DialogItem(valueLabelPairs[i], valueLabelPairs[i + 1]));
		}
	}

	/// <summary>Values of BackgroundType.</summary>
	public class BackgroundDialogItemList : DialogItemList
	{
		public BackgroundDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"None", "None", "Solid", "Solid", "GradientNS", "Gradient top to bottom", "GradientSN", "Gradient bottom to top",
				"GradientWE", "Gradient left to right", "GradientEW", "Gradient right to left", "GradientNWSE", "Gradient diagonal down",
				"GradientSWNE", "Gradient diagonal up", "Linear", "Linear gradient at an angle", "Path", "Radial gradient", "Hatch", "Hatch", "Texture", "Texture",
				"SystemTexture", "Texture from gallery");
		}
	}

	/// <summary>Values of BackgroundHatchStyle: the GDI+ hatch style names.</summary>
	public class HatchStyleDialogItemList : DialogItemList
	{
		public HatchStyleDialogItemList(bool includeDefault, bool includeAsIs)
		{
			// No pairs are passed, so this call adds only the optional leading entries.
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs);
			// GetNames also returns Min and Max, which share their values with other HatchStyle
			// members; skipping them avoids two entries for one style.
			foreach (string name in System.Enum.GetNames(typeof(System.Drawing.Drawing2D.HatchStyle)))
				if (name != "Min" && name != "Max")
					Add(new DialogItem(name, name));
		}
	}

	/// <summary>Values of BackgroundTextureWrapMode and GradientWrapMode.</summary>
	public class WrapModeDialogItemList : DialogItemList
	{
		public WrapModeDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"Tile", "Tile", "TileFlipX", "Tile, flip horizontally", "TileFlipY", "Tile, flip vertically",
				"TileFlipXY", "Tile, flip both ways", "Clamp", "No tiling");
		}
	}

	/// <summary>Values of TailTargetPoint and HeadTargetPoint: where a connector meets its shape.</summary>
	public class TargetPointDialogItemList : DialogItemList
	{
		public TargetPointDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"Auto", "Nearest edge", "Center", "Center", "Top", "Top", "Bottom", "Bottom", "Left", "Left", "Right", "Right",
				"TopLeft", "Top left", "TopRight", "Top right", "BottomLeft", "Bottom left", "BottomRight", "Bottom right");
		}
	}

	/// <summary>Values of LineDashPattern: dash and gap lengths in line widths.</summary>
	public class LineDashStyleDialogItemList : DialogItemList
	{
		public LineDashStyleDialogItemList(bool includeDefault, bool includeAsIs)
		{
			// Each value lists dash and gap lengths in line widths, separated by spaces: "5 10"
			// draws dashes five widths long with gaps ten widths long.
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"", "Solid", "1 1", "Dotted", "3 3", "Short dashes", "5 10", "Dashes", "10 5", "Long dashes",
				"5 3 1 3", "Dash dot", "5 3 1 3 1 3", "Dash dot dot");
		}
	}

	/// <summary>Values of LineDashCap.</summary>
	public class LineDashCapDialogItemList : DialogItemList
	{
		public LineDashCapDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs, "Flat", "Flat", "Round", "Round", "Triangle", "Triangle");
		}
	}

	/// <summary>Values of LineStartCap and LineEndCap: GDI+ line cap names.</summary>
	public class LineCapDialogItemList : DialogItemList
	{
		public LineCapDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"Flat", "Flat", "Square", "Square", "Round", "Round", "Triangle", "Triangle", "ArrowAnchor", "Arrow",
				"RoundAnchor", "Round anchor", "SquareAnchor", "Square anchor", "DiamondAnchor", "Diamond anchor");
		}
	}

	/// <summary>Values of LineJoin: GDI+ line join names.</summary>
	public class LineJoinDialogItemList : DialogItemList
	{
		public LineJoinDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"Miter", "Miter", "Bevel", "Bevel", "Round", "Round", "MiterClipped", "Miter, clipped");
		}
	}

	/// <summary>Values of LineSymbol: the decoration repeated along a line.</summary>
	public class LineSymbolDialogItemList : DialogItemList
	{
		public LineSymbolDialogItemList(bool includeDefault, bool includeAsIs)
		{
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"None", "None", "Star", "Stars", "Wave", "Wave", "ZigZag", "Zigzag", "Spiral", "Spiral");
		}
	}

	/// <summary>The shape modes of the profile import dialog; ToEnum adds the on-bottom choice.</summary>
	public class ProfileShapesModeDialogItemList : DialogItemList
	{
		public ProfileShapesModeDialogItemList(bool includeDefault, bool includeAsIs)
		{
			// Stored values are lower-case keys that ToEnum reads back; the list has no separate
			// on-top or on-bottom entries.
			ShapeDialogItems.Fill(this, includeDefault, includeAsIs,
				"none", "Do not apply the profile's shapes", "add", "Add the profile's shapes",
				"replace", "Replace shapes from earlier profiles", "preserve", "Replace them where they are, or add",
				"reapply", "Reapply only where the image has them");
		}

		/// <summary>
		/// The onBottom flag picks the bottom variant only for "add" and "replace"; "preserve" and
		/// "reapply" ignore it.
		/// </summary>
		public static ProfileShapesApplicationMode ToEnum(string value, bool onBottom)
		{
			// A null value, "none" or any unlisted string matches no case and falls through to
			// DoNotApply.
			switch (value)
			{
				// For example, ToEnum("add", true) gives AddOnBottom and ToEnum("add", false)
				// gives AddOnTop.
				case "add": return onBottom ? ProfileShapesApplicationMode.AddOnBottom : ProfileShapesApplicationMode.AddOnTop;
				case "replace": return onBottom ? ProfileShapesApplicationMode.ReplaceOnBottom : ProfileShapesApplicationMode.ReplaceOnTop;
				// Both "preserve" and "reapply" map to modes that replace profile layers in place,
				// so they have no top or bottom variants.
				case "preserve": return ProfileShapesApplicationMode.PreserveLayerOrBestFit;
				case "reapply": return ProfileShapesApplicationMode.ReapplyProfileToExistingImage;
			}
			return ProfileShapesApplicationMode.DoNotApply;
		}
	}
}
