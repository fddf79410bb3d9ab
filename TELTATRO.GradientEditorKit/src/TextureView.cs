/*
 * Lists textures from a folder in a table, with a toolbar copy button and a context menu for
 * preview shape, applying a texture and copying. The folder is opened lazily: InitiateUpdate opens
 * the factory folder only while none is loaded, and Reload reopens the current one after the
 * preview shape changes. Commands go through OnCommand to handlers that, with cc.InUpdate set,
 * only set enabled or checked state, and otherwise act. Copy declares formats on the shared
 * pasteboard, and ProvideData later serializes the selected texture; applying hands the selected
 * texture to the current editor view.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;

namespace TELTATRO.GradientEditorKit
{
	public class TextureView : TELTATRO.AppKit.PaneView,
		TELTATRO.AppKit.IPasteboardOwner,
		TELTATRO.ControlsKit.ITexturePaletteInterchange,
		TELTATRO.AppKit.IUIUpdateConsumer
	{
		/// <summary>
		/// Message number that WndProc compares against to rebuild the context menu.
		/// </summary>
		private static int WM_CONTEXTMENU = 123;

		public virtual void BroadcastWillChange()
		{
			TELTATRO.AppKit.Pasteboard.Shared.PasteboardOwnerWillChange(this);
		}

		public virtual void CopyTo(TELTATRO.AppKit.Pasteboard pboard)
		{
			pboard.Clear();
			pboard.Declare(this, @"text");
			pboard.Declare(this, this.ClipboardFormat);
			pboard.PasteboardOwnerWillChange(this);	// taken now, before a click selects another row
		}

		public TELTATRO.AppKit.PreviewShapeType PreviewMode
		{
			get
			{
				return mPreviewMode;
			}
		}
		
		public TextureViewDataGridView Table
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
				return TELTATRO.ControlsKit.TexturePaletteInterchange.ClipboardFormat;
			}
		}

		/// <summary>
		/// First style in SelectedRowsSortedReverse order, or null with no selection; the as cast
		/// also gives null when a row's Tag is not a FillStyle.
		/// </summary>
		public TELTATRO.AppKit.FillStyle SelectedTexture
		{
			get
			{
				TELTATRO.AppKit.FillStyle  retval;
				
				foreach (DataGridViewRow row in mTable.SelectedRowsSortedReverse)
				{
					retval = row.Tag as TELTATRO.AppKit.FillStyle ;
					return retval;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Lazily yields each selected row's Tag as a FillStyle, in the same order as
		/// SelectedTexture reads them.
		/// </summary>
		public IEnumerable<TELTATRO.AppKit.FillStyle > Selected
		{
			get
			{
				TELTATRO.AppKit.FillStyle  style;
				
				foreach (DataGridViewRow row in mTable.SelectedRowsSortedReverse)
				{
					style = row.Tag as TELTATRO.AppKit.FillStyle ;
					
					yield return style;
				}
			}
		}


		private TextureViewDataGridView mTable;

		private TELTATRO.AppKit.CustomToolStrip mToolstrip;
		
		/// <summary>
		/// Nesting depth of BeginUpdate calls; layout and redraw wait until it returns to zero.
		/// </summary>
		private int mInUpdate;
		
		/// <summary>
		/// Folder last passed to Open; while it is null, InitiateUpdate loads the factory folder.
		/// </summary>
		private TELTATRO.CoreKit.IUrl mFolder;

		private TELTATRO.AppKit.PreviewShapeType mPreviewMode;

		private string mNothingLoadedMessage = "(no folder is loaded)";
		
		private string mPaletteEmptyMessage = "(folder is empty)";

		private string mPaletteMissingMessage = "(folder is missing)";

		/// <summary>
		/// The copy command is placed on the toolbar once here, while the context menu is rebuilt
		/// on each context-menu message.
		/// </summary>
		public TextureView()
		{
			mTable = new TextureViewDataGridView();
			
			this.Controls.Add(mTable);

			mToolstrip = new TELTATRO.AppKit.CustomToolStrip();
			mToolstrip.SetupStandardToolstrip();

			this.Controls.Add(mToolstrip);

			new TELTATRO.AppKit.EditCopyCommand().AddTo(this, mToolstrip);
		}

		protected override void Dispose(bool disposing)
		{
			// Clears the shared current texture view only when it still points at this view.
			if (disposing && TexturePaletteInterchange.CurrentTextureView == this)
			{
				TexturePaletteInterchange.CurrentTextureView = null;
			}

			base.Dispose(disposing);
		}


		protected void BuildContextMenu()
		{
			ContextMenuStrip = TELTATRO.AppKit.Command.NewContextMenuStrip(this);
			BuildContextMenu(ContextMenuStrip);
		}

		protected virtual void BuildContextMenu(ContextMenuStrip menu)
		{
			new ViewPreviewAsShapeRectangleCommand().AddTo(this, menu);
			new ViewPreviewAsShapeOvalCommand().AddTo(this, menu);

			TELTATRO.AppKit.Command.AddSeparatorTo(menu);

			new EditApplyTextureEntryCommand().AddTo(this, menu);

			TELTATRO.AppKit.Command.AddSeparatorTo(menu);

			new TELTATRO.AppKit.EditCopyCommand().AddTo(this, menu);
		}

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
        	if (m.Msg == WM_CONTEXTMENU)
        	{
				BuildContextMenu();
				
				ContextMenuStrip = ContextMenuStrip;
        	}
        	
			base.WndProc(ref m);
        }


		#region IResponder command processing

		protected bool OnEditCopyCommand(TELTATRO.AppKit.CommandContext cc)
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
		/// Enabled for exactly one selected row and a current editor view that can apply textures.
		/// When run, the editor and selection are checked again before applying.
		/// </summary>
		protected bool OnEditApplyTextureEntryCommand(TELTATRO.AppKit.CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = mTable.SelectedRows.Count == 1 
					&& TexturePaletteInterchange.CurrentEditorView != null 
					&& TexturePaletteInterchange.CurrentEditorView.CanApplyTexture;
			}
			else
			{
				if (TexturePaletteInterchange.CurrentEditorView != null && SelectedTexture != null)
				{
					TexturePaletteInterchange.CurrentEditorView.ApplyTexture(SelectedTexture);
				}
			}
			
			return true;
		}

		protected bool OnViewPreviewAsShapeOvalCommand(TELTATRO.AppKit.CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				cc.Checked = mPreviewMode == TELTATRO.AppKit.PreviewShapeType.Oval;
			}
			else
			{
				mPreviewMode = TELTATRO.AppKit.PreviewShapeType.Oval;
				// Reopens the current folder so the table is filled again with the new shape.
				Reload();
			}

			return true;
		}

		protected bool OnViewPreviewAsShapeRectangleCommand(TELTATRO.AppKit.CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.Enabled = true;
				cc.Checked = mPreviewMode == TELTATRO.AppKit.PreviewShapeType.Rectangle;
			}
			else
			{
				mPreviewMode = TELTATRO.AppKit.PreviewShapeType.Rectangle;
				Reload();
			}

			return true;
		}

		#endregion


		/// <summary>
		/// Dispatches by command type to the matching handler; any other command returns false as
		/// not handled here.
		/// </summary>
		public override bool OnCommand(TELTATRO.AppKit.CommandContext cc)
		{
			if (cc.Command is EditApplyTextureEntryCommand)
			{
				return OnEditApplyTextureEntryCommand(cc);
			}
			if (cc.Command is TELTATRO.AppKit.EditCopyCommand)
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


		/// <summary>
		/// Gets or sets the message to display if the texture palette folder cannot be loaded.
		/// </summary>
		public string PaletteMissingMessage
		{
			get
			{
				return mPaletteMissingMessage;
			}
			set
			{
				mPaletteMissingMessage = value;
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
			// Only the call that brings the depth back to zero lays out and redraws; going below
			// zero throws.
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
		/// Stores the folder before filling the table so Reload can reopen it; a null folder is
		/// stored too, which lets InitiateUpdate load the factory folder later.
		/// </summary>
		public void Open(TELTATRO.CoreKit.IUrl folder)
		{
			BeginUpdate();

			mFolder = folder;
			mTable.Open(folder);

			EndUpdate();
		}

		public void Reload()
		{
			Open(mFolder);
		}

		/// <inheritdoc />
		public void InitiateUpdate()
		{
			// Runs only while no folder is set, so a folder already opened is not replaced by the
			// factory folder.
			if (mFolder == null)
			{
				Open(TexturePaletteInterchange.GetFactoryFolder());
			}
		}


		#region IPasteboardOwner Members

		public virtual void OnLostPasteboard(TELTATRO.AppKit.Pasteboard pb)
		{
		}

		/// <summary>
		/// Only the texture clipboard format gets data, the outer XML of SelectedTexture; any other
		/// format, including the declared text format, gets an empty string.
		/// </summary>
		public virtual object ProvideData(string format)
		{
			if (format == TexturePaletteInterchange.ClipboardFormat)
			{
				return this.SelectedTexture.ToXml().OuterXml;
			}

			return "";
		}
		#endregion
	}
}
