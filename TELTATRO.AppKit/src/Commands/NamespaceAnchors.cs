// Namespaces that other parts import but take no type from (017's
// CaptureEditorPaneView.Designer.cs: NuMenus; 017's LineOptionsDialogPage, FileEditorImageShape and
// EditorShapePreviewControl: Attributes; 015's FileExportMovieCommand, FileChangeOldVersionCommand
// and MenuToolsManageRecentCollectionsCommand: DesignPatterns). A namespace is only seen from
// another assembly through a type in it, so each holds one internal anchor.
namespace TELTATRO.AppKit.NuMenus { internal static class Anchor { } }
namespace TELTATRO.AppKit.Attributes { internal static class Anchor { } }
namespace TELTATRO.AppKit.DesignPatterns { internal static class Anchor { } }
