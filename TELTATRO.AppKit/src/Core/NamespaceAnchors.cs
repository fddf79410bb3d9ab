// Namespaces that other parts import but take no type from (015's MiscGettingStartedCommand,
// MovieOpenOutputFolderCommand, ProjectOpenOutputFolderCommand, ToolsManageSkinLanguagesCommand:
// WindowsKit; 029's PersistentSelection, MovePaletteViewerChange, ShapeNode, Selection: Help; 017's
// CaptureViewController: Modifications; 017's CaptureEditorPaneView.Designer.cs: RichText). A
// namespace is only seen from another assembly through a type in it, so each holds one anchor.
namespace TELTATRO.WindowsKit { internal static class Anchor { } }
namespace TELTATRO.AppKit.Help { internal static class Anchor { } }
namespace TELTATRO.AppKit.Modifications { internal static class Anchor { } }
namespace TELTATRO.AppKit.RichText { internal static class Anchor { } }
