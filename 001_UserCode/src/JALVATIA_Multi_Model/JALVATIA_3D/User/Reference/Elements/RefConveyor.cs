/*
 * Holds the editable settings of one conveyor segment between two conveyor points and keeps it
 * wired into the node graph used by the 3D editor. Numeric settings are stored in internal units
 * and converted on every property get and set through the global unit and time factors. LoadXml
 * builds conveyors from table rows and links each one to its start point, end point and parent
 * line. Select, Delete, DeleteUndo_Connect and Copy keep the conveyor, its two points, its
 * stations and the parent's CoupledModels list consistent when the user edits the layout.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Logger;
using THREE;
using Enum = System.Enum;

namespace Jalvatia.Animation.User
{
    public class RefConveyor : NodeReference
    {
        #region 변수
        /// <summary>
        /// Static defaults shared by every conveyor; nothing in this class reads them.
        /// </summary>
        [StorableAttrubute(false)] public static int Default_Width = 1500;
        [StorableAttrubute(false)] public static int Default_Distance = 2000;
        [StorableAttrubute(false)] public static int LoadLevel = 4;

        /// <summary>
        /// 시작point
        /// </summary>
        private uint _fromPoint_ID;
        /// <summary>
        /// ID of the end point, paired with _fromPoint_ID for the start point; Delete,
        /// ResetConveyor and Copy use both to find the points in the node dictionaries.
        /// </summary>
        private uint _toPoint_ID;
        /// <summary>
        /// 시작point
        /// </summary>
        [StorableAttrubute(false)]
        private Vector3 _startPos;
        [StorableAttrubute(false)]
        private Vector3 _endPos;
        /// <summary>
        /// Stations placed on this conveyor; Delete removes them with the conveyor and undo
        /// restores them through their own DeleteUndo_Connect.
        /// </summary>
        [StorableAttrubute(false)]
        private List<RefConveyorStation> _stationList = new List<RefConveyorStation>();
        [StorableAttrubute(false)]
        private double _distance;

        private int _conveyorType;
        private bool _bAvailableMtbf;
        private DistStruct _distMttf;
        private DistStruct _distMttr;
        private bool _isTwoWay;
        private int _convMoveType;
        /// <summary>
        /// Field initializers write the raw internal value directly and skip the property
        /// conversion, so these defaults are in internal units, not display units.
        /// </summary>
        private double _processingTime = 18.25;
        private double _stopingSpace;
        private double _inductionSpace;
        private double _width;
        private int _capa = 1;
        private int _partAttachment;
        private double _speed = 200;
        private double _accSpeed = 200;
        private double _decSpeed = 200;
        private double _minPartIntervalLen;
        private double _intervalSize;
        private PartDegreeClass _partDegree;
        /// <summary>
        /// Text form of _partDegree, refreshed only by the PartDegree setter and copied as is by
        /// Copy.
        /// </summary>
        private string PartDegreeString = string.Empty;

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("1.Type")]
        [Description("Conveyor Type")]
        public CONVEYOR_TYPE ConveyorType
        {
            get { return (CONVEYOR_TYPE)_conveyorType; }
            // Round-trips the value through its enum name; Enum.Parse also accepts a numeric
            // string, so an int cast to CONVEYOR_TYPE that has no name is still stored as that
            // number.
            set { _conveyorType = (Int32)Enum.Parse(typeof(CONVEYOR_TYPE), value.ToString()); }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("2.Move Type")]
        [Description("Conveyor Move Type")]
        public CONVEYOR_MOVE_TYPE ConveyorMoveType
        {
            get { return (CONVEYOR_MOVE_TYPE)_convMoveType; }
            set { _convMoveType = (Int32)Enum.Parse(typeof(CONVEYOR_MOVE_TYPE), value.ToString()); }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("3.Attatchment Type")]
        [Description("Part Attachment, Option for Part Z-axis applied to cross-section. Rigid: Z-axis matches cross-section, Loose: Z-axis matches system")]
        public PART_ATTACHMENT PartAttacment
        {
            get { return (PART_ATTACHMENT)_partAttachment; }
            set { _partAttachment = (Int32)Enum.Parse(typeof(PART_ATTACHMENT), value.ToString()); }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("4.Capacity")]
        [Description("Maximum number of parts per conveyor slot")]
        public int Capacity
        {
            get { return _capa; }
            set { _capa = value; }
        }
        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("10.AvailableMTBF")]
        public bool bAvailableMTBF { get { return _bAvailableMtbf; } set { _bAvailableMtbf = value; } }
        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("MTTF")]
        [System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        [System.ComponentModel.ReadOnly(true)]
        public DistStruct DistMttf {
            get { return _distMttf; }
            set { _distMttf = value; }
        }
        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("MTTR")]
        [System.ComponentModel.TypeConverter(typeof(ExpandableObjectConverter))]
        [System.ComponentModel.ReadOnly(true)]
        public DistStruct DistMttr {
            get { return _distMttr; }
            set { _distMttr = value; }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("5.IsTwoWay")]
        [Description("Two-way setting")]
        public bool IsTwoWay
        {
            get { return _isTwoWay; }
            set { _isTwoWay = value; }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("6.ProcessingTime | ( second ) ")]
        [System.ComponentModel.ReadOnly(false)]
        public double ProcessingTime
        {
            // Converts between seconds shown in the grid and internal time: with TimeMatching 2,
            // setting 10 stores 20 and the getter returns 10.
            get { return (_processingTime / SettingList.Instance.TimeMatching); }
            set { _processingTime = value * SettingList.Instance.TimeMatching; }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("7.Conveyor Length | ( millimeter ) ")]
        [UnitVariable(true)]
        public double Distance
        {
            // Length and width share one pattern: the setter multiplies by UnitMaching and the
            // getter divides, so with UnitMaching 2 a width of 1500 is stored as 3000 and read
            // back as 1500.
            get { return _distance / SettingList.Instance.UnitMaching; }
            set { _distance = value * SettingList.Instance.UnitMaching; }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("8.Conveyor Width | ( millimeter )")]
        [UnitVariable(true)]
        public double Width
        {
            get { return _width / SettingList.Instance.UnitMaching; }
            set { _width = value * SettingList.Instance.UnitMaching; }
        }
        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("9.PartDegree Setting")]
        public PartDegreeClass PartDegree
        {
            get { return _partDegree; }
            set
            {
                // The setter calls a method on the new value, so assigning null throws; the
                // default constructor and LoadXml always assign a new instance.
                _partDegree = value;
                //UI에 표시하기 위한 값
                PartDegreeString = this._partDegree.GetDegreeValuesAsString();
            }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("1.Speed | mm/s")]
        [UnitVariable(true)]
        public double Speed
        {
            // Speed scales by both factors: stored = value * UnitMaching / TimeMatching. With
            // UnitMaching 2 and TimeMatching 4, setting 200 stores 100, and the getter gives 100 /
            // 2 * 4 = 200.
            get { return (_speed / SettingList.Instance.UnitMaching * SettingList.Instance.TimeMatching); }
            set { _speed = value * SettingList.Instance.UnitMaching / SettingList.Instance.TimeMatching; }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("2.AccSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double AccSpeed
        {
            get { return _accSpeed / SettingList.Instance.UnitMaching; }
            set { _accSpeed = value * SettingList.Instance.UnitMaching; }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("3.DecSpeed | mm/s^2")]
        [UnitVariable(true)]
        public double DecSpeed
        {
            get { return _decSpeed / SettingList.Instance.UnitMaching; }
            set { _decSpeed = value * SettingList.Instance.UnitMaching; }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("4.Stoping Space | ( millimeter )")]
        [Description("Distance to check if can move to next conveyor (from end point)")]
        [UnitVariable(true)]
        public double StopingSpace
        {
            get { return _stopingSpace / SettingList.Instance.UnitMaching; }
            set { _stopingSpace = value * SettingList.Instance.UnitMaching; }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("5.Induction Space | ( millimeter )")]
        [Description("New parts won't enter if current parts don't advance beyond this distance")]
        [UnitVariable(true)]
        public double InductionSpace
        {
            get { return _inductionSpace / SettingList.Instance.UnitMaching; }
            set { _inductionSpace = value * SettingList.Instance.UnitMaching; }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("6.Interval Length | ( millimeter )")]
        [Description("Minimum interval between parts")]
        [UnitVariable(true)]
        public double MinPartIntervalLen
        {
            get { return _minPartIntervalLen / SettingList.Instance.UnitMaching; }
            set { _minPartIntervalLen = value * SettingList.Instance.UnitMaching; }
        }

        [System.ComponentModel.Category("2. Node Spec Info")]
        [System.ComponentModel.DisplayName("7.Interval Size | ( millimeter )")]
        [Description("Hook interval, only applies to Fixed type")]
        [UnitVariable(true)]
        public double IntervalSize
        {
            get { return _intervalSize / SettingList.Instance.UnitMaching; }
            set { _intervalSize = value * SettingList.Instance.UnitMaching; }
        }

        public uint FromPoint_ID
        {
            get { return _fromPoint_ID; }
            set { _fromPoint_ID = value; }
        }

        public uint ToPoint_ID
        {
            get { return _toPoint_ID; }
            set { _toPoint_ID = value; }
        }

        public Vector3 StartPos
        {
            get { return _startPos; }
            set { _startPos = value; }
        }

        public Vector3 EndPos
        {
            get { return _endPos; }
            set { _endPos = value; }
        }
        public List<RefConveyorStation> StationList
        {
            get { return this._stationList; }
            set { this._stationList = value; }
        }
        #endregion

        #region 생성자

        public RefConveyor()
        {
            // A ParentID of -1 means the conveyor has no parent line; the other methods cast it to
            // uint, where it becomes uint.MaxValue.
            this.ParentID = -1;
            PartDegree = new PartDegreeClass();
        }

        /// <summary>
        /// Unlike the default constructor this one leaves PartDegree null; LoadXml assigns it
        /// later.
        /// </summary>
        public RefConveyor(string blockName) : base(blockName)
        {
            this.ParentID = -1;
        }
        #endregion

        #region 함수

        public void SetType(string typeName)
        {
            // typeName must be an exact enum member name or a numeric string, otherwise Enum.Parse
            // throws.
            this.ConveyorType = (CONVEYOR_TYPE)Enum.Parse(typeof(CONVEYOR_TYPE), typeName.ToString());
        }

        /// <summary>
        /// Reads every row of the Conveyor table and registers a conveyor per row in
        /// NodeReferenceByID. The start and end points must already be in the dictionary: a missing
        /// point throws, and the catch below skips that row. Settings go through the property
        /// setters, so the table holds display units.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            //Node List Load
            var Table = XmlDB.Instance.GetDataTablebyNodeName("Conveyor");
            foreach (DataRow row in Table.Rows)
            {
                try
                {
                    var Name = TryGetString(row, "_name", String.Empty);
                    var ID = TryGetUInt(row, "_id", 0);
                    var fromPoint = TryGetUInt(row, "_fromPoint_ID", 0);
                    var toPoint = TryGetUInt(row, "_toPoint_ID", 0);
                    var convType = TryGetInt(row, "_conveyorType", 0);
                    var model_Layer = TryGetUInt(row, "Node_Layer", (uint)1);
                    var parentID = TryGetInt(row, "_parentID", -1);

                    // IndexFactor shifts all IDs from the table so a loaded layout can sit next to
                    // nodes already in the dictionary; with factor 1000, row ID 5 and point IDs 3
                    // and 4 become 1005, 1003 and 1004.
                    if (IndexFactor != 0)
                    {
                        fromPoint += IndexFactor;
                        toPoint += IndexFactor;
                        ID += IndexFactor;
                    }

                    //Block Interaction
                    RefConveyorPoint sPoint = NodeReferenceByID[fromPoint] as RefConveyorPoint;
                    // The as casts give null when the node is not a conveyor point; the first use
                    // of such a null throws and the row is skipped.
                    RefConveyorPoint ePoint = NodeReferenceByID[toPoint] as RefConveyorPoint;
                    //Node Interaction
                    RefConveyor newModel = new RefConveyor(Name);
                                      

                    // The parent ID gets the same offset as the other IDs. The parent collects
                    // both points once each, since points can be shared by neighbouring conveyors,
                    // and then the conveyor itself.
                    if (parentID != -1)
                    {
                        newModel.ParentID = parentID + (int)IndexFactor;
                        if (NodeReferenceByID.ContainsKey((uint)newModel.ParentID))
                        {
                            var parent = NodeReferenceByID[(uint)newModel.ParentID];

                            if (!parent.CoupledModels.Contains(sPoint))
                            {
                                parent.CoupledModels.Add(sPoint);
                            }

                            if (!parent.CoupledModels.Contains(ePoint))
                            {
                                parent.CoupledModels.Add(ePoint);
                            }


                            NodeReferenceByID[(uint)newModel.ParentID].CoupledModels.Add(newModel);
                        }
                    }
                    // These setters convert display values to internal units, so a missing column
                    // falls back to the given display defaults, not to the field initializers.
                    newModel.Speed = TryGetDouble(row, "_speed", 200d);
                    newModel.AccSpeed = TryGetDouble(row, "_accSpeed", 200d);
                    newModel.DecSpeed = TryGetDouble(row, "_decSpeed", 200d);
                    newModel.Capacity = TryGetInt(row, "_capa", 1);
                    newModel.ConveyorMoveType = (CONVEYOR_MOVE_TYPE)TryGetInt(row, "_convMoveType", 0);
                    newModel.InductionSpace = TryGetDouble(row, "_inductionSpace", 1000d);
                    newModel.IntervalSize = TryGetDouble(row, "_intervalSize", 1000d);
                    newModel.MinPartIntervalLen = TryGetDouble(row, "_minPartIntervalLen", 10d);
                    newModel.PartAttacment = (PART_ATTACHMENT)TryGetInt(row, "_partAttachment", 1);
                    newModel.StopingSpace = TryGetDouble(row, "_stopingSpace", 0d);
                    newModel.Width = TryGetDouble(row, "_width", 1500d);
                    newModel.ProcessingTime = TryGetDouble(row, "_processingTime", 18.25);
                    newModel.ObjectColor = TryGetColor(row);
                    //Object Passing
                    newModel.IsTwoWay = TryGetBoolean(row, "_isTwoWay", false);
                    // Point IDs are taken from the loaded points, so they already include
                    // IndexFactor.
                    newModel.FromPoint_ID = sPoint.ID;
                    newModel.ToPoint_ID = ePoint.ID;
                    newModel.ConveyorType = (CONVEYOR_TYPE)convType;

                    PartDegreeClass degreeClass = new PartDegreeClass();
                    // Older tables may lack the PartDegreeString column; then the conveyor keeps a
                    // default PartDegreeClass.
                    if (Table.Columns.Contains("PartDegreeString"))
                    {
                        degreeClass.SetDegreeValuesFromString(row["PartDegreeString"].ToString());
                    }
                    newModel.PartDegree = degreeClass;


                    newModel.Node_Layer = model_Layer;
                    newModel.bAvailableMTBF = TryGetBoolean(row, "_bAvailableMtbf", false);


                    // The conveyor is an outgoing line of its start point and an incoming line of
                    // its end point; Delete and undo keep these two lists in step.
                    sPoint.Node_Layer = model_Layer;
                    ePoint.Node_Layer = model_Layer;
                    sPoint.ToLine.Add(newModel);
                    ePoint.FromLine.Add(newModel);
                    newModel.SetName(Name);
                    newModel.SetID(ID);
                    // Position is the midpoint of the two points, and Distance is recomputed from
                    // their positions instead of read from the row; the setter then scales the
                    // measured length by UnitMaching.
                    newModel.Position = (sPoint.Position + ePoint.Position) / 2;
                    newModel.StartPos = sPoint.Position;
                    newModel.EndPos = ePoint.Position;
                    newModel.Distance =  newModel.StartPos.DistanceTo(newModel.EndPos);
                    //NodeInteraction
                    newModel.UpPoints.Add(sPoint.Position);
                    // Add throws on a duplicate ID, and the catch then skips the row after the
                    // points were already linked above.
                    NodeReferenceByID.Add(newModel.ID, newModel);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Adds a warning entry and an error marker at the conveyor's midpoint when more than one
        /// link is registered in ToLinked; ErrorPos is keyed by ID, so repeated checks overwrite
        /// the same entry.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            if (ToLinked.Count > 1)
            {
                ErrorList.Add(new LogData()
                {
                    ErrorType = ERRORTYPE.WARNING_LINK_OVER,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = "링크 개수가 허용 기준을 초과했습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = Node_Layer
                });

                ErrorPos[ID] = ("Warning Link Over", this.Position);
            }
        }

        /// <summary>
        /// A conveyor is never moved directly: it only records its current position under its ID,
        /// keeps the first recorded value, and always returns false.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(this.ID))
            {
                returnValues.Add(this.ID, this.Position);
            }
            return false;
        }

        /// <summary>
        /// Decides which node a click or box selection really targets. The caller's isMove value is
        /// ignored and replaced by the result of this method.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> returnValues = new List<uint>();
            isMove = false;
            // A single selection always selects this conveyor alone.
            if (selectIDs.Count == 1)
            {
                returnValues.Add(this.ID);
                isMove = false;
                return (this, returnValues, isMove);
            }

            // When the parent line is already in the selection, null is returned so the parent
            // handles the selection.
            if (selectIDs.Contains((uint)ParentID))
            {
                isMove = false;
                return (null, returnValues, isMove);
            }

            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parent);
            if (parent is RefConveyorLines line)
            {
                var conveyorIDs = line.CoupledModels
                    .Where(model => model is RefConveyor)
                    .Select(model => model.ID).ToList();

                // When every conveyor of the parent line is selected but the line is not, the
                // selection is promoted to the line: its ID is appended to the caller's selectIDs
                // and all conveyor IDs are returned with isMove true. An empty conveyor list never
                // promotes.
                if (!selectIDs.Contains(parent.ID) && conveyorIDs.Any() && conveyorIDs.All(id => selectIDs.Contains(id)))
                {
                    returnValues.AddRange(conveyorIDs);
                    selectIDs.Add(parent.ID);
                    isMove = true;
                    return (parent, returnValues, isMove);
                }
            }
            return (this, returnValues, isMove);
        }

        /// <summary>
        /// Removes one conveyor from its points, its parent and the node tree and returns every
        /// node that goes with it: points left unlinked, its stations and the conveyor itself.
        /// </summary>
        private List<NodeReference> DeleteUnit(NodeReference parent, RefConveyorPoint fpoint, RefConveyorPoint tpoint, RefConveyor conveyor)
        {
            List<NodeReference> retunrValues = new List<NodeReference>();
            // Unlinking comes first, so the count checks below see the point lists without this
            // conveyor.
            fpoint.ToLine.Remove(conveyor);
            tpoint.FromLine.Remove(conveyor);

            // The start point goes when no conveyor ends at it, and the end point goes when no
            // conveyor starts from it.
            if (fpoint.FromLine.Count == 0)
            {
                retunrValues.Add(fpoint);
                parent.CoupledModels.Remove(parent.CoupledModels.Find(x => x.ID == fpoint.ID));
            }

            if (tpoint.ToLine.Count == 0)
            {

                retunrValues.Add(tpoint);

                parent.CoupledModels.Remove(parent.CoupledModels.Find(x => x.ID == tpoint.ID));
            }

            // Find returns null when an ID is not in the list; List.Remove(null) then removes
            // nothing and returns false.
            parent.CoupledModels.Remove(parent.CoupledModels.Find(x => x.ID == conveyor.ID));
            foreach (var station in conveyor.StationList)
            {
                parent.CoupledModels.Remove(parent.CoupledModels.Find(x => x.ID == station.ID));
                retunrValues.Add(station);
            }
            retunrValues.Add(conveyor);

            return retunrValues;
        }

        /// <summary>
        /// Deletes every selected conveyor of this conveyor's parent line in one call and appends
        /// the removed nodes to returnValues. Conveyors without a parent fall back to the base
        /// behaviour.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            //Basic Checkers
            nodeReferenceByID.TryGetValue((uint)this.ParentID, out var parent);

            // When another selected conveyor of the same line already ran this method, this
            // conveyor is in returnValues and there is nothing left to do.
            if (returnValues.Any(node => node.ID == this.ID))
            {
                return;
            }
            if (parent == null)
            {
                base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
                return;
            }

            // ToList takes a snapshot because DeleteUnit removes entries from parent.CoupledModels
            // while the loop runs.
            var targetConvs = parent.CoupledModels.OfType<RefConveyor>().Where(conv => deleteNodeIDs.Contains(conv.ID)).ToList();

            foreach (RefConveyor conv in targetConvs)
            {
                var startPoint = conv; // each selected conveyor of the line
                if (deleteNodeIDs.Contains(startPoint.ID))
                {
                    if (nodeReferenceByID.ContainsKey(startPoint.ID))
                    {
                        RefConveyor node = nodeReferenceByID[startPoint.ID] as RefConveyor;
                        if (nodeReferenceByID.TryGetValue(node._fromPoint_ID, out var fromPoint) && nodeReferenceByID.TryGetValue(node._toPoint_ID, out var toPoint))
                        {
                            var sPoint = fromPoint as RefConveyorPoint;
                            var ePoint = toPoint as RefConveyorPoint;
                            foreach (var item in DeleteUnit(parent, sPoint, ePoint, node))
                            {
                                if (!returnValues.Contains(item))
                                {
                                    returnValues.Add(item);
                                }
                            }

                            // A line left with no coupled models is deleted too.
                            if (parent.CoupledModels.Count == 0)
                            {
                                returnValues.Add(parent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes a delete: restores the parent line first when it was deleted as well, then
        /// relinks the deleted conveyors of that line. Returns the IDs of every node put back into
        /// the dictionary.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> returnValues = new List<uint>();

            NodeReference parent;
            nodeReferenceByID.TryGetValue((uint)this.ParentID, out parent);

            // With a live parent only the conveyors and points need restoring.
            if (parent != null)
                ResetConveyor(parent, nodeReferenceByID, lstDeleteNodes, returnValues);
            else
            {
                // The parent restores itself first, so the conveyors below have a line to rejoin.
                if (lstDeleteNodes.TryGetValue((uint)this.ParentID, out parent))
                {
                    parent.DeleteUndo_Connect(nodeReferenceByID, lstDeleteNodes);
                    returnValues.Add(parent.ID);

                    ResetConveyor(parent, nodeReferenceByID, lstDeleteNodes, returnValues);
                }
            }

            return returnValues;
        }

        /// <summary>
        /// Puts every deleted conveyor of the given parent back: it is re-added to the parent,
        /// relinked to its points, registered by ID, and its stations are restored. Points that
        /// were deleted with it are restored as well. Any exception is logged and stops the rest of
        /// the loop.
        /// </summary>
        private void ResetConveyor(NodeReference parent, Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes, List<uint> returnValues)
        {
            try
            {
                // ToList takes a snapshot because the loop adds to nodeReferenceByID while
                // iterating lstDeleteNodes.
                foreach (var x in lstDeleteNodes.Where(x => x.Value.ParentID == parent.ID && x.Value is RefConveyor).ToList())
                {
                    RefConveyor conveyor = (RefConveyor)x.Value;
                    parent.CoupledModels.Add(conveyor);

                    NodeReference fromPoint;
                    // A point still in the dictionary only needs the link back; a deleted point is
                    // also registered again and rejoins the parent.
                    if (nodeReferenceByID.TryGetValue(conveyor._fromPoint_ID, out fromPoint))
                        (fromPoint as RefConveyorPoint).ToLine.Add(conveyor);
                    else if (lstDeleteNodes.TryGetValue(conveyor._fromPoint_ID, out fromPoint))
                    {
                        RefConveyorPoint point = fromPoint as RefConveyorPoint;
                        point.ToLine.Add(conveyor);
                        nodeReferenceByID.Add(point.ID, point);
                        parent.CoupledModels.Add(point);
                        returnValues.Add(point.ID);
                    }

                    NodeReference toPoint;
                    if (nodeReferenceByID.TryGetValue(conveyor._toPoint_ID, out toPoint))
                        (toPoint as RefConveyorPoint).FromLine.Add(conveyor);
                    else if (lstDeleteNodes.TryGetValue(conveyor._toPoint_ID, out toPoint))
                    {
                        RefConveyorPoint point = toPoint as RefConveyorPoint;
                        point.FromLine.Add(conveyor);
                        nodeReferenceByID.Add(point.ID, point);
                        parent.CoupledModels.Add(point);
                        returnValues.Add(point.ID);
                    }

                    // A conveyor ID already present means it was never removed, so it is not added
                    // twice and not reported back.
                    if (nodeReferenceByID.ContainsKey(conveyor.ID))
                        System.Console.WriteLine("Conveyor가 정상적으로 삭제되지 않았습니다");
                    else
                    {
                        nodeReferenceByID.Add(conveyor.ID, conveyor);
                        returnValues.Add(conveyor.ID);
                    }

                    // Each station restores its own links through its override, and its ID is
                    // reported with the rest.
                    foreach (RefConveyorStation station in conveyor.StationList)
                    {
                        station.DeleteUndo_Connect(nodeReferenceByID, lstDeleteNodes);
                        returnValues.Add(station.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so any nodes restored before the failure stay restored.
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Creates a copy of this conveyor, or fills the given obj, and links it to already copied
        /// points. Settings go through the public properties, so each getter's division and
        /// setter's multiplication cancel and the raw internal values carry over.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefConveyor();
            }

            // When obj is passed in and is not a RefConveyor, the cast gives null and the next
            // line throws.
            RefConveyor returnObj = obj as RefConveyor;
            returnObj.ConveyorType = ConveyorType;
            returnObj.Distance = Distance;
            returnObj.IsTwoWay = IsTwoWay;
            returnObj.ProcessingTime = ProcessingTime;
            returnObj.ConveyorMoveType = ConveyorMoveType;
            returnObj.Capacity = Capacity;
            returnObj.Speed = Speed;
            returnObj.AccSpeed = AccSpeed;
            returnObj.DecSpeed = DecSpeed;
            returnObj.StopingSpace = StopingSpace;
            returnObj.InductionSpace = InductionSpace;
            returnObj.Width = Width;
            returnObj.PartAttacment = PartAttacment;
            returnObj.MinPartIntervalLen = MinPartIntervalLen;
            returnObj.IntervalSize = IntervalSize;
            // The copy gets the same PartDegree reference, not a new instance.
            returnObj.PartDegree = this.PartDegree;
            returnObj.PartDegreeString = this.PartDegreeString;

            // The base copy runs before the point links below, which need the copy's identity from
            // it.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, returnObj);

            // Points are linked only when CopiedNodeByOriID already holds their copies, so points
            // must be copied before the conveyors between them; otherwise the copy keeps default
            // point IDs and positions.
            if (CopiedNodeByOriID.ContainsKey(this._fromPoint_ID))
            {
                RefConveyorPoint fromPoint = (RefConveyorPoint)CopiedNodeByOriID[this._fromPoint_ID];
                returnObj.FromPoint_ID = fromPoint.ID;
                returnObj.StartPos = fromPoint.Position;
                // The Contains checks keep a point from listing the same copy twice when Copy runs
                // again for it.
                if (!fromPoint.ToLine.Contains(returnObj))
                {
                    fromPoint.ToLine.Add(returnObj);
                }
            }
            if (CopiedNodeByOriID.ContainsKey(this._toPoint_ID))
            {
                RefConveyorPoint toPoint = (RefConveyorPoint)CopiedNodeByOriID[this._toPoint_ID];
                returnObj._toPoint_ID = toPoint.ID;
                returnObj.EndPos = toPoint.Position;
                if (!toPoint.FromLine.Contains(returnObj))
                {
                    toPoint.FromLine.Add(returnObj);
                }
            }

            return returnObj;
        }
        #endregion
    }
}
