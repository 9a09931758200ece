/*
 * Groups AGV rail lines and points under one node whose CoupledModels list holds its members, and
 * carries operations on the group through to them. LoadXml creates groups from the "AgvRailLines"
 * table; the rail-line loader attaches members only to groups already in the dictionary. Delete
 * and DeleteUndo_Connect remove and restore the group with its members. Move shifts all members
 * and reports the links touching them, and Copy duplicates the group and then each member.
 */
using Jalvatia.Database;
using Jalvatia.Model;
using System;
using System.Collections.Generic;
using System.Data;
using THREE;
using Logger;

namespace Jalvatia.Animation.User
{
    public class RefAgvRailLines : NodeReference
    {
        #region Common.3D View에서도 사용되는 NosataReference Data.

        [StorableAttrubute(false)]
        public static int LoadLevel = 0;

        #endregion

        #region Constructors

        public RefAgvRailLines()
        {

        }

        public RefAgvRailLines(string blockName) : base(blockName)
        {
        }

        #endregion

        #region Public functions
        /// <summary>
        /// Offsets the ID and the parent ID by IndexFactor, as the line loader does. The empty
        /// catch drops a failing row, including one with a duplicate ID, without any log.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {

            foreach (DataRow dr in XmlDB.Instance.GetDataTablebyNodeName("AgvRailLines").Rows)
            {
                try
                {
                    string _name = TryGetString(dr, "_name", string.Empty);
                    uint _id = TryGetUInt(dr, "_id", 0);
                    int parentID = TryGetInt(dr, "_parentID", -1);

                    if (IndexFactor != 0)
                    {
                        _id = _id + IndexFactor;
                    }
                    RefAgvRailLines node = new RefAgvRailLines(_name);
                    node.SetID(_id);
                    node.SetName(_name);
                    node.Node_Layer = TryGetUInt(dr, "Node_Layer", 1);
                    node.ObjectColor = TryGetColor(dr); 
                    node.Position = TryGetPosition(dr, "Position", "0,0,0");

                    if (parentID != -1)
                        node.ParentID = (int)(parentID + IndexFactor);
                    NodeReferenceByID.Add(node.ID, node);
                }
                catch
                {
                }

            }
        }

        /// <summary>
        /// Re-adds each member and then the group, returning their IDs in that order. Add throws on
        /// an ID already present; after logging, the list holds only the IDs added before the
        /// failure.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> returnValues = new List<uint>();
            try
            {
                foreach (NodeReference node in CoupledModels)
                {
                    nodeReferenceByID.Add(node.ID, node);
                    returnValues.Add(node.ID);
                }
                nodeReferenceByID.Add(ID, this);
                returnValues.Add(ID);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

            return returnValues;
        }
        /// <summary>
        /// Members are appended after the base delete, so the caller receives them together with
        /// the group.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);

            foreach (NodeReference node in CoupledModels)
            {
                returnValues.Add(node);
            }
        }

        /// <summary>
        /// A purely vertical shift (X and Y zero, Z nonzero) is refused with false, while a zero
        /// vector passes and returns true. Each member's Position is shifted directly. Every link
        /// in a member's FromLinked and ToLinked gets a "MoveLink" entry, keyed by link ID and
        /// carrying the (from node ID, to node ID) pair, so a link joining two members is reported
        /// twice.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0 ) { return false; }

            foreach (NodeReference node in CoupledModels)
            {
                node.Position += (changePos);

                foreach(RefLink link in node.FromLinked)
                {
                    (uint lineRelease, uint lineOccupied) value1 = (link.FromNode.ID, link.ToNode.ID);
                    (string value2, object value3) value4 = ("MoveLink", value1)  ;
                    if (!returnData.ContainsKey(link.ID))
                    {
                        returnData[link.ID] = new List<(string, object)>();
                    }
                    returnData[link.ID].Add(value4);

                }

                foreach(RefLink link in node.ToLinked)
                {
                    (uint lineRelease, uint lineOccupied) value1 = (link.FromNode.ID, link.ToNode.ID);
                    (string value2, object value3) value4 = ("MoveLink", value1);
                    if (!returnData.ContainsKey(link.ID))
                    {
                        returnData[link.ID] = new List<(string, object)>();
                    }
                    returnData[link.ID].Add(value4);
                }

                
            }

            // Key 0 collects group-wide requests; each call appends one "BaySetting" entry with a
            // null payload.
            if (!returnData.ContainsKey(0))
            {
                returnData[0] = new List<(string, object)>();
            }
            returnData[0].Add(("BaySetting", null));


            // The group's own position moves last, by the same delta as its members.
            Position += changePos;
            return true;
        }

        /// <summary>
        /// Copies the group's own data into result through the base copy, then copies every member
        /// with the same map, offset and layer. The member copies are not collected here, and only
        /// result is returned.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefAgvRailLines();
            }
            RefAgvRailLines result = obj as RefAgvRailLines;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, result);

            for(int i = 0; i < CoupledModels.Count; i++) 
            {
                //해당 라인 Copy 시 알아서 Station도 같이 들어감.
                var item  = CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName);
            }

            return result;
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {

        }

        #endregion

    }
}
