// Namespaces that other parts import but take no type from here. A namespace is only seen
// from another assembly through a type in it, so each holds one internal anchor.
namespace TELTATRO.Xml { internal static class Anchor { } }
namespace TELTATRO.Xml.Text { internal static class Anchor { } }
namespace TELTATRO.XmlText { internal static class Anchor { } }
namespace TELTATRO.XmlConditionsKit.TypeConverters { internal static class Anchor { } }
namespace TELTATRO.XmlConditionsKit.TypeConverters.Render { internal static class Anchor { } }
namespace TELTATRO.XmlConditionsKit.Dialog { internal static class Anchor { } }
namespace TELTATRO.XmlConditionsKit.Render.Setters { internal static class Anchor { } }
namespace TELTATRO.XmlFormatKit.Conditions { internal static class Anchor { } }
namespace TELTATRO.MarkupKit { internal static class Anchor { } }
namespace TELTATRO.CssKit.Api { internal static class Anchor { } }
namespace TELTATRO.CssKit.Properties { internal static class Anchor { } }
