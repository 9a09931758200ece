/*
 * Loads buffer nodes from the "OhtUtb" table of the XML database. Each row becomes a plain
 * RefBuffer rather than this subclass, gets an ID shifted by IndexFactor, and is registered in the
 * shared dictionary. A row whose ID is already present is skipped. When the parent ID resolves to
 * an already loaded RefBufferGroup, the buffer gets a fixed 620 by 620 footprint and joins that
 * group's BufferList and CoupledModels.
 */
using DevExpress.XtraEditors;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.Data;
using THREE;
using static Jalvatia.Database.XmlDB;

namespace Jalvatia.Animation.User
{
    public class RefOhtUtb : RefBuffer
    {
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("OhtUtb");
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
                    // An existing node with the same offset ID is kept, and this row is ignored
                    // rather than replacing it.
                    if (NodeReferenceByID.ContainsKey(_id))
                    {
                        continue;
                    }

                    RefBuffer NewUTB = new RefBuffer(_name);
                    NewUTB.ObjectColor = TryGetColor(dr);
                    RefBufferGroup buffergroup = null;
                    if (_parentID != -1)
                    {
                        NewUTB.ParentID = _parentID + (int)IndexFactor;
                        if (NodeReferenceByID.ContainsKey((UInt32)NewUTB.ParentID))
                        {
                            // If the parent is missing or is not a RefBufferGroup, buffergroup
                            // stays null. The buffer keeps its ParentID but joins no group.
                            buffergroup = NodeReferenceByID[(UInt32)NewUTB.ParentID] as RefBufferGroup;  
                        }
                    }
                    NewUTB.Node_Layer = TryGetUInt(dr, "Node_Layer", 1);                    
                    NewUTB.IsGenEmptyPart = TryGetBoolean(dr, "_isGenEmptyPart", false);
                    NewUTB.GenPartType = TryGetString(dr, "_genPartType", string.Empty);
                    NewUTB.SetName(_name);
                    NewUTB.SetID(_id);
                    NewUTB.BufferFloor = TryGetInt(dr, "_bufferFloor", 1);

                    // The 620 width and depth apply only to grouped buffers. An ungrouped buffer
                    // keeps whatever size RefBuffer starts with.
                    if (buffergroup != null)
                    {                        
                        double _width = 620.0;
                        double _depth = 620.0;
                        NewUTB.SetBufWidth(_width);
                        NewUTB.SetBufDepth(_depth);
                        buffergroup.BufferList.Add(NewUTB);
                        buffergroup.CoupledModels.Add(NewUTB);
                    }

                    NewUTB.Position = TryGetPosition(dr, "Position", "0,0,0");

                    // The empty catch below drops a failing row with no log at all.
                    NodeReferenceByID.Add(NewUTB.ID, NewUTB);
                }
                catch
                {
                }
            }
        }
    }
}
