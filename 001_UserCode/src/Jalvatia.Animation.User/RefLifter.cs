/*
 * Models a lifter node that couples an elevator with a start and an end lifter point and carries
 * the lifter's motion, timing and height settings. LoadXml builds each lifter from the "Lifter"
 * table, which needs its points and elevator already in the shared ID dictionary. It then makes
 * them children and coupled models of the lifter and registers the lifter there. Speed, time and
 * height properties keep internal values scaled by SettingList factors and convert back on read.
 * Move, Copy, Delete, undo and SetReverse act on the lifter together with its coupled models. Link
 * IDs and machine names are kept as two parallel comma-separated strings.
 */
using Jalvatia.Animation.User;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using THREE;
using Logger;

namespace Jalvatia.Animation.User
{
    public class RefLifter : NodeReference
    {
        public RefLifter() : base()
        {
            // A new lifter starts unparented; LoadXml overwrites this from the row's _parentID.
            ParentID = -1;
        }

        /// <summary>
        /// Kept in internal units: the setter multiplies by SettingList.Instance.UnitMaching and
        /// the getter divides, so with a factor of 2 setting 150 stores 300 and reading returns
        /// 150.
        /// </summary>
        private double _accSpeed = 300;
        [Category("2. Node Spec"), DisplayName("AccSpeed | mm/s^2"), Jalvatia.Model.Base.UnitVariable(true)]
        public double AccSpeed
        {
            get { return _accSpeed / SettingList.Instance.UnitMaching; }
            set { _accSpeed = value * SettingList.Instance.UnitMaching; }
        }

        /// <summary>
        /// Scaled by UnitMaching in the same way as AccSpeed.
        /// </summary>
        private double _decSpeed = 300;
        [Category("2. Node Spec"), DisplayName("DecSpeed | mm/s^2"), Jalvatia.Model.Base.UnitVariable(true)]
        public double DecSpeed
        {
            get { return _decSpeed / SettingList.Instance.UnitMaching; }
            set { _decSpeed = value * SettingList.Instance.UnitMaching; }
        }
        /// <summary>
        /// The internal value is value × UnitMaching ÷ TimeMatching and the getter reverses both,
        /// e.g. with UnitMaching 1 and TimeMatching 2, setting 10 stores 5 and reading gives 5 ÷ 1
        /// × 2 = 10.
        /// </summary>
        private double _heightSpeed = 667;
        [Category("2. Node Spec"), DisplayName("HeightSpeed | mm/s"), Jalvatia.Model.Base.UnitVariable(true)]
        public double HeightSpeed
        {
            get { return _heightSpeed / SettingList.Instance.UnitMaching * SettingList.Instance.TimeMatching; }
            set { _heightSpeed = value * SettingList.Instance.UnitMaching / SettingList.Instance.TimeMatching; }
        }

        /// <summary>
        /// Held in internal time units (seconds × TimeMatching); LoadXml writes the raw
        /// _loadingTime column straight into this field, bypassing the setter's scaling.
        /// </summary>
        private double _loadingTime = 30;
        /// <summary>
        /// Hidden from the property grid by Browsable(false), but Copy still carries it over.
        /// </summary>
        [Category("1. Node Info"), DisplayName("PositionDelay | ( second )"),Browsable(false)]
        public double PositionDelay
        {
            get { return _positionDelay / SettingList.Instance.TimeMatching; }
            set { _positionDelay = value * SettingList.Instance.TimeMatching; }
        }

        [Category("1. Node Info"), DisplayName("4.LoadingTime | ( second )")]
        public double LoadingTime
        {
            get { return _loadingTime / SettingList.Instance.TimeMatching; }
            set { _loadingTime = value * SettingList.Instance.TimeMatching; }
        }

        /// <summary>
        /// LoadXml assigns the raw _positionDelay column here, without scaling.
        /// </summary>
        private double _positionDelay = 2;

        private double _unloadingTime = 30;
        [Category("1. Node Info"), DisplayName("5.UnLoadingTime | ( second )")]
        public double UnLoadingTime
        {
            get { return _unloadingTime / SettingList.Instance.TimeMatching; }
            set { _unloadingTime = value * SettingList.Instance.TimeMatching; }
        }

