/*
 * Represents an unstacker node whose only setting of its own is Size. Size is stored multiplied by
 * SettingList.Instance.UnitMaching and shown divided by it. LoadXml builds nodes from UnStacker
 * rows, and Copy duplicates the size before the base copy.
 */
using DevExpress.Utils.Serializing;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Jalvatia.Model.Base;
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using THREE;
using Jalvatia.Database;

namespace Jalvatia.Animation.User
{
    public class RefUnStacker : NodeReference
    {


        // 유닛사이즈 (mm)
        double _size;

        [Category("0. Obj Info"), DisplayName("1.Scale | ( millimeter )"), Description("크기"), UnitVariable(true)]
        public double Size
        {
            // With UnitMaching 2, setting 1500 stores 3000 and reading returns 1500.
            get => _size / SettingList.Instance.UnitMaching;
            set => _size = value * SettingList.Instance.UnitMaching;
        }
        public RefUnStacker() : base() { ParentID = -1; }
        public RefUnStacker(uint id, string name) : base(id, name) { ParentID = -1; }

        /// <summary>
        /// Each row has its own try, so a failing row is printed to the console and skipped while
        /// the rest load.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (System.Data.DataRow data in XmlDB.Instance.GetDataTablebyNodeName("UnStacker").Rows)
            {
                try
                {
                    var _name = TryGetString(data, "_name", string.Empty);
                    // IndexFactor is added unconditionally; a zero factor leaves the ID unchanged.
                    var _id = TryGetUInt(data, "_id", 0) + IndexFactor;
                    var _layer = TryGetUInt(data, "Node_Layer", 1);

                    var node = new RefUnStacker(_id, _name);

                    // Goes through the Size setter, so the 1500 fallback is also scaled by
                    // UnitMaching.
                    node.Size = TryGetDouble(data, "_size", 1500);

                    node.Node_Layer = _layer;

                    node.Position = TryGetPosition(data, "Position", "0,0,0");

                    NodeReferenceByID.Add(node.ID, node);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }


            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
            Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefUnStacker();
            RefUnStacker node = obj as RefUnStacker;

            // Reading Size divides and setting it multiplies by the same factor, so the copy ends
            // with the original internal size, up to floating-point rounding.
            node.Size = this.Size;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, node);
            return node;
        }

    }
}
