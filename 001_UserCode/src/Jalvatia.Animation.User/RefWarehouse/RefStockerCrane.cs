/*
 * Models a stocker crane node whose motion and timing settings are stored in internal units and
 * converted through SettingList's TimeMatching and UnitMaching factors on every property get and
 * set. LoadXml builds cranes from the StockerCrane data table, links each one to its rail through
 * Line_ID and to its parent stocker's CoupledModels, and registers it by ID in the shared node
 * dictionary. Move uses that rail to keep a dragged crane on the rail's main axis and between its
 * end points, and reports the part of the drag that was cut off as CraneRackPosition data. Select
 * turns a selection of several sibling cranes into a selection of their stocker, and Copy
 * duplicates the settings and points the copy at the copied rail.
 */
using Jalvatia.Animation.ProcessLib;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefStockerCrane : NodeReference
    {
        /// <summary>
        /// Backing fields hold internal values, not display values: speeds are stored as
        /// value*UnitMaching/TimeMatching, accelerations, decelerations and distances as
        /// value*UnitMaching, and times as seconds*TimeMatching. LoadXml overwrites most of these
        /// initial values through the public setters.
        /// </summary>
        double _accSpeed = 500.0;
        double _decSpeed = 500.0;
        double _heightAccSpeed = 667;
        double _heightDecSpeed = 667;
        double _speed = 2500;
        double _heightSpeed = 667;
        double _loadingTime = 30;
        double _unloadingTime = 30;
        private double _angleSpeed = 15;
        /// <summary>
        /// ID of the RefStockerRail the crane runs on; Move and Copy look it up in the node
        /// dictionary, and LoadXml shifts it by IndexFactor together with the node ID.
        /// </summary>
        private uint _line_id = 0;
        private double _twinWaitTime = 180;
        private bool _bAvailableMtbf;
        private bool _isTwinFork = false;
        private double _horizontalDecSpeed;
        private double _horizontalCreepSpeed;
        private double _horizontalCreepDistance;
        private uint _horizontalFinePositionTime;
        private double _verticalDecSpeed;
        private double _verticalCreepSpeed;
        private double _verticalCreepDistance;
        private uint _verticalFinePositionTime;
        public uint Line_ID { get { return _line_id; } set { _line_id = value; } }
        public bool bAvailableMTBF { get { return _bAvailableMtbf; } set { _bAvailableMtbf = value; } }
        /// <summary>
        /// Failure and repair distributions are not read by LoadXml; Copy carries them from the
        /// source crane.
        /// </summary>
        private DistStruct _distMttf;
        private DistStruct _distMttr;
        public RefStockerCrane(string blockName) : base(blockName)
        {
            // A ParentID of -1 means no parent stocker; LoadXml only replaces it when the row
            // names a parent, and Select tests for -1 before looking the parent up.
            this.ParentID = -1;
        }
        public RefStockerCrane()
        {
            this.ParentID = -1;
        }

        [DisplayName("1. IsTwinFork")]
        [Description("Indicates whether the vehicle uses a twin fork")]
        [Category("1. Node Info")]
        public bool IsTwinFork
        {
            set { _isTwinFork = value; }
            get { return _isTwinFork; }
        }
        /// <summary>
        /// 적재시간
        /// </summary>
        [DisplayName("2. Loading Time | ( second )")]
        [Description("Time required to load a unit")]
        [Category("1. Node Info")]
        public double LoadingTime { get { return _loadingTime / SettingList.Instance.TimeMatching; } set { _loadingTime = value * SettingList.Instance.TimeMatching; } }
        /// <summary>
        /// 하역 시간
        /// </summary>
        [DisplayName("3. Unloading Time | ( second )")]
        [Description("Time required to unload a unit")]
        [Category("1. Node Info")]
        public double UnLoadingTime { get { return _unloadingTime / SettingList.Instance.TimeMatching; } set { _unloadingTime = value * SettingList.Instance.TimeMatching; } }
        /// <summary>
        /// Twin대기 시간
        /// </summary>
        [DisplayName("4. Twin Wait Time | ( second )")]
        [Description("Waiting time for twin fork synchronization")]
        [Category("1. Node Info")]
        public double TwinWaitTime { get { return _twinWaitTime / SettingList.Instance.TimeMatching; } set { _twinWaitTime = value * SettingList.Instance.TimeMatching; } }

        /// <summary>
        /// Marked read-only, so the property grid shows the distribution but does not let the user
        /// replace it.
        /// </summary>
        [DisplayName("MTTF")]
        [Description("Mean Time To Failure distribution")]
        [Category("1. Node Info")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct DistMttf { get { return _distMttf; } set { _distMttf = value; } }

        [DisplayName("MTTR")]
        [Description("Mean Time To Repair distribution")]
        [Category("1. Node Info")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct DistMttr { get { return _distMttr; } set { _distMttr = value; } }
        /// <summary>
        /// 수평 속도
        /// </summary>
        [DisplayName("1. Horizontal Speed | mm/s")]
        [Description("Horizontal movement speed")]
        [UnitVariable(true)]
        [Category("2. Vehicle Control")]
        public double Speed
        {
            // Example: with UnitMaching 10 and TimeMatching 2, setting 2500 stores 2500*10/2 =
            // 12500, and the getter returns 12500/10*2 = 2500. Getter and setter must stay exact
            // inverses, or values drift each time LoadXml or Copy passes them through.
            get { return (_speed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching; }
            set
            {
                _speed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching;
            }
        }
        /// <summary>
        /// 수평 가속도
        /// </summary>
        [DisplayName("2. Horizontal Acceleration | mm/s²")]
        [Description("Horizontal acceleration")]
        [UnitVariable(true)]
        [Category("2. Vehicle Control")]
        public double AccSpeed
        {
            // Accelerations are scaled by UnitMaching only, with no time factor, unlike the
            // speeds.
            get { return _accSpeed / SettingList.Instance.UnitMaching; }
            set { _accSpeed = value * SettingList.Instance.UnitMaching; }
        }
        /// <summary>
        /// 수평 감속
        /// </summary>
        [DisplayName("3. Horizontal Deceleration | mm/s²")]
        [Description("Horizontal deceleration")]
        [UnitVariable(true)]
        [Category("2. Vehicle Control")]
        public double DecSpeed
        {
            get { return _decSpeed / SettingList.Instance.UnitMaching; }
            set { _decSpeed = value * SettingList.Instance.UnitMaching; }
        }
        /// <summary>
        /// 수직 속도
        /// </summary>
        [DisplayName("4. Vertical Speed | mm/s")]
        [Description("Vertical movement speed")]
        [UnitVariable(true)]
        [Category("2. Vehicle Control")]
        public double HeightSpeed { get { return (_heightSpeed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching; } set { _heightSpeed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching; } }
        /// <summary>
        /// 수직 가속도
        /// </summary>
        [DisplayName("5. Vertical Acceleration | mm/s²")]
        [Description("Vertical acceleration")]
        [UnitVariable(true)]
        [Category("2. Vehicle Control")]
        public double HeightAccSpeed { get { return _heightAccSpeed / SettingList.Instance.UnitMaching; } set { _heightAccSpeed = value * SettingList.Instance.UnitMaching; } }
        /// <summary>
        /// 수직 감속
        /// </summary>
        [DisplayName("6. Vertical Deceleration | mm/s²")]
        [Description("Vertical deceleration")]
        [UnitVariable(true)]
        [Category("2. Vehicle Control")]
        public double HeightDecSpeed { get { return _heightDecSpeed / SettingList.Instance.UnitMaching; } set { _heightDecSpeed = value * SettingList.Instance.UnitMaching; } }         
        /// <summary>
        /// 축 회전 각
        /// </summary>
        [DisplayName("Angle Speed | deg/s")]
        [Description("Rotational angle speed")]
        [Category("2. Vehicle Control")]
        [Browsable(false)]
        public double AngleSpped { get { return _angleSpeed * SettingList.Instance.TimeMatching; } set { _angleSpeed = value / SettingList.Instance.TimeMatching; } }

        /// <summary>
        /// Here the operands are integral, so the getter divides with integer arithmetic: a stored
        /// 5 with TimeMatching 2 reads back as 2.
        /// </summary>
        [DisplayName("7. Horizontal Fine Position Time | ( second )")]
        [Description("Time for fine horizontal positioning")]
        [Category("2. Vehicle Control")]
        public uint HorizontalFinePositionTime { get { return _horizontalFinePositionTime/ SettingList.Instance.TimeMatching; } set { _horizontalFinePositionTime = value * SettingList.Instance.TimeMatching; } }
        [DisplayName("8. Vertical Fine Position Time | ( second )")]
        [Description("Time for fine vertical positioning")]
        [Category("2. Vehicle Control")]
        public uint VerticalFinePositionTime { get { return _verticalFinePositionTime / SettingList.Instance.TimeMatching; } set { _verticalFinePositionTime = value * SettingList.Instance.TimeMatching; } }
        /// <summary>
        /// Uses the same unit-and-time conversion as Speed.
        /// </summary>
        [DisplayName("9. Horizontal Creep Speed | mm/s")]
        [Description("Low-speed horizontal movement used when approaching the destination")]
        [Category("2. Vehicle Control")]
        public double HorizontalCreepSpeed { get { return (_horizontalCreepSpeed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching; } set { _horizontalCreepSpeed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching; } }
        [DisplayName("10. Horizontal Creep Deceleration | mm/s²")]
        [Description("Horizontal deceleration during creep movement")]
        [Category("2. Vehicle Control")]
        public double HorizontalDecSpeed { get { return _horizontalDecSpeed / SettingList.Instance.UnitMaching; } set { _horizontalDecSpeed = value * SettingList.Instance.UnitMaching; } }
        /// <summary>
        /// Creep distances are lengths, so only UnitMaching is applied.
        /// </summary>
        [DisplayName("11. Horizontal Creep Distance | ( millimeter )")]
        [Description("Distance traveled at horizontal creep speed")]
        [Category("2. Vehicle Control")]
        public double HorizontalCreepDistance { get { return _horizontalCreepDistance / SettingList.Instance.UnitMaching; } set { _horizontalCreepDistance = value * SettingList.Instance.UnitMaching; } }
        [DisplayName("12. Vertical Creep Speed | mm/s")]
        [Description("Low-speed vertical movement used when approaching the destination")]
        [Category("2. Vehicle Control")]
        public double VerticalCreepSpeed { get { return (_verticalCreepSpeed / SettingList.Instance.UnitMaching) * SettingList.Instance.TimeMatching; } set { _verticalCreepSpeed = (value * SettingList.Instance.UnitMaching) / SettingList.Instance.TimeMatching; } }
        [DisplayName("13. Vertical Creep Deceleration | mm/s²")]
        [Description("Vertical deceleration during creep movement")]
        [Category("2. Vehicle Control")]
        public double VerticalDecSpeed { get { return _verticalDecSpeed / SettingList.Instance.UnitMaching; } set { _verticalDecSpeed = value * SettingList.Instance.UnitMaching; } }
        [DisplayName("14. Vertical Creep Distance | ( millimeter )")]
        [Description("Distance traveled at vertical creep speed")]
        [Category("2. Vehicle Control")]
        public double VerticalCreepDistance { get { return _verticalCreepDistance / SettingList.Instance.UnitMaching; } set { _verticalCreepDistance = value * SettingList.Instance.UnitMaching; } }

        /// <summary>
        /// Creates one crane per StockerCrane row, couples it to its stocker when that stocker is
        /// already in NodeReferenceByID, and adds it to the dictionary under its shifted ID.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // Each row is handled inside its own try block. A row that throws is dropped by the
            // empty catch, and loading continues with the next row.
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("StockerCrane").Rows)
            {
                try
                {
                    string _name = TryGetString(row, "_name", string.Empty);
                    uint id = TryGetUInt(row, "_id", 0);
                    int parentID = TryGetInt(row, "_parentID", -1);
                    // Rows without a _parentID column fall back to _stocker_id for the parent
                    // stocker.
                    if (parentID == -1)
                    {
                        parentID = TryGetInt(row, "_stocker_id", -1);
                    }                    
                    uint line_id = TryGetUInt(row, "_line_id", 0);

                    if (IndexFactor != 0)
                    {
                        id += IndexFactor;
                        line_id += IndexFactor;
                        parentID += (int)IndexFactor;
                    }
                    RefStockerCrane ss = new RefStockerCrane(_name);
                    // With no parent, the constructor's -1 stays in place.
                    if (parentID != -1)
                        ss.ParentID = parentID;

                    ss.SetID(id);
                    ss.SetName(_name);
                    ss.Line_ID = line_id;
                    // The crane is coupled only if the parent entry already exists and is a
                    // RefStocker. Any other node under that ID is ignored.
                    if (NodeReferenceByID.ContainsKey((uint)parentID))
                    {
                        RefStocker stocker = NodeReferenceByID[(uint)parentID] as RefStocker;
                        if(stocker != null)
                        {
                            stocker.CoupledModels.Add(ss);
                        }                                
                    }
                    ss.Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                    ss.bAvailableMTBF = TryGetBoolean(row, "_bAvailableMtbf", false);
                    ss.IsTwinFork = TryGetBoolean(row, "_isTwinFork", false);
                    // These values go through the public setters, so the data table holds display
                    // units and the setters convert them to internal values.
                    ss.Speed = TryGetDouble(row, "_speed", 2500);
                    ss.AccSpeed = TryGetDouble(row, "_accSpeed", 500);
                    ss.DecSpeed = TryGetDouble(row, "_decSpeed", 500);
                    ss.HeightSpeed = TryGetDouble(row, "_heightSpeed", 667);
                    ss.HeightAccSpeed = TryGetDouble(row, "_heightAccSpeed", 667);
                    ss.HeightDecSpeed = TryGetDouble(row, "_heightDecSpeed", 667);
                    ss.LoadingTime = TryGetDouble(row, "_loadingTime", 30);                    
                    ss.UnLoadingTime = TryGetDouble(row, "_unloadingTime", 30);                    
                    ss.ObjectColor = TryGetColor(row);
                    // A missing _twinWaitTime column gives 0 here, not the field's initial 180.
                    // The creep and fine-position settings below also default to 0.
                    ss.TwinWaitTime = TryGetDouble(row, "_twinWaitTime", 0);

                    ss.HorizontalDecSpeed = TryGetDouble(row, "_horizontalDecSpeed", 0);
                    ss.HorizontalCreepSpeed = TryGetDouble(row, "_horizontalCreepSpeed", 0);
                    ss.HorizontalCreepDistance = TryGetDouble(row, "_horizontalCreepDistance", 0);
                    ss.HorizontalFinePositionTime = TryGetUInt(row, "_horizontalFinePositionTime", 0);

                    ss.VerticalDecSpeed = TryGetDouble(row, "_verticalDecSpeed", 0);
                    ss.VerticalCreepSpeed = TryGetDouble(row, "_verticalCreepSpeed", 0);
                    ss.VerticalCreepDistance = TryGetDouble(row, "_verticalCreepDistance", 0);
                    ss.VerticalFinePositionTime = TryGetUInt(row, "_verticalFinePositionTime", 0);

                    ss.Position = TryGetPosition(row, "Position", "0,0,0");
                    // Dictionary.Add throws on a duplicate ID. The empty catch then drops that
                    // row.
                    NodeReferenceByID.Add(ss.ID, ss);

                }
                catch (Exception ex)
                {
                }
            }
        }
        /// <summary>
        /// Cranes report no integrity errors; ErrorList and ErrorPos are left as passed in.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID,ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            
        }
        /// <summary>
        /// Deleting a crane takes no extra action here and adds nothing to returnValues.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            
        }
        /// <summary>
        /// Moves the crane by changePos. When it has a rail, the move is limited to the rail's main
        /// axis and clamped between the rail's end points, and the rejected offset is recorded in
        /// returnData. Returns false only when isUpdate is set.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // An update call leaves Position unchanged, records no data and returns false.
            if(isUpdate) return false;
            RefStockerRail rail = nodeReferenceByID.ContainsKey(Line_ID) ? nodeReferenceByID[Line_ID] as RefStockerRail : null;
            if(rail != null)
            {
                // The rail's start and end point IDs must be in the dictionary; the indexer throws
                // KeyNotFoundException otherwise.
                Vector3 startPos = nodeReferenceByID[rail.StartPoint_ID].Position;
                Vector3 endPos = nodeReferenceByID[rail.EndPoint_ID].Position;

                Vector3 diffpos = new Vector3(endPos.X - startPos.X, endPos.Y - startPos.Y, endPos.Z - startPos.Z);

                double absX = Math.Abs(diffpos.X);
                double absY = Math.Abs(diffpos.Y);
                double absZ = Math.Abs(diffpos.Z);

                // X is chosen only when its span is strictly larger than both Y and Z. Ties and a
                // Z-dominant rail fall to the Y case; for example, a span of (10,10,0) is handled
                // as Y.
                string dir = "Y";
                if (absX > absY && absX > absZ)
                    dir = "X";
                Vector3 changedPos = Position + changePos;
                if (dir == "Y")
                {
                    // X is pinned to the rail start and Z is kept, so only the Y part of the drag
                    // is honoured.
                    changedPos = new Vector3(startPos.X, changedPos.Y, Position.Z);


                    // Y is clamped between the two end points whichever one is larger. When start
                    // and end Y are equal, neither branch runs and Y is not clamped.
                    if(startPos.Y > endPos.Y)
                    {
                        if(changedPos.Y < endPos.Y)
                        {
                            changedPos.Y = endPos.Y;
                        }
                        else if(changedPos.Y > startPos.Y)
                        {
                            changedPos.Y = startPos.Y;
                        }
                    }
                    else if(startPos.Y < endPos.Y)
                    {
                        if (changedPos.Y < startPos.Y)
                        {
                            changedPos.Y = startPos.Y;
                        }
                        else if (changedPos.Y > endPos.Y)
                        {
                            changedPos.Y = endPos.Y;
                        }
                    }

                    // The recorded offset is the clamped target minus the unconstrained one.
                    // Example: Position.Y 100, changePos (5,50,0), rail Y 0..120 gives target Y
                    // 150, clamped to 120, so dist = (-5, 120-100-50 = -30, 0).
                    Vector3 dist = new Vector3(-(float)changePos.X, (float)changedPos.Y - (float)Position.Y - (float)changePos.Y, 0);
                    (string, Vector3) dataTuple = ("CraneRackPosition", dist);
                    // The list for this ID is created on first use. Repeated Move calls with the
                    // same returnData append further entries.
                    if (!returnData.ContainsKey(ID))
                        returnData[ID] = new List<(string, object)>();
                    returnData[ID].Add(dataTuple);
                    // Only the Y component of Position is written; X and Z keep their current
                    // values.
                    Position.Y = changedPos.Y;
                }
                else if (dir == "X")
                {
                    // Mirror of the Y case: Y and Z come from the rail start, and X is clamped
                    // between the end points.
                    changedPos = new Vector3(changedPos.X, startPos.Y, startPos.Z);

                    if (startPos.X > endPos.X)
                    {
                        if (changedPos.X < endPos.X)
                        {
                            changedPos.X = endPos.X;
                        }
                        else if (changedPos.X > startPos.X)
                        {
                            changedPos.X = startPos.X;
                        }
                    }
                    else if (startPos.X < endPos.X)
                    {
                        if (changedPos.X < startPos.X)
                        {
                            changedPos.X = startPos.X;
                        }
                        else if (changedPos.X > endPos.X)
                        {
                            changedPos.X = endPos.X;
                        }
                    }

                    // Example: Position.X 0, changePos (40,7,0), rail X 0..30 gives target 40,
                    // clamped to 30, so dist = (30-0-40 = -10, -7, 0).
                    Vector3 dist = new Vector3((float)changedPos.X - (float)Position.X - (float)changePos.X, -(float)changePos.Y, 0);
                    (string, Vector3) dataTuple = ("CraneRackPosition", dist);
                    if (!returnData.ContainsKey(ID))
                        returnData[ID] = new List<(string, object)>();
                    returnData[ID].Add(dataTuple);
                    Position.X = changedPos.X;
                }                
            }
            else
            {
                // Without a rail, the crane moves freely by the whole offset.
                Position += changePos;
            }
            return true;
        }
        /// <summary>
        /// Decides what a click on this crane selects. Alone it selects itself; as part of a
        /// multi-selection it may hand the selection up to its stocker, or return null.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> returnIDs = new List<uint>();

                
            // A single selected ID is taken to be this crane, so only its own ID is returned.
            if (selectIDs.Count == 1)
            {
                returnIDs.Add(ID);
                return (this, returnIDs, isMove); 
            }
            else
            {
                // The parent must exist and must not already be selected.
                if (ParentID != -1 && nodeReferenceByID.ContainsKey((uint)ParentID) && !selectIDs.Contains((uint)ParentID))
                {
                    var parentNode = nodeReferenceByID[(uint)ParentID];
                    var coupledList = parentNode.CoupledModels.Select(model => model.ID).ToList();
                    int coupleCnt = selectIDs.Intersect(coupledList).Count();
                    // Two or more of the stocker's coupled cranes in the selection count as
                    // selecting the stocker. Example: selecting cranes 11 and 12 of stocker 10
                    // returns stocker 10.
                    if (coupleCnt >= 2)
                    {
                        // This adds to the caller's list. Later calls from sibling cranes that
                        // pass the same list then find the parent already selected and skip this
                        // branch, so the parent is added once.
                        selectIDs.Add(parentNode.ID);
                        return (parentNode, returnIDs, isMove);
                    }
                }
                // The returned ID list is empty on this path, and also when the parent is
                // returned.
                return (null, returnIDs, isMove);
            }
        }
        public static int LoadLevel = 3;
        /// <summary>
        /// Copies this crane's settings into obj, or into a new crane when obj is null, then lets
        /// the base copy the shared node data. When the rail was copied too, the copy is moved onto
        /// the new rail.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefStockerCrane();
            }
            RefStockerCrane refStockerCrane = obj as RefStockerCrane;

            // Settings are copied through the public properties, so each value is converted to
            // display units and back.
            refStockerCrane.AccSpeed = AccSpeed;
            refStockerCrane.DecSpeed = DecSpeed;
            refStockerCrane.HeightAccSpeed = HeightAccSpeed;
            refStockerCrane.HeightDecSpeed = HeightDecSpeed;
            refStockerCrane.Speed = Speed;
            refStockerCrane.HeightSpeed = HeightSpeed;
            refStockerCrane.LoadingTime = LoadingTime;
            refStockerCrane.UnLoadingTime = UnLoadingTime;
            refStockerCrane.AngleSpped = AngleSpped;
            refStockerCrane.bAvailableMTBF = bAvailableMTBF;
            refStockerCrane.IsTwinFork = IsTwinFork;

            refStockerCrane.DistMttf = DistMttf;
            refStockerCrane.DistMttr = DistMttr;
            refStockerCrane.TwinWaitTime = TwinWaitTime;
            refStockerCrane.HorizontalDecSpeed = HorizontalDecSpeed;
            refStockerCrane.HorizontalCreepSpeed = HorizontalCreepSpeed;
            refStockerCrane.HorizontalCreepDistance = HorizontalCreepDistance;
            refStockerCrane.HorizontalFinePositionTime = HorizontalFinePositionTime;
            refStockerCrane.VerticalDecSpeed = VerticalDecSpeed;
            refStockerCrane.VerticalCreepSpeed = VerticalCreepSpeed;
            refStockerCrane.VerticalCreepDistance = VerticalCreepDistance;
            refStockerCrane.VerticalFinePositionTime = VerticalFinePositionTime;

            // Shared node data is copied after the crane-specific settings, into the same target
            // object.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refStockerCrane);
            
            // Line_ID is set here only when the original rail was also copied. The cast throws if
            // that entry is not a RefStockerRail.
            if (CopiedNodeByOriID.ContainsKey(this.Line_ID))
            {
                RefStockerRail railRef = (RefStockerRail)CopiedNodeByOriID[this.Line_ID];
                refStockerCrane.Line_ID = railRef.ID;
            }

            return refStockerCrane;
        }
    }
}
