/*
 * Edits the list of rack-area entries held by a stocker. Each entry has a side, an inclusive X/Y
 * cell range, checked parts, a color, cell counts and computed rack dimensions, and the form keeps
 * stocker.RackSize and stocker.RackSizeString in step as entries change. To add an entry, the user
 * picks a range in the combos, which are clamped when committed. GetValue then computes rack
 * height and depth and enables Apply, and Apply validates, checks for overlap, appends the entry
 * and raises ApplyClicked. Entries edited in the grid are checked against a snapshot of the
 * focused row in copyRackSize and either passed on through DeleteClicked and ApplyClicked or
 * reverted. Any change to the range or counts calls getValueCancel, so Apply needs a fresh
 * GetValue, and setStockerRackCount rewrites the total shown in the title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    public partial class RackSizeSettingForm : XtraForm
    {
        /// <summary>
        /// Entry being built from the input panel; Apply adds this same object to stocker.RackSize,
        /// so a new instance replaces it after every successful Apply.
        /// </summary>
        private RackSizeClass rackSize;
        private ColorEdit colorEdit;
        /// <summary>
        /// Upper bounds for typed X and Y values, equal to the widths passed to
        /// InitializeComboBoxes; ComboBox_EditValueChanged clamps to them.
        /// </summary>
        private int maxXItemValue;
        private int maxYItemValue;
        /// <summary>
        /// Stocker whose RackSize list is read and changed directly by Apply, Delete, Edit and grid
        /// edits.
        /// </summary>
        private RefStocker stocker;
        /// <summary>
        /// Set by GetValue and at the end of Apply, cleared by getValueCancel and at the start of
        /// Apply; it changes together with buttonApply.Enabled.
        /// </summary>
        private bool getValue;
        private List<string> Parts;
        private int getValueWidth;
        private int getValueDepth;
        /// <summary>
        /// ApplyClicked follows an added or changed entry; DeleteClicked follows a removal and also
        /// comes first in a grid change, carrying the old values.
        /// </summary>
        public event EventHandler<RackSizeApplyEventArgs> ApplyClicked;
        public event EventHandler<RackSizeDeleteEventArgs> DeleteClicked;

        // Expose the properties
        public RackSizeClass RackSize
        {
            get { return rackSize; }
            set { rackSize = value; }
        }

        /// <summary>
        /// Snapshot of the focused grid row, taken in gridView1_FocusedRowChanged; grid validation
        /// compares against it to find the edited coordinate and copies from it to revert a
        /// rejected edit.
        /// </summary>
        private RackSizeClass copyRackSize = new RackSizeClass();

        /// <summary>
        /// stocker and Parts are assigned before InitializeComponent and InitializeComboBoxes
        /// because InitializeComboBoxes reads both, including stocker rack sizes and counts.
        /// </summary>
        public RackSizeSettingForm(RefStocker stks, List<string> partList, int maxWidth, int maxHeight)
        {
            stocker = stks;
            Parts = partList;
            InitializeComponent();

            // Initialize the RackSize property
            RackSize = new RackSizeClass();

            // Pass the max value to the method that initializes the ComboBox items
            InitializeComboBoxes(maxWidth, maxHeight);

            // Call the InitializeColorEdit method to initialize the ColorEdit control
            InitializeColorEdit();

            // Fills the grid from the stocker's current entries once the combos and the color
            // editor exist.
            UpdateDataGridView();

            // These settings replace the fixed dialog style set in the designer, so the form can
            // be resized, maximized and minimized.
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            groupBoxInput.Dock = DockStyle.Top;
            groupBoxInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        }

        /// <summary>
        /// Combo items run from 1 to the given maximum, so width 5 gives 1..5, and each selection
        /// starts at the first item. The items are ints, so EditValue holds an int until the user
        /// types text.
        /// </summary>
        private void InitializeComboBoxes(int width, int height)
        {
            int[] xItems = Enumerable.Range(1, width).ToArray();
            int[] yItems = Enumerable.Range(1, height).ToArray();
            comboBoxGetSide.Properties.Items.AddRange(new string[] { "Both", "Left", "Right" });
            comboBoxStartX.Properties.Items.AddRange(xItems);
            comboBoxStartY.Properties.Items.AddRange(yItems);
            comboBoxEndX.Properties.Items.AddRange(xItems);
            comboBoxEndY.Properties.Items.AddRange(yItems);

            foreach (string part in Parts)
            {
                checkedComboBoxPart.Properties.Items.Add(part);
            }
            // Cell counts start at 1; they are later used as divisors in GetValue and
            // rackSizeChange.
            spinWidth.Value = 1;
            spinHeight.Value = 1;
            // The rack spin boxes start from the stocker's current rack size; getValueCancel
            // restores the same three values.
            spinRackWidth.Value = (int)stocker.RackSizeWidth;
            spinRackHeight.Value = (int)stocker.RackSizeHeight;
            spinRackDepth.Value = (int)stocker.RackSizeDepth;
            // The side is selected before setStockerRackCount runs at the end, since that method
            // calls ToString on comboBoxGetSide.EditValue.
            comboBoxGetSide.SelectedIndex = 0;
            comboBoxStartX.SelectedIndex = 0;
            comboBoxStartY.SelectedIndex = 0;
            comboBoxEndX.SelectedIndex = 0;
            comboBoxEndY.SelectedIndex = 0;
            maxXItemValue = width;
            maxYItemValue = height;
            getValue = false;
            // Apply stays disabled until GetValue has computed rack dimensions for the current
            // range.
            buttonApply.Enabled = false;

            // Range combos are validated when Enter is pressed or focus leaves, both routed to
            // ComboBox_EditValueChanged, instead of on every keystroke.
            comboBoxStartX.KeyDown += new KeyEventHandler(ComboBox_KeyDown);
            comboBoxEndX.KeyDown += new KeyEventHandler(ComboBox_KeyDown);
            comboBoxStartY.KeyDown += new KeyEventHandler(ComboBox_KeyDown);
            comboBoxEndY.KeyDown += new KeyEventHandler(ComboBox_KeyDown);

            comboBoxStartX.Leave += new EventHandler(ComboBox_Leave);
            comboBoxEndX.Leave += new EventHandler(ComboBox_Leave);
            comboBoxStartY.Leave += new EventHandler(ComboBox_Leave);
            comboBoxEndY.Leave += new EventHandler(ComboBox_Leave);

            // Changing either cell count makes the computed rack height and depth stale, so both
            // reset and disable Apply.
            spinWidth.EditValueChanged += getValueCancel;
            spinHeight.EditValueChanged += getValueCancel;

            // The rack spin boxes only show computed values; GetValue later enables spinRackWidth
            // alone.
            spinRackWidth.Enabled = false;
            spinRackHeight.Enabled = false;
            spinRackDepth.Enabled = false;
            // Grid handlers are attached once here, while UpdateDataGridView may rebind the data
            // many times.
            gridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
            gridView1.CellValueChanged += new CellValueChangedEventHandler(GridView1_CellValueChanged);
            setStockerRackCount();
        }

        /// <summary>
        /// Copies every input into RackSize, then rejects zero sizes and overlaps before adding.
        /// Overlap uses inclusive ranges on both axes: existing X 1..3 against new X 3..5 shares
        /// column 3 and is rejected, while new X 4..5 passes. Sides conflict when equal or when
        /// either is Both, so Left and Right never block each other.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            getValue = false;
            RackSize.Side = comboBoxGetSide.EditValue.ToString();
            RackSize.StartX = Convert.ToInt32(comboBoxStartX.EditValue);
            RackSize.StartY = Convert.ToInt32(comboBoxStartY.EditValue);
            RackSize.EndX = Convert.ToInt32(comboBoxEndX.EditValue);
            RackSize.EndY = Convert.ToInt32(comboBoxEndY.EditValue);
            // The cast works because colorEdit starts at Color.Transparent and offers only color
            // choices.
            RackSize.SetColor = (Color)colorEdit.EditValue;
            var selectedValues = checkedComboBoxPart.Properties.Items.GetCheckedValues();
            // Checked parts become one comma-separated string, such as "A,B"; with nothing checked
            // it is empty.
            string values = string.Join(",", selectedValues.Cast<string>());
            RackSize.Part = values;
            RackSize.Width = Convert.ToInt32(spinWidth.EditValue);
            RackSize.Height = Convert.ToInt32(spinHeight.EditValue);
            RackSize.RackWidth = Convert.ToInt32(spinRackWidth.EditValue);
            RackSize.RackHeight = Convert.ToInt32(spinRackHeight.EditValue);
            RackSize.RackDepth = Convert.ToInt32(spinRackDepth.EditValue);

            // Width and Height are kept at least 1 by getValueCancel, so a zero here usually means
            // a rack dimension left at zero in the stocker or in GetValue.
            if (RackSize.Width == 0 || RackSize.Height == 0 || RackSize.RackWidth == 0 || RackSize.RackHeight == 0 || RackSize.RackDepth == 0)
            {
                XtraMessageBox.Show("Please recheck Size to change.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return; // Exit the method if any zero values are found
            }
            foreach (RackSizeClass sideInfo in stocker.RackSize)
            {
                if (sideInfo.Side == RackSize.Side || RackSize.Side == "Both" || sideInfo.Side == "Both")
                {
                    if (RackSize.StartX <= sideInfo.EndX && RackSize.EndX >= sideInfo.StartX
                && RackSize.StartY <= sideInfo.EndY && RackSize.EndY >= sideInfo.StartY)
                    {
                        XtraMessageBox.Show("RackSize area overlapped.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
            }
            // The RackSize object itself is stored, which is why a new instance is created below
            // before the inputs are reset.
            stocker.RackSize.Add(RackSize);
            stocker.RackSizeString = RackSizeClass.GetValuesAsString(stocker.RackSize);
            // Listeners are notified before the title count and the grid are refreshed.
            ApplyClicked?.Invoke(this, new RackSizeApplyEventArgs(RackSize, stocker));
            setStockerRackCount();
            UpdateDataGridView();

            // BeginUpdate and EndUpdate group the unchecking of all parts into one update.
            checkedComboBoxPart.Properties.Items.BeginUpdate();
            foreach (CheckedListBoxItem item in checkedComboBoxPart.Properties.Items)
            {
                item.CheckState = CheckState.Unchecked;
            }
            checkedComboBoxPart.Properties.Items.EndUpdate();
            // Resets the inputs for the next entry; Apply reassigns every field from the controls,
            // so these defaults matter only to code reading RackSize before then.
            RackSize = new RackSizeClass();
            comboBoxStartX.SelectedIndex = 0;
            comboBoxStartY.SelectedIndex = 0;
            comboBoxEndX.SelectedIndex = 0;
            comboBoxEndY.SelectedIndex = 0;
            RackSize.Width = 1;
            RackSize.Height = 1;
            RackSize.RackWidth = 0;
            RackSize.RackHeight = 0;
            RackSize.RackDepth = 0;
            RackSize.Part = "None";
            colorEdit.EditValue = Color.Transparent;
            // getValue is left set, and buttonApply.Enabled is not touched here, so Apply stays
            // enabled after a successful add.
            getValue = true;
        }

        /// <summary>
        /// Finds the stocker entry whose side and four coordinates match the focused row, removes
        /// the first match, rebuilds the string form and refreshes the grid, then raises
        /// DeleteClicked with the removed instance.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            var focusedRow = gridView1.GetFocusedRow();
            if (focusedRow != null)
            {
                // The grid is bound to RackSizeClass objects, so the dynamic member lookups
                // resolve to that type at run time.
                dynamic removeToValue = focusedRow;
                int startX = removeToValue.StartX;
                int startY = removeToValue.StartY;
                int endX = removeToValue.EndX;
                int endY = removeToValue.EndY;
                string side = removeToValue.Side;
                RackSizeClass stocksize = stocker.RackSize.FirstOrDefault(size =>
                    size.StartX == startX && size.EndX == endX && size.StartY == startY && size.EndY == endY && size.Side == side);

                if (stocksize != null)
                {
                    stocker.RackSize.Remove(stocksize);
                    stocker.RackSizeString = RackSizeClass.GetValuesAsString(stocker.RackSize);
                    UpdateDataGridView();
                    DeleteClicked?.Invoke(this, new RackSizeDeleteEventArgs(stocksize, stocker));
                }
            }
        }

        /// <summary>
        /// Enter commits a typed value in the same way as leaving the combo.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                ComboBox_EditValueChanged(sender, EventArgs.Empty);
            }
        }
        private void ComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox_EditValueChanged(sender, e);
        }

        /// <summary>
        /// Finds the combo by a substring of its Name and clamps its value. Below 1 becomes 1, a
        /// Start above the maximum becomes the maximum, and End is pulled up to at least Start.
        /// Example with maximum X 10: StartX typed as 12 becomes 10, and EndX at 4 becomes Min(12,
        /// 10) = 10. Text that is not a number returns early and skips the recalculation below.
        /// </summary>
        private void ComboBox_EditValueChanged(object sender, EventArgs e)
        {
            var changedItem = sender as ComboBoxEdit;

            if (changedItem != null)
            {
                if (!int.TryParse(changedItem.EditValue.ToString(), out int changedValue))
                {
                    return;
                }
                if (changedValue < 1)
                {
                    changedItem.EditValue = 1;
                }
                else
                {
                    if (changedItem.Name.Contains("StartX"))
                    {
                        if (changedValue > this.maxXItemValue)
                        {
                            changedItem.EditValue = (int)this.maxXItemValue;
                        }
                        // changedValue still holds the typed value, not the clamped one, so
                        // Math.Min keeps EndX within the maximum.
                        if (int.Parse(comboBoxEndX.EditValue.ToString()) <= changedValue)
                            comboBoxEndX.EditValue = Math.Min(changedValue,this.maxXItemValue);
                    }
                    else if (changedItem.Name.Contains("StartY"))
                    {
                        if (changedValue > this.maxYItemValue)
                        {
                            changedItem.EditValue = (int)this.maxYItemValue;
                        }
                        if (int.Parse(comboBoxEndY.EditValue.ToString()) <= changedValue)
                            comboBoxEndY.EditValue = Math.Min(changedValue, this.maxYItemValue);
                    }
                    else if (changedItem.Name.Contains("EndX"))
                    {
                        int startX = int.Parse(comboBoxStartX.EditValue.ToString());
                        // EndX typed as 2 with StartX at 5 is reset to 5; an EndX equal to StartX
                        // passes through unchanged.
                        if (changedValue <= startX)
                        {
                            changedItem.EditValue = Math.Min(startX, this.maxXItemValue);
                        }
                        else if (changedValue > this.maxXItemValue)
                        {
                            changedItem.EditValue = (int)this.maxXItemValue;
                        }
                    }
                    else if (changedItem.Name.Contains("EndY"))
                    {
                        int startY = int.Parse(comboBoxStartY.EditValue.ToString());
                        if (changedValue <= startY)
                        {
                            changedItem.EditValue = Math.Min(startY, this.maxYItemValue);
                        }
                        else if (changedValue > this.maxYItemValue)
                        {
                            changedItem.EditValue = (int)this.maxYItemValue;
                        }
                    }
                }
                // Calculate the width and height of the selected area
                CalculateWidthAndHeight();
            }
            // Invalidates any GetValue result and resets the rack spin boxes, then sets both cell
            // counts to the X and Y spans of the current range.
            getValueCancel(sender, e);
            widthHeightValueChange();
        }

        /// <summary>
        /// StartX 2 and EndX 4 give a width of 3; spinHeight takes the stocker's RackHeight.
        /// Nothing changes when StartX is below 1 or EndX is below StartX.
        /// </summary>
        private void CalculateWidthAndHeight()
        {
            int x1 = Convert.ToInt32(comboBoxStartX.EditValue);
            int x2 = Convert.ToInt32(comboBoxEndX.EditValue);
            if (x1 > 0 && x2 >= x1)
            {
                // Update the width and height values
                spinWidth.Value = x2 - x1 + 1;
                spinHeight.Value = stocker.RackHeight;
            }
        }

        private void ComboBox_RackSizeEditValueChanged(object sender, EventArgs e)
        {
            if (!getValue) return;
        }
        /// <summary>
        /// The color editor is created in code and placed beside the Color label at (540, 62), with
        /// the custom and system color tabs hidden, and kept in the colorEdit field for Apply and
        /// Edit to use.
        /// </summary>
        private void InitializeColorEdit()
        {
            ColorEdit colorEdit = new ColorEdit()
            {
                Location = new System.Drawing.Point(540, 62),
                Size = new System.Drawing.Size(130, 20),
                Properties = { ShowCustomColors = false, ShowSystemColors = false }
            };
            colorEdit.Properties.TextEditStyle = TextEditStyles.Standard;
            colorEdit.EditValue = System.Drawing.Color.Transparent;
            this.colorEdit = colorEdit;
            groupBoxInput.Controls.Add(colorEdit);
        }

        /// <summary>
        /// Rebinds the grid to a new BindingList over a shallow copy of stocker.RackSize. The list
        /// is new but the RackSizeClass objects are the same, so grid edits change stocker entries
        /// directly, which grid validation relies on. Columns are cleared first so they regenerate
        /// from the new data source.
        /// </summary>
        private void UpdateDataGridView()
        {
            gridView1.Columns.Clear(); // clear the columns in the grid view

            List<RackSizeClass> temStkSize = null;
            temStkSize = stocker.RackSize.ToList();
            // Column editors and captions are set up only when rows exist, because the column
            // lookups below need the generated columns.
            if (temStkSize != null && temStkSize.Count > 0)
            {
                gridControl1.DataSource = new BindingList<RackSizeClass>(temStkSize);

                // Adding a specific ComboBox to Side column
                var comboBox = new RepositoryItemComboBox();
                comboBox.Items.AddRange(new object[] { "Both", "Left", "Right" });   // Add options to the ComboBox
                // HideTextEditor restricts Side to the three listed values, the same set the
                // overlap tests compare against.
                comboBox.TextEditStyle = TextEditStyles.HideTextEditor;
                gridControl1.RepositoryItems.Add(comboBox);
                gridView1.Columns["Side"].ColumnEdit = comboBox;
                RepositoryItemComboBox combo = new RepositoryItemComboBox();
                foreach (string name in Parts)
                {
                    combo.Items.Add(name);
                }
                combo.TextEditStyle = TextEditStyles.HideTextEditor;
                gridControl1.RepositoryItems.Add(combo);
                gridView1.Columns["Part"].ColumnEdit = combo;
                RepositoryItemColorEdit coloredit = new RepositoryItemColorEdit();
                gridControl1.RepositoryItems.Add(coloredit);
                gridView1.Columns["SetColor"].ColumnEdit = coloredit;

                // Find the column header of gridview using [DisplayName] attribute of RackSize class and replace it if there is an attribute.
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(typeof(RackSizeClass)))
                {
                    // Column captions come from each property's DisplayNameAttribute where one is
                    // present; other columns keep their property names.
                    DisplayNameAttribute attribute = propertyDescriptor.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
                    if (attribute != null)
                    {
                        DevExpress.XtraGrid.Columns.GridColumn col = this.gridView1.Columns[propertyDescriptor.Name];
                        if (col != null) col.Caption = attribute.DisplayName;
                    }
                }
                // RackHeight and RackDepth are read-only because rackSizeChange recomputes them
                // from the range and cell counts.
                this.gridView1.Columns["RackHeight"].OptionsColumn.AllowEdit = false;
                this.gridView1.Columns["RackDepth"].OptionsColumn.AllowEdit = false;
            }
            gridView1.BestFitColumns();
        }

        /// <summary>
        /// Validates an edited cell and either applies the change or reverts the row. Coordinate
        /// and Side edits go through rackSizeValueChangeCheck, Width and Height only need to be
        /// nonzero, and Part, SetColor and RackWidth are accepted. Any other column leaves the
        /// check false and takes the revert path.
        /// </summary>
        private void GridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            int handle = e.RowHandle;
            RackSizeClass changeRackSize = gridView1.GetRow(handle) as RackSizeClass;
            if (changeRackSize != null)
            {
                bool rackSizeValueCheck = false;
                if (e.Column.FieldName == "StartX") rackSizeValueCheck = rackSizeValueChangeCheck(changeRackSize);
                else if (e.Column.FieldName == "StartY") rackSizeValueCheck = rackSizeValueChangeCheck(changeRackSize);
                else if (e.Column.FieldName == "EndX") rackSizeValueCheck = rackSizeValueChangeCheck(changeRackSize);
                else if (e.Column.FieldName == "EndY") rackSizeValueCheck = rackSizeValueChangeCheck(changeRackSize);
                else if (e.Column.FieldName == "Side") rackSizeValueCheck = rackSizeValueChangeCheck(changeRackSize);
                else if (e.Column.FieldName == "Part") rackSizeValueCheck = true;
                else if (e.Column.FieldName == "SetColor") rackSizeValueCheck = true;
                else if (e.Column.FieldName == "RackWidth") rackSizeValueCheck = true;
                else if (e.Column.FieldName == "Width") rackSizeValueCheck = changeRackSize.Width != 0;
                else if (e.Column.FieldName == "Height") rackSizeValueCheck = changeRackSize.Height != 0;

                if (rackSizeValueCheck)
                {
                    // rackSizeChange sends the DeleteClicked event with copyRackSize's old values,
                    // so the snapshot is refreshed only after that call.
                    rackSizeChange(changeRackSize);
                    copyRackSize.Side = changeRackSize.Side;
                    copyRackSize.StartX = changeRackSize.StartX;
                    copyRackSize.StartY = changeRackSize.StartY;
                    copyRackSize.EndX = changeRackSize.EndX;
                    copyRackSize.EndY = changeRackSize.EndY;
                    copyRackSize.RackWidth = changeRackSize.RackWidth;
                    copyRackSize.Part = changeRackSize.Part;
                    copyRackSize.SetColor = changeRackSize.SetColor;
                    copyRackSize.Width = changeRackSize.Width;
                    copyRackSize.Height = changeRackSize.Height;
                }
                else
                {
                    // The row is the stocker's own object, so restoring these fields also undoes
                    // the change in stocker.RackSize.
                    changeRackSize.Side = copyRackSize.Side;
                    changeRackSize.StartX = copyRackSize.StartX;
                    changeRackSize.StartY = copyRackSize.StartY;
                    changeRackSize.EndX = copyRackSize.EndX;
                    changeRackSize.EndY = copyRackSize.EndY;
                    changeRackSize.Width = copyRackSize.Width;
                    changeRackSize.Height = copyRackSize.Height;
                }

                // Redraws the row so reverted values show in the grid.
                gridView1.RefreshRow(handle);
            }
        }

        /// <summary>
        /// Raises DeleteClicked for the old snapshot, recomputes RackHeight and RackDepth with the
        /// formula GetValue uses, then raises ApplyClicked. Example: stocker depth 600 and height
        /// 400, X 1..3, Y 1..2, Width 2, Height 4 give xCount 3 and yCount 2, depth 1800 / 2 = 900
        /// and height 800 / 4 = 200. Integer division drops any remainder.
        /// </summary>
        private void rackSizeChange(RackSizeClass rackSize)
        {
            // delete part
            RackSizeDeleteEventArgs deleteEventArgs = new RackSizeDeleteEventArgs(copyRackSize, stocker);
            DeleteClicked?.Invoke(this, deleteEventArgs);
            // change part
            int rackDepth = (int)stocker.RackSizeDepth;
            int rackHeight = (int)stocker.RackSizeHeight;
            int xPos = rackSize.StartX;
            int yPos = rackSize.StartY;
            int xEnd = rackSize.EndX;
            int yEnd = rackSize.EndY;
            // Math.Abs gives the same count whether a range runs forward or backward.
            int xCount = Math.Abs(xEnd - xPos) + 1;
            int yCount = Math.Abs(yEnd - yPos) + 1;
            int rsWidth = rackSize.Width;
            int rsHeight = rackSize.Height;
            int newRackDepth = rackDepth * xCount;
            int newRackHeight = rackHeight * yCount;
            int depth = newRackDepth / rsWidth;
            int height = newRackHeight / rsHeight;
            rackSize.RackHeight = height;
            rackSize.RackDepth = depth;
            // The edited entry is already in stocker.RackSize, so the rebuilt string includes the
            // new values.
            stocker.RackSizeString = RackSizeClass.GetValuesAsString(stocker.RackSize);
            ApplyClicked?.Invoke(this, new RackSizeApplyEventArgs(rackSize, stocker));
            setStockerRackCount();
            UpdateDataGridView();
        }

        /// <summary>
        /// Returns false and shows a message on the first rule broken. For the edited row, found by
        /// reference, only the first coordinate that differs from the snapshot is checked, in the
        /// order StartX, StartY, EndX, EndY. For example, with the snapshot StartX 2 and EndX 5, a
        /// new StartX of 6 is rejected. Upper bounds are then checked against stocker.RackWidth and
        /// RackHeight. Every other entry gets the same overlap test Apply uses.
        /// </summary>
        private bool rackSizeValueChangeCheck(RackSizeClass changeRackSize)
        {
            foreach (RackSizeClass existingRackSize in stocker.RackSize)
            {
                if (ReferenceEquals(existingRackSize, changeRackSize))
                {
                    if (existingRackSize.StartX != copyRackSize.StartX)
                    {
                        if (existingRackSize.StartX > existingRackSize.EndX)
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this, "Start area exceeds End area. Reverting to previous value.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return false;
                        }
                    }
                    else if (existingRackSize.StartY != copyRackSize.StartY)
                    {
                        if (existingRackSize.StartY > existingRackSize.EndY)
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this, "Start area exceeds End area. Reverting to previous value.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return false;
                        }
                    }
                    else if (existingRackSize.EndX != copyRackSize.EndX)
                    {
                        if (existingRackSize.EndX < existingRackSize.StartX)
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this, "End area exceeds Start area. Reverting to previous value.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return false;
                        }
                    }
                    else if (existingRackSize.EndY != copyRackSize.EndY)
                    {
                        if (existingRackSize.EndY < existingRackSize.StartY)
                        {
                            DevExpress.XtraEditors.XtraMessageBox.Show(this, "End area exceeds Start area. Reverting to previous value.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return false;
                        }
                    }
                    if (existingRackSize.StartX > stocker.RackWidth || existingRackSize.EndX > stocker.RackWidth
                        || existingRackSize.StartY > stocker.RackHeight || existingRackSize.EndY > stocker.RackHeight)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(this, "Exceeded settable range. Reverting to previous value.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                    // The edited row is skipped in the overlap test, since it would always overlap
                    // itself.
                    continue;
                }
                if (existingRackSize.Side == changeRackSize.Side || changeRackSize.Side == "Both" || existingRackSize.Side == "Both")
                {
                    if (changeRackSize.StartX <= existingRackSize.EndX && changeRackSize.EndX >= existingRackSize.StartX
                        && changeRackSize.StartY <= existingRackSize.EndY && changeRackSize.EndY >= existingRackSize.StartY)
                    {
                        DevExpress.XtraEditors.XtraMessageBox.Show(this, "RackSize area overlapped. Reverting to previous value.", "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Takes a snapshot of the focused row for later validation. With no focused object it
        /// falls back to row 0 and focuses it, and an empty grid leaves the snapshot unchanged.
        /// </summary>
        private void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            dynamic rs = gridView1.FocusedRowObject as RackSizeClass;

            if (rs == null)
            {
                if (gridView1.RowCount == 0)
                {
                    return; // Exit the method as there are no rows to process
                }
                rs = gridView1.GetRow(0) as RackSizeClass;
                if (rs == null)
                {
                    return; // Exit the method if the first row is not a RackSizeClass
                }
                gridView1.BestFitColumns();
                gridView1.FocusedRowHandle = 0; // Set the focus on the first row
            }

            // A fresh instance keeps the snapshot separate from the bound row, so grid edits do
            // not change it.
            copyRackSize = new RackSizeClass();
            copyRackSize.Side = rs.Side;
            copyRackSize.StartX = rs.StartX;
            copyRackSize.StartY = rs.StartY;
            copyRackSize.EndX = rs.EndX;
            copyRackSize.EndY = rs.EndY;
            copyRackSize.RackWidth= rs.RackWidth;
            copyRackSize.Part = rs.Part;
            copyRackSize.SetColor = rs.SetColor;
            copyRackSize.Width = rs.Width;
            copyRackSize.Height = rs.Height;
        }

        private void groupBoxInput_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Cell counts become the spans of the selected range; StartY 3 with EndY 1 gives a height
        /// of 3 because of Math.Abs.
        /// </summary>
        private void widthHeightValueChange()
        {
            int x1 = Convert.ToInt32(comboBoxStartX.EditValue);
            int y1 = Convert.ToInt32(comboBoxStartY.EditValue);
            int x2 = Convert.ToInt32(comboBoxEndX.EditValue);
            int y2 = Convert.ToInt32(comboBoxEndY.EditValue);
            int newWidth = Math.Abs(x2 - x1) + 1;
            int newHeight = Math.Abs(y2 - y1) + 1;
            spinWidth.Value = newWidth;
            spinHeight.Value = newHeight;
        }

        /// <summary>
        /// Splits the stocker's rack depth over the X span and its rack height over the Y span,
        /// divided by the chosen cell counts. Example: depth 600, X 1..2, Width 1 gives 1200;
        /// height 400, Y 1..1, Height 2 gives 200. The results go to the spin boxes, and Apply is
        /// enabled.
        /// </summary>
        private void buttonGetValue_Click(object sender, EventArgs e)
        {
            int rackDepth = (int)stocker.RackSizeDepth;
            int rackHeight = (int)stocker.RackSizeHeight;
            int x1 = Convert.ToInt32(comboBoxStartX.EditValue);
            int y1 = Convert.ToInt32(comboBoxStartY.EditValue);
            int x2 = Convert.ToInt32(comboBoxEndX.EditValue);
            int y2 = Convert.ToInt32(comboBoxEndY.EditValue);
            int xCount = Math.Abs(x2 - x1) + 1;
            int yCount = Math.Abs(y2 - y1) + 1;
            // The cell counts are at least 1 after getValueCancel, so the divisions below do not
            // divide by zero.
            int rsWidth = Convert.ToInt32(spinWidth.EditValue);
            int rsHeight = Convert.ToInt32(spinHeight.EditValue);
            int newRackDepth = rackDepth * xCount;
            int newRackHeight = rackHeight * yCount;
            int depth = newRackDepth / rsWidth;
            int height = newRackHeight / rsHeight;
            spinRackHeight.Value = height;
            spinRackDepth.Value = depth;
            getValueWidth = height;
            getValueDepth = depth;
            spinRackWidth.Enabled = true;
            getValue = true;
            buttonApply.Enabled = true;
        }
        /// <summary>
        /// Keeps both cell counts at least 1, puts the stocker's default rack sizes back, and
        /// disables Apply until GetValue runs again.
        /// </summary>
        private void getValueCancel(object sender, EventArgs e)
        {
            if (spinWidth.Value < 1)
            {
                spinWidth.Value = 1;
            }
            if (spinHeight.Value < 1)
            {
                spinHeight.Value = 1;
            }
            spinRackWidth.Value = (int)stocker.RackSizeWidth;
            spinRackHeight.Value = (int)stocker.RackSizeHeight;
            spinRackDepth.Value = (int)stocker.RackSizeDepth;
            getValue = false;
            buttonApply.Enabled = false;
        }
        /// <summary>
        /// Works out the total rack count shown in the title for the selected side. Each entry
        /// swaps its cell count for Width × Height. A Both entry counts toward both sides, and the
        /// default case covers Right and any other side text. Example: a 10 × 5 stocker has 50
        /// racks; a Left entry covering 2 × 2 cells with Width 1 and Height 2 gives 50 − 4 + 2 = 48
        /// for Left.
        /// </summary>
        private void setStockerRackCount()
        {
            int RackTotalCount = stocker.RackWidth * stocker.RackHeight;
            int EditCount = RackTotalCount;
            int sideRackCount = 0;
            int sideRackSize = 0;
            int NotsideRackCount = 0;
            int NotsideRackSize = 0;
            foreach (var sdRs in stocker.RackSize)
            {
                string value = sdRs.Side;

                switch (value)
                {
                    case "Both":
                        int xPos = sdRs.StartX;
                        int yPos = sdRs.StartY;
                        int xEnd = sdRs.EndX;
                        int yEnd = sdRs.EndY;
                        int xCount = xEnd - xPos + 1;
                        int yCount = yEnd - yPos + 1;
                        sideRackCount = sideRackCount + (xCount * yCount);
                        sideRackSize = sideRackSize + (sdRs.Width * sdRs.Height);
                        NotsideRackCount = NotsideRackCount + (xCount * yCount);
                        NotsideRackSize = NotsideRackSize + (sdRs.Width * sdRs.Height);
                        break;
                    case "Left":
                        int xPos1 = sdRs.StartX;
                        int yPos1 = sdRs.StartY;
                        int xEnd1 = sdRs.EndX;
                        int yEnd1 = sdRs.EndY;
                        int xCount1 = xEnd1 - xPos1 + 1;
                        int yCount1 = yEnd1 - yPos1 + 1;
                        sideRackCount = sideRackCount + (xCount1 * yCount1);
                        sideRackSize = sideRackSize + (sdRs.Width * sdRs.Height);
                        break;
                    default:
                        int xPos2 = sdRs.StartX;
                        int yPos2 = sdRs.StartY;
                        int xEnd2 = sdRs.EndX;
                        int yEnd2 = sdRs.EndY;
                        int xCount2 = xEnd2 - xPos2 + 1;
                        int yCount2 = yEnd2 - yPos2 + 1;
                        NotsideRackCount = NotsideRackCount + (xCount2 * yCount2);
                        NotsideRackSize = NotsideRackSize + (sdRs.Width * sdRs.Height);
                        break;
                }
            }
            string selectSide = comboBoxGetSide.EditValue.ToString();
            int EditCountResult;
            if (selectSide.Contains("Both"))
            {
                // For Both, the two sides' totals are added: twice the base count, minus both cell
                // tallies, plus both replacement sizes.
                EditCountResult = ((RackTotalCount + EditCount) - (sideRackCount  + NotsideRackCount)) + (sideRackSize + NotsideRackSize);
            }
            else if (selectSide.Contains("Left"))
            {
                EditCountResult = RackTotalCount - sideRackCount + sideRackSize;
            }
            else
            {
                EditCountResult = (EditCount  - NotsideRackCount) + NotsideRackSize;
            }
            // The count is added to the title after a run of spaces rather than shown in a
            // separate control.
            this.Text = "Rack Size Setting Form" + "                                                                   " + "TotalRackCount    :    " + (EditCountResult).ToString();
        }

        /// <summary>
        /// Loads the focused row's side, range, checked parts, rack sizes and color into the input
        /// panel. It then removes that entry from the stocker and raises DeleteClicked, so the
        /// entry returns only after GetValue and Apply. Parts are matched by splitting the stored
        /// string on commas.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            var focusedRow = gridView1.FocusedRowObject;

            if (focusedRow != null)
            {
                spinRackWidth.Enabled = false;
                getValue = false;
                buttonApply.Enabled = false;

                dynamic removeToValue = focusedRow;

                int startX = removeToValue.StartX;
                int startY = removeToValue.StartY;
                int endX = removeToValue.EndX;
                int endY = removeToValue.EndY;
                string side = removeToValue.Side;
                string[] splitParts = removeToValue.Part.Split(',');
                for (int i = 0; i < checkedComboBoxPart.Properties.Items.Count; i++)
                {
                    string itemValue = checkedComboBoxPart.Properties.Items[i].ToString();
                    if (splitParts.Contains(itemValue))
                    {
                        checkedComboBoxPart.Properties.Items[i].CheckState = CheckState.Checked;
                    }
                    else
                    {
                        checkedComboBoxPart.Properties.Items[i].CheckState = CheckState.Unchecked;
                    }
                }
                comboBoxGetSide.EditValue = side;
                comboBoxStartX.EditValue = startX;
                comboBoxStartY.EditValue = startY;
                comboBoxEndX.EditValue = endX;
                comboBoxEndY.EditValue = endY;
                spinRackWidth.Value = (int)removeToValue.RackWidth;
                spinRackHeight.Value = (int)removeToValue.RackHeight;
                spinRackDepth.Value = (int)removeToValue.RackDepth;
                colorEdit.EditValue = removeToValue.SetColor;

                RackSizeClass stocksize = stocker.RackSize.FirstOrDefault(size =>
                    size.StartX == startX && size.EndX == endX && size.StartY == startY && size.EndY == endY && size.Side == side);

                if (stocksize != null)
                {
                    stocker.RackSize.Remove(stocksize);
                    stocker.RackSizeString = RackSizeClass.GetValuesAsString(stocker.RackSize);
                    UpdateDataGridView();
                    DeleteClicked?.Invoke(this, new RackSizeDeleteEventArgs(stocksize, stocker));
                }
            }
        }

        /// <summary>
        /// Changing the side recomputes the total shown in the title.
        /// </summary>
        private void comboBoxGetSide_EditValueChanged(object sender, EventArgs e)
        {
            setStockerRackCount();
        }
    }
}
