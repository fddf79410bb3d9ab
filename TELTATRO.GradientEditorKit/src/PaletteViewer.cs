/*
 * Hosts a PaletteView in an editor and connects file and edit commands to it: opening, creating
 * and deleting palette files, and adding gradient entries through undoable operations. Init
 * creates the view and makes sure the user's own palette file exists. It then chooses a start-up
 * palette and loads the factory and user palette lists that feed the Open command's drop-down. Any
 * file whose URL lies under the application's startup path opens read-only, which disables adding
 * entries and deleting the file. Operations started here name this viewer as their originator; the
 * view reloads after each do or undo and is told before a do that a change is coming.
 */
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TELTATRO.GradientEditorKit
{
	public class PaletteViewer : Editor, IOperationOriginator
	{
		/// <summary>
		/// Filled by Init; CollectPalettes offers only those entries whose files still exist.
		/// </summary>
		private UrlList mFactoryPalettes = new UrlList ();
		/// <summary>
		/// Init sets this to the user's palettes, and Open adds each file it shows.
		/// </summary>
		private UrlList mOpenedPalettes = new UrlList ();

		#region Methods to override/replace
		protected override void InitOpenFileDialog (OpenFileDialog dlg)
		{
			Dialog.AddFilterExtension (dlg, "Gradient Palette", PaletteFile.Extension);
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}
		
		protected override void Open1 (IUrl url)
		{
			// Read-only status is decided by location only: any URL under the startup path cannot
			// be edited.
			ReadOnly = Url.StartupPath.IsPrefixOf (url);
			PaletteFile file = new PaletteFile ();
			file.Load (url);
			Open (file);
		}
		
		protected void Open (PaletteFile file)
		{
			// If we are not doing open files then keep track of the files that we have visited in this session.
			if (!this.CanOpenFiles)
				AddRecentFile (file.SourceUrl);
			// Added with AddUnique, so reopening the same palette does not repeat it in the Open
			// drop-down.
			mOpenedPalettes.AddUnique (file.SourceUrl.ToUrl ());
			mPaletteView.Open (file);
		}
		#endregion
		#region Commands
		#region Edit...
		protected bool OnEditAddPaletteEntryCommand (CommandContext cc)
		{
			// Handles both passes: the update pass only enables or disables the command, and the
			// run pass adds the entry. Either way it returns true to mark the command as handled.
			IUrl folder = (IUrl) cc.Argument;

			if (cc.InUpdate) {
				cc.Enabled = !ReadOnly;
				return true;
			}

			// On a read-only palette the run pass reports Failed instead of changing anything.
			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}
			
			// GenerateNew does not attach the element to the document; the entry is handed to
			// InsertGradientPaletteChange inside the operation.
			PaletteFileEntry gradient = PaletteFile.GenerateNew ();

			// StartOperation below tags the operation with this viewer as Originator.
			Operation op = StartOperation (cc.OperationName);
			op.AddChange (new InsertGradientPaletteChange (gradient));
			op.Run ();

			return true;
		}
		#endregion
		#region File...
		protected bool OnFileDeletePaletteCommand (CommandContext cc)
		{
			IUrl url = (IUrl) cc.Argument;

			if (cc.InUpdate) {
				// Disabled when nothing is loaded, or when the open file is the user palette that
				// Init creates.
				cc.Enabled = !ReadOnly && CurrentUrl != null && !CurrentUrl.Equals (GetUserPalette ());
				return true;
			}

			if (ReadOnly) {
				cc.Failed = true;
				return true;
			}

			UA.Format ("Are you sure you want to send {0} to the Recycle Bin?", CurrentUrl.ToFileSystemPath ());
			bool delFile = UA.ConfirmYesNo ();
			if (!delFile) {
				// Declining the confirmation marks the command Aborted rather than Failed.
				cc.Aborted = true;
				return true;
			}
			
			// Only after the file is recycled does the viewer switch to the user palette. If
			// recycling fails, the current palette stays open.
			delFile = UA.TryRecycleFile (CurrentUrl);
			if (delFile)
				Open (GetUserPalette ());

			return true;
		}

		protected bool OnFileNewPaletteCommand (CommandContext cc)
		{
			IUrl url = (IUrl) cc.Argument;

			if (cc.InUpdate) {
				cc.Enabled = true;
				return true;
			}
			
			// Get rid of old document.
			DialogResult save = SaveBeforeOpen ();
			// Unsaved changes are offered for saving first. Cancel, or a save that fails, aborts
			// before the dialog appears.
			if (save == DialogResult.Cancel) {
				cc.Aborted = true;
				return true;
			}
			
			if (save == DialogResult.Yes && !Save ())
				{ cc.Aborted = true; return true; }

			using (NewPaletteDialog dlg = new NewPaletteDialog ()) {
				DialogResult result = dlg.Run (this);
				if (result == DialogResult.Cancel)
					{ cc.Aborted = true;  return true; }

				// The dialog has already checked this URL and refused existing files, so saving
				// below creates a new file.
				IUrl newUrl = dlg.EnteredUrl;
				
				PaletteFile newFile = new PaletteFile ();
				newFile.SourceUrl = newUrl;
				// An empty palette is written to disk first, then opened again by URL like any
				// other file.
				newFile.Save ();
				
				Open (newUrl);
			}
			
			return true;
		}

		protected bool OnFileOpenPaletteCommand (CommandContext cc)
		{
			IUrl url = (IUrl) cc.Argument;

			if (cc.InUpdate) {
				cc.Enabled = true;

				// In the update pass the command's value becomes the current file name, with "
				// (Read-only)" appended when editing is blocked.
				string readOnlyMessage = "Read-only";
				if (CurrentUrl != null) {
					string name = CurrentUrl.GetFileName ();
					if (ReadOnly)
						name += " (" + readOnlyMessage + ")";
					cc.Value = name;
				}

				if (cc.LoadNewItems) {
					UrlList list = CollectPalettes ();
					// The current file is added after sorting and without an existence check. If
					// it is not already listed it appears last.
					if (CurrentUrl != null)
						list.AddUnique (CurrentUrl.ToUrl ());
					
					DialogItemList items = new DialogItemList ();

					foreach (IUrl playbackUrl in list) {
						string head = playbackUrl.GetFileName ();
						// Entries are marked read-only by location, using the same startup-path
						// test that Open1 uses.
						if (Url.StartupPath.IsPrefixOf (playbackUrl))
							head += " (" + readOnlyMessage + ")";
						items.Add (new DialogItem (playbackUrl, head));
					}
					
					cc.Items = items;
				}

				return true;
			}
			
			// Get rid of old document.
			DialogResult save = SaveBeforeOpen ();
			if (save == DialogResult.Cancel) {
				cc.Aborted = true;
				return true;
			}
			// Same save step as the New command. Cancel, or a save that fails, keeps the current
			// palette.
			if (save == DialogResult.Yes && !Save ())
				{ cc.Aborted = true; return true; }

			// Without a URL argument the run pass only performs the save step.
			if (url != null)
				Open (url);

			return true;
		}
		#endregion
		#endregion
		#region Overrides...
		protected override void InitSaveFileDialog (SaveFileDialog dlg)
		{
			Dialog.AddFilterExtension (dlg, "Gradient Palette", PaletteFile.Extension);
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}
		
		public override MemoryStream SaveToMemory (IUrl url)
		{
			// Serializes the palette the view currently holds, whatever URL is passed.
			return mPaletteView.PaletteFile.SaveToMemory ();
		}
		#endregion
		#region IOperationOriginator...
		public override void OnAfterDoOperation (Operation op)
		{
			// After an operation is done, the view reloads to show the changed palette.
			this.PaletteView.Reload ();
		}
		
		public override void OnAfterUndoOperation (Operation op)
		{
			this.PaletteView.Reload ();
		}
		
		public override void OnBeforeDoOperation (Operation op)
		{
			this.PaletteView.BroadcastWillChange ();	// a cut or copy keeps the gradients as they were
		}
		
		/// <summary>
		/// Unlike OnBeforeDoOperation, undo sends no advance notice to the view.
		/// </summary>
		public override void OnBeforeUndoOperation (Operation op)
		{
		}
		
		public override Operation StartOperation (string name)
		{
			Operation op = OperationManager.StartOperation (name);
			// Setting Originator links the operation to this viewer's IOperationOriginator
			// callbacks.
			op.Originator = this;
			return op;
		}

		public override void AddPropertyBagChanges (Operation op, PropertyBag bag)
		{
			// Adds one PropertyChange for each selected row, all sharing the same bag. With no
			// selection the operation gets no changes.
			foreach (DataGridViewRow row in this.PaletteView.Table.SelectedRows) {
				PaletteFileEntry gradient = (PaletteFileEntry) row.Tag;
				PropertyChange change = new PropertyChange (gradient.Gradient, bag);
				op.AddChange (change);
			}
		}
		#endregion
		#region Responder...
		public override bool OnCommand (CommandContext cc)
		{
			// Commands are matched by type. Any other command, including
			// EditApplyPaletteEntryCommand, goes to the base editor.
			if (cc.Command is EditAddPaletteEntryCommand)
				return OnEditAddPaletteEntryCommand (cc);

			if (cc.Command is FileOpenPaletteCommand)
				return OnFileOpenPaletteCommand (cc);
			else if (cc.Command is FileNewPaletteCommand)
				return OnFileNewPaletteCommand (cc);
			else if (cc.Command is FileDeletePaletteCommand)
				return OnFileDeletePaletteCommand (cc);

			return base.OnCommand (cc);
		}
		#endregion
		#region Requests...
		#region Misc...
		public void TryInstallUserPalette ()
		{
			IUrl url = GetUserPalette ();
			// Writes an empty palette only when the file is missing, so existing user content is
			// never overwritten. The temporary PaletteFile is disposed right after saving.
			if (!url.DoesFileExist ())
			{
				using (PaletteFile file = new PaletteFile ()) {
					file.SourceUrl = url;
					file.Save ();
				}
			}
		}
		protected UrlList CollectPalettes ()
		{
			IUrl userPalette = GetUserPalette ();
			
			UrlList list = new UrlList ();
			// The user palette is always listed, without the existence check the other two lists
			// get.
			list.AddUnique (userPalette.ToUrl ());
			foreach (Url playUrl in mOpenedPalettes)
				if (playUrl.DoesFileExist ())
					list.AddUnique (playUrl);
			foreach (Url factoryUrl in mFactoryPalettes)
				if (factoryUrl.DoesFileExist ())
					list.AddUnique (factoryUrl);
			
			// Sorted after merging. A URL found in both the opened and factory lists appears once.
			list.Sort ();
			
			return list;
		}
		protected IUrl GetUserPalette ()
		{
			return GradientPaletteInterchange.GetUserPalette ();
		}
		#endregion
		#endregion
		#region Properties
		#region PaletteFile
		public PaletteFile PaletteFile
		{
			get { return this.PaletteView.PaletteFile; }
		}
		#endregion
		#region PaletteView
		private PaletteView mPaletteView;
		public PaletteView PaletteView
		{
			get { return mPaletteView; }
		}
		#endregion
		#region RegistryRoot
		public override string RegistryRoot
		{
			get { return "GradientPaletteViewer"; }
		}
		#endregion
		#region TypeLabel
		public override string TypeLabel
		{
			get { return "Gradients"; }
		}
		#endregion
		#endregion
		#region Methods
		public PaletteViewer ()
		{
			this.HelpSystemCSHID = "CSHIDXX";
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}
		#region Initializing...
		public override void Init ()
		{
			base.Init ();
			// The view must exist before anything below or later adds, shows or opens into it.
			InitPaletteView ();
			TryInstallUserPalette ();
			// Falls back to the last palette only when no start-up URL was supplied.
			if (this.StartUpUrl == null)
				this.StartUpUrl = GradientPaletteInterchange.GetLastPalette ();
			
			mFactoryPalettes = GradientPaletteInterchange.GetFactoryPalettes ();
			mOpenedPalettes = GradientPaletteInterchange.GetUserPalettes ();

			// Without panes the view goes straight into the editor body at child index 0; with
			// panes, NewPaneView returns it.
			if (!CanUsePanes) {
				this.EditorBody.Controls.Add (mPaletteView);
				this.EditorBody.Controls.SetChildIndex (mPaletteView, 0);
			}
		}

		protected override void InitEmbeddedCapabilities ()
		{
			base.InitEmbeddedCapabilities ();
		}

		public virtual void InitPaletteView ()
		{
			mPaletteView = new PaletteView ();
			mPaletteView.Dock = DockStyle.Fill;
			mPaletteView.BackColor = Color.White;
			mPaletteView.AllowDrop = true;
		}
		#endregion

		public override void SelectPrimary()
		{
			this.mPaletteView.Focus ();
		}
		#region UI...
		#region Menu...
		protected override void BuildDebugMenuItems(ToolStripMenuItem menu) {
			base.BuildDebugMenuItems(menu);
			Command.AddSeparatorTo(menu);
		}

		protected override void BuildViewMenuItems (ToolStripMenuItem menu)
		{
			base.BuildViewMenuItems (menu);
			Command.AddSeparatorTo (menu);
		}
		#endregion
		#region Toolbar...
		protected override void BuildStandardToolStripItems (ToolStrip strip)
		{
			new EditApplyPaletteEntryCommand ().AddTo (this, strip);
			Command.AddSeparatorTo (strip);
			new FileOpenPaletteCommand ().AddTo (this, strip);
			new FileNewPaletteCommand ().AddTo (this, strip);
			new FileDeletePaletteCommand ().AddTo (this, strip);
			Command.AddSeparatorTo (strip);
			new EditAddPaletteEntryCommand ().AddTo (this, strip);
		}
		#endregion
		#region ViewSelect...
		protected override IPaneView NewPaneView (Pane pod)
		{
			// Only the pane named _MainView receives the palette view, titled Palette. Other panes
			// go to the base editor.
			if (pod.Name == "_MainView") {
				pod.Title = "Palette";
				return mPaletteView;
			}

			return base.NewPaneView(pod);
		}
		#endregion
		#endregion
		#endregion
	}
}
