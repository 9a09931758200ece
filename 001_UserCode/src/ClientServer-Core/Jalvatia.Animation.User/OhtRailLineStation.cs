/*
 * Models a station placed on an OHT rail line, carrying ZCU membership and a bay list, each
 * mirrored as a comma-joined ID string. LoadXml reads "OhtRailLineStation" rows, offsets their
 * IDs, and creates placeholder RefZCU nodes for ZCU IDs it has not seen. It links the station into
 * each ZCU's POList, its line's StationList and its parent group's CoupledModels, and registers
 * only stations whose line is already loaded. Delete undoes those links and drops any ZCU left
 * with no stations, Move never shifts the station, and Copy clones only stations that belong to a
 * group.
 */
using ExcelDataReader;
using Jalvatia.Animation;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.ComponentModel;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefOhtRailLineStation : RefStation
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 5;

        /// <summary>
        /// Setting ZCUList does not rebuild _ZcuList_ID, so LoadXml assigns both.
        /// </summary>
        private List<RefZCU> _ZCUList = new List<RefZCU>();
        private String _ZcuList_ID = string.Empty;

        /// <summary>
        /// AddBay, InitBayList and removeBayList keep _bayList_ID in step with this list. The
        /// BayList getter returns the live list, so AddRange on it bypasses that sync.
        /// </summary>
        private List<String> _bayList = new List<string>();
        private String _bayList_ID = string.Empty;

        private bool _noSendGoal;

        /// <summary> ZCU List </summary>
        public List<RefZCU> ZCUList { get => _ZCUList; set => _ZCUList = value; }

        /// <summary> ZCU List 지령 ID </summary>
        [System.ComponentModel.ReadOnly(true)]
        public string ZCUList_ID
        {
            get => _ZcuList_ID;
            set => _ZcuList_ID = value;
        }

        /// <summary> 평면으로 변환된 Bay ID List </summary>
        public List<string> BayList => _bayList;

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("4.Bay ID")]
        [System.ComponentModel.Description("Bay 리스트 ID")]
        /// <summary> Bay ID List </summary>
        public string BayList_ID
        {
            get => _bayList_ID;
            set => _bayList_ID = value;
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("5.NosendGoal")]
        /// <summary> Station No-Send-Goal </summary>
        public bool NoSendGoal
        {
            get => _noSendGoal;
            set => _noSendGoal = value;
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("6.ZCU Setting")]
        [System.ComponentModel.ReadOnly(true)]
        public string ZCUSetting { get; set; }

        public RefOhtRailLineStation() : base()
        {
        }

        /// <summary>
        /// Stores the layer, the station type and the owning line ID. The station is not added to
        /// the line's StationList here; LoadXml does that. An id of 0 or an empty name keeps the
        /// base defaults.
        /// </summary>
        public RefOhtRailLineStation(string blockName, uint layerName, int type, uint lineID, Dictionary<uint, NodeReference> nodes, uint id = 0, string name = null) : base(blockName)
        {
            Node_Layer = layerName;
            _type = type;
            _lineID = lineID;

            if (id != 0)
                SetID(id);
            if (!String.IsNullOrEmpty(name))
                SetName(name);
        }

        /// <summary>
        /// Each row is handled inside its own try, so a malformed row (for example a non-numeric
        /// ZCU entry, which makes the conversions throw FormatException) is written to the console
        /// and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("OhtRailLineStation");
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Point Info
                    string name = TryGetString(row, "_name", string.Empty);
                    int type = TryGetInt(row, "_type");
                    uint lineID = TryGetUInt(row, "_lineID", 0);
                    uint id = TryGetUInt(row, "_id", 0);
                    uint layer = TryGetUInt(row, "Node_Layer", 1);
                    THREE.Vector3 position = TryGetPosition(row, "Position", "0,0,0");
                    int parentID = TryGetInt(row, "_parentID", -1);
                    List<RefZCU> zculist = new List<RefZCU>();
                    List<string> bayList = new List<string>();
                    string zculistid = string.Empty;
                    string baylistid = TryGetString(row, "_bayList_ID", string.Empty); // 쉼표(,) 로 분리 변경해서 내부저장 함
                    String strZcuListID = TryGetString(row, "_ZcuList_ID", string.Empty);
                    double distance = TryGetDouble(row, "stationDistance", 0);


                    // The same offset is applied to the ZCU IDs and the parent ID further down,
                    // keeping every cross-reference in the merged layout consistent.
                    if (IndexFactor != 0)
                    {
                        id = id + IndexFactor;
                        lineID = lineID + IndexFactor;
                    }

                    // Station Info
                    RefOhtRailLineStation refStation = new RefOhtRailLineStation("OhtRailLineStation", layer, type, lineID, NodeReferenceByID, id, name);

                    // Empty entries and "0" are ignored. With IndexFactor 100, "3,0,7" yields
                    // zculistid "103,107" and links ZCU nodes 103 and 107.
                    foreach (String strzculist in strZcuListID.Split(','))
                    {
                        if (!strzculist.Equals(string.Empty) && !strzculist.Equals("0"))
                        {
                            // This check runs before the Add below, so the first kept entry starts
                            // the string with no leading comma.
                            if (zculist.Count == 0)
                            {
                                zculistid = (Convert.ToInt32(strzculist) + IndexFactor).ToString();
                            }
                            else
                            {
                                zculistid = zculistid + "," + (Convert.ToInt32(strzculist) + IndexFactor).ToString();
                            }
                            // An unknown ZCU ID gets a bare RefZCU registered on the station's
                            // layer. Later rows naming the same ID reuse that node instead of
                            // creating another.
                            if (!NodeReferenceByID.ContainsKey(UInt32.Parse(strzculist) + IndexFactor))
                            {
                                RefZCU refzcu = new RefZCU("ZCU");
                                refzcu.SetID(UInt32.Parse(strzculist) + IndexFactor);
                                NodeReferenceByID.Add(refzcu.ID, refzcu);
                                refzcu.Node_Layer = layer;
                            }

                            zculist.Add(NodeReferenceByID[UInt32.Parse(strzculist) + IndexFactor] as RefZCU);
                        }
                    }
                    foreach (String baystr in baylistid.Split(','))
                    {
                        if (baystr != string.Empty)
                        {
                            bayList.Add(baystr);
                        }
                    }
                    if (parentID != -1)
                        refStation.ParentID = parentID + (int)IndexFactor;

                    // Back-links each ZCU to this station; Delete removes these entries again.
                    foreach (RefZCU zcu in zculist)
                    {
                        zcu.POList.Add(refStation);
                    }
                    refStation.BayList_ID = baylistid;
                    refStation.BayList.AddRange(bayList);
                    refStation.ZCUList_ID = zculistid;
                    refStation.ZCUList = zculist;
                    refStation.Position = position;
                    refStation.ObjectColor = TryGetColor(row);
                    refStation._noSendGoal = TryGetBoolean(row, "_noSendGoal", false);
                    refStation.StationSize = TryGetDouble(row, "stationSize", 1);
                   
                    // A station whose line ID is not in the dictionary is never registered, so
                    // lines must be loaded before stations.
                    if (NodeReferenceByID.ContainsKey(lineID))
                    {
                        RefOhtRailLine refRailLine = NodeReferenceByID[lineID] as RefOhtRailLine;
                        refRailLine.StationList.Add(refStation);
                        refStation.DistanceFromStart = distance;
                        // A stored distance of 0 is treated as "not given" and recomputed with
                        // SetDistance from the line's start-point position, when that point exists
                        // and is a RefPoint.
                        if (refStation.DistanceFromStart == 0)
                        {
                            if (NodeReferenceByID.ContainsKey(refRailLine.FromPointID))
                            {
                                RefPoint posobj = NodeReferenceByID[refRailLine.FromPointID] as RefPoint;
                                if (posobj != null)
                                refStation.SetDistance(posobj.Position);
                            }
                        }
                        // A parentless station casts -1 to uint.MaxValue here and so normally
                        // finds no group.
                        if (NodeReferenceByID.ContainsKey((uint)refStation.ParentID))
                        {
                            if (NodeReferenceByID[(uint)refStation.ParentID] is RefOhtRailLines Lines)
                            {
                                Lines.CoupledModels.Add(refStation);
                            };
                        }
                        // A duplicate ID makes Add throw, and the catch logs it.
                        NodeReferenceByID.Add(refStation.ID, refStation);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Rebuilds the joined string, e.g. ["A","B","C"] becomes "A,B,C", and an empty list gives
        /// "".
        /// </summary>
        private void setStrBayList()
        {
            _bayList_ID = "";
            for (int i = 0; i < _bayList.Count; i++)
            {
                string _bayid = _bayList[i];
                if (i == 0)
                {
                    _bayList_ID = _bayid.ToString();
                }
                else
                {
                    _bayList_ID += "," + _bayid.ToString();
                }
            }
        }

        public void AddBay(string bay)
        {
            _bayList.Add(bay);
            setStrBayList();
        }

        /// <summary>
        /// Leaves both the list and BayList_ID empty.
        /// </summary>
        public void InitBayList()
        {
            _bayList.Clear();
            setStrBayList();
        }

        /// <summary>
        /// List.Remove drops only the first matching entry, so a bay listed twice stays once. An
        /// absent bay changes nothing except re-joining the string.
        /// </summary>
        public void removeBayList(string bay)
        {
            _bayList.Remove(bay);
            setStrBayList();
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        /// <summary>
        /// Matches the rail line's Select, except that promotion to the whole group reports isMove
        /// true; every other path reports false.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> removedIds = new List<uint>();
            isMove = false;

            if (selectIDs.Count == 1)
            {
                removedIds.Add(ID);
                return (this, removedIds, isMove);
            }

            if (selectIDs.Contains((uint)ParentID))
                return (null, removedIds, isMove);

            if (!nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parentNode))
                return (this, removedIds, isMove);
            if (parentNode is RefOhtRailLines group)
            {
                List<uint> nodeIdList = group.CoupledModels
                    .Where(model => model is RefOhtRailPoint).Select(model => model.ID).ToList();

                if (!selectIDs.Contains(parentNode.ID) && nodeIdList.Any() &&
                    nodeIdList.All(id => selectIDs.Contains(id)))
                {
                    selectIDs.Add(parentNode.ID);
                    isMove = true;
                    return (parentNode, removedIds, isMove);
                }
            }

            return (this, removedIds, isMove);
        }

        /// <summary>
        /// After the base delete, the station is detached from its group's CoupledModels and its
        /// line's StationList by ID match. When no match exists, Find returns null and Remove
        /// simply returns false.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues,
            List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);

            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference node);
            nodeReferenceByID.TryGetValue(_lineID, out NodeReference line);
            if (node != null)
            {
                node.CoupledModels.Remove(
                    node.CoupledModels.Find(x => x.ID == ID)
                );
            }
            if (line != null)
            {
                (line as RefOhtRailLine).StationList.Remove(
                    (line as RefOhtRailLine).StationList.Find(x => x.ID == ID)
                );
            }

            // A ZCU whose POList empties is removed from the dictionary, so placeholder ZCUs
            // created during loading go away with their last station.
            foreach (var zcu in ZCUList)
            {
                zcu.POList.Remove(this);
                if (zcu.POList.Count == 0)
                    nodeReferenceByID.Remove(zcu.ID);
            }
        }

        /// <summary>
        /// The station never moves by itself. The first call records its current position as the
        /// result, and returning false reports that nothing was moved.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(ID))
                returnValues.Add(ID, Position);

            return false;
        }

        /// <summary>
        /// When the station has no parent group (ParentID -1), the fresh object is returned
        /// unpopulated without calling base.Copy. Otherwise Type is copied first and the base copy
        /// fills in the rest.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName,
            ObjectReference obj = null)
        {
            if (obj == null) obj = new RefOhtRailLineStation();
            RefOhtRailLineStation station = obj as RefOhtRailLineStation;

            if (ParentID == -1) return station;

            station.Type = Type;
            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, station);
        }
    }
}
