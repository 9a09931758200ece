/*
 * Groups conveyors and related nodes under one parent node, so that each move, copy, delete or
 * undo on the group also reaches every node in CoupledModels. SetReverse flips each coupled
 * RefConveyor end for end. It swaps the conveyor's start and end points, rewires the in and out
 * lists of the RefConveyorPoint nodes it touches, and reports a new rotation for it. LoadXml
 * builds groups from "ConveyorLines" rows and offsets their IDs by IndexFactor. It leaves
 * CoupledModels empty; RefConveyorStation.LoadXml is one loader that adds children to it.
 */
namespace Jalvatia.Animation.User
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using Jalvatia.Animation;
    using Jalvatia.Database;
    using Jalvatia.Model.Base;
    using THREE;

    public class RefConveyorLines : NodeReference
    {
        #region Fields(2)

        [StorableAttrubute(false)]
        public static int Defalut_Length = 2000;
        public static int LoadLevel = 0;
        private double _distance = 0;
        private double _width = 0;

        #endregion Fields

        #region Constructors(2)

        public RefConveyorLines()
        {
            ;
        }

        public RefConveyorLines(string blockName)
            : base(blockName)
        {
        }

        #endregion Constructors

        #region Properties(2)

        [Category("1. Node Info"), DisplayName("1.Conveyor Width | ( millimeter )")]
        [UnitVariable(true)]
        public double Width
        {
            // The field holds an internal value. The getter divides it by
            // SettingList.Instance.UnitMaching and the setter multiplies by it, so with a factor
            // of 10, setting 5 stores 50 and reading gives 5 again.
            get { return this._width / SettingList.Instance.UnitMaching; }
            set { _width = value * SettingList.Instance.UnitMaching; }
        }

        [Category("1. Node Info"), DisplayName("2.Conveyor Length | ( millimeter ) ")]
        [UnitVariable(true)]
        public double Distance
        {
            // Uses the same UnitMaching scaling as Width.
            get { return this._distance / SettingList.Instance.UnitMaching; }
            set { _distance = value * SettingList.Instance.UnitMaching; }
        }

        #endregion Properties

        #region Methods(11)

        // Public Methods (11) 

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
           
           
        }

        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            // Puts the coupled models and then the group back into the dictionary and returns
            // their IDs in that order; children 7 and 8 give [7, 8, own ID].
            List<uint> values = new List<uint>();
            try
            {
                foreach (NodeReference item in CoupledModels)
                {
                    // Dictionary.Add throws on an ID that is already present. The catch logs it,
                    // and only the IDs added before the failure are returned.
                    nodeReferenceByID.Add(item.ID, item);
                    values.Add(item.ID);
                }

                nodeReferenceByID.Add(this.ID, this);
                values.Add(this.ID);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return values;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            // Every coupled model is appended to returnValues after the base deletion, so the
            // caller receives the children along with the group.
            foreach (var item in CoupledModels)
            {
                returnValues.Add(item);
            }
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // A null obj means this is the top-level copy; a subclass passes in its own instance
            // instead.
            if (obj == null)
                obj = new RefConveyorLines();
            RefConveyorLines recLines = (RefConveyorLines)obj;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, recLines);
            // Children copy into the same maps. RefConveyorPoint.Copy and RefConveyorStation.Copy
            // reconnect only to conveyors already recorded in CopiedNodeByOriID, so the order of
            // CoupledModels decides which links are rebuilt.
            for (int i = 0; i < CoupledModels.Count; i++)
            {
                CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName);
            }
            return recLines;
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            foreach (var item in CoupledModels)
            {
                // Children are shifted directly, not through their own Move, so no conveyor length
                // or rotation is recomputed.
                item.Position += changePos;
                // Each link into or out of a moved child gets a "MoveLink" entry keyed by the
                // link's ID, holding its (from node ID, to node ID) pair. A link touching two
                // children is recorded once per child.
                foreach (var previous in item.FromLinked)
                {
                    var obj = (previous.FromNode.ID, previous.ToNode.ID);
                    var link = ("MoveLink", (object)obj);
                    if (!returnData.ContainsKey(previous.ID)) returnData[previous.ID] = new List<(string paraName, object value)>();
                    returnData[previous.ID].Add(link);
                }
                foreach (var next in item.ToLinked)
                {
                    var obj = (next.FromNode.ID, next.ToNode.ID);
                    var link = ("MoveLink", (object)obj);
                    if (!returnData.ContainsKey(next.ID)) returnData[next.ID] = new List<(string paraName, object value)>();
                    returnData[next.ID].Add(link);
                }
            }
            // The group's own position moves by the same offset. returnValues is not written, and
            // the result is always true.
            Position += changePos;
            return true;
        }

        /// <summary>
        /// Change Reverse Conveyor.
        /// </summary>
        /// <param name="nodeReferenceByID">geometry Total List</param>
        /// <param name="returnData">Strobe geometry Conveyor ID / Value changes</param>
        public void SetReverse(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, List<(string paraName, object value)>> returnData)
        {
            try
            {
                foreach (var item in CoupledModels)
                {
                    // Only RefConveyor children are reversed; stations and other coupled models
                    // are skipped.
                    RefConveyor conveyor = item as RefConveyor;
                    if (conveyor != null)
                    {
                        //line StartPos EndPos 변경
                        Vector3 stPos = conveyor.StartPos;
                        Vector3 edPos = conveyor.EndPos;

                        var fromPOint_id = conveyor.FromPoint_ID;
                        var toPoint_id = conveyor.ToPoint_ID;

                        // A missing point ID throws, and a node that is not a point gives null.
                        // Either way the catch logs it and stops, and conveyors handled earlier
                        // stay reversed.
                        var fromPoint = nodeReferenceByID[fromPOint_id] as RefConveyorPoint;
                        var toPoint = nodeReferenceByID[toPoint_id] as RefConveyorPoint;

                        conveyor.StartPos = edPos;
                        conveyor.EndPos = stPos;
                        conveyor.FromPoint_ID = toPoint_id;
                        conveyor.ToPoint_ID = fromPOint_id;

                        // The start point's two lists are swapped wholesale. The end point's lists
                        // are moved only when its ToLine is empty, that is, when no conveyor
                        // starts there.
                        List<RefConveyor> cLines = fromPoint.FromLine;
                        fromPoint.FromLine = fromPoint.ToLine;
                        fromPoint.ToLine = cLines;
                        if (toPoint.ToLine.Count == 0)
                        {
                            toPoint.ToLine = toPoint.FromLine;
                            toPoint.FromLine = new List<RefConveyor>();
                        }

                        // The direction comes from the swapped positions. For example, a new start
                        // of (0,0,0) and end of (500,0,0) give (1,0,0), and the quaternion turning
                        // +Y onto it is 90° about -Z.
                        Vector3 sourcePosition = new Vector3(conveyor.StartPos.X, conveyor.StartPos.Y, conveyor.StartPos.Z);
                        Vector3 dir = new Vector3(conveyor.EndPos.X, conveyor.EndPos.Y, conveyor.EndPos.Z);
                        Vector3 sourcePositionTarget = dir - sourcePosition;
                        sourcePositionTarget.Normalize();


                        Quaternion quaternion = new Quaternion().SetFromUnitVectors(new Vector3(0, 1, 0), sourcePositionTarget);

                        // Only the rotation is reported, under the conveyor's ID; StartPos and
                        // EndPos were changed in place.
                        if (!returnData.ContainsKey(item.ID)) returnData[item.ID] = new List<(string paraName, object value)>();
                        returnData[item.ID].Add(("Quaternion", quaternion));


                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        #endregion Methods

        #region StaticMethods(1)

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // Each row becomes one group node. A row that throws, for example on a duplicate ID in
            // Add, is skipped.
            foreach (DataRow item in XmlDB.Instance.GetDataTablebyNodeName("ConveyorLines").Rows)
            {
                try
                {
                    string Name = RefConveyorLines.TryGetString(item, "_name", string.Empty);
                    // The local ParentID holds the row's _id, which becomes the node's own ID;
                    // with IndexFactor 1000, _id 5 becomes 1005.
                    uint ParentID = RefConveyorLines.TryGetUInt(item, "_id", 0);
                    uint lineLayer = RefConveyorLines.TryGetUInt(item, "Node_Layer", 1);
                    if (IndexFactor != 0)
                    {
                        ParentID += IndexFactor;
                    }

                    RefConveyorLines refLines = new RefConveyorLines(Name);
                    refLines.SetID(ParentID);
                    refLines.SetName(Name);
                    refLines.Node_Layer = lineLayer;
                    refLines.ObjectColor = TryGetColor(item);
                    refLines.Position = TryGetPosition(item, "Position", "0,0,0");
                    // A _parentID of -1 means no parent and is kept as it is. Any other value gets
                    // the same offset, so 3 becomes 1003.
                    refLines.ParentID = (int)RefConveyorLines.TryGetInt(item, "_parentID", -1);
                    if (refLines.ParentID != -1)
                    {
                        refLines.ParentID = refLines.ParentID + (int)IndexFactor;
                    }
                    NodeReferenceByID.Add(refLines.ID, refLines);
                }
                catch { }
            }
        }

        #endregion StaticMethods
    }
}
