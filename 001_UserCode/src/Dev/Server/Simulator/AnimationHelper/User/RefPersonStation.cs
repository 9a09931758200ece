/*
 * Loads person stations from the "PersonStation" XML table and ties each one to a person line.
 * LoadXml offsets the station, line and OCU IDs, resolves or creates RefOCU nodes and adds the
 * station to their POList, and records bay IDs as text. It then looks up the line directly by
 * _lineID, measures _length from the line's StartPos, appends the station to the line's
 * StationList and places it at the row's X and Y with the line's height. A line missing from the
 * dictionary makes that lookup throw, so the row is printed and dropped, and lines must be loaded
 * first.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefPersonStation : NodeReference
    {
        [StorableAttrubute(false)]
        public static new int LoadLevel = 5;
        
        /// <summary>
        /// ID of the owning RefPersonLine, offset by IndexFactor in LoadXml.
        /// </summary>
        public uint _lineID;
        private int _type;

        private List<String> _bayList = new List<string>();
        private string _bayList_ID = string.Empty;

        [StorableAttrubute(false)]
        private int _lastEntityIndex;
        [StorableAttrubute(false)]
        public double _length;
        [Browsable(false)]
        [Category("0. Obj Info")]
        [DisplayName("6.Station Size")]
        [Description("Station의 Size입니다.")]
        [StorableAttrubute(false)]
        public double StationSize
        {
            get { return stationSize; }
            set { stationSize = value; }
        }
        private RefPersonLine _selectedLine;

        public List<String> BayList
        {
            get { return _bayList; }
        }
        [Category("1. Node Info")]
        [DisplayName("2.Bay ID")]
        [Description("Bay 리스트 ID")]
        [ReadOnly(true)]
        public string BayList_ID { get => _bayList_ID; set => _bayList_ID = value; }
        #region Test2020
        [Category("1. Node Info")]
        [DisplayName("1.Type")]
        [Description("Point 타입")]
        public STATION_TYPE Type
        {
            get { return (STATION_TYPE)_type; }
            set
            {
                _type = (int)Enum.Parse(typeof(STATION_TYPE), value.ToString());
                UpdateLabel();
            }
        }

        [StorableAttrubute(true)]
        public double stationSize = 1;

        #endregion
        #region Constructor
        public RefPersonStation(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public RefPersonStation() : base("PersonStation")
        {
            ParentID = -1;
        }

        public RefPersonStation(uint id, string blockName) : base(id, blockName)
		{
            ParentID = -1;
        }

        /// <summary>
        /// An id of 0 keeps the ID from the base constructor, and a null or empty name keeps the
        /// base name.
        /// </summary>
        public RefPersonStation(string blockName, uint layerName, int type, uint lineID, uint id = 0, string name = null) : base(blockName)
        {
            ParentID = -1;
            Node_Layer = layerName;
            _type = type;
            _lineID = lineID;
            if (id != 0)
                SetID(id);
            if (!string.IsNullOrEmpty(name))
                SetName(name);
        }

        public RefPersonStation(string blockName, uint layerName, int type, uint lineID, Dictionary<uint, NodeReference> nodes, uint id = 0, string name = null) : base(blockName)
        {
            ParentID = -1;
            Node_Layer = layerName;
            _type = type;
            _lineID = lineID;
            if (id != 0)
                SetID(id);
            if (!string.IsNullOrEmpty(name))
                SetName(name);
        }
        #endregion

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow Item in XmlDB.Instance.GetDataTablebyNodeName("PersonStation").Rows)
            {
                try
                {
                    var name = TryGetString(Item, "_name", string.Empty);
                    var type = TryGetInt(Item, "_type", 0);
                    var lineID = TryGetUInt(Item, "_lineID", 0);
                    var id = TryGetUInt(Item, "_id", 0);
                    var layer = TryGetUInt(Item, "Node_Layer", 1);
                    var position = TryGetPosition(Item, "Position", "0,0,0");
                    var parentID = TryGetInt(Item, "_parentID", -1);

                    var bay_ID = TryGetString(Item, "_bayList_ID", string.Empty);
                    var ocu_ID = TryGetString(Item, "_OcuList_ID", string.Empty);
                    List<RefOCU> ocuList = new List<RefOCU>();
                    List<string> bayList = new List<string>();
                    string str_ocu = string.Empty;

                    // Station and line IDs share the offset, so _lineID still points at a line
                    // loaded with the same factor; ParentID is offset below and OCU IDs in the
                    // loop.
                    if (IndexFactor != 0)
                    {
                        id = id + IndexFactor;
                        lineID = lineID + IndexFactor;
                    }

                    var stationSize = TryGetDouble(Item, "stationSize", 2);
                    


                    RefPersonStation Point = new RefPersonStation("PersonStation", layer, type, lineID, NodeReferenceByID, id, name);
                    Point.stationSize = stationSize;

                    // Same OCU rules as in RefPersonPoint.LoadXml, except that an existing OCU
                    // keeps its layer and only a newly created one takes this station's layer.
                    string[] oculist = ocu_ID.Split(',');
                    foreach (string ocu in oculist)
                    {
                        if (!ocu.Equals("") && !ocu.Equals("0"))
                        {
                            if (ocuList.Count == 0)
                            {
                                str_ocu = (System.Convert.ToInt32(ocu) + IndexFactor).ToString();
                            }
                            else
                            {
                                str_ocu = str_ocu + "," + (System.Convert.ToInt32(ocu) + IndexFactor).ToString();
                            }
                            if (!NodeReferenceByID.ContainsKey((uint.Parse(ocu) + IndexFactor)))
                            {
                                var newOCU = new RefOCU("OCU");
                                newOCU.SetID(uint.Parse(ocu) + IndexFactor);
                                NodeReferenceByID.Add(newOCU.ID, newOCU);
                                newOCU.Node_Layer = layer;
                            }
                            ocuList.Add(NodeReferenceByID[((uint.Parse(ocu) + IndexFactor))] as RefOCU);
                        }
                    }
                    // Only empty entries are removed; "0" and other values are kept as text
                    // without the offset.
                    string[] baylist = bay_ID.Split(',');
                    foreach (string bay in baylist)
                    {
                        
                        if (bay != string.Empty)
                        {
                            bayList.Add(bay);
                        }
                    }
                    if (parentID != -1)
                        Point.ParentID = (parentID + (int)IndexFactor);

                    foreach (RefOCU ocu in ocuList)
                    {
                        ocu.POList.Add(Point);
                    }
                    Point.BayList_ID = bay_ID;
                    Point.BayList.AddRange(bayList);
                    Point.ObjectColor = TryGetColor(Item);
                    Point.StationSize = TryGetDouble(Item, "stationSize", 2);
                    // An unknown line ID raises KeyNotFoundException here, and an ID of another
                    // node type gives a null cast that throws; either way the row is dropped.
                    Point._length = position.DistanceTo((NodeReferenceByID[lineID] as RefPersonLine).StartPos);
                    (NodeReferenceByID[lineID] as RefPersonLine).StationList.Add(Point);
                    // Height comes from the line node's Position.Z, not the row's Z.
                    Point.Translate(position.X, position.Y, NodeReferenceByID[lineID].Position.Z);
                    // Same parent rule as for points and lines.
                    if (NodeReferenceByID.ContainsKey((uint)Point.ParentID) && NodeReferenceByID[(uint)Point.ParentID] is RefPersonLines)
                        (NodeReferenceByID[(uint)Point.ParentID] as RefPersonLines).CoupledModels.Add(Point);
                    
                    NodeReferenceByID.Add(Point.ID, Point);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    continue;
                }
            }
        }


        #region Test2020
        /// <summary>
        /// Comma-joins BayList into BayList_ID; an empty list gives "".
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
        /// Appends, duplicates included, and rebuilds the text.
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
            // Removes only the first matching entry, then rebuilds the text.
            _bayList.Remove(bay);
            setStrBayList();
        }
        #endregion
        public void UpdateLabel()
        {

        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

    }
}
