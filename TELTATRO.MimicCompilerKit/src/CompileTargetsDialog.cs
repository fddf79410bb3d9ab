/*
 * Lets the user choose which targets of a target set to build. OnDialogInit adds a read-only title
 * column and a Compile checkbox column to mTable, then adds one checked row for each child node of
 * the target set. Clicking a row toggles its checkbox, OnUpdateUI enables Build only while at
 * least one row is checked, and TargetsToCompile reads the checked rows back. Repeated titles are
 * noted while the rows are built and reported as a warning once the dialog becomes visible, so
 * OnDialogInit has to run before OnDialogVisible.
 */
using System;
using System.Xml;
using TELTATRO.AppKit;
using System.Windows.Forms;
using TELTATRO.XmlKit;
using System.Drawing;
using TELTATRO.CoreKit;

namespace TELTATRO.MimicCompilerKit
{
    public partial class CompileTargetsDialog : Dialog
    {
        private readonly XmlNode mTargetSet;
        /// <summary>
        /// Set in OnDialogInit when a title repeats and read in OnDialogVisible; nothing here sets
        /// it back to false.
        /// </summary>
        private bool mConflictingTargets = false;

        private XmlNode TargetSet
        {
            get
            {
                return mTargetSet;
            }
        }

        public StringList TargetsToCompile
        {
            get
            {
                // Worked out from mTable on every read, so the result follows the checkboxes as
                // they are at the moment of the call.
                return GetCheckedListItemsList (mTable);
            }
        }

        /// <summary>
        /// Passes a null target set, so the table gets its columns but no rows.
        /// </summary>
        public CompileTargetsDialog ()
            : this (null)
        {
            HelpSystemCSHID = "Build_Targets_Dialog";
        }

        public CompileTargetsDialog (XmlNode targetSet)
        {
            InitializeComponent ();
            HelpSystemCSHID = "Build_Targets_Dialog";
            mTargetSet = targetSet;
        }

        protected override void OnAcceptInput (EventArgs e)
        {
            base.OnAcceptInput (e);
        }

        protected override bool OnControlClicked (Control c)
        {
            return base.OnControlClicked (c);
        }

        protected override void OnDialogInit (System.EventArgs e)
        {
            base.OnDialogInit (e);

            #region initialize mTable
            // Rows come only from the target set; the user cannot add, delete or resize them.
            mTable.AllowUserToAddRows = false;
            mTable.AllowUserToDeleteRows = false;
            mTable.AllowUserToResizeRows = false;
            mTable.AllowUserToResizeColumns = true;
            mTable.BorderStyle = BorderStyle.Fixed3D;
            mTable.MultiSelect = true;
            mTable.RowHeadersVisible = false;
            mTable.BackgroundColor = Color.White;
            mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn ();
            col.Name = "Title";
            col.HeaderText = "Target";
            col.ReadOnly = true;
            col.Resizable = DataGridViewTriState.True;
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            mTable.Columns.Add (col);

            // The checkbox column is added second, which matches the { title, true } arrays passed
            // to AddRow below.
            DataGridViewCheckBoxColumn colCompile = new DataGridViewCheckBoxColumn ();
            colCompile.Name = "Compile";
            colCompile.HeaderText = "Compile";
            colCompile.ReadOnly = false;
            colCompile.Resizable = DataGridViewTriState.True;
            colCompile.Width = 50;
            mTable.Columns.Add (colCompile);

            // A click on any cell of a row, the title included, goes through this handler.
            mTable.CellClick += this.mTable_CellClick;
            #endregion

            if (!PreviewMode)
            {
                // The table is emptied before it is filled, and it stays empty when there is no
                // target set.
                ClearList (mTable);
                if (TargetSet != null)
                {
                    StringList set = new StringList ();
                    string title;
                    foreach (XmlNode target in TargetSet.ChildNodes)
                    {
                        // A missing Title attribute gives an empty title, so two untitled targets
                        // count as a conflict.
                        title = XmlNodeWrapper.GetAttributeString (target, "Title", "");
                        // Example: titles A, B, A flag a conflict at the third node. Once the flag
                        // is set the lookup is skipped, but every node still gets its own checked
                        // row.
                        if (!mConflictingTargets && set.Contains (title))
                        {
                            mConflictingTargets = true;
                        }
                        AddRow (mTable, new object[] { title, true });
                        set.AddUnique (title);
                    }
                }
            }
        }

        protected override void OnDialogVisible (System.EventArgs e)
        {
            base.OnDialogVisible (e);

            if (mConflictingTargets)
            {
                UA.ReportWarning ("More than one target has the same title.\n\n"
                    + "If you proceed with building the same named targets, the output of one target will overwrite the output of the other.",
                    "Conflicting Target Titles");
            }
        }

        protected override void OnSelectedIndexChanged (Control c)
        {
            base.OnSelectedIndexChanged (c);
        }

        protected override void OnTextEditingEnded (Control c)
        {
            base.OnTextEditingEnded (c);
        }

        protected override void OnUpdateUI (Control c)
        {
            base.OnUpdateUI (c);

            // Example: three rows with every box cleared give a count of 0, which disables Build.
            mOK.Enabled = CheckedCount (mTable) > 0;
        }

        protected override void OnValidateInput (System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput (e);
        }

        #region GUI Events
        private void mTable_CellClick (object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks report RowIndex -1 and fail this range check; the column is not
            // tested, so a click on any cell of a data row toggles that row.
            if (e.RowIndex >= 0 && e.RowIndex < mTable.RowCount)
            {
                ToggleCheckedAt (mTable, e.RowIndex);
            }
        }
        #endregion
    }
}
