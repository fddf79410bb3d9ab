// Other parts name these namespaces in using directives but take no type from them (015:
// MetafileFramework in six command files, WpfKit and WpfKit.Controls in FileNewRecordMovieCommand;
// 017: Editing, Formats, Formats.Video, Geometry, Graphs, MovieMaker, X.Drawing). A namespace is
// only seen from another assembly through a type in it, so each holds one internal anchor.
// X.Drawing's Font and Color are public because 017's EditorShapePreviewControl.cs aliases them.
// TELTATRO.Graphics and TELTATRO.Formatting are left out on purpose: as namespaces they would hide
// System.Drawing.Graphics and System.Xml.Formatting in the TELTATRO.* files of every project that
// sees them (e.g. 017 CaptureEditor.cs, 024 SilverlightCompiler.cs).
namespace TELTATRO.MetafileFramework { internal static class Anchor { } }
namespace TELTATRO.WpfKit { internal static class Anchor { } }
namespace TELTATRO.WpfKit.Controls { internal static class Anchor { } }
namespace TELTATRO.Editing { internal static class Anchor { } }
namespace TELTATRO.Formats { internal static class Anchor { } }
namespace TELTATRO.Formats.Video { internal static class Anchor { } }
namespace TELTATRO.Geometry { internal static class Anchor { } }
namespace TELTATRO.Graphs { internal static class Anchor { } }
namespace TELTATRO.MovieMaker { internal static class Anchor { } }

namespace TELTATRO.X.Drawing
{
	public sealed class Font { }
	public sealed class Color { }
}
