using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.ImageViewerKit
{
	/// <summary>
	/// Shows an image file, scaled down to fit the window and centred; used inside dialogs to
	/// preview saved images.
	/// </summary>
	public class ImageViewer : Editor
	{
		readonly PictureBox mPicture = new PictureBox();

		public ImageViewer()
		{
			mPicture.Dock = DockStyle.Fill;
			mPicture.SizeMode = PictureBoxSizeMode.Zoom;
			mPicture.BackColor = SystemColors.AppWorkspace;
			EditorBody.Controls.Add(mPicture);
		}

		public override string TypeLabel { get { return "Image"; } }

		/// <summary>Sets up the viewer to open the url when it runs, under the owner editor (if any).</summary>
		public void Init(IUrl url, Editor owner, bool readOnly)
		{
			StartUpUrl = url;
			if (owner != null)
				OwnerEditor = owner;
			ReadOnly = readOnly;
			Init();
		}

		// A picture, not an xml document: the base's Open1 is not called.
		protected override void Open1(IUrl url)
		{
			// The file is read into memory so that it stays free to be overwritten or deleted.
			Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(url.ToFileSystemPath())));
			Image old = mPicture.Image;
			mPicture.Image = image;
			if (old != null)
				old.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && mPicture.Image != null)
				mPicture.Image.Dispose();
			base.Dispose(disposing);
		}
	}
}
