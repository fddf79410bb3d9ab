 /*
  * Shows the sounds stored in a movie so the user can play, stop, rename and remove them, then
  * applies the edits as one operation when input is accepted. OnDialogInit fills the grid from the
  * movie's SoundManager, tags each row with a "movie:" url and counts its references with UseCount
  * over the movie's XML. mSelectedUrl is set by init, cell validation and selection changes, and
  * OnUpdateUI reads it to enable Play. Removals collect in mRemoveList and renames are read from
  * the grid only in OnAcceptInput, so neither reaches the movie before then.
  */
 using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Core = TELTATRO.CoreKit;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicMovieEditorKit
{
   public class ManageSoundsDialog : Dialog
   {
      private IContainer components;
      private Button mOK;
      private Button mCancel;
      Label mLabel;
      DataGridView mTable;
      CheckBox mPlayOnSelect;
      Button mPlay;
      Button mStop;
      Button mRemove;

      /// <summary>
      /// Urls of rows removed by RemoveSelected; the whole list goes to a single
      /// RemoveSoundEditorChange on accept, and a caller may replace it through RemoveList.
      /// </summary>
      UrlList mRemoveList = new UrlList();
      MimicMovieFile mMovie;
      /// <summary>
      /// Url that Play uses; a caller may preset it, otherwise init records the first listed sound.
      /// </summary>
      IUrl mSelectedUrl;

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }


      #region Input
      /// <summary>
      /// Must be set before the dialog initializes outside preview mode, because OnDialogInit reads
      /// its SoundManager and Root.
      /// </summary>
      public MimicMovieFile Movie
      {
         set
         {
            mMovie = value;
         }
         get
         {
            return mMovie;
         }
      }

      public UrlList RemoveList
      {
         set
         {
            mRemoveList = value;
         }
         get
         {
            return mRemoveList;
         }
      }

      /// <summary>
      /// A value set before showing is matched against the rows in OnDialogVisible to choose the
      /// initial selection.
      /// </summary>
      public IUrl SelectedUrl
      {
         set
         {
            mSelectedUrl = value;
         }
         get
         {
            return mSelectedUrl;
         }
      }
      #endregion Input

      #region Initialize
      private void InitializeComponent()
      {
         this.mOK = new System.Windows.Forms.Button();
         this.mCancel = new System.Windows.Forms.Button();
         this.mLabel = new System.Windows.Forms.Label();
         this.mTable = new System.Windows.Forms.DataGridView();
         this.mPlayOnSelect = new System.Windows.Forms.CheckBox();
         this.mPlay = new System.Windows.Forms.Button();
         this.mStop = new System.Windows.Forms.Button();
         this.mRemove = new System.Windows.Forms.Button();
         ((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
         this.SuspendLayout();
         // 
         // mOK
         // 
         this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.mOK.Location = new System.Drawing.Point(257, 348);
         this.mOK.Name = "mOK";
         this.mOK.Size = new System.Drawing.Size(75, 23);
         this.mOK.TabIndex = 6;
         this.mOK.Text = "OK";
         // 
         // mCancel
         // 
         this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.mCancel.Location = new System.Drawing.Point(339, 348);
         this.mCancel.Name = "mCancel";
         this.mCancel.Size = new System.Drawing.Size(75, 23);
         this.mCancel.TabIndex = 7;
         this.mCancel.Text = "Cancel";
         // 
         // mLabel
         // 
         this.mLabel.Location = new System.Drawing.Point(13, 13);
         this.mLabel.Name = "mLabel";
         this.mLabel.Size = new System.Drawing.Size(335, 36);
         this.mLabel.TabIndex = 0;
         this.mLabel.Text = "These sounds are stored within the movie:\r\n";
         // 
         // mTable
         // 
         this.mTable.AllowUserToAddRows = false;
         this.mTable.AllowUserToDeleteRows = false;
         this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
         this.mTable.Location = new System.Drawing.Point(16, 53);
         this.mTable.Name = "mTable";
         this.mTable.ReadOnly = true;
         this.mTable.Size = new System.Drawing.Size(398, 240);
         this.mTable.TabIndex = 1;
         // 
         // mPlayOnSelect
         // 
         this.mPlayOnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.mPlayOnSelect.AutoSize = true;
         this.mPlayOnSelect.Location = new System.Drawing.Point(16, 299);
         this.mPlayOnSelect.Name = "mPlayOnSelect";
         this.mPlayOnSelect.Size = new System.Drawing.Size(102, 17);
         this.mPlayOnSelect.TabIndex = 2;
         this.mPlayOnSelect.Text = "\"Play on select\"";
         this.mPlayOnSelect.UseVisualStyleBackColor = true;
         // 
         // mPlay
         // 
         this.mPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.mPlay.Location = new System.Drawing.Point(16, 348);
         this.mPlay.Name = "mPlay";
         this.mPlay.Size = new System.Drawing.Size(49, 23);
         this.mPlay.TabIndex = 4;
         this.mPlay.Text = "Play";
         this.mPlay.UseVisualStyleBackColor = true;
         // 
         // mStop
         // 
         this.mStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.mStop.Location = new System.Drawing.Point(71, 348);
         this.mStop.Name = "mStop";
         this.mStop.Size = new System.Drawing.Size(49, 23);
         this.mStop.TabIndex = 5;
         this.mStop.Text = "Stop";
         this.mStop.UseVisualStyleBackColor = true;
         // 
         // mRemove
         // 
         this.mRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.mRemove.Location = new System.Drawing.Point(336, 299);
         this.mRemove.Name = "mRemove";
         this.mRemove.Size = new System.Drawing.Size(78, 23);
         this.mRemove.TabIndex = 3;
         this.mRemove.Text = "Remove";
         this.mRemove.UseVisualStyleBackColor = true;
         // 
         // ManageSoundsDialog
         // 
         this.AcceptButton = this.mOK;
         this.CancelButton = this.mCancel;
         this.ClientSize = new System.Drawing.Size(426, 383);
         this.Controls.Add(this.mRemove);
         this.Controls.Add(this.mStop);
         this.Controls.Add(this.mPlay);
         this.Controls.Add(this.mPlayOnSelect);
         this.Controls.Add(this.mTable);
         this.Controls.Add(this.mLabel);
         this.Controls.Add(this.mCancel);
         this.Controls.Add(this.mOK);
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size(312, 270);
         this.Name = "ManageSoundsDialog";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
         this.Text = "Manage Movie Sound Library";
         ((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion Initialize

      public ManageSoundsDialog()
      {
         InitializeComponent();
         HelpSystemCSHID = "Manage_Movie_Sound_Library_Dialog";

         SetControlProperty(mPlayOnSelect, "savevalue", true);
      }

      #region Reactions
      protected override void OnAcceptInput(EventArgs  e)
      {
         // Playback is stopped before the library changes run.
         SoundPlayer.Shared.Stop();
         // Removals and renames go into one operation started on the editor that called the
         // dialog.
         Operation op = FindCallerEditor().StartOperation("Sound Library Change");

         // The remove change is added even when nothing was removed.
         RemoveSoundEditorChange removeChange = new RemoveSoundEditorChange(mRemoveList);
         op.AddChange(removeChange);

         // Removed rows are already gone from the grid, so only remaining sounds are checked for
         // renames.
         foreach (DataGridViewRow r in mTable.Rows) // renamed
         {
            IUrl oldUrl = r.Tag as IUrl;
            string newName = r.Cells["Sound"].Value as string;
            Url url = new Url(newName);

            // Force extension to be same as old name.
            if (url.Extension != oldUrl.Extension)
               url.Extension = oldUrl.Extension;

            // The raw cell text decides whether a rename happened, but the change uses the
            // extension-forced name: old "bell.wav" typed as "chime.mp3" gives a rename from
            // bell.wav to chime.wav, while unchanged text adds nothing.
            if (!(newName.Equals(oldUrl.Name)))
            {
               RenameSoundEditorChange change = new RenameSoundEditorChange(oldUrl.Name, url.Name);
               op.AddChange(change);
            }
         }

         // The collected changes run before the base accept handling.
         op.TryRunWithUI();

         base.OnAcceptInput(e);
      }

      protected override void OnClosed(EventArgs e)
      {
         SoundPlayer.Shared.Stop();
         base.OnClosed(e);
      }

      /// <summary>
      /// Handled buttons return true so the base class does not process them again; other controls
      /// fall through to the base.
      /// </summary>
      protected override bool OnControlClicked(Control c)
      {
         if (c == mPlay)
         {
            if (mSelectedUrl != null)
            {
               // The library url is turned into a playable url by the movie's SoundManager.
               IUrl url = Movie.SoundManager.GetPlayUrl(mSelectedUrl);
               SoundPlayer.Shared.Play(url, UA);
               // Refreshes button states so Stop reflects the new playback state.
               OnUpdateUI(mPlay);
            }
            return true;
         }
         else if (c == mStop)
         {
            SoundPlayer.Shared.Stop();
            OnUpdateUI(mPlay);
            return true;
         }
         else if (c == mRemove)
         {
            RemoveSelected();
            OnUpdateUI(mPlay);
            return true;
         }
         
         return base.OnControlClicked(c);
      }

      protected override void OnDialogInit(EventArgs e)
      {
         base.OnDialogInit(e);

         // List
         UrlList names = new UrlList(); // Movie names.

         // Add movie names
         if (!PreviewMode)
         {
            // Each stored sound becomes a "movie:" url, and the list is sorted so the table order
            // and the default selection follow that sort.
            foreach (Sound file in mMovie.SoundManager.Sounds)
            {
               Url url = new Url("movie:" + file.Name);
               names.Add(url);
            }
            names.Sort();
         }

         // Grid
         mTable.AllowUserToDeleteRows = false;
         mTable.AllowUserToResizeColumns = false;
         mTable.AllowUserToAddRows = false;
         mTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         mTable.AllowUserToResizeRows = false;
         mTable.MultiSelect = false;
         mTable.RowHeadersVisible = false;
         mTable.BackgroundColor = Color.White;
         mTable.GridColor = mTable.BackgroundColor;
         mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
         // Editing is enabled here; only the Sound column can be edited because the other columns
         // are read-only.
         mTable.ReadOnly = false;

         // Set events
         mTable.CellDoubleClick += new DataGridViewCellEventHandler(AcceptOnDoubleClick);
         // Edits to a sound name are checked by mTable_CellValidating before they are committed.
         mTable.CellValidating += new DataGridViewCellValidatingEventHandler(mTable_CellValidating);

         // Table columns
         DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn(); 
         nameColumn.Name = "Sound";
         nameColumn.HeaderText = "Movie Library Sound";
         nameColumn.ReadOnly = false;
         nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

         mTable.Columns.Add(nameColumn);

         DataGridViewTextBoxColumn useColumn = new DataGridViewTextBoxColumn();
         useColumn.Name = "UseCount";
         useColumn.HeaderText = "Use Count";
         useColumn.ReadOnly = true;
         useColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

         mTable.Columns.Add(useColumn);

         DataGridViewTextBoxColumn filler = new DataGridViewTextBoxColumn();
         filler.Name = "Filler";
         filler.HeaderText = "";
         filler.ReadOnly = true;
         filler.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

         mTable.Columns.Add(filler);


         // Table contents
         foreach (Url url in names)
         {
            // References are counted by the full url text, for example "movie:bell.wav", against
            // SoundEffect attributes.
            int uses = UseCount(Movie.Root, url.ToString());
            DataGridViewRow r = AddRow(mTable, url.Name, uses.ToString());
            r.Tag = url;

            if (mSelectedUrl == null)
            {
               // Only the first row fills an empty selection, so a preset value is kept.
               mSelectedUrl = url; // record it
            }
         }

         // Select
         mTable.ClearSelection();

      }
      
      private void mTable_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
      {
         // Validation is skipped while RootDialog reports a control being set (InSetControl above
         // zero).
         if (RootDialog.InSetControl > 0)
            return;

         // Only the sound name column holds an editable name.
         if (mTable.Columns[e.ColumnIndex].Name != "Sound")
            return;

         string name = e.FormattedValue as string;

         DataGridViewRow row = mTable.Rows[e.RowIndex];
         IUrl oldUrl = row.Tag as IUrl;
         Url newUrl = new Url("movie:" + name);

         // Force extension to be same as old name.
         if (newUrl.Extension != oldUrl.Extension)
            newUrl.Extension = oldUrl.Extension;

         FileNameValidator v = new FileNameValidator("Sound name", false);

         // Cancelling keeps the cell in edit until the name passes validation.
         if (!ValidateFileName(name, "Sound name", false))
            e.Cancel = true;

         mSelectedUrl = newUrl;
      }

      protected override void OnDialogVisible(EventArgs e)
      {
         base.OnDialogVisible(e);
         
         // Initial selection
         foreach (DataGridViewRow row in mTable.Rows)
         {
            // The first row whose url equals mSelectedUrl becomes the only selected row.
            Url url = row.Tag as Url;
            if (url.Equals(mSelectedUrl))
            {
               mTable.ClearSelection();
               row.Selected = true;
               break;
            }
         }
      }


      /// <summary>
      /// The selected url is cleared unless exactly one row is selected, and with "Play on select"
      /// checked the Play handler runs for the new selection.
      /// </summary>
      protected override void OnSelectedIndexChanged(Control c)
      {
         if (c == mTable)
         {
            mSelectedUrl = null;
            if (mTable.SelectedRows.Count == 1)
            {
               mSelectedUrl = mTable.SelectedRows[0].Tag as Url;
            }

            if (mPlayOnSelect.Checked)
               OnControlClicked(mPlay);
         }
         else
         {
            base.OnSelectedIndexChanged(c);
         }

      }

      protected override void OnUpdateUI(Control c)
      {
         base.OnUpdateUI(c);
         // Play depends on the recorded url, Stop on active playback and Remove on any selected
         // grid row.
         mPlay.Enabled = (mSelectedUrl != null);
         mStop.Enabled = ! SoundPlayer.Shared.Stopped;
         mRemove.Enabled = mTable.SelectedRows.Count > 0;
      }
      
      protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
      {
         base.OnValidateInput(e);
      }

      #endregion Reactions

      /// <summary>
      /// Rows are taken from the end of SelectedRows, because each removal shrinks that collection
      /// and a forward loop would skip entries; the selection handler then runs again to reset
      /// mSelectedUrl.
      /// </summary>
      protected void RemoveSelected()
      {
         int count = mTable.SelectedRows.Count;

         for (int ix = count - 1; ix >= 0; ix--)
         {
            Url url = mTable.SelectedRows[ix].Tag as Url;
            mRemoveList.Add(url);
            mTable.Rows.Remove(mTable.SelectedRows[ix]);
         }

         OnSelectedIndexChanged(mTable);
      }

      /// <summary>
      /// Recursively counts nodes named MimicMovie, Frame, Shape or Sound whose SoundEffect
      /// attribute matches name, ignoring case; for example two Shape nodes both naming
      /// "movie:bell.wav" give 2, and nodes with other names are not counted but their children are
      /// still searched.
      /// </summary>
      private int UseCount(System.Xml.XmlNode root, string name)
      {
         int count = 0;
         if (root.Name == "MimicMovie" || root.Name == "Frame" || root.Name == "Shape" || root.Name == "Sound")
         {
            string current = XmlNodeWrapper.GetAttributeString(root, "SoundEffect", null);
            if (current != null && String.Equals(name, current, StringComparison.InvariantCultureIgnoreCase))
            {
               count += 1;
            }
         }
         foreach (XmlNode child in root.ChildNodes)
         {
            count += UseCount(child, name);
         }
         return count;
      }
   }
}
