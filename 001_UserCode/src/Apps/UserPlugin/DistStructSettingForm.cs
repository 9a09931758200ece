/*
 * Dialog for editing a distribution. A property grid fills the form and callers load it through
 * DistStructGrid. An OK button is docked at the bottom, plus a Cancel button when canCancel is
 * true. Each button only sets DialogResult, which closes the form when it is shown modally.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 분포 (DistStruct) 편집
    /// </summary>
    public class DistStructSettingForm : XtraForm
    {
        public PropertyGridControl DistStructGrid { get; } = new PropertyGridControl { Dock = DockStyle.Fill };

        public DistStructSettingForm(bool canCancel)
        {
            Text = "Distribution";

            SimpleButton ok = new SimpleButton { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (sender, e) => DialogResult = DialogResult.OK;

            Controls.Add(DistStructGrid);
            Controls.Add(ok);

            if (canCancel)
            {
                SimpleButton cancel = new SimpleButton { Text = "Cancel", Dock = DockStyle.Bottom };
                cancel.Click += (sender, e) => DialogResult = DialogResult.Cancel;
                Controls.Add(cancel);
            }
        }
    }
}
