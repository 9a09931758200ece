/*
 * Shows one grid row per link leaving the given lifter so a matching name can be edited for each.
 * A link's starting name is found by the position of its ID in the lifter's comma-separated link
 * list, then read from the same position in its node-name list. OK copies every row into
 * MachingData and closes the form with DialogResult.OK.
 */
using DevExpress.XtraEditors;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 리프터에서 나가는 링크마다 맞출 이름 (MachingData: 링크 ID → 이름)
    /// </summary>
    public class LifterSettingForm : XtraForm
    {
        public Dictionary<uint, string> MachingData { get; } = new Dictionary<uint, string>();

        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };

        public LifterSettingForm(Dictionary<uint, NodeReference> nodes, RefLifter lifter)
        {
            Text = lifter.Name;
            _grid.Columns.Add("Link", "Link");
            _grid.Columns.Add("ToNode", "To Node");
            _grid.Columns.Add("Maching", "Maching Name");
            _grid.Columns[0].ReadOnly = true;
            _grid.Columns[1].ReadOnly = true;

            List<string> linkNames = lifter.GetLinkName().Split(',').ToList();
            List<string> machNames = lifter.GetNodeName().Split(',').ToList();

            foreach (RefLink link in lifter.ToLinked)
            {
                // For example, with link list "5,7" and names "A,B", link 7 is at index 1 and
                // starts with "B". A link whose ID is not in the list, or whose index is past the
                // end of the names, starts with "0".
                int index = linkNames.IndexOf(link.ID.ToString());
                _grid.Rows.Add(link.ID, link.ToNodeName, index >= 0 && index < machNames.Count ? machNames[index] : "0");
            }

            SimpleButton ok = new SimpleButton { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) =>
            {
                // The dictionary indexer overwrites, so a repeated link ID keeps the last row. An
                // emptied name cell is stored as "0".
                foreach (DataGridViewRow row in _grid.Rows)
                    MachingData[Convert.ToUInt32(row.Cells[0].Value)] = row.Cells[2].Value?.ToString() ?? "0";

                DialogResult = DialogResult.OK;
            };

            Controls.Add(_grid);
            Controls.Add(ok);
        }
    }
}
