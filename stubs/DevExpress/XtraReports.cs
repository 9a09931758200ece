// Stands in for DevExpress WinForms: namespace DevExpress.XtraReports.Design (the property grid panel of
// the collection editor form).
using System.Windows.Forms;
using DevExpress.XtraVerticalGrid;

namespace DevExpress.XtraReports.Design
{
    public class PropertyGridUserControl : UserControl
    {
        public PropertyGridUserControl()
        {
            PropertyGridControl.Dock = DockStyle.Fill;
            Controls.Add(PropertyGridControl);
        }

        public PropertyGridControl PropertyGridControl { get; } = new PropertyGridControl();
    }
}