        private uint _startFloor;
        [Category("1. Node Info"), DisplayName("1.StartFloor")]
        public uint StartFloor
        {
            get { return _startFloor; }
            set
            {
                _startFloor = value;
            }
        }

        private uint _endFloor;
        [Category("1. Node Info"), DisplayName("2.EndFloor")]
        public uint EndFloor
        {
            get { return _endFloor; }
            set
            {
                _endFloor = value;
            }
        }

        /// <summary>
        /// Both points are coupled models of this lifter, so they are moved, deleted and copied
        /// along with it.
        /// </summary>
        private RefLifterPoint _startPoint;

        private RefLifterPoint _endPoint;

        /// <summary>
        /// The cached IDs are kept in step by the StartPoint, EndPoint and Elevator setters and by
        /// LoadXml; SetReverse uses them to look the nodes up in the ID dictionary.
        /// </summary>
        private uint _startPoint_id;
        [ReadOnly(true)]
        public uint StartPoint_ID
        {
            get { return _startPoint_id; }
        }

        private uint _endPoint_id;
        [ReadOnly(true)]
        public uint EndPoint_ID
        {
            get { return _endPoint_id; }
        }

        private uint _elevator_id;
        [ReadOnly(true)]
        public uint Elevator_ID
        {
            get { return _elevator_id; }
        }


        /// <summary>
        /// Parallel comma-separated lists: entry i of _linkName is a link ID and entry i of
        /// _MachingName is its machine name. RemoveMatchName and ReplaceMatchName do nothing when
        /// the two counts differ.
        /// </summary>
        private string _linkName = string.Empty;

        private string _MachingName = string.Empty;

