/*
 * Defines a turn-port table, a RefDiverter extended with a rotation time, angle and direction. The
 * rotation time is stored multiplied by SettingList.Instance.TimeMatching and shown divided by it.
 * LoadXml builds tables from TurnPortTable rows and fills the diverter routing fields as well.
 * CheckInteGrity allows links only to conveyors and other turn-port tables, and Copy duplicates
 * the raw fields.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraVerticalGrid;
using Logger;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using THREE;

using Vector3 = THREE.Vector3;

namespace Jalvatia.Animation.User
{
    public class RefTurnPortTable : RefDiverter
    {
        /// <summary>
        /// Internal rotation time, already scaled by TimeMatching.
        /// </summary>
        protected float _processingTime;
        protected float _angle;
        protected int _rotationDirection;

        [Category("1. Node Info"), DisplayName("7.RotationTime | ( second ) ")]
        public float RotationTime
        {
            // Converts between the shown seconds and the stored value: with TimeMatching 2,
            // setting 3 stores 6 and reading gives 3 again.
            get => _processingTime / (float)SettingList.Instance.TimeMatching;
            set => _processingTime = value * (float)SettingList.Instance.TimeMatching;
        }

        [Category("1. Node Info"), DisplayName("8.Angle | ( degree ) ")]
        public float Angle { get => _angle; set => _angle = value; }

        [Category("1. Node Info"), DisplayName("9.RotDirection")]
        public RotationDirection RotDirection { get => (RotationDirection)_rotationDirection; set => _rotationDirection = (int)Enum.Parse(typeof(RotationDirection), value.ToString()); }

        public RefTurnPortTable() : base()
        {
            ParentID = -1;
        }

        public RefTurnPortTable(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Reads each TurnPortTable row into a new table. There is no try block, and
        /// _processingTime and _angle are read with Convert.ToSingle directly, so a missing or
        /// non-numeric value throws out of the whole load.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (System.Data.DataRow data in XmlDB.Instance.GetDataTablebyNodeName("TurnPortTable").Rows)
            {
                var _name = TryGetString(data, "_name", string.Empty);
                var _id = TryGetUInt(data, "_id", 0);
                var _pid = TryGetInt(data, "_parentID", -1);
                var _rtTime = Convert.ToSingle(data["_processingTime"].ToString());
                var _rtAngle = Convert.ToSingle(data["_angle"].ToString());

                if (IndexFactor != 0)
                {
                    _id += IndexFactor;
                }

                var node = new RefTurnPortTable(_name);
                node.SetID(_id);
                node.SetName(_name);
                node.EnterSpeed_sec = TryGetDouble(data, "_enterVelocityMM_Sec", 200);
                node.LeaveSpeed_sec = TryGetDouble(data, "_leaveVelocityMM_Sec", 200);
                var goodNodeID = TryGetUInt(data, "_goodNodeID", 0);
                var errorNodeID = TryGetUInt(data, "_errorNodeID", 0);
                var goodNodeIDs = TryGetString(data, "_goodNodeIDs", String.Empty);
                var errorNodeIDs = TryGetString(data, "_errorNodeIDs", String.Empty);
                node.Node_Layer = TryGetUInt(data, "Node_Layer", 1);
                node._linkName = TryGetString(data, "_linkName", String.Empty);
                node.IsWait = TryGetBoolean(data, "_isWait", true);
                node.DiverterType = (DIVERTER_TYPE)TryGetInt(data, "_diverterType", 0);
                node.RotDirection = (RotationDirection)TryGetInt(data, "_rotationDirection", 0);
                node._MachingName = TryGetString(data, "_MachingName", string.Empty);
                node.ObjectColor = TryGetColor(data);

                node.Position = TryGetPosition(data, "Position", "0,0,0");

                node.Angle = _rtAngle;
                // The value passes through the RotationTime setter, so _processingTime ends up as
                // the read value times TimeMatching.
                node.RotationTime = _rtTime;

                if (_pid != -1)
                {
                    node.ParentID = _pid + (int)IndexFactor;
                }

                var ids = new List<uint>();

                // A non-zero single _goodNodeID wins over the _goodNodeIDs text, which is kept raw
                // only when the single ID is 0. The error IDs below follow the same rule.
                if (goodNodeID != 0)
                {
                    ids.Add(goodNodeID);
                    node.GoodListSet(ids);
                }
                else
                {
                    node._goodNodeIDs = goodNodeIDs;
                }

                if (errorNodeID != 0)
                {
                    ids.Clear();
                    ids.Add(errorNodeID);
                    node.ErrorListSet(ids);
                }
                else
                {
                    node._errorNodeIDs = errorNodeIDs;
                }

                // Dictionary.Add throws on a duplicate ID.
                NodeReferenceByID.Add(node.ID, node);
            }
        }

        /// <summary>
        /// After the base checks, it scans the FromNode of each incoming link and, only if all of
        /// those pass, the ToNode of each outgoing link. Any end that is neither a RefConveyor nor
        /// a RefTurnPortTable marks the table invalid. The scan stops at the first bad link, so at
        /// most one ERROR_INVALID_CONNECT entry is added.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
            bool isInvalid = false;
            foreach (var right in FromLinked)
            {
                if (!(right.FromNode is RefConveyor) && !(right.FromNode is RefTurnPortTable))
                {
                    isInvalid = true;
                    break;
                }
            }

            if (!isInvalid)
            {
                foreach (var right in ToLinked)
                {
                    if (!(right.ToNode is RefConveyor) && !(right.ToNode is RefTurnPortTable))
                    {
                        isInvalid = true;
                        break;
                    }
                }
            }

            if (isInvalid)
            {
                ErrorList.Add(new LogData()
                {
                    ErrorType = ERRORTYPE.ERROR_INVALID_CONNECT,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = $"허용 불가 링크가 있습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = this.Node_Layer
                });
            }
        }

        /// <summary>
        /// Copies the speed, diverter and rotation fields before the base copy. The rotation fields
        /// are copied raw rather than through their scaling properties, so no rescaling happens.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID,
            Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefTurnPortTable();
            RefTurnPortTable node = obj as RefTurnPortTable;

            node.EnterSpeed_sec = this.EnterSpeed_sec;
            node.LeaveSpeed_sec = this.LeaveSpeed_sec;
            node.AnglerSpeed_sec = this.AnglerSpeed_sec;
            node.DiverterType = this.DiverterType;
            node.IsWait = this.IsWait;
            node._processingTime = this._processingTime;
            node._angle = this._angle;
            node._rotationDirection = this._rotationDirection;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, node);
            return node;
        }
    }
}
