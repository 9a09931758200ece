/*
 * Edits a bay's NeighborBay names. The candidates are the bays from the designer's four bay
 * dictionaries that have the same vehicle type and a different name, shown checked when they are
 * already neighbours.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// 같은 차량 종류의 다른 베이 중에서 이웃 베이를 고른다.
    /// </summary>
    public class NeighborBaySettingForm : XtraForm
    {
        public NeighborBaySettingForm(BayInformation bay, ModelDesigner designer)
        {
            Text = "Neighbor Bay : " + bay.BayName;
            var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            var bays = designer.BayToMaxAgvCount.Values.Concat(designer.BayToMaxOhtCount.Values)
                .Concat(designer.BayToMaxDualArmAgvCount.Values).Concat(designer.BayToMaxPersonCount.Values)
                .Where(x => x.VehicleType == bay.VehicleType && x.BayName != bay.BayName);
            foreach (var other in bays)
                list.Items.Add(other.BayName, bay.NeighborBay.Contains(other.BayName));
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            ok.Click += (s, e) =>
            {
                // OK replaces the list with the checked names only. Unchecked candidates, and any
                // stored name that is not among the candidates, are dropped.
                bay.NeighborBay.Clear();
                bay.NeighborBay.AddRange(list.CheckedItems.Cast<string>());
            };
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
