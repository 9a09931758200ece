/*
 * Elevator nodes that belong to a parent lifter. LoadXml reads the "Elevator" table, offsetting
 * both the node ID and a set parent ID by IndexFactor. Select forwards selection to a RefLifter
 * parent, and Copy points a lifter copied in the same operation at the new clone. Move never moves
 * the node; it only reports its current position and returns false. CheckInteGrity and Delete do
 * nothing.
 */
using Jalvatia.Database;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;
namespace Jalvatia.Animation.User
{
    /// <summary>
    /// 층간에 움직이는 Node 입니다.
    /// </summary>
    public class RefElevator : NodeReference
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 2;

        /// <summary>
        /// Plain integer settings with no unit scaling, loaded from _speed and _rotation and copied
        /// by Copy.
        /// </summary>
        int _speed = 40;
        [Category("1. Node Info"), Description("직선 속도")]
        public int Speed { get { return _speed; } set { _speed = value; } }


        int _rotation = 15;
        /// <summary>
        /// Inside this class the name Rotation means this int, not the rotation vector that RefEQP
        /// reads through Rotation.X.
        /// </summary>
        [Category("1. Node Info"), Description("회전 속도")]
        public int Rotation { get { return _rotation; } set { _rotation = value; } }

        public RefElevator() : base()
        {
            ParentID = -1;
            
        }

        public RefElevator(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        /// <summary>
        /// There is no try/catch here, so a bad row or a duplicate ID thrown by Add stops the load
        /// and reaches the caller.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataRowCollection rows = XmlDB.Instance.GetDataTablebyNodeName("Elevator").Rows;
            foreach (DataRow row in rows)
            {
                string Name = TryGetString(row, "_name", string.Empty);
                uint id = TryGetUInt(row, "_id", 0);
                if(IndexFactor != 0) 
                {
                    id = id + IndexFactor;
                }
                RefElevator refElevtor = new RefElevator(Name);  
                refElevtor.SetID(id);
                refElevtor.SetName(Name);
                refElevtor.Speed = TryGetInt(row, "_speed", 40);
                refElevtor.Rotation = TryGetInt(row, "_rotation", 15);
                uint Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                refElevtor.Node_Layer = Node_Layer;
                int parentID = TryGetInt(row, "_parentID", -1);
                // -1 stays -1 as no parent; otherwise the offset matches the node IDs, so
                // _parentID 5 with IndexFactor 1000 becomes 1005.
                refElevtor.ParentID = parentID == -1 ? -1 : parentID + (int)IndexFactor;
                refElevtor.ObjectColor = TryGetColor(row);
                refElevtor.Position = TryGetPosition(row, "Position", "0,0,0");
                NodeReferenceByID.Add(refElevtor.ID, refElevtor);
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues,
            Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // Records the unchanged position once per ID; returning false reports that this node
            // did not move.
            if (!returnValues.ContainsKey(ID))
            {
                returnValues.Add(ID, Position);
            }
            return false;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {

        }
        /// <summary>
        /// If the parent is already selected nothing more is added; if the parent is a RefLifter
        /// its ID is appended to the caller's selectIDs and it is returned with isMove true. The
        /// returned ID list is always empty.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> returnSelect = new List<uint>();
            if (selectIDs.Contains((uint)ParentID))
            {
                return (null, returnSelect, isMove);
            }

            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parent);
            if(parent is RefLifter) 
            {
                selectIDs.Add(parent.ID);
                isMove = true;
                return (parent, returnSelect, isMove);
            }
            return (null, returnSelect, isMove);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
            Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefElevator();
            }
            RefElevator clone = obj as RefElevator;
            clone.Speed = this.Speed;
            clone.Rotation = this.Rotation;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, clone);

            // Runs after base.Copy and only when the parent was copied in the same operation, so
            // the copied lifter gets this clone as its Elevator.
            if (ParentID != -1 && CopiedNodeByOriID.ContainsKey((uint)ParentID))
            {
                RefLifter lifter = CopiedNodeByOriID[(uint)ParentID] as RefLifter;
                lifter.Elevator = clone;
            }
            return clone;
        }
    }
}
