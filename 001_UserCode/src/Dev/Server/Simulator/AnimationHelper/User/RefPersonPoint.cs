/*
 * Loads person points from the "PersonPoint" XML table and keeps their bay and link data. For each
 * row, LoadXml offsets the ID and resolves every ID in _OcuList_ID to a RefOCU, creating a
 * placeholder when none exists. It then adds the point to each OCU's POList and registers the
 * point with its RefPersonLines parent and in the shared dictionary. FromLine and ToLine start
 * empty and are filled by RefPersonLine.LoadXml, which needs these points present. AddBay,
 * InitBayList and removeBayList keep BayList_ID equal to the comma-joined BayList, and
 * CheckInteGrity flags some one-sided points that have no two-way line.
 */
using Logger;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;
namespace Jalvatia.Animation.User
{
    public class RefPersonPoint : NodeReference
    {
        [StorableAttrubute(false)]
        public static new int LoadLevel = 2;
        
        #region Test PJT
        /// <summary>
        /// Bay IDs are kept as strings; unlike in RefPersonLine, "0" is not filtered out.
        /// </summary>
        private List<String> _bayList = new List<string>();
        private string _bayList_ID = string.Empty;
        private int _type;
        /// <summary>
        /// Lines ending at this point, while _toLine holds lines starting here; both are filled by
        /// RefPersonLine.LoadXml and edited by its Delete and DeleteUndo_Connect.
        /// </summary>
        private List<RefPersonLine> _fromLine = new List<RefPersonLine>();
        private List<RefPersonLine> _toLine = new List<RefPersonLine>();

        #endregion
        #region Test 2020.09.04 

        /// <summary>
        /// Editing the returned list directly leaves BayList_ID unchanged; AddBay, InitBayList and
        /// removeBayList rebuild it.
        /// </summary>
        public List<String> BayList
        {
            get { return _bayList; }
        }

        [Category("1. Node Info")]
        [DisplayName("1.Type")]
        [Description("Point 타입")]
        public STATION_TYPE Type
        {
            get { return (STATION_TYPE)_type; }
            // Stores the integer value found by parsing the enum name.
            set { _type = (int)Enum.Parse(typeof(STATION_TYPE), value.ToString()); }
        }

        [Category("1. Node Info")]
        [DisplayName("2.Bay ID")]
        [Description("Bay 리스트 ID")]
        [ReadOnly(true)]
        public string BayList_ID { get => _bayList_ID; set => _bayList_ID = value; }
        public List<RefPersonLine> FromLine { get => _fromLine; set => _fromLine = value; }
        public List<RefPersonLine> ToLine { get => _toLine; set => _toLine = value; }

        #endregion
        #region Constructor
        public RefPersonPoint():  base()
        {
            ParentID = -1;
        }

        /// <summary>
        /// This and the other ID-based constructors except the isACS one leave ParentID as the base
        /// constructor sets it; LoadXml uses this one and overwrites ParentID only when the row has
        /// a parent.
        /// </summary>
        public RefPersonPoint(int type, uint id) : base(id)
        {
            _type = type;
            SetID(id);
        }

