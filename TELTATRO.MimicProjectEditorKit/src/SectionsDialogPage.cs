/*
 * Lists a project's movie sections in a grid and edits their order, titles, names and membership.
 * LoadToc copies the project's sections XML into a scratch node and fills the grid with one row
 * per child node. It also keeps mSections in the same order, so a row index selects the matching
 * node. Reorder and title edits change the scratch copy and push its whole child XML through
 * RunOperation under the "sections" path. A set on that path reloads the grid. Buttons are routed
 * through OnControlClicked, and OnUpdateUI enables each one from the current row selection.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;

using TELTATRO.XmlKit;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicProjectEditorKit
{
	public partial class SectionsDialogPage : Dialog
	{
		/// <summary>
		/// Scratch nodes in grid row order: row i corresponds to mSections[i]. Every LoadToc
		/// rebuilds this list.
		/// </summary>
		CustomXmlNodeList mSections;

		public MimicProjectEditor Editor
		{
			get { return CommandRouter.FindEditor(Caller) as MimicProjectEditor; }
		}

		public MimicProject Project
		{
			get
			{
				MimicProjectEditor editor = Editor;
				if (editor == null)
					return null;

				return editor.Project;
			}
		}

		/// <summary>
		/// Scratch parent that holds the parsed copy of the sections XML, so moves and title edits
		/// change only this copy until RunOperation writes it back.
		/// </summary>
		XmlNodeCreator mFactory = new XmlNodeCreator("temp");

        public SectionsDialogPage()
        {
            InitializeComponent();
		}

        protected void DeleteFiles()
        {
            // Rows whose Tag is not a Url, or whose URL matches no movie in the project, are
            // skipped. The rest are passed to the project in one call.
            List<MimicMovieFile> list = new List<MimicMovieFile>();
            foreach (DataGridViewRow row in mTable.SelectedRows)
            {
                var url = row.Tag as Url;
                if (url != null)
                {
                    var movie = Project.FindMovie(url);
                    if (movie != null)
                        list.Add(movie);
                }
            }
            Project.TryDeleteMovies(list, UA);
        }

		protected void MoveDown()
		{
			// OnUpdateUI enables Down only for a single selected row that is not the last one. For
			// row 1 of 4, the node is reinserted after its next sibling and row 2 is selected
			// after the reload.
			int selectedIndex = mTable.SelectedRows[0].Index;
			XmlNode node = mSections[selectedIndex];
			XmlNode next = node.NextSibling;
			node.ParentNode.RemoveChild(node);
			next.ParentNode.InsertAfter(node, next);

			// The value is the full reordered child list, not just the moved node.
			RunOperation("sections", node.ParentNode.InnerXml, "Move Down");

			LoadToc();

			mTable.ClearSelection();
			// LoadToc clears the grid, so the selection is restored by index after the reload.
			mTable.Rows[selectedIndex + 1].Selected = true;
		}

		protected void MoveUp()
		{
			// OnUpdateUI enables Up only for a single selected row that is not the first one, so a
			// previous sibling exists to insert before.
			int selectedIndex = mTable.SelectedRows[0].Index;
			XmlNode node = mSections[selectedIndex];
			XmlNode previous = node.PreviousSibling;
			node.ParentNode.RemoveChild(node);
			previous.ParentNode.InsertBefore(node, previous);

			RunOperation("sections", node.ParentNode.InnerXml, "Move Up");

			LoadToc();

			mTable.ClearSelection();
			mTable.Rows[selectedIndex - 1].Selected = true;
		}

		protected override void OnSetPath(PropertyPath path, object val)
		{
			// Only a change to the "sections" path reloads the grid; other paths go to the base
			// handler.
			if (path[0] == "sections")
			{
				LoadToc();
				return;
			}

			base.OnSetPath(path, val);
		}

		protected void OpenFiles()
		{
			foreach (DataGridViewRow row in mTable.SelectedRows)
			{
				var url = row.Tag as Url;
				if (url != null)
				{
					// Each selected row gets its own open command, routed to the project editor.
					var cmd = new FileOpenThisFileCommand(url);
					CommandRouter.TryInvoke(Editor, this, cmd);
				}
			}
		}

		protected void RenameSection()
		{
			// OnUpdateUI enables Rename only for exactly one selected row. SectionNameDialog does
			// the renaming, so this page only reloads the grid when the dialog does not return
			// Cancel.
			DataGridViewRow selectedRow = mTable.SelectedRows[0];
			Url url = selectedRow.Tag as Url;
			MimicMovieFile movie = Project.FindMovie(url);
			using (SectionNameDialog dlg = new SectionNameDialog())
			{
				dlg.Movie = movie;
				DialogResult ok = dlg.Run(this);
				if (ok == DialogResult.Cancel)
					return;

				LoadToc();
			}
		}

		protected void SetTitle()
		{
			using (SectionTitleDialog dlg = new SectionTitleDialog())
			{
				// The old title comes from the grid cell named "Title", which OnDialogInit
				// creates.
				DataGridViewCell titleCell = mTable.SelectedRows[0].Cells["Title"];
				string oldtitle = (string)titleCell.Value;
				dlg.SectionTitle = oldtitle;
				DialogResult result = dlg.Run(this);
				if (result == DialogResult.Cancel)
					return;

				int index = mTable.SelectedRows[0].Index;
				XmlNode node = mSections[index];
				// The new title is written to both the scratch node and the cell, then the whole
				// child list is pushed as the new "sections" value.
				XmlNodeWrapper.SetAttribute(node, "Title", dlg.SectionTitle);
				titleCell.Value = dlg.SectionTitle;
				RunOperation("sections", node.ParentNode.InnerXml, "Set Title");

				mTable.ClearSelection();
				mTable.Rows[index].Selected = true;
				mTitle.Focus();
			}
		}

		protected void LoadToc()
		{
			ClearList(mTable);
			XmlNode sections = Project.AquireSections();

			mFactory.Node.InnerXml = sections.InnerXml; //cloning ability
			mSections = new CustomXmlNodeList();

			foreach (XmlNode node in mFactory.Node.ChildNodes)
			{
				// Link is resolved against the project base URL; a missing Link or Title attribute
				// becomes an empty string.
				string link = XmlNodeWrapper.GetAttributeString(node, "Link", "");
				string title = XmlNodeWrapper.GetAttributeString(node, "Title", "");

				var url = new Url(Project.BaseUrl, link);

				var row = AddRow(mTable, url.Name, title);
				// The row shows only the file name, but the Tag keeps the full URL used by open,
				// delete and rename.
				row.Tag = url;

				mSections.Add(node);
			}
		}

		private void mTable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			OpenFiles();
		}

		private void mTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
		}

		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		protected override bool OnControlClicked(Control c)
		{
			if (c == mUp)
			{
				MoveUp();
				return true;
			}
			else if (c == mDown)
			{
				MoveDown();
				return true;
			}
			else if (c == mOpen)
			{
				OpenFiles();
				return true;
			}
			else if (c == mDelete)
			{
				DeleteFiles();
				return true;
			}
			else if (c == mTitle)
			{
				SetTitle();
				return true;
			}
			else if (c == mRename)
			{
				RenameSection();
				return true;
			}
			else
				return base.OnControlClicked(c);
		}

		protected override void OnDialogInit(EventArgs e)
		{
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToResizeColumns = false;
			mTable.AllowUserToAddRows = false;
			mTable.BorderStyle = BorderStyle.Fixed3D;
			mTable.AllowUserToResizeRows = false;
			mTable.MultiSelect = true;
			mTable.RowHeadersVisible = false;
			mTable.BackgroundColor = System.Drawing.Color.White;
			mTable.GridColor = mTable.BackgroundColor;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mTable.CellDoubleClick += new DataGridViewCellEventHandler(mTable_CellDoubleClick);
			mTable.CellValueChanged += new DataGridViewCellEventHandler(mTable_CellValueChanged);

			// The columns are built in code. Movie and Title are read-only and sized to their
			// content, and an unlabelled Filler column takes the remaining width.
			var col1 = new DataGridViewTextBoxColumn();
			col1.Name = "Movie";
			col1.HeaderText = "Movie";
			col1.ReadOnly = true;
			col1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			mTable.Columns.Add(col1);

			var col2 = new DataGridViewTextBoxColumn();
			col2.Name = "Title";
			col2.HeaderText = "Title";
			col2.ReadOnly = true;
			col2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			mTable.Columns.Add(col2);

			var col3 = new DataGridViewTextBoxColumn();
			col3.Name = "Filler";
			col3.HeaderText = "";
			col3.ReadOnly = true;
			col3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			mTable.Columns.Add(col3);

			// In preview mode the grid gets its columns but no rows.
			if (PreviewMode == false)
				LoadToc();

			base.OnDialogInit(e);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		public override void OnFileSystemChangedOutside(System.IO.FileSystemEventArgs e)
		{
            Url url = new Url(e.FullPath);

			// An outside change to any file with the movie extension reloads the list.
			if (url.HasExtensionIn(MimicMovieFile.Extension))
			{
				LoadToc();
			}

			base.OnFileSystemChangedOutside(e);
		}

		protected override void OnUpdateUI(Control c)
		{
			// With 3 rows and row 0 selected, Up is off and Down is on. Title and Rename need
			// exactly one selected row; Open and Delete need at least one.
			mUp.Enabled = (mTable.SelectedRows.Count == 1) && (mTable.SelectedRows[0].Index > 0);
			mDown.Enabled = (mTable.SelectedRows.Count == 1) && (mTable.SelectedRows[0].Index < mTable.Rows.Count - 1);
			mOpen.Enabled = mTable.SelectedRows.Count > 0;
			mDelete.Enabled = mTable.SelectedRows.Count > 0;
			mTitle.Enabled = mTable.SelectedRows.Count == 1;
			mRename.Enabled = mTable.SelectedRows.Count == 1;

			base.OnUpdateUI(c);
		}

		protected override void OnValidateInput(CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}
	}
}
