/*
 * Loads disassembler nodes from the "DisAssembler" XML table, keeps their size in internal units,
 * and clones them. LoadXml builds one RefDisAssembler per row, offsets each ID by IndexFactor and
 * registers the node in the shared ID map. Copy sets Size on the clone before handing it to the
 * base Copy.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using THREE;


namespace Jalvatia.Animation.User
{
    public class RefDisAssembler :NodeReference
    {
        /// <summary>
        /// Holds the size already multiplied by SettingList.Instance.UnitMaching; the Size property
        /// converts on every get and set.
        /// </summary>
        double _size;
        [System.ComponentModel.Category("0. Obj Info")]
        [System.ComponentModel.DisplayName("1.Scale | ( millimeter )")]
        [System.ComponentModel.Description("Size")]
        [UnitVariable(true)]
        public double Size { get { return _size / SettingList.Instance.UnitMaching; } set { _size = value * SettingList.Instance.UnitMaching; } }
        public RefDisAssembler():base()
        {
            // -1 is the value the elevator code treats as having no parent.
            ParentID = -1;
        }
        public RefDisAssembler(uint id, string name):base(id, name)
        {
            ParentID = -1;
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataRowCollection rows = XmlDB.Instance.GetDataTablebyNodeName("DisAssembler").Rows;
            foreach (DataRow row in rows)
            {
                try
                {
                    string name = TryGetString(row, "_name", string.Empty);
                    // IndexFactor shifts every ID read from the file, so a row with _id 7 and
                    // IndexFactor 1000 gets ID 1007.
                    uint id = TryGetUInt(row, "_id", 0) + IndexFactor;

                    uint layer = TryGetUInt(row, "Node_Layer", 1);

                    Vector3 pos = TryGetPosition(row, "Position", "0,0,0");
               
                    RefDisAssembler refElevtor = new RefDisAssembler(id, name);
                    // Goes through the Size setter, so the default 1500 is scaled by UnitMaching
                    // like any read value.
                    refElevtor.Size = TryGetDouble(row, "_size", 1500);
                    refElevtor.Node_Layer = layer;
                    refElevtor.Position = pos;
                    // Dictionary.Add throws on a duplicate ID; the catch below prints the
                    // exception and the loop continues with the next row.
                    NodeReferenceByID.Add(refElevtor.ID, refElevtor);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
               Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefDisAssembler();
            }
            // If a non-null obj of another type is passed, the as-cast yields null and the next
            // line throws.
            RefDisAssembler clone = obj as RefDisAssembler;
            clone.Size = this.Size;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, clone);

            return clone;
        }
    }
}