        public RefLifterPoint StartPoint
        {
            get { return _startPoint; }
            // Setting also caches the point's ID, so assigning null throws here.
            set
            {
                _startPoint = value;
                _startPoint_id = _startPoint.ID;
            }
        }
        public RefLifterPoint EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
                _endPoint_id = _endPoint.ID;
            }
        }

        [Category("1. Node Info"), DisplayName("3.LifterHeight | ( millimeter ) ")]
        public double LifterHeight
        {
            get { return _lifterHeight / SettingList.Instance.UnitMaching; }
            // A value below LifterDepth makes the setter store LifterDepth instead of the given
            // value.
            set
            {
                if (value < LifterDepth)
                {
                    _lifterHeight = LifterDepth;
                    return;
                }
                if (StartFloor != EndFloor)
                {
                    _lifterHeight = value * SettingList.Instance.UnitMaching;
                }
                else
                {

                    _lifterHeight = value * SettingList.Instance.UnitMaching;
                }
            }
        }

        /// <summary>
        /// LoadXml fills this field directly, deriving it from the points when the stored value is
        /// under 5000.
        /// </summary>
        private double _lifterHeight;

        private RefElevator _elevator;
        public RefElevator Elevator
        {
            get { return _elevator; }
            set
            {
                _elevator = value;
                _elevator_id = _elevator.ID;
            }
        }


        private bool _bAvailableMtbf;
        [Category("1. Node Info"), DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF { get => _bAvailableMtbf; set => _bAvailableMtbf = value; }

        /// <summary>
        /// The MTTF and MTTR distributions are read-only in the grid; Copy passes them on by plain
        /// assignment.
        /// </summary>
        private DistStruct _distMttf;
        [Category("1. Node Info"), DisplayName("MTTF"), TypeConverter(typeof(ExpandableObjectConverter)), ReadOnly(true)]
        public DistStruct DistMttf { get => _distMttf; set => _distMttf = value; }

        private DistStruct _distMttr;
        [Category("1. Node Info"), DisplayName("MTTR"), TypeConverter(typeof(ExpandableObjectConverter)), ReadOnly(true)]
        public DistStruct DistMttr { get => _distMttr; set => _distMttr = value; }

        /// <summary>
        /// Backed by the enum name string _isAnode, which is parsed on every read, so the field
        /// must hold a valid ANODE name.
        /// </summary>
        [Category("1. Node Info"), DisplayName("7.IsAnode")]
        public ANODE IsAndoe
        {
            get { return (Jalvatia.Model.Base.ANODE)Enum.Parse(typeof(ANODE), _isAnode); }
            set { _isAnode = value.ToString(); }
        }

        /// <summary>
        /// Maps a floor layer to the lifter station on that floor. RefLifterStation.LoadXml fills
        /// it, and a second station on the same layer makes Add throw.
        /// </summary>
        private Dictionary<uint, NodeReference> _floorByNode = new Dictionary<uint, NodeReference>();
        [ReadOnly(true)]
        public Dictionary<uint, NodeReference> FloorByNode
        {
            get { return _floorByNode; }
        }
        [Category("1. Node Info"), DisplayName("6.Link Setting"),ReadOnly(true)]
        public string LinkSetting { get; set; } = string.Empty;


        /// <summary>
        /// Builds one lifter per row of the Lifter table. NodeReferenceByID must already hold the
        /// referenced lifter points and elevator under their offset IDs. A missing entry, a failed
        /// cast to the expected type or a duplicate ID throws, and the catch skips that row without
        /// registering anything for it.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable tblRefNodes = XmlDB.Instance.GetDataTablebyNodeName("Lifter");

            foreach (DataRow datarow in tblRefNodes.Rows)
            {
                try
                {
                    string Name = NodeReference.TryGetString(datarow, "_name", string.Empty);

                    uint id = NodeReference.TryGetUInt(datarow, "_id", 0);

                    int parentid = NodeReference.TryGetInt(datarow, "_parentID");

                    uint startFloor = NodeReference.TryGetUInt(datarow, "_startFloor", 1);

                    uint endFloor = NodeReference.TryGetUInt(datarow, "_endFloor", 1);

                    uint startPointID = NodeReference.TryGetUInt(datarow, "_startPoint_id", 0);

                    uint endPointID = NodeReference.TryGetUInt(datarow, "_endPoint_id", 0);

                    uint elevatorId = NodeReference.TryGetUInt(datarow, "_elevator_id", 0);

                    uint layer = NodeReference.TryGetUInt(datarow, "Node_Layer", 1);

                    string _linkName = NodeReference.TryGetString(datarow, "_linkName", string.Empty);

                    string _machingName = NodeReference.TryGetString(datarow, "_MachingName", string.Empty);

                    double lifterHeight = NodeReference.TryGetDouble(datarow, "_lifterHeight", 0);
                    RefLifter refLifter = new RefLifter();
                    // A parent of -1 means no parent and is kept as is; any other parent ID gets
                    // the same IndexFactor offset as every other ID.
                    refLifter.ParentID = parentid == -1 ? -1 : parentid + (int)IndexFactor;

                    // With a nonzero IndexFactor the numeric part after the first underscore of
                    // the name is shifted too, e.g. "Lifter_3" with IndexFactor 100 becomes
                    // "Lifter_103"; a non-numeric part throws and the row is skipped.
                    if (IndexFactor != 0)
                    {
                        if (Name.Contains("_"))
                        {
                            string[] nameSplit = Name.ToString().Split('_');
                            Name = nameSplit[0] + "_" + (Convert.ToUInt32(nameSplit[1]) + IndexFactor).ToString();
                        }
                        startPointID += (uint)IndexFactor;
                        endPointID += (uint)IndexFactor;
                        id += (uint)IndexFactor;
                        elevatorId += (uint)IndexFactor;
                    }
                    RefLifterPoint startPoint = NodeReferenceByID[startPointID] as RefLifterPoint;
                    RefLifterPoint endPoint = NodeReferenceByID[endPointID] as RefLifterPoint;
                    refLifter.Node_Layer = layer;
                    refLifter._startPoint = startPoint;
                    refLifter._endPoint = endPoint;
                    refLifter.EndFloor = endFloor;
                    refLifter.StartFloor = startFloor;
                    refLifter._linkName = _linkName;
                    refLifter._MachingName = _machingName;
                    // Acceleration and deceleration go through their setters, so they are scaled
                    // by UnitMaching, while the time fields below are written raw.
                    refLifter.AccSpeed = NodeReference.TryGetDouble(datarow, "_accSpeed", 300);
                    refLifter.DecSpeed = NodeReference.TryGetDouble(datarow, "_decSpeed", 300);
                    refLifter._loadingTime = NodeReference.TryGetDouble(datarow, "_loadingTime", 30);
                    refLifter._unloadingTime = NodeReference.TryGetDouble(datarow, "_unloadingTime", 30);
                    refLifter._positionDelay = NodeReference.TryGetDouble(datarow, "_positionDelay", 2);
                    refLifter.ObjectColor = NodeReference.TryGetColor(datarow);
                    // Read as an integer and cast to the enum; the property setter saves the
                    // enum's name.
                    refLifter.IsAndoe = (ANODE)NodeReference.TryGetInt(datarow, "_isAnode", 0);
                    refLifter.HeightSpeed = NodeReference.TryGetInt(datarow, "_heightSpeed", 667);
                    refLifter.bAvailableMTBF = NodeReference.TryGetBoolean(datarow, "_bAvailableMtbf", false);
                    // A stored height below 5000 is replaced by the vertical distance between the
                    // points, e.g. points at Z 1000 and 7000 give 6000. The result goes straight
                    // to the field, so neither unit scaling nor the LifterDepth check applies.
                    if (lifterHeight < 5000)
                    {
                        lifterHeight = Math.Abs(startPoint.Position.Z - endPoint.Position.Z);
                    }
                    refLifter._lifterHeight = lifterHeight;
                    // The points and the elevator become children of this lifter. Their ParentID
                    // is the offset lifter ID, which RefLifterPoint.Select and Copy use to find
                    // the lifter.
                    startPoint.ConectedLifter = refLifter;
                    startPoint.ParentID = (int)id;
                    endPoint.ConectedLifter = refLifter;
                    endPoint.ParentID = (int)id;
                    RefElevator refElevator = NodeReferenceByID[elevatorId] as RefElevator;
                    refElevator.ParentID = (int)id;
                    refLifter.Elevator = refElevator;
                    // CoupledModels holds the elevator, the start point and the end point in that
                    // order; Move, Delete, DeleteUndo_Connect and Copy all iterate this list.
                    refLifter.CoupledModels.Add(refElevator);
                    refLifter.CoupledModels.Add(startPoint);
                    refLifter.CoupledModels.Add(endPoint);
                    refLifter.SetName(Name);
                    refLifter.SetID(id);
                    refLifter._startPoint_id = startPoint.ID;
                    refLifter._endPoint_id = endPoint.ID;
                    refLifter._elevator_id = refElevator.ID;

                    refLifter.Position = NodeReference.TryGetPosition(datarow, "Position");

                    // Add throws if the ID is already present, and the catch then drops this
                    // lifter.
                    NodeReferenceByID.Add(refLifter.ID, refLifter);
                }
                catch (Exception e)
                {
                    string errLog = e.ToString();
                    continue;
                }
            }
        }

        /// <summary>
        /// Runs the base deletion, then adds the elevator and both points to returnValues so that
        /// they are removed together with the lifter.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            foreach (NodeReference node in CoupledModels)
            {
                returnValues.Add(node);
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }



        /// <summary>
        /// Returns the comma-separated link ID list built by SettingLinkRoute; GetNodeName returns
        /// the matching machine name list.
        /// </summary>
        public string GetLinkName()
        {
            return _linkName;
        }

        public string GetNodeName()
        {
            return _MachingName;
        }

        /// <summary>
        /// Opens LifterSettingForm modally and rebuilds both lists in ToLinked order only when the
        /// dialog returns OK. A link with no entry in the form's MachingData gets "0" added there,
        /// e.g. ToLinked IDs 7 and 9 with MachingData {7: "A"} give _linkName "7,9" and
        /// _MachingName "A,0". With no ToLinked links, both lists end up empty.
        /// </summary>
        public void SettingLinkRoute(Dictionary<uint, NodeReference> nodes)
        {
            LifterSettingForm form = new LifterSettingForm(nodes, this);
            form.ShowDialog();
            if (form.DialogResult == DialogResult.OK)
            {
                _linkName = string.Empty;
                _MachingName = string.Empty;
                for (int i = 0; i < ToLinked.Count; i++)
                {
                    if (!form.MachingData.ContainsKey(ToLinked[i].ID))
                    {
                        form.MachingData.Add(ToLinked[i].ID, "0");
                    }

                    string linkName = ToLinked[i].ID.ToString();
                    // The first entry has no leading comma; every later entry appends a comma and
                    // its value.
                    if (i == 0)
                    {
                        _linkName = linkName;
                        _MachingName = form.MachingData[ToLinked[i].ID].ToString();
                    }
                    else if (i == form.MachingData.Count - 1)
                    {
                        _linkName += "," + linkName;
                        _MachingName += "," + form.MachingData[ToLinked[i].ID].ToString();
                    }
                    else
                    {
                        _linkName += "," + linkName;
                        _MachingName += "," + form.MachingData[ToLinked[i].ID].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Drops every pair whose machine name equals partName, e.g. "7,9" / "A,B" with partName
        /// "A" leaves "9" / "B". Empty or mismatched lists are left as they are.
        /// </summary>
        public void RemoveMatchName(string partName)
        {
            if (string.IsNullOrEmpty(_linkName) || string.IsNullOrEmpty(_MachingName))
            {
                return;
            }

            List<string> linkNames = _linkName.Split(',').ToList();
            List<string> machNames = _MachingName.Split(',').ToList();

            if (linkNames.Count != machNames.Count)
            {
                return;
            }

            // Iterates backwards so that removing an index does not shift entries that are still
            // to be checked.
            for (int i = machNames.Count - 1; i >= 0; i--)
            {
                if (machNames[i] == partName)
                {
                    linkNames.RemoveAt(i);
                    machNames.RemoveAt(i);
                }
            }
            _linkName = string.Join(",", linkNames);
            _MachingName = string.Join(",", machNames);
        }

        /// <summary>
        /// Renames every matching machine entry in place. The link ID list is left as it was, so
        /// the pairing by index still holds.
        /// </summary>
        public void ReplaceMatchName(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(_MachingName) || string.IsNullOrEmpty(_linkName))
            {
                return;
            }

            List<string> machingNames = _MachingName.Split(',').ToList();
            List<string> linkNames = _linkName.Split(',').ToList();

            if (linkNames.Count != machingNames.Count)
            {
                return;
            }
            for (int i = 0; i < machingNames.Count; i++)
            {
                if (machingNames[i] == oldName)
                {
                    machingNames[i] = newName;
                }
            }
            _MachingName = String.Join(",", machingNames);
        }


        /// <summary>
        /// Reverses the lifter's direction by swapping the start and end floors and the two points'
        /// positions. The elevator then moves to the new start position, and the layers follow the
        /// floors. The new positions of both points and the elevator are appended to returnData
        /// under their IDs. A missing ID or any other exception is logged, and the swap stops
        /// partway.
        /// </summary>
        public void SetReverse(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, List<(string, object)>> returnData)
        {
            void AddPosToReturnData(uint id, string key, THREE.Vector3 value)
            {
                if (!returnData.ContainsKey(id))
                {
                    returnData[id] = new List<(string, object)>();
                }
                returnData[id].Add((key, value));
            }

            try
            {
                RefLifterPoint startPoint = nodeReferenceByID[this.StartPoint_ID] as RefLifterPoint;
                RefLifterPoint endPoint = nodeReferenceByID[this.EndPoint_ID] as RefLifterPoint;
                RefElevator elevator = nodeReferenceByID[this.Elevator_ID] as RefElevator;
                uint startFloor = this.StartFloor;
                uint endFloor = this.EndFloor;
                this.StartFloor = endFloor;
                this.EndFloor = startFloor;
                // The start position is saved first because it is overwritten before it is given
                // to the end point.
                THREE.Vector3 startPos = startPoint.Position;
                this.StartPoint.Position = endPoint.Position;
                this.EndPoint.Position = startPos;
                elevator.Position = this.StartPoint.Position;
                this.StartPoint.Node_Layer = endFloor;
                this.EndPoint.Node_Layer = startFloor;
                elevator.Node_Layer = endFloor;
                // The floors are already swapped, so this sets the lifter to the lower of the two
                // floors.
                this.Node_Layer = Math.Min(this.StartFloor, this.EndFloor);
                AddPosToReturnData(this.StartPoint_ID, "Position", StartPoint.Position);
                AddPosToReturnData(this.EndPoint_ID, "Position", EndPoint.Position);
                AddPosToReturnData(elevator.ID, "Position", elevator.Position);
            }
            catch (Exception ex) 
            {
                ErrorLogger.SaveLog(ex);
            }

        }

        /// <summary>
        /// Re-registers the coupled models and then the lifter itself in nodeReferenceByID and
        /// returns their IDs. If an ID is already present, Add throws; the error is logged and only
        /// the IDs added before it are returned.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> lstUndoModels = new List<uint>();
            try
            {
                foreach (NodeReference node in CoupledModels)
                {
                    nodeReferenceByID.Add(node.ID, node);
                    lstUndoModels.Add(node.ID);
                }
                

                nodeReferenceByID.Add(ID, this);
                lstUndoModels.Add(this.ID);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
            
            return lstUndoModels;

        }

        /// <summary>
        /// A purely vertical shift (X and Y zero, Z nonzero) is refused with false and nothing
        /// moves; a zero vector passes. Otherwise the elevator and both points are shifted by
        /// changePos. Every incoming and outgoing link gets a ("MoveLink", (fromID, toID)) entry in
        /// returnData, and then the lifter itself moves.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, THREE.Vector3 changePos, Dictionary<uint, THREE.Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }
            
            foreach (NodeReference node in CoupledModels)
            {
                node.Position += changePos;
            }

            foreach (RefLink link in FromLinked)
            {
                (uint fromID, uint toID) ids = (link.FromNode.ID, link.ToNode.ID);
                (string key, object value) parameter = ("MoveLink", ids);

                if (!returnData.ContainsKey(link.ID))
                {
                    returnData[link.ID] = new List<(string, object)>();
                }
                returnData[link.ID].Add(parameter);
            }
            foreach (RefLink link in ToLinked)
            {
                (uint fromID, uint toID) ids = (link.FromNode.ID, link.ToNode.ID);
                (string key, object value) parameter = ("MoveLink", ids);
                if (!returnData.ContainsKey(link.ID))
                {
                    returnData[link.ID] = new List<(string, object)>();
                }
                returnData[link.ID].Add(parameter);
            }

            this.Position = this.Position + changePos;
            return true;
        }

        /// <summary>
        /// Copies the settings through the public properties, so scaled values carry over
        /// unchanged. LifterHeight is assigned before LifterDepth, so its lower-bound check uses
        /// the copy's current depth, which is 5000 for a new lifter. The lifter is copied before
        /// its coupled models. RefLifterPoint.Copy looks up the copied lifter in CopiedNodeByOriID
        /// under its parent ID and attaches the copied point to it.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefLifter();
            }
            RefLifter lifter = obj as RefLifter;
            lifter.AccSpeed = AccSpeed;
            lifter.DecSpeed = DecSpeed;
            lifter.HeightSpeed = HeightSpeed;
            lifter.LoadingTime = LoadingTime;
            lifter.PositionDelay = PositionDelay;
            lifter.UnLoadingTime = UnLoadingTime;
            lifter.StartFloor = StartFloor;
            lifter.EndFloor = EndFloor;
            lifter.LifterHeight = LifterHeight;
            lifter.bAvailableMTBF = bAvailableMTBF;
            lifter.DistMttf = DistMttf;
            lifter.DistMttr = DistMttr;
            lifter.IsAndoe = IsAndoe;
            lifter.LifterDepth = LifterDepth;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, lifter);

            for (int i = 0; i < CoupledModels.Count; i++)
            {
                CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, null);
            }

            return lifter;
        }


        /// <summary>
        /// Marked StorableAttrubute(false); lifter points use 2 and lifter stations use 5.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 3;

        /// <summary>
        /// Holds the enum name behind IsAndoe; it defaults to N.
        /// </summary>
        private string _isAnode = ANODE.N.ToString();

        /// <summary>
        /// The lower bound enforced by the LifterHeight setter; it is a public field, and Copy
        /// carries it over.
        /// </summary>
        public int LifterDepth = 5000;
    }

}
