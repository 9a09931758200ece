/*
 * Models the buffer that pairs with a splitter and records a start and an end point by ID. LoadXml
 * fills the shared dictionary from the "SplitterBuffer" table using the same IndexFactor offset as
 * the splitter loader. Select sends selection to a RefReelSplitter parent, and Move only reports
 * the current position. Copy remaps the splitter, start and end IDs to their copies when those
 * nodes were copied in the same operation.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefSplitterBuffer : NodeReference
    {
        public static int LoadLevel = 3;

        private uint _startPoint_ID;
        private uint _endPoint_ID;
        private uint _splitter_ID;

        public uint StartPoint_ID
        {
            get { return _startPoint_ID; }
            set { _startPoint_ID = value; }
        }
        public uint EndPoint_ID
        {
            get { return _endPoint_ID; }
            set { _endPoint_ID = value; }
        }
        public uint Splitter_ID
        {
            get { return _splitter_ID; }
            set { _splitter_ID = value; }
        }
        public RefSplitterBuffer()
        {
            ParentID = -1;
        }

        public RefSplitterBuffer(string blockName)
            : base(blockName)
        {
            ParentID = -1;
        }

        /// <summary>
        /// A row that throws anywhere, including on a duplicate ID at the final Add, is skipped by
        /// the empty catch, and loading continues with the next row. ParentID is offset only when
        /// it is not -1, so a parentless buffer stays parentless.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("SplitterBuffer");
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    string name = TryGetString(row, "_name", string.Empty);
                    uint id = TryGetUInt(row, "_id", 0);
                    int parentid = TryGetInt(row, "_parentID", -1);
                    if (IndexFactor != 0)
                        id += IndexFactor;
                    RefSplitterBuffer RSB = new RefSplitterBuffer(name);
                    if (parentid != -1)
                    {
                        RSB.ParentID = parentid + (int)IndexFactor;
                    }

                    // A ParentID of -1 cast to uint becomes 4294967295. That is normally not a
                    // key, so a parentless buffer is not coupled to anything.
                    if (NodeReferenceByID.ContainsKey((uint)RSB.ParentID))
                    {
                        NodeReferenceByID[(uint)RSB.ParentID].CoupledModels.Add(RSB);
                    }

                    RSB.ObjectColor = TryGetColor(row);
                    RSB.StartPoint_ID = TryGetUInt(row, "_startPoint_ID", 0);
                    RSB.EndPoint_ID = TryGetUInt(row, "_endPoint_ID", 0);
                    RSB.Splitter_ID = TryGetUInt(row, "_splitter_ID", 0);
                    RSB.Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                    RSB.SetName(name);
                    RSB.SetID(id);
                    RSB.Position = TryGetPosition(row, "Position", "0,0,0");
                    NodeReferenceByID.Add(RSB.ID, RSB);
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Selection goes up to a RefReelSplitter parent, which is added to selectIDs and returned
        /// with isMove true. An already selected, missing or other-type parent yields null and an
        /// unchanged isMove.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> retVal = new List<uint>();
            if (selectIDs.Contains((uint)this.ParentID))
                return (null, retVal, isMove);
            else
            {
                nodeReferenceByID.TryGetValue((uint)this.ParentID, out NodeReference parent);
                if (parent is RefReelSplitter)
                {
                    selectIDs.Add(parent.ID);
                    isMove = true;
                    return (parent, retVal, isMove);
                }
            }
            return (null, retVal, isMove);
        }

        /// <summary>
        /// Reports the unmoved Position once per ID and returns false, so the buffer itself never
        /// follows changePos.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(this.ID))
                returnValues.Add(this.ID, this.Position);

            return false;
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefSplitterBuffer();
            }
            RefSplitterBuffer newnode = (RefSplitterBuffer)obj as RefSplitterBuffer;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newnode);

            // The entry found here is the splitter's copy. The new buffer and that copy are
            // pointed at each other, which completes the pair when the splitter was copied first.
            if (CopiedNodeByOriID.ContainsKey(this.Splitter_ID))
            {
                RefSplitter oriSplitter = (RefSplitter)CopiedNodeByOriID[this.Splitter_ID];

                newnode.Splitter_ID = oriSplitter.ID;

                oriSplitter.Buffer_ID = newnode.ID;
            }
            // Start and end IDs move to the copies only if those points were copied too. Otherwise
            // they keep the original IDs that base.Copy or the default constructor left.
            if (CopiedNodeByOriID.ContainsKey(this.StartPoint_ID))
            {
                newnode.StartPoint_ID = CopiedNodeByOriID[this.StartPoint_ID].ID;
            }
            if (CopiedNodeByOriID.ContainsKey(this.EndPoint_ID))
            {
                newnode.EndPoint_ID = CopiedNodeByOriID[this.EndPoint_ID].ID;
            }
            return newnode;
        }
    }
}
