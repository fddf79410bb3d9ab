/*
 * Keeps the page's targets as child elements of an in-memory TargetSet XML document and mirrors
 * them in a two-column grid, where each row's Tag holds its node. New, Edit and Remove change the
 * XML, push the whole TargetSet string under prop/TargetSet through RunOperation, and then rebuild
 * the grid. External changes arrive through LoadFromPropertyBag or OnSetPath, which reload the XML
 * and rebuild the grid too. While the grid is rebuilt, the InSetControl counter stops row events
 * from re-entering the edit methods. Local and foreign condition tag set and variables files are
 * collected for the target properties dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicCompilerKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicControlsKit
{
    public partial class TargetsDialogPage
    {
        /// <summary>
        /// Condition tag set files other than the local one; ConditionTagSetFiles yields them after
        /// the local file.
        /// </summary>
        private readonly List<ConditionTagSetFile> mForeignConditionTagSetFiles = new List<ConditionTagSetFile>();

        /// <summary>
        /// Variables files other than the local one; VariablesFiles yields them after the local
        /// file, so a name defined in both takes the local value.
        /// </summary>
        private readonly List<VariablesFile> mForeignVariablesFiles = new List<VariablesFile>();

        private readonly ConditionTagSetFile mLocalConditionTagSetFile = new ConditionTagSetFile();

        private readonly VariablesFile mLocalVariablesFile = new VariablesFile();

        /// <summary>
        /// Working copy of the target set: each child element of its root is one target and one
        /// grid row.
        /// </summary>
        private readonly XmlFile mTargetSetFile = new XmlFile("<TargetSet />");

        /// <summary>
        /// Local file first, then foreign files in list order; this is the order the properties
        /// dialog receives them in.
        /// </summary>
        private IEnumerable<ConditionTagSetFile> ConditionTagSetFiles
        {
            get
            {
                yield return mLocalConditionTagSetFile;
                foreach (var file in mForeignConditionTagSetFiles)
                    yield return file;
            }
        }

        /// <summary>
        /// Local file first, so RunTargetPropertiesDialog takes a variable's value and comment from
        /// the earliest file that defines it.
        /// </summary>
        private IEnumerable<VariablesFile> VariablesFiles
        {
            get
            {
                yield return mLocalVariablesFile;
                foreach (var file in mForeignVariablesFiles)
                    yield return file;
            }
        }

        public List<ConditionTagSetFile> ForeignConditionTagSetFiles
        {
            get { return this.mForeignConditionTagSetFiles; }
        }

        private List<VariablesFile> ForeignVariablesFiles
        {
            get { return this.mForeignVariablesFiles; }
        }

        /// <summary>
        /// Forwards to the local condition tag set file's Name.
        /// </summary>
        public string LocalConditionTagSetFileName
        {
            get { return this.mLocalConditionTagSetFile.Name; }
            set { this.mLocalConditionTagSetFile.Name = value; }
        }

        /// <summary>
        /// True when exactly one row is selected and that row is not the grid's new-row
        /// placeholder; EditTarget relies on this for its SelectedRows[0].
        /// </summary>
        private bool SelectedRowsEditable
        {
            get
            {
                return this.mTable.SelectedRows != null && this.mTable.SelectedRows.Count == 1 && !this.mTable.SelectedRows[0].IsNewRow;
            }
        }

        /// <summary>
        /// Root element of mTargetSetFile; nodes added or removed here are what RunSetOperation and
        /// SaveToPropertyBag serialize.
        /// </summary>
        private XmlNode TargetSetElement
        {
            get { return this.mTargetSetFile.XmlDocument.DocumentElement; }
        }

        public TargetsDialogPage()
        {
            this.InitializeComponent();

            // Default dialog factory; the public CreateTargetPropertiesDialog property can replace
            // it.
            this.CreateTargetPropertiesDialog = () => new TargetPropertiesDialog();
        }

        private void AddTarget()
        {
            if (this.InSetControl > 0)
                return; // Only respond to user interaction

            XmlNode targetNode = null;

            using (var mimicTargetFile = new MimicTargetFile("<Target/>"))
            {
                // Seeds the blank target with values from the root dialog's property bag and then
                // its new-property bag, in that order.
                mimicTargetFile.ReadBag(this.RootDialog.PropertyBag);
                mimicTargetFile.ReadBag(this.RootDialog.NewPropertyBag);
                // Must be set before RunTargetPropertiesDialog runs: false makes every existing
                // row title count as taken.
                this.mEditingExistingTarget = false;
                targetNode = this.RunTargetPropertiesDialog(mimicTargetFile, "New Target", "New_Target_Dialog");
            }

            if (targetNode != null)
            {
                // A non-null node means the dialog was not cancelled; it goes in as a clone, the
                // change is pushed as one operation, and the rebuild gives the new row its Tag.
                XmlNodeWrapper.AppendChildWithClone(this.TargetSetElement, targetNode);
                this.RunSetOperation("Add Target");
                this.UpdateTable();
            }
        }

        private void EditTarget()
        {
            // Assumes one selected non-new row, as SelectedRowsEditable checks; the row's Tag is
            // its node in the target set.
            var row = this.mTable.SelectedRows[0];
            var name = GetCellValue(row.Cells["Title"]) as string;
            var targetNode = (XmlNode)row.Tag;

            XmlNode newTargetNode = null;

            // The dialog edits a separate document built from the node's XML, so on Cancel the
            // target set is left unchanged.
            using (var mimicTargetFile = new MimicTargetFile(targetNode.OuterXml))
            {
                this.mEditingExistingTarget = true;
                newTargetNode = this.RunTargetPropertiesDialog(mimicTargetFile, name, null);
            }

            if (newTargetNode != null)
            {
                // The old node in the target set is swapped for a clone of the edited one.
                XmlNodeWrapper.ReplaceChildWithClone(targetNode, newTargetNode);
                this.RunSetOperation("Edit Target");
                this.UpdateTable();
            }
        }

        /// <summary>
        /// Shows the properties dialog for targetFile and returns its edited root, or null on
        /// Cancel; either way targetFile first gains any variables it lacked.
        /// </summary>
        private XmlNode RunTargetPropertiesDialog(MimicTargetFile targetFile, string dialogTitle, string dialogCshId)
        {
            XmlNode result = null;

            // Build an aggregate list of variables to display as legal hypothetical parameters
            foreach (var varFile in this.VariablesFiles)
                foreach (var varName in varFile.Names)
                {
                    // Only names not yet defined are added, so the target's own definitions
                    // survive, and earlier files win. Example: local X=1, foreign X=2, and the
                    // target has no X, so the target gets X=1.
                    if (targetFile.Variables.Lookup(varName) == null)
                        targetFile.Variables.Define(varName, varFile.Lookup(varName), varFile.LookupComment(varName));
                }

            using (var dlg = this.CreateTargetPropertiesDialog())
            {
                dlg.Text = dialogTitle;
                dlg.HelpSystemCSHID = dialogCshId;

                dlg.LoadConditionTagSetFiles(this.ConditionTagSetFiles);
                dlg.PropertyBag = new LazyPropertyBag(this.RootDialog.NewInheritedPropertyBag, targetFile);

                dlg.ExistingTargetNames.Clear();
                foreach (DataGridViewRow existingRow in this.mTable.Rows)
                {
                    // Same as "not editing, or this row is not the selected one": when adding,
                    // every title counts; when editing, the target's own title is left out so
                    // keeping its name is no clash. Example: rows A, B, C, editing B, gives A and
                    // C.
                    if (this.mEditingExistingTarget && !object.ReferenceEquals(existingRow, this.mTable.SelectedRows[0])
                        || !this.mEditingExistingTarget)
                    {
                        var existingRowTitle = GetCellValue(existingRow.Cells["Title"]) as string;
                        dlg.ExistingTargetNames.Add(existingRowTitle);
                    }
                }

                var dialogResult = dlg.Run(this);
                // Any result other than Cancel is accepted, and the dialog's bag and new-property
                // bag are read back into targetFile, in that order.
                if (dialogResult != DialogResult.Cancel)
                {
                    targetFile.ReadBag(dlg.PropertyBag);
                    targetFile.ReadBag(dlg.NewPropertyBag);
                    result = targetFile.Root;
                }
            }

            return result;

        }

        private bool TryLoadForeignVariablesFiles()
        {
            return false; // Disable this functionality; not clear that we want this feature right now.
        }

        private void RemoveSelectedTargets()
        {
            if (this.InSetControl > 0)
                return; // Only respond to user interaction

            // Action name passed on to RunOperation: singular when exactly one row is selected.
            var actionName = "Remove Targets";
            if (this.mTable.SelectedRows.Count == 1)
                actionName = "Remove Target";

            // Remove stuff
            foreach (DataGridViewRow row in this.mTable.SelectedRows)
            {
                // The new-row placeholder has no node in its Tag, so it is skipped.
                if (!row.IsNewRow)
                    this.TargetSetElement.RemoveChild((XmlNode)row.Tag);
            }

            this.RunSetOperation(actionName);
            this.UpdateTable();
        }

        // Assumes that this.mTargetSetFile has been updated
        private void RunSetOperation(string pretty)
        {
            // Sends the whole serialized target set as the new prop/TargetSet value, labelled with
            // pretty, rather than only the changed target.
            this.RunOperation(new DialogPropertyPath("prop", "TargetSet"), this.TargetSetElement.OuterXml, pretty);
        }

        private void UpdateTable()
        {
            if (this.InSetControl > 0)
                return; // Only respond to external changes

            try
            {
                // Stays raised for the whole rebuild, so row events fired while the grid is
                // cleared and refilled return early in AddTarget and RemoveSelectedTargets;
                // finally lowers it even if the rebuild throws.
                this.InSetControl++;

                this.ClearList(this.mTable);

                foreach (XmlNode child in this.TargetSetElement.ChildNodes)
                {
                    string title = XmlNodeWrapper.GetAttributeString(child, "Title", "");
                    string folder = XmlNodeWrapper.GetAttributeString(child, "Folder", "");

                    // A target with no Folder attribute shows a default path: title Web gives
                    // OutputFolder/Targets/Web as a file-system path. With no OutputFolder the
                    // cell stays empty.
                    if (string.IsNullOrEmpty(folder) && this.OutputFolder != null)
                        folder = this.OutputFolder.AddFolder("Targets").AddFolder(title).ToFileSystemPath();

                    var row = this.AddRow(this.mTable, title, folder);

                    // Links the row to its node so that edit and remove act on the XML directly.
                    row.Tag = child;
                }
            }
            finally
            {
                this.InSetControl--;
            }
        }

        protected override void LoadFromPropertyBag(PropertyBag bag)
        {
            base.LoadFromPropertyBag(bag);

            // The target set is read as one XML string under prop/TargetSet and reloaded into
            // mTargetSetFile before the grid is rebuilt.
            var targetSetPropertyPath = new PropertyPath("prop", "TargetSet");
            var targetSetStringValue = bag.GetString(targetSetPropertyPath);

            // Update our internal state to reflect InSet value
            this.mTargetSetFile.LoadRootContents(targetSetStringValue);

            this.UpdateTable();
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            // Returns true for the three target buttons; any other control goes to the base page.
            if (c == this.mNewTarget)
            {
                this.AddTarget();
                return true;
            }
            else if (c == this.mRemoveTarget)
            {
                this.RemoveSelectedTargets();
                return true;
            }
            else if (c == this.mEditTarget)
            {
                this.EditTarget();
                return true;
            }

            return base.OnControlClicked(c);
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            // Users cannot add, delete or resize rows in the grid itself; targets change through
            // the page's New, Edit and Remove actions.
            this.mTable.AllowUserToAddRows = false;
            this.mTable.AllowUserToDeleteRows = false;
            this.mTable.AllowUserToResizeRows = false; 
            this.mTable.AllowUserToResizeColumns = false;
            this.mTable.BorderStyle = BorderStyle.Fixed3D;
            this.mTable.MultiSelect = true;
            this.mTable.RowHeadersVisible = false;
            this.mTable.BackgroundColor = System.Drawing.Color.White;
            this.mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            
            var titleColumn = new DataGridViewTextBoxColumn();
            titleColumn.Name = "Title";
            titleColumn.HeaderText = "Target";
            titleColumn.ReadOnly = true;
            titleColumn.Resizable = DataGridViewTriState.True;
            titleColumn.Width = 150;
            this.mTable.Columns.Add(titleColumn);

            var parentChildColumn = new DataGridViewTextBoxColumn();
            parentChildColumn.Name = "Folder";
            parentChildColumn.HeaderText = "Output Folder";
            parentChildColumn.ReadOnly = true;
            parentChildColumn.Resizable = DataGridViewTriState.False;
            parentChildColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.mTable.Columns.Add(parentChildColumn);

            // These handlers call AddTarget and RemoveSelectedTargets, which return at once while
            // UpdateTable holds InSetControl raised.
            this.mTable.RowsAdded += mTable_RowsAdded;
            this.mTable.RowsRemoved += mTable_RowsRemoved;
            this.mTable.CellDoubleClick += mTable_CellDoubleClick;

            // In preview mode the root dialog's property bag is not read, so the local files and
            // cached strings stay as constructed.
            if (!this.PreviewMode)
            {
                // Caching each string lets OnDialogVisible reload a file only when its property
                // value has changed.
                this.mLastLocalConditionTagSet = this.RootDialog.GetStringFromPropertyBag(
                    new DialogPropertyPath("prop", "ConditionTagSet"));
                this.mLocalConditionTagSetFile.LoadRootContents(this.mLastLocalConditionTagSet);

                this.mLastVariableSet = this.RootDialog.GetStringFromPropertyBag(
                    new DialogPropertyPath("prop", "VariableSet"));
                this.mLocalVariablesFile.LoadRootContents(this.mLastVariableSet);

                this.mLastLinkedProject = this.RootDialog.GetStringFromPropertyBag(
                    new DialogPropertyPath("prop", "LinkedProject"));
                this.TryLoadForeignVariablesFiles();
            }
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            if (!this.PreviewMode)
            {
                // Monitor condition tag set string for external changes to reflect them in the condition tag set editing user interface
                var conditionTagSetString = this.RootDialog.GetStringFromPropertyBag(new DialogPropertyPath("prop", "ConditionTagSet"));
                if (conditionTagSetString != this.mLastLocalConditionTagSet)
                {
                    this.mLastLocalConditionTagSet = conditionTagSetString;
                    this.mLocalConditionTagSetFile.LoadRootContents(this.mLastLocalConditionTagSet);
                }

                // Monitor variables set string for external changes to reflect them in the variables layers user interface
                var variablesString = this.RootDialog.GetStringFromPropertyBag(new DialogPropertyPath("prop", "VariableSet"));
                if (variablesString != this.mLastVariableSet)
                {
                    this.mLastVariableSet = variablesString;
                    this.mLocalVariablesFile.LoadRootContents(this.mLastVariableSet);
                }

                // Monitor path name to linked project path string for external changes to reflect them in the variables
                // layers user interface
                var linkedProjectString = this.RootDialog.GetStringFromPropertyBag(new DialogPropertyPath("prop", "LinkedProject"));
                if (linkedProjectString != this.mLastLinkedProject)
                {
                    this.mLastLinkedProject = linkedProjectString;
                    this.TryLoadForeignVariablesFiles();
                }
            }

            base.OnDialogVisible(e);
        }

        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
        }

        protected override void OnSetPath(PropertyPath path, object val)
        {
            // Handles only prop/TargetSet: the string is read back from the root dialog's property
            // bag rather than taken from val, and the base page is not called for this path.
            if (path.TryGetAt(0) == "prop" && path.TryGetAt(1) == "TargetSet")
            {
                // Update whole table
                var newValue = this.RootDialog.PropertyBag.GetString(path);

                // Update our internal state to reflect InSet value
                this.mTargetSetFile.LoadRootContents(newValue);

                this.UpdateTable();
                return;
            }

            base.OnSetPath(path, val);
        }

        protected override void OnTextEditingEnded(Control c)
        {
            base.OnTextEditingEnded(c);
        }

        protected override void OnUpdateUI(Control c)
        {
            // Update Buttons
            this.mRemoveTarget.Enabled = this.mTable.SelectedRows != null
                    && (this.mTable.SelectedRows.Count > 1 || (this.mTable.SelectedRows.Count == 1 && !this.mTable.SelectedRows[0].IsNewRow));

            this.mEditTarget.Enabled = this.SelectedRowsEditable;

            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        public override void SaveToPropertyBag(PropertyBag bag)
        {
            base.SaveToPropertyBag(bag);
            // Stores the serialized target set under prop/TargetSet.
            this.SaveToBag(this.mTable, bag, new PropertyPath("prop", "TargetSet"), this.TargetSetElement.OuterXml);
        }

        /// <summary>
        /// Property strings last loaded or seen; OnDialogVisible compares against them to detect
        /// external changes.
        /// </summary>
        private string mLastLocalConditionTagSet;
        private string mLastVariableSet;
        private string mLastLinkedProject;
        /// <summary>
        /// Tells RunTargetPropertiesDialog whether to leave the selected row's title out of
        /// ExistingTargetNames; AddTarget and EditTarget set it just before the dialog runs.
        /// </summary>
        private bool mEditingExistingTarget;

        private void mTable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is the column header, where double-clicks are ignored.
            if (e.RowIndex < 0)
                return;

            // With one editable row selected, the double-click edits it; otherwise it starts a new
            // target.
            if (this.SelectedRowsEditable)
                this.EditTarget();
            else
                this.AddTarget();
        }

        private void mTable_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            this.AddTarget();
        }

        private void mTable_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            this.RemoveSelectedTargets();
        }
    }
}
