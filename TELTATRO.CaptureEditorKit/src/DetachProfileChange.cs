/*
 * Detaches a profile from an image overlay node by removing its Profile and ProfileHash attributes
 * and the Profile attribute of each descendant that has one. The old values are recorded first so
 * Undo can write them back. Undo reads the node list and value array that Do fills, so Do must
 * have run before it.
 */
namespace TELTATRO.CaptureEditorKit {
  using System.Xml;
  using TELTATRO.XmlKit;

  /// <summary>
  /// Summary for DetachProfileChange.
  /// </summary>
  public class DetachProfileChange : CaptureEditorChange {
    public DetachProfileChange(XmlNode imageOverlay) {
      mImageOverlay = imageOverlay;
    }

    public override void Do() {
      mUndoProfile = XmlNodeWrapper.GetAttributeString(mImageOverlay, "Profile", null);
      mUndoProfileHash = XmlNodeWrapper.GetAttributeString(mImageOverlay, "ProfileHash", null);
      XmlNodeWrapper.RemoveAttribute(mImageOverlay, "Profile");
      XmlNodeWrapper.RemoveAttribute(mImageOverlay, "ProfileHash");
      // Descendants that carry Profile are collected before it is stripped. Undo gives each of
      // them back the value it had before.
      mUndoXmlNodeList = XmlNodeWrapper.LookupDescendantsWithAttribute(mImageOverlay, null, "Profile", null);
      // The array runs parallel to the node list: entry i holds the old Profile of the i-th node.
      mUndoChildProfiles = new string[mUndoXmlNodeList.Count];
      int index = 0;
      foreach (XmlNode child in mUndoXmlNodeList) {
        mUndoChildProfiles[index++] = XmlNodeWrapper.GetAttributeString(child, "Profile", null);
        XmlNodeWrapper.RemoveAttribute(child, "Profile");
      }
    }

    public override void Undo() {
      XmlNodeWrapper.SetAttribute(mImageOverlay, "Profile", mUndoProfile);
      XmlNodeWrapper.SetAttribute(mImageOverlay, "ProfileHash", mUndoProfileHash);
      int index = 0;
      foreach (XmlNode child in mUndoXmlNodeList) {
        // The index walks the list in the same order Do stored the values, so each node gets its
        // own old value back.
        XmlNodeWrapper.SetAttribute(child, "Profile", mUndoChildProfiles[index++]);
      }
    }

    readonly XmlNode mImageOverlay;
    string mUndoProfile;
    string mUndoProfileHash;
    XmlNodeList mUndoXmlNodeList;
    string[] mUndoChildProfiles;
  }
}
