/*
 * Models a piece of equipment that holds one part at a time, reached through a set of Port nodes,
 * inside a discrete-event simulation. A part enters, schedules event 174 to begin processing, and
 * the processing time stored for that part later fires event 28. Event 28 hands the part to a free
 * output port, or queues it until GetWaitPart pulls it. Along the way the class records in/out
 * traffic counts, utilization intervals and per-part processing intervals. SaveTrafficData writes
 * those records to XmlDB. Event 132 re-arms itself every 1800 so traffic counts are saved as
 * periodic snapshots.
 */
using Logger;
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml.Linq;
using SimulationManager = Jalvatia.Model.Base.ModelManager;
using Vector3 = Jalvatia.Geometry.PVector3;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Equipment node whose entry and exit go through the ports in Ports. It keeps its own
    /// processing and waiting lists on top of the base buffer-routing behaviour.
    /// </summary>
    public class PortEquipment : BufferRoutingBase
    {
        /// <summary>
        /// Ports attached to this equipment. InitializeNode merges their link lists into this
        /// node's own links, and the port selectors search this list.
        /// </summary>
        private List<Port> _ports = new List<Port>();

        [Browsable(true), ReadOnly(true), Category("Simulation Shape Info +"),
        TypeConverter(typeof(LengthStringConverter))]
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }
        [Browsable(true), ReadOnly(true), Category("Simulation Shape Info +"),
        TypeConverter(typeof(LengthStringConverter))]
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }
        [Browsable(true), ReadOnly(true), Category("Simulation Shape Info +"),
        TypeConverter(typeof(LengthStringConverter))]
        public double Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }
        /// <summary>
        /// The setter swaps the whole list, so only ports in the current list are linked at
        /// initialization or chosen later.
        /// </summary>
        public List<Port> Ports
        {
            get { return _ports; }
            set { _ports = value; }
        }
        /// <summary>
        /// Backing ints for the two enum properties below; the getters cast them back to the enum
        /// types.
        /// </summary>
        int _equipmentType;
        int _equipmentPartType;
        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]

        public PortEquipmentType EquipmentType
        {
            get { return (PortEquipmentType)_equipmentType; }
            // Round-trips through the enum's text so that the stored int equals the enum's numeric
            // value. A defined member parses back from its name. An undefined value such as 7
            // prints as "7", which Enum.Parse also accepts.
            set { _equipmentType = (int)Enum.Parse(typeof(PortEquipmentType), value.ToString()); }
        }


        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public EquipmentPartType EquipmentPartType
        {
            get { return (EquipmentPartType)_equipmentPartType; }
            set { _equipmentPartType = (int)Enum.Parse(typeof(EquipmentPartType), value.ToString()); }
        }

        /// <summary>
        /// Parts entered since the last traffic snapshot; processingSave reads this and resets it
        /// to zero.
        /// </summary>
        private int inputNum = 0;
        /// <summary>
        /// Parts that left since the last traffic snapshot; it is reset together with inputNum.
        /// </summary>
        private int outputNum = 0;

        double _width = 0.0;
        double _height = 0.0;
        /// <summary>
        /// Default depth matches the 10000 fallback used by LoadXmlEQP when the _depth column is
        /// absent.
        /// </summary>
        private double _depth = 10000.0;

        /// <summary>
        /// Parts currently being processed. Processing-start bookkeeping runs only when this list
        /// goes from zero to one part.
        /// </summary>
        List<Part> _lstProcessingBuf = new List<Part>();
        /// <summary>
        /// Finished parts that found no free output port, kept in FIFO order for GetWaitPart.
        /// </summary>
        List<Part> _lstWaitBuf = new List<Part>();
        /// <summary>
        /// Processing duration per part, keyed by part ID cast to uint. ArriveToProcess reads it,
        /// so SetProcessingTimeByPart must fill the entry before the part starts processing.
        /// </summary>
        protected Dictionary<uint, Simulation.Engine.Time> _dicProcessingTimebyPart =
            new Dictionary<uint, Simulation.Engine.Time>();

        protected EquipmentKPI _dataHub;
        /// <summary>
        /// Per-part processing records as (part name, start, end). Equal start and end mean the
        /// record is still open.
        /// </summary>
        protected List<(string, Simulation.Engine.Time, Simulation.Engine.Time)> _lstPartProcess =
         new List<(string, Simulation.Engine.Time, Simulation.Engine.Time)>();

        /// <summary>
        /// Traffic snapshots as (inputs, outputs, time), one per non-empty 1800 interval.
        /// </summary>
        protected List<Tuple<int, int,Simulation.Engine.Time>> _lstTraffic = 
            new List<Tuple<int, int, Simulation.Engine.Time>>();

        private string _toolGroupName;
        private string _bayName;

        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public string ToolGroupName
        {
            get { return _toolGroupName; }
            set { _toolGroupName = value; }
        }

        [Browsable(true), ReadOnly(true), Category("Simulation Node Info +")]
        public string BayName
        {
            get { return _bayName; }
            set { _bayName = value; }
        }

        public PortEquipment(UInt32 id, string name)
            : base(id, name)
        {
            // Starts with an empty arrival list and a KPI holder keyed by this node's ID.
            ArriveBuffers = new List<(Buffer buff, Part arrivePart)>();
            _dataHub = new EquipmentKPI(id);
        }

        public override void InitializeNode(Simulation.Engine.EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            // The equipment starts in the IDLE utilization state before any part arrives.
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.IDLE);

            // The equipment's links become the concatenation of all its ports' links. AddRange
            // keeps duplicates when two ports share a neighbour.
            foreach (Port buffer in Ports)
            {
                InLinkNodes.AddRange(buffer.InLinkNodes);
                OutLinkNodes.AddRange(buffer.OutLinkNodes);
            }

            {
                // Seeds the periodic snapshot. The event 132 handler in InternalFunction saves
                // traffic and schedules the next event 1800 later.
                Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort((uint)132);
                EvtCalendar.AddEvent((Simulation.Engine.Time)1800f, this, evt);
            }
        }

        /// <summary>
        /// Accepts a new part only when nothing is requested or inside, so the equipment admits a
        /// single part at a time.
        /// </summary>
        public override bool IsEnter(Simulation.Engine.SimPort port = null)
        {
            if (RequestedEntities.Count + EnteredEntities.Count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Releases the oldest waiting finished part to the given port. It does nothing when the
        /// wait list is empty.
        /// </summary>
        public void GetWaitPart(Simulation.Engine.Time simTime, Port port)
        {

            if (_lstWaitBuf.Count != 0)
            {
                Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort(0, this, port, _lstWaitBuf[0]);
                port.ExternalFunction(simTime, evt);
                // The part is removed only after the port has been sent the event, so the FIFO
                // head is the part that was delivered.
                _lstWaitBuf.RemoveAt(0);
            }
        }

        /// <summary>
        /// The entry path counts traffic, records KPIs, moves the part onto this node, and then
        /// starts processing through event 174.
        /// </summary>
        protected override void Enter(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            base.Enter(simTime, port);
            RecordInObj(port.Object.ID, simTime);
            InTraffic();
            (port.Object as Part).RecordPartIn(this);

            Part part = port.Object as Part;
            part.SetCurNode(this);
            // Places the part on top of the node by adding Size.Z to the node's Z.
            // UpdateAnimationPos later restacks entered parts using Depth.
            part.PosVec3 = new Vector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Size.Z);

            // Scheduled at the same simTime rather than processed inline, so processing begins
            // when the calendar dispatches event 174 to ArriveToProcess.
            Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort((uint)174, part);
            AddEvt(simTime, evt);

            // Tool-group WIP rises by one here and falls by one in Leave, but only for equipment
            // registered in MES.DicEquipments while AI data generation is on.
            if (FactoryManager.Instance.MES.GenAIData && FactoryManager.Instance.MES.DicEquipments.ContainsKey(ID)) // Generate AI Data : ToolGroup WIP
                AIDataManager.Instance.UpdateToolGroupWip(this, 1);
        }

        /// <summary>
        /// Answers a request for a part held by this equipment by scheduling event 47. That event
        /// passes the requesting node and the part to the InternalFunction handler, which delivers
        /// ENTER.
        /// </summary>
        public override void RequestEntity(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            if (ID == 371)
            {
                Console.WriteLine($"[Request] - {port.Object.ID} / {simTime}");
            }

            if (EnteredEntities.Contains(port.Object))
            {
                Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort((uint)47, this, port.FromNode, port.Object);
                AddEvt(simTime, evt);
            }
            else
            {
                Console.WriteLine($"요청 part 없음 in Eqp");
            }
        }

        /// <summary>
        /// The exit path clears the position-complete flags, counts the exit, lets arrived entities
        /// request entry, and records the exit KPI.
        /// </summary>
        protected override void Leave(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            if (ID == 371)
            {
                Console.WriteLine($"[Leave] - {port.Object.ID} / {simTime}");
            }
            Part part = port.Object as Part;
            // Clears the flag on the part and each part in its LstPart so the next node
            // repositions all of them.
            part.IsUpdatePosComplete = false;
            foreach (var module in part.LstPart)
            {
                module.IsUpdatePosComplete = false;
            }
            OutTraffic();
            // Runs after the exit is counted. Because IsEnter requires no entered or requested
            // entities, this is the point where the next arrival can get in.
            Request2EnterArrivedEntities(simTime);
            RecordOutObj(part.ID, simTime);

            if (FactoryManager.Instance.MES.GenAIData && FactoryManager.Instance.MES.DicEquipments.ContainsKey(ID))
                AIDataManager.Instance.UpdateToolGroupWip(this, -1);
        }

        protected void InTraffic()
        {
            inputNum++;
        }

        void OutTraffic()
        {
            outputNum++;
        }

        /// <summary>
        /// Builds one PortEquipment per row of the "PortEquipment" XML table and registers each
        /// with the simulation manager. Any exception, such as a duplicate ID in DicEquipments.Add
        /// or a malformed Position, is logged and stops processing of the remaining rows.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                const string selectedTable = "PortEquipment";
                DataTable dt = XmlDB.Instance.GetDataTablebyNodeName(selectedTable);
                if(dt == null) return;

                foreach (DataRow reader in dt.Rows)
                {
                    string name = reader["_name"].ToString();
                    var eqp = new PortEquipment(Convert.ToUInt32(reader["_id"]), name);
                    LoadXmlEQP(reader, eqp, dt);

                    // ToolGroup and Bay are optional columns; when a column is missing, the value
                    // defaults to an empty string.
                    string ToolGroup = dt.Columns.Contains("ToolGroup") ? Convert.ToString(reader["ToolGroup"]) : string.Empty; // 편집기 배치에는 없음
                    eqp.ToolGroupName = ToolGroup;

                    string Bay = dt.Columns.Contains("Bay") ? Convert.ToString(reader["Bay"]) : string.Empty;
                    eqp.BayName = Bay;

                    // The node is added to the simulation manager only after LoadXmlEQP has
                    // registered it in MES.DicEquipments.
                    SimulationManager.Instance.AddNode(eqp);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Copies geometry, type and layer data from one table row onto the equipment, then
        /// registers it in MES.DicEquipments by ID.
        /// </summary>
        public static void LoadXmlEQP(DataRow reader, PortEquipment al, DataTable dt)
        {
            // Position must hold at least three comma-separated numbers such as "10,20,0". With
            // fewer parts, pos[2] throws IndexOutOfRangeException.
            string[] pos = Convert.ToString(reader["Position"]).Split(',');

            double x = Convert.ToDouble(pos[0]);
            double y = Convert.ToDouble(pos[1]);
                double z = Convert.ToDouble(pos[2]);

            string partQty = PartQuantityOptions.None.ToString();
            if (dt.Columns.Contains("_checkPartQuantity"))
            {
                partQty = reader["_checkPartQuantity"].ToString();
            }
            string color = dt.Columns.Contains("Color")
                ? reader["Color"].ToString()
                : string.Empty;

            // Missing type columns fall back to 0, which the enum setters store as enum value 0.
            int equipmentType = dt.Columns.Contains("_equipmentType")
                ? Convert.ToInt32(reader["_equipmentType"])
                : 0;

            int partType = dt.Columns.Contains("_partType")
                ? Convert.ToInt32(reader["_partType"])
                : 0;

            // _width and _height are required columns, unlike the optional _depth.
            double width = Convert.ToDouble(reader["_width"]);
            double height = Convert.ToDouble(reader["_height"]);
            double depth = dt.Columns.Contains("_depth")
                            ? Convert.ToDouble(reader["_depth"])
                            : 10000;

            al.Width = width;
            al.Height = height;
            al.Depth = depth;

            if (dt.Columns.Contains("_bAvailableMtbf"))
            {
                // UseMTBF is set only when the column exists; otherwise the value inherited from
                // the base class is left as it was.
                al.UseMTBF = Convert.ToBoolean(reader["_bAvailableMtbf"].ToString());
            }
            al.MeshColor = BaseUtill.ConvertStringToColor(color);

            al.EquipmentType = (PortEquipmentType)equipmentType;
            al.EquipmentPartType = (EquipmentPartType)partType;
            al.PosVec3 = new Vector3(x, y, z);
            al.LayerName = reader["Node_Layer"].ToString();
            // Node_Layer is stored both as text and as an int, so it must parse as an integer.
            al.Layer = Convert.ToInt32(reader["Node_Layer"].ToString());

            // Dictionary.Add throws ArgumentException when another equipment already has the same
            // ID.
            FactoryManager.Instance.MES.DicEquipments.Add(al.ID, al);
        }

        /// <summary>
        /// Dispatches this node's own scheduled events after the base class has handled them.
        /// </summary>
        public override void InternalFunction(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            base.InternalFunction(simTime, port);
            switch (port.PortType)
            {
                // Reschedules itself 1800 after the current time before saving, which keeps the
                // snapshot cycle going for the whole run.
                case 132:
                    {
                        Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort((uint)132);
                        EvtCalendar.AddEvent(simTime + (Simulation.Engine.Time)1800f, this, evt);
                        processingSave();
                        break;
                    }
                case 174:
                    {
                        ArriveToProcess(simTime, port.Object as Part);
                        break;
                    }
                // Event 28 is scheduled by ArriveToProcess at the end of the part's processing
                // time.
                case 28:
                    {
                        CompleteProcessing(simTime, port);
                        break;
                    }
                case 176:
                    {
                        ArriveToExportBuf(simTime, port.Object as Part);
                        break;
                    }
                // Event 47 comes from RequestEntity. It is forwarded straight to port.ToNode as an
                // ENTER event carrying the part.
                case 47:
                    {
                        Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort((int)Simulation.Engine.SimPort.PORT_TYPE.ENTER, port.Object, this); // 60 : 원본의 ENTER
                        port.ToNode.ExternalFunction(simTime, evt);
                        break;
                    }

                case 127:
                    {
                        StartFailure(simTime);
                        break;
                    }
                case 128:
                    {
                        CompleteRepair(simTime);
                        break;
                    }  
            }
        }

        /// <summary>
        /// Handles events from other nodes. Any exception is logged and not rethrown, so a failing
        /// handler does not stop the caller.
        /// </summary>
        public override void ExternalFunction(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case 65:
                        {
                            Part part = port.Object as Part;

                            Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort(0, part, this);
                            // A type-0 event goes back only when the sender is one of this
                            // equipment's out-links; events from other senders are dropped.
                            if (OutLinkNodes.Contains(port.FromNode))
                            {
                                port.FromNode.ExternalFunction(simTime, evt);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        private void ArriveToImportBuf(Simulation.Engine.Time simTime, Part part)
        {
            if (ID == 371)
            {
                Console.WriteLine($"[ArriveToImport] - {part.ID} / {simTime}");
            }

            CheckMoveToProc(simTime);
        }

        /// <summary>
        /// Adds the part to the processing list and schedules its completion.
        /// </summary>
        private void ArriveToProcess(Simulation.Engine.Time simTime, Part part)
        {
            _lstProcessingBuf.Add(part);

            // Only the first part in the list starts the PROCESSING state, so state and
            // utilization records are not opened twice.
            if (_lstProcessingBuf.Count == 1)
            {
                ProcessingStart();
            }

            Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort(28, part);
            // The indexer throws KeyNotFoundException when no time was set for this part ID. For
            // example, a time of 300 set at simTime 1000 fires event 28 at 1300.
            AddEvt(simTime + _dicProcessingTimebyPart[(uint)part.ID], evt);
        }

        /// <summary>
        /// Picks where an incoming part should go. With no free slot, or no free input port, the
        /// choice falls to SelectBuffer.
        /// </summary>
        public override TXNode CanImport_MES(Part part)
        {
            int value = Ports.Sum(x => x.EnteredEntities.Count + x.LstAssignedParts.Count);
            int portmax = EnteredEntities.Count;

            if (!CheckAssignable())
            {
                return SelectBuffer(part);
            }

            var port = GetInPort();
            if (port != null)
                return port;
            else
            {
                return SelectBuffer(part);
            }
        }

        public Port GetInPort()
        {
            // Orders ports by GetIncome ascending, keeps only empty, unassigned ports that are not
            // OUTPUT, and returns the first one, or null if none qualify. OrderBy is stable, so
            // ties keep their order in Ports.
            List<Port> ports = Ports.OrderBy(x => x.GetIncome()).ToList().FindAll(x => x.EnteredEntities.Count + x.LstAssignedParts.Count == 0
            && x.PortType != PortType.OUTPUT);

            if (ports.Count != 0)
                return ports.First();
            else
                return null;
        }

        public Port GetOutPort()
        {
            // Mirrors GetInPort but excludes INPUT ports instead, so a BOTH-direction port can
            // serve either role.
            List<Port> ports = Ports.OrderBy(x => x.GetIncome()).ToList().FindAll(x => x.EnteredEntities.Count + x.LstAssignedParts.Count == 0
            && x.PortType != PortType.INPUT);

            if (ports.Count != 0)
            {                
                return ports.First();
            }
            else
                return null;
        }

        /// <summary>
        /// Counts occupied or assigned port slots plus parts inside the equipment against the
        /// number of ports. For example, with 2 ports, one of them holding a part, and 1 part
        /// inside, 1 + 1 &gt;= 2 gives false. With no ports at all, the method always returns
        /// false.
        /// </summary>
        public bool CheckAssignable()
        {
            if (Ports.Sum(x => x.EnteredEntities.Count + x.LstAssignedParts.Count) +
                EnteredEntities.Count >= Ports.Count)
                return false;

            return true;
        }

        /// <summary>
        /// Closes the processing state before export, so utilization ends at completion time even
        /// when no output port is free.
        /// </summary>
        private void CompleteProcessing(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            Part part = port.Object as Part;
            _lstProcessingBuf.Remove(part);
            ProcessingEnd();

            // Without a free output port the part goes to _lstWaitBuf, and GetWaitPart must later
            // be called to move it out.
            CheckNExportPart(simTime, part);
        }

        private void ArriveToExportBuf(Simulation.Engine.Time simTime, Part part)
        {
            if (ID == 371)
            {
                Console.WriteLine($"[ArriveToExport] - {part.ID} / {simTime}");
            }

            // Reports completion of the part to the MES with a null third argument.
            FactoryManager.Instance.MES.AlarmCompleteProcess(simTime, part, null);
        }

        protected void CheckNExportPart(Simulation.Engine.Time simTime, Part part)
        {
            Port outPort = GetOutPort();
            if (outPort != null)
            {
                Simulation.Engine.SimPort evt = new Simulation.Engine.SimPort(0, this, outPort, part);
                outPort.ExternalFunction(simTime, evt);
            }
            else
            {
                _lstWaitBuf.Add(part);
            }
        }

        /// <summary>
        /// The base behaviour only returns early while the equipment is in failure; subclasses can
        /// override it.
        /// </summary>
        protected virtual void CheckMoveToProc(Simulation.Engine.Time simTime)
        {
            if (IsFailure)
                return;
        }

        private bool CheckProcessReady()
        {
            return false;
        }

        public bool CanSendPart()
        {
            return false;
        }

        /// <summary>
        /// Fixed at 1 here, so RecordInObj raises MaxInCnt to at least 1 unless a subclass
        /// overrides this.
        /// </summary>
        public virtual uint GetInPartCount()
        {
            return 1;
        }

        /// <summary>
        /// After repair, the open utilization record is closed, and processing resumes only when
        /// IsReserve reports a reserved part.
        /// </summary>
        public override void CompleteRepair(Simulation.Engine.Time simTime)
        {
            base.CompleteRepair( simTime);
            EndRecoredUtil();

            if (IsReserve(simTime))
            {
                ProcessingStart();
            }

            CheckMoveToProc(simTime);

            CheckProcessReady();
        }

        #region Processing
        /// <summary>
        /// Inserts or overwrites the processing time for the part ID; a later call replaces the
        /// earlier value.
        /// </summary>
        public virtual void SetProcessingTimeByPart(Simulation.Engine.Time time, Part part)
        {
            if (!_dicProcessingTimebyPart.ContainsKey((uint)part.ID))
            {
                _dicProcessingTimebyPart.Add((uint)part.ID, time);
            }
            else
            {
                _dicProcessingTimebyPart[(uint)part.ID] = time;
            }
        }
        #endregion// Processing

        /// <summary>
        /// Marks the animation position as needing re-initialization and records the new state with
        /// its start time.
        /// </summary>
        public void SetAniState(string state, Simulation.Engine.Time t)
        {
            InitPos = false;
            _aniState.Item1 = state;
            _aniState.Item2 = t;
        }

        #region RecordKPI
        public override void RecordInObj(uint id, Simulation.Engine.Time simTime)
        {
            base.RecordInObj(id, simTime);
            // Keeps MaxInCnt as a high-water mark of GetInPartCount.
            if (MaxInCnt < GetInPartCount())
                MaxInCnt = GetInPartCount();
        }

        /// <summary>
        /// Divides the summed PROCESSING seconds by the current simulation time. Closed records add
        /// end minus start. An open record with equal start and end counts up to now only when it
        /// is the last entry. For example, records 100–400 and an open one at 900, with now at
        /// 1000, give 300 + 100 = 400, and 400 / 1000 = 0.4.
        /// </summary>
        public double GetUtilization()
        {
            double util = 0.0;
            for (int i = 0; i < LstUtil.Count; i++)
            {
                if (LstUtil[i].Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING))
                {
                    if (LstUtil[i].Item2 != LstUtil[i].Item3)
                    {
                        util += (LstUtil[i].Item3 - LstUtil[i].Item2).TotalSeconds;
                    }
                    else if (LstUtil[i].Item2 == LstUtil[i].Item3 && i == LstUtil.Count - 1)
                    {
                        util += (Simulation.Engine.SimEngine.Instance.TimeNow - LstUtil[i].Item2).TotalSeconds;
                    }
                }
            }

            // With no processing time recorded the method returns 0 and never divides.
            if (util != 0.0)
            {
                
                return (double)(util /
                    (double)Simulation.Engine.SimEngine.Instance.TimeNow);
            }
            return 0.0;
        }
        #endregion//RecordKPI

        #region Utillity
        /// <summary>
        /// Opens a PROCESSING record whose start and end are both now; equal times mark it as open
        /// until EndRecoredUtil or the save logic closes it.
        /// </summary>
        public void ProcessingStart()
        {
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING);
            StartRecoredUtil(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING,
                            Simulation.Engine.SimEngine.Instance.TimeNow, Simulation.Engine.SimEngine.Instance.TimeNow);
            SetAniState(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING.ToString(), Simulation.Engine.SimEngine.Instance.TimeNow);
            StartPartProcessing();

        }


        /// <summary>
        /// Records the first entered part's name with start and end both now. First() throws
        /// InvalidOperationException when nothing has entered.
        /// </summary>
        public void StartPartProcessing()
        {
            _lstPartProcess.Add(new ValueTuple<string, Simulation.Engine.Time, Simulation.Engine.Time>(
                (EnteredEntities.First() as Part).Name,
                Simulation.Engine.SimEngine.Instance.TimeNow,
                Simulation.Engine.SimEngine.Instance.TimeNow));
        }

        /// <summary>
        /// Closes the most recent part record by replacing its end time with now. Last() throws
        /// InvalidOperationException on an empty list.
        /// </summary>
        public void EndParProcessing()
        {
            var tuple = _lstPartProcess.Last();
            _lstPartProcess[_lstPartProcess.Count - 1] =
                new ValueTuple<string, Simulation.Engine.Time, Simulation.Engine.Time>(tuple.Item1, tuple.Item2, Simulation.Engine.SimEngine.Instance.TimeNow);
        }

        /// <summary>
        /// The reverse of ProcessingStart: back to IDLE, with the utilization and part records
        /// closed at the current time.
        /// </summary>
        public void ProcessingEnd()
        {
            SetUtilLog(SimResultDBManager.EQP_UTIL_TYPE.IDLE);
            EndRecoredUtil();
            SetAniState(SimResultDBManager.EQP_UTIL_TYPE.IDLE.ToString(), Simulation.Engine.SimEngine.Instance.TimeNow);
            EndParProcessing();
            Reset = true;
        }
        #endregion//Utillity

        /// <summary>
        /// Called from event 132. It appends the counts since the previous snapshot and zeroes
        /// them, and it skips intervals with no traffic at all.
        /// </summary>
        public override void processingSave()
        {
            if (inputNum == 0 && outputNum == 0)
                return;

            _lstTraffic.Add(new Tuple<int, int, Simulation.Engine.Time>(inputNum, outputNum, Simulation.Engine.SimEngine.Instance.TimeNow));
            inputNum = 0;
            outputNum = 0;
        }
        public virtual void CheckClaimCnt()
        {
            
            int value = FactoryManager.Instance.MES.DicEQPCommingNum[ID];
        }
        /// <summary>
        /// Writes three result tables, EQP, EQP_UTIL and EQP_PART, under the same NAME tag. Each
        /// history line joins its fields with "^", and times are floored to two decimals of
        /// seconds, so 12.347 becomes 12.34.
        /// </summary>
        public override void SaveTrafficData()
        {
            {
                List<(string tag, string value)> lstTag = new List<(string, string)>();
                List<string> lstHistoryData = new List<string>();

                lstTag.Add((SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString(), Name));
                foreach (var his in _lstTraffic)
                {
                    string txt = string.Empty;
                    txt += his.Item1.ToString() + "^";
                    txt += his.Item2.ToString() + "^";
                    txt += (Math.Floor(his.Item3.TotalSeconds * 100) / 100).ToString();

                    lstHistoryData.Add(txt);
                }
                // Tables with no lines are not inserted.
                if (lstHistoryData.Count > 0)
                {
                    XmlDB.Instance.InsertNodeWithChildren(lstTag, SimResultDBManager.RESULT_TABLE_TYPE.EQP.ToString(), lstHistoryData);
                }

                lstHistoryData.Clear();

                foreach (var his in LstUtil)
                {
                    var evt = his;
                    // Open utilization records are written with now as their end, but only in the
                    // text line; LstUtil itself is left unchanged.
                    if (his.Item2 == his.Item3)
                    {
                        evt = new Tuple<SimResultDBManager.EQP_UTIL_TYPE, Simulation.Engine.Time, Simulation.Engine.Time>(
                            his.Item1,
                            his.Item2,
                            Simulation.Engine.SimEngine.Instance.TimeNow);
                    }
                    string txt = string.Empty;
                    txt += evt.Item1.ToString() + "^";
                    txt += (Math.Floor(evt.Item2.TotalSeconds * 100) / 100).ToString() + "^";
                    txt += (Math.Floor(evt.Item3.TotalSeconds * 100) / 100).ToString();

                    lstHistoryData.Add(txt);
                }

                // These sums use the stored intervals, so an open record adds zero minutes here
                // even though its text line above was written up to now.
                var processing = LstUtil.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.PROCESSING).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
                var failure = LstUtil.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.FAILURE).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
                var idle = LstUtil.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.IDLE).Sum(x => (x.Item3 - x.Item2).TotalMinutes);

                // Each state's share of elapsed minutes as a percentage rounded to two decimals;
                // for example, 30 of 120 minutes gives 25.
                var p = Math.Round(processing / (double)Simulation.Engine.SimEngine.Instance.TimeNow.TotalMinutes * 100, 2);
                var f = Math.Round(failure / (double)Simulation.Engine.SimEngine.Instance.TimeNow.TotalMinutes * 100, 2);
                var i = Math.Round(idle / (double)Simulation.Engine.SimEngine.Instance.TimeNow.TotalMinutes * 100, 2);

                double sum = Math.Round(100 - (p + f) + i, 2);

                if (lstHistoryData.Count > 0)
                {
                    XmlDB.Instance.InsertNodeWithChildren(lstTag, SimResultDBManager.RESULT_TABLE_TYPE.EQP_UTIL.ToString(), lstHistoryData);
                }

                lstHistoryData.Clear();

                foreach (var his in _lstPartProcess)
                {
                    var evt = his;
                    // The same open-record rule as for utilization: equal start and end are
                    // written with now as the end.
                    if (his.Item2 == his.Item3)
                    {
                        evt = new ValueTuple<string, Simulation.Engine.Time, Simulation.Engine.Time>(
                            his.Item1,
                            his.Item2,
                            Simulation.Engine.SimEngine.Instance.TimeNow);
                    }
                    string txt = string.Empty;
                    txt += evt.Item1 + "^";
                    txt += (Math.Floor(evt.Item2.TotalSeconds * 100) / 100).ToString() + "^";
                    txt += (Math.Floor(evt.Item3.TotalSeconds * 100) / 100).ToString();

                    lstHistoryData.Add(txt);
                }

                if (lstHistoryData.Count > 0)
                {
                    XmlDB.Instance.InsertNodeWithChildren(lstTag, SimResultDBManager.RESULT_TABLE_TYPE.EQP_PART.ToString(), lstHistoryData);
                }
            }
        }
        /// <summary>
        /// MaxWaitCnt keeps the highest waiting-part count that the MES reports for this equipment
        /// ID.
        /// </summary>
        public override void RecordWaitObjCnt(PART_TYPE type)
        {
            base.RecordWaitObjCnt(type);
            long maxValue = FactoryManager.Instance.MES.GetEQPWaitPartCnt(ID);
            if (maxValue > MaxWaitCnt)
                MaxWaitCnt = (uint)maxValue;
        }

        /// <summary>
        /// Stacks entered parts upward from the node's top. Part i sits at Z + Depth + i ×
        /// MaxPartCnt × Size.Z, using that part's own values. For example, with Depth 10000,
        /// MaxPartCnt 2 and Size.Z 50, parts sit at Z + 10000 and Z + 10100.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            for (int i = 0; i < EnteredEntities.Count; i++)
            {
                var part = EnteredEntities[i] as Part;
                Vector3 pos = new Vector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Depth + (i * (part.MaxPartCnt * part.Size.Z)));
                part.PosVec3 = pos;
                // Marks the part as positioned; Leave clears this flag when the part exits.
                part.IsUpdatePosComplete = true;
            }
        }
    }
}
