/*
 * Panel hosting a web browser that shows skin previews: a skin is compiled to an HTML page in a
 * temporary folder, and the browser then navigates to that page. Each LoadSkin call replaces the
 * previous temporary folder with a new one, and disposing the control deletes the last one.
 */
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.MimicCompilerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicControlsKit
{
	public class SkinPreviewControl : Panel
	{
		WebBrowser mView;
		
		/// <summary>
		/// Folder holding the current preview page; owned by this control.
		/// </summary>
		IUrl mTempFolder;
		
		UrlList mSections;
		
		public UrlList Sections {
			get { return mSections; }
			set { mSections=value; }
		}
		
		public SkinPreviewControl()
		{
			mView=new WebBrowser();
			
			mView.Dock=DockStyle.Fill;
			
			BorderStyle=BorderStyle.FixedSingle;
			
			Controls.Add(mView);
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing) {
				if(mTempFolder!=null) {
					FileSystem.Shared.TryDeleteFolder(mTempFolder);
				}
			}
			base.Dispose(disposing);
		}
		
		public void LoadEmbeddedSkin()
		{
			IUrl px=new Url("applanguage:EmbeddedSkin/Screenshot.jpg");
			mView.Navigate(px.ToFileSystemPath());
		}
		
		public void LoadPreviewScreenshot(IUrl screenshot) 
		{
			mView.DocumentText="<html><head></head><body><img src=\""+screenshot.ToFileSystemPath()+"\"/></body></html>";
		}
		
		/// <summary>
		/// The Url and XML overloads load a temporary skin on the shared temporary project and
		/// dispose it once the page is generated.
		/// </summary>
		public void LoadSkin(IUrl url)
		{
			using(MimicSkinFile skin=new MimicSkinFile(MimicProject.SharedTemporaryProject)) {
				skin.Load(url);
				LoadSkin(skin);
			}
		}
		
		public void LoadSkin(MimicSkinFile file)
		{
			// The old folder is removed before a new one is made, so at most one preview folder
			// exists at a time.
			if(mTempFolder!=null) {
				FileSystem.Shared.TryDeleteFolder(mTempFolder);
				mTempFolder=null;
			}
			
			if(mTempFolder==null) {
				mTempFolder=Url.GenerateTemporaryDirectory("Mimic");
				FileSystem.Shared.CreateDirectory(mTempFolder);
			}
			
			IUrl u=mTempFolder.AddFile("Preview.htm");
			
			string error;
			
			// A null skin gets a message page instead of a compiled one.
			if(file==null) {
				error="(No skin available)";
				mView.Navigate(Dialog.GetPreviewUrl(error,u).ToFileSystemPath());
				return;
			}
			
			// Preview output is on, while the debug log and FSCommand support are off. Sections is
			// passed through, and Cleanup runs before the browser navigates to the page.
			SkinCompiler sk=SkinCompiler.CreateSkinCompiler("preview", file);
			sk.GenerateDebugLog=false;
			sk.GenerateFSCommandSupport=false;
			sk.GeneratePreview=true;
			sk.Sections=mSections;
			sk.GeneratePage(u);
			sk.Cleanup();
			
			mView.Navigate(u.ToFileSystemPath());
		}
		
		public void LoadSkinXml(string xml)
		{
			using(MimicSkinFile skin=new MimicSkinFile(MimicProject.SharedTemporaryProject)) {
				skin.LoadXml(xml);
				LoadSkin(skin);
			}
		}
		
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
		}
	}
}
