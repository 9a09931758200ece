using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer.DataClass;
using THREE;

namespace Jalvatia.Designer.UI
{
    public class SmartLinkForm : XtraForm
    {

        private ModelDesigner Model;
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton Apply_BT;
        private System.Windows.Forms.CheckBox TwoWay_CB;
        private DevExpress.XtraTreeList.TreeList ToTree;
        private DevExpress.XtraTreeList.TreeList FromTree;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private List<NodeReference> addNodes = new List<NodeReference>();
        Dictionary<uint, NodeReference> idbyNode = new Dictionary<uint, NodeReference>();

        public SmartLinkForm(ModelDesigner designer)
        {
            Model = designer;
            // The trees are created here and must exist before InitializeTree and the handler
            // hookup below.
            InitializeComponent();

            InitializeTree();

            ToTree.AfterCheckNode += AfterCheckNode;
            FromTree.AfterCheckNode += AfterCheckNode;


        }

        /// <summary>
        /// Walks up to the root, recomputing each parent from its direct children. For example, 1
        /// of 3 children checked makes the parent Indeterminate, and none checked makes it
        /// Unchecked.
        /// </summary>
        private void SetParentNodeCheckState(TreeListNode node)
        {
            // 최상위 노드인 경우 더 이상 부모 노드를 찾을 필요가 없습니다.
            TreeListNode parentNode = node.ParentNode;
            if (parentNode == null) return;

            bool isAllChildNodeChecked = true;
            bool isAnyChildNodeChecked = false;

            // 모든 자식 노드의 체크 상태를 확인합니다.
            foreach (TreeListNode childNode in parentNode.Nodes)
            {
                if (childNode.CheckState == CheckState.Checked) isAnyChildNodeChecked = true;
                else if (childNode.CheckState == CheckState.Unchecked) isAllChildNodeChecked = false;

            }

            if (isAllChildNodeChecked) parentNode.CheckState = CheckState.Checked;// 모든 자식 노드가 체크되어 있으면, 부모 노드를 체크합니다.

            else if (isAnyChildNodeChecked) parentNode.CheckState = CheckState.Indeterminate; // 자식 노드가 일부만 체크되어 있으면, 부모 노드는 확장된 체크 박스로 표시합니다.
            else parentNode.CheckState = CheckState.Unchecked; // 모든 자식 노드가 체크되어 있지 않으면, 부모 노드도 체크하지 않습니다.

            // 부모 노드의 부모 노드(조부모 노드)의 체크 상태도 설정합니다.
            SetParentNodeCheckState(parentNode);
        }

        private void AfterCheckNode(object sender, NodeEventArgs e)
        {
            // Children are set first, so the parent pass sees their new state.
            SetChildNodesCheckState(e.Node, e.Node.CheckState);
            SetParentNodeCheckState(e.Node);
        }

