/*
 * A small window over the designer's step name list. It reads _designer._dicStep for display and
 * routes both Add and Delete through the parent ScheduleSettingForm. After each call it redraws
 * from the designer's list, so it shows the result of what the parent did.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// 공정(Step) 이름 더하기, 지우기
    /// </summary>
    public class StepSettingForm : XtraForm
    {
        private ModelDesigner _designer;
        private ScheduleSettingForm _parentForm;
        private ListBox _stepList = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private TextBox _stepName = new TextBox { Dock = DockStyle.Top };

        public StepSettingForm(ModelDesigner designer, ScheduleSettingForm parentForm)
        {
            _designer = designer;
            _parentForm = parentForm;
            Text = "Step";
            var add = new Button { Text = "Add", Dock = DockStyle.Bottom };
            var delete = new Button { Text = "Delete", Dock = DockStyle.Bottom };
            add.Click += (s, e) =>
            {
                string name = _stepName.Text.Trim();
                // The name is trimmed. Empty names and exact, case-sensitive duplicates of an
                // existing step are ignored.
                if (name.Length == 0 || _designer._dicStep.Contains(name))
                    return;
                _parentForm.AddStepName(name);
                // Add calls SetLstStep with an empty list, while Delete passes it the selected
                // names. MultiExtended selection lets several steps go in one Delete.
                _parentForm.SetLstStep(new List<string>());
                RefreshList();
            };
            delete.Click += (s, e) =>
            {
                _parentForm.SetLstStep(_stepList.SelectedItems.Cast<string>().ToList());
                RefreshList();
            };
            Controls.Add(_stepList);
            Controls.Add(_stepName);
            Controls.Add(add);
            Controls.Add(delete);
            RefreshList();
        }

        private void RefreshList()
        {
            _stepList.Items.Clear();
            _designer._dicStep.ForEach(x => _stepList.Items.Add(x));
        }
    }
}
