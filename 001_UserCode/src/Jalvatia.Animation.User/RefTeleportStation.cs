/*
 * Defines a teleport station node that carries a processing time, a type name and the name in
 * _MachingName, which is shown read-only as TelePortSetting. LoadXml builds stations from
 * TeleportStation rows, and TelePortSettingFunc edits the two names through a modal TpSettingForm.
 * Copy duplicates all three values before the base copy runs.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefTeleportStation : NodeReference
    {
        /// <summary>
        /// _TypeName has no public property; only LoadXml, TelePortSettingFunc and Copy set it.
        /// </summary>
        string _TypeName = string.Empty;
        string _MachingName = string.Empty;

        /// <summary>
        /// Starts at 5, the same value LoadXml passes as its fallback.
        /// </summary>
        double processingTime = 5;
        [StorableAttrubute(false)]
        public static new int LoadLevel = 9;

        [Category("1. Node Info"), Browsable(false)]
        public double ProcessingTime
        {
            get
            {
                return processingTime;
            }
            set
            {
                processingTime = value;
            }
        }

        [ReadOnly(true), Category("1. Node Info")]
        public string TelePortSetting { get => _MachingName; set => _MachingName = value; }
        /// <summary>
        /// Every constructor starts the node with no parent (ParentID -1); LoadXml may set one
        /// afterwards.
        /// </summary>
        public RefTeleportStation() : base()
        {
            ParentID = -1;
        }

        public RefTeleportStation(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public RefTeleportStation(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Each row is built inside its own try with an empty catch, so a failing row or a
        /// duplicate ID is skipped silently while the rest still load.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {

            foreach (System.Data.DataRow data in XmlDB.Instance.GetDataTablebyNodeName("TeleportStation").Rows)
            {
                try
                {
                    var _name = TryGetString(data, "_name", string.Empty);
                    var _id = TryGetUInt(data, "_id", 0);

                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                    }

                    var node = new RefTeleportStation(_name);
                    node.ProcessingTime = TryGetDouble(data, "processingTime", 5);
                    node._TypeName = TryGetString(data, "_TypeName", string.Empty);
                    node._MachingName = TryGetString(data, "_MachingName", "TeleportStation");

                    node.SetID(_id);
                    node.SetName(_name);

                    node.Node_Layer = TryGetUInt(data, "Node_Layer", 1);
                    var _parentID = TryGetInt(data, "_parentID", -1);
                    // -1 means no parent and is kept as is. Any other parent ID gets the same
                    // IndexFactor shift as the node ID, e.g. 4 with factor 1000 becomes 1004.
                    node.ParentID = _parentID == -1 ? -1 : _parentID + (int)IndexFactor;

                    node.Position = TryGetPosition(data, "Position", "0,0,0");
                    node.ObjectColor = TryGetColor(data);

                    NodeReferenceByID.Add(node.ID, node);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Opens the settings dialog preloaded with the current names. Once ShowDialog returns, it
        /// copies the form's TypeName and NodeName back, whatever the dialog result was.
        /// </summary>
        public void TelePortSettingFunc(Dictionary<uint, NodeReference> nodes)
        {
            var tpSetting = new TpSettingForm(nodes, this);
            tpSetting.TypeName = _TypeName;

            tpSetting.SetData(_TypeName, _MachingName);
            tpSetting.ShowDialog();

            _TypeName = tpSetting.TypeName;
            _MachingName = tpSetting.NodeName;
        }

        /// <summary>
        /// Copies both names and the processing time onto the new or supplied node before the base
        /// copy fills the shared fields.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
            Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefTeleportStation();
            RefTeleportStation node = obj as RefTeleportStation;
            node._TypeName = this._TypeName;
            node._MachingName = this._MachingName;
            node.ProcessingTime = this.ProcessingTime;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, node);
            return node;
        }
    }
}