        private void SetChildNodesCheckState(TreeListNode parentNode, CheckState checkState)
        {
            foreach (TreeListNode childNode in parentNode.Nodes)
            {
                childNode.CheckState = checkState;
                SetChildNodesCheckState(childNode, checkState);
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Both trees list buffer groups and rail line sets with their members as children, and
        /// sources at the root. ParentID 0 marks a root row.
        /// </summary>
        private void InitializeTree()
        {
            List<NodeReference> AddNodeBase = Model.NodeReferenceByID.Values.ToList().ToList().FindAll(x => x.GetType() == typeof(RefBufferGroup) || x.GetType() == typeof(RefAgvRailLines)|| x.GetType() == typeof(RefSource));

            List<TreeNodeData>addNodeData = new List<TreeNodeData>();

            ToTree.KeyFieldName = "ID";
            ToTree.ParentFieldName = "ParentID";

            FromTree.KeyFieldName = "ID";
            FromTree.ParentFieldName = "ParentID";

            ToTree.CheckBoxFieldName = "IsChecked";
            FromTree.CheckBoxFieldName = "IsChecked";

            for (int i = 0; i < AddNodeBase.Count(); i++)
            {
                NodeReference node = AddNodeBase[i];

                RefBufferGroup refBuffer =node as RefBufferGroup;
                if (refBuffer != null)
                {
                   // Groups with no members are left out of both trees entirely.
                   if(refBuffer.BufferList.Count!=0)
                    {
                        TreeNodeData parentnode = new TreeNodeData() { ID = node.ID, ParentID = 0, IsChecked = false, Name = node.Name };
                        addNodeData.Add(parentnode);
                        for (int j = 0; j < refBuffer.BufferList.Count; j++)
                        {
                            // A member that already has a row (as a source or under an earlier
                            // group) is not added again, so it appears only under the first group
                            // that lists it.
                            if(addNodeData.Find(x => x.ID == refBuffer.BufferList[j].ID) == null)
                            {
                                addNodeData.Add(new TreeNodeData() { ID = refBuffer.BufferList[j].ID, ParentID = refBuffer.ID, IsChecked = false, Name = refBuffer.BufferList[j].Name });
                            }
                        }
                    }
                   
                }
                else
                {
                    RefAgvRailLines refAgvLines = node as RefAgvRailLines;
                    if(refAgvLines != null)
                    {
                        if(refAgvLines.CoupledModels.Count != 0)
                        {
                            var parnetnode = new TreeNodeData() { ID = node.ID, ParentID = 0, IsChecked = false, Name = node.Name };
                            addNodeData.Add(parnetnode);
                            for (int j = 0; j < refAgvLines.CoupledModels.Count; j++)
                            {
                                if (addNodeData.Find(x => x.ID == refAgvLines.CoupledModels[j].ID) == null)
                                {
                                    addNodeData.Add(new TreeNodeData() { ID = refAgvLines.CoupledModels[j].ID, ParentID = refAgvLines.ID, IsChecked = false, Name = refAgvLines.CoupledModels[j].Name });
                                }
                            }
                        }
                    }
                    else
                    {
                        if (addNodeData.Find(x => x.ID == node.ID) == null)
                        {
                            var itemnode = new TreeNodeData() { ID = node.ID, ParentID = 0, IsChecked = false,Name = node.Name };
                            addNodeData.Add(itemnode);
                        }
                    }
                }

            }

            ToTree.DataSource = addNodeData;
            // FromTree gets copies because both trees bind their check boxes to IsChecked. Sharing
            // the same records would tie the check state of one tree to the other.
            FromTree.DataSource = addNodeData.Select(x => new TreeNodeData() { ID = x.ID, ParentID = x.ParentID, IsChecked = x.IsChecked, Name = x.Name }).ToList();

            ToTree.OptionsView.ShowCheckBoxes = true;
            FromTree.OptionsView.ShowCheckBoxes = true;

            ToTree.OptionsBehavior.Editable = false;
            FromTree.OptionsBehavior.Editable = false;
        }

        /// <summary>
        /// Rebuilding the trees discards all current check marks.
        /// </summary>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            InitializeTree();
        }

        /// <summary>
        /// Every checked From node is linked to every checked To node. For example, 2 From and 3 To
        /// checked gives 6 links, or 12 with TwoWay on. Group rows (rail line sets and buffer
        /// groups) are skipped on both sides, so only their member rows and sources take part.
        /// </summary>
        private void Apply_BT_Click(object sender, EventArgs e)
        {
            List<TreeListNode> fromNodes = FromTree.GetAllCheckedNodes();
            List<TreeListNode> toNodes = ToTree.GetAllCheckedNodes();

            foreach (TreeListNode node in fromNodes)
            {
                TreeNodeData nodeData = FromTree.GetDataRecordByNode(node) as TreeNodeData;
                if(!(Model.NodeReferenceByID[nodeData.ID] is RefAgvRailLines || Model.NodeReferenceByID[nodeData.ID] is RefBufferGroup))
                {
                    foreach(TreeListNode node2 in toNodes)
                    {
                        TreeNodeData nodeData2 = ToTree.GetDataRecordByNode(node2) as TreeNodeData;
                        if (!(Model.NodeReferenceByID[nodeData2.ID] is RefAgvRailLines || Model.NodeReferenceByID[nodeData2.ID] is RefBufferGroup))
                        {
                            CreateLink(Model.NodeReferenceByID[nodeData.ID], Model.NodeReferenceByID[nodeData2.ID]);
                        }
                    }
                }
            }

            // New stations and links are registered by ID before the sort and before
            // SetCustomParam2Nodes. Dictionary.Add throws if an ID is already registered.
            foreach (NodeReference node in addNodes)
            {
                Model.NodeReferenceByID.Add(node.ID, node);
            }

            // Orders new nodes by a public static field named LoadLevel, read by reflection.
            // GetValue(null) only works because the field is static. Types without the field count
            // as 0, so a type with LoadLevel 2 sorts after any type that lacks the field.
            addNodes.Sort((x, y) =>
            {
                var xfield = x.GetType().GetField("LoadLevel");
                var xLoadLevel = 0;
                if(xfield != null)
                {
                    xLoadLevel = (int)(xfield.GetValue(null));
                }

                var yfield = y.GetType().GetField("LoadLevel");
                var yLoadLevel = 0;
                if(yfield != null)
                {
                    yLoadLevel = (int)yfield.GetValue(null);
                }

                return (xLoadLevel).CompareTo(yLoadLevel);
            });

            var list = new Dictionary<Type, List<Dictionary<string, string>>>();
            var linklist = new List<Dictionary<string, string>>();
            var sublist = new Dictionary<Type, List<Dictionary<string, string>>>();

            // addNodes is replaced by the returned list. It also fills the per-type data and the
            // link data that are sent below.
            addNodes = Model.SetCustomParam2Nodes(addNodes, out list, out linklist);
            //====================================Set custom param 


            AddTree();
            foreach (var item in list)
            {
                // A send that times out is only logged, and the remaining types are still sent.
                try
                {
                    Model.SendLoadXmlDataByInterval_Editor(item.Key.Name, item.Value);
                }
                catch (TaskCanceledException ex)
                {
                    System.Console.WriteLine("메시지 전송 시간 초과: " + ex.Message);
                }
            }

            // Links are sent last, after every node type.
            Model.SendLoadXmlDataByInterval_Editor("RefLink", linklist);

            Model.InitiallzeEditorParentNode();
            // Cleared so the next Apply does not register or send these nodes again.
            addNodes.Clear();
        }

        /// <summary>
        /// Adds a tree item for each new node except OCU and ZCU. A parent item is created once per
        /// parent ID and cached, so later children attach under it.
        /// </summary>
        public void AddTree()
        {
            Dictionary<uint, FloorPlan> dicFloor = new Dictionary<uint, FloorPlan>();

            foreach (FloorPlan floorPlan in Model.dicFloorTreeItem.Values.ToList())
            {
                // Keyed by floor number, so two floor plans with the same number make Add throw. A
                // node whose layer has no floor plan makes the lookups below throw.
                dicFloor.Add((uint)floorPlan.FloorNum, floorPlan);
            }

            List<InsertTreeItem> treeitemList = new List<InsertTreeItem>();
            Dictionary<uint, InsertTreeItem> idbyTreeItem = new Dictionary<uint, InsertTreeItem>();
            Dictionary<string, Dictionary<Type, int>> TypeIndexByName = new Dictionary<string, Dictionary<Type, int>>();
            for (int i = 0; i < addNodes.Count; i++)
            {
                var newNode = addNodes[i];
                var floorNum = newNode.Node_Layer;
                int insertTreeID = dicFloor[floorNum].TreeID;

                if (!(newNode is RefOCU) && !(newNode is RefZCU))
                {
                    {
                        // A ParentID of -1 means the node hangs directly under its floor.
                        if (newNode.ParentID != -1)
                        {
                            if (idbyTreeItem.ContainsKey((uint)newNode.ParentID))
                            {
                                insertTreeID = idbyTreeItem[(uint)newNode.ParentID].ID;
                            }
                            else
                            {
                                if (!Model.NodeReferenceByID.ContainsKey((uint)newNode.ParentID))
                                {
                                    // Nodes whose parent is not registered get no tree item.
                                    continue;
                                }
                                var parentNode = Model.NodeReferenceByID[(uint)newNode.ParentID];
                                var parnetTreeItem = new InsertTreeItem(parentNode.Name,
                                                                        dicFloor[parentNode.Node_Layer].TreeID,
                                                                        parentNode.RefNodeType,
                                                                        parentNode.Node_Layer,
                                                                        1,
                                                                        parentNode.ID, Model);
                                idbyTreeItem.Add(parentNode.ID, parnetTreeItem);
                                treeitemList.Add(parnetTreeItem);
                                Model.insertedNodeDataSource.Add(parnetTreeItem);
                                insertTreeID = idbyTreeItem[parentNode.ID].ID;
                            }
                        }

                        if (Model.dicFloorTreeItem.ContainsKey((int)floorNum))
                        {
                            // The height comes from the parent's floor when the node has a
                            // registered parent.
                            if (Model.NodeReferenceByID.ContainsKey((uint)newNode.ParentID))
                            {
                                floorNum = Model.NodeReferenceByID[(uint)newNode.ParentID].Node_Layer;
                            }
                            var refFloorPlan = new InsertTreeItem(newNode.Name, insertTreeID, newNode.RefNodeType, dicFloor[floorNum].FloorHeight, 1, newNode.ID, Model);

                            idbyTreeItem.Add(newNode.ID, refFloorPlan);
                            treeitemList.Add(refFloorPlan);
                            Model.insertedNodeDataSource.Add(refFloorPlan);
                        }
                        else
                        {
                            var refFloorPlan = new InsertTreeItem(newNode.Name, Model.SelectFloorID, newNode.RefNodeType,
                                                                    dicFloor[floorNum].FloorHeight, 1, newNode.ID, Model);
                            idbyTreeItem.Add(newNode.ID, refFloorPlan);
                            treeitemList.Add(refFloorPlan);
                            Model.insertedNodeDataSource.Add(refFloorPlan);
                        }
                    }
                }

            }
            Model.RefrashDataInsertedTreeView();
        }


        /// <summary>
        /// Creates a station at the given point with Z 0. It shares the line's parent and layer, is
        /// added to the line, and is queued for saving.
        /// </summary>
        private RefAgvRailLineStation GenStation(RefAgvRailLine line, Vector2 point)
        {
            RefAgvRailLineStation station = new RefAgvRailLineStation();
            station.SetName($"AgvRailLineStation{Model.GetOwnID("AgvRailLineStation")}");
            station.Position = new THREE.Vector3(point.X, point.Y, 0);
            station.ParentID = line.ParentID;
            station.LineID = line.ID;
            station.Node_Layer = line.Node_Layer;

            line.StationList.Add(station);
            addNodes.Add(station);
            return station;
        }

        /// <summary>
        /// A rail line endpoint is replaced by a station at the point on the line nearest the other
        /// endpoint. The link then joins the stations, not the line.
        /// </summary>
        private void CreateLink(NodeReference from, NodeReference to)
        {
            NodeReference fromNode = from;
            NodeReference toNode = to;

            if (from is RefAgvRailLine)
            {
                RefAgvRailLine agvRailLine = from as RefAgvRailLine;
                Vector2 point = new Vector2(to.Position.X, to.Position.Y);

                GetShortestDistance(point, new Vector2(agvRailLine.StartPos.X, agvRailLine.StartPos.Y), new Vector2(agvRailLine.EndPos.X, agvRailLine.EndPos.Y), out Vector2 closestPoint);
                // An existing station is reused only when its X and Y match the computed point
                // exactly as floats. Otherwise a new station is made.
                var station = agvRailLine.StationList.Find(x => x.Position.X == closestPoint.X && x.Position.Y == closestPoint.Y);
                if (station == null)
                {
                    station = GenStation(agvRailLine, closestPoint);
                }

                fromNode = station;
            }

            if (to is RefAgvRailLine)
            {
                RefAgvRailLine agvRailLine = to as RefAgvRailLine;
                Vector2 point = new Vector2(from.Position.X, from.Position.Y);

                GetShortestDistance(point, new Vector2(agvRailLine.StartPos.X, agvRailLine.StartPos.Y), new Vector2(agvRailLine.EndPos.X, agvRailLine.EndPos.Y), out Vector2 closestPoint);
                var station = agvRailLine.StationList.Find(x => x.Position.X == closestPoint.X && x.Position.Y == closestPoint.Y);
                if (station == null)
                {
                    station = GenStation(agvRailLine, closestPoint);
                }

                toNode = station;
            }


            RefLink link = new RefLink();
            // The link takes its layer from the original From node, even when that node was
            // swapped for a station.
            link.Node_Layer = from.Node_Layer;
            link.FromNode = fromNode;
            link.ToNode = toNode;

            fromNode.ToLinked.Add(link);
            toNode.FromLinked.Add(link);

            // The reverse link is added to both nodes' lists before the forward link is queued, so
            // it precedes the forward link in addNodes.
            if (TwoWay_CB.Checked)
            {
                RefLink reverseLink = new RefLink();
                reverseLink.Node_Layer = to.Node_Layer;
                reverseLink.FromNode = toNode;
                reverseLink.ToNode = fromNode;

                fromNode.FromLinked.Add(reverseLink);
                toNode.ToLinked.Add(reverseLink);

                addNodes.Add(reverseLink);
            }
            addNodes.Add(link);
        }

        /// <summary>
        /// Projects the point onto the segment, with t clamped to 0..1. For a segment (0,0)-(10,0)
        /// and point (4,3), t = 0.4, the closest point is (4,0) and the distance is 3. For (-2,0),
        /// t = -0.2, so it clamps to the start and the distance is 2. Callers here use only
        /// closestPoint.
        /// </summary>
        private double GetShortestDistance(Vector2 point, Vector2 lineStartPoint, Vector2 lineEndPoint, out Vector2 closestPoint)
        {
            float dx = lineEndPoint.X - lineStartPoint.X;
            float dy = lineEndPoint.Y - lineStartPoint.Y;

            // A zero-length segment would divide by zero in t.
            if (dx == 0 && dy == 0)
            {
                // 선분의 길이가 0인 경우, 점과 선의 시작점 사이의 거리를 계산합니다.
                closestPoint = lineStartPoint;
                dx = point.X - lineStartPoint.X;
                dy = point.Y - lineStartPoint.Y;
                return System.Math.Sqrt(dx * dx + dy * dy);
            }

            float t = ((point.X - lineStartPoint.X) * dx + (point.Y - lineStartPoint.Y) * dy) / (dx * dx + dy * dy);

            if (t < 0)
            {
                closestPoint = new Vector2(lineStartPoint.X, lineStartPoint.Y);
                dx = point.X - lineStartPoint.X;
                dy = point.Y - lineStartPoint.Y;
            }
            else if (t > 1)
            {
                closestPoint = new Vector2(lineEndPoint.X, lineEndPoint.Y);
                dx = point.X - lineEndPoint.X;
                dy = point.Y - lineEndPoint.Y;
            }
            else
            {
                closestPoint = new Vector2(lineStartPoint.X + t * dx, lineStartPoint.Y + t * dy);
                dx = point.X - closestPoint.X;
                dy = point.Y - closestPoint.Y;
            }

            return System.Math.Sqrt(dx * dx + dy * dy);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.Apply_BT = new DevExpress.XtraEditors.SimpleButton();
            this.TwoWay_CB = new System.Windows.Forms.CheckBox();
            this.ToTree = new DevExpress.XtraTreeList.TreeList();
            this.FromTree = new DevExpress.XtraTreeList.TreeList();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.ToTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FromTree)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(27, 14);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "From";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(273, 12);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(15, 14);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "To";
            // 
            // Apply_BT
            // 
            this.Apply_BT.Location = new System.Drawing.Point(500, 32);
            this.Apply_BT.Name = "Apply_BT";
            this.Apply_BT.Size = new System.Drawing.Size(75, 23);
            this.Apply_BT.TabIndex = 4;
            this.Apply_BT.Text = "Apply";
            this.Apply_BT.Click += new System.EventHandler(this.Apply_BT_Click);
            // 
            // TwoWay_CB
            // 
            this.TwoWay_CB.AutoSize = true;
            this.TwoWay_CB.Location = new System.Drawing.Point(501, 94);
            this.TwoWay_CB.Name = "TwoWay_CB";
            this.TwoWay_CB.Size = new System.Drawing.Size(75, 18);
            this.TwoWay_CB.TabIndex = 5;
            this.TwoWay_CB.Text = "TwoWay";
            this.TwoWay_CB.UseVisualStyleBackColor = true;
            this.TwoWay_CB.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // ToTree
            // 
            this.ToTree.Location = new System.Drawing.Point(273, 32);
            this.ToTree.Name = "ToTree";
            this.ToTree.Size = new System.Drawing.Size(221, 358);
            this.ToTree.TabIndex = 8;
            // 
            // FromTree
            // 
            this.FromTree.Location = new System.Drawing.Point(12, 32);
            this.FromTree.Name = "FromTree";
            this.FromTree.Size = new System.Drawing.Size(222, 358);
            this.FromTree.TabIndex = 9;
            // 
            // simpleButton2
            // 
            this.simpleButton2.Location = new System.Drawing.Point(501, 61);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(75, 23);
            this.simpleButton2.TabIndex = 10;
            this.simpleButton2.Text = "Refresh";
            this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // SmartLinkForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(597, 421);
            this.Controls.Add(this.simpleButton2);
            this.Controls.Add(this.FromTree);
            this.Controls.Add(this.ToTree);
            this.Controls.Add(this.TwoWay_CB);
            this.Controls.Add(this.Apply_BT);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Name = "SmartLinkForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SmartLinkForm";
            ((System.ComponentModel.ISupportInitialize)(this.ToTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FromTree)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public class TreeNodeData
        {
            public uint ID { get; set; }
            public uint ParentID { get; set; }
            public string Name { get; set; }
            public bool IsChecked { get; set; }
        }
    }
}
