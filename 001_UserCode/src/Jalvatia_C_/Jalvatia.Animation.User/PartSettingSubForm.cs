/*
 * Lets the user edit part type names, one per line. types starts as the list passed in and is
 * replaced with a new list only when OK is clicked.
 */
using DevExpress.XtraEditors;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 파트 타입 목록 편집 (한 줄에 하나)
    /// </summary>
    public class PartSettingSubForm : XtraForm
    {
        public List<string> types;

        private readonly TextBox _typeText = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };

        public PartSettingSubForm(List<string> typeList)
        {
            types = typeList;
            _typeText.Lines = typeList.ToArray();

            SimpleButton ok = new SimpleButton { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) =>
            {
                // Trims each line and drops blank lines and duplicates, so the lines " A", "",
                // "B", "A" give A and B.
                types = _typeText.Lines.Select(x => x.Trim()).Where(x => x != string.Empty).Distinct().ToList();
                DialogResult = DialogResult.OK;
            };

            Controls.Add(_typeText);
            Controls.Add(ok);
        }
    }
}
