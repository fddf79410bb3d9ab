/*
 * Edits a skin file as a set of property pages over the editor's XML document, and keeps a
 * MimicSkinFile in step with that Document. Open1 builds the skin file after the base class loads
 * the document. The special "skin" property path reads or replaces the whole document, and
 * replacing it rebuilds the dialog's property bag. When the editor is modal, its menus and toolbar
 * drop the standard file commands for OK/Cancel. The toolbar also offers a preview command that
 * compiles the skin into a temporary HTML page.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MimicProjectKit.Design;
using TELTATRO.MimicCompilerKit;
using TELTATRO.XmlStylesKit;

namespace TELTATRO.MimicSkinEditorKit {
	/// <summary>
	/// mSkinFile is null until Open1 runs or SkinFile is assigned. Code that reads it must allow
	/// for that.
	/// </summary>
	public class MimicSkinEditor : PropertiesEditor 
	{
		MimicSkinFile mSkinFile;

		/// <summary>
		/// The skin file's defaults take priority. The base default is used only when no skin file
		/// is loaded yet or the skin file returns null for the path.
		/// </summary>
		public override object GetDefaultValue (PropertyPath path,object defValue) {
			if (mSkinFile != null) {
				object val = mSkinFile.GetDefaultValue(path,defValue);
				if (val != null) {
					return val;
				}
			}
			return base.GetDefaultValue (path,defValue);
		}

		/// <summary>
		/// A "skin" path swaps in new XML for the whole document. A fresh LazyPropertyBag is then
		/// built and every page is reloaded from it, so no page keeps values from the old content.
		/// Every other path goes to the base property store.
		/// </summary>
		public override void SetProperty (PropertyPath path,object value) {
			if (path.TryGetAt(0) == "skin") {
				SkinFile.ReplaceRootContent(Value.GetStringValue(value,null));
				PropertiesDialog.PropertyBag = new LazyPropertyBag(this,DialogPropertyPath.Delimiter);
				PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
			}
			else {
				base.SetProperty (path, value);
			}
		}

		/// <summary>
		/// For "skin", the whole root element is returned as XML text, and defValue is ignored.
		/// This is the same form that SetProperty accepts back.
		/// </summary>
		public override object TryGetProperty (PropertyPath path,object defValue) {
			if (path[0] == "skin") { // return document to be edited
				return this.SkinFile.Root.OuterXml;
			}
			return base.TryGetProperty (path,defValue);
		}

		/// <summary>
		/// During the update pass it only enables the command when a skin file exists. When it
		/// runs, a "preview" compiler writes a page named Skin with the htm extension into a new
		/// temporary MimicSkin directory. That page opens inside the MDI root editor when there is
		/// one, or in a separate modal editor otherwise.
		/// </summary>
		protected bool OnFilePreviewCommand (CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = this.SkinFile != null;
				return true;
			}
			SkinCompiler compiler = SkinCompiler.CreateSkinCompiler("preview",mSkinFile);
			compiler.GeneratePreview = true;
			Url urlDir = Url.GenerateTemporaryDirectory("MimicSkin");
			IUrl urlPage = Url.GenerateTemporary(urlDir,"Skin","htm");
			compiler.GeneratePage(urlPage);
			if (RootEditor.IsMdiEditor) {
				RootEditor.OpenContainedEditor(urlPage);
			}
			else {
				TELTATRO.AppKit.Application.Shared.RunModalEditor(urlPage,this);
			}
			return true;
		}

		/// <summary>
		/// StartupPage names "Basic", which is the key the AppearanceDialogPage is added under. The
		/// two ToolbarDialogPage instances differ only by the key passed to them.
		/// </summary>
		protected override void LoadPropertyPages () {
			StartupPage = "Basic";
			this.PropertiesDialog.AddPage (new AppearanceDialogPage (), "Basic");
			this.PropertiesDialog.AddPage (new ToolbarDialogPage("ToolbarTop"),"ToolbarTop","Toolbar Top");
			this.PropertiesDialog.AddPage (new ToolbarDialogPage("ToolbarBottom"),"ToolbarBottom","Toolbar Bottom");
			this.PropertiesDialog.AddPage (new ToolbarScriptDialogPage(),"ToolbarScript");
			this.PropertiesDialog.AddPage (new AboutBoxDialogPage(),"AboutBox");
			this.PropertiesDialog.AddPage (new StylesDialogPage(),"Styles");
		}

		public override void OnFileRenamedOutside (RenamedEventArgs e) {
			base.OnFileRenamedOutside (e);
		}
		public override void OnMainThreadFileSetEvent (FileSetEventArgs e) {
			base.OnMainThreadFileSetEvent (e);
		}

		/// <summary>
		/// base.Open1 runs first so that this.Document is loaded before the skin file is created
		/// from it. The skin file is bound to the shared temporary project.
		/// </summary>
		protected override void Open1 (IUrl url) {
			base.Open1(url);
			mSkinFile = new MimicSkinFile(MimicProject.SharedTemporaryProject);
			mSkinFile.LoadDocument(this.Document);
		}

		public MimicSkinFile SkinFile {
			get {
				return mSkinFile;
			}
			// Document and mSkinFile are always set together. A null value clears both.
			set {
				if (value != null) {
					this.Document = value.Document;
					mSkinFile = value;
				}
				else {
					this.Document = null;
					mSkinFile = value;
				}
			}
		}

		public override string RegistryRoot {
			get {
				return "MimicSkinEditor";
			}
		}

		public override string TypeLabel {
			get {
				return "Skin Editor";
			}
		}

		public MimicSkinEditor()
		{
			this.HideExtension = true;
			this.HelpSystemCSHID = "Skin_Editor";
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// A modal editor always shows the fixed title "Skin" instead of the file-based one.
		/// </summary>
		public override string ComputeTitleFile () {
			if (this.Modal) {
				return "Skin";
			}
			else {
				return base.ComputeTitleFile();
			}
		}

		#region Init/Close

		/// <summary>
		/// Status bar and panes are both switched off before base.Init runs.
		/// </summary>
		public override void Init() {
			CanUseStatusBar = false;
			CanUsePanes = false;
			base.Init ();
		}
		#endregion

		/// <summary>
		/// Both branches end with the same preview and new-style items. Only the leading items
		/// differ: OK/Cancel when modal, the base items otherwise.
		/// </summary>
		protected override void BuildStandardToolStripItems (ToolStrip strip) {
			if (this.Modal) {
				(new FileDialogOkCommand()).AddTo(this,strip);
				(new FileDialogCancelCommand()).AddTo(this,strip);
				Command.AddSeparatorTo (strip);
				(new FilePreviewCommand()).AddTo(this,strip);
				Command.AddSeparatorTo (strip);
				(new TELTATRO.XmlStylesEditorKit.EditNewStyleCommand()).AddTo(this,strip);
			}
			else {
				base.BuildStandardToolStripItems (strip);
				Command.AddSeparatorTo (strip);
				(new FilePreviewCommand()).AddTo(this,strip);
				Command.AddSeparatorTo (strip);
				(new TELTATRO.XmlStylesEditorKit.EditNewStyleCommand()).AddTo(this,strip);
			}
		}

		protected override void BuildDebugMenuItems (ToolStripMenuItem menu) {
			base.BuildDebugMenuItems (menu);
			Command.AddSeparatorTo (menu);
		}

		protected override void BuildViewMenuItems (ToolStripMenuItem menu) {
			base.BuildViewMenuItems (menu);
		}

		/// <summary>
		/// When modal, the edit menu is built by hand with undo/redo and clipboard commands, in
		/// place of the base set.
		/// </summary>
		protected override void BuildEditMenuItems (ToolStripMenuItem menu) {
			if (this.Modal) {
				(new EditUndoCommand()).AddTo(this,menu);
				(new EditRedoCommand()).AddTo(this,menu);
				Command.AddSeparatorTo(menu);
				(new EditCutCommand()).AddTo(this,menu);
				(new EditCopyCommand()).AddTo(this,menu);
				(new EditPasteCommand()).AddTo(this,menu);
				(new EditDeleteCommand()).AddTo(this,menu);
			}
			else {
				base.BuildEditMenuItems(menu);
			}
		}

		protected override void BuildFileMenuItems (ToolStripMenuItem menu) {
			if (this.Modal) {
				(new FileDialogOkCommand()).AddTo(this,menu);
				(new FileDialogCancelCommand()).AddTo(this,menu);
			}
			else {
				base.BuildFileMenuItems(menu);
			}
		}

		/// <summary>
		/// A modal editor's main menu holds only the File and Edit menus.
		/// </summary>
		protected override void BuildMainMenu (MenuStrip menu) {
			if (this.Modal) {
				this.BuildFileMenu(menu);
				this.BuildEditMenu(menu);
			}
			else {
				base.BuildMainMenu(menu);
			}
		}

		/// <summary>
		/// FilePreviewCommand is routed here for both the update pass and execution. All other
		/// commands go to the base class.
		/// </summary>
		public override bool OnCommand (CommandContext cc) {
			if (cc.Command is FilePreviewCommand) {
				return OnFilePreviewCommand (cc);
			}
			return base.OnCommand (cc);
		}
	}
}
