/*
 * Defines a stacker node with a scaled size and a processing capacity. LoadXml creates one per row
 * of the "Stacker" table, offsets its ID and registers it in the shared dictionary. Copy carries
 * the size over to a new or supplied instance before the base copy.
 */
using DevExpress.XtraEditors;
using Jalvatia.Animation;
using Jalvatia.Model.Base;
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefStacker : NodeReference
    {
        private double _size;

        [Category("0. Obj Info")]
        [DisplayName("1.Scale | ( millimeter )")]
        [Description("크기")]
        [UnitVariable(true)]
        public double Size { get { return _size / SettingList.Instance.UnitMaching; } set { _size = value * SettingList.Instance.UnitMaching; } }

        private uint _processingCapa = 2;
        [Category("1. Node Info")]
        [Description("프로세싱 Capa")]
        public uint ProcessingCapa
        {
            get { return _processingCapa; }
            set { _processingCapa = value; }
        }

        public RefStacker()
        {
            ParentID = -1;
        }
        public RefStacker(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dtReturnJR = XmlDB.Instance.GetDataTablebyNodeName("Stacker");
            foreach (DataRow row in dtReturnJR.Rows)
            {
                try
                {
                    string name = TryGetString(row, "_name", string.Empty);
                    // IndexFactor is added without a zero check, and a factor of 0 leaves the file
                    // ID unchanged.
                    uint id = TryGetUInt(row, "_id", 0) + IndexFactor;
                    uint layerNo = TryGetUInt(row, "Node_Layer", 1);

                    RefStacker stacker = new RefStacker(id, name);
                    // The 1500 default is used when _size is missing and, like any read value, is
                    // scaled by the Size setter.
                    stacker.Size = TryGetDouble(row, "_size", 1500);
                    stacker.Node_Layer = layerNo;
                    stacker.Position = TryGetPosition(row, "Position", "0,0,0");
                    stacker.ProcessingCapa = TryGetUInt(row, "_processingCapa", 2);
                    NodeReferenceByID.Add(stacker.ID, stacker);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefStacker();
            }
            RefStacker newnode = (RefStacker)obj as RefStacker;
            // Size is copied through the property, so the scaled field ends up equal to the
            // original's. ProcessingCapa is not set here.
            newnode.Size = Size;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newnode);

            return newnode;
        }
    }
}
