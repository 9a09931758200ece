/*
 * Property-grid editor that picks a file: the Modal edit style gives the property a "..." button,
 * and EditValue opens an OpenFileDialog and returns the chosen path.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 속성 그리드에서 파일을 골라 그 경로를 값으로 준다.
    /// </summary>
    public class OpenFileDialogEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Cancel or closing the dialog returns the previous value unchanged.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
            }
        }
    }
}
