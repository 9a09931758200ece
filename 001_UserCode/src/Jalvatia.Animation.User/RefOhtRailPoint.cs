/*
 * Rail point nodes that also carry ZCU membership, bay IDs and a NoSendGoal flag. LoadXml reads
 * the "OhtRailPoint" table and shifts IDs by IndexFactor. It creates a bare RefZCU for each ZCU ID
 * not yet in the shared dictionary, then cross-links the point into each ZCU's POList and into its
 * parent RefOhtRailLines' CoupledModels. The bay helpers rebuild the comma-joined BayList_ID
 * whenever BayList changes. The overrides pass a move on to attached lines and links, let a fully
 * selected set of sibling points select their parent instead, skip copying parentless points, and
 * flag points left without usable connections.
 */
using DevExpress.XtraEditors;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using THREE;
using static Jalvatia.Database.XmlDB;

namespace Jalvatia.Animation.User
{
    public class RefOhtRailPoint : RefPoint
    {
        /// <summary>
        /// Static, so it is shared by every rail point, and excluded from storage by its attribute.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 2;

        /// <summary>
        /// Holds the ZCU objects. ZCUList_ID carries the same IDs as a comma-joined string, and
        /// LoadXml and ClearZCU set the two together.
        /// </summary>
        List<RefZCU> _zCUList = new List<RefZCU>();
        [ReadOnly(true)]
        public string ZCUList_ID
        {
            get { return _ZcuList_ID; }
            set { _ZcuList_ID = value; }
        }
        [Category("1. Node Info")]
        [DisplayName("4.ZCU Setting")]
        [ReadOnly(true)]
        public string ZCUSetting { get; set; }
        public List<RefZCU> ZCUList
        {
            get { return _zCUList; }
            set { _zCUList = value; }
        }

        string _ZcuList_ID = string.Empty;

        /// <summary>
        /// BayList has no setter. Change it through AddBay, removeBayList or InitBayList, which
        /// rebuild BayList_ID. LoadXml instead fills the list and the string separately.
        /// </summary>
        List<string> _bayList = new List<string>();
        public List<string> BayList
        {
            get
            {
                return _bayList;
            }
        }

        [Category("1. Node Info")]
        [DisplayName("2.Bay ID")]
        [Description("Bay List ID")]
        public string BayList_ID
        {
            get { return _bayList_ID; }
            set { _bayList_ID = value; }
        }

        string _bayList_ID = string.Empty;

        bool _noSendGoal = false;
        [Category("1. Node Info")]
        [DisplayName("3.NosendGoal")]
        [Description("NoSendGoal Setting")]
        public bool NoSendGoal { get { return _noSendGoal; } set { _noSendGoal = value; } }
        public RefOhtRailPoint() : base() { }
        public RefOhtRailPoint(int type, UInt32 id) : base(type, id) { }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("OhtRailPoint");
            foreach (DataRow dr in dataTable.Rows)
            {
                try
                {
                    //여기에 데이터 하나씩 Models에 넣어 준다. 
                    string _name = TryGetString(dr, "_name", string.Empty);
                    // _type and the offset ID are handed to the RefPoint constructor. The name
                    // read above is not applied to the point.
                    int _type = TryGetInt(dr, "_type", 0);
                    uint _id = TryGetUInt(dr, "_id", 0);
                    UInt32 _layer = TryGetUInt(dr, "Node_Layer", 1);
                    int _parentID = TryGetInt(dr, "_parentID", -1);
                    string _bayList = TryGetString(dr, "_bayList_ID", string.Empty);
                    string _ZcuList = TryGetString(dr, "_ZcuList_ID", string.Empty);
                    List<RefZCU> _zcuList = new List<RefZCU>();
                    string _ZcuList_ID = string.Empty;
                    List<string> _bayList2 = new List<string>();

                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                    }

                    RefOhtRailPoint NewPoint = new RefOhtRailPoint(_type, _id);

                    // Each ZCU entry that is neither empty nor "0" is offset and appended to
                    // _ZcuList_ID. With "3,0,7" and IndexFactor 100, the result is "103,107".
                    // Non-numeric text throws in Convert.ToInt32 or UInt32.Parse, and the catch
                    // then drops the whole row.
                    foreach (string zcu in _ZcuList.Split(','))
                    {
                        if (!zcu.Equals("") && !zcu.Equals("0"))
                        {
                            if (_zcuList.Count == 0)
                            {
                                _ZcuList_ID = (Convert.ToInt32(zcu) + IndexFactor).ToString();
                            }
                            else
                            {
                                _ZcuList_ID = _ZcuList_ID + "," + (Convert.ToInt32(zcu) + IndexFactor).ToString();
                            }

                            // An unseen ZCU ID gets a new RefZCU registered under it. Later points
                            // that name the same ID then share that instance.
                            if (!NodeReferenceByID.ContainsKey(UInt32.Parse(zcu) + IndexFactor))
                            {
                                RefZCU newZcu = new RefZCU("ZCU");
                                newZcu.SetID(UInt32.Parse(zcu) + IndexFactor);
                                NodeReferenceByID.Add(newZcu.ID, newZcu);

                                newZcu.Node_Layer = _layer;
                            }

                            // This runs for every referencing point, so a ZCU ends up with the
                            // layer of the last point loaded that names it.
                            NodeReferenceByID[UInt32.Parse(zcu) + IndexFactor].Node_Layer = _layer;
                            _zcuList.Add(NodeReferenceByID[UInt32.Parse(zcu) + IndexFactor] as RefZCU);
                        }
                    }

                    // Bay IDs stay raw strings without the IndexFactor offset, and only empty
                    // entries are dropped. BayList_ID receives the unfiltered text from the row.
                    foreach (string bay in _bayList.Split(','))
                    {
                        if (bay != string.Empty)
                        {
                            _bayList2.Add(bay);
                        }
                    }

                    foreach (var zcu in _zcuList)
                    {
                        // Each ZCU keeps a back-reference to every point that lists it.
                        zcu.POList.Add(NewPoint);
                    }

                    NewPoint.Node_Layer = _layer;
                    // A parent of -1 stays -1. Any other parent ID is shifted by the same offset
                    // as the point's own ID.
                    if (_parentID != -1)
                    {
                        NewPoint.ParentID = _parentID + (int)IndexFactor;
                    }
                    NewPoint.ZCUList_ID = _ZcuList_ID;
                    NewPoint.ZCUList = _zcuList;
                    NewPoint.BayList_ID = _bayList;
                    NewPoint.BayList.AddRange(_bayList2);

                    NewPoint._noSendGoal = TryGetBoolean(dr, "_noSendGoal", false);

                    NewPoint.ObjectColor = TryGetColor(dr);
                    NewPoint.Position = TryGetPosition(dr, "Position", "0,0,0");

                    // The point joins its parent's CoupledModels only if the parent is already in
                    // the dictionary and is a RefOhtRailLines. The rail lines therefore have to be
                    // loaded before the points for this link to form.
                    if (NodeReferenceByID.ContainsKey((UInt32)NewPoint.ParentID))
                    {
                        if (NodeReferenceByID[(UInt32)NewPoint.ParentID] is RefOhtRailLines)
                        {
                            (NodeReferenceByID[(UInt32)NewPoint.ParentID] as RefOhtRailLines).CoupledModels.Add(NewPoint);
                        }
                    }

                    // Registration comes last. By the time a duplicate ID throws here, the point
                    // is already in its ZCUs' POLists and its parent's CoupledModels.
                    NodeReferenceByID.Add(NewPoint.ID, NewPoint);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }


        }


