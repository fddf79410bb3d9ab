// 022 MimicSkinEditor.cs imports TELTATRO.MimicProjectKit.Design but takes no type from it. A
// namespace is only seen from another assembly through a type in it, so it holds one anchor.
namespace TELTATRO.MimicProjectKit.Design { internal static class Anchor { } }
