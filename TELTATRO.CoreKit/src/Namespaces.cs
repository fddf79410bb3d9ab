// Namespaces that other parts import (or alias) without using anything from them. A
// namespace exists only where a type is declared in it, so each holds one internal marker.
namespace TELTATRO.CoreKit.ObjectModel { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Utilities { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Storage { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Extensibility { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Extensibility.Settings { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Graphics { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Graphics.GDI { internal static class NamespaceMarker { } }
// Aliased by 017 and 027 files; namespaces rather than types, so that they don't clash with
// System.IO.Path and System.Console where TELTATRO.CoreKit is imported.
namespace TELTATRO.CoreKit.DirectoryExtensions { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Path { internal static class NamespaceMarker { } }
namespace TELTATRO.CoreKit.Console { internal static class NamespaceMarker { } }
namespace TELTATRO.Types { internal static class NamespaceMarker { } }
namespace TELTATRO.Text { internal static class NamespaceMarker { } }
namespace TELTATRO.StringAlgorithms { internal static class NamespaceMarker { } }
namespace TELTATRO.Specialized { internal static class NamespaceMarker { } }
namespace TELTATRO.Collections { internal static class NamespaceMarker { } }
namespace TELTATRO.Caching { internal static class NamespaceMarker { } }
// No TELTATRO.IO: 017's three imports of it are unused, and such a namespace would hide the
// `using IO = System.IO` alias of 020 RecordingDialogAdvanced.cs from its own code.
