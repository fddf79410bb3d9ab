// Namespaces of the dialog and controls kits that other parts import but take no type
// from (e.g. 015 CurrentBuildPrimaryTargetCommand.cs: AppKit.Dialogs; 015
// ToolsManageSkinLanguagesCommand.cs: ControlsKit.Dialogs; 017's pages: CommonInterfacesKit,
// ControlsKit.Structure …). A namespace is only seen from another assembly through a type in it,
// so each holds one internal anchor.
namespace TELTATRO.AppKit.Dialogs { internal static class Anchor { } }
namespace TELTATRO.ControlsKit.Dialogs { internal static class Anchor { } }
namespace TELTATRO.ControlsKit.Structure { internal static class Anchor { } }
namespace TELTATRO.ControlsKit.Structure.Viewport { internal static class Anchor { } }
namespace TELTATRO.ControlsKit.FormElements { internal static class Anchor { } }
namespace TELTATRO.ControlsKit.Commands { internal static class Anchor { } }
namespace TELTATRO.ControlsKit.Panel.ShapePropertiesToolbar { internal static class Anchor { } }
namespace TELTATRO.CommonDialogs { internal static class Anchor { } }
namespace TELTATRO.CommonInterfaces { internal static class Anchor { } }
namespace TELTATRO.CommonInterfacesKit { internal static class Anchor { } }
