// Namespaces that other parts import but take no type from (PaletteViewer.cs imports
// CaptureEditorApi.Ids and .Html, 015's commands CaptureEditor.Model, 005 PictureKit, and so on).
// A using directive needs the namespace to exist, so each holds one internal, empty type.
// TELTATRO.ImageViewer and TELTATRO.CaptureCompiler are left out on purpose: as namespaces they
// would hide the types ImageViewerKit.ImageViewer and CaptureCompilerKit.CaptureCompiler from code
// in TELTATRO.CaptureEditorKit (SaveTargetsResultDialog.cs:30, CaptureEditor.cs:291).

namespace TELTATRO.CaptureEditorApi.Ids { static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditorApi.Html { static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditorApi.Commands { static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditor { static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditor.Model { static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditor.Api { static class NamespaceAnchor { } }
namespace TELTATRO.CaptureControllerKit.Filters { static class NamespaceAnchor { } }
namespace TELTATRO.PictureKit { static class NamespaceAnchor { } }
