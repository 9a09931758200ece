/*
 * Asks for a vehicle kind and a name, and adds a new VehicleTypeSpec under that name to the
 * dictionary the designer exposes for that kind. The designer is held as dynamic, so its list
 * properties are resolved at run time. A valid entry is added and the dialog closes with OK.
 */
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 차량 타입 추가: 종류와 이름을 받아 디자이너의 종류별 타입 목록 (AGV_TypeList, ...) 에 넣는다.
    /// </summary>
    public class VehicleTypeAddForm : XtraForm
    {
        // designer: ModelDesigner (이 어셈블리보다 위에 있어 dynamic 으로 받는다)
        private readonly dynamic _designer;

        private readonly ComboBox _typeCombo = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox _nameText = new TextBox { Dock = DockStyle.Top };

        public VehicleTypeAddForm(dynamic designer)
        {
            _designer = designer;
            Text = "Add Vehicle Type";

            _typeCombo.Items.AddRange(new object[] { VEHICLETYPE.AGV, VEHICLETYPE.OHT, VEHICLETYPE.DUAL_ARM_AGV, VEHICLETYPE.SHUTTLE, VEHICLETYPE.PERSON, VEHICLETYPE.CRANE });
            // Index 0 is AGV, and DropDownList allows no free text, so some kind is always
            // selected when AddType casts SelectedItem.
            _typeCombo.SelectedIndex = 0;

            SimpleButton ok = new SimpleButton { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) => AddType();

            Controls.Add(_nameText);
            Controls.Add(_typeCombo);
            Controls.Add(ok);
        }

        private void AddType()
        {
            VEHICLETYPE type = (VEHICLETYPE)_typeCombo.SelectedItem;
            string name = _nameText.Text.Trim();
            Dictionary<string, VehicleTypeSpec> typeList = GetTypeList(type);

            // Rejects a name that is empty after Trim, contains a comma, or is already a key in
            // that kind's list. The message is shown and the form stays open because DialogResult
            // is not set.
            if (name == string.Empty || name.Contains(",") || typeList.ContainsKey(name))
            {
                XtraMessageBox.Show("Enter a new vehicle type name.", Text, MessageBoxButtons.OK);
                return;
            }

            typeList.Add(name, new VehicleTypeSpec(type));
            DialogResult = DialogResult.OK;
        }

        private Dictionary<string, VehicleTypeSpec> GetTypeList(VEHICLETYPE type)
        {
            switch (type)
            {
                case VEHICLETYPE.OHT: return _designer.Oht_TypeList;
                case VEHICLETYPE.DUAL_ARM_AGV: return _designer.DualArmAgv_TypeList;
                case VEHICLETYPE.SHUTTLE: return _designer.Shuttle_TypeList;
                case VEHICLETYPE.PERSON: return _designer.Person_TypeList;
                case VEHICLETYPE.CRANE: return _designer.Crane_TypeList;
                // AGV and any value not listed above use AGV_TypeList.
                default: return _designer.AGV_TypeList;
            }
        }
    }
}
