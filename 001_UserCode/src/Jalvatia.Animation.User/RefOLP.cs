/*
 * Builds OLP scene nodes from the "OLP" table of the XML database. LoadXml turns each row into a
 * RefOLP, shifts its ID by IndexFactor and registers it in the shared ID dictionary. CreateObject
 * returns a plain 1000-unit box to serve as its geometry.
 */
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
    public class RefOLP : NodeReference
    {       

        public RefOLP() : base()
        {
            // -1 is the "no parent" value that the other loaders also check before offsetting a
            // parent ID.
            this.ParentID = -1;
        }

        public RefOLP(uint id, string name) : base(id, name) { }

        public static object CreateObject()
        {
            object reference = new Box(1000, 1000, 1000);
            return reference;
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("OLP");
            foreach (DataRow dr in dataTable.Rows)
            {
                try
                {
                     //여기에 데이터 하나씩 Models에 넣어 준다. 
                    string _name = TryGetString(dr, "_name", string.Empty);
                    // Here the offset is always added, so with IndexFactor 1000 a stored _id of 5
                    // becomes 1005. A missing _id becomes 1000.
                    uint _id = TryGetUInt(dr, "_id", 0) + IndexFactor;
                    uint _layer = TryGetUInt(dr, "Node_Layer", 1);
                   

                    RefOLP NewOLP = new RefOLP(_id, _name);

                    NewOLP.Node_Layer = _layer;
                    NewOLP.Position = TryGetPosition(dr, "Position", "0,0,0");
                    NewOLP.ModelFilePath = TryGetString(dr, "modelFilePath", string.Empty);
                    NewOLP.AnimationFilePath = TryGetString(dr, "AniFilePath", string.Empty);

                    // Dictionary.Add throws on a duplicate ID. The catch below prints the
                    // exception and skips that row, so the first node loaded with a given ID is
                    // kept.
                    NodeReferenceByID.Add(NewOLP.ID, NewOLP);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }
    }
}