        /// <summary>
        /// A cross point needs at least one line in each direction and more than two lines in all.
        /// One from-line and two to-lines qualify; one of each does not. Any node that is not a
        /// rail point returns false.
        /// </summary>
        public static bool IsCrossPoint(NodeReference node)
        {
            if (node is RefOhtRailPoint)
            {
                RefOhtRailPoint point = node as RefOhtRailPoint;
                uint id = point.ID;
                if (point.FromLine.Count > 0 && point.ToLine.Count > 0 && (point.FromLine.Count + point.ToLine.Count) > 2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rejoins _bayList in order with commas, so ["A","B"] becomes "A,B". An empty list gives
        /// an empty string.
        /// </summary>
        private void setStrBayList()
        {
            _bayList_ID = "";
            for (int i = 0; i < _bayList.Count; i++)
            {
                string bayID = _bayList[i];
                if (i == 0)
                {
                    _bayList_ID = bayID.ToString();
                }
                else
                {
                    _bayList_ID = _bayList_ID + "," + bayID.ToString();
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
        /// <summary>
        /// List.Remove drops only the first matching entry. An absent bay leaves the list
        /// unchanged, but the string is still rebuilt.
        /// </summary>
        public void removeBayList(string bay)
        {
            _bayList.Remove(bay);
            setStrBayList();

        }

        /// <summary>
        /// Assigns a fresh list rather than clearing the old one, so a list obtained earlier from
        /// ZCUList keeps its contents. The ZCUs' POList entries for this point are not changed
        /// here.
        /// </summary>
        public void ClearZCU()
        {
            ZCUList = new List<RefZCU>();
            ZCUList_ID = string.Empty;
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            try
            {
                uint bayListID = 0;
                uint.TryParse(BayList_ID.Split(',')[0], out bayListID);


                // An error is logged only when one side has no lines, the other side has more than
                // one, and none of them is two-way. For example, zero from-lines and two one-way
                // to-lines log an error of type ED and record the position under this ID in
                // ErrorPos. A point with no lines at all is not flagged by this check.
                if (ToLine.Count == 0 || FromLine.Count == 0)
                {
                    if (ToLine.Count > 1 || FromLine.Count > 1)
                    {
                        var TwoWay = ToLine.FindAll(x => x.IsTwoWay == true);
                        TwoWay.AddRange(FromLine.FindAll(x => x.IsTwoWay == true));
                        if (TwoWay.Count == 0)
                        {
                            ErrorList.Add(new LogData()
                            {
                                ErrorType = ERRORTYPE.ED,
                                ID = this.ID,
                                Name = this.Name,
                                LogDetail = "고립된 포인트",
                                ParentNodeName = GetParentNodeName(nodeReferenceByID),

                                Type = this.GetType().Name,
                                LayerName = this.Node_Layer,
                            });

                            ErrorPos[ID] = ("Error Point", this.Position);
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                // Any exception during the check goes to the error logger instead of reaching the
                // caller.
                Logger.ErrorLogger.SaveLog(ex);
            }
        }


        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // The point is shifted in place first. Each attached line whose from and to points
            // both resolve as RefPoint is then handed to MoveProcess, so the line geometry follows
            // the new position.
            Position += changePos;

            // Add throws if this ID is already in returnValues, so a point can move only once per
            // returnValues dictionary.
            returnValues.Add(ID, Position);

            foreach (var line in FromLine)
            {
                if (nodeReferenceByID.ContainsKey(line.FromPointID))
                {
                    RefPoint fromPoint = nodeReferenceByID[line.FromPointID] as RefPoint;

                    if (fromPoint != null)
                    {
                        RefPoint toPoint = nodeReferenceByID[line.ToPointID] as RefPoint;

                        if (toPoint != null)
                        {
                            MoveProcess(line, fromPoint, toPoint, returnValues, returnData);
                        }
                    }
                }
            }

            foreach (var line in ToLine)
            {
                if (nodeReferenceByID.ContainsKey(line.FromPointID))
                {
                    RefPoint fromPoint = nodeReferenceByID[line.FromPointID] as RefPoint;

                    if (fromPoint != null)
                    {
                        RefPoint toPoint = nodeReferenceByID[line.ToPointID] as RefPoint;

                        if (toPoint != null)
                        {
                            MoveProcess(line, fromPoint, toPoint, returnValues, returnData);
                        }
                    }
                }
            }

            // For each link attached in either direction, a "MoveLink" request with the (from, to)
            // node IDs is queued under the link's ID. The caller acts on these requests; this
            // method does not move the links itself.
            foreach (RefLink link in this.FromLinked)
            {
                var _keyValue = (link.FromNode.ID, link.ToNode.ID);
                (string, object) _callBackValue = ("MoveLink", _keyValue);
                if (!returnData.ContainsKey(link.ID))
                {
                    returnData[link.ID] = new List<(string, object)>();
                }
                returnData[link.ID].Add(_callBackValue);
            }

            foreach (RefLink link in this.ToLinked)
            {
                var _keyValue = (link.FromNode.ID, link.ToNode.ID);
                (string, object) _callBackValue = ("MoveLink", _keyValue);
                if (!returnData.ContainsKey(link.ID))
                {
                    returnData[link.ID] = new List<(string, object)>();
                }
                returnData[link.ID].Add(_callBackValue);
            }

            // Key 0 is a shared slot. Every moved point that has bays adds one "BaySetting" entry
            // there with no payload, so the slot can hold several entries after a group move.
            if (this.BayList.Count > 0)
            {
                if (!returnData.ContainsKey(0))
                {
                    returnData[0] = new List<(string, object)>();
                }
                returnData[0].Add(("BaySetting", null));
            }

            return true;
        }

        /// <summary>
        /// The empty body means deleting a rail point does no work in this override.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
        }

        /// <summary>
        /// A lone selection returns this point with its own ID. If the parent is already selected,
        /// it returns null and the point is dropped. If every rail-point child of a RefOhtRailLines
        /// parent is selected, it returns the parent with all the child IDs.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> _lineids = new List<uint>();

            if (selectIDs.Count == 1)
            {
                _lineids.Add(ID);
                return ((NodeReference)this, _lineids, isMove);
            }
            if (selectIDs.Contains((uint)ParentID))
            {
                return (null, _lineids, isMove);
            }
            // When ParentID is -1 or unknown, TryGetValue leaves parentModel null, the cast gives
            // null, and the group step is skipped.
            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parentModel);
            RefOhtRailLines railLines = parentModel as RefOhtRailLines;
            if (railLines != null)
            {
                List<uint> childs = railLines.CoupledModels.Where(model => model is RefOhtRailPoint).Select(model => model.ID).ToList();
                if (!selectIDs.Contains(parentModel.ID) && childs.Any() && childs.All(id => selectIDs.Contains(id)))
                {
                    _lineids.AddRange(childs);
                    // lineid group id add
                    selectIDs.Add(parentModel.ID);
                    isMove = true;
                    return (parentModel, _lineids, isMove);
                }
            }

            return ((NodeReference)this, _lineids, isMove);
        }

        /// <summary>
        /// A parentless point returns the new object without base copying, so it is not duplicated.
        /// Any other point is copied by the base class onto a RefOhtRailPoint.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefOhtRailPoint();
            }
            var copyObj = obj as RefOhtRailPoint;

            // 부모가 없어 Mesh화 되는것은 copy하지 않는다.
            if (this.ParentID == -1)
            {
                return copyObj;
            }
            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copyObj);


        }


    }
}
