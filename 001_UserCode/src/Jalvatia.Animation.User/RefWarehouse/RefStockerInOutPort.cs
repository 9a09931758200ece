/*
 * Models a stocker in/out port node with a rotation time and a reading time, each stored
 * internally as seconds multiplied by SettingList's TimeMatching. LoadXml reads the
 * StockerInOutPort table, lets the shared equipment loader fill the common fields, applies the two
 * times, then registers each port and returns the ports it loaded. Copy duplicates the two times
 * before handing the rest to the base copy.
 */
using Jalvatia.Animation.ProcessLib;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefStockerInOutPort : RefEQP
    {
        /// <summary>
        /// Initial values are internal values; LoadXml sets both times through the setters.
        /// </summary>
        double _readingTime = 30;
        double _rotationTime = 0;

        public static int LoadLevel = 9;

        [DisplayName("RotationTime | ( second ) ")]
        [Category("2. 노드 Spec 정보")]
        public double RotationTime { get { return _rotationTime / SettingList.Instance.TimeMatching; } set { _rotationTime = value * SettingList.Instance.TimeMatching; } }

        [DisplayName("ReadingTime | ( second ) ")]
        [Category("2. 노드 Spec 정보")]
        public double ReadingTime { get { return _readingTime / SettingList.Instance.TimeMatching; } set { _readingTime = value * SettingList.Instance.TimeMatching; } }

        public RefStockerInOutPort()
        {
            this.ParentID = -1;
        }
        public RefStockerInOutPort(string blockName) : base(blockName) { this.ParentID = -1; }
        public RefStockerInOutPort(uint id, string name) : base(id, name) { this.ParentID = -1; }

        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {

            DataTable table = XmlDB.Instance.GetDataTablebyNodeName("StockerInOutPort");
            List<NodeReference> nodeList = new List<NodeReference>();
            // A missing table yields an empty list, and the dictionary is left untouched.
            if (table == null) return nodeList;
            foreach (DataRow row in table.Rows)
            {
                try
                {
                    string _name = TryGetString(row, "_name", string.Empty);
                    // The offset is always added; IndexFactor 0 leaves the ID unchanged.
                    uint id = TryGetUInt(row, "_id", 0) + IndexFactor;

                    RefStockerInOutPort ss = new RefStockerInOutPort(_name);

                    // The shared equipment loader fills the common fields from the row. Its result
                    // is cast back, which throws if it is not a port.
                    ss = (RefStockerInOutPort)LoadEqpXml(IndexFactor, ss, id, row, table);

                    // A missing _rotationTime column gives 10 here, not the field's initial 0.
                    ss.RotationTime = TryGetDouble(row, "_rotationTime", 10);
                    ss.ReadingTime = TryGetDouble(row, "_readingTime", 30);
                    ss.SetName(_name);
                    ss.SetID(id);
                    // A duplicate ID throws before nodeList.Add, so the dropped row ends up in
                    // neither the dictionary nor the returned list.
                    NodeReferenceByID.Add(ss.ID, ss);
                    nodeList.Add(ss);
                }
                catch (Exception ex)
                {

                }
            }
            return nodeList;
        }
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefStockerInOutPort();
            }
            RefStockerInOutPort refStockerInOut = obj as RefStockerInOutPort;
            // The times are copied through the properties before base.Copy fills the shared
            // equipment data.
            refStockerInOut.RotationTime = RotationTime;
            refStockerInOut.ReadingTime = ReadingTime;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refStockerInOut);

            return refStockerInOut;
        }
    }
}
