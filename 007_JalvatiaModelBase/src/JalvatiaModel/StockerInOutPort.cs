/*
 * Models a stocker port where each part waits for a barcode read before it moves on. A part
 * arriving from a StockerCrane gets a delayed self-signal of port type 28 after BCRReadingTime,
 * plus RotationTime if the part is flagged reversed. InternalFunction then calls
 * AfterProcessBcrReading, which hands the first entered part to the first suitable out-link. A
 * part arriving from any other node goes straight to a StockerRailStation, and _waitCrane blocks
 * further sends until a crane-side leave clears it. Parts queued by ProcessStageCmd have already
 * been sent out, so the read step only drops them from _lstStagePart.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using Newtonsoft.Json.Linq;
using Jalvatia.Database;
using Simulation.Engine;
using THREE;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Jalvatia.Geometry;
using Vector3 = THREE.Vector3;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Color = THREE.Color;
using Guid = System.Guid;

namespace Jalvatia.Model.Base
{
    public class StockerInOutPort : TXNode
    {
        /// <summary>
        /// Default barcode read delay in simulation time units. LoadNode_xml overrides it with the
        /// _readingTime column and also uses 30 when that column is absent.
        /// </summary>
        private double _bcrReadingTime = 30;
        private Color _color = new Color(0.0f, 0.0f, 1f);
        private double _width;
        private double _height;
        private double _depth;
        /// <summary>
        /// Set once a part has been handed to a StockerRailStation. While it is true, Enter sends
        /// no further part to a station, and Leave clears it when the port's FromNode is a
        /// StockerCrane.
        /// </summary>
        private bool _waitCrane;
        /// <summary>
        /// Zero unless set; LoadNode_xml uses 10 when the _rotationTime column is missing. It is
        /// added to the read delay only for reversed parts.
        /// </summary>
        private double _rotationTime;
        public int MinClaimCnt { get; set; }
        public int MaxClaimCnt { get; set; }
        private bool _isOccupied;
        /// <summary>
        /// Number of parts currently inside the port, read directly from EnteredEntities.
        /// </summary>
        public int CurPartCnt
        {
            get { return EnteredEntities.Count; }
        }
        protected Dictionary<uint, List<KeyValuePair<DateTime, DateTime>>> _dicTraffic;

        protected bool _useMTBF = false;
        protected bool _isFailure = false;
        DistStruct distMttf;
        DistStruct distMttr;
        DistStruct _timeDistStruct;
        protected List<Tuple<int, int, DateTime>> _lstTraffic;

        public List<uint> LstReservedPart
        {
            get { return _lstReservedPart; }
            set { _lstReservedPart = value; }
        }
        private uint _equipDownCnt = 0;
        private uint _equipUpCnt = 0;
        private double _sumDownTime = 0;
        /// <summary>
        /// These ComponentModel attributes make the property grid list the value as read-only under
        /// the "Simulation Node Info +" category.
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public bool UseMTBF
        {
            get
            {
                return _useMTBF;
            }
            set
            {
                _useMTBF = value;
            }
        }
        /// <summary>
        /// 설비 MTTF 분포
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), DisplayName(" MTTF 분포")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct DistMttf
        {
            get { return distMttf; }
            set { distMttf = value; }
        }
        /// <summary>
        /// 설비 MTTR 분포
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +"), DisplayName(" MTTR 분포")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct DistMttr
        {
            get { return distMttr; }
            set { distMttr = value; }
        }
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public DistStruct TimeDist
        {
            get { return _timeDistStruct; }
            set { _timeDistStruct = value; }
        }
        [Browsable(false), ReadOnly(true), Category("Simulation Node Info +")]
        public bool IsFailure
        {
            get { return _isFailure; }
            set { _isFailure = value; }
        }
        public uint EquipDownCnt
        {
            get { return _equipDownCnt; }
            set { _equipDownCnt = value; }
        }
        public uint EquipUpCnt
        {
            get { return _equipUpCnt; }
            set { _equipUpCnt = value; }
        }
        public double SumDownTime
        {
            get { return _sumDownTime; }
            set { _sumDownTime = value; }
        }

        public bool IsOccupied
        {
            get { return _isOccupied; }
            set { _isOccupied = value; }
        }
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }
        public double Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }
        [Category("Simulation Node Info +"), ReadOnly(true), TypeConverter(typeof(TimeStringConverter))]
        public double BCRReadingTime
        {
            get { return _bcrReadingTime; }
            set { _bcrReadingTime = value; }
        }
        [Category("Simulation Node Info +"), ReadOnly(true), TypeConverter(typeof(TimeStringConverter))]
        public double RotationTime
        {
            get { return _rotationTime; }
            set { _rotationTime = value; }
        }
        /// <summary>
        /// for logger
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="capa"></param>
        public StockerInOutPort(UInt32 id, string name, int capa, double processingTime) : base(id, name)
        {
            Capa = capa;
            _bcrReadingTime = processingTime;
            _isOccupied = false;
            _waitCrane = false;
            _lstStagePart = new List<Part>();
        }
        public StockerInOutPort(UInt32 id, string name) : base(id, name)
        {
            _isOccupied = false;
            _waitCrane = false;
            _lstStagePart = new List<Part>();

        }

        private List<UInt32> _lstReservedPart;
        /// <summary>
        /// Accepts a part only when the port is not occupied and RequestedEntities is empty, so a
        /// pending request blocks entry even when the port holds no part.
        /// </summary>
        public override bool IsEnter(SimPort port = null)
        {
            if (_isOccupied || RequestedEntities.Count > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Chooses a path by sender: crane deliveries wait for the barcode signal, and other
        /// arrivals go at once toward a rail station unless one is already awaited.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);  // 진입
            UInt32 _id = ID;
            (port.Object as Part).SetCurNode(this);

            port.Object.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z);        // crane에서 찾아갈수 있도록
            if (port.FromNode is StockerCrane)
            {
                //Crane 에서 Stocker InoutPort로 Import or Export 할때 Board_BCR 작업
                double time = 0;
                // A reversed part must be turned first, so RotationTime is added and the flag is
                // cleared. With the loader defaults of 30 and 10, the signal fires 40 after entry,
                // or 30 if the part is not reversed.
                if ((port.Object as Part).BReverse)
                {
                    time = RotationTime;
                    (port.Object as Part).SetReverse(false);
                }
                // Port type 28 is the self-signal that InternalFunction matches to finish the
                // read.
                SimPort signal = new SimPort(28);
                EvtCalendar.AddEvent(simTime + BCRReadingTime + time, this, signal);
            }
            else // Import 일때 Stocker로 스스로 들어옴.
            {
                if (!_waitCrane)
                {
                    // Only the first StockerRailStation among the out-links is used, and only the
                    // part at index 0 is sent before both loops break. _waitCrane then holds later
                    // arrivals here until Leave clears it.
                    foreach (var item in OutLinkNodes)
                    {
                        if (item is StockerRailStation)
                        {
                            for (int i = 0; i < EnteredEntities.Count; i++)
                            {
                                SimPort s = new SimPort(0, EnteredEntities[i], this);
                                item.ExternalFunction(simTime, s);
                                _waitCrane = true;
                                break;
                            }
                            break;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// After base.Leave, the next waiting part, if any, is processed at once, and the stocker's
        /// control system is asked to re-dispatch its commands.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            UInt32 _id = ID;
            base.Leave(simTime, port);
            if (port.FromNode is StockerCrane) // Crane에서 Stocker로 Import 할 때는 이동로직을 타지 않기 때문에
            {
                _waitCrane = false;
            }

            // The remaining part has already waited in the port, so it goes directly to
            // AfterProcessBcrReading without another read delay.
            if (EnteredEntities.Count > 0)
                AfterProcessBcrReading(simTime);

            // Only when the first in-link is a StockerRailStation does that line's connected
            // stocker get a DispatchCommands call on its CS, cast to SCS. First() throws on an
            // empty sequence, so the port needs at least one in-link.
            if ((InLinkNodes.First() as StockerRailStation) != null) // 스태커에서 Export에서 Import으로 바로 투입으로 인한 문제 발생으로 인한 수정
                (((InLinkNodes.First() as StockerRailStation).Line.ConnectedStocker.CS as SCS)).DispatchCommands(simTime);
        }
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);
                UInt32 _id = ID;
                // When two or more parts are inside, the signal is ignored here; those parts are
                // handled one at a time from Leave.
                if (port.PortType == 28)
                {
                    if (EnteredEntities.Count == 1)
                        AfterProcessBcrReading(simTime);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and does not propagate to the caller.
                Logger.ErrorLogger.SaveLog(ex);
            }

        }
        /// <summary>
        /// Always works on EnteredEntities[0], so a part must be inside; both callers check the
        /// count first.
        /// </summary>
        private void AfterProcessBcrReading(Time simTime)
        {
            Part part = EnteredEntities[0] as Part;

            // ProcessStageCmd has already sent a staged part, so the part is only removed here and
            // is not forwarded a second time.
            if (_lstStagePart.Contains(part))
            {
                _lstStagePart.Remove(part);
            }
            else
            {
                SimPort s = new SimPort(0, part, this);

                // The first out-link of an accepted type receives the part with port type 0 and
                // later links are not tried, so the order of the links decides the route.
                foreach (var item in OutLinkNodes)
                {
                    if ((item is AgvRailPoint) || (item is AgvRailLineStation) || (item is StockerRailStation) || (item is Buffer)) // Buffer : 출고 포트에 바로 이은 버퍼
                    {
                        item.ExternalFunction(simTime, s);
                        if (item is StockerRailStation) // 입고 : Enter 에서와 같이 크레인을 기다림 (다음에 들어오는 부품이 이 부품을 다시 보내지 않게)
                            _waitCrane = true;

                        break;
                    }
                }
            }
        }
        private List<Part> _lstStagePart;
        /// <summary>
        /// Records the part as staged and sends it with port type 67 to the first AGV rail point or
        /// line station. That record makes the later read step skip forwarding this part.
        /// </summary>
        public void ProcessStageCmd(Time simTime, Part part)
        {
            _lstStagePart.Add(part);
            SimPort s = new SimPort(67, part, this);

            foreach (var item in OutLinkNodes)
            {
                if ((item is AgvRailPoint) || (item is AgvRailLineStation))
                {
                    item.ExternalFunction(simTime, s);
                    break;
                }
            }
        }
        /// <summary>
        /// Builds one port for each row of the StockerInOutPort table and registers it. The try
        /// block wraps the whole loop, so a bad row logs an error and leaves all later rows
        /// unloaded.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                DataTable tempTable = XmlDB.Instance.GetDataTablebyNodeName("StockerInOutPort");
                if (tempTable == null)
                {
                    return;
                }

                foreach (DataRow row in tempTable.Rows)
                {

                    string name = row["_name"].ToString();
                    uint id = Convert.ToUInt32(row["_id"]);
                    int inCapa = Convert.ToInt32(row["_importCapa"]);
                    int outCapa = Convert.ToInt32(row["_exportCapa"]);
                    int processCapa = Convert.ToInt32(row["_processingCapa"]);
                    // Position holds x, y and z as three comma-separated numbers.
                    string[] pos = Convert.ToString(row["Position"]).Split(',');

                    double posX = Convert.ToDouble(pos[0]);
                    double posY = Convert.ToDouble(pos[1]);
                    double posZ = Convert.ToDouble(pos[2]);

                    double width, height, depth;
                    string color = tempTable.Columns.Contains("Color") ? row["Color"].ToString() : String.Empty;
                    string availbalePQ = tempTable.Columns.Contains("_checkPartQuantity") ? row["_checkPartQuantity"].ToString() : PartQuantityOptions.None.ToString();
                    // When _p1 and _p2 are present, the size is the bounding box of their X and Y
                    // values. For example, "100,200,0" and "400,50,0" give width 300 and height
                    // 150, and depth is fixed at 10000.
                    if (tempTable.Columns.Contains("_p1"))
                    {
                        string[] strFromP = row["_p1"].ToString().Split(',');
                        int startX1 = Convert.ToInt32(strFromP[0]);
                        int startY1 = Convert.ToInt32(strFromP[1]);
                        int startR1 = Convert.ToInt32(strFromP[2]);
                        string[] strToP = row["_p2"].ToString().Split(',');
                        int endX1 = Convert.ToInt32(strToP[0]);
                        int endY1 = Convert.ToInt32(strToP[1]);
                        int endR1 = Convert.ToInt32(strToP[2]);

                        int min = Math.Min(startX1, endX1);
                        int max = Math.Max(startX1, endX1);
                        int min1 = Math.Min(startY1, endY1);
                        int max1 = Math.Max(startY1, endY1);

                        width = max - min;
                        height = max1 - min1;
                        depth = 10000;

                    }
                    else
                    {
                        width = Convert.ToDouble(row["_width"]);
                        height = Convert.ToDouble(row["_height"]);
                        // Without _p1, width and height are read directly, and depth defaults to
                        // 10000 when the _depth column is missing.
                        depth = tempTable.Columns.Contains("_depth") ? Convert.ToDouble(row["_depth"]) : 10000;
                    }
                    var curBuffer = new StockerInOutPort(id, name);
                    if (tempTable.Columns.Contains("_bAvailableMtbf"))
                    {
                        curBuffer.UseMTBF = Convert.ToBoolean(row["_bAvailableMtbf"].ToString());
                    }
                    curBuffer.RotationTime = tempTable.Columns.Contains("_rotationTime") ? Convert.ToDouble(row["_rotationTime"].ToString()) : 10;
                    curBuffer.BCRReadingTime = tempTable.Columns.Contains("_readingTime") ? Convert.ToDouble(row["_readingTime"].ToString()) : 30;
                    curBuffer.MeshColor = BaseUtill.ConvertStringToColor(color);
                    // The import capacity from _importCapa becomes Capa.
                    curBuffer.Capa = inCapa;
                    curBuffer.Width = width;
                    curBuffer.Height = height;
                    curBuffer.Depth = depth;
                    curBuffer.PosVec3 = new PVector3(posX, posY, posZ);
                    curBuffer.LayerName = row["Node_Layer"].ToString();
                    // Node_Layer fills both LayerName and Layer, so it must parse as an integer.
                    curBuffer.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    ModelManager.Instance.AddNode(curBuffer);

                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        public static int LoadLevel = 5;
    }

}
