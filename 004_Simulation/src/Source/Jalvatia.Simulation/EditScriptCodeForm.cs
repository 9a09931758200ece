/*
 * Lets the user edit, in a plain text box, every non-empty string field of the model's nodes whose
 * name contains SettingList.ScriptCodeString. The constructor scans ModelManager.Instance.SimNodes
 * once and stores each matching node and field in a list kept in the same order as the combo box
 * items, so one index picks both. Choosing an item copies the field's current value into the text
 * box, and Save writes the text back to that field by reflection. Closing the form calls
 * MainFrame.ScriptFormDestructor so the main window can open a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jalvatia.Model.Base;
using Simulation.Engine;

namespace Jalvatia.Simulation.UI.Modeling
{
    /// <summary>
    /// 스크립트 노드의 ScriptCode_* (C# 스크립트) 편집 : 실행 시작에 Script 모드이면 CS-Script 로 컴파일됨
    /// </summary>
    public class EditScriptCodeForm : DevExpress.XtraEditors.XtraForm
    {
        private MainFrame _mainFrame;
        private ComboBox cbScript = new ComboBox() { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private TextBox tbCode = new TextBox() { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new System.Drawing.Font("Consolas", 10F) };
        private Button btnSave = new Button() { Dock = DockStyle.Bottom, Text = "Save" };
        /// <summary>
        /// Parallel to cbScript.Items: entry k is the node and field shown as combo item k. Nothing
        /// is removed from it, so the indexes stay aligned.
        /// </summary>
        private List<(SimNode node, FieldInfo field)> _lstScript = new List<(SimNode, FieldInfo)>();

        public EditScriptCodeForm(MainFrame mainFrame)
        {
            _mainFrame = mainFrame;
            Owner = mainFrame;
            Text = "Edit Script";
            ClientSize = new System.Drawing.Size(800, 600);
            Controls.Add(tbCode);
            Controls.Add(cbScript);
            Controls.Add(btnSave);

            foreach (var node in ModelManager.Instance.SimNodes.Values) // MES, MCS, 제어기(SubCS) ... 스크립트 코드를 가진 모든 노드
            {
                var fieldInfos = new List<FieldInfo>();
                TXNode.GetFieldInfo(node.GetType(), ref fieldInfos);
                // A script field that is null or empty is skipped, so a node with no code yet
                // cannot be picked here.
                foreach (var field in fieldInfos.Where(x => x.Name.Contains(SettingList.ScriptCodeString) && x.FieldType == typeof(string) && !string.IsNullOrEmpty(x.GetValue(node) as string)))
                {
                    _lstScript.Add((node, field));
                    // Label text: a name such as '<ScriptCode_X>k__BackingField' loses its leading
                    // '<' and is cut at the first '>', giving 'ScriptCode_X'. A plain field name
                    // passes through unchanged.
                    cbScript.Items.Add(node.Name + " : " + field.Name.Trim('<').Split('>')[0]);
                }
            }

            // Unsaved text is dropped when another item is chosen, because only Save writes the
            // text box back.
            cbScript.SelectedIndexChanged += (s, e) => tbCode.Text = _lstScript[cbScript.SelectedIndex].field.GetValue(_lstScript[cbScript.SelectedIndex].node) as string;
            btnSave.Click += btnSave_Click;
            FormClosed += (s, e) => _mainFrame.ScriptFormDestructor();
            // Setting index 0 raises SelectedIndexChanged, so the first script appears at once.
            // With no scripts the box stays empty and Save returns early.
            if (cbScript.Items.Count > 0)
                cbScript.SelectedIndex = 0;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (cbScript.SelectedIndex < 0)
                return;
            var script = _lstScript[cbScript.SelectedIndex];
            script.field.SetValue(script.node, tbCode.Text);
        }
    }
}
