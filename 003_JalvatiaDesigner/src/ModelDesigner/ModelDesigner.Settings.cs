/*
 * Builds the Setting menu and opens the dialogs it offers, passing them the current selection or
 * the designer. One FormFloorSelect is made when the menu is built and reused, both by the Floor
 * item and by MoveToFloor's FloorChangeForm. The other windows are created anew on each click.
 * OpenNodeSetting picks its window from the type of the first selected node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Animation.User;
using Jalvatia.Designer.UI;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 편집기에서 여는 설정 창들 (고른 노드를 넘긴다)
    /// </summary>
    public partial class ModelDesigner
    {
        public StopResetSettingForm ZCUStopResetSetting;
        public List<string> BatchTypeList = new List<string>();
        public List<string> DeviceTypeList = new List<string>();
        private FormFloorSelect _formFloorSelect;

        partial void AddSettingMenu(MenuStrip menu)
        {
            _formFloorSelect = new FormFloorSelect(this);
            var setting = new ToolStripMenuItem("Setting");
            // Floor opens modally; Bay, Schedule and Smart Link open modeless, with the designer
            // as owner.
            setting.DropDownItems.Add("Floor", null, (s, e) => _formFloorSelect.ShowDialog(this));
            setting.DropDownItems.Add("Move To Floor", null, (s, e) => MoveToFloor());
            setting.DropDownItems.Add("Bay", null, (s, e) => new BaySettingForm(SelectedNodeReferences, this).Show(this));
            setting.DropDownItems.Add("Schedule", null, (s, e) => new ScheduleSettingForm(this).Show(this));
            setting.DropDownItems.Add("Smart Link", null, (s, e) => new SmartLinkForm(this).Show(this));
            setting.DropDownItems.Add("Batch Type", null, (s, e) => AddTypeName(new AddBatchTypeForm(BatchTypeList), BatchTypeList, f => ((AddBatchTypeForm)f).BatchTypeName));
            setting.DropDownItems.Add("Device Type", null, (s, e) => AddTypeName(new AddDeviceTypeForm(DeviceTypeList), DeviceTypeList, f => ((AddDeviceTypeForm)f).ModelTypeName));
            setting.DropDownItems.Add("Node Setting", null, (s, e) => OpenNodeSetting());
            menu.Items.Add(setting);
        }

        /// <summary>
        /// The entered name is appended only on OK, and duplicates are not checked here.
        /// </summary>
        private void AddTypeName(System.Windows.Forms.Form form, List<string> list, System.Func<System.Windows.Forms.Form, string> name)
        {
            if (form.ShowDialog(this) == DialogResult.OK)
                list.Add(name(form));
        }

        /// <summary>
        /// 고른 노드들을 다른 층으로 옮긴다 (functionList.MoveToFloor).
        /// </summary>
        private void MoveToFloor()
        {
            var form = new FloorChangeForm(this, _formFloorSelect);
            // A ChangeFloorIndex below 0 means no floor was chosen; otherwise it indexes
            // LstFloorPlan.
            if (form.ShowDialog(this) != DialogResult.OK || form.ChangeFloorIndex < 0)
                return;
            var floor = FormFloorSelect.LstFloorPlan[form.ChangeFloorIndex];
            // Each selected node plus its coupled models.
            var nodes = SelectedNodeReferences.SelectMany(x => x.CoupledModels.Prepend(x)).ToList();
            // The OfType result is copied first because the loop appends to nodes. Both endpoint
            // ids must be in NodeReferenceByID, or the lookup throws.
            foreach (var line in nodes.OfType<RefLine>().ToList()) // 선은 그 두 점, 스테이션들과 함께 옮긴다
                nodes.AddRange(line.StationList.Concat<Jalvatia.Animation.NodeReference>(new[] { NodeReferenceByID[line.FromPointID], NodeReferenceByID[line.ToPointID] }));
            // Distinct keeps a node reached twice, such as a point shared by two lines, from being
            // handled twice. The layer takes the floor's FloorNum, not its list index.
            foreach (var node in nodes.Distinct())
                node.Node_Layer = (uint)floor.FloorNum;
        }

        /// <summary>
        /// 고른 노드의 설정 창
        /// </summary>
        private void OpenNodeSetting()
        {
            // Only the first selected node decides which form opens; null or an unmatched type
            // opens nothing.
            var node = SelectedNodeReferences.FirstOrDefault();
            // Part names come from step keys only, so a part with plans but no steps is not
            // offered.
            var parts = _dicPartStep.Keys.ToList();
            // Order matters here. The guarded stocker case must come before the plain one. It
            // applies whenever more than one node of any kind is selected, and it passes only the
            // stockers among them.
            System.Windows.Forms.Form form = node switch
            {
                RefDiverter diverter => new DiverterLinkSettingForm(diverter, this),
                RefZCU zcu => ZCUStopResetSetting = new StopResetSettingForm(zcu, this),
                RefPortEquipment eqp => new PortSettingForm(eqp, this),
                RefStocker stocker when SelectedNodeReferences.Count > 1 => ZoneForm(SelectedNodeReferences.OfType<RefStocker>().ToList(), parts),
                RefStocker stocker => RackSizeForm(stocker, parts),
                RefDisAssembler unpacker => new PackingSettingForm(unpacker),
                RefAssyEQP => new AddListForm(SelectedNodeReferences.OfType<RefAssyEQP>().ToList(), true),
                RefTeleportStation teleport => new TpSettingForm(NodeReferenceByID, teleport),
                _ => null
            };
            form?.Show(this);
        }

        private System.Windows.Forms.Form RackSizeForm(RefStocker stocker, List<string> parts)
        {
            var form = new RackSizeSettingForm(stocker, parts, stocker.RackWidth, stocker.RackHeight);
            // A rack size is added only when not already present; delete removes one matching
            // entry.
            form.ApplyClicked += (s, e) => { if (!e.Stocker.RackSize.Contains(e.RackSize)) e.Stocker.RackSize.Add(e.RackSize); };
            form.DeleteClicked += (s, e) => e.Stocker.RackSize.Remove(e.RackSize);
            return form;
        }

        private System.Windows.Forms.Form ZoneForm(List<RefStocker> stockers, List<string> parts)
        {
            // The first stocker's rack width and height seed the form. Each zone change goes to
            // every stocker in the list, and a zone is added only where it is missing.
            var form = new ZoneSettingForm(stockers, parts, stockers[0].RackWidth, stockers[0].RackHeight);
            form.ApplyClicked += (s, e) => stockers.ForEach(x => { if (!x.Zone.Contains(e.Zone)) x.Zone.Add(e.Zone); });
            form.DeleteClicked += (s, e) => stockers.ForEach(x => x.Zone.Remove(e.Zone));
            return form;
        }
    }
}
