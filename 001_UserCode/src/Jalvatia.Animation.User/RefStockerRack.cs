/*
 * Represents a stocker rack that is read from the StockerRack rows of the XML store, attached to
 * its parent stocker, and carried along when that stocker is copied. LoadXml reads each row and
 * offsets its IDs by IndexFactor. It registers the rack in the shared ID dictionary and pushes the
 * rack's Width and Height onto the parent stocker as RackWidth and RackHeight. Move and Select
 * never reposition the rack by itself: Move only reports the current position, and Select hands
 * the selection up to the parent. Copy duplicates the sizes and re-links the copy to the copied
 * rail and to the copied stocker's left or right rack slot.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System;
using THREE;
using Vector3 = THREE.Vector3;
using Color = System.Drawing.Color;
using Jalvatia.Database;

namespace Jalvatia.Animation.User
{
    public class RefStockerRack : NodeReference
    {
        /// <summary>
        /// Physical dimensions read from _sizeWidth, _sizeDepth and _sizeHeight. When a row lacks
        /// them, LoadXml falls back to Default_Width, Default_depth and Default_Height, and
        /// AisleWidth falls back to 0.
        /// </summary>
        double _sizeWidth;
        double _sizeDepth;
        double _sizeHeight;
        double _aisleWidth;

        /// <summary>
        /// ID of the rail this rack belongs to; Copy uses it to find the copied rail.
        /// </summary>
        uint _line_id =0;

        public double SizeWidth { get => _sizeWidth; set => _sizeWidth = value; }
        public double SizeHeight { get => _sizeHeight; set => _sizeHeight = value; }

        public double SizeDepth { get => _sizeDepth; set => _sizeDepth = value; }

        public double AisleWidth { get => _aisleWidth; set => _aisleWidth = value; }

        /// <summary>
        /// These integer Width and Height values are separate from SizeWidth and SizeHeight;
        /// LoadXml copies them to the parent stocker's RackWidth and RackHeight.
        /// </summary>
        public int Width { get { return _width; } set { _width = value; } }
        public int Height { get { return _height; } set { _height = value; } }

        public uint Line_ID { get=>_line_id; set=> _line_id = value; }





        [StorableAttrubute(false)]

        public static int LoadLevel = 2;

        [StorableAttrubute(false)]
        public static double Default_Width = 1630;

        [StorableAttrubute(false)]
        public static double Default_depth = 1495;
        [StorableAttrubute(false)]
        public static double Default_Height = 1310;
        int _width;
        int _height;

        /// <summary>
        /// LoadXml links a parent only when ParentID differs from -1, so -1 marks a rack with no
        /// parent.
        /// </summary>
        public RefStockerRack(string blockName) : base(blockName)
        {
            ParentID = -1;

        }

        public RefStockerRack()
        {
            ParentID = -1;
        }

        /// <summary>
        /// Rows are read in table order. The parent stocker must already be in NodeReferenceByID,
        /// because the parent lookup and the RefStocker casts read it by ID.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow i in XmlDB.Instance.GetDataTablebyNodeName(ObjectType.StockerRack.ToString()).Rows)
            {

                try
                {
                    string name = TryGetString(i, "_name", string.Empty);
                    uint tempID = TryGetUInt(i, "_id", 0);
                    int tempParentID = TryGetInt(i, "_parentID", -1);
                    uint line_id = TryGetUInt(i, "_line_id", 0);
                    if (IndexFactor != 0)
                    {
                        tempID += IndexFactor;
                        tempParentID += (int)IndexFactor;
                        line_id += IndexFactor;
                    }


                    RefStockerRack tempObj = new RefStockerRack(name);


                    tempObj.Position = TryGetPosition(i, "Position", "0,0,0");

                    if (tempParentID != -1)
                    {
                        tempObj.ParentID = tempParentID;

                        // The rack joins the parent's CoupledModels so it is handled together with
                        // that stocker.
                        NodeReferenceByID[(uint)tempObj.ParentID].CoupledModels.Add(tempObj);
                    }

                    tempObj.Node_Layer = TryGetUInt(i, "Node_Layer", 1);

                    tempObj.Line_ID = line_id;
                    tempObj.Width = TryGetInt(i, "_width", 1);
                    tempObj.Height = TryGetInt(i, "_height", 1);
                    tempObj.ObjectColor = NodeReference.TryGetColor(i);
                    tempObj.SizeWidth = TryGetDouble(i, "_sizeWidth", Default_Width);
                    tempObj.SizeHeight = TryGetDouble(i, "_sizeHeight", Default_Height);
                    tempObj.SizeDepth = TryGetDouble(i, "_sizeDepth", Default_depth);
                    tempObj.AisleWidth = TryGetDouble(i, "_aisleWidth", 0);
                    tempObj.Position = TryGetPosition(i, "Position", "0,0,0");
                    tempObj.SetID(tempID);
                    tempObj.SetName(name);
                    // Add throws on a duplicate ID. Like any other exception in the row, it is
                    // caught below, and the steps after the failure are not run for that row.
                    NodeReferenceByID.Add(tempObj.ID, tempObj);
                    ((RefStocker)NodeReferenceByID[(uint)tempObj.ParentID]).RackWidth = tempObj.Width;
                    ((RefStocker)NodeReferenceByID[(uint)tempObj.ParentID]).RackHeight = tempObj.Height;
                }
                catch (Exception err)
                {

                }
            }
        }


        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
           

        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        /// <summary>
        /// A rack does not move on its own: its current position is recorded once under its ID, and
        /// false is returned.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(ID))
            {
                returnValues.Add(ID, this.Position);
            }
       
            return false;
        }

        /// <summary>
        /// Selection escalates to the owning stocker. If the parent is not yet in selectIDs, it is
        /// added and returned; otherwise null is returned. The child ID list is always empty.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> selectChildModelIds = new List<uint>();

            if (!selectIDs.Contains((uint)ParentID))
            {
                NodeReference link = nodeReferenceByID[(uint)ParentID];
                selectIDs.Add(link.ID);
                return (link, selectChildModelIds, isMove);
            }

            return (null, selectChildModelIds, isMove);
        }

        /// <summary>
        /// The sizes are set before base.Copy. The links below read NewObj.ID, so they follow it.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefStockerRack();
            RefStockerRack NewObj = obj as RefStockerRack;


            NewObj.Width = Width;
            NewObj.Height = Height;
            NewObj.SizeWidth = SizeWidth;
            NewObj.SizeDepth = SizeDepth;
            NewObj.SizeHeight = SizeHeight;
            NewObj.AisleWidth = AisleWidth;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, NewObj);
            
            // If the rail was copied in the same operation, the copy points at the new rail
            // instead of the original.
            if (CopiedNodeByOriID.ContainsKey(Line_ID))
            {
                RefStockerRail link = (RefStockerRail)CopiedNodeByOriID[Line_ID];
                NewObj.Line_ID = link.ID;
            }
            // When the stocker was copied too, whichever of its LeftRackId or RightRackId named
            // this rack is set on the copied stocker to the new rack's ID.
            if (CopiedNodeByOriID.ContainsKey((uint)this.ParentID))
            {
                RefStocker OriObj = nodeReferenceByID[(uint)ParentID] as RefStocker;
                if(OriObj.LeftRackId == ID)
                {
                    ((RefStocker)CopiedNodeByOriID[(uint)ParentID]).LeftRackId = NewObj.ID;
                }
                else if(OriObj.RightRackId == ID)
                {
                    ((RefStocker)CopiedNodeByOriID[(uint)ParentID]).RightRackId = NewObj.ID;
                }
            }

            return NewObj;
        }
    }

}
