/*
 * Models a stocker as a node that can be laid out, loaded, moved, copied, deleted and restored.
 * Rack and aisle dimensions are kept internally multiplied by SettingList.Instance.UnitMaching and
 * shown divided by it, and the enum settings are kept as strings. LoadXml builds one RefStocker
 * per row of the "Stocker" table and shifts every ID by an index factor. Move, Copy, Delete and
 * DeleteUndo_Connect each act on the stocker together with its CoupledModels, so cranes, racks and
 * rail stations follow the stocker through each edit. Move also reports the links it shifts
 * through the shared returnData map.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using THREE;
using Logger;
using Jalvatia.UI.Base;
using DevExpress.Utils;
using DevExpress.Data.Filtering;
using Jalvatia.Model.Base;
using Jalvatia.Database;

namespace Jalvatia.Animation.User
{
    public class RefStocker : NodeReference
    {
        #region 인스턴스 변수
        /// <summary>
        /// Rotation of the node; it is hidden from the property grid, copied by Copy and read from
        /// the "_radian" column.
        /// </summary>
        private double _radian = 0.0;
        private uint _standardTime = 3;
        /// <summary>
        /// Holds an enum name rather than the enum itself; the DoubleDeepType getter parses it, so
        /// any text that is not a DOUBLEDEEP_TYPE name makes that getter throw.
        /// </summary>
        private String _doubleDeepType = DOUBLEDEEP_TYPE.TIMING_COUNTING_STANDARD.ToString();
        private bool _isdoubleDeep = false;
        /// <summary>
        /// Same string-backed scheme as _doubleDeepType, parsed into RACK_USING on each read.
        /// </summary>
        private String _rackUsing = RACK_USING.Floor.ToString();
        private int _rackHeight = 1;
        private int _rackWidth = 1;
        /// <summary>
        /// The three rack sizes and the aisle width below hold the already scaled value. With
        /// UnitMaching 1000, a grid entry of 1.31 is stored as 1310.
        /// </summary>
        private double _rackSizeHeight = 1310;
        private double _rackSizeWidth = 1630;
        private double _rackSizeDepth = 1495;
        private double _rackAisleWidth = 0;
        /// <summary>
        /// The constructors set this and _rackSize to empty lists, so after construction they are
        /// not null.
        /// </summary>
        private List<ZoneClass> _zone;
        private List<RackSizeClass> _rackSize;

        private string _zoneString = string.Empty;
        private string _rackSizeString = string.Empty;
        /// <summary>
        /// Rack links read from the row; LoadXml shifts them by the same index factor as the
        /// stocker's own ID.
        /// </summary>
        private uint _leftRackId = 0;
        private uint _rightRackId = 0;
        #endregion 인스턴스 변수
        #region Property

        #region 레벨
        [StorableAttrubute(false)]
        public static int LoadLevel = 0;
        public static int CraneCount = 1;
        public static int RacksCount = 2;
        #endregion 레벨

        #region 프로퍼티
        #region 공통 프로퍼티
        [Category("1. Node Info")]
        [DisplayName("1.RackUsing")]
        [Description("랙 사용 타입(시작점-끝점 기준 방향)")]
        public RACK_USING RackUsing
        {
            // Enum.Parse is case-sensitive here and throws for an empty string or an unknown name.
            get { return (RACK_USING)Enum.Parse(typeof(RACK_USING), _rackUsing); }
            set { _rackUsing = value.ToString(); }
        }

        [Category("1. Node Info")]
        [DisplayName("2.Total Height(ea)")]
        [Description("랙 높이")]
        public int RackHeight
        {
            get { return _rackHeight; }
            set { _rackHeight = value; }
        }
        [Category("1. Node Info")]
        [DisplayName("2.Total Width(ea)")]
        [Description("랙 길이")]
        public int RackWidth
        {
            get { return _rackWidth; }
            set { _rackWidth = value; }
        }
        [Category("1. Node Info")]
        [Description("노드의 회전 값")]
        [Browsable(false)]
        public double Radian
        {
            get { return _radian; }
            set { _radian = value; }
        }

        [Category("2. Logic Info")]
        [Description("더블딥 유무")]
        public bool IsDoubleDeep
        {
            get { return _isdoubleDeep; }
            set { _isdoubleDeep = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("3.Rack HeightSize | ( millimeter )")]
        [UnitVariable(true)]
        public double RackSizeHeight
        {
            // Divides on read and multiplies on write with the current UnitMaching. A value
            // written and read back under the same setting is unchanged, but changing the setting
            // in between changes what is shown.
            get { return _rackSizeHeight / SettingList.Instance.UnitMaching; }
            set { _rackSizeHeight = value * SettingList.Instance.UnitMaching; }
        }

        [Category("1. Node Info")]
        [DisplayName("3.Rack WidthSize | ( millimeter )")]
        [UnitVariable(true)]
        public double RackSizeWidth
        {
            get { return _rackSizeWidth / SettingList.Instance.UnitMaching; }
            set { _rackSizeWidth = value * SettingList.Instance.UnitMaching; }
        }

        [Category("1. Node Info")]
        [DisplayName("3.Rack DepthSize | ( millimeter )")]
        [UnitVariable(true)]
        public double RackSizeDepth
        {
            get { return _rackSizeDepth / SettingList.Instance.UnitMaching; }
            set { _rackSizeDepth = value * SettingList.Instance.UnitMaching; }
        }
        [Category("1. Node Info")]
        [DisplayName("4.Aisle Width | ( millimeter )")]
        [Description("크레인의 크기를 제외한 복도 너비를 나타냅니다.")]
        [UnitVariable(true)]
        public double RackAisleWidth
        {
            get { return _rackAisleWidth / SettingList.Instance.UnitMaching; }
            set { _rackAisleWidth = value * SettingList.Instance.UnitMaching; }
        }

        [Category("2. Logic Info")]
        [Description("더블딥 기준시간")]
        [DisplayName("StandardTime | ( hour )")]
        public uint StandardTime
        {
            get { return _standardTime; }
            set { _standardTime = value; }
        }

        [Category("2. Logic Info")]
        [Description("더블딥 시간동기화 기준")]
        public DOUBLEDEEP_TYPE DoubleDeepType
        {
            get { return (DOUBLEDEEP_TYPE)Enum.Parse(typeof(DOUBLEDEEP_TYPE), _doubleDeepType); }
            set { _doubleDeepType = value.ToString(); }
        }

        public string ZoneString
        {
            get { return _zoneString; }
            set { _zoneString = value; }
        }

        public string RackSizeString
        {
            get { return _rackSizeString; }
            set { _rackSizeString = value; }
        }

        public uint LeftRackId
        {
            get { return _leftRackId; }
            set { _leftRackId = value; }
        }
        public uint RightRackId
        {
            get { return _rightRackId; }
            set { _rightRackId = value; }
        }

        [Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("ZoneSetting")]
        [ReadOnly(true)]
        public List<ZoneClass> Zone
        {
            get { return _zone; }
            set { _zone = value; }
        }

        [Editor(typeof(OpenFileDialogEditor), typeof(UITypeEditor))]
        [Category("1. Node Info")]
        [DisplayName("RackSizeSetting")]
        [ReadOnly(true)]
        public List<RackSizeClass> RackSize
        {
            get { return _rackSize; }
            set { _rackSize = value; }
        }

        #endregion 공통 프로퍼티  
        #endregion 프로퍼티

        #region 생성자
        public RefStocker()
        {
            // -1 is the "no parent" marker that LoadXml tests before applying the index factor.
            ParentID = -1;
            this.Zone = new List<ZoneClass>();
            this.RackSize = new List<RackSizeClass>();
        }

        public RefStocker(string blockName) : base(blockName)
        {
            ParentID = -1;

            this.Zone = new List<ZoneClass>();
            this.RackSize = new List<RackSizeClass>();
        }
        #endregion 생성자
        #endregion Property
        #region 스태틱 함수
        #region LoadXML
        /// <summary>
        /// IndexFactor shifts the IDs so that a second load does not collide with nodes already in
        /// NodeReferenceByID. A factor of 0 keeps the stored IDs.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("Stocker").Rows)
            {
                string strName = TryGetString(row, "_name");
                uint id = TryGetUInt(row, "_id");
                var parentID = TryGetInt(row, "_parentID");

                uint leftRackID = TryGetUInt(row, "_leftRackId");
                uint rightRackID = TryGetUInt(row, "_rightRackId");

                // The addition is uint arithmetic, so a stored ID of 5 with factor 1000 becomes
                // 1005. ID, parent and both rack links are shifted together so the references stay
                // consistent.
                if (IndexFactor != 0)
                {
                    id += IndexFactor;
                    leftRackID += IndexFactor;
                    rightRackID += IndexFactor;
                }

                var block = new RefStocker(strName);
                var zone = new List<ZoneClass>();
                var rackSize = new List<RackSizeClass>();

                // A parent of -1 is left as the constructor's -1, so the marker is never offset
                // into a real ID.
                if (parentID != -1)
                {
                    block.ParentID = parentID + (int)IndexFactor;
                }


                block._rackSizeString = TryGetString(row, "_rackSizeString");
                block._zoneString = TryGetString(row, "_zoneString");
                // The zone text is always parsed, while the rack size text below is parsed only
                // when it is not empty. An empty _rackSizeString leaves RackSize as a new empty
                // list.
                zone = ZoneClass.SetValuesFromString(block._zoneString);
                block._rackHeight = TryGetInt(row, "_rackHeight", 1);
                block._rackWidth = TryGetInt(row, "_rackWidth", 1);
                block.Radian = TryGetDouble(row, "_radian");
                if (block._rackSizeString != string.Empty)
                {
                    rackSize = RackSizeClass.SetValuesFromString(block._rackSizeString);
                }
                block.Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                block.Zone = zone;
                block.RackSize = rackSize;
                block._isdoubleDeep = TryGetBoolean(row, "_isdoubleDeep");
                block._standardTime = TryGetUInt(row, "_standardTime", 3);
                block._doubleDeepType = TryGetString(row, "_doubleDeepType", DOUBLEDEEP_TYPE.TIMING_COUNTING_STANDARD.ToString()); ;
                block._rackUsing = TryGetString(row, "_rackUsing", RACK_USING.Floor.ToString());
                block._leftRackId = leftRackID;
                block._rightRackId = rightRackID;
                // These go through the scaling setters, so the stored value is the column value
                // times UnitMaching. The defaults 1310, 1630 and 1495 match the field
                // initialisers.
                block.RackAisleWidth = TryGetDouble(row, "_rackAisleWidth");
                block.RackSizeHeight = TryGetDouble(row, "_rackSizeHeight", 1310);
                block.RackSizeWidth = TryGetDouble(row, "_rackSizeWidth", 1630);
                block.RackSizeDepth = TryGetDouble(row, "_rackSizeDepth", 1495);
                block.Position = TryGetPosition(row, "Position");
                block.ObjectColor = TryGetColor(row);
                block.SetID(id);
                block.SetName(strName);
                // Dictionary.Add throws if the shifted ID is already present, which stops the load
                // at that row.
                NodeReferenceByID.Add(block.ID, block);
            }
        }
        #endregion LoadXML
        #endregion 스태틱 함수
        #region 함수
        /// <summary>
        /// A delta with X and Y both zero and Z non-zero is refused with false and nothing moves.
        /// An all-zero delta passes the test, moves every node by nothing and returns true.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }
            // Each coupled node is shifted by the same delta, and every link touching it is queued
            // under the link's ID with tag "MoveLink" and the (from, to) node IDs. A link joining
            // two coupled nodes is met from both ends and so gets two entries.
            foreach (NodeReference Node in this.CoupledModels)
            {
                Node.Position += changePos;

                foreach (RefLink link in Node.FromLinked)
                {
                    (uint fromNode, uint toNode) values = (link.FromNode.ID, link.ToNode.ID);
                    (string TAG, object Data) datas = ("MoveLink", values);
                    // Creates the list on first use, so several nodes or calls can append to the
                    // same link's entry list.
                    if (returnData.ContainsKey(link.ID) == false)
                    {
                        returnData[link.ID] = new List<(string TAG, object Data)>();
                    }

                    returnData[link.ID].Add(datas);
                }

                foreach (RefLink link in Node.ToLinked)
                {
                    (uint fromNode, uint toNode) values = (link.FromNode.ID, link.ToNode.ID);
                    (string TAG, object Data) datas = ("MoveLink", values);
                    if (returnData.ContainsKey(link.ID) == false)
                    {
                        returnData[link.ID] = new List<(string TAG, object Data)>();
                    }

                    returnData[link.ID].Add(datas);
                }

                // Only when isUpdate is set, cranes and racks also get a "CraneRackPosition" entry
                // carrying the raw delta, keyed by their own node ID.
                if (isUpdate == true)
                {
                    if (Node is RefStockerCrane || Node is RefStockerRack)
                    {
                        (string TAG, Vector3 TransValue) datas = ("CraneRackPosition", changePos);
                        if (returnData.ContainsKey(Node.ID) == false)
                        {
                            returnData[Node.ID] = new List<(string TAG, object Data)>();
                        }

                        returnData[Node.ID].Add(datas);
                    }
                }
            }

            // The stocker moves after its coupled nodes, using the same delta, so the group keeps
            // its relative layout.
            this.Position = this.Position + changePos;
            return true;
        }

        /// <summary>
        /// When obj is null a fresh RefStocker is made. A caller can instead pass an existing
        /// instance to be filled.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefStocker();
            }

            var rst = obj as RefStocker;
            rst.Radian = this.Radian;
            rst.IsDoubleDeep = this.IsDoubleDeep;
            rst.StandardTime = this.StandardTime;
            rst.DoubleDeepType = this.DoubleDeepType;
            rst.RackUsing = this.RackUsing;
            rst.RackHeight = this.RackHeight;
            rst.RackWidth = this.RackWidth;
            // Read through the getter and written through the setter, so the scaled value is
            // divided and then multiplied by the same UnitMaching. It comes out as the original
            // stored value apart from floating point rounding.
            rst.RackSizeHeight = this.RackSizeHeight;
            rst.RackSizeWidth = this.RackSizeWidth;
            rst.RackSizeDepth = this.RackSizeDepth;
            rst.RackAisleWidth = this.RackAisleWidth;
            // Assigns the same List instances, so the copy and the original share one Zone list
            // and one RackSize list, and edits to either list show in both.
            rst.Zone = this.Zone;
            rst.ZoneString = this.ZoneString;
            rst.RackSize = this.RackSize;
            rst.RackSizeString = this.RackSizeString;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, rst);

            // Each coupled model creates its own new object (null obj) and records itself in
            // CopiedNodeByOriID.
            for (int i = 0; i < CoupledModels.Count; i++)
            {
                CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, null);
            }

            // Runs only after every coupled model is copied, so CopiedNodeByOriID already holds
            // the copies when each rail station is relinked. The key is the original ID, looked up
            // in nodeReferenceByID to pass the original station alongside its copy. A missing key
            // throws KeyNotFoundException.
            foreach (var v in CopiedNodeByOriID)
            {
                if (v.Value is RefStockerRailStation rail)
                {
                    rail.SetRackIDText(nodeReferenceByID[v.Key] as RefStockerRailStation, CopiedNodeByOriID);
                }
            }

            return rst;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {

            // After the base delete, every coupled model is appended to returnValues so the caller
            // handles it along with the stocker.
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            foreach (var node in CoupledModels)
            {
                returnValues.Add(node);
            }
        }

        /// <summary>
        /// Puts the coupled models and then the stocker back into nodeReferenceByID and returns the
        /// restored IDs in that order.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> ForEventFactoryRestore = new List<uint>();
            try
            {
                foreach (var node in CoupledModels)
                {
                    // Dictionary.Add throws on an ID that is already present. The catch below logs
                    // the error, but nodes added before the failure stay registered and stay in
                    // the returned list, while the rest, including the stocker, are skipped.
                    nodeReferenceByID.Add(node.ID, node);
                    ForEventFactoryRestore.Add(node.ID);
                }

                nodeReferenceByID.Add(this.ID, this);
                ForEventFactoryRestore.Add(this.ID);
            }
            catch (Exception ee) { ErrorLogger.SaveLog(ee); }
            return ForEventFactoryRestore;
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }
        #endregion 함수
    }
}
