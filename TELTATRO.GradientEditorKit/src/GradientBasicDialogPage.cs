/*
 * Edits the basic settings of a gradient: its type, start and end colours, blend mode, angle,
 * centre point and a list of colour stops. The stops are kept in the property bag under
 * "prop"/"ComputedGradientColors" as a ';'-separated string of "position:color:factor" entries.
 * The mColors grid mirrors that string with one row per stop. Each edit made through a slider,
 * button or grid cell changes the rows, turns them back into a string with ReadColors, and commits
 * that string with RunOperation under a named step. The rows are then refreshed from the stored
 * result by UpdateColors, or by LoadColors when the number of stops changed. OnUpdateUI enables
 * the controls that fit the chosen type and blend mode, and asks the bottom page to redraw the
 * preview.
 */
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.ControlsKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.XmlKit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.GradientEditorKit
{
    /// <summary>
    /// Each stop edit touches both the grid rows and the stored string, so every handler below has
    /// to keep the two in step. LoadColors rebuilds the grid when the row count changes, and
    /// UpdateColors rewrites the rows in place otherwise.
    /// </summary>
    public class GradientBasicDialogPage : Dialog
    {
        /// <summary>
        /// The cast throws if the calling editor is of another type. A null result passes through
        /// unchanged.
        /// </summary>
        public GradientEditor Editor
        {
            get
            {
                return (GradientEditor)FindCallerEditor();
            }
        }

        /// <summary>
        /// Null unless the bottom page is the gradient preview page; callers such as
        /// ReadFromPreview dereference it without checking.
        /// </summary>
        public GradientPreviewControl Preview
        {
            get
            {
                if (PropertiesDialog.BottomPage is GradientPreviewDialogPage)
                {
                    return (PropertiesDialog.BottomPage as GradientPreviewDialogPage).Preview;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only the designer layout is built here. The choice lists, grid columns and rows are
        /// filled later, in OnDialogInit.
        /// </summary>
        public GradientBasicDialogPage()
        {
            InitializeComponent();
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        /// <summary>
        /// Add and Remove are handled here and report true. Their own methods commit the change and
        /// rebuild the grid.
        /// </summary>
        protected override bool OnControlClicked(Control c)
        {
            if (c == mAddColor)
            {
                AddColor();
                return true;
            }
            else if (c == mDeleteColor)
            {
                DeleteColor();
                return true;
            }
            else
            {
                return base.OnControlClicked(c);
            }
        }

        /// <summary>
        /// Fills the choice lists and builds the grid columns. The position field is switched to
        /// percentage here, overriding the designer default, before LoadColors runs, since
        /// UpdateRow and the selection handler interpret positions in that unit.
        /// </summary>
        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);

            AddList(sync_attribute_BackgroundType, new BackgroundDialogItemList(false, false), true);

            // The list is cleared first, so initialising again does not repeat entries. OnUpdateUI
            // compares the control string with "None", "Color" and "Blend".
            ClearList(sync_attribute_GradientBlend);
            AddList(sync_attribute_GradientBlend, "None", "No Blending");
            AddList(sync_attribute_GradientBlend, "Color", "Color Blending");
            AddList(sync_attribute_GradientBlend, "Blend", "Factor Blending");

            mColors.SetupStandardList();

            // Color, Position and Factor are the column names that every cell lookup in this class
            // uses. Renaming one here breaks UpdateRow, ReadColors and the channel setters.
            var color = new DataGridViewColorColumn();
            color.Name = "Color";
            color.HeaderText = "Color";
            mColors.Columns.Add(color);

            var pos = mColors.AddStandardIntColumn("Position", "Position");
            pos.Width = 50;
            var factor = mColors.AddStandardIntColumn("Factor", "Factor");
            factor.Width = 50;

            // Added last, so it sits after the three data columns.
            mColors.AddFillerColumn();

            mColorPositionField.DefaultUnit = Unit.Percentage;

            // This runs last, after the columns exist, because UpdateRow writes into cells by
            // column name.
            LoadColors();
        }

        /// <summary>
        /// The grid content is saved as the computed stop string along with the synced fields.
        /// </summary>
        public override void SaveToPropertyBag(PropertyBag bag)
        {
            base.SaveToPropertyBag(bag);
            // The stop string is taken from the grid rows at save time, not from the stored bag
            // value, so it reflects whatever the rows hold now.
            bag["prop", "ComputedGradientColors"] = ReadColors().ToString();
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        /// <summary>
        /// Loads the single selected stop into the editing controls. InSetControl is raised around
        /// the assignments so that each control update is not handled as a user edit and does not
        /// write the stops back. One selection is required because the controls can show only one
        /// stop.
        /// </summary>
        protected override void OnSelectedIndexChanged(Control c)
        {
            base.OnSelectedIndexChanged(c);
            if (c == mColors && mColors.SelectedRows.Count == 1)
            {
                // The Tag holds the parsed Color, which the channel sliders need. The cell Value
                // holds only text.
                var rgbColor = (Color)mColors.SelectedRows[0].Cells["Color"].Tag;

                ++RootDialog.InSetControl;

                mRed.Value = rgbColor.R;
                mGreen.Value = rgbColor.G;
                mBlue.Value = rgbColor.B;
                mAlpha.Value = rgbColor.A;

                Object pos = mColors.SelectedRows[0].Cells["Position"].Value;
                // The raw cell content is converted using the field's default unit, which
                // OnDialogInit set to percentage.
                Value posValue = new Value(pos, mColorPositionField.DefaultUnit);

                // The cast truncates fractional positions for the 0..100 slider, e.g. 37.5% shows
                // as 37, and a position outside 0..100 shows at the nearer end. The length field
                // keeps the exact value.
                mColorPosition.Value = (int)Math.Max(mColorPosition.Minimum, Math.Min(mColorPosition.Maximum, posValue.NumberValue));
                mColorPositionField.Value = posValue;

                // The Factor cell holds a whole percent, which matches the 0..100 range of the
                // mFactor slider.
                int factor = (int)mColors.SelectedRows[0].Cells["Factor"].Value;
                mFactor.Value = factor;

                --RootDialog.InSetControl;
            }
        }

        /// <summary>
        /// An external change to the stop string is reloaded into the grid; every other path goes
        /// to the base handling.
        /// </summary>
        protected override void OnSetPath(PropertyPath path, object val)
        {
            // The first two path parts are indexed directly, so the path is expected to have at
            // least two parts.
            if (path[0] == "prop" && path[1] == "ComputedGradientColors")
            {
                // The grid is reloaded rather than updated in place, because an outside change may
                // alter the number of stops.
                LoadColors();
                UpdatePreview();
            }
            else
            {
                base.OnSetPath(path, val);
            }
        }

        protected override void OnTextChanged(Control c)
        {
            base.OnTextChanged(c);
            // Angle edits in the text box are committed and previewed straight away, without
            // waiting for the value to be accepted.
            if (c == sync_attribute_GradientAngle)
            {
                RunOperation(sync_attribute_GradientAngle);
                UpdatePreview();
            }
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);

            // While focus is only moving, the handler stops after the base call. Neither the
            // preview nor the enabled states below change.
            if (CommandRouter.InChangedFocusUpdate)
            {
                return;
            }
            
            // A selection change in the grid does not redraw the preview unless it happens during
            // a value change, because selecting rows alone leaves the gradient unchanged.
            if (c != mColors || RootDialog.InValueChanged != 0)
            {
                UpdatePreview();
            }

            // The grid columns and editors follow the blend mode. Factor editing is shown only for
            // "Blend", colour editing only for "Color", and with "None" the stop list is disabled
            // entirely.
            var type = GetControlString(sync_attribute_BackgroundType);
            var blend = GetControlString(sync_attribute_GradientBlend);
            this.mColors.Columns["Factor"].Visible = blend == "Blend";
            this.mColors.Columns["Color"].Visible = blend == "Color";

            mFactor.Enabled = blend == "Blend";

            mRed.Enabled = blend == "Color";
            mGreen.Enabled = mRed.Enabled;
            mBlue.Enabled = mRed.Enabled;
            mAlpha.Enabled = mRed.Enabled;

            // The angle controls apply only to "Linear", and the centre fields only to "Path".
            sync_attribute_GradientAngle.Enabled = type == "Linear";
            sync_attribute_GradientAngleIsScalable.Enabled = sync_attribute_GradientAngle.Enabled;
            mAngleSlider.Enabled = sync_attribute_GradientAngle.Enabled;

            sync_attribute_GradientCenterX.Enabled = type == "Path";
            sync_attribute_GradientCenterY.Enabled = sync_attribute_GradientCenterX.Enabled;

            mColors.Enabled = blend == "Blend" || blend == "Color";
            mAddColor.Enabled = mColors.Enabled;
            // Removing is allowed only when the selection excludes both the first and the last
            // row. Those rows mirror the start and end colour controls, and the code assumes they
            // always exist.
            mDeleteColor.Enabled = mColors.Enabled && mColors.SelectedRows.Count > 0 && mColors.FirstSelectedRowIndex != 0 && !(mColors.LastSelectedRowIndex == mColors.Rows.Count - 1);
            // Position editing shares the Remove condition. A selection that touches the first or
            // last row therefore cannot change positions, and SetColorPositionField also skips
            // those rows.
            mColorPosition.Enabled = mDeleteColor.Enabled;
            mColorPositionField.Enabled = mDeleteColor.Enabled;
        }

        protected override void OnValueChanged(Control c)
        {
            base.OnValueChanged(c);
            
            // Each stop control has its own setter, and each setter commits the whole stop string.
            if (c == mColorPosition)
            {
                SetColorPosition();
            }
            else if (c == mColorPositionField)
            {
                SetColorPositionField();
            }
            else if (c == mFactor)
            {
                SetFactor();
            }
            else if (c == mRed)
            {
                SetRed();
            }
            else if (c == mBlue)
            {
                SetBlue();
            }
            else if (c == mGreen)
            {
                SetGreen();
            }
            else if (c == mAlpha)
            {
                SetAlpha();
            }
            else if (c == sync_attribute_BackgroundColor)
            {
                // The start colour control mirrors row 0. Tag gets the Color and Value gets the
                // text, in the same way UpdateRow fills a row. No stop string is committed here.
                mColors.Rows[0].Cells["Color"].Tag = sync_attribute_BackgroundColor.Color;
                mColors.Rows[0].Cells["Color"].Value = sync_attribute_BackgroundColor.Value;
            }
            else if (c == sync_attribute_BackgroundColorAlt)
            {
                // Likewise, the end colour control mirrors the last row.
                mColors.Rows[mColors.Rows.Count - 1].Cells["Color"].Tag = sync_attribute_BackgroundColorAlt.Color;
                mColors.Rows[mColors.Rows.Count - 1].Cells["Color"].Value = sync_attribute_BackgroundColorAlt.Value;
            }
            else if (c == mColors)
            {
                // A direct edit in the grid is serialised from all rows and committed. The rows
                // are then reformatted from the stored result.
                string str = ReadColors().ToString();
                RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Color");
                UpdateColors();
            }
        }

        /// <summary>
        /// Inserts a new stop at 10% with factor 0. It takes the colour of the first selected row,
        /// or black when nothing is selected. Selecting the first row still inserts after it, so
        /// the start stop stays first. With no selection the index is Rows.Count - 1, which places
        /// the new stop before the last one.
        /// </summary>
        protected void AddColor()
        {
            // The index counts entries in the stored string. LoadColors keeps those entries one to
            // one with the rows, so a row index can be used to insert into the string.
            int index = mColors.Rows.Count - 1;
            Color color = Color.Black;
            if (mColors.SelectedRows.Count > 0)
            {
                var selectedRow = mColors.SelectedRows[0];
                index = selectedRow.Index;
                if (index == 0)
                {
                    ++index;
                }
                color = (Color)selectedRow.Cells["Color"].Tag;
            }

            // This builds an entry such as "10%:<formatted color>:0". The factor is written as a
            // bare number, like the stored factors.
            string newStops = string.Format("{0}:{1}:{2}", "10%", FormatColor(color), 0);

            var storedColors = GetStringFromPropertyBag(new DialogPropertyPath("prop", "ComputedGradientColors"), "");
            var stops = new StringList(storedColors, ';');
            // If the index falls past the end of the stored list, the stop is appended instead, so
            // Insert never gets an index out of range.
            if (index >= stops.Count)
            {
                stops.Add(newStops);
            }
            else
            {
                stops.Insert(index, newStops);
            }

            var str = stops.ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Insert Color");
            // The row count changed, so the grid is rebuilt fully rather than updated in place.
            LoadColors();

        }

        /// <summary>
        /// Removes the selected rows from last to first, so earlier indices stay valid while
        /// removing. The grid is then written back as a single undoable operation and reloaded.
        /// </summary>
        protected void DeleteColor()
        {
            foreach (var row in mColors.SelectedRowsSortedReverse)
            {
                mColors.Rows.Remove(row);
            }
            // The remaining rows are serialised, so the stored string loses the removed stops.
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Remove Color(s)");
            LoadColors();
        }

        /// <summary>
        /// Rebuilds the grid from the stored stop string, discarding every row and recreating one
        /// per ';' entry. Used after any edit that changes the number of stops, so rows and stops
        /// stay one to one.
        /// </summary>
        protected void LoadColors()
        {
            // BeginLoad and EndLoad bracket the rebuild. The rows are cleared first, so no stale
            // stop survives when the count shrinks.
            mColors.BeginLoad();
            mColors.Rows.Clear();

            var storedColors = GetStringFromPropertyBag(new DialogPropertyPath("prop", "ComputedGradientColors"), "");
            var colors = new StringList(storedColors, ';');
            foreach (string color in colors)
            {
                // AddRow adds a blank row, and UpdateRow then fills it from one entry.
                var row = AddRow(mColors);
                UpdateRow(row, color);
            }

            mColors.EndLoad();
        }

        /// <summary>
        /// Serialises the grid back into the "position:color:factor" list joined by ';'. The factor
        /// goes back from percent to fraction, e.g. 40 becomes 0.4. Position is written exactly as
        /// the cell holds it, which keeps any unit text such as "%".
        /// </summary>
        protected StringList ReadColors()
        {
            // Rows are read in grid order, so the first and last rows become the first and last
            // entries.
            StringList colors = new StringList(';');

            foreach (DataGridViewRow row in mColors.Rows)
            {
                var color = (Color)row.Cells["Color"].Tag;
                var pos = (Object)row.Cells["Position"].Value;
                // For example, a cell value of 25 is written as 0.25.
                float factor = ((int)row.Cells["Factor"].Value) / 100f;
                string str = String.Format("{0}:{1}:{2}", pos, FormatColor(color), Value.GetStringValue(factor));
                colors.Add(str);
            }
            return colors;
        }

        /// <summary>
        /// Copies the centre point from the preview into the X and Y fields, commits both, then
        /// refreshes the stop rows and the preview.
        /// </summary>
        public void ReadFromPreview()
        {
            // Each field gets its value through SetControl first and is then committed by name
            // with RunOperation.
            base.SetControl(sync_attribute_GradientCenterX, Preview.GradientFile.SourceCenterX);
            base.SetControl(sync_attribute_GradientCenterY, Preview.GradientFile.SourceCenterY);
            base.RunOperation(sync_attribute_GradientCenterX);
            base.RunOperation(sync_attribute_GradientCenterY);
            // UpdateColors rewrites the rows from the stored string, and then the preview is
            // redrawn.
            UpdateColors();
            UpdatePreview();
        }

        /// <summary>
        /// SetBlue, SetGreen, SetRed and SetAlpha each replace one channel on every selected stop
        /// and keep the other three. Tag holds the Color object and Value holds its text; both are
        /// updated so the grid and ReadColors agree.
        /// </summary>
        protected void SetBlue()
        {
            int blue = mBlue.Value;
            foreach (DataGridViewRow row in mColors.SelectedRows)
            {
                Color rgbColor = (Color)row.Cells["Color"].Tag;
                // FromArgb takes alpha, red, green and blue in that order, and only the blue
                // position takes the slider value. For example, (255,10,20,30) with the slider at
                // 200 gives (255,10,20,200).
                rgbColor = Color.FromArgb(rgbColor.A, rgbColor.R, rgbColor.G, blue);
                row.Cells["Color"].Tag = rgbColor;
                row.Cells["Color"].Value = FormatColor(rgbColor);
            }
            // The whole list is written back as one named operation. UpdateColors then reformats
            // the rows from the stored result.
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Blue Value");
            UpdateColors();
        }

        /// <summary>
        /// Follows the same pattern as SetBlue but replaces the alpha channel, where 0 is fully
        /// transparent and 255 is opaque.
        /// </summary>
        protected void SetAlpha()
        {
            int alpha = mAlpha.Value;
            foreach (DataGridViewRow row in mColors.SelectedRows)
            {
                Color rgbColor = (Color)row.Cells["Color"].Tag;
                rgbColor = Color.FromArgb(alpha, rgbColor.R, rgbColor.G, rgbColor.B);
                row.Cells["Color"].Tag = rgbColor;
                row.Cells["Color"].Value = FormatColor(rgbColor);
            }
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Alpha Value");
            UpdateColors();
        }

        /// <summary>
        /// The slider gives a whole number 0..100. It is copied into the length field, which has a
        /// percentage default unit, and the field handler then applies it to the rows.
        /// </summary>
        protected void SetColorPosition()
        {
            int pos = mColorPosition.Value;
            // For example, a slider value of 37 sets the field to 37 in its percentage unit.
            mColorPositionField.DecimalValue = pos;
            SetColorPositionField();
        }

        /// <summary>
        /// Applies the typed position to the selected stops but never to the first or last one,
        /// which stay fixed as the gradient ends. The slider is set inside the InSetControl guard
        /// so that setting it does not raise another value change.
        /// </summary>
        protected void SetColorPositionField()
        {
            // The Value is read before the slider moves, so the rows get the typed value and not
            // the clamped slider value.
            var colorPositionField = mColorPositionField.Value;
            ++RootDialog.InSetControl;
            // The value is clamped to the slider range, so 150% puts the slider at 100 and -5%
            // puts it at 0.
            mColorPosition.Value = (int)Math.Max(mColorPosition.Minimum, Math.Min(mColorPosition.Maximum, mColorPositionField.DecimalValue));
            --RootDialog.InSetControl;

            foreach (DataGridViewRow row in mColors.SelectedRows)
            {
                // Row 0 and the last row are skipped, so a selection that includes them changes
                // only the middle rows.
                if (row.Index != 0 && row.Index != mColors.Rows.Count - 1)
                {
                    row.Cells["Position"].Value = colorPositionField;
                }
            }
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Color Position(s)");
            UpdateColors();
        }

        /// <summary>
        /// The factor is stored as a percent in the grid; ReadColors divides it by 100 when it
        /// serialises.
        /// </summary>
        protected void SetFactor()
        {
            // The slider gives a value from 0 to 100, which is written unchanged into each
            // selected row.
            int factor = mFactor.Value;
            foreach (DataGridViewRow row in mColors.SelectedRows)
            {
                row.Cells["Factor"].Value = factor;
            }
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Blend Factor(s)");
            UpdateColors();

        }

        /// <summary>
        /// Follows the same pattern as SetBlue, replacing only the green channel.
        /// </summary>
        protected void SetGreen()
        {
            int green = mGreen.Value;
            foreach (DataGridViewRow row in mColors.SelectedRows)
            {
                Color rgbColor = (Color)row.Cells["Color"].Tag;
                rgbColor = Color.FromArgb(rgbColor.A, rgbColor.R, green, rgbColor.B);
                row.Cells["Color"].Tag = rgbColor;
                row.Cells["Color"].Value = FormatColor(rgbColor);
            }
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Green Value");
            UpdateColors();
        }

        /// <summary>
        /// Follows the same pattern as SetBlue, replacing only the red channel.
        /// </summary>
        protected void SetRed()
        {
            int red = mRed.Value;
            foreach (DataGridViewRow row in mColors.SelectedRows)
            {
                Color rgbColor = (Color)row.Cells["Color"].Tag;
                rgbColor = Color.FromArgb(rgbColor.A, red, rgbColor.G, rgbColor.B);
                row.Cells["Color"].Tag = rgbColor;
                row.Cells["Color"].Value = FormatColor(rgbColor);
            }
            string str = ReadColors().ToString();
            RunOperation(new DialogPropertyPath("prop", "ComputedGradientColors"), str, "Change Red Value");
            UpdateColors();
        }

        /// <summary>
        /// Rewrites existing rows in place from the stored stop string without adding or removing
        /// any. It relies on the grid already having at least as many rows as stored stops; a
        /// longer stored list would index past the last row.
        /// </summary>
        protected void UpdateColors()
        {
            // BeginLoad and EndLoad bracket the rewrite, as in LoadColors.
            mColors.BeginLoad();
            var storedColors = GetStringFromPropertyBag(new DialogPropertyPath("prop", "ComputedGradientColors"), "");
            var colors = new StringList(storedColors, ';');
            int index = 0;
            foreach (string color in colors)
            {
                // The index advances one row per stored entry, so entry n rewrites row n.
                var row = mColors.Rows[index++];
                UpdateRow(row, color);
            }

            mColors.EndLoad();
        }

        /// <summary>
        /// Asks the bottom page to refresh its controls, with this page as the source. When there
        /// is no bottom page, nothing is redrawn.
        /// </summary>
        protected void UpdatePreview()
        {
            if (PropertiesDialog.BottomPage != null)
            {
                PropertiesDialog.BottomPage.UpdateUITree(this);
            }
        }

        /// <summary>
        /// Parses one stop of the form "position:color:factor". Missing parts fall back to "0",
        /// Black and "0". The stored factor is a fraction that the grid shows as a whole percent,
        /// e.g. "0.25" becomes 25; the cast truncates, so 0.255 becomes 25.
        /// </summary>
        protected void UpdateRow(DataGridViewRow row, String csrc)
        {
            // For example, "50%:Black:0.5" gives position "50%", colour "Black" and a factor of 50
            // in the grid.
            var colorParts = new StringList(csrc, ':');
            string position = colorParts.TryGetAt(0, "0");
            string str = colorParts.TryGetAt(1, "Black");
            string factor = colorParts.TryGetAt(2, "0");

            // Black is passed as the fallback for colour text that does not parse.
            var color = ParseColor(str, Color.Black);
            float factorValue = Value.GetFloatValue(factor, 0);

            // The text and the parsed Color are kept side by side, so ReadColors can format the
            // colour again from the Color.
            row.Cells["Color"].Value = str;
            row.Cells["Color"].Tag = color;
            row.Cells["Position"].Value = position;
            row.Cells["Factor"].Value = (int)(factorValue * 100f);
        }
        /// <summary>
        /// Releases the component container if one exists, then lets the base class release the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The position field is created with EM as its default unit, which
        /// OnDialogInit replaces with percentage. The slider ranges set here bound the values the
        /// setters write: 0..255 for the colour channels, 0..100 for position and factor, and
        /// 0..359 for the angle slider.
        /// </summary>
        private void InitializeComponent()
        {
            System.Drawing.StringFormat stringFormat2 = new System.Drawing.StringFormat();
            this.mTopSplitPane = new System.Windows.Forms.GroupBox();
            this.mColorPositionField = new TELTATRO.ControlsKit.CssLengthControl();
            this.mFactor = new System.Windows.Forms.TrackBar();
            this.label16 = new System.Windows.Forms.Label();
            this.mAlpha = new System.Windows.Forms.TrackBar();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.mBlue = new System.Windows.Forms.TrackBar();
            this.mGreen = new System.Windows.Forms.TrackBar();
            this.label13 = new System.Windows.Forms.Label();
            this.mRed = new System.Windows.Forms.TrackBar();
            this.label12 = new System.Windows.Forms.Label();
            this.mColorPosition = new System.Windows.Forms.TrackBar();
            this.label11 = new System.Windows.Forms.Label();
            this.mDeleteColor = new System.Windows.Forms.Button();
            this.mAddColor = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.mColors = new TELTATRO.AppKit.CustomDataGridView();
            this.mAngleSlider = new System.Windows.Forms.TrackBar();
            this.sync_attribute_GradientCenterY = new TELTATRO.ControlsKit.CssLengthControl();
            this.sync_attribute_GradientCenterX = new TELTATRO.ControlsKit.CssLengthControl();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.sync_attribute_GradientBlend = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.sync_attribute_GradientAngleIsScalable = new System.Windows.Forms.CheckBox();
            this.sync_attribute_GradientAngle = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.sync_attribute_BackgroundColorAlt = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.sync_attribute_BackgroundColor = new TELTATRO.ControlsKit.ColorToolStripDropDownButtonToolStrip();
            this.sync_attribute_BackgroundType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.mTopSplitPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mFactor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mAlpha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColorPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mAngleSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientAngle)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // mTopSplitPane
            // 
            this.mTopSplitPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTopSplitPane.Controls.Add(this.mColorPositionField);
            this.mTopSplitPane.Controls.Add(this.mFactor);
            this.mTopSplitPane.Controls.Add(this.label16);
            this.mTopSplitPane.Controls.Add(this.mAlpha);
            this.mTopSplitPane.Controls.Add(this.label15);
            this.mTopSplitPane.Controls.Add(this.label14);
            this.mTopSplitPane.Controls.Add(this.mBlue);
            this.mTopSplitPane.Controls.Add(this.mGreen);
            this.mTopSplitPane.Controls.Add(this.label13);
            this.mTopSplitPane.Controls.Add(this.mRed);
            this.mTopSplitPane.Controls.Add(this.label12);
            this.mTopSplitPane.Controls.Add(this.mColorPosition);
            this.mTopSplitPane.Controls.Add(this.label11);
            this.mTopSplitPane.Controls.Add(this.mDeleteColor);
            this.mTopSplitPane.Controls.Add(this.mAddColor);
            this.mTopSplitPane.Controls.Add(this.label10);
            this.mTopSplitPane.Controls.Add(this.mColors);
            this.mTopSplitPane.Location = new System.Drawing.Point(305, 12);
            this.mTopSplitPane.Name = "mTopSplitPane";
            this.mTopSplitPane.Size = new System.Drawing.Size(345, 409);
            this.mTopSplitPane.TabIndex = 14;
            this.mTopSplitPane.TabStop = false;
            this.mTopSplitPane.Text = "Blend Data";
            // 
            // mColorPositionField
            // 
            this.mColorPositionField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mColorPositionField.BorderColor = System.Drawing.Color.LightGray;
            this.mColorPositionField.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.mColorPositionField.DefaultUnit = TELTATRO.CoreKit.Unit.EM;
            this.mColorPositionField.DefaultValue = "0";
            this.mColorPositionField.IncludeAsIs = false;
            this.mColorPositionField.IncludeAuto = false;
            this.mColorPositionField.IncludeDefault = false;
            this.mColorPositionField.IncludeInherit = false;
            this.mColorPositionField.IncludeNormal = false;
            this.mColorPositionField.IncludeNumber = false;
            this.mColorPositionField.IncludePercentage = true;
            this.mColorPositionField.Location = new System.Drawing.Point(151, 184);
            this.mColorPositionField.MinimumSize = new System.Drawing.Size(90, 44);
            this.mColorPositionField.Name = "mColorPositionField";
            this.mColorPositionField.Size = new System.Drawing.Size(90, 44);
            this.mColorPositionField.TabIndex = 49;
            this.mColorPositionField.Value = null;
            // 
            // mFactor
            // 
            this.mFactor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mFactor.Location = new System.Drawing.Point(17, 249);
            this.mFactor.Maximum = 100;
            this.mFactor.Name = "mFactor";
            this.mFactor.Size = new System.Drawing.Size(128, 45);
            this.mFactor.TabIndex = 47;
            this.mFactor.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label16
            // 
            this.label16.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(16, 233);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(40, 13);
            this.label16.TabIndex = 46;
            this.label16.Text = "Factor:";
            // 
            // mAlpha
            // 
            this.mAlpha.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mAlpha.Location = new System.Drawing.Point(232, 298);
            this.mAlpha.Maximum = 255;
            this.mAlpha.Name = "mAlpha";
            this.mAlpha.Size = new System.Drawing.Size(96, 45);
            this.mAlpha.TabIndex = 45;
            this.mAlpha.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label15
            // 
            this.label15.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(189, 299);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(37, 13);
            this.label15.TabIndex = 44;
            this.label15.Text = "Alpha:";
            // 
            // label14
            // 
            this.label14.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(16, 362);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(31, 13);
            this.label14.TabIndex = 43;
            this.label14.Text = "Blue:";
            // 
            // mBlue
            // 
            this.mBlue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mBlue.Location = new System.Drawing.Point(68, 362);
            this.mBlue.Maximum = 255;
            this.mBlue.Name = "mBlue";
            this.mBlue.Size = new System.Drawing.Size(96, 45);
            this.mBlue.TabIndex = 42;
            this.mBlue.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // mGreen
            // 
            this.mGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mGreen.Location = new System.Drawing.Point(68, 330);
            this.mGreen.Maximum = 255;
            this.mGreen.Name = "mGreen";
            this.mGreen.Size = new System.Drawing.Size(96, 45);
            this.mGreen.TabIndex = 41;
            this.mGreen.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label13
            // 
            this.label13.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(14, 330);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(39, 13);
            this.label13.TabIndex = 40;
            this.label13.Text = "Green:";
            // 
            // mRed
            // 
            this.mRed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mRed.Location = new System.Drawing.Point(68, 298);
            this.mRed.Maximum = 255;
            this.mRed.Name = "mRed";
            this.mRed.Size = new System.Drawing.Size(96, 45);
            this.mRed.TabIndex = 39;
            this.mRed.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(16, 299);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(30, 13);
            this.label12.TabIndex = 38;
            this.label12.Text = "Red:";
            // 
            // mColorPosition
            // 
            this.mColorPosition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mColorPosition.Location = new System.Drawing.Point(17, 198);
            this.mColorPosition.Maximum = 100;
            this.mColorPosition.Name = "mColorPosition";
            this.mColorPosition.Size = new System.Drawing.Size(128, 45);
            this.mColorPosition.TabIndex = 37;
            this.mColorPosition.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label11
            // 
            this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(16, 184);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(47, 13);
            this.label11.TabIndex = 36;
            this.label11.Text = "Position:";
            // 
            // mDeleteColor
            // 
            this.mDeleteColor.Location = new System.Drawing.Point(213, 68);
            this.mDeleteColor.Name = "mDeleteColor";
            this.mDeleteColor.Size = new System.Drawing.Size(86, 23);
            this.mDeleteColor.TabIndex = 35;
            this.mDeleteColor.Text = "Remove";
            this.mDeleteColor.UseVisualStyleBackColor = true;
            // 
            // mAddColor
            // 
            this.mAddColor.Location = new System.Drawing.Point(213, 39);
            this.mAddColor.Name = "mAddColor";
            this.mAddColor.Size = new System.Drawing.Size(88, 23);
            this.mAddColor.TabIndex = 34;
            this.mAddColor.Text = "Add";
            this.mAddColor.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(16, 23);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(36, 13);
            this.label10.TabIndex = 33;
            this.label10.Text = "Colors";
            // 
            // mColors
            // 
            this.mColors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.mColors.AutoCommitCheckBoxes = false;
            this.mColors.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
            this.mColors.AutoSaveSettings = true;
            this.mColors.AutoSelectOnRightClick = true;
            this.mColors.BackgroundColor = System.Drawing.Color.White;
            this.mColors.BorderColor = System.Drawing.Color.DarkGray;
            this.mColors.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.mColors.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mColors.DisplayRowIndeces = false;
            this.mColors.HandleClipboardCommands = true;
            this.mColors.ListValueColumn = null;
            this.mColors.Location = new System.Drawing.Point(19, 39);
            this.mColors.Name = "mColors";
            this.mColors.RemoveRowsOnDelete = false;
            this.mColors.RemoveSelectedRowsOnDelete = false;
            stringFormat2.Alignment = System.Drawing.StringAlignment.Far;
            stringFormat2.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat2.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat2.Trimming = System.Drawing.StringTrimming.Character;
            this.mColors.RowIndexFormat = stringFormat2;
            this.mColors.RowIndexFormatRightMargin = 5;
            this.mColors.SaveColumnOrder = true;
            this.mColors.Size = new System.Drawing.Size(188, 139);
            this.mColors.SupportsFind = false;
            this.mColors.SupportsReplace = false;
            this.mColors.SyncXml = false;
            this.mColors.SyncXmlChild = "Node";
            this.mColors.SyncXmlFromChildValues = false;
            this.mColors.SyncXmlRoot = "Root";
            this.mColors.TabIndex = 32;
            this.mColors.UpdateSelectedCheckBoxesInBulk = false;
            this.mColors.WithinInit = false;
            // 
            // mAngleSlider
            // 
            this.mAngleSlider.Location = new System.Drawing.Point(109, 45);
            this.mAngleSlider.Maximum = 359;
            this.mAngleSlider.Name = "mAngleSlider";
            this.mAngleSlider.Size = new System.Drawing.Size(128, 45);
            this.mAngleSlider.TabIndex = 48;
            this.mAngleSlider.Tag = "autosync:sync_attribute_GradientAngle";
            this.mAngleSlider.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // sync_attribute_GradientCenterY
            // 
            this.sync_attribute_GradientCenterY.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_GradientCenterY.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_GradientCenterY.DefaultUnit = TELTATRO.CoreKit.Unit.EM;
            this.sync_attribute_GradientCenterY.DefaultValue = "0";
            this.sync_attribute_GradientCenterY.IncludeAsIs = true;
            this.sync_attribute_GradientCenterY.IncludeAuto = false;
            this.sync_attribute_GradientCenterY.IncludeDefault = true;
            this.sync_attribute_GradientCenterY.IncludeInherit = false;
            this.sync_attribute_GradientCenterY.IncludeNormal = false;
            this.sync_attribute_GradientCenterY.IncludeNumber = false;
            this.sync_attribute_GradientCenterY.IncludePercentage = false;
            this.sync_attribute_GradientCenterY.Location = new System.Drawing.Point(181, 21);
            this.sync_attribute_GradientCenterY.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_GradientCenterY.Name = "sync_attribute_GradientCenterY";
            this.sync_attribute_GradientCenterY.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_GradientCenterY.TabIndex = 31;
            this.sync_attribute_GradientCenterY.Value = null;
            // 
            // sync_attribute_GradientCenterX
            // 
            this.sync_attribute_GradientCenterX.BorderColor = System.Drawing.Color.LightGray;
            this.sync_attribute_GradientCenterX.DecimalValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.sync_attribute_GradientCenterX.DefaultUnit = TELTATRO.CoreKit.Unit.EM;
            this.sync_attribute_GradientCenterX.DefaultValue = "0";
            this.sync_attribute_GradientCenterX.IncludeAsIs = true;
            this.sync_attribute_GradientCenterX.IncludeAuto = false;
            this.sync_attribute_GradientCenterX.IncludeDefault = true;
            this.sync_attribute_GradientCenterX.IncludeInherit = false;
            this.sync_attribute_GradientCenterX.IncludeNormal = false;
            this.sync_attribute_GradientCenterX.IncludeNumber = false;
            this.sync_attribute_GradientCenterX.IncludePercentage = false;
            this.sync_attribute_GradientCenterX.Location = new System.Drawing.Point(48, 21);
            this.sync_attribute_GradientCenterX.MinimumSize = new System.Drawing.Size(90, 44);
            this.sync_attribute_GradientCenterX.Name = "sync_attribute_GradientCenterX";
            this.sync_attribute_GradientCenterX.Size = new System.Drawing.Size(90, 44);
            this.sync_attribute_GradientCenterX.TabIndex = 30;
            this.sync_attribute_GradientCenterX.Value = null;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(146, 21);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(17, 13);
            this.label9.TabIndex = 29;
            this.label9.Text = "Y:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 21);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(17, 13);
            this.label8.TabIndex = 28;
            this.label8.Text = "X:";
            // 
            // sync_attribute_GradientBlend
            // 
            this.sync_attribute_GradientBlend.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sync_attribute_GradientBlend.FormattingEnabled = true;
            this.sync_attribute_GradientBlend.Location = new System.Drawing.Point(104, 47);
            this.sync_attribute_GradientBlend.Name = "sync_attribute_GradientBlend";
            this.sync_attribute_GradientBlend.Size = new System.Drawing.Size(177, 21);
            this.sync_attribute_GradientBlend.TabIndex = 26;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(14, 51);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(37, 13);
            this.label6.TabIndex = 25;
            this.label6.Text = "Blend:";
            // 
            // sync_attribute_GradientAngleIsScalable
            // 
            this.sync_attribute_GradientAngleIsScalable.AutoSize = true;
            this.sync_attribute_GradientAngleIsScalable.Location = new System.Drawing.Point(36, 45);
            this.sync_attribute_GradientAngleIsScalable.Name = "sync_attribute_GradientAngleIsScalable";
            this.sync_attribute_GradientAngleIsScalable.Size = new System.Drawing.Size(67, 17);
            this.sync_attribute_GradientAngleIsScalable.TabIndex = 24;
            this.sync_attribute_GradientAngleIsScalable.Text = "Scalable";
            this.sync_attribute_GradientAngleIsScalable.UseVisualStyleBackColor = true;
            // 
            // sync_attribute_GradientAngle
            // 
            this.sync_attribute_GradientAngle.Location = new System.Drawing.Point(157, 19);
            this.sync_attribute_GradientAngle.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.sync_attribute_GradientAngle.Name = "sync_attribute_GradientAngle";
            this.sync_attribute_GradientAngle.Size = new System.Drawing.Size(71, 20);
            this.sync_attribute_GradientAngle.TabIndex = 23;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 21);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Angle:";
            // 
            // sync_attribute_BackgroundColorAlt
            // 
            this.sync_attribute_BackgroundColorAlt.AddAsIs = false;
            this.sync_attribute_BackgroundColorAlt.AddDefault = false;
            this.sync_attribute_BackgroundColorAlt.AddTransparent = true;
            this.sync_attribute_BackgroundColorAlt.AllowMerge = false;
            this.sync_attribute_BackgroundColorAlt.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_BackgroundColorAlt.ColorSource = null;
            this.sync_attribute_BackgroundColorAlt.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_BackgroundColorAlt.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_BackgroundColorAlt.Location = new System.Drawing.Point(106, 118);
            this.sync_attribute_BackgroundColorAlt.Name = "sync_attribute_BackgroundColorAlt";
            this.sync_attribute_BackgroundColorAlt.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_BackgroundColorAlt.TabIndex = 21;
            this.sync_attribute_BackgroundColorAlt.Text = "button2";
            this.sync_attribute_BackgroundColorAlt.Value = null;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(17, 118);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "End Color:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 13);
            this.label3.TabIndex = 19;
            this.label3.Text = "Start Color:";
            // 
            // sync_attribute_BackgroundColor
            // 
            this.sync_attribute_BackgroundColor.AddAsIs = false;
            this.sync_attribute_BackgroundColor.AddDefault = false;
            this.sync_attribute_BackgroundColor.AddTransparent = true;
            this.sync_attribute_BackgroundColor.AllowMerge = false;
            this.sync_attribute_BackgroundColor.Color = ((TELTATRO.CssKit.CssColor)(System.Drawing.Color.Empty));
            this.sync_attribute_BackgroundColor.ColorSource = null;
            this.sync_attribute_BackgroundColor.Dock = System.Windows.Forms.DockStyle.None;
            this.sync_attribute_BackgroundColor.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.sync_attribute_BackgroundColor.Location = new System.Drawing.Point(104, 82);
            this.sync_attribute_BackgroundColor.Name = "sync_attribute_BackgroundColor";
            this.sync_attribute_BackgroundColor.Size = new System.Drawing.Size(35, 25);
            this.sync_attribute_BackgroundColor.TabIndex = 18;
            this.sync_attribute_BackgroundColor.Text = "button1";
            this.sync_attribute_BackgroundColor.Value = null;
            // 
            // sync_attribute_BackgroundType
            // 
            this.sync_attribute_BackgroundType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sync_attribute_BackgroundType.FormattingEnabled = true;
            this.sync_attribute_BackgroundType.Location = new System.Drawing.Point(104, 20);
            this.sync_attribute_BackgroundType.Name = "sync_attribute_BackgroundType";
            this.sync_attribute_BackgroundType.Size = new System.Drawing.Size(177, 21);
            this.sync_attribute_BackgroundType.TabIndex = 17;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Gradient Type:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.sync_attribute_GradientAngle);
            this.groupBox1.Controls.Add(this.mAngleSlider);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.sync_attribute_GradientAngleIsScalable);
            this.groupBox1.Location = new System.Drawing.Point(12, 175);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(287, 100);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Linear Options";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox2.Controls.Add(this.sync_attribute_GradientCenterX);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.sync_attribute_GradientCenterY);
            this.groupBox2.Location = new System.Drawing.Point(12, 281);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(287, 140);
            this.groupBox2.TabIndex = 16;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Center Position";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.sync_attribute_BackgroundType);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.sync_attribute_BackgroundColor);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.sync_attribute_BackgroundColorAlt);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.sync_attribute_GradientBlend);
            this.groupBox3.Location = new System.Drawing.Point(12, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(287, 157);
            this.groupBox3.TabIndex = 16;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Basic Options";
            // 
            // GradientBasicDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(662, 429);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.mTopSplitPane);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(628, 381);
            this.Name = "GradientBasicDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Basic";
            this.mTopSplitPane.ResumeLayout(false);
            this.mTopSplitPane.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mFactor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mAlpha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColorPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mAngleSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sync_attribute_GradientAngle)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox mTopSplitPane;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox sync_attribute_BackgroundType;
        private ColorToolStripDropDownButtonToolStrip sync_attribute_BackgroundColorAlt;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private ColorToolStripDropDownButtonToolStrip sync_attribute_BackgroundColor;
        private System.Windows.Forms.CheckBox sync_attribute_GradientAngleIsScalable;
        private System.Windows.Forms.NumericUpDown sync_attribute_GradientAngle;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox sync_attribute_GradientBlend;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private CssLengthControl sync_attribute_GradientCenterX;
        private CssLengthControl sync_attribute_GradientCenterY;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Holds one row per stored stop. Row 0 mirrors the start colour control and the last row
        /// mirrors the end colour control.
        /// </summary>
        private CustomDataGridView mColors;
        private System.Windows.Forms.Button mAddColor;
        private System.Windows.Forms.Button mDeleteColor;
        /// <summary>
        /// Whole-number mirror of mColorPositionField. SetColorPosition copies its value into the
        /// field.
        /// </summary>
        private System.Windows.Forms.TrackBar mColorPosition;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TrackBar mBlue;
        private System.Windows.Forms.TrackBar mGreen;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TrackBar mRed;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TrackBar mAlpha;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TrackBar mFactor;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TrackBar mAngleSlider;
        /// <summary>
        /// Holds the exact position with its unit. The Position cells of the selected rows receive
        /// its Value.
        /// </summary>
        private CssLengthControl mColorPositionField;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;

    }
}
