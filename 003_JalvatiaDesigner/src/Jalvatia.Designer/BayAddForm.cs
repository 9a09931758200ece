/*
 * Lets the user define a bay by name, choose a vehicle type and key from the parent designer's
 * lists, and set a default count, then stores a BayInformation for it in the parent's dictionary
 * for that vehicle type. The constructor fills the type combo with "Type,Key" strings built from
 * four of the parent's lists. BT_Apply_Click splits the chosen string back into the VEHICLETYPE
 * and the key. The form writes directly into the ModelDesigner passed in, and tells its caller it
 * succeeded by setting DialogResult to OK before closing.
 */
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;
using System;
using System.Windows.Forms;

namespace Jalvatia.Designer.UI
{
    public class BayAddForm : XtraForm
    {
        /// <summary>
        /// The designer that supplies the vehicle type lists and owns the four bay dictionaries
        /// this form adds entries to or replaces entries in.
        /// </summary>
        public ModelDesigner _parent;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        private SimpleButton BT_Apply;
        public TextEdit TB_BayName;
        public ComboBoxEdit CB_AGVType;
        public TextEdit TB_AgvCnt;
        private Label label3;

        public BayAddForm(ModelDesigner parent)
        {
            _parent = parent;
            // This must run first, because every mask and combo step below works on controls it
            // creates.
            InitializeComponent();

            TB_BayName.Properties.Mask.EditMask = "###,##0;";
            TB_BayName.Properties.Mask.ShowPlaceHolders = false;
            TB_BayName.Properties.Mask.UseMaskAsDisplayFormat = true;


            TB_AgvCnt.Properties.Mask.EditMask = "###,##0;";
            TB_AgvCnt.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            TB_AgvCnt.Properties.Mask.ShowPlaceHolders = false;
            TB_AgvCnt.Properties.Mask.UseMaskAsDisplayFormat = true;
            // Replaces the EditValue "0" set in InitializeComponent, so the form opens with a
            // default count of 1.
            TB_AgvCnt.Text = "1";

            // Each entry is the VEHICLETYPE name, a comma, then the list key, so a key "Small" in
            // AGV_TypeList becomes "Agv,Small". BT_Apply_Click splits on the comma to recover both
            // parts. Entries appear grouped in the order Agv, DualArmAgv, Oht, Person.
            foreach (var item in _parent.AGV_TypeList)
            {
                CB_AGVType.Properties.Items.Add(VEHICLETYPE.Agv.ToString() + ',' + item.Key);
            }
            foreach (var item in _parent.DualArmAgv_TypeList)
            {
                CB_AGVType.Properties.Items.Add(VEHICLETYPE.DualArmAgv.ToString() + ',' + item.Key);
            }
            foreach (var item in _parent.Oht_TypeList)
            {
                CB_AGVType.Properties.Items.Add(VEHICLETYPE.Oht.ToString() + ',' + item.Key);
            }
            foreach (var item in _parent.Person_TypeList)
            {
                CB_AGVType.Properties.Items.Add(VEHICLETYPE.Person.ToString() + ',' + item.Key);
            }
        }

