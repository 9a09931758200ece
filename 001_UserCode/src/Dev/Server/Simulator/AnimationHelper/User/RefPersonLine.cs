/*
 * Builds walkway line segments between person points from the "PersonLine" XML table and keeps
 * them linked into the shared node dictionary. LoadXml looks up both endpoint IDs in
 * NodeReferenceByID and skips the row if either is absent, so points must already be loaded. Each
 * accepted line is added to its start point's ToLine, its end point's FromLine, its RefPersonLines
 * parent's CoupledModels and the dictionary. RefPersonStation.LoadXml later appends stations to
 * StationList. Delete removes those links by ID and DeleteUndo_Connect adds them back, while
 * Distance and SpeedLimit store internal values scaled by SettingList factors and convert them on
 * every get and set.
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
    public class RefPersonLine : NodeReference
    {
        [StorableAttrubute(false)]
        public static new int LoadLevel = 4;
        
        /// <summary>
        /// Endpoint IDs after the IndexFactor offset; Delete and DeleteUndo_Connect look the points
        /// up through them.
        /// </summary>
        public uint _fromPoint_ID;
        public uint _toPoint_ID;
        
        [StorableAttrubute(false)]
        private Vector3 _startPos;
        [StorableAttrubute(false)]
        private Vector3 _endPos;
        [StorableAttrubute(false)]
        private double _distance;

        [StorableAttrubute(false)]
        private bool _isTwoWay;
        private uint _pathWeight;
        private bool _disable;
        #region Test
        /// <summary>
        /// Filled by RefPersonStation.LoadXml in row order, not sorted by distance along the line.
        /// </summary>
        private List<RefPersonStation> _stationList = new List<RefPersonStation>();
        /// <summary>
        /// Numeric bay IDs parsed from _bayList_ID, which keeps the raw comma-separated text.
        /// </summary>
        private List<uint> _bay = new List<uint>();
        private string _bayList_ID = string.Empty;
        [StorableAttrubute(false)]
        private bool _isCrab;
        [StorableAttrubute(false)]
        private int _attachment;
        [StorableAttrubute(false)]
        private bool _isCurve;
        /// <summary>
        /// Held in internal units; the SpeedLimit property converts to and from the displayed
        /// value.
        /// </summary>
        private double _speedLimit = 2000;


        [Browsable(false)]
        public List<uint> BayList
        {
            get { return _bay; }
            set { _bay = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("1.IsDisable")]
        [Description("라인의 사용여부 ")]
        public bool Disable
        {
            get { return _disable; }
            set { _disable = value; }
        }

        [Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("2.IsTwoWay")]
        [Description("양방향 여부")]
        public bool IsTwoWay
        {
            get { return _isTwoWay; }
            set { _isTwoWay = value; }
        }

        [Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("3.IsCrab")]
        [Description("Crab설정 ")]
        public bool IsCrab
        {
            get { return _isCrab; }
            set { _isCrab = value; }
        }

        [Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("4.IsCurve")]
        [Description("Curve설정")]
        public bool IsCurve
        {
            get { return _isCurve; }
            set { _isCurve = value; }
        }

        [Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("5.Attatchment Type")]
        [Description("Part Attachment, Part의 Z축이 단면에 적용되는 옵션 Rigid : Z축이 단면과 일치, Loose : Z축이 시스템과 일치")]
        public ATTACHMENT Attacment
        {
            get { return (ATTACHMENT)_attachment; }
            // Converts by parsing the enum value's name back into ATTACHMENT, then storing its
            // integer value.
            set { _attachment = (int)Enum.Parse(typeof(ATTACHMENT), value.ToString()); }
        }

        [Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("6.PathWeight")]
        [Description("경로계산시 해당값만큼 길이추가")]
        public uint PathWeight
        {
            get { return _pathWeight; }
            set { _pathWeight = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("7.Distance | ( millimeter )")]
        [Description("라인의 길이")]
        [ReadOnly(true)]
        public double Distance
        {
            // The field holds the value multiplied by UnitMaching and the getter divides it back
            // out, so a value set through the property reads back unchanged; LoadXml passes the
            // raw scene distance between the endpoints.
            get { return _distance / SettingList.Instance.UnitMaching; }
            set { _distance = value * SettingList.Instance.UnitMaching; }
        }

		[Browsable(false)]
        [Category("1. Node Info")]
        [DisplayName("8.SpeedLimit | mm/s")]
        [UnitVariable(true)]
        public double SpeedLimit
        {
            // The getter divides by UnitMaching and multiplies by TimeMatching, and the setter
            // does the inverse: with UnitMaching 2 and TimeMatching 10, setting 100 stores 100 * 2
            // / 10 = 20, and reading gives 20 / 2 * 10 = 100.
            get { return (_speedLimit / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching; }
            set { _speedLimit = value * SettingList.Instance.UnitMaching / SettingList.Instance.TimeMatching; }
        }

        #endregion

        public Vector3 StartPos { get => _startPos; set => _startPos = value; }
        public Vector3 EndPos { get => _endPos; set => _endPos = value; }
		public List<RefPersonStation> StationList { get => _stationList; set => _stationList = value; }
        #region Test
        [Browsable(false)]
        public string BayList_ID { get => _bayList_ID; set => _bayList_ID = value; }

        #endregion

        #region Constructor
        public RefPersonLine(string blockName) : base(blockName)
        {
            // -1 marks no parent; LoadXml replaces it only when the row has a parent ID.
            ParentID = -1;
        }
        #endregion


        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // Each row is handled in its own try block, so a row that throws is printed to the
            // console and the remaining rows still load.
            foreach (DataRow Item in XmlDB.Instance.GetDataTablebyNodeName("PersonLine").Rows)
            {
                try
                {
                    var name = TryGetString(Item, "_name", string.Empty);
                    var fromPoint_ID = TryGetUInt(Item, "_fromPoint_ID", 0);
                    var toPoint_ID = TryGetUInt(Item, "_toPoint_ID", 0);
                    var id = TryGetUInt(Item, "_id", 0);
                    var bay_ID = TryGetString(Item, "_bayList_ID", string.Empty);
                    var parentID = TryGetInt(Item, "_parentID", -1);
                    List<uint> bayList = new List<uint>();

					if (IndexFactor != 0)
					{
                        fromPoint_ID = fromPoint_ID + IndexFactor;
                        toPoint_ID = toPoint_ID + IndexFactor;
                        id = id + IndexFactor;
                    }

                    NodeReference fromPoint;
                    // A row whose endpoint is not in the dictionary is skipped without any log
                    // entry.
                    if (!NodeReferenceByID.TryGetValue(fromPoint_ID, out fromPoint))
                        continue;
                    NodeReference toPoint;
                    if (!NodeReferenceByID.TryGetValue(toPoint_ID, out toPoint))
                        continue;
                    RefPersonLine Line = new RefPersonLine(name);
                    Line._fromPoint_ID = fromPoint.ID;
                    Line._toPoint_ID = toPoint.ID;
                    Line.ObjectColor = TryGetColor(Item);
                    if (parentID != -1)
                        Line.ParentID = (parentID + (int)IndexFactor);

                    Line.Node_Layer = TryGetUInt(Item, "Node_Layer", 1);


                    // Empty entries and "0" are dropped and the rest are converted as written,
                    // without IndexFactor: "3,,0,7" gives [3, 7]. A non-numeric entry throws, and
                    // the whole row is dropped before the endpoints are touched.
                    string[] baylist = bay_ID.Split(',');
                    foreach (string bay in baylist)
                    {
                        if (!bay.Equals("") && !bay.Equals("0"))
                        {
                            bayList.Add(System.Convert.ToUInt32(bay));
                        }
                    }
                    (fromPoint as RefPersonPoint).ToLine.Add(Line);

                    (toPoint as RefPersonPoint).FromLine.Add(Line);

                    Line.SetName(name);
                    Line.SetID(id);
                    Line.Translate(fromPoint.Position.X, fromPoint.Position.Y, fromPoint.Position.Z);
                    Line.StartPos = fromPoint.Position;
                    Line.EndPos = toPoint.Position;
                    // Length is the straight distance between the endpoint positions, passed
                    // through the Distance setter so it is stored in scaled form.
                    Line.Distance = fromPoint.Position.DistanceTo(toPoint.Position);

                    #region Test 2020.09.04
                    Line.BayList_ID = bay_ID;
                    Line.BayList.AddRange(bayList);
                    Line.Disable = TryGetBoolean(Item, "_disable", false);
                    // Two-way regardless of the row's content.
                    Line._isTwoWay = true;
                    #endregion



                    // With ParentID -1 the cast gives uint.MaxValue, which normally finds no key;
                    // a line joins CoupledModels only when its parent is already loaded and is a
                    // RefPersonLines.
                    if (NodeReferenceByID.ContainsKey((uint)Line.ParentID) && NodeReferenceByID[(uint)Line.ParentID] is RefPersonLines)
                        (NodeReferenceByID[(uint)Line.ParentID] as RefPersonLines).CoupledModels.Add(Line);
                    // Dictionary.Add throws on a duplicate ID, which the catch below prints.
                    NodeReferenceByID.Add(Line.ID, Line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    continue;
                }
            }

        }
        /// <summary>
        /// Runs the base deletion first, then removes this line, matched by ID, from the parent's
        /// CoupledModels and from the endpoints' ToLine and FromLine lists.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            NodeReference fromPoint;
            NodeReference toPoint;
            NodeReference obj;
            nodeReferenceByID.TryGetValue((uint)base.ParentID, out obj);
            if (obj != null)
            {
                (obj as RefPersonLines).CoupledModels.Remove((obj as RefPersonLines).CoupledModels.Find(x => x.ID == base.ID));

            }

            if (nodeReferenceByID.TryGetValue(_fromPoint_ID, out fromPoint))
            {
                obj = null;
                RefPersonPoint start = fromPoint as RefPersonPoint;
                nodeReferenceByID.TryGetValue((uint)start.ParentID, out obj);
                // Find returns null when the line is not in the list, and List.Remove(null) then
                // just returns false, so a link that is already gone causes no error.
                start.ToLine.Remove(start.ToLine.Find(x => x.ID == base.ID));
            }

            if (nodeReferenceByID.TryGetValue(_toPoint_ID, out toPoint))
            {
                obj = null;
                RefPersonPoint end = toPoint as RefPersonPoint;
                nodeReferenceByID.TryGetValue((uint)end.ParentID, out obj);
                end.FromLine.Remove(end.FromLine.Find(x => x.ID == base.ID));
            }

        }

        /// <summary>
        /// Mirrors Delete by adding this line back to the parent's CoupledModels and to the
        /// endpoints' lists. It appends without checking for an existing entry, so each call adds
        /// another reference. Returns only this line's ID.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            NodeReference fromPoint;
            NodeReference toPoint;
            NodeReference obj;
            nodeReferenceByID.TryGetValue((uint)base.ParentID, out obj);
            if (obj != null)
            {
                (obj as RefPersonLines).CoupledModels.Add(this);

            }

            if (nodeReferenceByID.TryGetValue(_fromPoint_ID, out fromPoint))
            {
                obj = null;
                RefPersonPoint start = fromPoint as RefPersonPoint;
                nodeReferenceByID.TryGetValue((uint)start.ParentID, out obj);
                start.ToLine.Add(this);
            }

            if (nodeReferenceByID.TryGetValue(_toPoint_ID, out toPoint))
            {
                obj = null;

                RefPersonPoint end = toPoint as RefPersonPoint;
                nodeReferenceByID.TryGetValue((uint)end.ParentID, out obj);
                end.FromLine.Add(this);
            }
			foreach (var tube in StationList)
			{

            }


            return new List<uint>() { this.ID };
        }


        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
		}

    }
}
