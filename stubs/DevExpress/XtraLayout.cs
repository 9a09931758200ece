// Stands in for DevExpress WinForms: namespace DevExpress.XtraLayout (layout control: a panel holding its controls).
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : Panel, System.ComponentModel.ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraLayout.Controls { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraLayout.Helpers { internal static class NamespaceAnchor { } }
