/*
 * Shows, in a grid, the syncable attributes of the current movie and its current frame next to
 * those of the older version returned by AquireOldVersion. Rows whose values differ are coloured
 * red and have Copy ticked, and a command copies the ticked old values onto the new movie and
 * frame as one editor operation. InitiateUpdate is polled to keep the grid current. It compares
 * the current movie, the frame identities and the change counts against a snapshot taken in Open1,
 * and reloads through Open when any of them differ. Open sets mInLoading so that updates arriving
 * during a rebuild are ignored. The file also holds a grid column type that uses PropertiesCell
 * and a Change subclass with a SetCurrentFrame flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MimicMdiEditorApi;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicMovieSyncMdiEditorKit {
	public class Resources {
		public Resources() {
		}
	}

	/// <summary>
	/// Text column whose new cells are cloned from a PropertiesCell template; the Scope, OldValue
	/// and NewValue columns use it.
	/// </summary>
	public class PropertiesColumn : DataGridViewTextBoxColumn {
		public PropertiesColumn() {
			CellTemplate = new PropertiesCell();
			}
		}

	public class PropertiesPaneView : PaneView, IUIUpdateConsumer, IProjectClosedEventSink {
		/// <summary>
		/// Shared by all instances and filled on first use by FormattableProperties.
		/// </summary>
		static IDictionary<string, string> smFormattableProperties;

		CustomDataGridView mDataGrid;
		/// <summary>
		/// Set while rows are being rebuilt or cleared, so InitiateUpdate does nothing during that
		/// time.
		/// </summary>
		bool mInLoading;
		CustomToolStrip mToolStrip;

		#region OnCommand methods
		/// <summary>
		/// Both start true; each flag decides which row group Open1 loads and which target
		/// CopyToNew writes.
		/// </summary>
		private bool mShowMovieProperties = true;
		private bool mShowFrameProperties = true;
		/// <summary>
		/// Picks a handler by command type; each handler serves both the update query (cc.InUpdate)
		/// and the execution.
		/// </summary>
		public override bool OnCommand(CommandContext cc) {
			if (cc.Command is TELTATRO.MimicMovieSyncMdiEditorApi.ViewToggleShowMoviePropertiesCommand) return OnViewToggleShowMoviePropertiesCommand(cc);
			if (cc.Command is TELTATRO.MimicMovieSyncMdiEditorApi.ViewToggleShowFramePropertiesCommand) return OnViewToggleShowFramePropertiesCommand(cc);
			if (cc.Command is TELTATRO.MimicMovieSyncMdiEditorApi.EditCopyToNewCommand) return OnEditCopyToNewCommand(cc);

			return base.OnCommand(cc);
			}
		protected bool OnViewToggleShowMoviePropertiesCommand(CommandContext cc) {
			// During an update query only the enabled and checked state is reported; nothing
			// changes.
			if (cc.InUpdate) {
				cc.Enabled = mNewMovie != null; 
				cc.Checked = mShowMovieProperties; 
				return true;
				}
			// Flip the flag, then rebuild the grid so that scope's rows appear or disappear.
			mShowMovieProperties = !mShowMovieProperties;
			Open(mNewMovie);
			return true;
			}
		protected bool OnViewToggleShowFramePropertiesCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.Enabled = mNewMovie != null; 
				cc.Checked = mShowFrameProperties; 
				return true;
				}
			mShowFrameProperties = !mShowFrameProperties;
			Open(mNewMovie);
			return true;
			}
		protected bool OnEditCopyToNewCommand(CommandContext cc) {
			if (cc.InUpdate) {
				// Enabled only with a movie and at least one ticked row whose old and new text
				// differ.
				cc.Enabled = (mNewMovie != null && GetSelectedDifferentCount() > 0);
				return true;
				}
			CopyToNew();
			return true;
			}
		#endregion

		public static string MoviePropertyScope { get { return "Movie"; } }
		public static string FramePropertyScope { get { return "Frame"; } }

		/// <summary>
		/// Every ticked row is taken, whether or not its values differ, and its old value goes
		/// under ("attribute", property). EditedFormattedValue is read, so a checkbox click not yet
		/// committed still counts.
		/// </summary>
		protected PropertyBag GetPropertiesToCopy(string scope) {
			PropertyBag pb = new PropertyBag();
			foreach (DataGridViewRow dr in mDataGrid.Rows) {
				var cell = dr.Cells["Copy"] as DataGridViewCheckBoxCell;
				if (Value.GetBooleanValue(cell.EditedFormattedValue, false)) {
					// A null scope takes rows of both scopes; "Frame" skips rows whose Scope cell
					// holds "Movie".
					if (scope != null && scope != dr.Cells["Scope"].Value as string) continue;
					var prop = (string) dr.Cells["Property"].Value;
					var val = (string) dr.Cells["OldValue"].Value;
					pb["attribute", prop] = val;
					}
				}
			return pb;
			}

		/// <summary>
		/// Both changes go into one operation, the frame change first, aimed at the new movie's
		/// current frame element. Nothing is applied until op.Run.
		/// </summary>
		protected void CopyToNew() {
			var op = Editor.StartOperation("Copy Properties");
			if (mShowFrameProperties) {
				var target = mNewMovie.CurrentFrameElement;
				var pb = GetPropertiesToCopy(FramePropertyScope);
				op.AddChange(new PropertyChange(target, pb));
				}
			if (mShowMovieProperties) {
				var target = mNewMovie;
				var pb = GetPropertiesToCopy(MoviePropertyScope);
				op.AddChange(new PropertyChange(target, pb));
				}
			op.Run();
			}

		public int GetSelectedDifferentCount() {
			int count = 0;
			foreach (DataGridViewRow dr in mDataGrid.Rows) {
				var cell = dr.Cells["Copy"] as DataGridViewCheckBoxCell;
				if (Value.GetBooleanValue(cell.EditedFormattedValue, false)) {
					var old = dr.Cells["OldValue"].Value as string;
					var nev = dr.Cells["NewValue"].Value as string;
					// Ordinal comparison, so "Abc" and "abc" count as different here, although
					// AddRow treats them as equal and leaves them unticked.
					if (old != nev) ++count;
					}
				}
			return count;
			}

		/// <summary>
		/// Reloads when the current movie changes, when either current frame element is a different
		/// object, or when a change count moved since the snapshot. One pass can call Open more
		/// than once, and each call retakes the snapshot.
		/// </summary>
		public void InitiateUpdate() {
			if (mInLoading) return;
			mToolStrip.UpdateUI();
			MimicMovieFile newMovie = CurrentNewMovie;
			if (mNewMovie != newMovie) { 
				mNewMovie = newMovie;
				Open(newMovie);
				}
			else if (mNewMovie != null) {
				if (mShowFrameProperties) {
					if (mNewMovie.AquireOldVersion().CurrentFrameElement != mCurrentOldFrame || mNewMovie.CurrentFrameElement != mCurrentNewFrame) {
						Open(newMovie);
						}
					else {
						if (mCurrentOldFrame.ChangeCount != mCurrentOldFrameChangeCount || mCurrentNewFrame.ChangeCount != mCurrentNewFrameChangeCount) {
							Open(newMovie);
							}
						}
					}
				// Movie rows reload on movie changes also while frame rows are shown.
				if (mShowMovieProperties) {
					if (mNewMovie.AquireOldVersion().ChangeCount != mCurrentOldChangeCount || mNewMovie.ChangeCount != mCurrentNewChangeCount) {
						Open(newMovie);
						}
					}
				}
			// Refreshed again because a reload can change the ticked rows, and with them whether
			// Copy To New is enabled.
			mToolStrip.UpdateUI();
			}

		/// <summary>
		/// Snapshot taken in Open1 and compared in InitiateUpdate to detect edits to either
		/// version.
		/// </summary>
		MimicFrameFile mCurrentOldFrame;
		MimicFrameFile mCurrentNewFrame;
		int mCurrentNewFrameChangeCount;
		int mCurrentOldFrameChangeCount;
		int mCurrentNewChangeCount;
		int mCurrentOldChangeCount;
		/// <summary>
		/// With a null movie the snapshot keeps its earlier values, and the grid is only cleared
		/// because both loaders return early. Frame rows are loaded before movie rows.
		/// </summary>
		protected void Open1(MimicMovieFile newMovie) {
			mNewMovie = newMovie;
			if (mNewMovie != null) {
				mCurrentOldFrame = mNewMovie.AquireOldVersion().CurrentFrameElement;
				mCurrentNewFrame = mNewMovie.CurrentFrameElement;
				mCurrentOldFrameChangeCount = mCurrentOldFrame.ChangeCount;
				mCurrentNewFrameChangeCount = mCurrentNewFrame.ChangeCount;
				mCurrentOldChangeCount = mNewMovie.AquireOldVersion().ChangeCount;
				mCurrentNewChangeCount = mNewMovie.ChangeCount;
				}
			Clear();
			if (mShowFrameProperties) LoadFrames();
			if (mShowMovieProperties) LoadMovie();
			}
		/// <summary>
		/// Joins the attribute names of the old and new frames with AddUnique, sorts them and adds
		/// one row per name that has a value on at least one side. It relies on the frame fields
		/// set in Open1.
		/// </summary>
		protected void LoadFrames() {
			if (mNewMovie == null) return;
			var names = new StringList();
			foreach (var attrib in mCurrentOldFrame.SyncableAttributes) {
				names.AddUnique(attrib.Name);
				}
			foreach (var attrib in mCurrentNewFrame.SyncableAttributes) {
				names.AddUnique(attrib.Name);
				}
			names.Sort();
			foreach (var name in names) {
				string oldv = mCurrentOldFrame.LookupAttributeString(name, null);
				string newv = mCurrentNewFrame.LookupAttributeString(name, null);
				if (oldv != null || newv != null) AddRow(name, oldv, newv, FramePropertyScope);
				}
			}
		protected void LoadMovie() {
			if (mNewMovie == null) return;
			var oldMovie = mNewMovie.AquireOldVersion();
			var names = new StringList();
			foreach (var attrib in oldMovie.SyncableAttributes) {
				names.AddUnique(attrib.Name);
				}
			foreach (var attrib in mNewMovie.SyncableAttributes) {
				names.AddUnique(attrib.Name);
				}
			names.Sort();
			foreach (var name in names) {
				string oldv = oldMovie.LookupAttributeString(name, null);
				string newv = mNewMovie.LookupAttributeString(name, null);
				if (oldv != null || newv != null) AddRow(name, oldv, newv, MoviePropertyScope);
				}
			// Child-node attributes are read through a property path instead of
			// LookupAttributeString. They are appended unsorted after the sorted syncable rows.
			foreach (var name in MimicMovieFile.ChildNodeAttributeList) {
				string oldv = oldMovie.TryGetProperty(new PropertyPath("attribute", name), null) as string;
				string newv = mNewMovie.TryGetProperty(new PropertyPath("attribute", name), null) as string;
				if (oldv != null || newv != null) AddRow(name, oldv, newv, MoviePropertyScope);
				}
			}
		/// <summary>
		/// Values are compared ignoring case. For example, "10" against null ticks Copy and paints
		/// the cell red, while "Red" against "red" leaves the row unticked and plain.
		/// </summary>
		protected void AddRow(string prop, string oldv, string newv, string scope) {
			int rowIndex = mDataGrid.Rows.Add();
			DataGridViewRow dr = mDataGrid.Rows[rowIndex];
			dr.Cells["Property"].Value = prop;
			dr.Cells["OldValue"].Value = oldv;
			dr.Cells["NewValue"].Value = newv;
			dr.Cells["Scope"].Value = scope;
			if (!string.Equals(oldv, newv, StringComparison.InvariantCultureIgnoreCase)) {
				dr.Cells["Copy"].Value = true;
				dr.Cells["Copy"].Style.BackColor = System.Drawing.Color.Red;
				dr.Cells["Copy"].Style.SelectionBackColor = System.Drawing.Color.Red;
				}
			}

		/// <summary>
		/// The finally block clears mInLoading even if loading throws, so updates are not blocked
		/// for good.
		/// </summary>
		protected void Open(MimicMovieFile newMovie) {
			try { mInLoading = true; Open1(newMovie); }
			finally { mInLoading = false; }
			}

		/// <summary>
		/// Columns are added as Copy, Scope, Property, OldValue, NewValue and Filler. Most code
		/// finds cells by name, but the formatting indexes 2 to 4 depend on this order.
		/// </summary>
		public PropertiesPaneView() : base() {
			SuspendLayout();
			MinimumSize = new System.Drawing.Size(50,50);
			HelpSystemCSHID = "Properties_Window_Pane_MovieSync";
			mDataGrid = new CustomDataGridView();
			mDataGrid.Dock = DockStyle.Fill;
			Controls.Add(mDataGrid);
			mDataGrid.MultiSelect = false;
			mDataGrid.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			mDataGrid.AllowUserToAddRows = false;
			mDataGrid.AllowUserToDeleteRows = false;
			mDataGrid.AllowUserToResizeRows = false;
			mDataGrid.RowHeadersVisible = false;
			mDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mDataGrid.Dock = DockStyle.Fill;
			mDataGrid.CellDoubleClick += new DataGridViewCellEventHandler(mDataGrid_CellDoubleClick);
			// Keeps the enabled state of the toolbar commands in step with the grid.
			mDataGrid.SelectionChanged += (object sender, EventArgs e) => mToolStrip.UpdateUI();
			mDataGrid.CellFormatting += new DataGridViewCellFormattingEventHandler(mDataGrid_CellFormatting);

			// Copy is the only column the user can edit.
			DataGridViewCheckBoxColumn cb = new DataGridViewCheckBoxColumn();
			cb.Name = "Copy";
			cb.HeaderText = SharedStrings.DialogCopy;
			cb.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			cb.Resizable = DataGridViewTriState.True;
			cb.ReadOnly = false;
			cb.Width = 40;
			mDataGrid.Columns.Add(cb);

			PropertiesColumn pc = new PropertiesColumn();
			pc.Name = "Scope";
			pc.HeaderText = "Level";
			pc.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			pc.Resizable = DataGridViewTriState.True;
			pc.ReadOnly = true;
			pc.Width = 50;
			mDataGrid.Columns.Add(pc);

			var sc = new DataGridViewTextBoxColumn();
			sc.Name = "Property"; 
			sc.HeaderText = "Property";
			sc.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			sc.Resizable = DataGridViewTriState.True;
			sc.ReadOnly = true;
			sc.Width = 100;
			mDataGrid.Columns.Add(sc);

			PropertiesColumn oc = new PropertiesColumn();
			oc.Name = "OldValue";
			oc.HeaderText = "Old Value";
			oc.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			oc.Resizable = DataGridViewTriState.True;
			oc.ReadOnly = true;
			oc.Width = 100;
			mDataGrid.Columns.Add(oc);

			PropertiesColumn nc = new PropertiesColumn();
			nc.Name = "NewValue";
			nc.HeaderText = "New Value";
			nc.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
			nc.Resizable = DataGridViewTriState.True;
			nc.ReadOnly = true;
			nc.Width = 100;
			mDataGrid.Columns.Add(nc);

			// The Fill column takes up the remaining width.
			var dc = new DataGridViewTextBoxColumn();
			dc.Name = "Filler"; 
			dc.HeaderText = "";
			dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dc.Resizable = DataGridViewTriState.False;
			dc.ReadOnly = true;
			mDataGrid.Columns.Add(dc);

			mToolStrip = new CustomToolStrip();
			mToolStrip.Dock = DockStyle.Top;
			mToolStrip.AllowDrop = false;
			mToolStrip.AllowItemReorder = false;
			mToolStrip.AllowMerge = false;
			mToolStrip.GripStyle = ToolStripGripStyle.Hidden;
			var renderer = new CustomToolStripProfessionalRenderer();
			renderer.EnableRenderToolStripBorder = false;
			renderer.EnableRenderToolStripBackground = true;
			renderer.EnableRoundBorder = false;
			mToolStrip.Renderer = renderer;
			Controls.Add(mToolStrip);
			// Buttons are bound to this pane, so their commands reach OnCommand.
			LoadToolStrip(mToolStrip);
			ResumeLayout();
			}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			}

		/// <summary>
		/// Clearing under mInLoading stops InitiateUpdate from reacting to the emptied grid.
		/// </summary>
		public void Clear() {
			try { mInLoading = true; mDataGrid.Rows.Clear(); }
			finally { mInLoading = false; }
			}

		#region PaneView methods
		public override bool PerformClose() {
			return base.PerformClose();
			}

		public override void SelectPrimary() {
			mDataGrid.Select();
			}
		protected void LoadToolStrip(ToolStrip strip) {
			Command.AddLabelTo(strip, SharedStrings.DialogProperties);
			Command.AddSeparatorTo(strip);
			new TELTATRO.MimicMovieSyncMdiEditorApi.ViewToggleShowMoviePropertiesCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new TELTATRO.MimicMovieSyncMdiEditorApi.ViewToggleShowFramePropertiesCommand().AddTo(this, strip);
			Command.AddSeparatorTo(strip);
			new TELTATRO.MimicMovieSyncMdiEditorApi.EditCopyToNewCommand().AddTo(this, strip);
			}
		#endregion

		#region IProjectClosedEventSink Members

		/// <summary>
		/// Only the rows are cleared; mNewMovie and the snapshot are kept.
		/// </summary>
		public void OnProjectClosed(Editor e) {
			Clear();
			}
		#endregion
		protected override void OnLayout(LayoutEventArgs e) {
			base.OnLayout(e);
			}

		#region DataGridViewColumn private methods
		void mDataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			}

		/// <summary>
		/// These must match the order in which the constructor adds the columns.
		/// </summary>
		static int PropertyColumnIndex { get { return 2; } }
		static int OldValueColumnIndex { get { return 3; } }
		static int NewValueColumnIndex { get { return 4; } }
		/// <summary>
		/// Only the displayed text changes; cell values stay raw, so copying writes the original
		/// strings.
		/// </summary>
		void mDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
			if (e.ColumnIndex == PropertyColumnIndex) {
				string prop = e.Value as string;
				// An explicit label wins; otherwise a non-empty name is converted from camel case.
				foreach (var kvp in FormattableProperties) {
					if (prop == kvp.Key) {
						e.Value = kvp.Value;
						return;
						}
					}
				if (!String.IsNullOrEmpty(prop)) {
					e.Value = StringHelpers.CamelToCaptilizedUIString(prop);
					return;
					}
				}
			else if (e.ColumnIndex == OldValueColumnIndex || e.ColumnIndex == NewValueColumnIndex) {
				var dataGrid = sender as CustomDataGridView;
				if (dataGrid != null) {
					var prop = dataGrid[PropertyColumnIndex, e.RowIndex].Value as string;
					// Shown inverted under the label "Pause at End", with true passed as the
					// fallback, so an unreadable value displays as false.
					if (prop == "TimeSpanned") {
						var val = Value.GetBooleanValue(e.Value, true);
						e.Value = !val;
						return;
						}
					if (prop == "TimeSpan") {
						// int.MinValue marks a value that could not be read. For example, "1500"
						// is shown as "00:00:01.5000000".
						var val = Value.GetIntValue(e.Value, int.MinValue);
						if (val != int.MinValue) {
							e.Value = TimeSpan.FromMilliseconds(val).ToString();
							return;
							}
						}
					else if (MimicFile.ChildNodeAttributeList.Contains(prop)) {
						// A child-node attribute with content is shown as "..." instead of its
						// text.
						var val = Value.GetStringValue(e.Value);
						if (!String.IsNullOrEmpty(val)) {
							e.Value = "...";
							return;
							}
						}
					}
				}
			}
		#endregion


		static IDictionary<string, string> FormattableProperties {
			get {
				// Built on first access and reused after that.
				if (smFormattableProperties == null) {
					smFormattableProperties = new Dictionary<string, string>();
					smFormattableProperties.Add("TimeSpanned", "Pause at End");
					}
				return smFormattableProperties;
				}
			}

		MimicMovieFile mNewMovie;
		public MimicMovieFile CurrentNewMovie {
			get {
				// Found through the root editor's current project; it is null when that project is
				// not a MimicProject.
				var ed = CommandRouter.FindEditor(this).RootEditor;
				var prj = ed.GetCurrentProject() as MimicProject;
				if (prj == null) return null;
				return prj.CurrentMovie;
				}
			}

		public Editor Editor {
			get {
				// Null without a current movie; CopyToNew calls StartOperation on this result.
				if (CurrentNewMovie == null) return null;
				return CurrentNewMovie.Editor as Editor;
				}
			}
		}

	/// <summary>
	/// A Change that carries a SetCurrentFrame flag, settable through its property.
	/// </summary>
	public class MovieSyncEditorChange : Change {
		private bool mSetCurrentFrame;

		public bool SetCurrentFrame {
			get { return mSetCurrentFrame; }
			set { mSetCurrentFrame = value; }
			}

		public MovieSyncEditorChange() {
			}
		}
	}
