/*
 * Lets the user choose at most one child part for a named parent, give it a quantity and, through
 * a nested copy of the same dialog, configure that child's own child, building a ChildPartConfig
 * tree in _result. Radio item 0 is "(None)" and item i+1 stands for _availableChildren[i], a
 * mapping that the load, selection and nested-dialog code all rely on. The selection and quantity
 * handlers keep _result in step with the controls, and each change ends in UpdatePreview, which
 * renders the tree as indented text. After ShowDialog returns OK the caller reads Result, which is
 * null when "(None)" is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer
{
    public class ChildPartConfigForm : XtraForm
    {
        private string _parentPartName;
        private List<string> _availableChildren;
        /// <summary>
        /// The tree being edited; null means no child is selected.
        /// </summary>
        private Jalvatia.Model.Base.ChildPartConfig _result;

        private RadioGroup radioGroupParts;
        private SpinEdit spinQuantity;
        private SimpleButton btnConfigureChild;
        private MemoEdit txtPreview;
        private SimpleButton btnOk;
        private SimpleButton btnCancel;
        private LabelControl lblParentInfo;
        private LabelControl lblQuantity;
        private LabelControl lblPreview;

        public Jalvatia.Model.Base.ChildPartConfig Result => _result;

        public ChildPartConfigForm(string parentPartName, List<string> availableChildren)
        {
            _parentPartName = parentPartName;
            // A null list is treated as empty, so only "(None)" is offered.
            _availableChildren = availableChildren ?? new List<string>();
            InitializeComponent();
            // Must run after InitializeComponent, because it appends the part items after the
            // "(None)" item created there.
            InitializeCustomControls();
        }

        public ChildPartConfigForm(string parentPartName, List<string> availableChildren, Jalvatia.Model.Base.ChildPartConfig existingConfig)
        {
            _parentPartName = parentPartName;
            _availableChildren = availableChildren ?? new List<string>();
            _result = Copy(existingConfig); // the dialog edits a copy: Cancel leaves the caller's configuration as it was
            InitializeComponent();
            InitializeCustomControls();
            LoadExistingConfig(existingConfig);
        }

        private void InitializeComponent()
        {
            this.Text = "Configure Children";
            this.Size = new System.Drawing.Size(500, 450);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // Create controls
            lblParentInfo = new LabelControl();
            radioGroupParts = new RadioGroup();
            lblQuantity = new LabelControl();
            spinQuantity = new SpinEdit();
            btnConfigureChild = new SimpleButton();
            lblPreview = new LabelControl();
            txtPreview = new MemoEdit();
            btnOk = new SimpleButton();
            btnCancel = new SimpleButton();

            ((System.ComponentModel.ISupportInitialize)radioGroupParts.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)spinQuantity.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtPreview.Properties).BeginInit();
            this.SuspendLayout();

            // Parent info
            lblParentInfo.Location = new System.Drawing.Point(20, 20);
            lblParentInfo.Name = "lblParentInfo";
            lblParentInfo.Size = new System.Drawing.Size(400, 13);
            lblParentInfo.TabIndex = 0;
            lblParentInfo.Text = "Configure Children for: " + _parentPartName;
            lblParentInfo.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            lblParentInfo.Appearance.Options.UseFont = true;

            // Radio group for parts
            radioGroupParts.Location = new System.Drawing.Point(20, 50);
            radioGroupParts.Name = "radioGroupParts";
            radioGroupParts.Size = new System.Drawing.Size(440, 120);
            radioGroupParts.TabIndex = 1;
            radioGroupParts.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "(None)"));
            radioGroupParts.SelectedIndex = 0;
            radioGroupParts.SelectedIndexChanged += RadioGroupParts_SelectedIndexChanged;

            // Quantity
            lblQuantity.Location = new System.Drawing.Point(20, 185);
            lblQuantity.Name = "lblQuantity";
            lblQuantity.Size = new System.Drawing.Size(50, 13);
            lblQuantity.TabIndex = 2;
            lblQuantity.Text = "Quantity:";

            spinQuantity.Location = new System.Drawing.Point(90, 182);
            spinQuantity.Name = "spinQuantity";
            spinQuantity.Size = new System.Drawing.Size(100, 20);
            spinQuantity.TabIndex = 3;
            spinQuantity.Properties.MinValue = 1;
            spinQuantity.Properties.MaxValue = 999;
            spinQuantity.Value = 1;
            spinQuantity.Enabled = false;
            spinQuantity.EditValueChanged += SpinQuantity_EditValueChanged;

            // Configure child button
            btnConfigureChild.Location = new System.Drawing.Point(210, 180);
            btnConfigureChild.Name = "btnConfigureChild";
            btnConfigureChild.Size = new System.Drawing.Size(180, 25);
            btnConfigureChild.TabIndex = 4;
            btnConfigureChild.Text = "Configure Child's Children...";
            btnConfigureChild.Enabled = false;
            btnConfigureChild.Click += BtnConfigureChild_Click;

            // Preview
            lblPreview.Location = new System.Drawing.Point(20, 220);
            lblPreview.Name = "lblPreview";
            lblPreview.Size = new System.Drawing.Size(50, 13);
            lblPreview.TabIndex = 5;
            lblPreview.Text = "Preview:";

            txtPreview.Location = new System.Drawing.Point(20, 240);
            txtPreview.Name = "txtPreview";
            txtPreview.Size = new System.Drawing.Size(440, 100);
            txtPreview.TabIndex = 6;
            txtPreview.Properties.ReadOnly = true;

            // OK button
            btnOk.Location = new System.Drawing.Point(280, 360);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(85, 30);
            btnOk.TabIndex = 7;
            btnOk.Text = "OK";
            btnOk.Click += BtnOk_Click;

            // Cancel button
            btnCancel.Location = new System.Drawing.Point(375, 360);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(85, 30);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;

            // Add controls to form
            this.Controls.Add(lblParentInfo);
            this.Controls.Add(radioGroupParts);
            this.Controls.Add(lblQuantity);
            this.Controls.Add(spinQuantity);
            this.Controls.Add(btnConfigureChild);
            this.Controls.Add(lblPreview);
            this.Controls.Add(txtPreview);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);

            ((System.ComponentModel.ISupportInitialize)radioGroupParts.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)spinQuantity.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtPreview.Properties).EndInit();
            this.ResumeLayout(false);
        }

        private void InitializeCustomControls()
        {
            // Populate radio group with available parts
            for (int i = 0; i < _availableChildren.Count; i++)
            {
                radioGroupParts.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem(i, _availableChildren[i]));
            }

            UpdatePreview();
        }

        private void LoadExistingConfig(Jalvatia.Model.Base.ChildPartConfig config)
        {
            if (config == null)
                return;

            // If the saved part is no longer offered, the index is -1 and the controls stay at
            // "(None)" with quantity and button disabled.
            int index = _availableChildren.IndexOf(config.PartName);
            if (index >= 0)
            {
                // Setting SelectedIndex fires the selection handler. Because _result already holds
                // a copy with the same PartName, the handler keeps that copy and its nested
                // children instead of replacing it.
                radioGroupParts.SelectedIndex = index + 1; // +1 for "(None)" option
                // This fires SpinQuantity_EditValueChanged, which writes the same quantity back
                // into _result.
                spinQuantity.Value = config.Quantity;
                spinQuantity.Enabled = true;
                btnConfigureChild.Enabled = true;
            }

            UpdatePreview();
        }

        private static Jalvatia.Model.Base.ChildPartConfig Copy(Jalvatia.Model.Base.ChildPartConfig config)
        {
            if (config == null)
                return null;

            var copy = new Jalvatia.Model.Base.ChildPartConfig(config.PartName, config.Quantity);
            // Recurses through Copy, so each level of the tree gets new objects.
            copy.Children.AddRange(config.Children.Select(Copy));
            return copy;
        }

        private void RadioGroupParts_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool hasSelection = radioGroupParts.SelectedIndex > 0;
            spinQuantity.Enabled = hasSelection;
            btnConfigureChild.Enabled = hasSelection;

            if (!hasSelection)
            {
                _result = null;
            }
            else
            {
                // For example, SelectedIndex 3 maps to _availableChildren[2], the third offered
                // part.
                string selectedPart = _availableChildren[radioGroupParts.SelectedIndex - 1];
                // Picking a different part starts a fresh config with the current spin value and
                // drops any nested children set up for the previous part. Reselecting the same
                // part keeps them.
                if (_result == null || _result.PartName != selectedPart)
                {
                    _result = new Jalvatia.Model.Base.ChildPartConfig(selectedPart, (int)spinQuantity.Value);
                }
            }

            UpdatePreview();
        }

        private void SpinQuantity_EditValueChanged(object sender, EventArgs e)
        {
            if (_result != null)
            {
                // The spin range is 1 to 999, so the cast to int cannot overflow.
                _result.Quantity = (int)spinQuantity.Value;
                UpdatePreview();
            }
        }

        private void BtnConfigureChild_Click(object sender, EventArgs e)
        {
            if (_result == null)
                return;

            // Get allowed children for the selected child part
            var allowedChildren = GetChildrenFromHierarchy(_result.PartName);

            // The nested dialog offers only the parts listed in the hierarchy for the selected
            // part; with none listed, nothing opens.
            if (allowedChildren.Count == 0)
            {
                XtraMessageBox.Show($"No child parts defined for {_result.PartName}.",
                    "Notification", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Open child configuration form for the child part
            Jalvatia.Model.Base.ChildPartConfig existingChildConfig = null;
            if (_result.Children != null && _result.Children.Count > 0)
            {
                // Only the first nested child is edited, and this form keeps at most one child per
                // level.
                existingChildConfig = _result.Children[0];
            }

            using (var childForm = new ChildPartConfigForm(_result.PartName, allowedChildren, existingChildConfig))
            {
                if (childForm.ShowDialog() == DialogResult.OK)
                {
                    // Clear existing children and add the new one, if any
                    _result.Children.Clear();
                    // On OK the children list is replaced by the nested result, or left empty if
                    // "(None)" was chosen there. On Cancel this level is left as it was.
                    if (childForm.Result != null)
                        _result.Children.Add(childForm.Result);

                    UpdatePreview();
                }
            }
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Setting DialogResult before closing is what lets the caller tell OK from Cancel
            // through ShowDialog.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void UpdatePreview()
        {
            txtPreview.Text = GetPreviewText(_result, 0);
        }

        private string GetPreviewText(Jalvatia.Model.Base.ChildPartConfig config, int indent)
        {
            if (config == null)
                return "(None)";

            var sb = new System.Text.StringBuilder();
            // Three spaces per depth level. For example, part "A" with quantity 2 holding "B" with
            // quantity 5 renders as "A (Qty: 2)" and then "   B (Qty: 5)", each on its own line.
            string prefix = new string(' ', indent * 3);
            sb.AppendLine($"{prefix}{config.PartName} (Qty: {config.Quantity})");

            foreach (var child in config.Children)
            {
                sb.Append(GetPreviewText(child, indent + 1));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets child part names from the part hierarchy for a given parent part
        /// </summary>
        private List<string> GetChildrenFromHierarchy(string partName)
        {
            List<string> result = new List<string>();
            
            // Uses the first hierarchy entry whose ParentPartName matches exactly, and ignores
            // later entries for the same parent.
            var hierarchy = ModelManager.Instance.LstPartHierarchies
                .FirstOrDefault(h => h.ParentPartName == partName);
            
            if (hierarchy != null && hierarchy.AllowedChildPartNames != null)
            {
                // Copies the names into a new list, so the caller gets an empty list rather than
                // null when no entry or names exist.
                result.AddRange(hierarchy.AllowedChildPartNames);
            }
            
            return result;
        }
    }
}
