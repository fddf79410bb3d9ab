/*
 * Shows a gradient palette as a table of entries and lets the user apply, edit, cut, copy, paste
 * and delete them through commands routed to OnCommand. Each command handler has two modes: with
 * cc.InUpdate set it only decides whether its menu item is enabled or checked; otherwise it acts.
 * Delete and paste never change the table directly; they build an Operation on the owning
 * PaletteViewer from remove or insert changes and run it. Copying only declares formats on the
 * shared pasteboard, which later pulls the text from ProvideData, and pasting turns that text back
 * into entries with Parse. BeginUpdate and EndUpdate bracket changes so that layout and redraw
 * happen once, at the outermost EndUpdate.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using TELTATRO.ControlsKit;

namespace TELTATRO.GradientEditorKit
{
	/// <summary>
	/// Besides being a pane, the view answers editor-closed notices, serves property values to the
	/// properties dialog and supplies data to the pasteboard.
	/// </summary>
	public class PaletteView : TELTATRO.AppKit.PaneView,
		TELTATRO.AppKit.IEditorClosedEventSink,
		TELTATRO.CoreKit.IPropertyHolder,
		TELTATRO.AppKit.IPasteboardOwner,
		IGradientPaletteInterchange
	{
		/// <summary>
		/// Message number that WndProc compares against to rebuild the context menu before the base
		/// class handles the message.
		/// </summary>
		private static int WM_CONTEXTMENU = 123;

		public PreviewShapeType PreviewMode
		{
			get
			{
				return mPreviewMode;
			}
		}
		
		public PaletteViewDataGridView Table
		{
			get
			{
				return mTable;
			}
		}
		
		public virtual string ClipboardFormat
		{
			get
			{
				return GradientPaletteInterchange.ClipboardFormat;
			}
		}

		public OperationManager OperationManager
		{
			get
			{
				return PaletteViewer.OperationManager;
			}
		}

		public PaletteFile PaletteFile
		{
			get
			{
				return mPalette;
			}
		}
		
		/// <summary>
		/// Looked up through the command router on every access rather than stored; the as cast
		/// gives null if the found editor is not a PaletteViewer. ReadOnly and OperationManager
		/// read through this property.
		/// </summary>
		public PaletteViewer PaletteViewer
		{
			get
			{
				return CommandRouter.FindEditor(this) as PaletteViewer;
			}
		}
		
		public bool ReadOnly
		{
			get
			{
				return PaletteViewer.ReadOnly;
			}
		}

		public TELTATRO.ControlsKit.IGradient SelectedGradient
		{
			get
			{
				return PrimaryGradient;
			}
		}
		
		/// <summary>
		/// Takes the first entry of Selected, which follows SelectedRowsSortedReverse order, and
		/// returns its gradient; null when nothing is selected.
		/// </summary>
		public GradientFile PrimaryGradient
		{
			get
			{
				GradientFile  gradient;
				
				foreach (PaletteFileEntry entry in Selected)
				{
					gradient = entry.Gradient;
					
					return gradient;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Lazily yields the Tag of each selected row in SelectedRowsSortedReverse order; the as
		/// cast yields null for a row whose Tag is not a PaletteFileEntry.
		/// </summary>
		public IEnumerable<PaletteFileEntry> Selected
		{
			get
			{
				PaletteFileEntry  entry;
				
				foreach (DataGridViewRow row in mTable.SelectedRowsSortedReverse)
				{
					entry = row.Tag as PaletteFileEntry ;

					yield return entry;
				}
			}
		}


		private PaletteViewDataGridView mTable;

		private PaletteFile mPalette;
		
		/// <summary>
		/// Nesting depth of BeginUpdate calls; layout and redraw are held back while it is above
		/// zero.
		/// </summary>
		private int mInUpdate;
		
		/// <summary>
		/// ChangeCount of the palette as recorded by the last Open of a non-null palette.
		/// </summary>
		private int mLastChangeCount;

		private PreviewShapeType mPreviewMode;

		/// <summary>
		/// Null after a successful TryOpen; set to mPaletteOnErrorMessage when loading threw.
		/// </summary>
		private string mPaletteErrorMessage;


		private string mNothingLoadedMessage = "(no palette is loaded)";
		private string mPaletteEmptyMessage = "(palette is empty)";
		private string mPaletteOnErrorMessage = "(palette failed to load)";

		public PaletteView()
		{
			mTable = new PaletteViewDataGridView();

			this.Controls.Add(mTable);
		}

		/// <summary>
		/// Disposes the owned palette and, if the shared interchange still points at this view,
		/// clears that reference so it no longer refers to a disposed view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mPalette != null)
				{
					mPalette.Dispose();
					mPalette = null;
				}
				if (GradientPaletteInterchange.CurrentPaletteView == this)
				{
					GradientPaletteInterchange.CurrentPaletteView = null;
				}
			}
			base.Dispose(disposing);
		}

		#region IEditorClosedEventSink Members

		/// <summary>
		/// Clears the shared current palette view only when the closed editor is this view's own
		/// viewer and this view is the current one; other editors closing leave it set.
		/// </summary>
		public virtual void OnEditorClosed(Editor e)
		{
			if (e == PaletteViewer && this == GradientPaletteInterchange.CurrentPaletteView)
			{
				GradientPaletteInterchange.CurrentPaletteView = null;
			}
		}

		#endregion

		/// <summary>
		/// Forwards to the owning editor's ClearUI and does nothing when the view has no viewer.
		/// </summary>
		protected void ClearUI()
		{
			Editor  ed;
			
			ed = PaletteViewer;
			if (ed != null)
			{
				ed.ClearUI();
			}
		}

		/// <summary>
		/// Lays out and redraws the view unless a block of changes is open.
		/// </summary>
		public void PerformUpdate()
		{
			if (mInUpdate > 0)
			{
				return;
			}
			PerformLayout();
			Invalidate();
		}
		
		public void SelectFirstVisible()
		{
		}

		/// <summary>
		/// Dispatches by command type to the matching handler and returns its result; any other
		/// command returns false as not handled here.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is EditApplyPaletteEntryCommand)
			{
				return OnEditApplyPaletteEntryCommand(cc);
			}
			if (cc.Command is EditPropertiesCommand)
			{
				return OnEditPropertiesCommand(cc);
			}
			if (cc.Command is EditDeleteCommand)
			{
				return OnEditDeleteCommand(cc);
			}
			if (cc.Command is EditCutCommand)
			{
				return OnEditCutCommand(cc);
			}
			if (cc.Command is EditPasteCommand)
			{
				return OnEditPasteCommand(cc);
			}
			if (cc.Command is EditCopyCommand)
			{
				return OnEditCopyCommand(cc);
			}
			if (cc.Command is ViewPreviewAsShapeOvalCommand)
			{
				return OnViewPreviewAsShapeOvalCommand(cc);
			}
			if (cc.Command is ViewPreviewAsShapeRectangleCommand)
			{
				return OnViewPreviewAsShapeRectangleCommand(cc);
			}
			return false;
		}

		#region IPasteboardOwner Members

		public virtual void OnLostPasteboard(TELTATRO.AppKit.Pasteboard pb)
		{
		}

		/// <summary>
		/// Ignores format, so every declared format gets the same text: the outer XML of each
		/// selected gradient root, one per line, in Selected order. Parse reads this text back,
		/// skipping whatever lies between the elements.
		/// </summary>
		public virtual object ProvideData(string format)
		{
			var builder = new StringBuilder();
			foreach (var entry in Selected)
			{
				builder.AppendLine(entry.Gradient.Root.OuterXml);
			}
			return builder.ToString();
		}
		#endregion


		/// <summary>
		/// Gets the error message, if the palette failed to load.
		/// </summary>
		public string PaletteErrorMessage
		{
			get
			{
				return mPaletteErrorMessage;
			}
		}

		/// <summary>
		/// Gets or sets the message to display if nothing is loaded.
		/// </summary>
		public string NothingLoadedMessage
		{
			get
			{
				return mNothingLoadedMessage;
			}
			set
			{
				mNothingLoadedMessage = value;
			}
		}

		/// <summary>
		/// Gets or sets the message to display if the palette is empty.
		/// </summary>
		public string PaletteEmptyMessage
		{
			get
			{
				return mPaletteEmptyMessage;
			}
			set
			{
				mPaletteEmptyMessage = value;
			}
		}

		/// <summary>
		/// Start a block of changes. Moreover calls to this method can be nested.
		/// </summary>
		public void BeginUpdate()
		{
			mInUpdate++;
		}
		

		/// <summary>
		/// Finish a block of changes. 
		/// </summary>
		public void EndUpdate()
		{
			// Example: two BeginUpdate calls raise the depth to 2; the first EndUpdate leaves 1
			// and does nothing, the second reaches 0 and lays out and invalidates once. An extra
			// EndUpdate takes it below zero and throws.
			mInUpdate--;
			if (mInUpdate < 0)
			{
				throw new Exception("Unbalanced EndUpdate()");
			}
			if (mInUpdate == 0)
			{
				PerformLayout();
				Invalidate();
			}
		}
	
		/// <summary>
		/// Disposes the previous palette only when a different document replaces it, so Reload,
		/// which passes the same palette, keeps it alive. The table is reloaded inside an update
		/// block so layout happens once; a null doc leaves no palette and keeps mLastChangeCount as
		/// it was.
		/// </summary>
		public void Open(PaletteFile doc)
		{
			if (mPalette != null && doc != mPalette)
			{
				mPalette.Dispose();
				mPalette = null;
			}
			
			mPalette = doc;
			BeginUpdate();
			
			mTable.Open(doc);
			
			if (doc != null)
			{
				mLastChangeCount = doc.ChangeCount;	
			}
			
			EndUpdate();
		}
		
		public void Reload()
		{
			Open(mPalette);
		}

		/// <summary>
		/// The new document is opened even when Load throws, so the view shows whatever it holds;
		/// the result is true only if no exception occurred, in which case PaletteErrorMessage
		/// stays null.
		/// </summary>
		public bool TryOpen(IUrl url)
		{
			PaletteFile  doc;

			mPaletteErrorMessage = null;

			doc = new PaletteFile();
			try
			{
				doc.Load(url);
			}
			catch (Exception)
			{
				mPaletteErrorMessage = mPaletteOnErrorMessage;
			}
			
			Open(doc);

			return mPaletteErrorMessage == null;
		}

		/// <summary>
		/// Creates a fresh context menu strip for this view and fills it; WndProc calls this on
		/// each context-menu message.
		/// </summary>
		protected void BuildContextMenu()
		{
			ContextMenuStrip = TELTATRO.AppKit.Command.NewContextMenuStrip(this);
			BuildContextMenu(ContextMenuStrip);
		}

		/// <summary>
		/// Virtual so a subclass can change the items; separators split the preview-shape, apply,
		/// add, clipboard and properties groups.
		/// </summary>
		protected virtual void BuildContextMenu(ContextMenuStrip menu)
		{
			new ViewPreviewAsShapeRectangleCommand().AddTo(this, menu);
			new ViewPreviewAsShapeOvalCommand().AddTo(this, menu);

			TELTATRO.AppKit.Command.AddSeparatorTo(menu);

			new EditApplyPaletteEntryCommand().AddTo(this, menu);

			TELTATRO.AppKit.Command.AddSeparatorTo(menu);

			new EditAddPaletteEntryCommand().AddTo(this, menu);

			TELTATRO.AppKit.Command.AddSeparatorTo(menu);

			new EditCutCommand().AddTo(this, menu);
			new EditCopyCommand().AddTo(this, menu);
			new EditPasteCommand().AddTo(this, menu);
			new EditDeleteCommand().AddTo(this, menu);

			TELTATRO.AppKit.Command.AddSeparatorTo(menu);

			new EditPropertiesCommand().AddTo(this, menu);
		}

        /// <summary>
        /// Rebuilds the menu before passing the message on, so the base handling sees the new
        /// ContextMenuStrip.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
        	if (m.Msg == WM_CONTEXTMENU)
        	{
				BuildContextMenu();
				
				ContextMenuStrip = ContextMenuStrip;
        	}
        	
			base.WndProc(ref m);
        }
        

		#region IPropertyHolder Members

		/// <summary>
		/// Answers from the primary selected gradient, or returns defValue unchanged when nothing
		/// is selected.
		/// </summary>
		public object GetDefaultValue(PropertyPath path, object defValue)
		{
			if (PrimaryGradient != null)
			{
				return PrimaryGradient.GetDefaultValue(path, defValue);
			}
			
			return defValue;
		}

		/// <summary>
		/// Property writes are not accepted through this view; every call throws
		/// NotSupportedException.
		/// </summary>
		public void SetProperty(PropertyPath path, object value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Walks all selected rows and merges what their gradients report. Example: rows giving 5,
		/// nothing and 5 yield 5; if the third gave 7 the result is MultiplePropertyValue.Shared.
		/// When no gradient reports the property, null is returned rather than defValue.
		/// </summary>
		public object TryGetProperty(PropertyPath path, object defValue)
		{
			object entryValue = null;
			object value = null;
			PaletteFileEntry  entry;

			foreach (DataGridViewRow row in mTable.SelectedRows)
			{
				entry = (PaletteFileEntry)row.Tag;

				if (entry.Gradient.OnGetProperty(path, defValue, out entryValue))
				{
					// Values are compared by value, so only differing values from different
					// gradients give MultiplePropertyValue. Gradients that do not define the
					// property are ignored.
					if (value != null && !object.Equals(entryValue, value))
					{
						return MultiplePropertyValue.Shared;
					}
					value = entryValue;
				}
			}
			return value;
		}

		#endregion

		#region Command stuff
		/// <summary>
		/// While updating it enables the item only for a writable palette with at least one
		/// selected row; run on a read-only palette it marks the command failed. Otherwise it
		/// builds the properties dialog, which reads values through a LazyPropertyBag wrapping this
		/// view's IPropertyHolder members and names the viewer as originator of the operation on
		/// accept.
		/// </summary>
		protected bool OnEditPropertiesCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && (mTable.SelectedRows.Count >= 1);
				return true;
			}
		
			if (ReadOnly)
			{
				cc.Failed = true;
				return true;
			}
		
			var dialog = new PropertiesDialog();

			dialog.BottomPage = new GradientPreviewDialogPage();
			dialog.AddPage(new GradientBasicDialogPage(), "Basic");
			dialog.AddPage(new GradientAdvancedDialogPage(), "Advanced");
			dialog.AddPage(new GradientInfoDialogPage(), "Info");

			dialog.EnableSplitter = true;
			dialog.Splitter.AutoChangeLayout = false;

			dialog.PropertyBag = new LazyPropertyBag(this);
			dialog.OnAcceptOperationOriginator = this.PaletteViewer;
			// The dialog is disposed once Run returns.
			using (dialog)
			{
				dialog.Run(this);
			}

			return true;
		}

		/// <summary>
		/// Same enable rule as properties; run on a writable palette, it removes every selected
		/// entry in one operation named by the command.
		/// </summary>
		protected bool OnEditDeleteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && (mTable.SelectedRows.Count >= 1);
			}
			else
			{
				if (ReadOnly)
				{
					cc.Failed = true;
				}
				else
				{
					Delete(cc.OperationName);
				}
			}
			return true;
		}

		protected bool OnEditCutCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly && (mTable.SelectedRows.Count >= 1);
			}
			else
			{
				if (ReadOnly)
				{
					cc.Failed = true;
				}
				else
				{
					// The pasteboard is declared, and takes the rows' data, before they are removed.
					CopyTo(TELTATRO.AppKit.Pasteboard.Shared);
					Delete(cc.OperationName);
				}
			}
			return true;
		}

		/// <summary>
		/// Copy stays enabled for read-only palettes, since it only declares data on the pasteboard
		/// and changes nothing.
		/// </summary>
		protected bool OnEditCopyCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mTable.SelectedRows.Count > 0;
			}
			else
			{
				CopyTo(TELTATRO.AppKit.Pasteboard.Shared);
			}
			return true;
		}


		/// <summary>
		/// Enabled only for exactly one selected row and a current editor view that reports it can
		/// apply a gradient. When run, the editor and selection are checked again before the
		/// primary gradient is handed over.
		/// </summary>
		protected bool OnEditApplyPaletteEntryCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = ! ReadOnly && mTable.SelectedRows.Count == 1 
					&& GradientPaletteInterchange.CurrentEditorView != null 
					&& GradientPaletteInterchange.CurrentEditorView.CanApplyGradient;
			}
			else
			{
				if (GradientPaletteInterchange.CurrentEditorView != null && PrimaryGradient != null)
				{
					GradientPaletteInterchange.CurrentEditorView.ApplyGradient(PrimaryGradient);
				}
			}
			return true;
		}

		/// <summary>
		/// Reads this view's clipboard format from the shared pasteboard as text, turns it into
		/// entries with Parse and inserts them all in one operation named by the command;
		/// enablement depends only on ReadOnly, not on what the pasteboard holds.
		/// </summary>
		protected bool OnEditPasteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = !ReadOnly;
			}
			else
			{
				if (ReadOnly)
				{
					cc.Failed = true;
				}
				else
				{
					var xml = Pasteboard.Shared.GetData(ClipboardFormat) as string;
					var list = Parse(xml);

					var operation = PaletteViewer.StartOperation(cc.OperationName);

					foreach (var entry in list)
					{
						var change = new InsertGradientPaletteChange(entry);
						operation.AddChange(change);
					}

					operation.Run();
				}
			}
			return true;
		}

		/// <summary>
		/// Switching shape calls Reload, which reopens the same palette so the table is filled
		/// again; the checked state marks the current shape.
		/// </summary>
		protected bool OnViewPreviewAsShapeOvalCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				cc.Checked = mPreviewMode == PreviewShapeType.Oval;
			}
			else
			{
				mPreviewMode = PreviewShapeType.Oval;
				
				Reload();
			}
			return true;
		}

		protected bool OnViewPreviewAsShapeRectangleCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				cc.Checked = mPreviewMode == PreviewShapeType.Rectangle;
			}
			else
			{
				mPreviewMode = PreviewShapeType.Rectangle;
				
				Reload();
			}
			return true;
		}

		#endregion
		#region IPasteboardOwner Members

		public virtual void BroadcastWillChange()
		{
			TELTATRO.AppKit.Pasteboard.Shared.PasteboardOwnerWillChange(this);
		}

		/// <summary>
		/// Clears the pasteboard and declares both plain text and the palette format with this view
		/// as owner; the data itself comes from ProvideData.
		/// </summary>
		public virtual void CopyTo(TELTATRO.AppKit.Pasteboard pboard)
		{
			pboard.Clear();
			pboard.Declare(this, @"text");
			pboard.Declare(this, this.ClipboardFormat);
			pboard.PasteboardOwnerWillChange(this);	// taken now, before a click selects another row
		}
		#endregion

		/// <summary>
		/// Starts one operation on the viewer with the given name, adds a remove change for each
		/// selected entry and runs them together.
		/// </summary>
		public virtual void Delete(string pretty)
		{
			Operation operation = PaletteViewer.StartOperation(pretty);
			
			foreach (var entry in Selected)
			{
				operation.AddChange(new RemoveGradientPaletteChange(entry));
			}
			
			operation.Run();
		}

		/// <summary>
		/// Builds a fragment in the palette's own XmlDocument so the parsed nodes belong to it,
		/// then wraps each top-level element as a new entry after passing it to
		/// PaletteFile.InitNew; non-element nodes are skipped. An empty string gives an empty list.
		/// </summary>
		public List<PaletteFileEntry> Parse(string xml)
		{
			var other = PaletteFile.XmlDocument.CreateDocumentFragment();

			other.InnerXml = xml;

			var list = new List<PaletteFileEntry>();
			foreach (XmlNode node in other.ChildNodes)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					PaletteFile.InitNew(node);
					var entry = new PaletteFileEntry(node);

					list.Add(entry);
				}
			}
			return list;

		}
	}
}
