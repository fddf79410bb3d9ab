// Other parts import these namespaces (capture editor files import .Commands,
// .Comments and .ShapeLayering, the movie editor's transition page .UserInterface and
// .Providers.Gl, the palette viewer aliases .Services) but use no type from them; each holds
// only this marker so that the imports resolve.
namespace TELTATRO.MoviePlayerKit.Commands { internal static class NamespaceMarker { } }
namespace TELTATRO.MoviePlayerKit.Comments { internal static class NamespaceMarker { } }
namespace TELTATRO.MoviePlayerKit.UserInterface { internal static class NamespaceMarker { } }
namespace TELTATRO.MoviePlayerKit.ShapeLayering { internal static class NamespaceMarker { } }
namespace TELTATRO.MoviePlayerKit.Providers.Gl { internal static class NamespaceMarker { } }
namespace TELTATRO.MoviePlayerKit.Services { internal static class NamespaceMarker { } }
