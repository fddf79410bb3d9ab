/*
 * Builds the editor's window parts from its capability flags and fills its panes with views.
 * BuildUserInterface, which Run calls once, makes the pane dock, then the tool strips, the menu
 * bar and the status bar, and last puts a "_MainView" pane and the default panes into the dock and
 * loads their views. Views come from NewPaneView, which asks the responder controllers that are
 * IPaneLoader; a view that is an Editor becomes a sub editor and is started inside its pane. Tool
 * strips are kept by name in mToolStrips and joined to one ToolStripPanel per side. The Toolbars,
 * Test Folders and Send To submenus rebuild their items each time they open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	public partial class Editor
	{
		private MenuStrip mMenuStrip;
		private StatusStrip mStatusStrip;
		/// <summary>
		/// Only the root editor's label is written (SetStatus); it stays null when CanUseStatusBar
		/// is false.
		/// </summary>
		internal ToolStripStatusLabel mStatusLabel;
		/// <summary>
		/// Filled by DockTool; read by the Toolbars menu (RootToolStrips) and by UpdateUI.
		/// </summary>
		private Dictionary<string, ToolStrip> mToolStrips = new Dictionary<string, ToolStrip>();
		/// <summary>
		/// One panel per side of the editor body, made when the first strip is docked to that side.
		/// </summary>
		private Dictionary<DockStyle, ToolStripPanel> mToolStripPanels = new Dictionary<DockStyle, ToolStripPanel>();
		/// <summary>
		/// Null when CanUsePanes is false; PaneDock then falls back to the owner's dock.
		/// </summary>
		private PaneDockPanel mPaneDock;

		private void BuildUserInterface()
		{
			if (CanUsePanes)
			{
				mPaneDock = new PaneDockPanel();
				mEditorBody.Controls.Add(mPaneDock);
				// Controls added to the body later (the tool strip panels of DockTool) go behind
				// the pane dock in z-order.
				mPaneDock.BringToFront();
			}
			if (CanUseToolStrips)
			{
				BuildToolStrips1();
			}
			if (CanUseMenuStrip)
			{
				mMenuStrip = new MenuStrip();
				BuildMainMenu(mMenuStrip);
				Controls.Add(mMenuStrip);
				// Lets the form treat this strip as its main menu.
				MainMenuStrip = mMenuStrip;
			}
			if (CanUseStatusBar)
			{
				mStatusStrip = new StatusStrip();
				mStatusLabel = new ToolStripStatusLabel();
				mStatusLabel.Spring = true;
				mStatusLabel.TextAlign = ContentAlignment.MiddleLeft;
				mStatusStrip.Items.Add(mStatusLabel);
				// The ShowStatusBar setting of the editor's registry decides, shown by default.
				mStatusStrip.Visible = Registry.GetBool("ShowStatusBar", true);
				Controls.Add(mStatusStrip);
			}
			if (mPaneDock != null)
			{
				Pane main = new Pane();
				// FindMainView finds the main view by this name.
				main.Name = "_MainView";
				main.Dock = DockStyle.Fill;
				main.PaneStyle = PaneStyle.None;
				mPaneDock.InstallPane(main);
				LoadPaneView(main);
				// An editor with no main view keeps only its default panes.
				if (main.View == null)
				{
					mPaneDock.RemovePane(main);
				}
				else if (!IsMdiEditor)
				{
					// A non-MDI editor shows its one main view without fill tabs.
					mPaneDock.SetFillTabsVisible(false);
				}
				AddDefaultPanes(mPaneDock);
				// A copy, so panes that loading a view adds or removes do not upset the loop.
				foreach (Pane pane in new List<Pane>(mPaneDock.Panes))
				{
					// Skips panes that already have a view, such as the main pane.
					if (pane.View == null)
					{
						LoadPaneView(pane);
					}
				}
			}
		}

		#region Menus

		protected virtual void BuildMainMenu(MenuStrip menu)
		{
			BuildFileMenu(menu);
			BuildEditMenu(menu);
			BuildViewMenu(menu);
			BuildToolsMenu(menu);
			BuildDebugMenu(menu);
			BuildHelpMenu(menu);
		}

		internal static ToolStripMenuItem AddMenu(MenuStrip menu, string title)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(title);
			menu.Items.Add(item);
			return item;
		}

		protected void BuildFileMenu(MenuStrip menu)
		{
			BuildFileMenuItems(AddMenu(menu, "&File"));
		}

		protected void BuildEditMenu(MenuStrip menu)
		{
			BuildEditMenuItems(AddMenu(menu, "&Edit"));
		}

		protected void BuildViewMenu(MenuStrip menu)
		{
			BuildViewMenuItems(AddMenu(menu, "&View"));
		}

		protected void BuildToolsMenu(MenuStrip menu)
		{
			BuildToolsMenuItems(AddMenu(menu, "&Tools"));
		}

		// The Debug menu is left out of frozen (shipping) builds.
		protected void BuildDebugMenu(MenuStrip menu)
		{
			if (Application.Shared.ReleaseStatus != ReleaseStatus.Frozen)
			{
				BuildDebugMenuItems(AddMenu(menu, "&Debug"));
			}
		}

		protected void BuildHelpMenu(MenuStrip menu)
		{
			BuildHelpMenuItems(AddMenu(menu, "&Help"));
		}

		protected virtual void BuildFileMenuItems(ToolStripMenuItem menu)
		{
			// A modal editor (a dialog) offers OK and Cancel in place of the file commands.
			if (Modal)
			{
				new FileDialogOkCommand().AddTo(this, menu);
				new FileDialogCancelCommand().AddTo(this, menu);
				return;
			}
			if (CanOpenFiles)
			{
				new FileOpenCommand().AddTo(this, menu);
				Command.AddSeparatorTo(menu);
			}
			new FileSaveCommand().AddTo(this, menu);
			new FileSaveAsCommand().AddTo(this, menu);
			new FileSaveToCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			new MenuSendToCommand().AddTo(this, menu);
			if (CanPrint)
			{
				new FilePrintCommand().AddTo(this, menu);
			}
			Command.AddSeparatorTo(menu);
			new FileExitCommand().AddTo(this, menu);
		}

		protected virtual void BuildEditMenuItems(ToolStripMenuItem menu)
		{
			new EditUndoCommand().AddTo(this, menu);
			new EditRedoCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			new EditCutCommand().AddTo(this, menu);
			new EditCopyCommand().AddTo(this, menu);
			new EditPasteCommand().AddTo(this, menu);
			new EditDeleteCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			new EditSelectAllCommand().AddTo(this, menu);
		}

		protected virtual void BuildViewMenuItems(ToolStripMenuItem menu)
		{
			BuildToolbarsMenu(menu);
			if (CanUseStatusBar)
			{
				new ViewToggleShowStatusBarCommand().AddTo(this, menu);
			}
		}

		// Options... shows the pages that LoadOptionsDialog adds.
		protected virtual void BuildToolsMenuItems(ToolStripMenuItem menu)
		{
			ToolStripMenuItem options = new ToolStripMenuItem("&Options...");
			options.Click += delegate { ShowOptionsDialog(); };
			menu.DropDownItems.Add(options);
		}

		protected virtual void BuildDebugMenuItems(ToolStripMenuItem menu)
		{
			new DebugReportBugCommand().AddTo(this, menu);
		}

		protected virtual void BuildHelpMenuItems(ToolStripMenuItem menu)
		{
			new HelpContentsCommand().AddTo(this, menu);
			Command.AddSeparatorTo(menu);
			new HelpAboutCommand().AddTo(this, menu);
		}

		// A Toolbars submenu that shows and hides the tool strips.
		protected void BuildToolbarsMenu(ToolStripMenuItem menu)
		{
			ToolStripMenuItem toolbars = new ToolStripMenuItem("&Toolbars");
			// A placeholder, so the item opens as a submenu; its items are rebuilt on every
			// opening.
			toolbars.DropDownItems.Add(new ToolStripMenuItem("(none)"));
			toolbars.DropDownOpening += delegate
			{
				toolbars.DropDownItems.Clear();
				// The strips of the root and of its direct sub editors, whichever editor the menu
				// belongs to.
				foreach (ToolStrip strip in RootToolStrips())
				{
					ToolStrip s = strip;
					ToolStripMenuItem item = new ToolStripMenuItem(string.IsNullOrEmpty(s.Text) ? s.Name : s.Text);
					item.Checked = s.Visible;
					// With CanChangeUI false the strips are listed but cannot be toggled.
					item.Enabled = CanChangeUI;
					item.Click += delegate { s.Visible = !s.Visible; };
					toolbars.DropDownItems.Add(item);
				}
				if (toolbars.DropDownItems.Count == 0)
				{
					toolbars.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
				}
			};
			menu.DropDownItems.Add(toolbars);
		}

		private List<ToolStrip> RootToolStrips()
		{
			List<ToolStrip> strips = new List<ToolStrip>(RootEditor.mToolStrips.Values);
			foreach (Editor e in RootEditor.mSubEditors)
			{
				strips.AddRange(e.mToolStrips.Values);
			}
			return strips;
		}

		// A Test Folders submenu: the test files found in the TestFolders.
		protected void BuildMainTestFoldersMenu(ToolStripMenuItem menu)
		{
			ToolStripMenuItem tests = new ToolStripMenuItem("Test Folders");
			tests.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
			tests.DropDownOpening += delegate
			{
				tests.DropDownItems.Clear();
				foreach (string folder in mTestFolders)
				{
					if (!Directory.Exists(folder))
					{
						continue;
					}
					ToolStripMenuItem folderItem = new ToolStripMenuItem(folder);
					// Subfolders that match mTestFolderPattern (default "*.test"), with the folder
					// itself inserted first.
					List<string> dirs = new List<string>(Directory.GetDirectories(folder, mTestFolderPattern));
					dirs.Insert(0, folder);
					foreach (string dir in dirs)
					{
						// TestFilePattern may hold several patterns split by ';', e.g. "*.xml;
						// *.txt" gives "*.xml" and "*.txt" after Trim.
						foreach (string pattern in mTestFilePattern.Split(';'))
						{
							foreach (string file in Directory.GetFiles(dir, pattern.Trim()))
							{
								string path = file;
								// The label is the path below the test folder, e.g. folder T and
								// file T\a.test\x.xml give "a.test\x.xml".
								ToolStripMenuItem item = new ToolStripMenuItem(path.Substring(folder.Length).TrimStart('/', '\\'));
								// Opens through OpenContainedEditor, so the root editor decides
								// where the file goes.
								item.Click += delegate { OpenContainedEditor(new Url(path)); };
								folderItem.DropDownItems.Add(item);
							}
						}
					}
					// Test folders without any matching file are left out.
					if (folderItem.DropDownItems.Count > 0)
					{
						tests.DropDownItems.Add(folderItem);
					}
				}
				if (tests.DropDownItems.Count == 0)
				{
					tests.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
				}
			};
			menu.DropDownItems.Add(tests);
		}

		// Fills the Send To menu: the programs that open the file.
		protected virtual void BuildSendToMenu(ToolStripDropDownItem ms)
		{
			ms.DropDownItems.Clear();
			if (mCurrentUrl != null)
			{
				Command.AddSendToItems(mCurrentUrl, this, ms.DropDownItems, true);
				Command.PatchSeparators(ms.DropDownItems);
			}
			if (ms.DropDownItems.Count == 0)
			{
				// A disabled item tells the user why the submenu is empty.
				ms.DropDownItems.Add(new ToolStripMenuItem("(found no program to send file to)") { Enabled = false });
			}
		}

		// Shows the options dialog with the pages of LoadOptionsDialog; OK keeps what they changed.
		protected void ShowOptionsDialog()
		{
			using (PropertiesDialog dialog = new PropertiesDialog())
			{
				OptionsHolder options = new OptionsHolder();
				dialog.Text = "Options";
				dialog.PropertyBag = new LazyPropertyBag(options);
				LoadOptionsDialog(dialog);
				// OK copies the dialog's edited values into OptionsHolder, which writes them to
				// the settings; Cancel writes nothing.
				if (dialog.Run(this) == DialogResult.OK)
				{
					dialog.NewPropertyBag.Set(options);
				}
			}
		}

		// The values of the options pages: "rootregistry/X" is the program's setting X.
		private class OptionsHolder : IPropertyHolder
		{
			public void SetProperty(PropertyPath path, object value)
			{
				// Only "rootregistry" paths are kept; path.Last is the setting name in the
				// program-wide Registry.Shared, not the editor's own Registry.
				if (path.TryGetAt(0) == "rootregistry")
				{
					Registry.Shared.Set(path.Last, value);
				}
			}

			public object TryGetProperty(PropertyPath path, object defValue)
			{
				// Values are read back as strings; a missing setting or any other path gives
				// defValue.
				return path.TryGetAt(0) == "rootregistry" ? Registry.Shared.GetString(path.Last, null) ?? defValue : defValue;
			}
		}

		protected virtual void LoadOptionsDialog(PropertiesDialog dialog)
		{
		}

		#endregion

		#region Tool strips

		public Dictionary<string, ToolStrip> ToolStrips
		{
			get { return mToolStrips; }
		}

		// The standard strip at the top and, where supported, the one at the bottom.
		protected virtual void BuildToolStrips1()
		{
			if (SupportsTopToolStrip)
			{
				ToolStrip strip = NewToolStrip("Standard");
				BuildStandardToolStripItems(strip);
				DockTool(strip, DockStyle.Top, Point.Empty);
			}
			if (SupportsBottomToolStrip)
			{
				ToolStrip strip = NewToolStrip("StandardBottom");
				BuildStandardBottomToolStripItems(strip);
				DockTool(strip, DockStyle.Bottom, Point.Empty);
			}
		}

		private ToolStrip NewToolStrip(string name)
		{
			ToolStrip strip = new ToolStrip();
			strip.Name = name;
			strip.Text = name;
			strip.Tag = this;
			// Strips of components and owned editors have no grip, so they cannot be dragged.
			strip.GripStyle = IsComponent || mOwnerEditor != null ? ToolStripGripStyle.Hidden : ToolStripGripStyle.Visible;
			return strip;
		}

		protected virtual void BuildStandardToolStripItems(ToolStrip strip)
		{
			if (CanOpenFiles)
			{
				new FileOpenCommand().AddTo(this, strip);
			}
			new FileSaveCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new EditCutCommand().AddTo(this, strip);
			new EditCopyCommand().AddTo(this, strip);
			new EditPasteCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new EditUndoCommand().AddTo(this, strip);
			new EditRedoCommand().AddTo(this, strip);
		}

		protected virtual void BuildStandardBottomToolStripItems(ToolStrip strip)
		{
		}

		// Puts the strip on a side of the editor; DockStyle.None keeps it hidden until it is
		// shown from the Toolbars menu.
		public void DockTool(ToolStrip strip, DockStyle dock, Point location)
		{
			// An unnamed strip gets a key from the count, e.g. with two strips already kept it is
			// "ToolStrip2"; a strip with a name already used takes over that key.
			string key = string.IsNullOrEmpty(strip.Name) ? "ToolStrip" + mToolStrips.Count : strip.Name;
			mToolStrips[key] = strip;
			// Fill has no meaning for a tool strip panel; the strip goes to the top.
			if (dock == DockStyle.Fill)
			{
				dock = DockStyle.Top;
			}
			// A None strip is joined to the top panel hidden, so the Toolbars menu can show it
			// later.
			if (dock == DockStyle.None)
			{
				strip.Visible = false;
				dock = DockStyle.Top;
			}
			ToolStripPanel panel;
			if (!mToolStripPanels.TryGetValue(dock, out panel))
			{
				panel = new ToolStripPanel();
				panel.Dock = dock;
				mToolStripPanels[dock] = panel;
				mEditorBody.Controls.Add(panel);
			}
			// Point.Empty puts the strip at the start of the panel's rows.
			panel.Join(strip, location);
		}

		#endregion

		#region Panes

		// The docking area of the editor (the owner's for an editor without panes of its own).
		public IPaneDock PaneDock
		{
			get
			{
				// Climbs the owners until one has a dock of its own, or none is found.
				if (mPaneDock == null && mOwnerEditor != null)
				{
					return mOwnerEditor.PaneDock;
				}
				return mPaneDock;
			}
		}

		// The views of all panes of the editor.
		public List<IPaneView> PaneViews
		{
			get
			{
				List<IPaneView> views = new List<IPaneView>();
				// Only this editor's own dock, unlike PaneDock, which may be the owner's.
				if (mPaneDock != null)
				{
					foreach (Pane pane in mPaneDock.Panes)
					{
						if (pane.View != null)
						{
							views.Add(pane.View);
						}
					}
				}
				return views;
			}
		}

		public IPaneView FindPaneView(string name)
		{
			IPaneDock dock = PaneDock;
			// Searches PaneDock, so an editor without panes looks in its owner's dock.
			Pane pane = dock != null ? dock.FindPane(name) : null;
			return pane != null ? pane.View : null;
		}

		// Panes the editor shows from the start, besides its main view.
		protected virtual void AddDefaultPanes(IPaneDock podDock)
		{
		}

		// Makes the view of the pane (NewPaneView) and puts it in; an editor view is started as a
		// sub editor of this one.
		public void LoadPaneView(Pane pane)
		{
			IPaneView view = NewPaneView(pane);
			if (view == null)
			{
				return;
			}
			Editor editor = view as Editor;
			// An editor view is registered as a sub editor, taking this one as owner unless it has
			// one already.
			if (editor != null && editor != this)
			{
				AddSubEditor(editor);
				if (!editor.mRunning)
				{
					// PreInitEmbedded clears TopLevel before SetView, since a top-level form
					// cannot be put inside another control; Init then makes the views and Run
					// builds its parts and makes it visible.
					editor.PreInitEmbedded();
					pane.SetView(view);
					editor.Init();
					editor.Run();
					return;
				}
			}
			// A plain view, or an editor already running, is only put into the pane.
			pane.SetView(view);
		}

		// The view of a pane by its name; the base asks the responder controllers that load panes.
		protected virtual IPaneView NewPaneView(Pane pane)
		{
			// Controllers are asked in list order; the first view that is not null wins.
			foreach (IResponderController controller in mResponderControllers)
			{
				IPaneLoader loader = controller as IPaneLoader;
				if (loader != null)
				{
					IPaneView view = loader.NewPaneView(pane);
					if (view != null)
					{
						return view;
					}
				}
			}
			return null;
		}

		// The main view: the view of the "_MainView" pane, or the view put in the editor body.
		internal IPaneView FindMainView()
		{
			// With a pane dock only the "_MainView" pane counts, and null when it is gone or has
			// no view.
			if (mPaneDock != null)
			{
				Pane pane = mPaneDock.FindPane("_MainView");
				return pane != null ? pane.View : null;
			}
			foreach (Control c in mEditorBody.Controls)
			{
				// Without panes, the first fill-docked IPaneView among the body's controls is the
				// main view.
				if (c is IPaneView && c.Dock == DockStyle.Fill)
				{
					return (IPaneView)c;
				}
			}
			return null;
		}

		#endregion
	}
}
