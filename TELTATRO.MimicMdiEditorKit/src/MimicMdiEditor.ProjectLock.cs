using System.Threading;

using TELTATRO.CoreKit;
using TELTATRO.ReplicatedFileSystemKit;

namespace TELTATRO.MimicMdiEditorKit
{
  // The rest of the main window: the file system of the open collection (Clean deletes through it)
  // and the lock that keeps a collection in one instance of Mimic at a time.
  public partial class MimicMdiEditor
  {
    private Mutex mProjectLock;

    /// <summary>
    /// The temporary project gets no Rfs: it has no folder of its own.
    /// </summary>
    private void AttachRfs()
      {
      mRfs = mProject.IsTemporaryProject ? null : new RfsNativeFileSystem(mProject.BaseUrl);
      }

    /// <summary>
    /// The collection is closed: its Rfs and its lock go.
    /// </summary>
    private void DetachRfs()
      {
      mRfs = null;
      if (mProjectLock != null)
        {
        mProjectLock.Dispose();
        mProjectLock = null;
        }
      }

    /// <summary>
    /// The lock is a named mutex, named by the collection's path, that exists while an instance
    /// keeps it open; false when another instance holds it. A new lock frees the one before.
    /// </summary>
    private bool LockProject(IUrl url)
      {
      string name = url.ToFileSystemPath().ToLowerInvariant().Replace('\\','/');
      bool created;

      Mutex projectLock = new Mutex(false,"b3-is-torbetra-mimic:" + (name.Length > 200 ? name.Substring(name.Length - 200) : name),out created);

      if (!created)
        {
        projectLock.Dispose();
        return false;
        }
      if (mProjectLock != null) mProjectLock.Dispose();
      mProjectLock = projectLock;
      return true;
      }
  }
}
