/*
 * Defines a marker node that hides the inherited model and animation file paths from property
 * grids and builds markers from the XML database's Marker table into the shared ID registry.
 */
using Jalvatia.Database;
using System.ComponentModel;
using System.Data;
using Jalvatia.Model.Base;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefMarker : NodeReference
    {
        [Browsable(false)]
        public new string ModelFilePath { get => base.ModelFilePath; set => base.ModelFilePath = value; }

        [Browsable(false)]
        public new string AnimationFilePath { get => base.AnimationFilePath; set => base.AnimationFilePath = value; }

        public RefMarker(string blockName)
            : base(blockName)
        {
            ParentID = -1;
        }

        public RefMarker()
        {
        }

        /// <summary>
        /// Each row is read separately: a bad value, or an ID already in NodeReferenceByID (which
        /// makes Add throw), is printed to the console and only that row is skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable table = XmlDB.Instance.GetDataTablebyNodeName("Marker");
            foreach (DataRow row in table.Rows)
            {
                try
                {
                    string name = row["_name"].ToString();
                    uint id = Convert.ToUInt32(row["_id"]);
                    uint Node_Layer = TryGetUInt(row, "Node_Layer", 1);

                    if (IndexFactor != 0)
                    {
                        // Offsets every loaded ID, e.g. row ID 5 with factor 1000 becomes 1005.
                        id += IndexFactor;
                    }

                    NodeReference node = new RefMarker("Marker");

                    node.SetID(id);
                    node.SetName(name);
                    node.Node_Layer = Node_Layer;
                    node.Position = TryGetPosition(row, "Position");

                    NodeReferenceByID.Add(node.ID, node);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public static int LoadLevel = 1;

    }
}
