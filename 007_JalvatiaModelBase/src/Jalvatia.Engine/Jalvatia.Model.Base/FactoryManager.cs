/*
 * Holds one shared factory model for a simulation run: products with their schedules, steps,
 * equipment, bays, buffers, sensors, sub-controllers and scheduled commands. Every constructor
 * makes itself the static Instance and empties all collections through Init. The load methods
 * refill the collections from SQLite tables or the XML store in a fixed order, because schedules
 * need their products, step rows that name equipment groups need Eqps, and zone networks need
 * their zones. The save methods write the same data back one row per record, either to SQLite
 * inside a transaction or to XML. Integrity checks, sensor lookups and command loading read the
 * same shared collections.
 */
using Newtonsoft.Json;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base.Structure;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    /// <summary>
    /// 공통 팩토리 데이터를 관리하는 클래스
    /// </summary>
    public partial class FactoryManager
    {
        /// <summary>
        /// Every constructor writes this field directly, so the FactoryManager built most recently
        /// becomes the shared Instance, whatever the setter below would allow.
        /// </summary>
        private static FactoryManager _factoryMng;

        /// <summary>
        /// Returns null until a FactoryManager has been constructed or assigned here.
        /// </summary>
        public static FactoryManager Instance
        {
            get
            {
                return _factoryMng;
            }
            set
            {
                // A null assignment is ignored, so through this property the shared instance can
                // be replaced by another object but never cleared.
                if (value != null)
                {
                    _factoryMng = value;
                }
            }
        }
        /// <summary>
        /// 현재 생성 진행중인 스텝 아이디
        /// </summary>
        public uint CurrentCreateStepDataID = 0;
        /// <summary>
        /// 현재 생성 진행중인 제품 아이디
        /// </summary>
        public uint CurrentCreateProductID = 0;

        /// <summary>
        /// Keyed by StepData.ID. AddStep keeps the first entry for an ID, and LoadStepDatas swaps
        /// in a whole new dictionary rather than clearing this one.
        /// </summary>
        [JsonIgnore]
        private Dictionary<uint, StepData> _stepDatas = new Dictionary<uint, StepData>();

        /// <summary>
        /// Keyed by ProductID. LoadProductionSchedules looks products up here by key to attach
        /// their schedules.
        /// </summary>
        [JsonIgnore]
        private Dictionary<uint, ProductData> _productDatas = new Dictionary<uint, ProductData>();

        /// <summary>
        /// Keyed by node ID. LoadEqps fills it with every Equipment node in ModelManager.
        /// </summary>
        private Dictionary<uint, Equipment> _eqps = new Dictionary<uint, Equipment>();

        /// <summary>
        /// Keyed by bay name. LoadZones adds to it, and LoadBays later clears it and rebuilds it
        /// from the Bay names of the equipment.
        /// </summary>
        private Dictionary<string, Bay> _bays = new Dictionary<string, Bay>();

        /// <summary>
        /// The only collection Init checks for null: it is cleared when present and recreated when
        /// null.
        /// </summary>
        [JsonIgnore]
        private Dictionary<uint, BreakDown> _breakDownDatas = new Dictionary<uint, BreakDown>();

        /// <summary>
        /// Buffers whose Port flag is false, keyed by ID and filled by LoadBuffers.
        /// </summary>
        private Dictionary<uint, Buffer> _nonPortBuffers = new Dictionary<uint, Buffer>();

        /// <summary>
        /// Buffers whose Port flag is true, keyed by ID and filled by LoadBuffers.
        /// </summary>
        private Dictionary<uint, Buffer> _portBuffers = new Dictionary<uint, Buffer>();

        /// <summary>
        /// Searched linearly by Line or by Name, and the first match wins.
        /// </summary>
        private List<Sensor> _sensors = new List<Sensor>();

        /// <summary>
        /// Has no setter, so callers must fill this exact dictionary in place; Init clears it.
        /// </summary>
        private Dictionary<uint, SubCS> _dicSubCS = new Dictionary<uint, SubCS>();

        /// <summary>
        /// Keyed by ScheduledCommand.Id. LoadCommands rebuilds it with entries inserted in
        /// ascending ReservedTime order.
        /// </summary>
        private Dictionary<uint, ScheduledCommand> _preDefined_Commands = new Dictionary<uint, ScheduledCommand>();

        /// <summary>
        /// Init resets this to null, so the constructors that take an MES store it only after
        /// calling Init.
        /// </summary>
        private MES _mes;
        public MES MES
        {
            get
            {
                return _mes;
            }
            set
            {
                _mes = value;
            }
        }
        /// <summary>
        /// 모든 제품 데이터
        /// </summary>
        public Dictionary<uint, ProductData> ProductDatas
        {
            get
            {
                return _productDatas;
            }
            set
            {
                _productDatas = value;
            }
        }
        /// <summary>
        /// 모든 스텝 데이터
        /// </summary>
        public Dictionary<uint, StepData> StepDatas
        {
            get
            {
                return _stepDatas;
            }
            set
            {
                _stepDatas = value;
            }
        }
        /// <summary>
        /// 모든 설비 데이터
        /// </summary>
        public Dictionary<uint, Equipment> Eqps
        {
            get
            {
                return _eqps;
            }
            set
            {
                _eqps = value;
            }
        }
        /// <summary>
        /// Bay 정보
        /// </summary>
        public Dictionary<string, Bay> Bays
        {
            get
            {
                return _bays;
            }
            set
            {
                _bays = value;
            }
        }

        /// <summary>
        /// Non-Port 타입 버퍼 정보
        /// </summary>
        public Dictionary<uint, Buffer> NonPortBuffers
        {
            get
            {
                return _nonPortBuffers;
            }
            set
            {
                _nonPortBuffers = value;
            }
        }
        /// <summary>
        /// 포트 타입 버퍼 정보
        /// </summary>
        public Dictionary<uint, Buffer> PortBuffers
        {
            get
            {
                return _portBuffers;
            }
            set
            {
                _portBuffers = value;
            }
        }

        /// <summary>
        /// Init resets this to null as well, and the constructors that take an MCS store it only
        /// after Init.
        /// </summary>
        private MCS _mcs;
        public MCS MCS
        {
            get
            {
                return _mcs;
            }
            set
            {
                _mcs = value;
            }
        }

        /// <summary>
        /// Read-only reference: callers get the same dictionary that Init clears and cannot replace
        /// it.
        /// </summary>
        public Dictionary<uint, SubCS> DicSubCS
        {
            get
            {
                return _dicSubCS;
            }
        }

        /// <summary>
        /// Read-only reference to the list that the two sensor lookups search and Init clears.
        /// </summary>
        public List<Sensor> Sensors
        {
            get
            {
                return _sensors;
            }
        }

        /// <summary>
        /// The setter replaces the whole dictionary, whereas LoadCommands writes the backing field
        /// directly. Init leaves these commands untouched.
        /// </summary>
        public Dictionary<uint, ScheduledCommand> PreCommands
        {
            get
            {
                return _preDefined_Commands;
            }
            set
            {
                _preDefined_Commands = value;
            }
        }

        public SIMULATION_TYPE SIMULATION_TYPE = SIMULATION_TYPE.PRODUCTION;

        /// <summary>
        /// Makes this object the shared Instance and leaves an empty model with no MES or MCS.
        /// </summary>
        public FactoryManager()
        {
            _factoryMng = this;
            Init();
        }
        /// <summary>
        /// Init sets _mes to null, so the MES can only be stored after it; swapping these two steps
        /// would lose the argument.
        /// </summary>
        public FactoryManager(MES mes)
        {
            _factoryMng = this;
            Init();
            _mes = mes;
        }

        /// <summary>
        /// Same order as the MES constructor: Init first, then the MCS is kept.
        /// </summary>
        public FactoryManager(MCS mcs)
        {
            _factoryMng = this;
            Init();
            _mcs = mcs;
        }

        /// <summary>
        /// Builds a model that has both controllers: it stores them, links each to the other, then
        /// initializes each one and registers it as a node in ModelManager, MES first.
        /// </summary>
        public FactoryManager(MES mes, MCS mcs)
        {
            _factoryMng = this;
            Init();
            _mes = mes;
            _mcs = mcs;
            // These two assignments dereference both arguments before any null check, so both mes
            // and mcs must be non-null or construction throws here.
            _mes.MCS = _mcs;
            _mcs.MES = _mes;

            if (_mes != null)
            {
                // Each controller is initialized before ModelManager receives it as a node.
                _mes.Init();
                ModelManager.Instance.AddNode(_mes);
            }

            if (_mcs != null)
            {
                _mcs.Init();
                ModelManager.Instance.AddNode(_mcs);
            }
        }

        /// <summary>
        /// Returns the manager to an empty model. Both controllers become null, and every
        /// collection except the predefined commands is emptied in place, so references obtained
        /// earlier through the getters see the clearing. Only _breakDownDatas is null-checked; a
        /// null in any other collection would make its Clear throw.
        /// </summary>
        public void Init()
        {
            _mes = null;
            _mcs = null;

            _productDatas.Clear();
            _stepDatas.Clear();
            _eqps.Clear();
            _bays.Clear();

            if (_breakDownDatas != null)
            {
                _breakDownDatas.Clear();
            }
            else
            {
                _breakDownDatas = new Dictionary<uint, BreakDown>();
            }

            _nonPortBuffers.Clear();
            _portBuffers.Clear();
            _sensors.Clear();
            _dicSubCS.Clear();
        }

        /// <summary>
        /// Adds the step under its ID unless that ID is already present, in which case the stored
        /// step stays and the argument is dropped without notice. Any exception, such as the one
        /// from a null argument, is logged and not rethrown.
        /// </summary>
        public void AddStep(StepData stepData)
        {
            try
            {
                if (!StepDatas.ContainsKey(stepData.ID))
                {
                    StepDatas.Add(stepData.ID, stepData);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 차량 수에 영향을 미치는 환경설정 설비에서 Eqp 위치에 따른 Sensor 값 업데이트
        /// </summary>
        /// <param name="name"></param>
        /// <param name="obj"></param>
        /// <param name="posDatas"></param>
        public void GenerateSensorData(string name, SimObj obj, List<PosData> posDatas)
        {
            // The sensor is matched by its Line, not its Name. When no sensor matches, or posDatas
            // is empty, the method returns without doing anything.
            Sensor sensor = GetSensorByConnetedNodeName(name);
            if (sensor == null)
            {
                return;
            }

            if (posDatas.Count == 0)
            {
                return;
            }

            foreach (PosData posData in posDatas)
            {
                // Only positions whose _endPos lies beyond the sensor's Length take part.
                if (sensor.Length < posData._endPos)
                {
                    // Worked example: Length 10, _startPos 4 and _startSpeed 2 give (10 - 4) / 2 =
                    // 3. A _startSpeed of 0 yields infinity or NaN under double division, not an
                    // exception.
                    double dInterval = (sensor.Length - posData._startPos) / posData._startSpeed;
                    SimEngine.Instance.SimDateTime.AddSeconds(dInterval);
                }
            }
        }

        /// <summary>
        /// Returns the first sensor whose Line equals name, or null. A sensor with a null Line that
        /// comes before the match makes the lambda throw.
        /// </summary>
        public Sensor GetSensorByConnetedNodeName(string name)
        {
            return Sensors.Find(x => (x.Line).Equals(name));
        }

        /// <summary>
        /// Returns the first sensor whose Name equals name, or null. A null Name on an earlier
        /// sensor throws in the same way.
        /// </summary>
        public Sensor GetSensorByName(string name)
        {
            return Sensors.Find(x => x.Name.Equals(name));
        }
        /// <summary>
        ///  모델 완성 후 (블럭 간 연결 설정까지 ) 호출되는 메소드
        ///  주재료, 부재료, 결과물 버퍼 생성 (일치되는 버퍼만)
        ///  한 설비 내 여러 제품 투입 가능
        ///  실제 팩토리 표현 시, 입력버퍼에서 출력버퍼까지 일치되는 버퍼를 생성해서 운영해서는 안됨
        /// </summary>
        public void InitializeEquipmentInOutBuffers()
        {
            // Runs InitializeInOutBuffers for each equipment on thread-pool threads, so these
            // calls may run concurrently and in any order. Parallel.For returns only after all of
            // them have finished.
            System.Threading.Tasks.Parallel.For(0, Eqps.Values.Count, i =>
            {
                Eqps.Values.ElementAt(i).InitializeInOutBuffers();
            });

            //Step에 설비 및 버퍼 생성
            System.Threading.Tasks.Parallel.For(0, StepDatas.Values.Count, j =>
            {
                // Step setup starts only after every equipment has its buffers, because the first
                // Parallel.For has already completed. The steps' InitializeBufferEqps calls may
                // again run concurrently with one another.
                StepDatas.Values.ElementAt(j).InitializeBufferEqps();
            });
        }

        /// <summary>
        /// Writes products, schedules, steps, zones and the zone network to SQLite as one
        /// all-or-nothing batch. It returns true only when everything was committed.
        /// </summary>
        public bool SaveFactoryDatas()
        {
            try
            {
                // The tables are prepared before the transaction starts. A failure at this point
                // reaches the outer catch, which returns false without logging.
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.PRODUCT_DATA);
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.PRODUCTION_SCHEDULE);
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.STEP_DATA);
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.ZONE);
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.ZONE_NETWORK);

                using (var transaction = SQLiteDB.Instance.Conn.BeginTransaction())
                {
                    try
                    {
                        // These two return nothing, so a failure in them can only trigger the
                        // rollback through an exception reaching the catch below.
                        SaveProductDatas();
                        SaveStepDatas();
                        // The zone writers catch and log their own errors and report them as
                        // false. Because of the short-circuit, a failed SaveZone means the network
                        // rows are never attempted, and either failure rolls back the product and
                        // step rows too.
                        if (!SaveZone() || !SaveZoneNetwork())
                        {
                            transaction.Rollback();
                            return false;
                        }
                        // Reached only when all four parts succeeded.
                        transaction.Commit();
                        Console.WriteLine("Bulk Insert 완료!");
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        Console.WriteLine("Error: " + ex.Message);
                        return false;
                    }
                }
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Prepares the product, schedule and step tables, then copies their rows from the origin
        /// database into the snapshot database. Any exception is logged and reported as false.
        /// </summary>
        public bool SaveFactoryDatas4Serial()
        {
            try
            {
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.PRODUCT_DATA);
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.PRODUCTION_SCHEDULE);
                SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.STEP_DATA);

                CopyTable4Serial();

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }
        /// <summary>
        /// Copies the PRODUCT_DATA, PRODUCTION_SCHEDULE and STEP_DATA rows from the origin database
        /// file into the snapshot file over a separate connection, then switches the shared
        /// SQLiteDB to the snapshot. The snapshot tables must already exist, which
        /// SaveFactoryDatas4Serial arranges; exceptions are not caught here.
        /// </summary>
        public void CopyTable4Serial()
        {
            // Uses its own connection to the snapshot file, separate from SQLiteDB.Instance.Conn,
            // and closes it when the using block ends.
            using (var conn = new SQLiteConnection("Data Source=" + SQLiteDB.Instance.SnapShotDBPath + "; Version=3;"))
            {
                conn.Open();

                // Attaching the origin under the alias SourceDB lets plain INSERT ... SELECT
                // statements copy rows between the two files. The path is bound as a parameter
                // rather than joined into the SQL text.
                using (var cmd = new SQLiteCommand("ATTACH DATABASE @sourcePath AS SourceDB;", conn))
                {
                    cmd.Parameters.AddWithValue("@sourcePath", SQLiteDB.Instance.OriginDBPath);
                    cmd.ExecuteNonQuery();
                }

                // The three copies share one transaction and are committed together. SELECT *
                // requires each snapshot table to have as many columns as its source table, and
                // values are matched by position.
                using (var tran = conn.BeginTransaction())
                {
                    using (var cmd = new SQLiteCommand("INSERT INTO PRODUCT_DATA SELECT * FROM SourceDB.PRODUCT_DATA", conn))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    using (var cmd = new SQLiteCommand($"INSERT INTO PRODUCTION_SCHEDULE SELECT * FROM SourceDB.PRODUCTION_SCHEDULE", conn))
                    {
                        cmd.ExecuteNonQuery();
                    }

                    using (var cmd = new SQLiteCommand($"INSERT INTO STEP_DATA SELECT * FROM SourceDB.STEP_DATA", conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }

                // The attachment is removed only after the commit.
                using (var cmd = new SQLiteCommand("DETACH DATABASE SourceDB;", conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }

            // Runs after the local connection is closed: the shared SQLiteDB connection is dropped
            // and reopened through ConnectDB4Snapshot.
            SQLiteDB.Instance.DisconnectDB();
            SQLiteDB.Instance.ConnectDB4Snapshot();
        }

        /// <summary>
        /// Writes one PRODUCT_DATA row per product, followed immediately by one PRODUCTION_SCHEDULE
        /// row for each of that product's schedules. Values reach Insert in the order they are
        /// added, the same column order used by the XML pairs in SaveXmlProductDatas.
        /// </summary>
        public void SaveProductDatas()
        {
            foreach (ProductData productData in ProductDatas.Values)
            {
                List<object> Param1 = new List<object>();

                Param1.Add(productData.ProductID);
                Param1.Add(productData.ProductName);
                Param1.Add(productData.DisplayedReferenceName);
                Param1.Add(productData.StringIdsOfStep);
                Param1.Add(productData.Xdimension);
                Param1.Add(productData.Ydimension);
                Param1.Add(productData.Zdimension);

                SQLiteDB.Instance.Insert(TABLE_TYPE.PRODUCT_DATA, Param1);

                foreach (ProductionSchedule productionSchedule in productData.ProductionSchedules)
                {
                    // A new list is made for each schedule row, so no two rows share a value list.
                    Param1 = new List<object>();
                    Param1.Add(productionSchedule.Id);
                    Param1.Add(productionSchedule.ProductID);
                    Param1.Add(productionSchedule.InputNodeID);
                    Param1.Add(productionSchedule.CreationTime);
                    Param1.Add(productionSchedule.IntervalTime);
                    Param1.Add(productionSchedule.LimitTime);
                    Param1.Add(productionSchedule.ManufactureQty);
                    Param1.Add(productionSchedule.UnitValue);

                    SQLiteDB.Instance.Insert(TABLE_TYPE.PRODUCTION_SCHEDULE, Param1);
                }
            }
        }

        /// <summary>
        /// Writes one STEP_DATA row per step, in the same column order as SaveXmlStepDatas.
        /// </summary>
        public void SaveStepDatas()
        {
            foreach (StepData stepData in StepDatas.Values)
            {
                List<object> Param1 = new List<object>();

                Param1.Add(stepData.ID);

                // A null Name or Description is written as an empty string, so LoadStepDatas reads
                // it back as empty rather than null.
                if (stepData.Name == null)
                {
                    Param1.Add(string.Empty);
                }
                else
                {
                    Param1.Add(stepData.Name);
                }

                if (stepData.Description == null)
                {
                    Param1.Add(string.Empty);
                }
                else
                {
                    Param1.Add(stepData.Description);
                }
                Param1.Add(stepData.StringIdsOfEqp);
                // The step type is stored by its enum name, which LoadStepDatas turns back into a
                // value with Enum.Parse.
                Param1.Add(stepData.StepType.ToString());
                Param1.Add(stepData.StringInputProducts);
                Param1.Add(stepData.StringOutputProducts);
                Param1.Add(stepData.ProcessingUnitInt);
                Param1.Add(stepData.ProcessingTimeUnitInt);
                // Without ProcessingTimeData, the distribution, mean and offset are all written as
                // 0. On reload, GetEnumFromReader turns "0" into the enum value 0 and
                // GetDoubleFromReader gives 0.0.
                if (stepData.ProcessingTimeData != null)
                {
                    Param1.Add(stepData.ProcessingTimeData.ProcTimeDistributionInt);
                    Param1.Add(stepData.ProcessingTimeData.ProcTimeMean);
                    Param1.Add(stepData.ProcessingTimeData.ProcTimeOffset);
                }
                else
                {
                    Param1.Add(0);
                    Param1.Add(0);
                    Param1.Add(0);
                }

                Param1.Add(stepData.CascadingIntervalTime);
                Param1.Add(stepData.BatchMinimum);
                Param1.Add(stepData.BatchMaximum);
                Param1.Add(stepData.ProcessingProbability);
                Param1.Add(stepData.SamplingProbability);

                SQLiteDB.Instance.Insert(TABLE_TYPE.STEP_DATA, Param1);
            }
        }

        /// <summary>
        /// Writes products, steps, zones and the zone network to the XML store in that order. Only
        /// an exception that reaches this method makes it return false, because the two zone
        /// writers catch and log their own errors.
        /// </summary>
        public bool SaveXmlFactoryDatas()
        {
            try
            {
                SaveXmlProductDatas();
                SaveXmlStepDatas();
                SaveZoneXml();
                SaveZoneNetworkXml();

                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Same records as SaveProductDatas, but each value is stored as a string paired with its
        /// column name. Numbers and Time values are formatted with ToString, and the load methods
        /// parse them back with Convert.
        /// </summary>
        public void SaveXmlProductDatas()
        {
            foreach (ProductData productData in ProductDatas.Values)
            {
                List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();

                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.PRODUCT_ID.ToString(), productData.ProductID.ToString()));
                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.PRODUCT_NAME.ToString(), productData.ProductName));
                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.DISPLAYED_REFERENCE_NAME.ToString(), productData.DisplayedReferenceName));
                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.IDS_OF_STEP.ToString(), productData.StringIdsOfStep));
                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.XDIMENSION.ToString(), productData.Xdimension.ToString()));
                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.YDIMENSION.ToString(), productData.Ydimension.ToString()));
                list1.Add(new Tuple<string, string>(PRODUCT_DATA_COL.ZDIMENSION.ToString(), productData.Zdimension.ToString()));
                
                XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.PRODUCT_DATA.ToString(), list1);

                foreach (ProductionSchedule productionSchedule in productData.ProductionSchedules)
                {
                    list1 = new List<Tuple<string, string>>();
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.ID.ToString(), productionSchedule.Id.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.PRODUCT_ID.ToString(), productionSchedule.ProductID.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.INPUT_NODE_ID.ToString(), productionSchedule.InputNodeID.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.CREATION_TIME.ToString(), productionSchedule.CreationTime.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.INTERVAL_TIME.ToString(), productionSchedule.IntervalTime.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.LIMIT_TIME.ToString(), productionSchedule.LimitTime.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.PRODUCTION_SCHEDULE_MANUFACTURE_QTY.ToString(), productionSchedule.ManufactureQty.ToString()));
                    list1.Add(new Tuple<string, string>(PRODUCTION_SCHEDULE_COL.UNIT_VALUE.ToString(), productionSchedule.UnitValue.ToString()));

                    XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.PRODUCTION_SCHEDULE.ToString(), list1);
                }
            }
        }

        /// <summary>
        /// Mirrors SaveStepDatas column for column. Sampling probability is stored under
        /// SAMPLING_RATIO, which is also the column LoadStepDatas reads it from.
        /// </summary>
        public void SaveXmlStepDatas()
        {
            foreach (StepData stepData in StepDatas.Values)
            {
                List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();

                list1.Add(new Tuple<string, string>(STEP_DATA_COL.ID.ToString(), stepData.ID.ToString()));

                if (stepData.Name == null)
                {
                    list1.Add(new Tuple<string, string>(STEP_DATA_COL.NAME.ToString(), string.Empty));
                }
                else
                {
                    list1.Add(new Tuple<string, string>(STEP_DATA_COL.NAME.ToString(), stepData.Name));
                }

                if (stepData.Description == null)
                {
                    list1.Add(new Tuple<string, string>(STEP_DATA_COL.DESCRIPTION.ToString(), string.Empty));
                }
                else
                {
                    list1.Add(new Tuple<string, string>(STEP_DATA_COL.DESCRIPTION.ToString(), stepData.Description));
                }
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.IDS_OF_EQP.ToString(), stepData.StringIdsOfEqp));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.STEP_TYPE.ToString(), stepData.StepType.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.INPUT_PRODUCTS.ToString(), stepData.StringInputProducts));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.OUTPUT_PRODUCTS.ToString(), stepData.StringOutputProducts));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.PRODUCT_UNIT.ToString(), stepData.ProcessingUnitInt.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.PROCESSING_TIME_UNIT.ToString(), stepData.ProcessingTimeUnitInt.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.PROCESSING_TIME_DISTRIBUTION.ToString(), stepData.ProcessingTimeData.ProcTimeDistributionInt.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.PROCESSING_TIME_MEAN.ToString(), stepData.ProcessingTimeData.ProcTimeMean.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.PROCESSING_TIME_OFFSET.ToString(), stepData.ProcessingTimeData.ProcTimeOffset.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.CASCADING_INTERVAL_TIME.ToString(), stepData.CascadingIntervalTime.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.BATCH_MINIMUM.ToString(), stepData.BatchMinimum.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.BATCH_MAXIMUM.ToString(), stepData.BatchMaximum.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.PROCESSING_PROBABILITY.ToString(), stepData.ProcessingProbability.ToString()));
                list1.Add(new Tuple<string, string>(STEP_DATA_COL.SAMPLING_RATIO.ToString(), stepData.SamplingProbability.ToString()));

                XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.STEP_DATA.ToString(), list1);
            }
        }

        /// <summary>
        /// Writes one ZONE row for each bay and each ZCU held by ModelManager, not this manager's
        /// Bays: name, sub-controller ID and runtime type name. LoadZones compares the type name
        /// exactly with Bay and ZCU, so a row written for a subclass would be skipped on reload.
        /// Exceptions are logged and give false.
        /// </summary>
        public bool SaveZone()
        {
            try
            {
                foreach (Bay bay in ModelManager.Instance.Bays.Values)
                {
                    List<object> list1 = new List<object>();
                    list1.Add(bay.Name);
                    list1.Add(bay.SubCSID);
                    list1.Add(bay.GetType().Name);

                    SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE, list1);
                }

                foreach (ZCU zcu in ModelManager.Instance.ZCUs.Values)
                {
                    List<object> list1 = new List<object>();
                    list1.Add(zcu.Name);
                    // ZCUs take the sub-controller ID from their Subcs object, while bays use
                    // their stored SubCSID.
                    list1.Add(zcu.Subcs.ID);
                    list1.Add(zcu.GetType().Name);

                    SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE, list1);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }


        }

        /// <summary>
        /// Writes one ZONE_NETWORK row per link. For bays these are the from, to and inner
        /// transport lines; for ZCUs the from points, to points and guided lines. Each row is
        /// tagged FROM, TO or INNER. Exceptions are logged and give false, and rows already written
        /// are left for the caller's transaction to commit or roll back.
        /// </summary>
        public bool SaveZoneNetwork()
        {
            try
            {
                foreach (Bay bay in ModelManager.Instance.Bays.Values)
                {
                    foreach (TransportLine line in bay.FromLines)
                    {
                        List<object> list1 = new List<object>();
                        list1.Add(bay.Name);
                        list1.Add(bay.GetType().Name);
                        list1.Add(line.Name);
                        list1.Add(ZONE_LINE_TYPE.FROM); //from

                        SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE_NETWORK, list1);
                    }
                    foreach (TransportLine line in bay.ToLines)
                    {
                        List<object> list1 = new List<object>();
                        list1.Add(bay.Name);
                        list1.Add(bay.GetType().Name);
                        list1.Add(line.Name);
                        list1.Add(ZONE_LINE_TYPE.TO); //to

                        SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE_NETWORK, list1);
                    }
                    foreach (TransportLine line in bay.InnerLines)
                    {
                        List<object> list1 = new List<object>();
                        list1.Add(bay.Name);
                        list1.Add(bay.GetType().Name);
                        list1.Add(line.Name);
                        list1.Add(ZONE_LINE_TYPE.INNER); //inner

                        SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE_NETWORK, list1);
                    }
                }

                foreach (ZCU zcu in ModelManager.Instance.ZCUs.Values)
                {
                    foreach (GuidedPoint point in zcu.FromPoints.Values)
                    {
                        List<object> list1 = new List<object>();
                        list1.Add(zcu.Name);
                        list1.Add(zcu.GetType().Name);
                        list1.Add(point.Name);
                        list1.Add(ZONE_LINE_TYPE.FROM);

                        SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE_NETWORK, list1);
                    }
                    foreach (GuidedPoint point in zcu.ToPoints.Values)
                    {
                        List<object> list1 = new List<object>();
                        list1.Add(zcu.Name);
                        list1.Add(zcu.GetType().Name);
                        list1.Add(point.Name);
                        list1.Add(ZONE_LINE_TYPE.TO);

                        SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE_NETWORK, list1);
                    }
                    foreach (GuidedLine line in zcu.Lines)
                    {
                        List<object> list1 = new List<object>();
                        list1.Add(zcu.Name);
                        list1.Add(zcu.GetType().Name);
                        list1.Add(line.Name);
                        list1.Add(ZONE_LINE_TYPE.INNER);

                        SQLiteDB.Instance.Insert(TABLE_TYPE.ZONE_NETWORK, list1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// XML counterpart of SaveZone with the same three columns, the sub-controller ID written
        /// as text.
        /// </summary>
        public bool SaveZoneXml()
        {
            try
            {
                foreach (Bay bay in ModelManager.Instance.Bays.Values)
                {
                    List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                    list1.Add(new Tuple<string, string>(ZONE_TABLE_COLUMN.NAME.ToString(), bay.Name));
                    list1.Add(new Tuple<string, string>(ZONE_TABLE_COLUMN.SUBCS.ToString(), bay.SubCSID.ToString()));
                    list1.Add(new Tuple<string, string>(ZONE_TABLE_COLUMN.ZONE_TYPE.ToString(), bay.GetType().Name));

                    XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE.ToString(), list1);
                }

                foreach (ZCU zcu in ModelManager.Instance.ZCUs.Values)
                {
                    List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                    list1.Add(new Tuple<string, string>(ZONE_TABLE_COLUMN.NAME.ToString(), zcu.Name));
                    list1.Add(new Tuple<string, string>(ZONE_TABLE_COLUMN.SUBCS.ToString(), zcu.Subcs.ID.ToString()));
                    list1.Add(new Tuple<string, string>(ZONE_TABLE_COLUMN.ZONE_TYPE.ToString(), zcu.GetType().Name));
                    XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE.ToString(), list1);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }


        }

        /// <summary>
        /// XML counterpart of SaveZoneNetwork, with the same rows and tags, all written as strings.
        /// </summary>
        public bool SaveZoneNetworkXml()
        {
            try
            {
                foreach (Bay bay in ModelManager.Instance.Bays.Values)
                {
                    foreach (TransportLine line in bay.FromLines)
                    {
                        List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString(), bay.Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString(), bay.GetType().Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE.ToString(), line.Name.ToString()));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString(), ZONE_LINE_TYPE.FROM.ToString())); //from

                        XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString(), list1);
                    }
                    foreach (TransportLine line in bay.ToLines)
                    {

                        List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();

                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString(), bay.Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString(), bay.GetType().Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE.ToString(), line.Name.ToString()));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString(), ZONE_LINE_TYPE.TO.ToString()));  //to

                        XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString(), list1);
                    }
                    foreach (TransportLine line in bay.InnerLines)
                    {

                        List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString(), bay.Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString(), bay.GetType().Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE.ToString(), line.Name.ToString()));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString(), ZONE_LINE_TYPE.INNER.ToString())); //inner

                        XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString(), list1);

                    }
                }

                foreach (ZCU zcu in ModelManager.Instance.ZCUs.Values)
                {
                    foreach (GuidedPoint point in zcu.FromPoints.Values)
                    {
                        List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString(), zcu.Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString(), zcu.GetType().Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE.ToString(), point.Name.ToString()));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString(), ZONE_LINE_TYPE.FROM.ToString()));

                        XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString(), list1);
                    }
                    foreach (GuidedPoint point in zcu.ToPoints.Values)
                    {
                        List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString(), zcu.Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString(), zcu.GetType().Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE.ToString(), point.Name.ToString()));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString(), ZONE_LINE_TYPE.TO.ToString()));  //to

                        XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString(), list1);
                    }
                    foreach (GuidedLine line in zcu.Lines)
                    {
                        List<Tuple<string, string>> list1 = new List<Tuple<string, string>>();
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString(), zcu.Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString(), zcu.GetType().Name));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE.ToString(), line.Name.ToString()));
                        list1.Add(new Tuple<string, string>(ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString(), ZONE_LINE_TYPE.INNER.ToString())); //inner

                        XmlDB.SaveInstance.InsertData(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString(), list1);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the model from the SQLite tables. The order is required: products before
        /// schedules, equipment before steps, zones before their networks, and bays last.
        /// </summary>
        public bool LoadFactoryDatas()
        {
            try
            {
                // Products come first because LoadProductionSchedules looks each schedule's
                // product up by key and throws when it is missing.
                LoadProductDatas(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.PRODUCT_DATA));

                LoadProductionSchedules(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.PRODUCTION_SCHEDULE));

                // Equipment has to be loaded before steps, because a step row may name an
                // equipment group that is resolved against Eqps.
                LoadEqps();

                LoadStepDatas(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.STEP_DATA));

                LoadBuffers();

                // Zones come before networks because LoadZoneNetworks looks zones up by name in
                // ModelManager.
                LoadZones(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.ZONE));

                LoadZoneNetworks(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.ZONE_NETWORK));

                // Runs last: it clears Bays and rebuilds them from equipment and rail links.
                LoadBays();

                return true;
            }
            catch (Exception ex)
            {
                // An exception stops the sequence. Parts already loaded stay in place, and false
                // is returned.
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Sorts every Buffer node into NonPortBuffers or PortBuffers by its Port flag. The
        /// collections are not cleared first; Dictionary.Add throws on an ID already present, so
        /// this relies on Init having emptied them.
        /// </summary>
        public void LoadBuffers()
        {
            foreach (SimNode node in ModelManager.Instance.SimNodes.Values)
            {
                Buffer buffer = node as Buffer;
                if (buffer != null)
                {
                    if (!buffer.Port)
                    {
                        NonPortBuffers.Add(buffer.ID, buffer);
                    }
                    else
                    {
                        PortBuffers.Add(buffer.ID, buffer);
                    }
                }
            }
        }

        /// <summary>
        /// Reloads only products, schedules and steps. Eqps is not reloaded, so step rows that name
        /// an equipment group are matched against whatever equipment is currently held.
        /// </summary>
        public bool LoadSnapShotFactoryDatas()
        {
            try
            {
                LoadProductDatas(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.PRODUCT_DATA));

                LoadProductionSchedules(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.PRODUCTION_SCHEDULE));

                LoadStepDatas(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.STEP_DATA));

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Derives bays from the node graph. Each rail with a BayName passes that name to the
        /// equipment it reaches through a buffer. Each distinct equipment bay name then becomes a
        /// Bay, which is attached to the rails carrying that name and registered with every VCS
        /// whose rail lines include such a rail. Example: rail R1 with BayName "B1" feeds buffer X,
        /// which feeds equipment E. E.Bay becomes "B1", one Bay "B1" is created, R1.Bay is set if
        /// it was empty, and each VCS listing R1 receives B1.
        /// </summary>
        public void LoadBays()
        {
            // Bays added earlier by LoadZones are removed from this dictionary here; they remain
            // only in ModelManager.Instance.Bays.
            Bays.Clear();

            // Every VCS gets an entry, even with an empty list, so that its Bays is reassigned at
            // the end even when no bay belongs to it.
            Dictionary<VCS, List<Bay>> dicBay = new Dictionary<VCS, List<Bay>>();
            foreach (CoupledModel cpModel in ModelManager.Instance.DicCoupledModel.Values)
            {
                if (cpModel is VCS vcs)
                {
                    dicBay.Add(vcs, new List<Bay>());
                }
            }

            //Bay가 하나도 없기 때문에 먼저 만든다.
            foreach (SimNode node in ModelManager.Instance.SimNodes.Values)
            {
                if (node is TransportLine rail)
                {
                    if (rail.BayName != string.Empty)
                    {
                        // Only the path rail → Buffer → Equipment is followed. Equipment linked
                        // straight to a rail, or reached through more than one buffer, gets no bay
                        // name here.
                        foreach (TXNode tx in rail.OutLinkNodes)
                        {
                            if (tx is Buffer buffer)
                            {
                                foreach (TXNode tx1 in buffer.OutLinkNodes)
                                {
                                    if (tx1 is Equipment eqp)
                                    {
                                        // When two rails with different BayNames reach the same
                                        // equipment, the rail visited last decides its bay.
                                        eqp.Bay = rail.BayName;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (Equipment eqp in Eqps.Values)
            {
                // Each bay name is created once. Equipment with an empty Bay does not produce a
                // bay.
                if (eqp.Bay != string.Empty && !Bays.Keys.Contains(eqp.Bay))
                {
                    if (Bays.ContainsKey(eqp.Bay))
                    {
                        continue;
                    }

                    Bay bay = new Bay(eqp.Bay);
                    Bays.Add(eqp.Bay, bay);

                    foreach (var node in ModelManager.Instance.SimNodes.Values)
                    {
                        if (node is TransportLine rail)
                        {
                            if (rail.BayName == bay.Name)
                            {
                                // A rail that already has a Bay keeps it.
                                if (rail.Bay == null)
                                {
                                    rail.Bay = bay;
                                }

                                foreach (var pair in dicBay)
                                {
                                    // Bays are matched to a VCS by rail name through the keys of
                                    // its DicRailLine. The Contains check keeps a bay from being
                                    // listed twice in one VCS.
                                    if (pair.Key.DicRailLine.Keys.ToList().Contains(rail.Name))
                                    {
                                        if (!pair.Value.Contains(bay))
                                        {
                                            pair.Value.Add(bay);
                                        }
                                    }
                                }
                            }
                        }
                    }


                }
            }

            foreach (KeyValuePair<VCS, List<Bay>> pair in dicBay)
            {
                // Replaces each VCS's Bays with a new dictionary keyed by bay name.
                pair.Key.Bays = pair.Value.ToDictionary(b => b.Name, b => b);
            }

        }
        /// <summary>
        /// Same load sequence and dependencies as LoadFactoryDatas, with each table read as records
        /// from the XML store.
        /// </summary>
        public bool LoadXmlFactoryDatas()
        {
            try
            {
                LoadProductDatas(XmlDB.LoadInstance("").SelectTable(XML_ELEMENT.RECORD, TABLE_TYPE.PRODUCT_DATA.ToString()));

                LoadProductionSchedules(XmlDB.LoadInstance("").SelectTable(XML_ELEMENT.RECORD, TABLE_TYPE.PRODUCTION_SCHEDULE.ToString()));

                LoadEqps();

                LoadStepDatas(XmlDB.LoadInstance("").SelectTable(XML_ELEMENT.RECORD, TABLE_TYPE.STEP_DATA.ToString()));

                LoadBuffers();

                LoadZones(XmlDB.LoadInstance("").SelectTable(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE.ToString()));

                LoadZoneNetworks(XmlDB.LoadInstance("").SelectTable(XML_ELEMENT.RECORD, TABLE_TYPE.ZONE_NETWORK.ToString()));

                LoadBays();

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the products with one ProductData per row. A null table leaves the current
        /// products untouched.
        /// </summary>
        public void LoadProductDatas(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
                
            if (ProductDatas == null)
            {
                ProductDatas = new Dictionary<uint, ProductData>();
            }    
            // Clearing means the rows replace, rather than merge with, the current products. A
            // PRODUCT_ID repeated in the table makes Add throw.
            ProductDatas.Clear();

            foreach (DataRow reader in dt.Rows)
            {
                uint productId = Convert.ToUInt32(reader[PRODUCT_DATA_COL.PRODUCT_ID.ToString()].ToString());
                string name = reader[PRODUCT_DATA_COL.PRODUCT_NAME.ToString()].ToString();
                string displayedReferenceName = reader[PRODUCT_DATA_COL.DISPLAYED_REFERENCE_NAME.ToString()].ToString();
                // Step IDs are stored as comma-separated text, for example "3,5," gives "3", "5"
                // and an empty entry that is skipped below.
                string[] idsOfsteps = reader[PRODUCT_DATA_COL.IDS_OF_STEP.ToString()].ToString().Split(',');

                ProductData productData = new ProductData();
                productData.ProductID = productId;

                // A leading "Ref" is stripped, so "Ref12" is stored as "12" while "12" stays
                // unchanged.
                if (displayedReferenceName.StartsWith("Ref"))
                {
                    displayedReferenceName = displayedReferenceName.Remove(0, 3);
                }

                productData.DisplayedReferenceName = displayedReferenceName;

                productData.ProductName = name;
                // The three dimension columns are read only when X is present in the table, and
                // they are then expected together. Without them the product keeps its default
                // dimensions.
                if (reader.Table.Columns.Contains(PRODUCT_DATA_COL.XDIMENSION.ToString()))
                {
                    uint xdim = Convert.ToUInt32(reader[PRODUCT_DATA_COL.XDIMENSION.ToString()].ToString());
                    uint ydim = Convert.ToUInt32(reader[PRODUCT_DATA_COL.YDIMENSION.ToString()].ToString());
                    uint zdim = Convert.ToUInt32(reader[PRODUCT_DATA_COL.ZDIMENSION.ToString()].ToString());

                    productData.Xdimension = xdim;
                    productData.Ydimension = ydim;
                    productData.Zdimension = zdim;
                }

                foreach (string step in idsOfsteps)
                {
                    // Empty entries and entries of exactly one space are skipped. Any other text
                    // must parse as an unsigned integer, or Convert throws and the whole load
                    // fails.
                    if ((step != " ") && (step != ""))
                    {
                        productData.IdsOfStep.Add(Convert.ToUInt32(step));
                    }
                }

                ProductDatas.Add(productData.ProductID, productData);
            }
        }

        /// <summary>
        /// Appends each schedule row to the ProductionSchedules list of its product. A product ID
        /// missing from ProductDatas throws KeyNotFoundException, so products must be loaded first.
        /// </summary>
        public void LoadProductionSchedules(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
                

            foreach (DataRow reader in dt.Rows)
            {
                uint id = Convert.ToUInt32(reader[PRODUCTION_SCHEDULE_COL.ID.ToString()].ToString());
                uint productId = Convert.ToUInt32(reader[PRODUCTION_SCHEDULE_COL.PRODUCT_ID.ToString()].ToString());
                uint sourceEqpId = Convert.ToUInt32(reader[PRODUCTION_SCHEDULE_COL.INPUT_NODE_ID.ToString()].ToString());
                uint manufacturedQty = Convert.ToUInt32(reader[PRODUCTION_SCHEDULE_COL.PRODUCTION_SCHEDULE_MANUFACTURE_QTY.ToString()].ToString());
                // The three time columns are parsed as doubles and converted to the engine's Time
                // type.
                Time createTime = (Time)Convert.ToDouble(reader[PRODUCTION_SCHEDULE_COL.CREATION_TIME.ToString()].ToString());
                Time intervalTime = (Time)Convert.ToDouble(reader[PRODUCTION_SCHEDULE_COL.INTERVAL_TIME.ToString()].ToString());
                Time limitTime = (Time)Convert.ToDouble(reader[PRODUCTION_SCHEDULE_COL.LIMIT_TIME.ToString()].ToString());
                uint unitValue = 0;

                ProductionSchedule productionSchedule;

                // The unit value column is optional. Without it the seven-argument constructor is
                // used and no unit value is passed.
                if (reader.Table.Columns.Contains(PRODUCTION_SCHEDULE_COL.UNIT_VALUE.ToString()))
                {
                    unitValue = Convert.ToUInt32(reader[PRODUCTION_SCHEDULE_COL.UNIT_VALUE.ToString()].ToString());
                    productionSchedule = new ProductionSchedule(id, sourceEqpId, productId, manufacturedQty, limitTime, createTime, intervalTime, unitValue);
                }
                else
                {
                    productionSchedule = new ProductionSchedule(id, sourceEqpId, productId, manufacturedQty, limitTime, createTime, intervalTime);
                }

                ProductDatas[productId].ProductionSchedules.Add(productionSchedule);
            }
        }

        /// <summary>
        /// Rebuilds the steps from the table rows, with defaults for missing or blank columns. A
        /// null table leaves StepDatas untouched.
        /// </summary>
        public void LoadStepDatas(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }

            // A new dictionary rather than a Clear, so code still holding the previous StepDatas
            // reference keeps the old steps.
            StepDatas = new Dictionary<uint, StepData>();

            foreach (DataRow reader in dt.Rows)
            {
                uint id = Convert.ToUInt32(reader[STEP_DATA_COL.ID.ToString()].ToString());
                string name = reader[STEP_DATA_COL.NAME.ToString()].ToString();
                string description = reader[STEP_DATA_COL.DESCRIPTION.ToString()].ToString();
                string[] idsOfEqps = reader[STEP_DATA_COL.IDS_OF_EQP.ToString()].ToString().Split(',');

                // Missing, null or blank columns fall back to these defaults: PART, CONSTANT,
                // SECOND and 0.0 for every number.
                PROCESSING_UNIT processingUnitInt = GetEnumFromReader(reader, STEP_DATA_COL.PRODUCT_UNIT, PROCESSING_UNIT.PART);
                DistributionType procTimeDistributionInt = GetEnumFromReader(reader, STEP_DATA_COL.PROCESSING_TIME_DISTRIBUTION, DistributionType.CONSTANT);
                Structure.PROCESSING_TIMEUNIT processingTimeUnitInt = GetEnumFromReader(reader, STEP_DATA_COL.PROCESSING_TIME_UNIT, Structure.PROCESSING_TIMEUNIT.SECOND);
                double procTimeMean = GetDoubleFromReader(reader, STEP_DATA_COL.PROCESSING_TIME_MEAN, 0.0);
                double procTimeOffset = GetDoubleFromReader(reader, STEP_DATA_COL.PROCESSING_TIME_OFFSET, 0.0);
                double cascadingIntervalTime = GetDoubleFromReader(reader, STEP_DATA_COL.CASCADING_INTERVAL_TIME, 0.0);
                double processingProbability = GetDoubleFromReader(reader, STEP_DATA_COL.PROCESSING_PROBABILITY, 0.0);
                double samplingProbability = GetDoubleFromReader(reader, STEP_DATA_COL.SAMPLING_RATIO, 0.0);
                double batchMin = GetDoubleFromReader(reader, STEP_DATA_COL.BATCH_MINIMUM, 0.0);
                double batchMax = GetDoubleFromReader(reader, STEP_DATA_COL.BATCH_MAXIMUM, 0.0);

                StepData stepData = null;
                // Since StepDatas was just replaced, an existing ID means the table holds the same
                // ID twice. The later row overwrites the earlier row's settings and starts its
                // equipment list over.
                if (StepDatas.ContainsKey(id))
                {
                    stepData = StepDatas[id];

                    // 기존 속성 초기화 및 재설정
                    stepData.Name = name;
                    stepData.ProcessingUnit = processingUnitInt;
                    stepData.ProcessingTimeUnit = processingTimeUnitInt;
                    stepData.ProcessingTimeData = new ProcessingTime(procTimeDistributionInt, processingTimeUnitInt, procTimeMean, procTimeOffset);
                    stepData.CascadingIntervalTime = cascadingIntervalTime;
                    stepData.ProcessingProbability = processingProbability;
                    stepData.SamplingProbability = samplingProbability;
                    stepData.BatchMinimum = batchMin;
                    stepData.BatchMaximum = batchMax;
                    stepData.Description = description;
                    stepData.IdsOfEqp = new List<uint>(); // 기존 설비 목록 초기화
                }
                else
                {
                    stepData = new StepData(id, name, description);
                    stepData.ProcessingUnit = processingUnitInt;
                    stepData.ProcessingTimeUnit = processingTimeUnitInt;
                    stepData.ProcessingTimeData = new ProcessingTime(procTimeDistributionInt, processingTimeUnitInt, procTimeMean, procTimeOffset);
                    stepData.CascadingIntervalTime = cascadingIntervalTime;
                    stepData.ProcessingProbability = processingProbability;
                    stepData.SamplingProbability = samplingProbability;
                    stepData.BatchMinimum = batchMin;
                    stepData.BatchMaximum = batchMax;

                    // For a new ID this always adds, because the ID was checked just above.
                    AddStep(stepData);
                }

                // Equipment entries are comma-separated. An entry that parses as an integer is
                // taken as an equipment ID; any other entry is treated as an equipment group name.
                foreach (string eqp in idsOfEqps)
                {
                    if ((eqp != " ") && (eqp != ""))
                    {
                        int tempEqpId;

                        if (!int.TryParse(eqp, out tempEqpId))
                        {
                            // A group name expands to every equipment in Eqps whose EqpGroupName
                            // matches, so the result depends on LoadEqps having run. A name
                            // matching nothing adds no IDs.
                            foreach (Equipment e in Eqps.Values)
                            {
                                if (e.EqpGroupName == eqp)
                                {
                                    stepData.IdsOfEqp.Add(Convert.ToUInt32(e.ID));
                                }
                            }
                        }
                        else
                        {
                            stepData.IdsOfEqp.Add(Convert.ToUInt32(eqp));
                        }
                    }
                }

                if (reader.Table.Columns.Contains(STEP_DATA_COL.STEP_TYPE.ToString()))
                {
                    // Enum.Parse is case-sensitive here and throws on an unknown name, which ends
                    // the load through the caller's catch.
                    STEP_TYPE stepType = (STEP_TYPE)Enum.Parse(typeof(STEP_TYPE), reader[STEP_DATA_COL.STEP_TYPE.ToString()].ToString());
                    stepData.StepType = stepType;
                }

                if (reader.Table.Columns.Contains(STEP_DATA_COL.INPUT_PRODUCTS.ToString()))
                {
                    // Input products are semicolon-separated entries of "productId,quantity" or
                    // "productId,quantity,unitType". For example "3,2;5,10" adds product 3 with
                    // quantity 2 and product 5 with quantity 10, both counted in COUNT units.
                    string[] inputProducts = reader[STEP_DATA_COL.INPUT_PRODUCTS.ToString()].ToString().Split(';');

                    foreach (string inputProduct in inputProducts)
                    {
                        string[] inputProductQty = inputProduct.Split(',');
                        if ((inputProduct != " ") || (inputProduct != ""))
                        {
                            // Two fields: the unit defaults to COUNT. Entries with any other
                            // number of fields, such as the empty piece after a trailing
                            // semicolon, add nothing.
                            if (inputProductQty.Length == 2)
                            {
                                stepData.InputProducts.Add(Convert.ToUInt32(inputProductQty[0]), new Tuple<uint, UNIT_TYPE>(Convert.ToUInt32(inputProductQty[1]), UNIT_TYPE.COUNT));
                            }
                        }

                        if ((inputProduct != " ") || (inputProduct != ""))
                        {
                            // Three fields: the third is parsed as a UNIT_TYPE name. A product ID
                            // repeated within one step makes the dictionary Add throw.
                            if (inputProductQty.Length == 3)
                            {
                                stepData.InputProducts.Add(Convert.ToUInt32(inputProductQty[0]), new Tuple<uint, UNIT_TYPE>(Convert.ToUInt32(inputProductQty[1]), (UNIT_TYPE)Enum.Parse(typeof(UNIT_TYPE), inputProductQty[2])));
                            }
                        }
                    }
                }
                
                if (reader.Table.Columns.Contains(STEP_DATA_COL.OUTPUT_PRODUCTS.ToString()))
                {
                    // Output products use the same entry format and the same handling for two or
                    // three fields as the input products.
                    string[] outputproducts = reader[STEP_DATA_COL.OUTPUT_PRODUCTS.ToString()].ToString().Split(';');

                    foreach (string outproduct in outputproducts)
                    {
                        string[] outProductQty = outproduct.Split(',');

                        if ((outproduct != " ") || (outproduct != ""))
                        {
                            if (outProductQty.Length == 2)
                            {
                                stepData.OutputProducts.Add(Convert.ToUInt32(outProductQty[0]), new Tuple<uint, UNIT_TYPE>(Convert.ToUInt32(outProductQty[1]), UNIT_TYPE.COUNT));
                            }
                        }

                        if ((outproduct != " ") || (outproduct != ""))
                        {
                            if (outProductQty.Length == 3)
                            {
                                stepData.OutputProducts.Add(Convert.ToUInt32(outProductQty[0]), new Tuple<uint, UNIT_TYPE>(Convert.ToUInt32(outProductQty[1]), (UNIT_TYPE)Enum.Parse(typeof(UNIT_TYPE), outProductQty[2])));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the zones listed in the table. ZCU rows are added to the VCS whose node ID is
        /// stored in the row; Bay rows become new Bay objects registered both here and in
        /// ModelManager. Rows with any other type name are skipped.
        /// </summary>
        public void LoadZones(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
                

            foreach (DataRow reader in dt.Rows)
            {
                string name = reader[ZONE_TABLE_COLUMN.NAME.ToString()].ToString();
                uint subCSId = Convert.ToUInt32(reader[ZONE_TABLE_COLUMN.SUBCS.ToString()].ToString());
                string type = reader[ZONE_TABLE_COLUMN.ZONE_TYPE.ToString()].ToString();

                if (type == typeof(ZCU).Name)
                {
                    ((VCS)ModelManager.Instance.SimNodes[subCSId]).AddZcu(name);
                }
                else if (type == typeof(Bay).Name)
                {
                    // The sub-controller ID must belong to a SubCS node, or the cast throws. A bay
                    // name already present makes either Add throw.
                    SubCS subCS = (SubCS)ModelManager.Instance.SimNodes[subCSId];
                    Bay bay = new Bay(name, subCS.Name, subCS.ID);

                    Bays.Add(bay.Name, bay);
                    ModelManager.Instance.Bays.Add(bay.Name, bay);
                }
            }
        }

        /// <summary>
        /// Attaches lines and points to the zones created by LoadZones, looking each zone up by
        /// name and each line or point up by node name. An unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public void LoadZoneNetworks(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
                

            foreach (DataRow reader in dt.Rows)
            {
                string zoneId = reader[ZONE_NETWORK_TABLE_COLUMN.ZONE_NAME.ToString()].ToString();
                string zoneTypeStr = reader[ZONE_NETWORK_TABLE_COLUMN.ZONE_TYPE.ToString()].ToString();
                string lineName = reader[ZONE_NETWORK_TABLE_COLUMN.LINE.ToString()].ToString();
                string pointTypeStr = reader[ZONE_NETWORK_TABLE_COLUMN.LINE_TYPE.ToString()].ToString();

                if (zoneTypeStr == typeof(ZCU).Name)
                {
                    // A ZCU row collects a guided line for LINE, a from point for POINT_F and a to
                    // point for POINT_T. Points are kept unique by name; lines are not.
                    ZCU curZone = ModelManager.Instance.ZCUs[zoneId];

                    if (pointTypeStr == ZCU_TYPE.LINE.ToString())
                    {
                        GuidedLine line = (GuidedLine)(ModelManager.Instance.SimNodesByName[lineName]);
                        curZone.Lines.Add(line);
                    }

                    if (pointTypeStr == ZCU_TYPE.POINT_F.ToString())
                    {
                        GuidedPoint fromPoint = (GuidedPoint)(ModelManager.Instance.SimNodesByName[lineName]);
                        // A repeated from point is ignored rather than added twice.
                        if (!curZone.FromPoints.ContainsKey(fromPoint.Name))
                        {
                            curZone.FromPoints.Add(fromPoint.Name, fromPoint);
                        }
                    }

                    if (pointTypeStr == ZCU_TYPE.POINT_T.ToString())
                    {
                        GuidedPoint toPoint = (GuidedPoint)(ModelManager.Instance.SimNodesByName[lineName]);
                        if (!curZone.ToPoints.ContainsKey(toPoint.Name))
                        {
                            curZone.ToPoints.Add(toPoint.Name, toPoint);
                        }
                    }
                }
                else if (zoneTypeStr == typeof(Bay).Name)
                {
                    // A bay row places the named line in InnerLines, FromLines or ToLines
                    // according to the same three tags. No duplicate check is made, so a repeated
                    // row lists the line twice.
                    Bay curBay = ModelManager.Instance.Bays[zoneId];

                    if (pointTypeStr == ZCU_TYPE.LINE.ToString())
                    {
                        GuidedLine innerLine = (GuidedLine)(ModelManager.Instance.SimNodesByName[lineName]);
                        curBay.InnerLines.Add((TransportLine)innerLine);
                    }

                    if (pointTypeStr == ZCU_TYPE.POINT_F.ToString())
                    {
                        GuidedLine fromLine = (GuidedLine)(ModelManager.Instance.SimNodesByName[lineName]);
                        curBay.FromLines.Add((TransportLine)fromLine);
                    }

                    if (pointTypeStr == ZCU_TYPE.POINT_T.ToString())
                    {
                        GuidedLine toLine = (GuidedLine)(ModelManager.Instance.SimNodesByName[lineName]);
                        curBay.ToLines.Add((TransportLine)toLine);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the column's value as TEnum, matched case-insensitively after trimming. A
        /// missing column, a null or empty value, or unparsable text gives defaultValue. Numeric
        /// text such as "2" is also accepted by Enum.TryParse, as the underlying value.
        /// </summary>
        private TEnum GetEnumFromReader<TEnum>(DataRow reader, STEP_DATA_COL column, TEnum defaultValue)
            where TEnum : struct, Enum
        {
            string columnName = column.ToString();
            if (reader.Table.Columns.Contains(columnName)
                && !reader.IsNull(columnName)
                && reader[columnName].ToString() != ""
                && Enum.TryParse(reader[columnName].ToString().Trim(), true, out TEnum enumValue))
            {
                return enumValue;
            }
            return defaultValue;
        }

        // Helper method to read a double from the DataRow
        private double GetDoubleFromReader(DataRow reader, STEP_DATA_COL column, double defaultValue)
        {
            string columnName = column.ToString();
            if (reader.Table.Columns.Contains(columnName) && !reader.IsNull(columnName) && reader[columnName].ToString() != "")
            {
                return Convert.ToDouble(reader[columnName].ToString());
            }
            return defaultValue;
        }

        /// <summary>
        /// Rebuilds Eqps from every Equipment node in ModelManager, keyed by node ID.
        /// </summary>
        private void LoadEqps()
        {
            Eqps.Clear();

            foreach (var item in ModelManager.Instance.SimNodes.Values)
            {
                if (item is Equipment)
                {
                    Eqps.Add(item.ID, item as Equipment);
                }
            }
        }

        /// <summary>
        /// 모델링이 완료된 시뮬레이션 데이터의 무결성 체크
        /// </summary>
        /// <returns></returns>
        public List<FactoryIntegrityLog> CheckIntegrities()
        {
            // Collects the integrity problems of the whole model: one factory-level entry each
            // when there are no products, no steps or no equipment, plus the results of every
            // product's and step's own CheckIntegrity. An empty list means no problem was found.
            List<FactoryIntegrityLog> logs = new List<FactoryIntegrityLog>();

            if (ProductDatas.Count == 0)
            {
                logs.Add(new FactoryIntegrityLog() { DataType = GetType().Name, ID = 0, Name = "ProductDatas", ErrorType = IntegrityErrors.Type.NO_PRODUCT.ToString(), LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.NO_PRODUCT.ToString()] });
            }
            foreach (var product in ProductDatas.Values)
            {
                logs.AddRange(product.CheckIntegrity());
            }

            if (StepDatas.Count == 0)
            {
                logs.Add(new FactoryIntegrityLog() { DataType = GetType().Name, ID = 0, Name = "StepDatas", ErrorType = IntegrityErrors.Type.NO_STEP.ToString(), LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.NO_STEP.ToString()] });
            }
            foreach (var step in StepDatas.Values)
            {
                logs.AddRange(step.CheckIntegrity());
            }

            if (Eqps.Count == 0)
            {
                logs.Add(new FactoryIntegrityLog() { DataType = GetType().Name, ID = 0, Name = "Eqps", ErrorType = IntegrityErrors.Type.NO_EQUIPMENT.ToString(), LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.NO_EQUIPMENT.ToString()] });
            }

            return logs;
        }

        /// <summary>
        /// Fills the predefined commands from the COMMAND table. When the table is missing or has
        /// no rows, the method returns with the collection left empty.
        /// </summary>
        public void LoadCommands()
        {
            _preDefined_Commands.Clear();

            DataTable dt = null;
            if (SQLiteDB.Instance.IsExistDataTable(TABLE_TYPE.COMMAND.ToString()))
            {
                dt = SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.COMMAND);
            }
            else
            {
                return;
            }

            if (dt.Rows.Count == 0)
            {
                return;
            }

            foreach (DataRow dataRow in dt.Rows)
            {
                string name = dataRow[COMMAND_COL.NAME.ToString()].ToString();
                uint subcsId = Convert.ToUInt32(dataRow[COMMAND_COL.SUBCS_ID.ToString()]);
                uint fromStationId = Convert.ToUInt32(dataRow[COMMAND_COL.FROM_STATION_ID.ToString()]);
                uint toStationId = Convert.ToUInt32(dataRow[COMMAND_COL.TO_STATION_ID.ToString()]);
                // The reserved time is read through Convert.ToUInt32, so it is held as a whole
                // number before becoming a Time.
                Time reservedTime = (Time)Convert.ToUInt32(dataRow[COMMAND_COL.RESERVED_TIME.ToString()]);
                double priority = Convert.ToDouble(dataRow[COMMAND_COL.PRIORITY.ToString()]);

                // A node that exists but is not a Station gives null through the as-cast. An ID
                // with no node throws KeyNotFoundException.
                Station fromStation = ModelManager.Instance.SimNodes[fromStationId] as Station;
                Station toStation = ModelManager.Instance.SimNodes[toStationId] as Station;

                SubCS subCS = ModelManager.Instance.SimNodes[subcsId] as SubCS;

                ScheduledCommand command = new ScheduledCommand(reservedTime, fromStation, toStation, subCS);
                command.Name = name;
                command.Priority = priority;

                // A command Id that repeats makes Add throw.
                _preDefined_Commands.Add(command.Id, command);
            }

            // OrderBy is stable, so commands with the same ReservedTime keep their row order. The
            // dictionary is rebuilt by inserting entries in that sorted order.
            var sortedList = _preDefined_Commands.OrderBy(kv => kv.Value.ReservedTime).ToList();
            _preDefined_Commands = sortedList.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
    }
}
