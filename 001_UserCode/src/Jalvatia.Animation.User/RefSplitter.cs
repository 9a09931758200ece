/*
 * Models a splitter node that hangs off a parent, is paired with a RefSplitterBuffer through
 * Buffer_ID, and may fill the left or right slot of a RefReelSplitter parent. LoadXml builds
 * splitters from the "Splitter" table into the shared ID dictionary. Select passes selection up to
 * a RefReelSplitter parent, and Move only reports the current position. Copy relinks the buffer
 * pair and the parent's slot to the copies when those nodes were copied in the same operation.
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
    public class RefSplitter : NodeReference
    {
        public static int LoadLevel = 2;

        private uint _buffer_ID;
        private double _sizeX;
        private double _sizeY;
        private double _sizeZ;

        public double SizeX
        {
            get { return _sizeX; }
            set { _sizeX = value; }
        }
        public double SizeY
        {
            get { return _sizeY; }
            set { _sizeY = value; }
        }
        public double SizeZ
        {
            get { return _sizeZ; }
            set { _sizeZ = value; }
        }

        public uint Buffer_ID
        {
            get { return _buffer_ID; }
            set { _buffer_ID = value; }
        }

        public RefSplitter()
        {
            ParentID = -1;
        }

        public RefSplitter(string blockName)
            : base(blockName)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Each row's ID is shifted by IndexFactor so several loaded sets can share one dictionary.
        /// Example: IndexFactor 1000 with _id 5 and _parentID 3 gives ID 1005 and ParentID 1003,
        /// while _parentID -1 stays -1.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("Splitter");
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    string name = TryGetString(row, "_name", string.Empty);
                    uint id = TryGetUInt(row, "_id", 0);
                    int parentid = TryGetInt(row, "_parentID", -1);
                    if (IndexFactor != 0)
                        id += IndexFactor;
                    RefSplitter Rs = new RefSplitter(name);
                    if (parentid != -1)
                    {
                        Rs.ParentID = parentid + (int)IndexFactor;
                    }

                    // The splitter is coupled only if its parent is already in the dictionary, so
                    // parents must be loaded first for the link to form.
                    if (NodeReferenceByID.ContainsKey((uint)Rs.ParentID))
                    {
                        NodeReferenceByID[(uint)Rs.ParentID].CoupledModels.Add(Rs);
                    }

                    Rs.ObjectColor = TryGetColor(row);
                    Rs.Buffer_ID = TryGetUInt(row, "_buffer_ID", 0);
                    Rs.Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                    Rs.SetName(name);
                    Rs.SetID(id);
                    Rs.SizeX = TryGetDouble(row, "_sizeX", 0);
                    Rs.SizeY = TryGetDouble(row, "_sizeY", 0);
                    Rs.SizeZ = TryGetDouble(row, "_sizeZ", 0);
                    Rs.Position = TryGetPosition(row, "Position", "0,0,0");
                    NodeReferenceByID.Add(Rs.ID, Rs);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// changePos is not applied: the current Position is recorded under this ID, keeping any
        /// entry already there, and false is returned.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(this.ID))
                returnValues.Add(this.ID, this.Position);

            return false;
        }
        /// <summary>
        /// Selecting a splitter selects its RefReelSplitter parent instead: the parent ID is
        /// appended to selectIDs and the parent is returned with isMove true. If the parent is
        /// already selected, missing or of another type, nothing is added and isMove is returned as
        /// it came in.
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

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefSplitter();
            }
            RefSplitter newnode = (RefSplitter)obj as RefSplitter;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newnode);

            // Whichever of the pair is copied second sees the other's copy in CopiedNodeByOriID
            // and links both copies to each other. RefSplitterBuffer.Copy does the same from its
            // side, so either order works.
            if (CopiedNodeByOriID.ContainsKey(this._buffer_ID))
            {
                RefSplitterBuffer newStaion = (RefSplitterBuffer)CopiedNodeByOriID[this._buffer_ID];
                newnode.Buffer_ID = newStaion.ID;
                newStaion.Splitter_ID = newnode.ID;
            }

            if (this.ParentID != -1 && CopiedNodeByOriID.ContainsKey((uint)this.ParentID))
            {
                RefReelSplitter oriReelSplitter = (RefReelSplitter)(nodeReferenceByID[(uint)this.ParentID]);
                RefReelSplitter copyReelSplitter = (RefReelSplitter)(CopiedNodeByOriID[(uint)this.ParentID]);
                // The copy takes the same side of the copied RefReelSplitter that this splitter
                // held on the original. If it held neither side, no slot changes.
                if (oriReelSplitter.LeftSplitterID == ID)
                {
                    copyReelSplitter.LeftSplitterID = newnode.ID;
                }
                else if (oriReelSplitter.RightSplitterID == ID)
                {
                    copyReelSplitter.RightSplitterID = newnode.ID;
                }
            }

            return newnode;
        }
    }
}
