/*
 * Models a point on an AGV rail network that carries assigned OCU nodes, bay IDs and two flags for
 * goal sending and reverse entry. LoadXml builds points from "AgvRailPoint" rows and offsets every
 * ID by IndexFactor. It also creates placeholder RefOCU nodes in the shared ID dictionary when
 * needed, adds the point to each OCU's POList and attaches it to a parent RefAgvRailLines. The bay
 * list and its comma-joined string are kept in step by the bay methods. Move shifts the point and
 * writes follow-up work for lines, links and bay settings into the caller's dictionaries, while
 * Select decides whether a multi-selection is promoted to the parent rail line.
 */
using Logger;
using THREE;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Jalvatia.Animation.User
{
    public class RefAgvRailPoint : RefPoint
    {
        #region Properties
        /// <summary>
        /// The setter only swaps the list reference and leaves OCUList_ID untouched, so ClearOCU
        /// and LoadXml assign both together.
        /// </summary>
        [Category("1. Node Info"), DisplayName("4.LstOCU"), Editor(typeof(RefOCU.CustomEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public List<RefOCU> OCUList
        {
            get
            {
                return _oCUList;
            }
            set
            {
                _oCUList = value;
            }
        }

        /// <summary>
        /// Has no setter, so the list is changed in place; AddBay, InitBayList and removeBayList
        /// rebuild BayList_ID after each change, but the AddRange in LoadXml does not.
        /// </summary>
        public List<String> BayList
        {
            get { return _bayList; }
        }

        /// <summary>
        /// Setting this string does not change BayList; CheckInteGrity parses its first
        /// comma-separated entry.
        /// </summary>
        [Category("1. Node Info"), DisplayName("2.Bay ID"), Description("Bay List ID")]
        public string BayList_ID
        {
            get { return _bayList_ID; }
            set { _bayList_ID = value; }
        }

        [Category("1. Node Info"), DisplayName("3.NosendGoal"), Description("NoSendGoal Setting")]
        public bool NoSendGoal
        {
            get
            {
                return _noSendGoal;
            }
            set
            {
                _noSendGoal = value;
            }
        }

        [ReadOnly(true), Category("1. Node Info"), DisplayName("4.OCU ID"), Description("OCU Assigned ID")]
        public string OCUList_ID
        {
            get
            {
                return _OcuList_ID;
            }
            set
            {
                _OcuList_ID = value;
            }
        }

        [Category("1. Node Info"), DisplayName("5.BReverseReq"), Description("When AGV should enter in reverse for Ready, Standby, Charge")]
        public bool BReverseReq
        {
            get { return _bReverseReq; }
            set { _bReverseReq = value; }
        }

        #endregion Properties

        #region Fields
        private List<RefOCU> _oCUList = new List<RefOCU>();
        private string _OcuList_ID = string.Empty;

        private List<String> _bayList = new List<String>();
        private string _bayList_ID = string.Empty;

        private bool _noSendGoal = false;
        private bool _bReverseReq = false;
        #endregion Fields

        #region Methods
        public RefAgvRailPoint()
        {

        }

        public RefAgvRailPoint(int type, uint id) : base(type, id)
        {

        }

        /// <summary>
        /// Fixes the parent at 9, the layer at 1 and the type at 0, whatever node the point is
        /// later attached to.
        /// </summary>
        public RefAgvRailPoint(uint id, string name, bool isACS) : base(id, name)
        {
            ParentID = 9;
            Node_Layer = 1;
            _type = 0;
        }

        /// <summary>
        /// Reads every "AgvRailPoint" row, builds one point per row and adds it to
        /// NodeReferenceByID; a failing row is reported and skipped, and loading goes on with the
        /// next row.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var oRows = XmlDB.Instance.GetDataTablebyNodeName("AgvRailPoint").Rows.OfType<DataRow>();
            foreach (DataRow row in oRows)
            {
                try
                {
                    string _name = TryGetString(row, "_name");
                    int _type = TryGetInt(row, "_type");

                    uint _id = TryGetUInt(row, "_id");
                    // A missing Node_Layer defaults to 1 and a missing _parentID to -1, which
                    // later means the point has no parent.
                    uint layer = TryGetUInt(row, "Node_Layer", 1);

                    int _parentID = TryGetInt(row, "_parentID", -1);

                    string _bayList_ID = TryGetString(row, "_bayList_ID");
                    string _OcuList_ID = TryGetString(row, "_OcuList_ID");

                    List<RefOCU> lstOcu = new();
                    string lstOcuStr = string.Empty;

                    List<string> LstBay = new();

                    #region for OCU Start
                    // Offsets the ID so several layouts can be merged, for example _id 5 with
                    // IndexFactor 1000 becomes 1005; OCU and parent IDs get the same offset.
                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                    }

                    RefAgvRailPoint agvRailPoint = new(_type, _id);
                    agvRailPoint.SetName(_name);

                    // Empty and "0" entries are skipped, so "3,0,7" with IndexFactor 100 gives
                    // lstOcuStr "103,107" and two OCU references.
                    foreach (string item in _OcuList_ID.Split(','))
                    {
                        if (!item.Equals("") && !item.Equals("0"))
                        {
                            // lstOcu.Count grows once per accepted entry, so only the first
                            // accepted ID is written without a leading comma.
                            if (lstOcu.Count == 0)
                            {
                                lstOcuStr = (Convert.ToInt32(item) + IndexFactor).ToString();
                            }
                            else
                            {
                                lstOcuStr += "," + (Convert.ToInt32(item) + IndexFactor).ToString();
                            }

                            // If no node has this ID yet, a RefOCU named "OCU" is created so the
                            // reference can still be resolved.
                            if (!NodeReferenceByID.ContainsKey(uint.Parse(item) + IndexFactor))
                            {
                                RefOCU node = new("OCU");
                                node.SetID(uint.Parse(item) + IndexFactor);
                                NodeReferenceByID.Add(node.ID, node);
                                node.Node_Layer = layer;
                            }

                            // The layer is overwritten with this point's layer even for OCU nodes
                            // that were already registered.
                            NodeReferenceByID[uint.Parse(item) + IndexFactor].Node_Layer = layer;
                            // The "as" cast gives null when the ID belongs to a node of another
                            // type; the POList access below then throws and the row is skipped by
                            // the catch.
                            lstOcu.Add(NodeReferenceByID[uint.Parse(item) + IndexFactor] as RefOCU);

                        }
                    }
                    #endregion end for OCU
                    // Only empty entries are dropped here; unlike OCU IDs, "0" is kept and no
                    // offset is applied.
                    foreach (string bay in _bayList_ID.Split(','))
                    {
                        if (bay != "")
                        {
                            LstBay.Add(bay);
                        }
                    }

                    #region for Bay Start
                    // Back-reference so each OCU lists the points that use it.
                    foreach (var item in lstOcu)
                    {
                        item.POList.Add(agvRailPoint);
                    }
                    agvRailPoint.Node_Layer = layer;

                    // The offset is added only to a real parent, so -1 stays -1.
                    if (_parentID != -1)
                    {
                        agvRailPoint.ParentID = _parentID + (int)IndexFactor;
                    }
                    agvRailPoint.OCUList_ID = lstOcuStr;
                    agvRailPoint.OCUList = lstOcu;

                    agvRailPoint.BayList_ID = _bayList_ID;
                    agvRailPoint.BayList.AddRange(LstBay);
                    #endregion end for Bay

                    agvRailPoint._noSendGoal = TryGetBoolean(row, "_noSendGoal");
                    agvRailPoint.ObjectColor = TryGetColor(row);

                    agvRailPoint.BReverseReq = TryGetBoolean(row, "_bReverseReq");

                    agvRailPoint.Position = TryGetPosition(row, "Position");

                    // The point is coupled only if its parent is already registered and is a rail
                    // line, so lines must be loaded before points for the coupling to happen.
                    if (NodeReferenceByID.ContainsKey((uint)agvRailPoint.ParentID))
                    {
                        if (NodeReferenceByID[(uint)agvRailPoint.ParentID] is RefAgvRailLines railLine)
                        {
                            railLine.CoupledModels.Add(agvRailPoint);
                        }
                    }

                    // Dictionary.Add throws on a duplicate ID; by then the point has already been
                    // added to its OCUs' POList and the line's CoupledModels.
                    NodeReferenceByID.Add(agvRailPoint.ID, agvRailPoint);

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

            }
        }

        /// <summary>
        /// Rebuilds BayList_ID from the list, for example ["A","B"] gives "A,B" and an empty list
        /// gives "".
        /// </summary>
        void setStrBayList()
        {
            _bayList_ID = "";
            for (int i = 0; i < _bayList.Count; i++)
            {
                string data = _bayList[i];
                if (i == 0) _bayList_ID = data.ToString();
                else _bayList_ID += "," + data.ToString();
            }
        }
        public void AddBay(string bay)
        {
            _bayList.Add(bay);
            setStrBayList();
        }
        public void InitBayList()
        {
            _bayList.Clear();
            setStrBayList();
        }
        public void removeBayList(string bay)
        {
            _bayList.Remove(bay);
            setStrBayList();
        }

        /// <summary>
        /// Resets both the list and its ID string; the OCUs' POList entries that point back here
        /// are not removed.
        /// </summary>
        public void ClearOCU()
        {
            OCUList = new List<RefOCU>();
            OCUList_ID = string.Empty;
        }

        /// <summary>
        /// Reports the point as isolated when it has no lines, or when one side is empty and the
        /// other has more than one line, unless one of the lines is two-way. For example, ToLine 0
        /// with two one-way FromLines is flagged, while ToLine 0 with a single FromLine is not.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            try
            {
                uint.TryParse(BayList_ID.Split(',')[0], out uint bayMasterID);

                if (ToLine.Count == 0 || FromLine.Count == 0)
                {
                    if ((ToLine.Count == 0 && FromLine.Count == 0) || ToLine.Count > 1 || FromLine.Count > 1)
                    {
                        var twoWayLines = ToLine.FindAll(x => x.IsTwoWay);
                        twoWayLines.AddRange(FromLine.FindAll(x => x.IsTwoWay));
                        if (twoWayLines.Count == 0)
                        {
                            ErrorList.Add(new LogData { ErrorType = ERRORTYPE.UNCONNECTED_POINT_ERROR, ID = ID, Name = Name, LogDetail = "고립된 포인트", ParentNodeName = GetParentNodeName(nodeReferenceByID), Type = GetType().Name, LayerName = Node_Layer });
                            // Keyed by ID, so checking the same point twice overwrites its entry
                            // instead of adding another.
                            ErrorPos[ID] = ("Error Point", Position);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so one bad point does not stop the rest of
                // the check.
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Returns false and changes nothing for a purely vertical shift such as (0,0,5); otherwise
        /// it moves the point and records follow-up work.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }

            Position += changePos;
            // Dictionary.Add throws if this ID is already present, so a point can be moved only
            // once per shared returnValues.
            returnValues.Add(ID, Position);

            // Lines whose endpoints are not RefPoint instances are skipped; MoveProcess recomputes
            // the others from both resolved endpoints.
            foreach (var line in FromLine)
            {
                if (nodeReferenceByID.ContainsKey(line.FromPointID))
                {
                    var from = nodeReferenceByID[line.FromPointID] as RefPoint;
                    if (from == null)
                        continue;

                    var to = nodeReferenceByID[line.ToPointID] as RefPoint;
                    if (to == null)
                        continue;

                    MoveProcess(line, from, to, returnValues, returnData);
                }
            }

            foreach (var line in ToLine)
            {
                if (nodeReferenceByID.ContainsKey(line.FromPointID))
                {
                    var from = nodeReferenceByID[line.FromPointID] as RefPoint;
                    if (from == null)
                        continue;

                    var to = nodeReferenceByID[line.ToPointID] as RefPoint;
                    if (to == null)
                        continue;

                    MoveProcess(line, from, to, returnValues, returnData);
                }
            }

            // Each link queues a "MoveLink" entry with its (from, to) node ID pair under the
            // link's ID, and the list is created on first use.
            foreach (var linked in FromLinked)
            {
                var tuple = ValueTuple.Create(linked.FromNode.ID, linked.ToNode.ID);
                var valueTuple = ValueTuple.Create("MoveLink", tuple as object);

                if (!returnData.ContainsKey(linked.ID))
                {
                    returnData[linked.ID] = [];
                }

                returnData[linked.ID].Add(valueTuple);
            }

            foreach (var linked in ToLinked)
            {
                var tuple = ValueTuple.Create(linked.FromNode.ID, linked.ToNode.ID);
                var valueTuple = ValueTuple.Create("MoveLink", tuple as object);

                if (!returnData.ContainsKey(linked.ID))
                {
                    returnData[linked.ID] = [];
                }

                returnData[linked.ID].Add(valueTuple);
            }

            // Any point with bays appends a "BaySetting" entry with a null payload under the
            // shared key 0, so moving several such points adds one entry each.
            if (BayList.Count > 0)
            {
                if (!returnData.ContainsKey(0u))
                {
                    returnData[0] = [];
                }

                returnData[0u].Add(ValueTuple.Create("BaySetting", null as object));
            }

            return true;
        }

        /// <summary>
        /// Empty override: deleting this point adds nothing to returnValues.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
        }

        // 캐러셀 드럼 만들 때, navi로 만들 오브젝트가 AVG_Rail_Point 혼자 선택됐는지 확인하는 함수
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            // Filled only when a single item is selected; every other return hands back an empty
            // list.
            var coupledModelIDs = new List<uint>();

            // 선택된 포인트가 하나만 있는 경우, 해당 포인트만 반환
            if (selectIDs.Count == 1)
            {
                coupledModelIDs.Add(ID);
                return (this, coupledModelIDs, isMove);
            }

            // 선택된 객체 셋에 부모 객체가 이미 포함되어 있으면 하위 객체 선택 불가
            if (selectIDs.Contains((uint)ParentID))
            {
                // Returns no node when the parent is already selected, so the point is not handled
                // apart from its line.
                return (null, coupledModelIDs, isMove);
            }

            // If the parent is missing, parentNode stays null, the pattern match below fails and
            // the point is returned as it is.
            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parentNode);

            // 선택된 포인트가 라인 안의 포인트일 시, 상위 라인에 속한 모델들이 모두 선택됐는지 확인
            if (parentNode is RefAgvRailLines railLine)
            {
                var railPointIDs = railLine.CoupledModels
                    .Where(model => model is RefAgvRailPoint)
                    .Select(model => model.ID)
                    .ToList();

                // railPointIDs에 저장된 point 개수가 0이 아니고, railpointID Set 에 속한 모든 point가 selectIDs에 포함돼있는지 확인
                if (!selectIDs.Contains((uint)parentNode.ID) && railPointIDs.Any() && railPointIDs.All(id => selectIDs.Contains(id)))
                {
                    // Changes the caller's selection list in place.
                    selectIDs.Add((uint)parentNode.ID); // 라인도 select 목록에 추가
                    isMove = true; // 라인을 옮길 수 있도록 에러 출력 방지

                    return (parentNode, coupledModelIDs, isMove);
                }
            }

            return (this, coupledModelIDs, isMove);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefAgvRailPoint();

            var newObj = obj as RefAgvRailPoint;

            // A point without a parent is returned as a fresh default object and the base copy is
            // skipped.
            if (ParentID == -1)
                return newObj;

            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newObj);
        }

        [StorableAttrubute(false)]
        public static int LoadLevel = 2;

        #endregion Methods
    }
}
