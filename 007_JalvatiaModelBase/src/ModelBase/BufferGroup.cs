/*
 * Groups Buffer nodes into one simulation node and keeps statistics for the group as a whole.
 * LoadNode_xml builds one group per "BufferGroup" row of the XML database and registers it with
 * ModelManager. InitializeNode seeds the PART_TYPE.NONE claim range from the number of buffers
 * flagged IsGenEmptyPart, so BufferList must be filled before initialization. CheckClaimCnt then
 * widens that range as occupancy and incoming lots change. Utilization and GetAvgWaitObjTimeBuffer
 * read each buffer's counters and combine them.
 */
using Jalvatia.Database;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using static Jalvatia.Model.Base.TXData;

namespace Jalvatia.Model.Base
{
    public class BufferGroup: TXNode
    {
        public List<Buffer> BufferList
        {
            get { return _bufferList; }
            set { _bufferList = value; }
        }

        public double BufDepth
        {
            get { return _bufDepth; }
            set { _bufDepth = value; }
        }

        public double BufWidth
        {
            get { return _bufWidth; }
            set { _bufWidth = value; }
        }

        [Category("Simulation Node Info +"), ReadOnly(true)]
        public bool IsTwoFloorGroup { get => _isTwoFloorGroup; set => _isTwoFloorGroup = value; }

        private List<Buffer> _bufferList = new List<Buffer>();
        /// <summary>
        /// Both sizes default to 820, and the loader falls back to the same value when a column is
        /// absent.
        /// </summary>
        private double _bufDepth = 820;
        private double _bufWidth = 820;
        private bool _isTwoFloorGroup = false;

        public BufferGroup(uint id, string name):base(id,name)
        {
        }
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            // Min and max start equal. For example, 5 buffers of which 2 have IsGenEmptyPart give
            // min = max = 2.
            this.DicMinClaimCnt[PART_TYPE.NONE] = (uint) (this.BufferList.FindAll(x => x.IsGenEmptyPart).Count);
            this.DicMaxClaimCnt[PART_TYPE.NONE] = (uint) (this.BufferList.FindAll(x => x.IsGenEmptyPart).Count);
        }

        public void SetBufWidth(double width)
        {
            _bufWidth = width;
        }
        public void SetBufDepth(double depth)
        {
            _bufDepth = depth;
        }

        public static int LoadLevel = 3;

        public static void LoadNode_xml()
        {
            try
            {
                DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("BufferGroup");

                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        String _name = dr["_name"].ToString();
                        uint _id = Convert.ToUInt32(dr["_id"]);
                        // Node_Layer is kept both as the text LayerName and as the integer Layer;
                        // a non-numeric value throws and the whole row is skipped by the catch
                        // below.
                        String _Level = Convert.ToString(dr["Node_Layer"]);
                        Color _color = Color.Transparent;

                        if (dt.Columns.Contains("Color"))
                        {
                            _color = TXNode.ParseColorString(dr["Color"].ToString());
                        }

                        BufferGroup newNode = new BufferGroup(_id, _name);
                        newNode.MeshColor = _color;
                        newNode.LayerName = _Level;
                        newNode.Layer = Convert.ToInt32(_Level);
                        // These columns are optional, so older tables without them still load with
                        // the defaults.
                        newNode._bufWidth = dt.Columns.Contains("_bufWidth") ? Convert.ToDouble(dr["_bufWidth"].ToString()) : 820;
                        newNode._bufDepth = dt.Columns.Contains("_bufDepth") ? Convert.ToDouble(dr["_bufDepth"].ToString()) : 820;
                        newNode.IsTwoFloorGroup = dt.Columns.Contains("_isTwoFloorGroup") ? Convert.ToBoolean(dr["_isTwoFloorGroup"]) : false;
                        ModelManager.Instance.AddNode(newNode);
                    }
                    catch
                    {
                        // A row that fails to convert is dropped silently, and the remaining rows
                        // still load.
                        continue;
                    }

                }

            }
            catch (Exception ex)
            {
                // This is reached when the table itself cannot be read or enumerated, so no
                // further groups are loaded.
                Console.WriteLine("[BufferGroup.AddBufData] Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Records the lowest and highest total demand seen, counting occupied buffers plus lots
        /// MES reports as coming to each buffer. For example, with min 2 and max 2, 1 occupied
        /// buffer and 3 arriving lots give 4, so max becomes 4 and min stays 2.
        /// </summary>
        public void CheckClaimCnt()
        {
            uint ArrivingLotCount = 0;
            uint EntityLotCount;

            foreach (Buffer _buffer in BufferList)
                ArrivingLotCount += FactoryManager.Instance.MES.DicEQPCommingNum[_buffer.ID];

            // Counts buffers holding at least one entity, not the number of entities.
            EntityLotCount = (uint)BufferList.FindAll(x => x.EnteredEntities.Count > 0).Count;

            if (DicMinClaimCnt[PART_TYPE.NONE] >= EntityLotCount + ArrivingLotCount)
                DicMinClaimCnt[PART_TYPE.NONE] = EntityLotCount + ArrivingLotCount;
            if (DicMaxClaimCnt[PART_TYPE.NONE] <= EntityLotCount + ArrivingLotCount)
                DicMaxClaimCnt[PART_TYPE.NONE] = EntityLotCount + ArrivingLotCount;
        }

        /// <summary>
        /// Adds the finished stay time of every buffer to the elapsed time of the entity currently
        /// in each occupied buffer, then divides by elapsed simulation time times the buffer count.
        /// </summary>
        public double Utilization
        {
            get
            {
                double _sumUtil = 0;
                uint _objCnt = 0;

                for (int i = 0; i < BufferList.Count; i++)
                {
                    Buffer _buffer = BufferList[i];

                    _sumUtil += _buffer.DicSumStayTime[PART_TYPE.NONE];
                    _objCnt += _buffer.DicOutCnt[PART_TYPE.NONE];

                    if (_buffer.EnteredEntities.Count > 0)
                    {
                        // Only the first entered entity of a buffer is counted, so a buffer counts
                        // at most once toward the in-progress time.
                        _sumUtil += (SimEngine.Instance.TimeNow - _buffer.DicStartTimeByPart[_buffer.EnteredEntities.First().ID]).TotalSeconds;
                        _objCnt++;
                    }
                }

                if (SimEngine.Instance.TimeNow == 0)
                    return 0;
                // For example, 2 buffers with stay sums 30 and 50 at TimeNow 100 give 80 / 200 =
                // 0.4.
                return _sumUtil / (SimEngine.Instance.TimeNow * (float)BufferList.Count);
            }
        }
        /// <summary>
        /// Returns the average wait per completed wait for the given part type, or 0 when nothing
        /// has waited or no wait has finished. For example, a total wait of 120 over 4 completed
        /// waits gives 30.
        /// </summary>
        public double GetAvgWaitObjTimeBuffer(PART_TYPE type)
        {
            var _allCnt = (int)BufferList.Sum(X => (long)X.DicWaitObjAllCnt[type]);
            var _waitCnt = (int)BufferList.Sum(X => (long)X.DicCompleteWaitPartCnt[type]);

            if (_allCnt == 0)
                return 0;
            if (_waitCnt == 0)
                return 0;
            return BufferList.Sum(X => X.DicSumWaitPartTime[type]) / _waitCnt;
        }
    }
}
