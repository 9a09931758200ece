/*
 * A dialog that edits the ports of one equipment node, grouped into Top, Bottom, Left and Right
 * lists. The constructor copies the equipment's existing ports into _portLst and the four list
 * boxes, and locks object movement in the designer until the form closes. Adding a port builds a
 * temporary mesh and a RefPort, registers both with the designer's lookups and tree, then spreads
 * every port on that side evenly along the edge. Removing a port detaches its links in both
 * directions and drops its tree items before taking it out of the lists. _portLst is the form's
 * working set and becomes the equipment's PortList after the first add.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer.DataClass;
using Jalvatia.Designer.UI.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using THREE;

namespace Jalvatia.Designer.UI;
public class PortSettingForm : DevExpress.XtraEditors.XtraForm
{
    RefPortEquipment _eqp;
    ModelDesigner _designer;

    Mesh zcuGuide;
    /// <summary>
    /// Holds every port of the equipment, on all sides. The limit check and the count label use its
    /// size, and RealignPortsOnSide filters it by Side.
    /// </summary>
    List<RefPort> _portLst = new();
    Dictionary<uint, Mesh> _highlightedNodes = new Dictionary<uint, Mesh>();
    /// <summary>
    /// Tint passed to SetInstanceMesh for each newly added port mesh.
    /// </summary>
    THREE.Color color = new THREE.Color(0xFFDDEE);
    /// <summary>
    /// The cap is on the total across all four sides, not per side. With five ports anywhere, every
    /// Add button only shows the warning.
    /// </summary>
    const int MaxPortCount = 5;

    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.GroupControl groupControl1;
    private DevExpress.Utils.Layout.TablePanel PortTablePanel1;
    private DevExpress.XtraEditors.LabelControl PortList;
    private DevExpress.XtraEditors.LabelControl labelControl1;
    private DevExpress.XtraEditors.LabelControl labelControl3;
    private DevExpress.XtraEditors.LabelControl labelControl2;
    private DevExpress.XtraEditors.SimpleButton LeftAddBtn;
    private DevExpress.XtraEditors.SimpleButton TopRemoveBtn;
    private DevExpress.XtraEditors.SimpleButton TopAddBtn;
    private DevExpress.XtraEditors.SimpleButton LeftRemoveBtn;
    private DevExpress.XtraEditors.ListBoxControl TopList;
    private DevExpress.XtraEditors.SimpleButton RightRemoveBtn;
    private DevExpress.XtraEditors.SimpleButton BottomRemoveBtn;
    private DevExpress.XtraEditors.SimpleButton RightAddBtn;
    private DevExpress.XtraEditors.SimpleButton BottomAddBtn;
    private DevExpress.XtraEditors.ListBoxControl RightList;
    private DevExpress.XtraEditors.ListBoxControl BottomList;
    private DevExpress.XtraEditors.ListBoxControl LeftList;
    private DevExpress.XtraEditors.LabelControl EqpNameLabel;
    private DevExpress.XtraEditors.LabelControl PortCountLabel;

    /// <summary>
    /// InitializeComponent must run first because InitializeList and LabelSetting write into the
    /// list boxes and labels it creates.
    /// </summary>
    public PortSettingForm(RefPortEquipment eqp, ModelDesigner model)
    {
        InitializeComponent();
        _designer = model;
        _eqp = eqp;
        _designer.DESIGNER.SetCanMove(false);

        InitializeList();
        LabelSetting();
    }

    /// <summary>
    /// A port whose Side is none of the four exact strings is still added to _portLst and counted,
    /// but it appears in no list box. A null name shows as an empty row.
    /// </summary>
    private void InitializeList()
    {
        foreach (RefPort port in _eqp.PortList)
        {
            _portLst.Add(port);

            switch (port.Side)
            {
                case "Top":
                    TopList.Items.Add(port.Name ?? "");
                    break;
                case "Bottom":
                    BottomList.Items.Add(port.Name ?? "");
                    break;
                case "Left":
                    LeftList.Items.Add(port.Name ?? "");
                    break;
                case "Right":
                    RightList.Items.Add(port.Name ?? "");
                    break;
            }
        }
    }


    private void LabelSetting()
    {
        EqpNameLabel.Text = $"  {_eqp.Name}  (ID : {_eqp.ID})";
        PortCountLabel.Text = $"Port Count :  {_portLst.Count}     ";
    }


    /// <summary>
    /// Restores movement in the designer, pairing with the SetCanMove(false) call in the
    /// constructor.
    /// </summary>
    private void StopResetSettingForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        _designer.DESIGNER.SetCanMove(true);
    }

    #region 이벤트 핸들러
    /// <summary>
    /// Shared by all four Add buttons. The side and list box are picked from the sender's Name, so
    /// these strings must match the Name values set in InitializeComponent.
    /// </summary>
    private void AddBtn_Click(object sender, System.EventArgs e)
    {

        if (_portLst.Count >= MaxPortCount)
        {
            DevExpress.XtraEditors.XtraMessageBox.Show(this, $"Maximum creatable Ports: {MaxPortCount}",
                "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        string btnName = (sender as DevExpress.XtraEditors.SimpleButton).Name;
        string side = string.Empty;
        DevExpress.XtraEditors.ListBoxControl lstBox = null;

        switch (btnName)
        {
            case "TopAddBtn":
                side = "Top";
                lstBox = TopList;
                break;
            case "BottomAddBtn":
                side = "Bottom";
                lstBox = BottomList;
                break;
            case "LeftAddBtn":
                side = "Left";
                lstBox = LeftList;
                break;
            case "RightAddBtn":
                side = "Right";
                lstBox = RightList;
                break;
        }

        // The mesh gets the port's ID as SimID, and CreatesComplete copies the mesh's current
        // position onto the port. RealignPortsOnSide later overwrites that position.
        Mesh portMesh = _designer.DESIGNER.sm.AddPortTempMesh();
        RefPort port = new();

        _portLst.Add(port);

        portMesh.SimID = port.ID;
        // Node_Layer must be set before CreatesComplete, which looks up the floor tree item by
        // this layer. ParentID is needed so that method can attach the port to the equipment.
        port.Node_Layer = _eqp.Node_Layer;
        port.ParentID = (Int32)_eqp.ID;
        CreatesComplete(portMesh, port);

        // Side is set before RealignPortsOnSide because that method selects ports by Side from
        // _portLst.
        port.Side = side;
        _designer.DESIGNER.sm.SetInstanceMesh(portMesh, port.ID, color, _designer.DESIGNER);
        lstBox.Items.Add(port.Name ?? "");
        _eqp.PortList = _portLst;

        RealignPortsOnSide(side);

        // Port IDs are grouped under the equipment ID. The group's list is created on the first
        // port added to that equipment.
        if (!_designer.DESIGNER._GroupByChildID.ContainsKey(_eqp.ID))
        {
            _designer.DESIGNER._GroupByChildID.Add(_eqp.ID, new List<uint>());
        }
        _designer.DESIGNER._GroupByChildID[_eqp.ID].Add(port.ID);

        LabelSetting();
    }

    /// <summary>
    /// Shared by all four Remove buttons. The port is found by comparing the selected text with
    /// port names, so the first port with a matching name is the one removed.
    /// </summary>
    private void RemoveBtn_Click(object sender, System.EventArgs e)
    {
        if (_portLst.Count == 0)
        {
            DevExpress.XtraEditors.XtraMessageBox.Show(this, "No Port to delete.",
                "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        string btnName = (sender as DevExpress.XtraEditors.SimpleButton).Name;
        DevExpress.XtraEditors.ListBoxControl lstBox = null;

        switch (btnName)
        {
            case "TopRemoveBtn":
                lstBox = TopList;
                break;
            case "BottomRemoveBtn":
                lstBox = BottomList;
                break;
            case "LeftRemoveBtn":
                lstBox = LeftList;
                break;
            case "RightRemoveBtn":
                lstBox = RightList;
                break;
        }

        if (lstBox.SelectedItem == null)
        {
            DevExpress.XtraEditors.XtraMessageBox.Show(this, "No Port to delete.",
                "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        RefPort removePort = _portLst.FirstOrDefault(p => p.Name == lstBox.SelectedItem.ToString());

        // Links and tree items are cleared while the port is still referenced by its links. After
        // that, the tree is refreshed and the port is dropped from the list box, the form's list,
        // the equipment's list and the equipment's coupled models.
        RemovePort(removePort);
        _designer.RefrashDataInsertedTreeView();

        lstBox.Items.Remove(lstBox.SelectedItem);
        _portLst.Remove(removePort);
        _eqp.PortList.Remove(removePort);
        _eqp.CoupledModels.Remove(removePort);
        LabelSetting();
    }
    #endregion

    #region 함수
    /// <summary>
    /// Calls Delete on the port with its own ID, then handles both link directions. For links
    /// ending at the port, the link is removed from the source node's ToLinked. For links starting
    /// at the port, it is removed from the target node's FromLinked. Each link's designer reference
    /// and tree row are removed, and finally the port's own reference and row.
    /// </summary>
    private void RemovePort(RefPort port)
    {
        var insertedNodeDataSource = _designer.insertedNodeDataSource;
        List<NodeReference> nodes = new List<NodeReference>();
        List<uint> ids = new List<uint>();
        ids.Add(port.ID);
        port.Delete(_designer.NodeReferenceByID, ref nodes, ids);

        for (int i = 0; i < port.FromLinked.Count; i++)
        {
            RefLink refLink = port.FromLinked[i];
            NodeReference toNode = refLink.FromNode;
            toNode.ToLinked.Remove(refLink);

            _designer.RemoveObjReference(refLink);

            InsertTreeItem insertTreeItem = _designer.treeSourceBysimId[refLink.ID];

            if (insertTreeItem != null)
            {
                insertedNodeDataSource.Remove(insertTreeItem);
            }
        }

        for (int i = 0; i < port.ToLinked.Count; i++)
        {
            RefLink refLink = port.ToLinked[i];
            NodeReference fromNode = refLink.ToNode;//지워지는 객체에서 출발하는 공간 모델에서 지워지는 객체를 찾기
            fromNode.FromLinked.Remove(refLink);

            _designer.RemoveObjReference(refLink);

            InsertTreeItem insertTreeItem = _designer.treeSourceBysimId[refLink.ID];

            if (insertTreeItem != null)
            {
                insertedNodeDataSource.Remove(insertTreeItem);
            }
        }

        _designer.RemoveObjReference(port);
        InsertTreeItem findItem = _designer.treeSourceBysimId[port.ID];
        if (findItem != null)
        {
            insertedNodeDataSource.Remove(findItem);
        }

    }
    /// <summary>
    /// Returns at once if the node's ID is already registered, so a second call for the same node
    /// changes nothing.
    /// </summary>
    private void CreatesComplete(Object3D mesh, NodeReference node)
    {
        if (_designer.NodeReferenceByID.ContainsKey(node.ID))
            return;

        var position = mesh.Position;

        node.SetName("Port" + node.NodeGetOwnID(_designer.NodeReferenceByID)); // 도형의 CreatesComplete 와 같이 (이름 없는 포트는 시뮬레이터가 읽지 못함)
        node.ObjectColor = System.Drawing.Color.Transparent;
        // Mesh coordinates are scaled by 100 into stored units. For example, an X of 1.5 is stored
        // as 150, matching the division by 100 in RealignPortsOnSide.
        node.Position = new THREE.Vector3(position.X * 100, position.Y * 100, position.Z * 100);
        _designer.NodeReferenceByID.Add(node.ID, node);

        var nodeLayer = node.Node_Layer;

        // Finds the floor whose FloorNum equals the node's layer, then uses its key as the tree
        // parent and reads its FloorHeight. The type name with "Ref" removed becomes the category
        // text, so RefPort becomes "Port".
        var item = _designer.dicFloorTreeItem.FirstOrDefault(item => item.Value.FloorNum == nodeLayer);
        InsertTreeItem insertItem = new InsertTreeItem(node.Name, item.Key, node.GetType().Name.Replace("Ref", ""), _designer.dicFloorTreeItem[item.Key].FloorHeight, 1, node.ID, _designer);
        _designer.treeSourceBysimId.Add(node.ID, insertItem);
        _designer.treeSourceByTreeId.Add(insertItem.ID, insertItem);

        _designer.insertedNodeDataSource.Add(insertItem);

        //부모 연결
        if (node.ParentID != -1)
        {
            // The port is linked under the parent's tree item only if that item exists. It is
            // added to the parent's CoupledModels only if it is not already there, so the same
            // node is never added twice.
            uint parentId = (uint)node.ParentID;
            if (_designer.treeSourceBysimId.ContainsKey(parentId))
            {
                var parentItem = _designer.treeSourceBysimId[parentId];
                parentItem.childrenInCategory.Add(insertItem.ID, insertItem);
                insertItem.SetParentID(parentItem.ID, _designer);
            }


            if (_designer.NodeReferenceByID.ContainsKey(parentId)
                && !_designer.NodeReferenceByID[parentId].CoupledModels.Contains(node))
            {
                _designer.NodeReferenceByID[parentId].CoupledModels.Add(node);
            }


        }
        _designer.RefrashDataInsertedTreeView();
    }


    /// <summary>
    /// Splits the edge into count equal cells and puts one port at the centre of each cell. For
    /// example, a width of 400 becomes 4 after scaling; with two ports the X offsets are 4*0.5/2-2
    /// = -1 and 4*1.5/2-2 = 1. A Top port sits at height/2+5 above centre, and a Left port at
    /// width/2+5 left of centre.
    /// </summary>
    private void RealignPortsOnSide(string side)
    {
        var portsOnSide = _portLst.Where(p => p.Side == side).ToList();
        int count = portsOnSide.Count;
        if (count == 0)
            return;

        // Stored sizes and positions are divided by 100 into scene units; the final port position
        // is multiplied back by 100 when stored.
        float width = (float)_eqp.Width / 100;
        float height = (float)_eqp.Height / 100;
        var pos = _eqp.Position.Clone() / 100;

        for (int i = 0; i < count; i++)
        {
            var port = portsOnSide[i];
            var posPort = pos.Clone();

            switch (side)
            {
                case "Left":
                case "Right":
                    float offset_lr = height * (i + 0.5f) / count - height / 2;
                    posPort.Y += offset_lr;
                    posPort.X += (side == "Left") ? -(width / 2 + 5) : (width / 2 + 5);
                    break;

                case "Top":
                case "Bottom":
                    float offset_tb = width * (i + 0.5f) / count - width / 2;
                    posPort.X += offset_tb;
                    posPort.Y += (side == "Top") ? (height / 2 + 5) : -(height / 2 + 5);
                    break;
            }

            // Raises each port 5 units in Z, on top of the equipment's own Z.
            posPort.Z += 5;
            _designer.DESIGNER.ChangePos(port.ID, posPort);
            port.Position = posPort * 100;
        }
    }
    #endregion

    /// <summary>
    /// Disposes the component container when disposing is true, then lets the base form release its
    /// own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout: four list boxes in the top row, with an Add and a Remove button under
    /// each. All Add buttons share AddBtn_Click and all Remove buttons share RemoveBtn_Click, and
    /// the handlers rely on the Name values set here.
    /// </summary>
    private void InitializeComponent()
    {
        this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
        this.PortCountLabel = new DevExpress.XtraEditors.LabelControl();
        this.EqpNameLabel = new DevExpress.XtraEditors.LabelControl();
        this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
        this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
        this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        this.PortList = new DevExpress.XtraEditors.LabelControl();
        this.PortTablePanel1 = new DevExpress.Utils.Layout.TablePanel();
        this.RightList = new DevExpress.XtraEditors.ListBoxControl();
        this.BottomList = new DevExpress.XtraEditors.ListBoxControl();
        this.LeftList = new DevExpress.XtraEditors.ListBoxControl();
        this.TopList = new DevExpress.XtraEditors.ListBoxControl();
        this.RightRemoveBtn = new DevExpress.XtraEditors.SimpleButton();
        this.BottomRemoveBtn = new DevExpress.XtraEditors.SimpleButton();
        this.RightAddBtn = new DevExpress.XtraEditors.SimpleButton();
        this.BottomAddBtn = new DevExpress.XtraEditors.SimpleButton();
        this.LeftRemoveBtn = new DevExpress.XtraEditors.SimpleButton();
        this.LeftAddBtn = new DevExpress.XtraEditors.SimpleButton();
        this.TopRemoveBtn = new DevExpress.XtraEditors.SimpleButton();
        this.TopAddBtn = new DevExpress.XtraEditors.SimpleButton();
        ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
        this.groupControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.PortTablePanel1)).BeginInit();
        this.PortTablePanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.RightList)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.BottomList)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LeftList)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.TopList)).BeginInit();
        this.SuspendLayout();
        // 
        // groupControl1
        // 
        this.groupControl1.Controls.Add(this.PortCountLabel);
        this.groupControl1.Controls.Add(this.EqpNameLabel);
        this.groupControl1.Controls.Add(this.labelControl3);
        this.groupControl1.Controls.Add(this.labelControl2);
        this.groupControl1.Controls.Add(this.labelControl1);
        this.groupControl1.Controls.Add(this.PortList);
        this.groupControl1.Controls.Add(this.PortTablePanel1);
        this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.groupControl1.GroupStyle = DevExpress.Utils.GroupStyle.Light;
        this.groupControl1.Location = new System.Drawing.Point(0, 0);
        this.groupControl1.Name = "groupControl1";
        this.groupControl1.Size = new System.Drawing.Size(598, 258);
        this.groupControl1.TabIndex = 47;
        // 
        // PortCountLabel
        // 
        this.PortCountLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.PortCountLabel.Appearance.Options.UseFont = true;
        this.PortCountLabel.Dock = System.Windows.Forms.DockStyle.Right;
        this.PortCountLabel.Location = new System.Drawing.Point(589, 23);
        this.PortCountLabel.Name = "PortCountLabel";
        this.PortCountLabel.Size = new System.Drawing.Size(7, 16);
        this.PortCountLabel.TabIndex = 6;
        this.PortCountLabel.Text = "1";
        // 
        // EqpNameLabel
        // 
        this.EqpNameLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.EqpNameLabel.Appearance.Options.UseFont = true;
        this.EqpNameLabel.Dock = System.Windows.Forms.DockStyle.Left;
        this.EqpNameLabel.Location = new System.Drawing.Point(2, 23);
        this.EqpNameLabel.Name = "EqpNameLabel";
        this.EqpNameLabel.Size = new System.Drawing.Size(10, 19);
        this.EqpNameLabel.TabIndex = 5;
        this.EqpNameLabel.Text = "1";
        // 
        // labelControl3
        // 
        this.labelControl3.Location = new System.Drawing.Point(497, 69);
        this.labelControl3.Name = "labelControl3";
        this.labelControl3.Size = new System.Drawing.Size(50, 14);
        this.labelControl3.TabIndex = 4;
        this.labelControl3.Text = "Right List";
        // 
        // labelControl2
        // 
        this.labelControl2.Location = new System.Drawing.Point(343, 69);
        this.labelControl2.Name = "labelControl2";
        this.labelControl2.Size = new System.Drawing.Size(63, 14);
        this.labelControl2.TabIndex = 3;
        this.labelControl2.Text = "Bottom List";
        // 
        // labelControl1
        // 
        this.labelControl1.Location = new System.Drawing.Point(201, 69);
        this.labelControl1.Name = "labelControl1";
        this.labelControl1.Size = new System.Drawing.Size(44, 14);
        this.labelControl1.TabIndex = 2;
        this.labelControl1.Text = "Left List";
        // 
        // PortList
        // 
        this.PortList.Location = new System.Drawing.Point(53, 69);
        this.PortList.Name = "PortList";
        this.PortList.Size = new System.Drawing.Size(44, 14);
        this.PortList.TabIndex = 1;
        this.PortList.Text = "Top List";
        // 
        // PortTablePanel1
        // 
        this.PortTablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 3F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 3F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 3F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
        new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
        this.PortTablePanel1.Controls.Add(this.RightList);
        this.PortTablePanel1.Controls.Add(this.BottomList);
        this.PortTablePanel1.Controls.Add(this.LeftList);
        this.PortTablePanel1.Controls.Add(this.TopList);
        this.PortTablePanel1.Controls.Add(this.RightRemoveBtn);
        this.PortTablePanel1.Controls.Add(this.BottomRemoveBtn);
        this.PortTablePanel1.Controls.Add(this.RightAddBtn);
        this.PortTablePanel1.Controls.Add(this.BottomAddBtn);
        this.PortTablePanel1.Controls.Add(this.LeftRemoveBtn);
        this.PortTablePanel1.Controls.Add(this.LeftAddBtn);
        this.PortTablePanel1.Controls.Add(this.TopRemoveBtn);
        this.PortTablePanel1.Controls.Add(this.TopAddBtn);
        this.PortTablePanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.PortTablePanel1.Location = new System.Drawing.Point(2, 95);
        this.PortTablePanel1.Name = "PortTablePanel1";
        this.PortTablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
        new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 128F),
        new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F)});
        this.PortTablePanel1.Size = new System.Drawing.Size(594, 161);
        this.PortTablePanel1.TabIndex = 0;
        // 
        // RightList
        // 
        this.PortTablePanel1.SetColumn(this.RightList, 9);
        this.PortTablePanel1.SetColumnSpan(this.RightList, 2);
        this.RightList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.RightList.Location = new System.Drawing.Point(452, 3);
        this.RightList.Name = "RightList";
        this.PortTablePanel1.SetRow(this.RightList, 0);
        this.RightList.Size = new System.Drawing.Size(139, 122);
        this.RightList.TabIndex = 11;
        // 
        // BottomList
        // 
        this.PortTablePanel1.SetColumn(this.BottomList, 6);
        this.PortTablePanel1.SetColumnSpan(this.BottomList, 2);
        this.BottomList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.BottomList.Location = new System.Drawing.Point(302, 3);
        this.BottomList.Name = "BottomList";
        this.PortTablePanel1.SetRow(this.BottomList, 0);
        this.BottomList.Size = new System.Drawing.Size(140, 122);
        this.BottomList.TabIndex = 10;
        // 
        // LeftList
        // 
        this.PortTablePanel1.SetColumn(this.LeftList, 3);
        this.PortTablePanel1.SetColumnSpan(this.LeftList, 2);
        this.LeftList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.LeftList.Location = new System.Drawing.Point(153, 3);
        this.LeftList.Name = "LeftList";
        this.PortTablePanel1.SetRow(this.LeftList, 0);
        this.LeftList.Size = new System.Drawing.Size(139, 122);
        this.LeftList.TabIndex = 9;
        // 
        // TopList
        // 
        this.PortTablePanel1.SetColumn(this.TopList, 0);
        this.PortTablePanel1.SetColumnSpan(this.TopList, 2);
        this.TopList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.TopList.Location = new System.Drawing.Point(3, 3);
        this.TopList.Name = "TopList";
        this.PortTablePanel1.SetRow(this.TopList, 0);
        this.TopList.Size = new System.Drawing.Size(140, 122);
        this.TopList.TabIndex = 8;
        // 
        // RightRemoveBtn
        // 
        this.PortTablePanel1.SetColumn(this.RightRemoveBtn, 10);
        this.RightRemoveBtn.Location = new System.Drawing.Point(524, 133);
        this.RightRemoveBtn.Name = "RightRemoveBtn";
        this.PortTablePanel1.SetRow(this.RightRemoveBtn, 1);
        this.RightRemoveBtn.Size = new System.Drawing.Size(67, 23);
        this.RightRemoveBtn.TabIndex = 7;
        this.RightRemoveBtn.Text = "Remove";
        this.RightRemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
        // 
        // BottomRemoveBtn
        // 
        this.PortTablePanel1.SetColumn(this.BottomRemoveBtn, 7);
        this.BottomRemoveBtn.Location = new System.Drawing.Point(375, 133);
        this.BottomRemoveBtn.Name = "BottomRemoveBtn";
        this.PortTablePanel1.SetRow(this.BottomRemoveBtn, 1);
        this.BottomRemoveBtn.Size = new System.Drawing.Size(67, 23);
        this.BottomRemoveBtn.TabIndex = 6;
        this.BottomRemoveBtn.Text = "Remove";
        this.BottomRemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
        // 
        // RightAddBtn
        // 
        this.PortTablePanel1.SetColumn(this.RightAddBtn, 9);
        this.RightAddBtn.Location = new System.Drawing.Point(452, 133);
        this.RightAddBtn.Name = "RightAddBtn";
        this.PortTablePanel1.SetRow(this.RightAddBtn, 1);
        this.RightAddBtn.Size = new System.Drawing.Size(67, 23);
        this.RightAddBtn.TabIndex = 5;
        this.RightAddBtn.Text = "Add";
        this.RightAddBtn.Click += new System.EventHandler(this.AddBtn_Click);
        // 
        // BottomAddBtn
        // 
        this.PortTablePanel1.SetColumn(this.BottomAddBtn, 6);
        this.BottomAddBtn.Location = new System.Drawing.Point(302, 133);
        this.BottomAddBtn.Name = "BottomAddBtn";
        this.PortTablePanel1.SetRow(this.BottomAddBtn, 1);
        this.BottomAddBtn.Size = new System.Drawing.Size(67, 23);
        this.BottomAddBtn.TabIndex = 4;
        this.BottomAddBtn.Text = "Add";
        this.BottomAddBtn.Click += new System.EventHandler(this.AddBtn_Click);
        // 
        // LeftRemoveBtn
        // 
        this.PortTablePanel1.SetColumn(this.LeftRemoveBtn, 4);
        this.LeftRemoveBtn.Location = new System.Drawing.Point(225, 133);
        this.LeftRemoveBtn.Name = "LeftRemoveBtn";
        this.PortTablePanel1.SetRow(this.LeftRemoveBtn, 1);
        this.LeftRemoveBtn.Size = new System.Drawing.Size(67, 23);
        this.LeftRemoveBtn.TabIndex = 3;
        this.LeftRemoveBtn.Text = "Remove";
        this.LeftRemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
        // 
        // LeftAddBtn
        // 
        this.PortTablePanel1.SetColumn(this.LeftAddBtn, 3);
        this.LeftAddBtn.Location = new System.Drawing.Point(153, 133);
        this.LeftAddBtn.Name = "LeftAddBtn";
        this.PortTablePanel1.SetRow(this.LeftAddBtn, 1);
        this.LeftAddBtn.Size = new System.Drawing.Size(67, 23);
        this.LeftAddBtn.TabIndex = 2;
        this.LeftAddBtn.Text = "Add";
        this.LeftAddBtn.Click += new System.EventHandler(this.AddBtn_Click);
        // 
        // TopRemoveBtn
        // 
        this.PortTablePanel1.SetColumn(this.TopRemoveBtn, 1);
        this.TopRemoveBtn.Location = new System.Drawing.Point(76, 133);
        this.TopRemoveBtn.Name = "TopRemoveBtn";
        this.PortTablePanel1.SetRow(this.TopRemoveBtn, 1);
        this.TopRemoveBtn.Size = new System.Drawing.Size(67, 23);
        this.TopRemoveBtn.TabIndex = 1;
        this.TopRemoveBtn.Text = "Remove";
        this.TopRemoveBtn.Click += new System.EventHandler(this.RemoveBtn_Click);
        // 
        // TopAddBtn
        // 
        this.PortTablePanel1.SetColumn(this.TopAddBtn, 0);
        this.TopAddBtn.Location = new System.Drawing.Point(3, 133);
        this.TopAddBtn.Name = "TopAddBtn";
        this.PortTablePanel1.SetRow(this.TopAddBtn, 1);
        this.TopAddBtn.Size = new System.Drawing.Size(67, 23);
        this.TopAddBtn.TabIndex = 0;
        this.TopAddBtn.Text = "Add";
        this.TopAddBtn.Click += new System.EventHandler(this.AddBtn_Click);
        // 
        // PortSettingForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(598, 258);
        this.Controls.Add(this.groupControl1);
        this.Name = "PortSettingForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Port Setting Form";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StopResetSettingForm_FormClosing);
        ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
        this.groupControl1.ResumeLayout(false);
        this.groupControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.PortTablePanel1)).EndInit();
        this.PortTablePanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.RightList)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.BottomList)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LeftList)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.TopList)).EndInit();
        this.ResumeLayout(false);
    }
}
