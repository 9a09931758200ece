/*
 * Represents press equipment built on RefEQP, adding three timings: move to the ready buffer,
 * rotation, and move to the wait buffer. LoadXml reads PressEQP rows, and falls back to a table
 * named Press when there are none. It fills the shared equipment data through LoadEqpXml and then
 * the timings. Each model is both registered in the dictionary and returned in a list. Copy
 * carries the timings over before delegating to the base Copy.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefPressEQP : RefEQP
    {
        /// <summary>
        /// Hidden from the property grid; neither LoadXml nor Copy here sets these.
        /// </summary>
        [Browsable(false)]
        public uint ExportCapa { get; set; }
        [Browsable(false)]
        public uint ProcessingCapa { get; set; }
        [Browsable(false)]
        public PartQuantityOptions CheckPartQuantity { get; }
        /// <summary>
        /// Times are stored multiplied by SettingList.Instance.TimeMatching and divided back on
        /// read, so the properties show seconds. With a factor of 2, setting RotationTime to 10
        /// stores 20.
        /// </summary>
        private double _moveToReadyBufTime;
        private double _rotationTime;
        private double _moveToWaitBufTime;
        [System.ComponentModel.Category("2. 노드 Spec 정보"), System.ComponentModel.DisplayName("1.MoveToReadyBufTime | ( second ) ")]
        public double MoveToReadyBufTime { get { return _moveToReadyBufTime / SettingList.Instance.TimeMatching; } set { _moveToReadyBufTime = value * SettingList.Instance.TimeMatching; } }
        [System.ComponentModel.Category("2. 노드 Spec 정보"), System.ComponentModel.DisplayName("3.RotationTime | ( second ) ")]
        public double RotationTime { get { return _rotationTime / SettingList.Instance.TimeMatching; } set { _rotationTime = value * SettingList.Instance.TimeMatching; } }
        [System.ComponentModel.Category("2. 노드 Spec 정보"), System.ComponentModel.DisplayName("2.MoveToWaitBufTime | ( second ) ")]
        public double MoveToWaitBufTime { get { return _moveToWaitBufTime / SettingList.Instance.TimeMatching; } set { _moveToWaitBufTime = value * SettingList.Instance.TimeMatching; } }
        /// <summary>
        /// 기본 생성자
        /// </summary>
        public RefPressEQP() : base()
        {
            ParentID = -1;
        }

        /// <summary>
        /// 생성자(BlockName)
        /// </summary>
        public RefPressEQP(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Settable 생성자(ID, Name)
        /// </summary>
        public RefPressEQP(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Model에 Loader로 ModelList 생성 후, Equipment를 ModelList에 저장 후 반환
        /// </summary>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("PressEQP");
            List<NodeReference> additionalData = new List<NodeReference>();
            // An empty PressEQP table falls back to rows stored under Press.
            if (dt.Rows.Count == 0)
            {
                dt = XmlDB.Instance.GetDataTablebyNodeName("Press");
            }
            foreach (DataRow reader in dt.Rows)
            {
                try
                {
                    string name = TryGetString(reader, "_name", string.Empty);
                    uint id = (uint)TryGetUInt(reader, "_id", 0);
                    RefPressEQP eqp = new RefPressEQP(name);
                    // Shared equipment fields come from LoadEqpXml; missing timing columns default
                    // to 40, 10 and 10 seconds, scaled by the setters.
                    eqp = (RefPressEQP)LoadEqpXml(IndexFactor, eqp, id, reader, dt);
                    eqp.MoveToReadyBufTime = TryGetDouble(reader, "_moveToReadyBufTime", 40);
                    eqp.RotationTime = TryGetDouble(reader, "_rotationTime", 10);
                    eqp.MoveToWaitBufTime = TryGetDouble(reader, "_moveToWaitBufTime", 10);
                    eqp.SetName(name);
                    // Any exception, including a duplicate ID here, skips the row without logging.
                    NodeReferenceByID.Add(eqp.ID, eqp);
                    additionalData.Add(eqp);
                }
                catch (Exception) { }
            }
            return additionalData;
        }
        /// <summary>
        /// Undo 수행을 위해 해당 Model의 정보 Save
        /// </summary>
        /// <param name="nodeReferenceByID">모델 Dictionary</param>
        /// <param name="CopiedNodeByOriID">원본 ID별 복사된 모델</param>
        /// <param name="pos">클릭한 pos</param>
        /// <param name="obj">저장 할 new Object</param>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // With no target a fresh RefPressEQP is created; the timings pass through the getters
            // and setters, so the stored values carry over while TimeMatching is unchanged.
            if(obj == null)
                obj = new RefPressEQP();
            var CopiedModel = (obj as RefPressEQP);
            CopiedModel.MoveToReadyBufTime = MoveToReadyBufTime;
            CopiedModel.RotationTime = RotationTime;
            CopiedModel.MoveToWaitBufTime = MoveToWaitBufTime;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, CopiedModel);
            return CopiedModel;
        }
    }
}
