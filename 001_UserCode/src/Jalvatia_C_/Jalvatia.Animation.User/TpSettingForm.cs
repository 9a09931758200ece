/*
 * Lets the user map each part name to a teleport station node ID, kept in tpByPart. SetData loads
 * comma-separated names and IDs into the map and the part list, and the constructor lists every
 * other RefTeleportStation found in the node dictionary. The part-list button replaces the set of
 * part names through a sub-form, and Apply stores the selected station's ID for the selected part.
 * On closing, the map is written back into TypeName and NodeName as parallel comma-separated
 * strings. An ID of 0 marks a part with no station chosen.
 */
using DevExpress.XtraEditors;
using Jalvatia.Animation.User.SubView;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Animation.User
{
    public partial class TpSettingForm : XtraForm
    {
        public RefTeleportStation Ref;
        public string TypeName = string.Empty;
        public string NodeName = string.Empty;
        /// <summary>
        /// Keys are the part names shown in PartList_LB, and values are node IDs used as keys into
        /// _model.
        /// </summary>
        public Dictionary<string, uint> tpByPart = new Dictionary<string, uint>();

        private Dictionary<uint, NodeReference> _model;

        public TpSettingForm(Dictionary<uint, NodeReference> nodes, RefTeleportStation _this)
        {
            InitializeComponent();

            _model = nodes;
            Ref = _this;
            InitializeListBox();
            ValueText.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            ValueText.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

        }

        private void PartListSetting_Click(object sender, EventArgs e)
        {
            List<string> _textList = new List<string>();
            _textList.AddRange(tpByPart.Keys.ToList());

            PartSettingSubForm subForm = new PartSettingSubForm(_textList);
            subForm.ShowDialog();

            if (PartList_LB.Items.Count > 0)
            {
                PartList_LB.Refresh();
                PartList_LB.Items.Clear();
            }

            // Parts dropped in the sub-form lose their mapping. The keys are copied into a list
            // first, so removing entries during the loop does not modify the collection being
            // enumerated.
            foreach (string k in tpByPart.Keys.ToList().Except(subForm.types).ToList())
            {
                tpByPart.Remove(k);
            }

            // Parts that are kept retain their stored ID, new parts start at 0, and the list box
            // is refilled in the sub-form's order.
            foreach (string value in subForm.types)
            {
                if (!tpByPart.ContainsKey(value))
                {
                    tpByPart.Add(value, 0);
                }

                PartList_LB.Items.Add(value.ToString());
            }
        }
        private void InitializeListBox()
        {
            // Stations are listed by name. Apply later turns a name back into an ID using the
            // first node in _model with that name.
            foreach (var n in _model.Values.ToList().FindAll(x => x is RefTeleportStation).ToArray())
            {
                if (!(Ref == n))
                {
                    TPList_LB.Items.Add(n.Name);
                }
            }
        }

        private void Apply_PB_Click(object sender, EventArgs e)
        {
            if (PartList_LB.SelectedItem == null || TPList_LB.SelectedItem == null)
                return;

            if (tpByPart.ContainsKey(PartList_LB.SelectedItem.ToString()))
            {
                uint value = _model.Values.ToList().Find(x => x.Name == TPList_LB.SelectedItem.ToString()).ID;
                tpByPart[PartList_LB.SelectedItem.ToString()] = value;
            }
            else
            {
                uint value = _model.Values.ToList().Find(x => x.Name == TPList_LB.SelectedItem.ToString()).ID;
                tpByPart.Add(PartList_LB.SelectedItem.ToString(), value);
            }

            // Reading the ID back through _model shows the chosen station's name as confirmation.
            ValueText.Text = _model[tpByPart[PartList_LB.SelectedItem.ToString()]].Name;

            XtraMessageBox.Show("Success");
        }

        private void TpSettingForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            TypeName = string.Empty;
            NodeName = string.Empty;

            // Entries are joined in the map's enumeration order, with no comma after the last one.
            // For example, {"A":3,"B":7} gives TypeName "A,B" and NodeName "3,7", and an empty map
            // leaves both strings empty.
            for (int i = 0; i < tpByPart.Count; i++)
            {
                var item = tpByPart.ElementAt(i);
                if (tpByPart.Count - 1 == i)
                {
                    TypeName += item.Key;
                    NodeName += item.Value;
                }
                else
                {
                    TypeName += item.Key + ",";
                    NodeName += item.Value + ",";
                }
            }
        }

        /// <summary>
        /// Expects the format written on closing, where the i-th name pairs with the i-th ID.
        /// uint.Parse throws on an ID that is not a number, and a repeated name makes Add throw.
        /// </summary>
        public void SetData(string linkName, string nodeName)
        {
            tpByPart.Clear();

            if (string.IsNullOrEmpty(linkName) && string.IsNullOrEmpty(nodeName))
                return;

            string[] linkNameArr = linkName.Split(',');
            string[] nodeNameArr = nodeName.Split(',');

            for (int i = 0; i < linkNameArr.Length; i++)
            {
                tpByPart.Add(linkNameArr[i].ToString(), uint.Parse(nodeNameArr[i]));
            }


            foreach (string k in tpByPart.Keys)
            {
                PartList_LB.Items.Add(k.ToString());
            }
        }

        /// <summary>
        /// Shows the selected part's stored station in the station list and label, or clears both
        /// when its ID is 0.
        /// </summary>
        private void PartList_LB_SelectedValueChanged(object sender, EventArgs e)
        {
            if (PartList_LB.Items.Count == 0)
                return;

            if (TPList_LB.Items.Count == 0)
                return;

            if (tpByPart[PartList_LB.SelectedItem.ToString()] != 0)
            {
                TPList_LB.SelectedItem = _model[tpByPart[PartList_LB.SelectedItem.ToString()]].Name;
                ValueText.Text = _model[tpByPart[PartList_LB.SelectedItem.ToString()]].Name;
            }
            else
            {
                TPList_LB.SelectedItem = null;
                ValueText.Text = string.Empty;
            }
        }
    }
}
