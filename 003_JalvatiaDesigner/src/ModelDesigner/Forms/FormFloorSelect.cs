/*
 * Shows the floors held in the static LstFloorPlan and adds new ones through the designer. Because
 * the list is static, every instance of this form and any code reading
 * FormFloorSelect.LstFloorPlan see the same floors.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Jalvatia.Animation;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// 층 목록 보기, 층 더하기
    /// </summary>
    public class FormFloorSelect : XtraForm
    {
        public static List<FloorPlan> LstFloorPlan = new List<FloorPlan>();
        private ModelDesigner _designer;
        private ListBox _floorList = new ListBox { Dock = DockStyle.Fill };

        public FormFloorSelect(ModelDesigner designer)
        {
            _designer = designer;
            Text = "Floor";
            var add = new Button { Text = "Add Floor", Dock = DockStyle.Bottom };
            // The next floor takes its number and name from the current count: with 2 floors this
            // calls AddFloor(3, "Floor3"). The list is then redrawn from whatever LstFloorPlan
            // holds at that point.
            add.Click += (s, e) => { _designer.AddFloor(LstFloorPlan.Count + 1, "Floor" + (LstFloorPlan.Count + 1)); RefreshList(); };
            Controls.Add(_floorList);
            Controls.Add(add);
            RefreshList();
        }

        private void RefreshList()
        {
            _floorList.Items.Clear();
            LstFloorPlan.ForEach(x => _floorList.Items.Add($"{x.FloorNum} : {x.FloorName}"));
        }
    }
}
