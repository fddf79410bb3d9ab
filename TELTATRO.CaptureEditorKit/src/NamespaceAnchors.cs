// The sub-namespaces that CaptureEditorPaneView.Designer.cs and RemoveCaptureEditorChange.cs
// import. No file uses a type of them (no command class, resource or image is named), so each
// holds only this marker and adds nothing to name lookup.
namespace TELTATRO.CaptureEditorKit.Commands { internal static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditorKit.Properties { internal static class NamespaceAnchor { } }
namespace TELTATRO.CaptureEditorKit.XmlFormat { internal static class NamespaceAnchor { } }
