/*
 * Represents one end point of a lifter. These points are read from the LifterPoint table and must
 * be registered before RefLifter.LoadXml looks them up. Once a lifter becomes the point's parent,
 * selection and movement go through that lifter. Selecting the point selects the lifter, the
 * point's own Move only records its position, and Copy reattaches the copied point as the start or
 * end of the copied lifter.
 */
using Jalvatia.Animation.User;
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefLifterPoint : NodeReference
    {
        public RefLifterPoint() : base()
        {
            ParentID = -1;
        }

        public RefLifterPoint(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        private RefLifter _conectedLifter;

        [ReadOnly(true)]
        public RefLifter ConectedLifter
        {
            get { return _conectedLifter; }
            set { _conectedLifter = value; }
        }

        /// <summary>
        /// Registers one point per row under its ID plus IndexFactor. A row that throws, for
        /// example on a duplicate ID, is skipped without any log.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable tblRefNodes = XmlDB.Instance.GetDataTablebyNodeName("LifterPoint");

            foreach (DataRow datarow in tblRefNodes.Rows)
            {
                try
                {
                    string Name = NodeReference.TryGetString(datarow, "_name", string.Empty);
                    uint id = NodeReference.TryGetUInt(datarow, "_id", 0);
                    uint layer = NodeReference.TryGetUInt(datarow, "Node_Layer", 1);

                    int parentID = NodeReference.TryGetInt(datarow, "_parentID");
                    RefLifterPoint refLifter = new RefLifterPoint(Name);
                    if (IndexFactor != 0 )
                    {
                        id += (uint)IndexFactor;
                    }
                    // A parent ID other than -1 gets the same offset; RefLifter.LoadXml later
                    // overwrites ParentID with the lifter's own ID.
                    refLifter.ParentID = parentID == -1 ? -1 : parentID + (int)IndexFactor;
                    refLifter.Node_Layer = layer;
                    refLifter.SetID(id);
                    refLifter.SetName(Name);

                    refLifter.Position = NodeReference.TryGetPosition(datarow, "Position");

                    NodeReferenceByID.Add(refLifter.ID, refLifter);
                }
                catch
                {

                }
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        /// <summary>
        /// Returns nothing more if the parent lifter is already selected. Otherwise, when the
        /// parent is a RefLifter, its ID is added to selectIDs and the lifter is returned with
        /// isMove set to true, so the lifter is selected in place of the point.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> vs = new List<uint>();
            if (selectIDs.Contains((uint)ParentID))
            {
                return (null, vs, isMove);
            }

            nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parnetNode);
            if (parnetNode is RefLifter)
            {
                selectIDs.Add(parnetNode.ID);
                isMove = true;
                return (parnetNode, vs, isMove);
            }

            return (null, vs, isMove);
        }

        /// <summary>
        /// Records the point's current position once and returns false. The point is actually
        /// shifted by RefLifter.Move through CoupledModels.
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
        /// Does nothing here; RefLifter.Delete adds its points to returnValues.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefLifterPoint();
            }
            RefLifterPoint lifterPoint = obj as RefLifterPoint;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, lifterPoint);
            // Relinks only when the parent lifter was copied too. The copy becomes the start or
            // end point of the copied lifter, chosen by comparing this point's ID with the
            // original lifter's StartPoint_ID and EndPoint_ID.
            if (ParentID != -1 && CopiedNodeByOriID.ContainsKey((uint)ParentID))
            {
                RefLifter lifter = (RefLifter)nodeReferenceByID[(uint)ParentID];
                RefLifter copyLifter = (RefLifter)CopiedNodeByOriID[(uint)ParentID];
                lifterPoint.ConectedLifter = copyLifter;
                if(lifter.StartPoint_ID== this.ID)
                {
                    copyLifter.StartPoint = lifterPoint;
                }
                else if (lifter.EndPoint_ID == this.ID)
                {
                    copyLifter.EndPoint = lifterPoint;
                }
            }

            return lifterPoint;
        }



         [StorableAttrubute(false)]
        public static int LoadLevel = 2;
    }
}