        public RefPersonPoint(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public RefPersonPoint(uint id, string name) : base(id, name)
        {
            _type = 0;
            SetID(id);
        }

        public RefPersonPoint(int type, Vector3 postion, uint id) : base(id)
        {
            _type = type;
            SetID(id);
        }
        public RefPersonPoint(uint id, string name, bool isACS) : base(id, name)
        {
            ParentID = 9;
            Node_Layer = 1;
            _type = 0;
        }

        #endregion


        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow Item in XmlDB.Instance.GetDataTablebyNodeName("PersonPoint").Rows)
            {
                try
                {
                    var name = TryGetString(Item, "_name", string.Empty);
                    var type = TryGetInt(Item, "_type", 0);
                    var id = TryGetUInt(Item, "_id", 0);
                    var layer = TryGetUInt(Item, "Node_Layer", 1);
                    var parentID = TryGetInt(Item, "_parentID", -1);
                    
                    var bay_ID = TryGetString(Item, "_bayList_ID", string.Empty);
                    var ocu_ID = TryGetString(Item, "_OcuList_ID", string.Empty);

                    List<RefOCU> ocuList = new List<RefOCU>();
                    string str_ocu = string.Empty;
                    List<string> bayList = new List<string>();

                    // Only the point ID is offset here; OCU IDs get the same offset inside the
                    // loop, and ParentID further down.
                    if (IndexFactor != 0)
                    {
                        id = id + IndexFactor;
                    }
                    RefPersonPoint Point = new RefPersonPoint(type, id);

                    // Entries that are empty or "0" are skipped, so with IndexFactor 100,
                    // "12,0,13" resolves OCUs 112 and 113. A non-numeric entry throws and the
                    // whole row is dropped.
                    string[] oculist = ocu_ID.Split(',');
                    foreach(string ocu in oculist)
                    {
                        if(!ocu.Equals("") && !ocu.Equals("0"))
                        {
                            if(ocuList.Count == 0)
                            {
                                str_ocu = (System.Convert.ToInt32(ocu) + IndexFactor).ToString();
                            }
                            else
                            {
                                str_ocu = str_ocu + "," + (System.Convert.ToInt32(ocu) + IndexFactor).ToString();
                            }
                            // A missing OCU is created as a bare RefOCU named "OCU" so the point
                            // can still be attached to it.
                            if(!NodeReferenceByID.ContainsKey((uint.Parse(ocu) + IndexFactor)))
                            {
                                var newOCU = new RefOCU("OCU");
                                newOCU.SetID(uint.Parse(ocu) + IndexFactor);
                                NodeReferenceByID.Add(newOCU.ID, newOCU);
                                newOCU.Node_Layer = layer;
                            }
                            // An existing OCU also takes this point's layer, so the last point
                            // loaded for it decides its layer.
                            NodeReferenceByID[((uint.Parse(ocu) + IndexFactor))].Node_Layer = layer;
                            // If the ID belongs to a node that is not a RefOCU, the cast gives
                            // null, adding to POList below throws, and the row is dropped.
                            ocuList.Add(NodeReferenceByID[((uint.Parse(ocu) + IndexFactor))] as RefOCU);
                        }
                    }
                    // Only empty entries are removed; values are kept as text with no IndexFactor.
                    string[] baylist = bay_ID.Split(',');
                    foreach (string bay in baylist)
                    {
                        
                        if (bay != string.Empty)
                        {
                            bayList.Add(bay);
                        }
                    }
                    

                    foreach(RefOCU ocu in ocuList)
                    {
                        ocu.POList.Add(Point);
                    }

                    Point.Node_Layer = layer;
                    if (parentID != -1)
                        Point.ParentID = (parentID + (int)IndexFactor);

                    Point.BayList_ID = bay_ID;
                    Point.BayList.AddRange(bayList);
                    Point.ObjectColor = TryGetColor(Item);
                    Point.Position = TryGetPosition(Item, "Position", "0,0,0");
                    // Same parent rule as for lines: ParentID -1 casts to uint.MaxValue, and only
                    // a loaded RefPersonLines parent receives the point.
                    if (NodeReferenceByID.ContainsKey((uint)Point.ParentID) && NodeReferenceByID[(uint)Point.ParentID] is RefPersonLines)
                        (NodeReferenceByID[(uint)Point.ParentID] as RefPersonLines).CoupledModels.Add(Point);
                    NodeReferenceByID.Add(Point.ID, Point);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    continue;
                }
            }
        }

        #region Test 2020.09.04
        /// <summary>
        /// Joins the list with commas: ["A", "B"] gives "A,B" and an empty list gives "".
        /// </summary>
        private void setStrBayList()
        {
            _bayList_ID = "";
            for (int i = 0; i < _bayList.Count; i++)
            {
                var bayID = _bayList[i];
                if (i == 0)
                    _bayList_ID = bayID.ToString();
                else
                    _bayList_ID += "," + bayID.ToString();
            }
        }

        /// <summary>
        /// Duplicates are allowed; each call appends and rebuilds the text.
        /// </summary>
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
            // List.Remove drops only the first matching entry, then the text is rebuilt.
            _bayList.Remove(bay);
            setStrBayList();
        }

        #endregion

        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            // Returns only this point's ID; RefPersonLine.DeleteUndo_Connect is what adds lines
            // back to a point's lists.
            return new List<uint>() { this.ID };
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            try
            {
				#region Test PJT

                foreach (string bayID in BayList_ID.Split(','))
                {
                    uint target = 0;
                    uint.TryParse(bayID, out target);
                }

                // An entry needs one list empty and the other holding more than one line, none of
                // them two-way. ToLine 0 with two one-way FromLine entries is flagged, but a point
                // with no lines at all is not, since both counts are 0. Lines from
                // RefPersonLine.LoadXml are always two-way, so they never trigger it.
                if (ToLine.Count == 0 || FromLine.Count == 0)
                {
                    if (ToLine.Count > 1 || FromLine.Count > 1)
                    {
                        var touLines = ToLine.FindAll(x => x.IsTwoWay == true);
                        touLines.AddRange(FromLine.FindAll(x => x.IsTwoWay == true));

                        if (touLines.Count == 0)
                        {
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ERROR_ATTENTION,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = "고립된 포인트",
                                ParentNodeName = this.GetParentNodeName(nodeReferenceByID),
                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer
                            });
                        }
                    }
                    
                }

                #endregion
            }
            catch (Exception ex)
            {
                // An exception is logged and the check returns without adding an entry for this
                // point.
                ErrorLogger.SaveLog(ex);
            }
        }
    }
}
