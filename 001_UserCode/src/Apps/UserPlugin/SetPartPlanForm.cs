/*
 * A form whose Part/GenTime grid and Apply button are all built by InitializeComponent.
 */
using System.Windows.Forms;

namespace Jalvatia.Animation.User
{
    public partial class SetPartPlanForm : Form
    {
        public SetPartPlanForm()
        {
            InitializeComponent();
        }
    }
}
