/*
 * Lets the user assign bays to the points and stations selected in a ModelDesigner.
 * InitializeListBox fills the left list from the parent's four bay dictionaries as
 * "bay,VehicleType" strings, and the arrow buttons move entries between the left and right lists.
 * Apply splits the right list's entries by vehicle type. It widens the parent's selection with the
 * child nodes of any selected line, then resets and refills the bay lists of matching node types.
 * The form then hands the chosen strings back to the parent, asks it to reload bay data, and
 * rebuilds its own lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;

using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Model.Base;
using Jalvatia.Database;
using Logger;
using System.Numerics;
using System.Runtime.CompilerServices;


namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// Dialog whose lists, labels and selection state are rebuilt from the parent after every
    /// Apply.
    /// </summary>
    public class BaySettingForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Source of the bay dictionaries, the selected node references, the node lookup by ID, and
        /// the refresh calls made after Apply.
        /// </summary>
        public ModelDesigner _parent;
        /// <summary>
        /// Nodes that Apply writes bays into; BT_Apply_Click fills it from the parent's selection
        /// each time.
        /// </summary>
        List<NodeReference> _seldtedNodes = new List<NodeReference>();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private DevExpress.XtraEditors.SimpleButton BT_AddType;
        private DevExpress.XtraEditors.SimpleButton BT_BayLst;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private DevExpress.XtraEditors.LabelControl label_AppliedBay;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.ListBoxControl LB_BaySelected;
        private DevExpress.XtraEditors.ListBoxControl LB_BayList;
        private DevExpress.XtraEditors.SimpleButton BTN_toLeft;
        private DevExpress.XtraEditors.SimpleButton BTN_toRight;
        private DevExpress.XtraEditors.SimpleButton BT_Apply;

        /// <summary>
        /// The lists are filled right after InitializeComponent, because InitializeListBox needs
        /// the list box controls to exist.
        /// </summary>
        public BaySettingForm(List<NodeReference> SelectNodes,ModelDesigner parent)
        {
            _parent= parent;
            _seldtedNodes = new List<NodeReference>();
            InitializeComponent();
            InitializeListBox();
        }

        //Apply OutPut Bay Data
        private void BT_Apply_Click(object sender, EventArgs e)
        {
            // With nothing on the right, no node is touched, but the parent refresh at the end
            // still runs.
            if (LB_BaySelected.Items.Count > 0)
            {
                // Convert the list of items to output
                List<string> agvBays = new List<string>();         
                List<string> ohtBays = new List<string>();          
                List<string> personBays = new List<string>();       
                List<string> dualArmAgvBays = new List<string>();   

                // Loop through selected items
                foreach (var item in LB_BaySelected.Items)
                {
                    // Entries come from InitializeListBox as "key,VehicleType", so parts[0] is the
                    // bay and parts[1] the type; "B01,Agv" gives bay "B01" and type "AGV".
                    string[] parts = item.ToString().Split(',');
                    // Uppercasing lets the comparisons below ignore the casing of the enum name;
                    // an entry whose type matches none of the four branches is dropped.
                    parts[1] = parts[1].ToUpper(); // 목록은 VehicleType 이름 (Agv, Oht, Person, DualArmAgv)

                    if (parts[1] == "AGV")
                    {
                        agvBays.Add(parts[0]);
                    }
                    else if (parts[1] == "DUALARMAGV")
                    {
                        dualArmAgvBays.Add(parts[0]);
                    }
                    else if (parts[1] == "OHT")
                    {
                        ohtBays.Add(parts[0]);
                    }
                    else if (parts[1] == "PERSON")    
                    {
                        personBays.Add(parts[0]);
                    }
                }

                // Select the node in the TreeView and object Node
                _seldtedNodes = _parent.SelectedNodeReferences;

                // A selected line stands for every node whose ParentID equals its ID, so those
                // children are added as bay targets.
                var nodeAgvLines = _parent.SelectedNodeReferences.FindAll(x=>x is RefAgvRailLines);
                if (nodeAgvLines.Count > 0)
                {
                    foreach (RefAgvRailLines item in nodeAgvLines)
                    {
                        int id = (int)item.ID;
                        // Scans every registered node once per selected line; null entries in the
                        // lookup are skipped.
                        _seldtedNodes.AddRange(_parent.NodeReferenceByID.Values.ToList().FindAll(x => x != null && x.ParentID == id));
                    }
                }
                var nodeOhtLines = _parent.SelectedNodeReferences.FindAll(x => x is RefOhtRailLines);
                if (nodeOhtLines.Count > 0)
                {
                    foreach (RefOhtRailLines item in nodeOhtLines)
                    {
                        int id = (int)item.ID;
                        _seldtedNodes.AddRange(_parent.NodeReferenceByID.Values.ToList().FindAll(x => x != null && x.ParentID == id));
                    }
                }

                var nodePersonLines = _parent.SelectedNodeReferences.FindAll(x => x is RefPersonLines);
                if (nodePersonLines.Count > 0)
                {
                    foreach (RefPersonLines item in nodePersonLines)
                    {
                        // The pattern repeats the foreach cast and always matches here, so it only
                        // renames the item.
                        if (item is RefPersonLines item2)
                        {
                            int id = (int)item2.ID;
                            _seldtedNodes.AddRange(_parent.NodeReferenceByID.Values.ToList().FindAll(x => x != null && x.ParentID == id));
                        }
                    }
                }


                // Removes duplicates that appear when a line and one of its own children were both
                // selected.
                _seldtedNodes = _seldtedNodes.Distinct().ToList();

        
                // Each node's bay list is cleared before refilling, so Apply replaces existing
                // bays rather than adding to them. Node types whose category has no selected bay
                // keep what they had.
                foreach (var node in _seldtedNodes)
                {
                    // AGV rail points and AGV line stations take both AGV and DualArmAgv bays.
                    // With only "B02,DualArmAgv" selected, such a node ends up holding just B02.
                    if (agvBays.Count > 0 || dualArmAgvBays.Count > 0)  
                    {
                        if (node is RefAgvRailPoint agvRailPoint)
                        {
                            // Clearing happens once per node, before either loop, so the AGV and
                            // DualArmAgv bays are both kept.
                            agvRailPoint.InitBayList();

                           
                            foreach (var bay in agvBays)
                            {
                                agvRailPoint.AddBay(bay);
                            }

          
                            foreach (var bay in dualArmAgvBays)
                            {
                                agvRailPoint.AddBay(bay);
                            }
                        }
                        else if (node is RefAgvRailLineStation StateAgvpt)
                        {
                            StateAgvpt.InitBayList();

                            
                            foreach (var bay in agvBays)
                            {
                                StateAgvpt.AddBay(bay);
                            }

                          
                            foreach (var bay in dualArmAgvBays)
                            {
                                StateAgvpt.AddBay(bay);
                            }
                        }
                    }

                    // OHT stations and points are only rewritten when at least one OHT bay was
                    // chosen.
                    if (ohtBays.Count > 0)  
                    {
                        if (node is RefOhtRailLineStation ohtRailLineStation)
                        {
                            ohtRailLineStation.InitBayList();
                            foreach (var bay in ohtBays)
                            {
                                ohtRailLineStation.AddBay(bay);
                            }
                        }
                        else if (node is RefOhtRailPoint ohtRailPoint)
                        {
                            ohtRailPoint.InitBayList();
                            foreach (var bay in ohtBays)
                            {
                                ohtRailPoint.AddBay(bay);
                            }
                        }
                    }

                    // Same rule for person stations and points, gated on at least one Person bay.
                    if (personBays.Count > 0)  
                    {
                        if (node is RefPersonStation personStationPt)
                        {
                            personStationPt.InitBayList();
                            foreach (var bay in personBays)
                            {
                                personStationPt.AddBay(bay);
                            }
                        }
                        else if (node is RefPersonPoint personPt)
                        {
                            personPt.InitBayList();
                            foreach (var bay in personBays)
                            {
                                personPt.AddBay(bay);
                            }
                        }
                    }
                }

                XtraMessageBox.Show("Application completed successfully.");
            }
            else
            {
                XtraMessageBox.Show("Please select one or more Bays.");
            }

            // Reads the right-hand list before InitializeListBox clears it below.
            List<string> lstBaySelectedItems = LB_BaySelected.Items.Cast<object>().Select(item => item.ToString()).ToList();

            // Runs even after the "select one or more" warning, so the parent also receives an
            // empty selection.
            _parent.BaySettingEditorSend(lstBaySelectedItems);
            _parent.InitializeBayInformation();
            // Rebuilds both lists from the reloaded parent data, which empties the right-hand
            // list.
            InitializeListBox();
            _parent.DESIGNER.BayLabelSetting();
        }

        //Add Vehicle Type(Form)
        private void BT_AddType_Click(object sender, EventArgs e)
        {
            var frm = new VehicleTypeForm(_parent, this);
            frm.ShowDialog();
        }

        //Add Bay List(Form)
        private void BT_BayLst_Click(object sender, EventArgs e)
        {
            var frm = new BayListForm(_parent, this);
            frm.ShowDialog();
        }

        //ListBox Initialize 
        public void InitializeListBox()
        {
            // Both lists are cleared first, so calling this again never leaves duplicate entries.
            LB_BayList.Items.Clear();
            LB_BaySelected.Items.Clear();
            // Entries are added in the order AGV, DualArmAgv, OHT, Person. Apply reads the type
            // back from the text after the comma.
            foreach (var kvp in _parent.BayToMaxAgvCount)
            {
                LB_BayList.Items.Add(kvp.Key.ToString() + "," + kvp.Value.VehicleType.ToString());
            }
            foreach (var kvp in _parent.BayToMaxDualArmAgvCount)
            {
                LB_BayList.Items.Add(kvp.Key.ToString() + "," + kvp.Value.VehicleType.ToString());
            }
            foreach (var kvp in _parent.BayToMaxOhtCount)
            {
                LB_BayList.Items.Add(kvp.Key.ToString() + "," + kvp.Value.VehicleType.ToString());
            }
            foreach (var kvp in _parent.BayToMaxPersonCount)  
            {
                LB_BayList.Items.Add(kvp.Key.ToString() + "," + kvp.Value.VehicleType.ToString());
            }
        }

        //Select ListBox Items(Common Data)
       
        private void MoveSelectedItems(ListBoxControl source, ListBoxControl destination)
        {
            // Selected items are copied first, so removing them from the source does not change
            // SelectedItems while it is being read.
            List<object> itemsToMove = new List<object>();
            foreach (var item in source.SelectedItems)
            {
                itemsToMove.Add(item);
            }
            // Moved items go to the end of the destination list, so they do not return to their
            // original place.
            foreach (var item in itemsToMove)
            {
                destination.Items.Add(item);
                source.Items.Remove(item);
            }
            // The label follows the right-hand list after each move in either direction.
            setLabelApplied();
        }

        private void BTN_toRight_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(LB_BayList, LB_BaySelected);
        }

        private void BTN_toLeft_Click(object sender, EventArgs e)
        {
            MoveSelectedItems(LB_BaySelected, LB_BayList);
        }

        private void LB_BaySelected_SelectedValueChanged(object sender, EventArgs e)
        {
            setLabelApplied();          
        }

        private void setLabelApplied()
        {
            // Joins every right-hand entry with commas. "B01,Agv" and "B02,Oht" give
            // "B01,Agv,B02,Oht"; an empty list gives an empty label.
            string selectedText = string.Empty;
            foreach (var item in LB_BaySelected.Items)
            {
                selectedText += item.ToString();
                selectedText += ",";
            }
            // Guards the trim, since Remove(-1, 1) on an empty string would throw.
            if (selectedText.Length > 0)
            {
                // Drops the comma left after the last entry.
                selectedText = selectedText.Remove(selectedText.Length - 1, 1);
            }
            label_AppliedBay.Text = selectedText;
        }

        /// <summary>
        /// Frees the designer container's components if any exist, then lets the base form dispose
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Top split, fixed at 70 px: buttons that open the vehicle type and bay list dialogs.
        /// Lower split: the two lists with the arrow buttons, plus the Apply button in a fixed
        /// bottom panel. The applied label starts as "0" until the first call to setLabelApplied.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaySettingForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.BT_AddType = new DevExpress.XtraEditors.SimpleButton();
            this.BT_BayLst = new DevExpress.XtraEditors.SimpleButton();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.label_AppliedBay = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.LB_BaySelected = new DevExpress.XtraEditors.ListBoxControl();
            this.LB_BayList = new DevExpress.XtraEditors.ListBoxControl();
            this.BTN_toLeft = new DevExpress.XtraEditors.SimpleButton();
            this.BTN_toRight = new DevExpress.XtraEditors.SimpleButton();
            this.BT_Apply = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.groupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LB_BaySelected)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LB_BayList)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.groupControl2);
            this.splitContainer1.Panel2.Controls.Add(this.groupControl1);
            this.splitContainer1.Size = new System.Drawing.Size(333, 328);
            this.splitContainer1.SplitterDistance = 70;
            this.splitContainer1.TabIndex = 22;
            // 
            // groupControl2
            // 
            this.groupControl2.Controls.Add(this.splitContainer2);
            this.groupControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl2.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            this.groupControl2.Location = new System.Drawing.Point(0, 0);
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new System.Drawing.Size(333, 70);
            this.groupControl2.TabIndex = 0;
            this.groupControl2.Text = "Edit List";
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.IsSplitterFixed = true;
            this.splitContainer2.Location = new System.Drawing.Point(2, 23);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.BT_AddType);
            this.splitContainer2.Panel2.Controls.Add(this.BT_BayLst);
            this.splitContainer2.Size = new System.Drawing.Size(329, 45);
            this.splitContainer2.SplitterDistance = 160;
            this.splitContainer2.TabIndex = 2;
            this.splitContainer2.TabStop = false;
            // 
            // BT_AddType
            // 
            this.BT_AddType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BT_AddType.Location = new System.Drawing.Point(0, 0);
            this.BT_AddType.Name = "BT_AddType";
            this.BT_AddType.Size = new System.Drawing.Size(160, 45);
            this.BT_AddType.TabIndex = 11;
            this.BT_AddType.TabStop = false;
            this.BT_AddType.Text = "Vehicle List";
            this.BT_AddType.Click += new System.EventHandler(this.BT_AddType_Click);
            // 
            // BT_BayLst
            // 
            this.BT_BayLst.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BT_BayLst.Location = new System.Drawing.Point(0, 0);
            this.BT_BayLst.Name = "BT_BayLst";
            this.BT_BayLst.Size = new System.Drawing.Size(165, 45);
            this.BT_BayLst.TabIndex = 12;
            this.BT_BayLst.TabStop = false;
            this.BT_BayLst.Text = "Bay List";
            this.BT_BayLst.Click += new System.EventHandler(this.BT_BayLst_Click);
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.splitContainer3);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.GroupStyle = DevExpress.Utils.GroupStyle.Title;
            this.groupControl1.Location = new System.Drawing.Point(0, 0);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(333, 254);
            this.groupControl1.TabIndex = 46;
            this.groupControl1.Text = "Apply Bay";
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer3.IsSplitterFixed = true;
            this.splitContainer3.Location = new System.Drawing.Point(2, 23);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.label_AppliedBay);
            this.splitContainer3.Panel1.Controls.Add(this.labelControl4);
            this.splitContainer3.Panel1.Controls.Add(this.labelControl3);
            this.splitContainer3.Panel1.Controls.Add(this.LB_BaySelected);
            this.splitContainer3.Panel1.Controls.Add(this.LB_BayList);
            this.splitContainer3.Panel1.Controls.Add(this.BTN_toLeft);
            this.splitContainer3.Panel1.Controls.Add(this.BTN_toRight);
            this.splitContainer3.Panel2.Controls.Add(this.BT_Apply);
            this.splitContainer3.Size = new System.Drawing.Size(329, 229);
            this.splitContainer3.SplitterDistance = 186;
            this.splitContainer3.TabIndex = 1;
            this.splitContainer3.TabStop = false;
            // 
            // label_AppliedBay
            // 
            this.label_AppliedBay.Location = new System.Drawing.Point(222, 22);
            this.label_AppliedBay.Name = "label_AppliedBay";
            this.label_AppliedBay.Size = new System.Drawing.Size(7, 14);
            this.label_AppliedBay.TabIndex = 45;
            this.label_AppliedBay.Text = "0";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(175, 22);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(44, 14);
            this.labelControl4.TabIndex = 45;
            this.labelControl4.Text = "Applied:";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(18, 22);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(69, 14);
            this.labelControl3.TabIndex = 45;
            this.labelControl3.Text = "Total BayList";
            // 
            // LB_BaySelected
            // 
            this.LB_BaySelected.Location = new System.Drawing.Point(175, 42);
            this.LB_BaySelected.Name = "LB_BaySelected";
            this.LB_BaySelected.Size = new System.Drawing.Size(123, 131);
            this.LB_BaySelected.TabIndex = 44;
            this.LB_BaySelected.TabStop = false;
            this.LB_BaySelected.SelectedValueChanged += new System.EventHandler(this.LB_BaySelected_SelectedValueChanged);
            // 
            // LB_BayList
            // 
            this.LB_BayList.Location = new System.Drawing.Point(18, 42);
            this.LB_BayList.Name = "LB_BayList";
            this.LB_BayList.Size = new System.Drawing.Size(123, 131);
            this.LB_BayList.TabIndex = 43;
            this.LB_BayList.TabStop = false;
            // 
            // BTN_toLeft
            // 
            this.BTN_toLeft.Location = new System.Drawing.Point(147, 116);
            this.BTN_toLeft.Name = "BTN_toLeft";
            this.BTN_toLeft.Size = new System.Drawing.Size(22, 24);
            this.BTN_toLeft.TabIndex = 37;
            this.BTN_toLeft.TabStop = false;
            this.BTN_toLeft.Text = "<";
            this.BTN_toLeft.Click += new System.EventHandler(this.BTN_toLeft_Click);
            // 
            // BTN_toRight
            // 
            this.BTN_toRight.Location = new System.Drawing.Point(147, 86);
            this.BTN_toRight.Name = "BTN_toRight";
            this.BTN_toRight.Size = new System.Drawing.Size(22, 24);
            this.BTN_toRight.TabIndex = 38;
            this.BTN_toRight.TabStop = false;
            this.BTN_toRight.Text = ">";
            this.BTN_toRight.Click += new System.EventHandler(this.BTN_toRight_Click);
            // 
            // BT_Apply
            // 
            this.BT_Apply.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.BT_Apply.Appearance.Options.UseFont = true;
            this.BT_Apply.Location = new System.Drawing.Point(231, 7);
            this.BT_Apply.Name = "BT_Apply";
            this.BT_Apply.Size = new System.Drawing.Size(87, 23);
            this.BT_Apply.TabIndex = 36;
            this.BT_Apply.Text = "Apply";
            this.BT_Apply.Click += new System.EventHandler(this.BT_Apply_Click);
            // 
            // BaySettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(333, 328);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IconOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("BaySettingForm.IconOptions.SvgImage")));
            this.Name = "BaySettingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BaySettingForm";
            this.TopMost = false;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.groupControl2.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.PerformLayout();
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LB_BaySelected)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LB_BayList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
