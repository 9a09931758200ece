/*
 * Loads buffer groups from the "OhtUtbGroup" table of the XML database as RefBufferGroup objects.
 * Each gets an ID, start buffer ID, end buffer ID and parent ID shifted by IndexFactor, a fixed
 * 620 by 620 buffer size, and an entry in the shared dictionary. Rows whose ID already exists are
 * skipped, and any failing row is dropped without a log. The OhtUtb loader later looks these
 * groups up by parent ID to attach its buffers.
 */
using DevExpress.XtraEditors;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System.Collections.Generic;
using System.Data;
using THREE;
using static Jalvatia.Database.XmlDB;

namespace Jalvatia.Animation.User
{
    public class RefOhtUtbGroup : RefBufferGroup
    {
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("OhtUtbGroup");
            foreach (DataRow dr in dataTable.Rows)
            {
                try
                {
                    //여기에 데이터 하나씩 Models에 넣어 준다. 
                    string _name = TryGetString(dr, "_name", string.Empty);
                    uint _id = TryGetUInt(dr, "_id", 0);
                    int _parentID = TryGetInt(dr, "_parentID", -1);

                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                    }

                    // The first node registered under an ID wins, and a later row with that ID is
                    // ignored.
                    if (NodeReferenceByID.ContainsKey(_id))
                    {
                        continue;
                    }


                    RefBufferGroup NewUTBGroup = new RefBufferGroup("BufferGroup");
                    NewUTBGroup.SetID(_id);
                    NewUTBGroup.SetName(_name);
                    NewUTBGroup.Node_Layer = TryGetUInt(dr, "Node_Layer", 1);
                    NewUTBGroup.ObjectColor = TryGetColor(dr);
                    // The offset is added even to the default. A missing _startBufferID with
                    // IndexFactor 1000 gives 1000, not 0.
                    NewUTBGroup.StartBufferID = TryGetUInt(dr, "_startBufferID", 0) + IndexFactor;
                    NewUTBGroup.EndBufferID = TryGetUInt(dr, "_endBufferID", 0) + IndexFactor;
                    double _width = 620.0;
                    double _depth = 620.0;
                    NewUTBGroup.SetBufWidth(_width);
                    NewUTBGroup.SetBufDepth(_depth);
                    NewUTBGroup.IsTwoFloorGroup = TryGetBoolean(dr, "_isTwoFloorGroup", false);

                    NewUTBGroup.Position = TryGetPosition(dr, "Position", "0,0,0");
                    if (_parentID != -1)
                    {
                        // Only the parent's ID is stored. No parent object is looked up or linked
                        // here.
                        NewUTBGroup.ParentID = _parentID + (int)IndexFactor;
                    }

                    NodeReferenceByID.Add(NewUTBGroup.ID, NewUTBGroup);
                }
                catch
                {
                }
            }

        }
    }
}
