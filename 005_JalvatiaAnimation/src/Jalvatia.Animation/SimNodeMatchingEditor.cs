/*
 * A property-grid drop-down editor that lists NodeReference.UsableSimNodeTypes and returns the
 * entry the user picks.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Jalvatia.Animation
{
    /// <summary>
    /// MatchingObjType 편집기: 쓸 수 있는 SimNode 타입 이름 중 하나를 고른다.
    /// </summary>
    public class SimNodeMatchingEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            // Without the Windows Forms editor service, for example outside a property grid, the
            // value is returned unchanged.
            if (service == null)
                return value;

            ListBox listBox = new ListBox { BorderStyle = BorderStyle.None };
            listBox.Items.AddRange(NodeReference.UsableSimNodeTypes.ToArray());
            listBox.SelectedItem = value;
            listBox.Click += (sender, e) => service.CloseDropDown();
            // DropDownControl blocks until the click handler closes the drop-down, so SelectedItem
            // is read only after the user picks.
            service.DropDownControl(listBox);

            // If nothing is selected, the previous value is kept.
            return listBox.SelectedItem ?? value;
        }
    }
}
