using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalvatia.Geometry;
using System.Drawing;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// TXNode members of the later version the node classes are written against:
    /// the Entities spelling of the entity lists, the in/out records (KPI) and the display data.
    /// </summary>
    public partial class TXNode
    {
        [Storable(true)]
        protected List<string> _lstBay = new List<string>();
        protected Dictionary<uint, Time> _dicStartTimebyPart = new Dictionary<uint, Time>();

        public List<SimObj> EnteredEntities { get { return EnteredObjects; } }

        public List<SimObj> RequestedEntities { get { return RequestedObjects; } }

        protected List<SimObj> _lstEnteredEntities { get { return EnteredObjects; } }

        protected bool Request2EnterArrivedEntities(Time simTime)
        {
            return Request2EnterArrivedObjects(simTime);
        }

        public string LayerName { get; set; }

        /// <summary>The window follows the node (selected) and redraws it while this is on.</summary>
        public bool NeedUpdate { get; set; }

        public Color MeshColor { get; set; }

        public List<string> LstBay { get { return _lstBay; } }

        /// <summary>The control system (SubCS) the node belongs to.</summary>
        public SubCS CS { get; set; }

        #region KPI
        public uint MaxInCnt { get; set; }
        public uint MinInCnt { get; set; }
        public uint MaxWaitCnt { get; set; }
        public Dictionary<uint, Time> DicStartTimeByPart { get { return _dicStartTimebyPart; } }
        public Dictionary<PART_TYPE, uint> DicOutCnt { get; } = NewReport<uint>();
        public Dictionary<PART_TYPE, double> DicSumStayTime { get; } = NewReport<double>();
        public Dictionary<PART_TYPE, int> DicWaitObjAllCnt { get; } = NewReport<int>();
        public Dictionary<PART_TYPE, int> DicCompleteWaitPartCnt { get; } = NewReport<int>();
        public Dictionary<PART_TYPE, double> DicSumWaitPartTime { get; } = NewReport<double>();
        public Dictionary<PART_TYPE, uint> DicMinClaimCnt { get; } = NewReport<uint>();
        public Dictionary<PART_TYPE, int> DicWaitObjCurCnt { get; } = NewReport<int>();
        public Dictionary<PART_TYPE, int> DicMinWaitClaimCnt { get; } = NewReport<int>();
        public Dictionary<PART_TYPE, int> DicMaxWaitClaimCnt { get; } = NewReport<int>();

        /// <summary>Mean wait (seconds) of the objects of the type that waited in the node.</summary>
        public double GetAvgWaitObjTime(PART_TYPE type)
        {
            return DicCompleteWaitPartCnt[type] == 0 ? 0 : DicSumWaitPartTime[type] / DicCompleteWaitPartCnt[type];
        }
        public Dictionary<PART_TYPE, uint> DicMaxClaimCnt { get; } = NewReport<uint>();

        private static Dictionary<PART_TYPE, T> NewReport<T>()
        {
            return Enum.GetValues(typeof(PART_TYPE)).Cast<PART_TYPE>().ToDictionary(x => x, x => default(T));
        }

        /// <summary>An object entered the node: its stay starts.</summary>
        public virtual void RecordInObj(uint id, Time simTime)
        {
            _dicStartTimebyPart[id] = simTime;
        }

        /// <summary>An object left the node: its stay is summed and counted.</summary>
        public virtual void RecordOutObj(uint id, Time simTime, PART_TYPE type = PART_TYPE.NONE)
        {
            if (_dicStartTimebyPart.ContainsKey(id))
            {
                DicSumStayTime[type] += (simTime - _dicStartTimebyPart[id]).TotalSeconds;
                _dicStartTimebyPart.Remove(id);
            }
            DicOutCnt[type]++;
        }

        public virtual void RecordWaitObjCnt(PART_TYPE type)
        {
            DicWaitObjAllCnt[type]++;
        }

        /// <summary>Mean number of objects in the node over the run so far.</summary>
        public virtual double GetUtilization()
        {
            double now = SimEngine.Instance.TimeNow;
            double stay = DicSumStayTime.Values.Sum() + _dicStartTimebyPart.Values.Sum(x => now - x);
            return now > 0 ? stay / now : 0;
        }

        /// <summary>Hook for nodes that refresh a report when their content changes.</summary>
        public virtual void InitializeReport(int inCnt = 0, int outCnt = 0)
        {
        }

        public virtual void SaveTrafficData()
        {
        }

        public virtual void processingSave()
        {
        }

        public virtual void SaveNode()
        {
        }

        public virtual void InitializeColor()
        {
        }
        #endregion

        public uint NodeID { get { return ID; } }

        /// <summary>The animation still has to place the node at its start.</summary>
        public bool InitPos;

        /// <summary>The node's state was reset (the animation restarts it).</summary>
        public bool Reset;

        /// <summary>The animation state (name) of the node and since when.</summary>
        protected (string, Time) _aniState;

        public (string, Time) AnimationState { get { return _aniState; } set { _aniState = value; } }

        /// <summary>The moving parts of the node's 3D model: position, joint axis and the 3D object, by part name.</summary>
        public Dictionary<string, (PVector3, PVector3, object)> JointData { get; } = new Dictionary<string, (PVector3, PVector3, object)>();

        /// <summary>The parts of the 3D model that carry the node's entities.</summary>
        public List<string> LstPartMesh { get; } = new List<string>();

        /// <summary>For each state: the motions of the parts (part, kind, start, end, clockwise, speed per second).</summary>
        public Dictionary<string, List<(string, AnimationType, double, double, bool, double)>> StateAniData { get; } = new Dictionary<string, List<(string, AnimationType, double, double, bool, double)>>();

        /// <summary>For each state: the parts whose pose the window resets, with their offsets.</summary>
        public Dictionary<string, Dictionary<string, object>> StateByMatrix { get; } = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>The control units (OCU, ZCU) that guard the node.</summary>
        public virtual List<TXNode> GetControlUnit()
        {
            return new List<TXNode>();
        }

        /// <summary>The lines out of and into a point (TransportPoint); null for other nodes.</summary>
        [Browsable(false)]
        public List<TransportLine> OutLines { get { return this is TransportPoint ? ((TransportPoint)this).OutLines : null; } }

        [Browsable(false)]
        public List<TransportLine> InLines { get { return this is TransportPoint ? ((TransportPoint)this).InLines : null; } }

        public virtual void RequestEntityFromSource(Time simTime)
        {
            Request2EnterArrivedObjects(simTime);
        }

        public static Color ParseColorString(string color)
        {
            return BaseUtill.ConvertStringToColor(color);
        }
    }
}
