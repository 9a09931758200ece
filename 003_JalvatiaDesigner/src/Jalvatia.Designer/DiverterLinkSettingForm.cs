/*
 * Lets the user sort a diverter node's outgoing links into a good list and an error list. On
 * construction the three list boxes are filled from the node. The good and error IDs come from the
 * node's stored lists, and each remaining linked target ID goes to the unassigned list. The arrow
 * buttons move the selected ID between the unassigned list and one of the two assigned lists, then
 * write that assigned list back to the node in full. Selecting an ID in any list highlights that
 * node in the designer and clears the selection in the other two lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using THREE;

namespace Jalvatia.Designer.UI
{
    public class DiverterLinkSettingForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Diverter being edited: it is read once when the lists are filled, and written back
        /// through its setters after every move.
        /// </summary>
        private Animation.User.RefDiverter _node;
        public string? ApplyLineTypeLst;
        /// <summary>
        /// Designer used only to highlight the node whose ID is selected.
        /// </summary>
        private ModelDesigner _designer;
        
        public DiverterLinkSettingForm(Animation.User.RefDiverter node, ModelDesigner model)
        {
            InitializeComponent();
            this._node = node;
            this._designer = model;
            this.InitializeLineType();
            AllLinkList.SelectionMode = SelectionMode.One;
            GoodNodeList.SelectionMode = SelectionMode.One;
            ErrorNodeList.SelectionMode = SelectionMode.One;

            // Preselects the first item of the first non-empty list, checked in the order
            // unassigned, good, error, so a node is highlighted as soon as the form opens.
            if(AllLinkList.Items.Count > 0)
            {
                AllLinkList.SelectedIndex = 0;
                this.NodeSelect(AllLinkList);
            }
            else if(GoodNodeList.Items.Count > 0)
            {
                GoodNodeList.SelectedIndex = 0;
                this.NodeSelect(GoodNodeList);
            }
            else if(ErrorNodeList.Items.Count > 0)
            {
                ErrorNodeList.SelectedIndex = 0;
                this.NodeSelect(ErrorNodeList);
            }
            // Handlers are attached only after the initial selection, so setting SelectedIndex
            // above and the clearing done in NodeSelect do not raise NodeList_SelectedIndexChanged
            // during construction.
            AllLinkList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            GoodNodeList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            ErrorNodeList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
        }

        private void InitializeLineType()
        {
            this.AllLinkList.Items.Clear();
            this.GoodNodeList.Items.Clear();
            this.ErrorNodeList.Items.Clear();
            List<uint> goodlst = this._node.GoodListGet();
            List<uint> errorlst = this._node.ErrorListGet();

            foreach(var lst in goodlst)
            {
                this.GoodNodeList.Items.Add(lst);
            }
            foreach(var lst in errorlst)
            {
                this.ErrorNodeList.Items.Add(lst);
            }
            // A linked target goes to the unassigned list only when its ID is in neither assigned
            // list. For example, links to 3, 5 and 7 with good list [5] and an empty error list
            // give an unassigned list of 3 and 7.
            foreach(var lst in _node.ToLinked)
            {
                if(!this.GoodNodeList.Items.Contains(lst.ToNode.ID) && !this.ErrorNodeList.Items.Contains(lst.ToNode.ID))
                {
                    this.AllLinkList.Items.Add(lst.ToNode.ID);
                }
            }
        }
        private void GoodBTN_toRight_Click(object sender, EventArgs e)
        {
            this.MoveSelectedItems(this.AllLinkList, this.GoodNodeList);
            // Rebuilds the whole good list from the list box after the move and hands it to the
            // node, so after each move the stored list matches the box contents and order.
            List<uint> lst = new List<uint>();
            foreach(var item  in GoodNodeList.Items)
            {
                lst.Add((uint)item);
            }
            this._node.GoodListSet(lst);
        }

        private void GoodBTN_toLeft_Click(object sender, EventArgs e)
        {
            // Moving IDs back out also rewrites the good list, which is how removed IDs are
            // dropped from the node.
            this.MoveSelectedItems(this.GoodNodeList, this.AllLinkList);
            List<uint> lst = new List<uint>();
            foreach (var item in GoodNodeList.Items)
            {
                lst.Add((uint)item);
            }
            this._node.GoodListSet(lst);
        }

        private void ErrorBTN_toRight_Click(object sender, EventArgs e)
        {
            // Same pattern as the good-list buttons but for the error list; the unassigned list
            // itself is not written to the node here.
            this.MoveSelectedItems(this.AllLinkList, this.ErrorNodeList);
            List<uint> lst = new List<uint>();
            foreach (var item in ErrorNodeList.Items)
            {
                lst.Add((uint)item);
            }
            this._node.ErrorListSet(lst);
        }

        private void ErrorBTN_toLeft_Click(object sender, EventArgs e)
        {
            this.MoveSelectedItems(this.ErrorNodeList, this.AllLinkList);
            List<uint> lst = new List<uint>();
            foreach (var item in ErrorNodeList.Items)
            {
                lst.Add((uint)item);
            }
            this._node.ErrorListSet(lst);
        }

        private void MoveSelectedItems(DevExpress.XtraEditors.ListBoxControl source, DevExpress.XtraEditors.ListBoxControl destination)
        {
            // Selected items are copied first because removing items from source while enumerating
            // its SelectedItems would change that collection mid-loop. Moved items are appended to
            // the end of destination.
            List<object> selectedItems = new List<object>();
            foreach (var item in source.SelectedItems)
            {
                selectedItems.Add(item);
            }
            foreach (var item in selectedItems)
            {
                destination.Items.Add(item);
                source.Items.Remove(item);
            }
        }
        
        private void NodeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender is DevExpress.XtraEditors.ListBoxControl currentListBox)
            {
                // All three handlers are detached before NodeSelect because it sets SelectedIndex
                // to -1 on the other lists. That would raise this event again and re-enter the
                // handler, so the handlers are reattached only afterwards.
                this.AllLinkList.SelectedIndexChanged -= NodeList_SelectedIndexChanged;
                this.GoodNodeList.SelectedIndexChanged -= NodeList_SelectedIndexChanged;
                this.ErrorNodeList.SelectedIndexChanged -= NodeList_SelectedIndexChanged;

                this.NodeSelect(currentListBox);
            }
            this.AllLinkList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            this.GoodNodeList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
            this.ErrorNodeList.SelectedIndexChanged += NodeList_SelectedIndexChanged;
        }

        private void NodeSelect(DevExpress.XtraEditors.ListBoxControl currentListBox)
        {
            // Nothing is highlighted when the list has no selection, for example after its index
            // was set to -1; otherwise the selected ID is highlighted in white.
            if (currentListBox.SelectedItem != null)
            {
                this._designer.AddHighlight((uint)currentListBox.SelectedItem, THREE.Color.Hex(0xffffff));
            }

            // Clears the other two lists so only one list shows a selection at a time. For
            // example, picking an ID in GoodNodeList deselects AllLinkList and ErrorNodeList.
            if (currentListBox == AllLinkList)
            {
                this.ErrorNodeList.SelectedIndex = -1;
                this.GoodNodeList.SelectedIndex = -1;
            }
            else if(currentListBox == GoodNodeList) 
            {
                this.AllLinkList.SelectedIndex = -1;
                this.ErrorNodeList.SelectedIndex = -1;
            }
            else if(currentListBox == ErrorNodeList)
            {
                this.AllLinkList.SelectedIndex = -1;
                this.GoodNodeList.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            groupControl1 = new DevExpress.XtraEditors.GroupControl();
            splitContainer8 = new SplitContainer();
            AllLinkList = new DevExpress.XtraEditors.ListBoxControl();
            labelControl3 = new DevExpress.XtraEditors.LabelControl();
            splitContainer9 = new SplitContainer();
            simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            BTN_toRight = new DevExpress.XtraEditors.SimpleButton();
            BTN_toLeft = new DevExpress.XtraEditors.SimpleButton();
            splitContainer1 = new SplitContainer();
            GoodNodeList = new DevExpress.XtraEditors.ListBoxControl();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ErrorNodeList = new DevExpress.XtraEditors.ListBoxControl();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            ((ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((ISupportInitialize)splitContainer8).BeginInit();
            splitContainer8.Panel1.SuspendLayout();
            splitContainer8.Panel2.SuspendLayout();
            splitContainer8.SuspendLayout();
            ((ISupportInitialize)AllLinkList).BeginInit();
            ((ISupportInitialize)splitContainer9).BeginInit();
            splitContainer9.Panel1.SuspendLayout();
            splitContainer9.Panel2.SuspendLayout();
            splitContainer9.SuspendLayout();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)GoodNodeList).BeginInit();
            ((ISupportInitialize)ErrorNodeList).BeginInit();
            SuspendLayout();
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(splitContainer8);
            groupControl1.Dock = DockStyle.Fill;
            groupControl1.GroupStyle = DevExpress.Utils.GroupStyle.Card;
            groupControl1.Location = new Point(0, 0);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new Size(468, 407);
            groupControl1.TabIndex = 47;
            // 
            // splitContainer8
            // 
            splitContainer8.Dock = DockStyle.Fill;
            splitContainer8.Location = new Point(2, 23);
            splitContainer8.Name = "splitContainer8";
            // 
            // splitContainer8.Panel1
            // 
            splitContainer8.Panel1.Controls.Add(AllLinkList);
            splitContainer8.Panel1.Controls.Add(labelControl3);
            // 
            // splitContainer8.Panel2
            // 
            splitContainer8.Panel2.Controls.Add(splitContainer9);
            splitContainer8.Size = new Size(464, 382);
            splitContainer8.SplitterDistance = 186;
            splitContainer8.TabIndex = 54;
            // 
            // AllLinkList
            // 
            AllLinkList.Dock = DockStyle.Fill;
            AllLinkList.Location = new Point(0, 24);
            AllLinkList.Name = "AllLinkList";
            AllLinkList.Size = new Size(186, 358);
            AllLinkList.TabIndex = 48;
            AllLinkList.TabStop = false;
            // 
            // labelControl3
            // 
            labelControl3.Dock = DockStyle.Top;
            labelControl3.Location = new Point(0, 0);
            labelControl3.Name = "labelControl3";
            labelControl3.Padding = new Padding(0, 5, 0, 5);
            labelControl3.Size = new Size(104, 24);
            labelControl3.TabIndex = 52;
            labelControl3.Text = "Total LineType List";
            // 
            // splitContainer9
            // 
            splitContainer9.Dock = DockStyle.Fill;
            splitContainer9.Location = new Point(0, 0);
            splitContainer9.Name = "splitContainer9";
            // 
            // splitContainer9.Panel1
            // 
            splitContainer9.Panel1.Controls.Add(simpleButton2);
            splitContainer9.Panel1.Controls.Add(simpleButton3);
            splitContainer9.Panel1.Controls.Add(BTN_toRight);
            splitContainer9.Panel1.Controls.Add(BTN_toLeft);
            // 
            // splitContainer9.Panel2
            // 
            splitContainer9.Panel2.Controls.Add(splitContainer1);
            splitContainer9.Size = new Size(274, 382);
            splitContainer9.SplitterDistance = 27;
            splitContainer9.TabIndex = 0;
            // 
            // simpleButton2
            // 
            simpleButton2.Location = new Point(2, 258);
            simpleButton2.Name = "simpleButton2";
            simpleButton2.Size = new Size(22, 24);
            simpleButton2.TabIndex = 49;
            simpleButton2.TabStop = false;
            simpleButton2.Text = ">";
            simpleButton2.Click += ErrorBTN_toRight_Click;
            // 
            // simpleButton3
            // 
            simpleButton3.Location = new Point(2, 288);
            simpleButton3.Name = "simpleButton3";
            simpleButton3.Size = new Size(22, 24);
            simpleButton3.TabIndex = 48;
            simpleButton3.TabStop = false;
            simpleButton3.Text = "<";
            simpleButton3.Click += ErrorBTN_toLeft_Click;
            // 
            // BTN_toRight
            // 
            BTN_toRight.Location = new Point(3, 67);
            BTN_toRight.Name = "BTN_toRight";
            BTN_toRight.Size = new Size(22, 24);
            BTN_toRight.TabIndex = 47;
            BTN_toRight.TabStop = false;
            BTN_toRight.Text = ">";
            BTN_toRight.Click += GoodBTN_toRight_Click;
            // 
            // BTN_toLeft
            // 
            BTN_toLeft.Location = new Point(3, 97);
            BTN_toLeft.Name = "BTN_toLeft";
            BTN_toLeft.Size = new Size(22, 24);
            BTN_toLeft.TabIndex = 46;
            BTN_toLeft.TabStop = false;
            BTN_toLeft.Text = "<";
            BTN_toLeft.Click += GoodBTN_toLeft_Click;
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(GoodNodeList);
            splitContainer1.Panel1.Controls.Add(labelControl1);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(ErrorNodeList);
            splitContainer1.Panel2.Controls.Add(labelControl2);
            splitContainer1.Size = new Size(243, 382);
            splitContainer1.SplitterDistance = 175;
            splitContainer1.TabIndex = 0;
            // 
            // GoodNodeList
            // 
            GoodNodeList.Dock = DockStyle.Fill;
            GoodNodeList.Location = new Point(0, 24);
            GoodNodeList.Name = "GoodNodeList";
            GoodNodeList.Size = new Size(243, 151);
            GoodNodeList.TabIndex = 53;
            GoodNodeList.TabStop = false;
            // 
            // labelControl1
            // 
            labelControl1.Dock = DockStyle.Top;
            labelControl1.Location = new Point(0, 0);
            labelControl1.Name = "labelControl1";
            labelControl1.Padding = new Padding(0, 5, 0, 5);
            labelControl1.Size = new Size(105, 24);
            labelControl1.TabIndex = 54;
            labelControl1.Text = "GoodNode Link List";
            // 
            // ErrorNodeList
            // 
            ErrorNodeList.Dock = DockStyle.Fill;
            ErrorNodeList.Location = new Point(0, 24);
            ErrorNodeList.Name = "ErrorNodeList";
            ErrorNodeList.Size = new Size(243, 179);
            ErrorNodeList.TabIndex = 53;
            ErrorNodeList.TabStop = false;
            // 
            // labelControl2
            // 
            labelControl2.Dock = DockStyle.Top;
            labelControl2.Location = new Point(0, 0);
            labelControl2.Name = "labelControl2";
            labelControl2.Padding = new Padding(0, 5, 0, 5);
            labelControl2.Size = new Size(73, 24);
            labelControl2.TabIndex = 54;
            labelControl2.Text = "Error Link List";
            // 
            // DiverterLinkSettingForm
            // 
            AutoScaleDimensions = new SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(468, 407);
            Controls.Add(groupControl1);
            Name = "DiverterLinkSettingForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "LinkSettingForm";
            ((ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            splitContainer8.Panel1.ResumeLayout(false);
            splitContainer8.Panel1.PerformLayout();
            splitContainer8.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer8).EndInit();
            splitContainer8.ResumeLayout(false);
            ((ISupportInitialize)AllLinkList).EndInit();
            splitContainer9.Panel1.ResumeLayout(false);
            splitContainer9.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer9).EndInit();
            splitContainer9.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.Panel2.PerformLayout();
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)GoodNodeList).EndInit();
            ((ISupportInitialize)ErrorNodeList).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.ListBoxControl AllLinkList;
        private DevExpress.XtraEditors.SimpleButton BTN_toLeft;
        private DevExpress.XtraEditors.SimpleButton BTN_toRight;
        private SplitContainer splitContainer8;
        private SplitContainer splitContainer9;
        private SplitContainer splitContainer1;
        private DevExpress.XtraEditors.ListBoxControl GoodNodeList;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ListBoxControl ErrorNodeList;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;
    }
}
