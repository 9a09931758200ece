using Jalvatia.Animation;
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using THREE;
using System.Linq;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// Station placed on a rail line by _lineID. On load it is added to the line's StationList and
    /// to each OCU's POList.
    /// </summary>
    public class RefAgvRailLineStation : RefStation
    {
        #region Common.3D View에서도 사용되는 NosataReference Data.

        /// <summary>
        /// LoadXml drops stations whose line is not yet in the dictionary, so lines must load
        /// before this.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 5;

        [Category("1. Node Info"), DisplayName("7.LstOCU"), Editor(typeof(RefOCU.CustomEditor), typeof(UITypeEditor))]
        public List<RefOCU> OCUList
        {
            get => _OCUList;
            set => _OCUList = value;
        }
        private List<RefOCU> _OCUList = new List<RefOCU>();

        [ReadOnly(true), Category("1. Node Info"), DisplayName("5.OCU ID"), Description("OCU Assigned ID")]
        public string OCUList_ID
        {
            get => _OcuList_ID;
            set => _OcuList_ID = value;
        }
        string _OcuList_ID = string.Empty;

        /// <summary>
        /// Without a setter, BayList and BayList_ID stay aligned only through AddBay, InitBayList
        /// and removeBayList. Assigning BayList_ID directly does not rebuild the list.
        /// </summary>
        public List<string> BayList
        {
            get { return _bayList; }
        }
        private List<string> _bayList = new List<string>();

        [Category("1. Node Info"), DisplayName("4.Bay ID"), Description("Bay List ID")]
        public string BayList_ID
        {
            get => _bayList_ID;
            set => _bayList_ID = value;
        }
        string _bayList_ID = string.Empty;

        #endregion
        [Category("1. Node Info"), DisplayName("6.NosendGoal")]
        public bool NoSendGoal
        {
            get { return _noSendGoal; }
            set { _noSendGoal = value; }
        }
        private bool _noSendGoal = false;

        [Category("1. Node Info"), DisplayName("8.BReverseReq")]
        [Description("When AGV should enter in reverse for Ready, Standby, Charge")]
        public bool BReverseReq
        {
            get => _bReverseReq;
            set => _bReverseReq = value;
        }

        bool _bReverseReq = new bool();


        #region Constructors

        public RefAgvRailLineStation()
        {

        }
        public RefAgvRailLineStation(string blockName, uint layerName, int type, uint lineID, Dictionary<uint, NodeReference> nodes, uint id = 0, string name = null) : base(blockName)
        {
            Node_Layer = layerName;
            _type = type;
            _lineID = lineID;
            if (id != 0)
                SetID(id);
            if (!string.IsNullOrEmpty(name))
                SetName(name);
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Reads every AgvRailLineStation row. Rows that throw, including a non-numeric OCU entry,
        /// are printed and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow dr in XmlDB.Instance.GetDataTablebyNodeName("AgvRailLineStation").Rows)
            {

                try
                {
                    string _name = TryGetString(dr, "_name", string.Empty);
                    int type = TryGetInt(dr, "_type", 0);
                    uint _lineID = TryGetUInt(dr, "_lineID", 0);
                    uint _id = TryGetUInt(dr, "_id", 0);
                    uint _layer = TryGetUInt(dr, "Node_Layer", 1);
                    Vector3 pos = TryGetPosition(dr, "Position", "0,0,0");
                    var _bayList_ID = TryGetString(dr, "_bayList_ID", string.Empty);
                    var _OcuList_ID = TryGetString(dr, "_OcuList_ID", string.Empty);
                    double distance = TryGetDouble(dr, "stationDistance", 0);

                    int parentID = TryGetInt(dr, "_parentID", -1);
                    List<RefOCU> OCUList = new List<RefOCU>();
                    List<string> bayList = new List<string>();
                    string removeData = string.Empty;

                    // Only the station and line IDs are offset here. OCU IDs are offset per entry
                    // below, and the parent is offset after the OCU loop.
                    if (IndexFactor != 0)
                    {
                        _id = _id + IndexFactor;
                        _lineID = _lineID + IndexFactor;
                    }
                    double stationSize = TryGetDouble(dr, "stationSize", 2);
                    RefAgvRailLineStation node = new RefAgvRailLineStation("AgvRailLineStation", _layer, type, _lineID, NodeReferenceByID, _id, _name);
                    node.stationSize = stationSize;

                    // "" and "0" entries are ignored. With IndexFactor 100, "3,0,7" gives
                    // OCUList_ID "103,107". The list's Count tells whether a comma is needed.
                    foreach (string OCUName in _OcuList_ID.Split(','))
                    {
                        if (!OCUName.Equals("") && !OCUName.Equals("0"))
                        {
                            //저장시에 정보 추가
                            if (OCUList.Count == 0)
                            {
                                removeData = (Convert.ToInt32(OCUName) + IndexFactor).ToString();
                            }
                            else
                            {
                                removeData = removeData + "," + (Convert.ToInt32(OCUName) + IndexFactor).ToString();
                            }


                            // An OCU not loaded yet gets a placeholder with the station's layer,
                            // so stations naming the same ID share one object.
                            if (!NodeReferenceByID.ContainsKey(uint.Parse(OCUName) + IndexFactor))
                            {
                                RefOCU tempOCU = new RefOCU("OCU");
                                tempOCU.SetID(uint.Parse(OCUName) + IndexFactor);
                                NodeReferenceByID.Add(tempOCU.ID, tempOCU);
                                tempOCU.Node_Layer = _layer;
                            }
                            OCUList.Add(NodeReferenceByID[uint.Parse(OCUName) + IndexFactor] as RefOCU);
                        }
                    }


                    foreach (string baySetting in _bayList_ID.Split(','))
                    {
                        if (baySetting != string.Empty)
                        {
                            bayList.Add(baySetting);
                        }
                    }

                    if (parentID != -1)
                        node.ParentID = parentID + (int)IndexFactor;

                    // Each OCU keeps a back reference in POList, which Delete relies on.
                    foreach (RefOCU refOCU in OCUList)
                    {
                        refOCU.POList.Add(node);
                    }

                    node.BayList_ID = _bayList_ID;
                    node.BayList.AddRange(bayList);
                    node.OCUList_ID = removeData;
                    node.OCUList = OCUList;
                    node.BReverseReq = NodeReference.TryGetBoolean(dr, "_bReverseReq", false);
                    node.ObjectColor = TryGetColor(dr);
                    node._noSendGoal = TryGetBoolean(dr, "_noSendGoal", false);
                    node.StationSize = TryGetDouble(dr, "stationSize", 1);
                    node.DistanceFromStart = distance;

                    // Without its line the station is not stored, and nothing is reported.
                    if (NodeReferenceByID.ContainsKey(_lineID))
                    {
                        (NodeReferenceByID[_lineID] as RefAgvRailLine).StationList.Add(node);
                        node.Translate(pos.X, pos.Y, pos.Z);
                        node.Position = pos; // Translate 는 블록(Eyeshot)만 옮김 : 편집기와 시뮬레이터는 Position 을 읽음


                        // A distance of 0, whether stored or missing, is recomputed from the
                        // line's start point when that point is loaded.
                        if (node.DistanceFromStart == 0
                        && NodeReferenceByID.ContainsKey((NodeReferenceByID[_lineID] as RefAgvRailLine).FromPointID))
                        {
                            if(NodeReferenceByID[(NodeReferenceByID[_lineID] as RefAgvRailLine).FromPointID] is RefPoint refPoint)
                            {
                                node.SetDistance(refPoint.Position);
                            }
                            
                        }


                        //SaveData 에만 있는 값을 할당한다.
                        if (NodeReferenceByID.ContainsKey((uint)node.ParentID) && NodeReferenceByID[(uint)node.ParentID] is RefAgvRailLines)
                        {
                            (NodeReferenceByID[(uint)node.ParentID] as RefAgvRailLines).CoupledModels.Add(node);
                        }
                        
                        

                        // A duplicate ID throws here and the row goes to the catch.
                        NodeReferenceByID.Add(node.ID, node);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds the comma-joined string, e.g. [B1, B2] gives "B1,B2" and an empty list gives
        /// "". It has to follow every change to _bayList.
        /// </summary>
        private void setStrBayList()
        {
            _bayList_ID = "";
            for (int i = 0; i < _bayList.Count; i++)
            {
                string bay = _bayList[i];
                if (i == 0)
                {
                    _bayList_ID = bay.ToString();
                }
                else
                {
                    _bayList_ID = _bayList_ID + "," + bay.ToString();
                }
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
            // List.Remove takes only the first matching entry.
            _bayList.Remove(bay);
            setStrBayList();
        }

        /// <summary>
        /// Reports ST03 when LineID is not in the dictionary. The parent name stays empty if the
        /// parent is missing, and this ID's entry in ErrorPos is overwritten.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {

            if (!nodeReferenceByID.ContainsKey(LineID))
            {
                var parentName = string.Empty;
                if(nodeReferenceByID.TryGetValue((uint)ParentID, out var parentNode))
                {
                    parentName = parentNode.Name;
                }
                // 라인이 설정되지 않는오류 발생.
                ErrorList.Add(new LogData()
                {
                    ErrorType = ERRORTYPE.ST03,
                    ID = ID,
                    Name = Name,
                    LogDetail = "설정 오류",
                    ParentNodeName = parentName,
                    Type = this.GetType().Name,
                    LayerName = Node_Layer
                });

                ErrorPos[ID] = ("Error Line ID", Position);
            }
        }

        /// <summary>
        /// Uses the same selection rules as RefAgvRailLine.Select: a single item returns itself, a
        /// selected parent returns null, and a fully selected point set promotes the group.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> removeFlag = new List<uint>();
            isMove = false;

            if (selectIDs.Count == 1)
            {
                removeFlag.Add(ID);
                return (this, removeFlag, isMove);
            }

            if (selectIDs.Contains((uint)this.ParentID))
            {
                return (null, removeFlag, isMove);
            }

            nodeReferenceByID.TryGetValue((uint)this.ParentID, out var parentLinesNode);
            if (parentLinesNode is RefAgvRailLines parentLines)
            {
                var pointIDs = parentLines.CoupledModels
                    .Where(model => model is RefAgvRailPoint)
                    .Select(model => model.ID)
                    .ToList();

                bool hasPoints = pointIDs.Any();
                bool allPointsSelected = pointIDs.All(id => selectIDs.Contains(id));

                if (!selectIDs.Contains(parentLinesNode.ID) && hasPoints && allPointsSelected)
                {
                    selectIDs.Add(parentLinesNode.ID);
                    isMove = true;
                    return (parentLinesNode, removeFlag, isMove);
                }
            }
            return (this, removeFlag, isMove);
        }

        /// <summary>
        /// Detaches the station from its group and from its line, unless the line is in the same
        /// delete batch. Find returns null when absent, and Remove(null) simply returns false.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);

            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parentNode);
            nodeReferenceByID.TryGetValue(_lineID, out NodeReference line);

            if (parentNode != null)
            {
                parentNode.CoupledModels.Remove(parentNode.CoupledModels.Find(x => x.ID == ID));
            }


            if (line != null && !deleteNodeIDs.Contains(line.ID))
            {
                (line as RefAgvRailLine).StationList.Remove((line as RefAgvRailLine).StationList.Find(x => x.ID == ID));

            }

            foreach (RefOCU refOCU in OCUList)
            {
                refOCU.POList.Remove(this);
                // An OCU left with no stations is removed from the dictionary but stays in this
                // station's OCUList.
                if (refOCU.POList.Count == 0)
                {
                    nodeReferenceByID.Remove(refOCU.ID);
                }
            }
        }

        /// <summary>
        /// A station never moves itself here. It records its current position once per ID and
        /// returns false.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(ID))
            {
                returnValues.Add(ID, Position);
            }
            return false;
        }

        /// <summary>
        /// Type and BReverseReq are set on the copy before base.Copy handles the shared fields.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefAgvRailLineStation();
            }
            RefAgvRailLineStation result = obj as RefAgvRailLineStation;
            result.Type = this.Type;
            result.BReverseReq = BReverseReq;

            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, result);
        }
        #endregion
    }
}