        /// <summary>
        /// Validates the three inputs, then routes a new BayInformation into the _parent dictionary
        /// that matches the selected vehicle type, keyed by bay name. Each type has its own
        /// dictionary, so one bay name can be registered once per type. Each path that changes a
        /// dictionary sets DialogResult to OK and closes. Validation failures and a declined
        /// overwrite return with the form still open.
        /// </summary>
        private void BT_Apply_Click(object sender, EventArgs e)
        {
            // CB_AGVType does not accept typed text, so a non-null SelectedItem is one of the
            // entries in its list.
            if (CB_AGVType.SelectedItem == null)
            {
                XtraMessageBox.Show("Please specify Vehicle Type.");
                return;
            }
            if (TB_BayName.Text == string.Empty)
            {
                XtraMessageBox.Show("Please specify Bay Name.");
                return;
            }


            string bayname = TB_BayName.Text;


            // Negative, empty or non-integer text fails to parse and falls through to the format
            // error below. "0" parses and is accepted.
            if (uint.TryParse(TB_AgvCnt.Text, out var defaultCnt))
            {
                // Passed as the second BayInformation argument, which is 0 for every bay created
                // here.
                int x = 0;
                string[] parts = CB_AGVType.SelectedItem.ToString().Split(',');
                // parts[0] came from VEHICLETYPE.ToString(), so it parses back to the same member,
                // and the type pattern binds it to type.
                if (Enum.Parse(typeof(VEHICLETYPE), parts[0]) is VEHICLETYPE type)
                {
                    if (type == VEHICLETYPE.Agv)
                    {
                        // A new name for this type is added, and the user is warned that the
                        // default count may need adjusting.
                        if (!_parent.BayToMaxAgvCount.ContainsKey(bayname))
                        {
                            _parent.BayToMaxAgvCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;


                            XtraMessageBox.Show("Bay added. Default Count may change based on the number of Points (Stations) where the Bay is inserted. Please specify accordingly.");
                            this.Close();
                            return;
                        }
                        else if (XtraMessageBox.Show("Same type already defined. Modify existing Bay info?", "Modify", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            // The user confirmed the overwrite. The old entry is removed first
                            // because Dictionary.Add throws on an existing key. This path closes
                            // without the "Bay added" notice. Choosing No returns and leaves the
                            // form open for edits.
                            _parent.BayToMaxAgvCount.Remove(bayname);
                            _parent.BayToMaxAgvCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            this.Close();
                            return;
                        }
                        else
                            return;
                    }
                    else if (type == VEHICLETYPE.Oht)
                    {
                        // Same add-or-replace flow as the Agv branch, applied to the Oht
                        // dictionary.
                        if (!_parent.BayToMaxOhtCount.ContainsKey(bayname))
                        {
                            _parent.BayToMaxOhtCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            XtraMessageBox.Show("Bay added. Default Count may change based on the number of Points (Stations) where the Bay is inserted. Please specify accordingly.");
                            this.Close();
                            return;
                        }
                        else if (XtraMessageBox.Show("Same type already defined. Modify existing Bay info?", "Modify", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            _parent.BayToMaxOhtCount.Remove(bayname);
                            _parent.BayToMaxOhtCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            this.Close();
                            return;
                        }
                        else
                            return;
                    }
                    else if (type == VEHICLETYPE.DualArmAgv)
                    {
                        // Same add-or-replace flow, applied to the DualArmAgv dictionary.
                        if (!_parent.BayToMaxDualArmAgvCount.ContainsKey(bayname))
                        {
                            _parent.BayToMaxDualArmAgvCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            XtraMessageBox.Show("Bay added. Default Count may change based on the number of Points (Stations) where the Bay is inserted. Please specify accordingly.");
                            this.Close();
                            return;
                        }
                        else if (XtraMessageBox.Show("Same type already defined. Modify existing Bay info?", "Modify", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            _parent.BayToMaxDualArmAgvCount.Remove(bayname);
                            _parent.BayToMaxDualArmAgvCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            this.Close();
                            return;
                        }
                        else
                            return;
                    }
                    else if (type == VEHICLETYPE.Person)
                    {
                        // Same add-or-replace flow, applied to the Person dictionary.
                        if (!_parent.BayToMaxPersonCount.ContainsKey(bayname))
                        {
                            _parent.BayToMaxPersonCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            XtraMessageBox.Show("Bay added. Default Count may change based on the number of Points (Stations) where the Bay is inserted. Please specify accordingly.");
                            this.Close();
                            return;
                        }
                        else if (XtraMessageBox.Show("Same type already defined. Modify existing Bay info?", "Modify", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            _parent.BayToMaxPersonCount.Remove(bayname);
                            _parent.BayToMaxPersonCount.Add(bayname, new Model.Base.BayInformation(bayname, x, CB_AGVType.SelectedItem.ToString().Split(',')[1], defaultCnt, type, defaultCnt));

                            this.DialogResult = DialogResult.OK;
                            this.Close();
                            return;
                        }
                        else
                            return;
                    }
                }
            }
            else
            {
                XtraMessageBox.Show("Data format is incorrect.");
                return;
            }
        }
        private void BayAddForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BT_Apply is docked to the bottom, and its Click event is wired to BT_Apply_Click here.
        /// CB_AGVType uses DisableTextEditor, so it allows only picks from its list.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BayAddForm));
            this.TB_BayName = new DevExpress.XtraEditors.TextEdit();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.BT_Apply = new DevExpress.XtraEditors.SimpleButton();
            this.CB_AGVType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.TB_AgvCnt = new DevExpress.XtraEditors.TextEdit();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.TB_BayName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CB_AGVType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TB_AgvCnt.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // TB_BayName
            // 
            this.TB_BayName.Location = new System.Drawing.Point(12, 41);
            this.TB_BayName.Name = "TB_BayName";
            this.TB_BayName.Size = new System.Drawing.Size(100, 20);
            this.TB_BayName.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(36, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 14);
            this.label1.TabIndex = 2;
            this.label1.Text = "BayName";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(135, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 14);
            this.label2.TabIndex = 3;
            this.label2.Text = "VehicleType";
            // 
            // BT_Apply
            // 
            this.BT_Apply.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BT_Apply.Location = new System.Drawing.Point(0, 86);
            this.BT_Apply.Name = "BT_Apply";
            this.BT_Apply.Size = new System.Drawing.Size(333, 20);
            this.BT_Apply.TabIndex = 4;
            this.BT_Apply.Text = "Apply";
            this.BT_Apply.Click += new System.EventHandler(this.BT_Apply_Click);
            // 
            // CB_AGVType
            // 
            this.CB_AGVType.Location = new System.Drawing.Point(118, 41);
            this.CB_AGVType.Name = "CB_AGVType";
            this.CB_AGVType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.CB_AGVType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.CB_AGVType.Size = new System.Drawing.Size(100, 20);
            this.CB_AGVType.TabIndex = 5;
            // 
            // TB_AgvCnt
            // 
            this.TB_AgvCnt.EditValue = "0";
            this.TB_AgvCnt.Location = new System.Drawing.Point(224, 41);
            this.TB_AgvCnt.Name = "TB_AgvCnt";
            this.TB_AgvCnt.Size = new System.Drawing.Size(100, 20);
            this.TB_AgvCnt.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(235, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 14);
            this.label3.TabIndex = 7;
            this.label3.Text = "Default_Cnt";
            // 
            // BayAddForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(333, 106);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.TB_AgvCnt);
            this.Controls.Add(this.CB_AGVType);
            this.Controls.Add(this.BT_Apply);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TB_BayName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IconOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("BayAddForm.IconOptions.SvgImage")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BayAddForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BayAddForm";
            this.TopMost = false;
            ((System.ComponentModel.ISupportInitialize)(this.TB_BayName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CB_AGVType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TB_AgvCnt.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
