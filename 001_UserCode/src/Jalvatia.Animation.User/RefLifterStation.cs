/*
 * Represents a floor station of a lifter, read from the LifterStation table. When a row names a
 * lifter, that lifter must already be loaded. The station is then added to the lifter's
 * FloorByNode under its layer and made a child of that lifter. Copy points the copied station at
 * the copied lifter when both are copied together.
 */
using Jalvatia.Animation.User;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefLifterStation : NodeReference
    {
        public RefLifterStation() : base()
        {
            ParentID = -1;
        }

        public RefLifterStation(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        private RefLifter _conectedLifter;
        private uint _lifter_ID;

        public uint LifterID
        {
            get { return _lifter_ID; }
            set { _lifter_ID = value; }
        }

        public RefLifter ConectedLifter
        {
            get { return _conectedLifter; }
            set { _conectedLifter = value; }
        }

        /// <summary>
        /// Unlike the point and lifter loaders, this one reads _name, _id and Position with Convert
        /// directly, so a missing or malformed value throws and the row is skipped. Position must
        /// be three comma-separated integers, which are applied through Translate.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable tblRefNodes = XmlDB.Instance.GetDataTablebyNodeName("LifterStation");

            foreach (DataRow datarow in tblRefNodes.Rows)
            {
                try
                {
                    string Name = Convert.ToString(datarow["_name"]);
                    uint id = Convert.ToUInt32(datarow["_id"]);
                    uint layer = NodeReference.TryGetUInt(datarow, "Node_Layer", 1);

                    string[] refpos = Convert.ToString(datarow["Position"]).Split(',');
                    int posX = Convert.ToInt32(refpos[0]);
                    int posY = Convert.ToInt32(refpos[1]);
                    int posZ = Convert.ToInt32(refpos[2]);

                    uint LifterId = 0;

                    if (IndexFactor != 0)
                    {
                        id += (uint)IndexFactor;
                    }

                    RefLifterStation refLifter = new RefLifterStation("LifterStation");
                    refLifter.SetID(id);
                    // The _lifter_ID column is optional. When it is present, the lifter must
                    // already be in NodeReferenceByID and its FloorByNode must not yet hold this
                    // layer; otherwise the row is dropped before the station is registered.
                    if (tblRefNodes.Columns.Contains("_lifter_ID"))
                    {
                        LifterId = Convert.ToUInt32(datarow["_lifter_ID"]);
                        if (IndexFactor != 0)
                        {
                            LifterId += (uint)IndexFactor;
                        }
                        RefLifter lifter = NodeReferenceByID[LifterId] as RefLifter;
                        lifter.FloorByNode.Add(layer, refLifter);
                    }
                    // A lifter ID of 0 means no lifter, which leaves ParentID at -1.
                    if (LifterId != 0)
                    {
                        refLifter.ParentID = (int)LifterId;
                    }

                    refLifter.Node_Layer = layer;
                    refLifter.SetName(Name);
                    refLifter.Translate(posX, posY, posZ);
                    refLifter.LifterID = LifterId;

                    NodeReferenceByID.Add(refLifter.ID, refLifter);
                }
                catch
                {

                }
            }
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefLifterStation();
            }
            RefLifterStation lifterStation = obj as RefLifterStation;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, lifterStation);
            // Relinks only when the original lifter was part of the same copy; otherwise LifterID
            // and ConectedLifter are not set here.
            if (_lifter_ID != 0 && CopiedNodeByOriID.ContainsKey(_lifter_ID))
            {
                RefLifter lifter = (RefLifter)CopiedNodeByOriID[_lifter_ID];

                lifterStation.LifterID = lifter.ID;
                lifterStation.ConectedLifter = lifter;
            }

            return lifterStation;
        }



        [StorableAttrubute(false)]
        public static int LoadLevel = 5;
    }
}
