/*
 * Holds the whole simulation model in memory: nodes keyed by ID and by name, parts, coupled models
 * and ID counters, all reachable through the static Instance. A load reads one table per node type
 * from SQLite or XML, merges the rows in ascending ID order and builds each object by reflection,
 * filling its members from the row's column names. The loaded nodes are then registered in
 * ascending LoadLevel order, and links are read last because they look up their end nodes by ID.
 * Saving goes through a single SQLite transaction. Further methods create the engine control
 * nodes, add and remove nodes and parts, and wire links.
 */
using Newtonsoft.Json;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.Fields)]
    public partial class ModelManager
    {
        /// <summary>
        /// Backing value for AnimationSpeedRate. It is serialized with the other fields, because
        /// the class uses field-based JSON serialization; only the fields marked JsonIgnore are
        /// excluded.
        /// </summary>
        private double _animationSpeedRate = 1.0;


        #region Setting Info

        /// <summary>
        /// Public field, so it is serialized with the model and can be set directly by callers.
        /// </summary>
        public int FloorHeight = 15000;

        #endregion

        #region Reference Property

        /// <summary>
        /// References to the engine control nodes. Each Add...Node method registers its node in
        /// _simNodes and some also store it here; these references are excluded from JSON.
        /// </summary>
        [JsonIgnore]
        private AnimationNode _animationNode;
        [JsonIgnore]
        private UpdateActivateStopOHTNode _updateActivateStopOHTNode;
        [JsonIgnore]
        private MeasureAccelerationTimeNode _accelerationTimeNode;
        [JsonIgnore]
        private SetAccelerationTimeNode setAccelerationTimeNode;
        [JsonIgnore]
        private EnginePauseNode _enginePauseNode;
        [JsonIgnore]
        private EngineStopNode _engineStopNode;
        [JsonIgnore]
        private EngineWarmUpNode _engineWarmUpNode;
        [JsonIgnore]
        private SimResultDBManager _simResultDBManager;
        /// <summary>
        /// Three toggle flags. They are only stored here and exposed through the
        /// StateBased...TogSwitch properties.
        /// </summary>
        [JsonIgnore]
        private bool _stateBasedVehicleTogSwitch = false;
        [JsonIgnore]
        private bool _stateBasedEquipmentTogSwitch = false;
        [JsonIgnore]
        private bool _stateBasedTransportLineTogSwitch = false;
        [JsonIgnore]
        private ResultSaveNode _resultSaveNode;

        #region Singleton
        /// <summary>
        /// The shared instance. Every constructor call overwrites it, so the most recently
        /// constructed ModelManager is the one returned by Instance.
        /// </summary>
        private static ModelManager _modelMng;
        #endregion

        #endregion

        #region Delegate
        /// <summary>
        /// Part callbacks. AddPartWith3D and AddPartsWith3D invoke them without checking for null,
        /// so they must be assigned before parts are added. Otherwise the call throws inside those
        /// methods' try, and the exception is logged.
        /// </summary>
        [JsonIgnore]
        public deleAlarmGeneratePart GeneratePart;
        [JsonIgnore]
        public deleAlarmGenerateParts GenerateParts;
        [JsonIgnore]
        public deleAlarmDeletePart DeletePart;
        [JsonIgnore]
        public deleSimulationEnd SimulationEnd;

        [JsonIgnore]
        public deleFaliSimulation FailSimulation;

        #endregion

        #region DB save/load Function

        /// <summary>
        /// Wraps every node's SaveDB in one SQLite transaction, so the save is all or nothing: it
        /// returns true only after a commit, and false after a rollback if any step throws.
        /// </summary>
        public bool SaveSimNodes()
        {
            using (SQLiteTransaction transaction = (SQLiteTransaction)SQLiteDB.Instance.Conn.BeginTransaction())
            {
                try
                {
                    // 모든 객체 가져오기
                    var allObjects = _simNodes.Values.ToArray();
                    // First pass: for each node whose runtime type has no entry in
                    // TypeInfoDefine.NodeTypeFieldInfos, SimObj.GetFiledInfos is called before any
                    // row is written. The list it fills is discarded here.
                    foreach (var obj in allObjects)
                    {
                        Type classType = obj.GetType();
                        List<FieldInfo> fieldInfos = new List<FieldInfo>();
                        if (!TypeInfoDefine.NodeTypeFieldInfos.ContainsKey(classType))
                        {
                            SimObj.GetFiledInfos(classType, ref fieldInfos, obj);
                        }
                    }

                    // Second pass: writes the nodes in the order of the snapshot array taken
                    // above.
                    foreach (var obj in allObjects)
                    {
                        obj.SaveDB(obj);
                    }

                    // Reached only when every SaveDB call has returned without throwing.
                    transaction.Commit();
                    Console.WriteLine("Bulk Insert 완료!");
                }
                catch (Exception ex)
                {
                    // Undoes every row written inside this transaction, so a failure on any one
                    // node leaves none of them saved.
                    transaction.Rollback();
                    Console.WriteLine("Error: " + ex.Message);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Saves each node to the XML store on its own. A node that throws is logged and skipped,
        /// the loop goes on, and the method returns true whatever happened.
        /// </summary>
        public bool SaveXmlSimNodes()
        {
            var allObjects = _simNodes.Values.ToArray();
            foreach (var obj in allObjects)
            {
                try
                {
                    obj.SaveXMLDB(obj);
                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }

            return true;
        }
        /// <summary>
        /// Full SQLite load. It finds the node types, keeps those with a matching table, merges
        /// their rows by ID, registers the objects level by level and then loads links. On any
        /// exception it logs the error and returns false, and simNodes may then hold whatever was
        /// added before the failure.
        /// </summary>
        public bool LoadSimNodes(out List<SimNode> simNodes)
        {
            List<SimObj> simObjs = new List<SimObj>();
            simNodes = new List<SimNode>();

            List<Floor> floors = new List<Floor>();

            try
            {
                Dictionary<string, Type> dicSimObjTypeByName;
                var simObjTypes = this.GetSimObjTypes(out dicSimObjTypeByName);
                GetSimObjTypesByAccTable(ref simObjTypes, dicSimObjTypeByName);
                simObjs.AddRange(this.LoadSQLiteDBByOrder(simObjTypes));
                // Every loaded object is cast to SimNode. A loaded object of another kind throws
                // InvalidCastException here, which makes the method return false.
                var dicSimNodes = GetSimNodeByLevel(simObjs.ConvertAll<SimNode>(x => (SimNode)x));
                uint curLevel = 0;
                var listLevel = dicSimNodes.Keys.ToList();
                listLevel.Sort();
                // Levels are visited in ascending order, for example 0, 1, 2 for keys {2, 0, 1}.
                // This matters because AddSimObj looks up each node's parent in SimNodes, so a
                // parent must be at a lower level or earlier in the same level.
                for (int i = 0; i < listLevel.Count; i++)
                {
                    curLevel = listLevel[i];
                    List<SimNode> tmpSimNodes = dicSimNodes[curLevel];
                    simNodes.AddRange(tmpSimNodes);
                    foreach (var node in tmpSimNodes)
                    {
                        AddSimObj(node);
                    }
                }

                // Links come after all nodes because LoadLinkSQLiteDB indexes SimNodes by each
                // link's FromID and ToID.
                this.LoadLinkSQLiteDB(ref simNodes);

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }

            return false;
        }
        /// <summary>
        /// XML counterpart of LoadSimNodes. There is no table-name filtering step; instead
        /// LoadXmlDBByOrder drops the types whose name is not among the XML class names.
        /// </summary>
        public bool LoadXmlSimNodes(out List<SimNode> simNodes, string path)
        {
            List<SimObj> simObjs = new List<SimObj>();
            simNodes = new List<SimNode>();

            List<Floor> floors = new List<Floor>();

            try
            {
                Dictionary<string, Type> dicSimObjTypeByName;
                var simObjTypes = this.GetSimObjTypes(out dicSimObjTypeByName);
                // LoadXmlDBByOrder removes entries from simObjTypes in place while it reads the
                // tables.
                simObjs.AddRange(this.LoadXmlDBByOrder(simObjTypes, path));
                var dicSimNodes = GetSimNodeByLevel(simObjs.ConvertAll<SimNode>(x => (SimNode)x));
                uint curLevel = 0;
                var listLevel = dicSimNodes.Keys.ToList();
                listLevel.Sort();
                for (int i = 0; i < listLevel.Count; i++)
                {
                    curLevel = listLevel[i];
                    List<SimNode> tmpSimNodes = dicSimNodes[curLevel];
                    simNodes.AddRange(tmpSimNodes);
                    foreach (var node in tmpSimNodes)
                    {
                        AddSimObj(node);
                    }
                }

                // Links are read after all nodes are registered, for the same endpoint lookup
                // reason as in the SQLite path.
                this.LoadLinkXmlDB(ref simNodes);

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }

            return false;
        }
        /// <summary>
        /// Collects every type in the two named assemblies that BaseUtill.IsSameBaseType matches
        /// against SimObj, except Link, which is loaded separately from the Link table. It also
        /// returns a name-to-type map. A type name found in both assemblies makes Add throw, and
        /// the lists built so far are returned. A derived manager may override this method.
        /// </summary>
        protected virtual List<Type> GetSimObjTypes(out Dictionary<string, Type> dicSimObjTypeByName)
        {
            dicSimObjTypeByName = new Dictionary<string, Type>();
            List<Type> lstResult = new List<Type>();
            try
            {
                List<Type> allTypes = new List<Type>();
                // An assembly that cannot be found yields null and is skipped, so the result can
                // come from one assembly or none.
                var assembly = System.Reflection.Assembly.LoadWithPartialName("Jalvatia.Model.Base");
                if (assembly != null)
                {
                    allTypes.AddRange(assembly.GetTypes().ToList());
                }
                assembly = System.Reflection.Assembly.LoadWithPartialName("Jalvatia.Model.User");
                if (assembly != null)
                {
                    allTypes.AddRange(assembly.GetTypes().ToList());
                }
                List<Type> result = new List<Type>();
                // Each accepted type name is also written to the console.
                foreach (var type in allTypes)
                {
                    // 기본 Node의 자식들만..
                    if (!type.Equals(typeof(Link)) && BaseUtill.IsSameBaseType(type, typeof(SimObj)))
                    {
                        Console.WriteLine(type.Name);
                        lstResult.Add(type);
                        dicSimObjTypeByName.Add(type.Name, type);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return lstResult;
        }
        /// <summary>
        /// Replaces the type list with the types whose name equals a table name in the SQLite
        /// database, in the order the table names are returned. Tables with no matching type are
        /// ignored, and types with no table are dropped. If GetTableNames throws, the caller's list
        /// stays as it was.
        /// </summary>
        private void GetSimObjTypesByAccTable(ref List<Type> simObj, Dictionary<string, Type> dicSimObjTypeByName)
        {
            try
            {
                List<string> lstTableNames = SQLiteDB.Instance.GetTableNames();
                simObj = new List<Type>();
                foreach (var name in lstTableNames)
                {
                    if (dicSimObjTypeByName.ContainsKey(name))
                    {
                        simObj.Add(dicSimObjTypeByName[name]);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// Groups types by their static LoadLevel field, and puts types without that field at level
        /// 0. Level 0 is always present, even when it is empty. The field value is unboxed as int,
        /// so a LoadLevel field of another type throws, and the groups built so far are returned.
        /// </summary>
        private Dictionary<int, List<Type>> GetTypeByLevel(List<Type> simObjType)
        {
            Dictionary<int, List<Type>> result = new Dictionary<int, List<Type>>();
            try
            {
                // Seeding level 0 lets the else branch below append to it without a key check.
                result.Add(0, new List<Type>());
                foreach (Type t in simObjType)
                {
                    FieldInfo finfo = t.GetField("LoadLevel");
                    if (finfo != null)
                    {
                        int level = (int)finfo.GetValue(null);
                        if (!result.ContainsKey(level))
                        {
                            result.Add(level, new List<Type>());
                        }
                        result[level].Add(t);
                    }
                    else
                    {
                        result[0].Add(t);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return result;
        }
        /// <summary>
        /// Buckets nodes by their instance LoadLevel, keeping input order within a bucket. For
        /// example, nodes with levels [1, 0, 1] give {1: [first, third], 0: [second]}.
        /// </summary>
        private Dictionary<uint, List<SimNode>> GetSimNodeByLevel(List<SimNode> simNodes)
        {
            Dictionary<uint, List<SimNode>> result = new Dictionary<uint, List<SimNode>>();
            try
            {
                foreach (var obj in simNodes)
                {
                    if (!result.ContainsKey(obj.LoadLevel))
                    {
                        result.Add(obj.LoadLevel, new List<SimNode>());
                    }
                    result[obj.LoadLevel].Add(obj);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return result;
        }
        /// <summary>
        /// K-way merge of one table per type. Each table keeps a read cursor, and each step takes
        /// the row with the smallest ID among the current rows, so the total number of steps equals
        /// the total row count. For example, table A with IDs [3, 7] and table B with [5] are read
        /// as 3 (A), 5 (B), 7 (A). The global order is ascending only when each table's rows are
        /// themselves in ascending ID order.
        /// </summary>
        private List<SimObj> LoadSQLiteDBByOrder(List<Type> typeList)
        {
            List<SimObj> simObjs = new List<SimObj>();
            try
            {
                List<DataTable> lstDataTables = new List<DataTable>();
                List<int> lstReadIndex = new List<int>();
                int totalRowCount = 0;
                List<List<DataColumn>> dataColumns = new List<List<DataColumn>>();
                // Member-lookup cache shared across all rows of this load, so each column name is
                // resolved once per type.
                Dictionary<Type, Dictionary<string, MemberInfo>> typeMemberInfos = new Dictionary<Type, Dictionary<string, MemberInfo>>();
                HashSet<Type> activeLoadedTypes = new HashSet<Type>();
                for (int i = 0; i < typeList.Count; i++)
                {
                    string tblName = typeList[i].Name;
                    DataTable dataTable = SQLiteDB.Instance.SelectDataTable(tblName);
                    // A missing table shows a message box and returns early. No row has been read
                    // yet, so the returned list is empty.
                    if (dataTable == null)
                    {
                        System.Windows.Forms.MessageBox.Show("LoadSQLiteDB Error!");
                        return simObjs;
                    }

                    DataColumn[] colulmns = new DataColumn[dataTable.Columns.Count];
                    dataTable.Columns.CopyTo(colulmns, 0);
                    List<DataColumn> colList = colulmns.ToList();
                    dataColumns.Add(colList);

                    lstReadIndex.Add(0);
                    lstDataTables.Add(dataTable);
                    totalRowCount += dataTable.Rows.Count;
                }


                // The index i only counts steps; the row actually read is chosen by the inner
                // scan.
                for (int i = 0; i < totalRowCount; i++)
                {
                    // Int32.MaxValue is the starting value, so the first readable row always wins
                    // the comparison. Because the test is strict, a tie on ID goes to the table
                    // with the lower index.
                    int minPrimKey = Int32.MaxValue;
                    string primKey = "ID";
                    int minDataTableIndex = 0;
                    for (int j = 0; j < lstDataTables.Count; j++)
                    {
                        int readIndex = lstReadIndex[j];
                        if (readIndex < lstDataTables[j].Rows.Count)
                        {
                            // The ID is parsed with Int32.Parse. Non-numeric text throws, ends the
                            // merge, and returns the objects built so far.
                            int primKeyValue = Int32.Parse(lstDataTables[j].Rows[readIndex][primKey].ToString());
                            if (primKeyValue < minPrimKey)
                            {
                                minPrimKey = primKeyValue;
                                minDataTableIndex = j;
                            }
                        }
                    }
                    var t = typeList[minDataTableIndex];
                    // A type whose static ActiveLoad flag is true is not built row by row. Its
                    // static loader is invoked once instead, and no object is added for its rows.
                    var finfo = t.GetField("ActiveLoad");
                    bool activeLoad = false;
                    if (finfo != null)
                    {
                        activeLoad = (bool)finfo.GetValue(null);
                    }
                    List<SimObj> lstResult = new List<SimObj>();
                    if (activeLoad)
                    {
                        // The first public method named LoadNode or LoadNode_xml is taken.
                        // Invoke(null, null) requires it to be static and parameterless.
                        var minfo = t.GetMethods().ToList().Find(x => x.Name == "LoadNode" || x.Name == "LoadNode_xml");
                        // HashSet.Add returns false for a type already seen. For example, a type
                        // with 4 rows has its loader run on the first row, and the other 3 rows
                        // only advance the cursor.
                        if (minfo != null && activeLoadedTypes.Add(t))
                        {
                            minfo.Invoke(null, null);
                        }
                    }
                    else
                    {
                        // Builds zero or one object from the current row of the chosen table.
                        LoadAccDBByTypeNDTNIndex(typeList[minDataTableIndex], out lstResult,
                            ref typeMemberInfos, lstDataTables[minDataTableIndex].Rows[lstReadIndex[minDataTableIndex]],
                            dataColumns[minDataTableIndex]);
                    }
                    simObjs.AddRange(lstResult);
                    // The cursor advances even when no object was produced, so every row is
                    // consumed exactly once.
                    lstReadIndex[minDataTableIndex]++;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return simObjs;
        }
        /// <summary>
        /// XML counterpart of the merge, reading from the store at path. Types without an XML class
        /// entry are removed from the caller's list before tables are read, which keeps typeList,
        /// lstDataTables, dataColumns and lstReadIndex aligned index for index.
        /// </summary>
        private List<SimObj> LoadXmlDBByOrder(List<Type> typeList, string path)
        {
            List<SimObj> simObjs = new List<SimObj>();
            try
            {
                // Loads the XML store first; the calls to XmlDB.LoadInstance() below take no
                // arguments.
                XmlDB.LoadInstance(path);
                List<DataTable> lstDataTables = new List<DataTable>();
                List<int> lstReadIndex = new List<int>();
                int totalRowCount = 0;
                List<List<DataColumn>> dataColumns = new List<List<DataColumn>>();
                HashSet<Type> activeLoadedTypes = new HashSet<Type>();
                for (int i = 0; i < typeList.Count; i++)
                {
                    string tblName = typeList[i].Name;
                    if (!XmlDB.LoadInstance().SimClassNames.ContainsKey(tblName))
                    {
                        // After RemoveAt the next type has shifted into slot i, so i-- makes the
                        // loop examine that slot again.
                        typeList.RemoveAt(i);
                        i--;
                        continue;
                    }
                    DataTable dataTable = XmlDB.LoadInstance().SelectTable(XML_ELEMENT.PARAM, tblName);
                    if (dataTable == null)
                    {
                        System.Windows.Forms.MessageBox.Show("LoadSQLiteDB Error!");
                        return simObjs;
                    }

                    DataColumn[] colulmns = new DataColumn[dataTable.Columns.Count];
                    dataTable.Columns.CopyTo(colulmns, 0);
                    List<DataColumn> colList = colulmns.ToList();
                    dataColumns.Add(colList);

                    lstReadIndex.Add(0);
                    lstDataTables.Add(dataTable);
                    totalRowCount += dataTable.Rows.Count;
                }
                for (int i = 0; i < totalRowCount; i++)
                {
                    int minPrimKey = Int32.MaxValue;
                    string primKey = "ID";
                    int minDataTableIndex = 0;
                    for (int j = 0; j < lstDataTables.Count; j++)
                    {
                        int readIndex = lstReadIndex[j];
                        if (readIndex < lstDataTables[j].Rows.Count)
                        {
                            int primKeyValue = Int32.Parse(lstDataTables[j].Rows[readIndex][primKey].ToString());
                            if (primKeyValue < minPrimKey)
                            {
                                minPrimKey = primKeyValue;
                                minDataTableIndex = j;
                            }
                        }
                    }
                    var t = typeList[minDataTableIndex];
                    var finfo = t.GetField("ActiveLoad");
                    bool activeLoad = false;
                    if (finfo != null)
                    {
                        activeLoad = (bool)finfo.GetValue(null);
                    }
                    List<SimObj> lstResult = new List<SimObj>();
                    // Here the member cache is created anew for each row, so member lookups are
                    // not reused across rows as they are in the SQLite path.
                    Dictionary<Type, Dictionary<string, MemberInfo>> typeMemberInfos = new Dictionary<Type, Dictionary<string, MemberInfo>>();
                    if (activeLoad)
                    {
                        var minfo = t.GetMethods().ToList().Find(x => x.Name == "LoadNode" || x.Name == "LoadNode_xml");
                        if (minfo != null && activeLoadedTypes.Add(t))
                        {
                            minfo.Invoke(null, null);
                        }
                    }
                    else
                    {
                        LoadAccDBByTypeNDTNIndex(typeList[minDataTableIndex], out lstResult, ref typeMemberInfos,
                            lstDataTables[minDataTableIndex].Rows[lstReadIndex[minDataTableIndex]],
                            dataColumns[minDataTableIndex]);
                    }
                    simObjs.AddRange(lstResult);
                    lstReadIndex[minDataTableIndex]++;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return simObjs;
        }

        /// <summary>
        /// Builds one object from a data row. It invokes the chosen constructor and then writes
        /// each column into the member of the same name. A column that fails to convert or set is
        /// logged and skipped, so the object is still returned with the other columns applied.
        /// simObjs ends up holding zero or one object.
        /// </summary>
        private void LoadAccDBByTypeNDTNIndex(Type t, out List<SimObj> simObjs, ref Dictionary<Type, Dictionary<string, MemberInfo>> typeMemberInfos, DataRow dataRow, List<DataColumn> lstDc)
        {
            simObjs = new List<SimObj>();
            var constructor = GetConstructInfoByClassName(t);
            if (constructor == null)
                return;
            // 기본 생성자가 없는 노드는 (id, name, ...) 생성자로: 나머지 인자는 기본값, 값은 아래에서 열 이름으로 채움
            var args = constructor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            // GetConstructInfoByClassName returns only constructors with no parameters or with
            // (uint, string, ...), so a non-empty args always has slots 0 and 1 to fill. For
            // example, a constructor (uint id, string name, double speed) receives [ID, Name,
            // 0.0].
            if (args.Length > 0)
            {
                args[0] = uint.Parse(dataRow["ID"].ToString());
                args[1] = dataRow["Name"].ToString();
            }
            try
            {
                var classEntity = constructor.Invoke(args);
                SimObj result = (SimObj)classEntity;
                // Every column is then applied, ID and Name included, so members set by the
                // constructor can be overwritten by the row values.
                foreach (DataColumn dc in lstDc)
                {
                    try
                    {
                        SetParameterValueInSimulationClass(t, result, ref typeMemberInfos, dc.ColumnName, dataRow[dc]);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorLogger.SaveLog(ex);
                    }
                }

                if (result != null)
                    simObjs.Add(result);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        #endregion

        #region SQLiteDB SimNode Generate
        /// <summary>
        /// Points the SQLite store at path and connects, returning null if the connection fails. It
        /// then runs the types' static loaders, wires links from the LINK table and returns the
        /// floor map. Exceptions from these steps are not caught here.
        /// </summary>
        public Dictionary<int, KeyValuePair<int, int>> GenerateModelBySQLiteDB(string path)
        {
            SQLiteDB.Instance.SetDBPath(path);

            if (!SQLiteDB.Instance.ConnectDB())
            {
                return null;
            }

            // Nodes are loaded before ConLink because ConLink finds both ends of each link by ID.
            LoadNodesByLevel();

            Instance.ConLink(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.LINK));
            return Instance.GenFloor(SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.FLOOR));
        }

        /// <summary>
        /// 노드 타입마다 LoadNode / LoadNode_xml 을 LoadLevel 순으로 (편집기 배치는 XmlDB.Instance 에서 읽는다)
        /// </summary>
        public void LoadNodesByLevel()
        {
            // Each type's level comes from its static LoadLevel field, or 0 when the field is
            // absent. Unlike the merge loaders, this method does not check ActiveLoad and calls
            // each listed type's loader on its own.
            Dictionary<int, List<Type>> typeDic = new Dictionary<int, List<Type>>();
            foreach (Type row in TypeDefine.SimObjTypes)
            {
                FieldInfo finfo = row.GetField("LoadLevel");
                int val = 0;
                if(finfo != null)
                {
                    val = (int)finfo.GetValue(null);
                }
                if (!typeDic.ContainsKey(val))
                {
                    typeDic.Add(val, new List<Type>());
                }
                typeDic[val].Add(row);
            }

            var listLevel = typeDic.Keys.ToList();
            listLevel.Sort();
            for(int i = 0; i < listLevel.Count; i++)
            {
                int level = listLevel[i];
                foreach (var t in typeDic[level])
                {
                    // Types without a LoadNode or LoadNode_xml method are skipped. Within a level,
                    // types run in TypeDefine.SimObjTypes order.
                    var minfo = t.GetMethods().ToList().Find(x => x.Name == "LoadNode" || x.Name == "LoadNode_xml");
                    if (minfo != null)
                    {
                        minfo.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Despite its name, this writes value into the property or field called parameterName,
        /// converted by ParseTypeObject to that member's type. An unknown name does nothing. Unlike
        /// SetParameterValueInSimulationClass, it looks the member up on every call and converts
        /// every property.
        /// </summary>
        public void GetParameterValueInClass(Type classType, SimObj classEntity, string parameterName, object value)
        {
            try
            {
                MemberInfo info = GetPropertyField(classType, parameterName, classEntity);
                if (info == null)
                    return;

                if (info is PropertyInfo)
                {
                    // Parameter.
                    PropertyInfo propertyInfo = (PropertyInfo)info;
                    object propertyValue = ParseTypeObject(propertyInfo.PropertyType, value);
                    propertyInfo.SetValue(classEntity, propertyValue);
                }
                else
                {
                    FieldInfo fieldInfo = (FieldInfo)info;
                    object fieldValue = ParseTypeObject(fieldInfo.FieldType, value);
                    // Literal (const) fields cannot be written by reflection, so they are skipped.
                    if ((fieldInfo.Attributes & FieldAttributes.Literal) != FieldAttributes.Literal)
                    {
                        fieldInfo.SetValue(classEntity, fieldValue);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Column-to-member writer used while loading. It keeps a per-type cache of member lookups,
        /// and properties whose name contains ScriptCode or String receive the raw value
        /// unconverted. For example, column Speed with value "1.5" on a double property becomes 1.5
        /// through Convert.ChangeType.
        /// </summary>
        public void SetParameterValueInSimulationClass(Type classType, SimObj classEntity ,ref Dictionary<Type, Dictionary<string, MemberInfo>> typeMemberInfos, string parameterName, object value)
        {
            try
            {
                // Creating the per-type entry first means the ContainsKey(classType) test below
                // always holds, and the Add in the else branch has a dictionary to write to.
                if (!typeMemberInfos.ContainsKey(classType))
                {
                    typeMemberInfos.Add(classType, new Dictionary<string, MemberInfo>());
                }

                MemberInfo info = null;

                if (typeMemberInfos.ContainsKey(classType) && typeMemberInfos[classType].ContainsKey(parameterName))
                {
                    info = typeMemberInfos[classType][parameterName];
                }
                else
                {
                    info = GetPropertyField(classType, parameterName, classEntity);
                    // A null result is cached as well, so a column with no matching member skips
                    // reflection for every later row of that type.
                    typeMemberInfos[classType].Add(parameterName, info);
                }

                if (info == null)
                    return;

                if (info is PropertyInfo)
                {
                    // Parameter.
                    PropertyInfo propertyInfo = (PropertyInfo)info;
                    object propertyValue = null;
                    // Matching is substring-based and case-sensitive, so a property such as
                    // DisplayString is also passed through without conversion.
                    if (!propertyInfo.Name.Contains("ScriptCode") && !propertyInfo.Name.Contains("String"))
                    {
                        propertyValue = ParseTypeObject(propertyInfo.PropertyType, value);
                    }
                    else
                    {
                        propertyValue = value;
                    }
                    propertyInfo.SetValue(classEntity, propertyValue);
                }
                else
                {
                    FieldInfo fieldInfo = (FieldInfo)info;
                    object fieldValue = ParseTypeObject(fieldInfo.FieldType, value);
                    if ((fieldInfo.Attributes & FieldAttributes.Literal) != FieldAttributes.Literal)
                    {
                        fieldInfo.SetValue(classEntity, fieldValue);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        #region Add SimObj
        /// <summary>
        /// Registers a loaded object by kind. Coupled models and other nodes go to AddNode and,
        /// when ParentNodeID is not 0, get their parent from SimNodes. The indexer throws if the
        /// parent is not registered yet, and the as-cast yields null for a parent that is not a
        /// CoupledModel. Parts go to AddPart, which assigns a fresh ID.
        /// </summary>
        private void AddSimObj(SimObj simObj)
        {
            if (simObj is CoupledModel)
            {
                CoupledModel cModel = (CoupledModel)simObj;
                AddNode(cModel);
                // A ParentNodeID of 0 means no parent, so the lookup is skipped.
                if (((SimNode)simObj).ParentNodeID != 0)
                {
                    ((SimNode)simObj).ParentNode = Instance.SimNodes[((SimNode)simObj).ParentNodeID] as CoupledModel;
                    if (simObj is TXNode)
                    {
                        ((TXNode)simObj).UpdateFloor();
                    }
                }
            }
            else if (simObj is SimNode)
            {
                // Only this branch calls InitializeAfterLoad; coupled models registered in the
                // first branch do not get that call here.
                AddNode((SimNode)simObj);
                if (((SimNode)simObj).ParentNodeID != 0)
                {
                    ((SimNode)simObj).ParentNode = Instance.SimNodes[((SimNode)simObj).ParentNodeID] as CoupledModel;
                    if (simObj is TXNode)
                    {
                        ((TXNode)simObj).UpdateFloor();
                    }
                }
                ((SimNode)simObj).InitializeAfterLoad();
            }
            else if (simObj is Part)
            {
                // AddPart replaces the part's loaded ID with the next free part ID.
                AddPart((Part)simObj, simObj.Name, simObj.PosVec3);
            }
        }
        #endregion
        #region Tranlation Sub-Functions

        /// <summary>
        /// Prefers a public parameterless constructor. Otherwise it picks, among constructors with
        /// at least two parameters whose first is uint and second is string, the one with the
        /// fewest parameters. For example, with (uint, string, int) and (uint, string), the second
        /// is chosen. It returns null when neither kind exists.
        /// </summary>
        private ConstructorInfo GetConstructInfoByClassName(Type t)
        {
            ConstructorInfo[] constructors = t.GetConstructors();
            try
            {
                foreach (var constructor in constructors)
                {
                    if (constructor.GetParameters().Length == 0)
                    {
                        return constructor;
                    }
                }
                // FirstOrDefault yields null when no constructor matches, and the caller then
                // skips the row.
                return constructors.Where(x => x.GetParameters().Length >= 2 && x.GetParameters()[0].ParameterType == typeof(uint) && x.GetParameters()[1].ParameterType == typeof(string))
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return null;
        }

        /// <summary>
        /// Converts a stored value to type. List&lt;T&gt; values are ';'-separated and each element
        /// is parsed recursively, with empty entries dropped, so "1;2;;3" becomes List&lt;int&gt;
        /// [1, 2, 3] and an empty string becomes an empty list. PVector3, enums and other types are
        /// handled by the branches below. On failure it logs and returns null.
        /// </summary>
        public object ParseTypeObject(Type type, object value)
        {
            try
            {
                // The split is used only by the List branch; the other branches work on
                // value.ToString() directly.
                string[] strArr = value.ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    //list
                    Type elementType = type.GetGenericArguments()[0];
                    System.Collections.IList objs = (System.Collections.IList)Activator.CreateInstance(type);
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        objs.Add(ParseTypeObject(elementType, strArr[i]));
                    }
                    return objs;
                }
                else if (type.Equals(typeof(PVector3)))
                    return ParsePVector3(value.ToString());
                else if (type.IsEnum || type == typeof(Enum)) // Enum 형 (Station.StationType) 은 STATION_TYPE
                    return Enum.Parse(type.IsEnum ? type : typeof(STATION_TYPE), value.ToString());
                // Convert.ChangeType parses strings with the current culture and throws for types
                // that do not implement IConvertible.
                return Convert.ChangeType(value, type);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return null;
        }
        /// <summary>
        /// Finds a member by exact, case-sensitive name, searching properties before fields, so a
        /// property wins over a field with the same name. It returns null when neither matches or
        /// when the lookup throws.
        /// </summary>
        private MemberInfo GetPropertyField(Type t, string ColumnName, SimObj obj)
        {
            try
            {
                List<PropertyInfo> lstPropertyInfo = new List<PropertyInfo>();
                SimObj.GetPropertyInfos(t, ref lstPropertyInfo, obj);
                foreach (PropertyInfo info in lstPropertyInfo)
                {
                    if (info.Name.Equals(ColumnName))
                    {
                        return info;
                    }
                }

                // Fields are searched only after no property matched.
                List<FieldInfo> fieldInfos = new List<FieldInfo>();
                SimObj.GetFiledInfos(t, ref fieldInfos, obj);
                foreach (FieldInfo info in fieldInfos)
                {
                    if (info.Name.Equals(ColumnName))
                    {
                        return info;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return null;
        }
        /// <summary>
        /// Accepts either "x,y,z" with exactly three comma parts or a labelled form such as "{X:1.5
        /// Y:2 Z:0}". The labelled form is stripped to "1.5 2 0" and split on single spaces.
        /// Numbers are parsed with the current culture, and any parse failure returns
        /// PVector3.Zero.
        /// </summary>
        private PVector3 ParsePVector3(string str)
        {
            try
            {
                string[] strArr = str.Split(',');
                PVector3 result = PVector3.Zero;
                // A labelled value written with decimal commas, as in the existing example below,
                // has more than three comma parts, so it falls through to the labelled branch.
                if (strArr.Length == 3)
                {
                    double x = Double.Parse(strArr[0]);
                    double y = Double.Parse(strArr[1]);
                    double z = Double.Parse(strArr[2]);
                    result = new PVector3(x, y, z);
                }
                else
                {
                    // Removing the braces and labels leaves just the three numbers separated by
                    // spaces.
                    str = str.Replace("{", "");
                    str = str.Replace("}", "");
                    str = str.Replace("X:", "");
                    str = str.Replace("Y:", "");
                    str = str.Replace("Z:", "");
                    strArr = str.Split(' ');

                    // X:0,0 Y:0,0 Z:0,0
                    double x = Double.Parse(strArr[0]);
                    double y = Double.Parse(strArr[1]);
                    double z = Double.Parse(strArr[2]);
                    result = new PVector3(x, y, z);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return PVector3.Zero;
        }

        #endregion
        #endregion

        #region Load Data

        /// <summary>
        /// Reads the SPEC_INFO table and sets the engine's start and end times. It returns false
        /// when the table is absent or unreadable, or when a date fails to parse. A table with zero
        /// rows returns true and changes nothing.
        /// </summary>
        public bool LoadSpecSQLiteDB()
        {
            try
            {
                TABLE_TYPE type = TABLE_TYPE.SPEC_INFO;

                string tableName = type.ToString();

                if (!SQLiteDB.Instance.IsExistDataTable(tableName))
                {
                    return false;
                }

                DataTable dt = SQLiteDB.Instance.SelectDataTable(tableName);
                if (dt == null)
                {
                    return false;
                }

                // Every row is applied in turn, so when there are several rows the last one sets
                // the times.
                foreach (DataRow row in dt.Rows)
                {
                    DateTime dateTimeModel = Convert.ToDateTime(row[SPEC_DATA_COL.START_DATETIME.ToString()].ToString());
                    DateTime dateTimeLot = Convert.ToDateTime(row[SPEC_DATA_COL.END_DATETIME.ToString()].ToString());
                    SimEngine.Instance.StartDateTime = dateTimeModel;
                    SimEngine.Instance.EndDateTime = dateTimeLot;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return false;
        }

        /// <summary>
        /// Builds Link nodes from the Link table, drops self-links, orders the rest by ID and
        /// registers them. Nodes are not wired here; ConnectLinks does that from FromID, ToID and
        /// TwoWay.
        /// </summary>
        public bool LoadLinkSQLiteDB(ref List<SimNode> simNodes)
        {
            try
            {
                string tableName = "Link";

                if (!SQLiteDB.Instance.IsExistDataTable(tableName))
                {
                    return false;
                }

                DataTable dt = SQLiteDB.Instance.SelectDataTable(tableName);
                if (dt == null)
                {
                    return false;
                }
                List<Link> lstLink = new List<Link>();
                foreach (DataRow row in dt.Rows)
                {
                    // FromID, ToID and ID must be unsigned integer text, otherwise uint.Parse
                    // throws and the method returns false before any link is registered.
                    uint fromID = uint.Parse(row["FromID"].ToString());
                    uint toID = uint.Parse(row["ToID"].ToString());
                    uint linkID = uint.Parse(row["ID"].ToString());
                    string linkName = row["Name"].ToString();
                    // Convert.ToBoolean(string) accepts only "True" or "False" in any letter case,
                    // so a value such as 1 throws FormatException.
                    bool twoWay = Convert.ToBoolean(row["_twoWay"].ToString());
                    Link link = new Link(linkID, linkName);
                    link.FromID = fromID;
                    link.ToID = toID;
                    link.TwoWay = twoWay;
                    // A link whose FromID equals its ToID is not kept.
                    if (fromID != toID)
                    {
                        lstLink.Add(link);
                    }
                }
                // Registration goes in ascending link ID order whatever the table order.
                lstLink = lstLink.OrderBy(x => x.ID).ToList();
                foreach (var l in lstLink)
                {
                    // These lookups check that both ends exist: the indexer throws for an
                    // unregistered ID, which stops the loop. Links registered before that point
                    // stay, and the method returns false.
                    SimNode NodeInstanceFrom = SimNodes[l.FromID];
                    SimNode NodeInstanceTo = SimNodes[l.ToID];
                    AddNode(l);
                    simNodes.Add(l);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return false;
        }
        /// <summary>
        /// XML counterpart. It reads only ID, Name, FromID and ToID, keeps the table order, does
        /// not filter self-links, and registers each link as soon as both endpoint lookups succeed.
        /// </summary>
        public bool LoadLinkXmlDB(ref List<SimNode> simNodes)
        {
            try
            {
                string tableName = "Link";
                DataTable dt = XmlDB.LoadInstance().SelectTable(XML_ELEMENT.PARAM, tableName);
                if (dt == null)
                {
                    return false;
                }
                // A throw partway through leaves the earlier links registered, and the method
                // returns false.
                foreach (DataRow row in dt.Rows)
                {
                    uint fromID = uint.Parse(row["FromID"].ToString());
                    uint toID = uint.Parse(row["ToID"].ToString());
                    uint linkID = uint.Parse(row["ID"].ToString());
                    string linkName = row["Name"].ToString();
                    Link link = new Link(linkID, linkName);
                    link.FromID = fromID;
                    link.ToID = toID;
                    // As in the SQLite path, the indexer throws if either end is not a registered
                    // node.
                    SimNode NodeInstanceFrom = SimNodes[fromID];
                    SimNode NodeInstanceTo = SimNodes[toID];
                    AddNode(link);
                    simNodes.Add(link);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return false;
        }
        /// <summary>
        /// Wires every registered Link: the from node connects to the to node, and a two-way link
        /// also connects back. For a one-way link, UnconnectNode is called on the reverse
        /// direction. On an exception it prints the message and returns false, and links already
        /// processed stay wired.
        /// </summary>
        public bool ConnectLinks()
        {
            try
            {
                foreach (var obj in this.SimNodes.Values)
                {
                    if (obj is Link)
                    {
                        Link l = obj as Link;

                        SimNode from = this.SimNodes[l.FromID];
                        SimNode to = this.SimNodes[l.ToID];

                        // Both ends are found with the SimNodes indexer, so nodes and links must
                        // be loaded before this runs.
                        from.ConnectNode(to);
                        if (l.TwoWay)
                        {
                            to.ConnectNode(from);
                        }
                        else
                        {
                            // Calls UnconnectNode on the reverse direction for a one-way link.
                            to.UnconnectNode(from);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
        #endregion

        #region property
        public SimResultDBManager SimResultDBManager { get => _simResultDBManager; set => _simResultDBManager = value; }

        public string ModelDBPath { get; set; }
        public string SnapShotModelDBPath { get; set; }
        public string SnapShotJsonPath { get; set; }
        public MeasureAccelerationTimeNode MeasureAccelerationTimeNode { get => _accelerationTimeNode; set => _accelerationTimeNode = value; }
        public ResultSaveNode ResultSaveNode { get => _resultSaveNode; set => _resultSaveNode = value; }

        public AnimationNode AnimationNode { get => _animationNode; set => _animationNode = value; }
        public UpdateActivateStopOHTNode UpdateActivateStopOHTNode { get => _updateActivateStopOHTNode; set => _updateActivateStopOHTNode = value; }
        public EnginePauseNode EnginePauseNode { get => _enginePauseNode; set => _enginePauseNode = value; }
        public EngineStopNode EngineStopNode { get => _engineStopNode; set => _engineStopNode = value; }
        public EngineWarmUpNode EngineWarmUpNode { get => _engineWarmUpNode; set => _engineWarmUpNode = value; }
        /// <summary>
        /// Setting the rate rescales the animation interval from its initial value: with
        /// InitializeUpdateTime 0.1 and a rate of 2, UpdateTimeSec becomes 0.2. If AnimationNode is
        /// null, the rate is only stored; AddAnimationNode does not apply it afterwards.
        /// </summary>
        public double AnimationSpeedRate 
        { 
            get => _animationSpeedRate; 
            set 
            { 
                _animationSpeedRate = value; 
                if(this.AnimationNode != null)
                {
                    // Scaling always starts from InitializeUpdateTime, so repeated sets do not
                    // compound.
                    this.AnimationNode.UpdateTimeSec = this.AnimationNode.InitializeUpdateTime * value;
                }
            } 
        }
        public SetAccelerationTimeNode SetAccelerationTimeNode
        {
            get => setAccelerationTimeNode;
            set => setAccelerationTimeNode = value;
        }

        public bool StateBasedVehicleTogSwitch { get => _stateBasedVehicleTogSwitch; set => _stateBasedVehicleTogSwitch = value; }
        public bool StateBasedEquipmentTogSwitch { get => _stateBasedEquipmentTogSwitch; set => _stateBasedEquipmentTogSwitch = value; }
        public bool StateBasedTransportLineTogSwitch { get => _stateBasedTransportLineTogSwitch; set => _stateBasedTransportLineTogSwitch = value; }
        /// <summary>
        /// Lazily creates a manager on first access; the constructor itself also assigns _modelMng.
        /// The setter ignores null, so Instance cannot be cleared through it.
        /// </summary>
        public static ModelManager Instance
        {
            get
            {
                if (_modelMng == null)
                {
                    _modelMng = new ModelManager();
                }
                return _modelMng;
            }
            set
            {
                // Assigning a manager here makes it the one every Instance call returns, including
                // the calls inside this class's own methods.
                if (value != null)
                {
                    _modelMng = value;
                }
            }
        }
        public uint CurAblePartID
        {
            get { return _curAblePartID; }
            set { _curAblePartID = value; }
        }

        private uint _networkPointID = 1;
        private uint _networkLineID = 1;

        /// <summary>
        /// Each read hands out a new node ID, so reading it has a side effect. The counter is
        /// incremented before checking, then moved past IDs already in SimNodes. For example, with
        /// _curAbleID 2 and nodes 3 and 4 present, it returns 5 and leaves the counter at 5.
        /// </summary>
        public uint GetNodeAbleID
        {
            get
            {
                // Because the increment comes first, the value stored in _curAbleID itself is
                // never returned.
                _curAbleID++;
                while (SimNodes.ContainsKey(_curAbleID))
                {
                    _curAbleID++;
                }
                return _curAbleID;
            }
        }

        public uint NetworkPointID { get => _networkPointID; set => _networkPointID = value; }
        public uint NetworkLineID { get => _networkLineID; set => _networkLineID = value; }

        /// <summary>
        /// These return the live collections, so callers that change them change the manager's
        /// state directly.
        /// </summary>
        public Dictionary<uint, SimNode> SimNodes { get => _simNodes; }
        public Dictionary<uint, NetworkPoint> NetworkPoints { get => _networkPoints; }
        public Dictionary<uint, NetworkLine> NetworkLines { get => _networkLines; }
        public Dictionary<string, SimNode> SimNodesByName { get => _simNodesByName; }
        public SortedDictionary<uint, Part> Parts { get => _parts; }
        public Dictionary<uint, CoupledModel> DicCoupledModel { get => _dicCoupledModel; }
        public Dictionary<string, ZCU> ZCUs { get => _zcus; }
        public Dictionary<string, Bay> Bays { get => _bays; }

        public bool OnExtractSensor { get; set; }
        public bool OnConnectMES { get; set; }
        public DBType MES_DB_Type { get; set; }
        public double AccelerationRate { get => _accelerationRate; set => _accelerationRate = value; }
        #endregion


        #region Attribute
        /// <summary>
        /// Primary node store keyed by ID; the name index, coupled-model map and Factory equipment
        /// map are kept alongside it by AddNode and RemoveNode.
        /// </summary>
        private Dictionary<uint, SimNode> _simNodes;
        /// <summary>
        /// The name index is excluded from JSON, so it is not restored from serialized data while
        /// _simNodes is.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, SimNode> _simNodesByName;
        private SortedDictionary<uint, Part> _parts;
        private Dictionary<uint, CoupledModel> _dicCoupledModel;
        private Dictionary<uint, NetworkPoint> _networkPoints;
        private Dictionary<uint, NetworkLine> _networkLines;
        private Dictionary<string, ZCU> _zcus;
        private Dictionary<string, Bay> _bays;
        /// <summary>
        /// The last node ID handed out by GetNodeAbleID. Because that getter increments first, a
        /// value of 0 makes the first automatic ID at least 1.
        /// </summary>
        private uint _curAbleID;
        private uint _curAblePartID;
        private double _accelerationRate;

        #endregion

        /// <summary>
        /// Constructing a manager makes it the shared Instance immediately, replacing any earlier
        /// one, and then resets its state.
        /// </summary>
        public ModelManager()
        {
            _modelMng = this;
            init();
        }
        /// <summary>
        /// Resets the counters and replaces every collection with a new empty one. Code still
        /// holding references to the old dictionaries keeps their old contents. Part IDs restart at
        /// 1 here, whereas ClearAllData sets the part counter to 0.
        /// </summary>
        public void init()
        {
            _curAbleID = 0;
            _curAblePartID = 1;
            _networkPointID = 1;
            _networkLineID = 1;
            _simNodes = new Dictionary<uint, SimNode>();
            _simNodesByName = new Dictionary<string, SimNode>();
            _networkPoints = new Dictionary<uint, NetworkPoint>();
            _networkLines = new Dictionary<uint, NetworkLine>();
            _parts = new SortedDictionary<uint, Part>();
            _dicCoupledModel = new Dictionary<uint, CoupledModel>();
            _bays = new Dictionary<string, Bay>();
            _zcus = new Dictionary<string, ZCU>();

            // Also resets the factory manager when one exists.
            if (FactoryManager.Instance != null)
            {
                FactoryManager.Instance.Init();
            }
        }

        /// <summary>
        /// Registers MES and MCS through AddSimObj, so they keep their own IDs. The counter is then
        /// set to 2, so the next automatic node ID is at least 3. The FactoryManager is constructed
        /// with both afterwards.
        /// </summary>
        public void InitializeMESnMCS(MES mes, MCS mcs)
        {
            AddSimObj(mes);
            AddSimObj(mcs);
            // Setting the counter after registration means GetNodeAbleID skips past IDs 1 and 2.
            _curAbleID = 2;

            new FactoryManager(mes, mcs);
        }

        /// <summary>
        /// Maps each floor number to (floor height, slab height). For example, a row with FLOOR 2,
        /// HEIGHT 6000 and SLAB_HEIGHT 500 gives result[2] = (6000, 500). A null table returns
        /// null, and a repeated floor number makes Add throw, which this method does not catch.
        /// </summary>
        public Dictionary<int, KeyValuePair<int, int>> GenFloor(DataTable dt)
        {
            Dictionary<int, KeyValuePair<int, int>> result = new Dictionary<int, KeyValuePair<int, int>>();
            if (dt == null)
            {
                return null;
            }

            foreach (DataRow row in dt.Rows)
            {
                int floor = Convert.ToInt32(row[FLOOR_COL.FLOOR.ToString()].ToString());
                int floorHeight = Convert.ToInt32(row[FLOOR_COL.HEIGHT.ToString()].ToString());
                int slabHeight = Convert.ToInt32(row[FLOOR_COL.SLAB_HEIGHT.ToString()].ToString());

                // Values must be integer text, otherwise Convert.ToInt32 throws out of this
                // method.
                result.Add(floor, new KeyValuePair<int, int>(floorHeight, slabHeight));
            }
            return result;
        }
        /// <summary>
        /// Wires TX-to-TX links from a link table whose ends are in _fromID and _toID. Rows with an
        /// end that is missing, unparsable or not a TXNode are skipped. Nine-column rows set the
        /// out and in link lists directly, and other rows use ConnectNode.
        /// </summary>
        public void ConLink(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }

            // Connect Link

            foreach (DataRow row in dt.Rows)
            {
                string fromId = row["_fromID"].ToString();
                string toId = row["_toID"].ToString();
                SimNode fromNode = GetSimNodebyID(fromId);
                SimNode toNode = GetSimNodebyID(toId);

                if (fromNode is TXNode && toNode is TXNode)
                {
                    TXNode from = (TXNode)fromNode;
                    TXNode to = (TXNode)toNode;
                    // In this branch the six NODE coordinate columns must hold integer text,
                    // because Convert.ToInt32 throws otherwise and nothing here catches it.
                    if (row.ItemArray.Length == 9)
                    {
                        PVector3 Node1Pos = new PVector3((double)Convert.ToInt32(row["NODE1_X"].ToString()),
                            (double)Convert.ToInt32(row["NODE1_Y"].ToString()), (double)Convert.ToInt32(row["NODE1_Z"].ToString()));

                        PVector3 Node2Pos = new PVector3((double)Convert.ToInt32(row["NODE2_X"].ToString()),
                            (double)Convert.ToInt32(row["NODE2_Y"].ToString()), (double)Convert.ToInt32(row["NODE2_Z"].ToString()));

                        from.AddOutLinkNode(to);
                        to.AddInLinkNode(from);
                    }
                    else
                    {
                        from.ConnectNode(to);
                    }
                }
            }
        }
        /// <summary>
        /// Updates animation positions for every node that IsNodeWithAnimation accepts, spread
        /// across threads by Parallel.For. UpdateAnimationPos therefore runs concurrently on
        /// different nodes. Exceptions from any iteration arrive as one AggregateException, which
        /// is logged.
        /// </summary>
        public void UpdateAnimationPose()
        {
            try
            {
                    List<SimNode> nodes = _simNodes.Values.Where(x => IsNodeWithAnimation(x)).ToList();
                    // The list is built before the parallel loop starts, so the loop does not
                    // enumerate the dictionary itself.
                    Parallel.For(0, nodes.Count, (i) =>
                    {
                        nodes[i].UpdateAnimationPos();
                    });
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// Links, transport points and stations are excluded from animation updates; every other
        /// object passed in is included.
        /// </summary>
        public bool IsNodeWithAnimation(SimObj x)
        {
            if (x is Link)
                return false;
            else if (x is TransportPoint)
                return false;
            else if (x is Station)
                return false;

            return true;
        }

        #region AnimationNode
        /// <summary>
        /// Creates the animation node, registers it under the fixed name AniNode with the next
        /// automatic ID, and keeps it in AnimationNode. Because the name is fixed, a second call
        /// makes the name index throw ArgumentException after the node has already been added to
        /// _simNodes.
        /// </summary>
        public void AddAnimationNode(double upadateTime, bool isUse)
        {
            var an = new AnimationNode(upadateTime, isUse);
            AddNode(an, "AniNode", new PVector3(0, 0, 0));
            this.AnimationNode = an;
        }

        public void AddUpdateActivateStopOHTNode(double upadateTime, bool isUse)
        {
            var an = new UpdateActivateStopOHTNode(upadateTime, isUse);
            AddNode(an, "UpdateActivateStopOHTNode", new PVector3(0, 0, 0));
            this.UpdateActivateStopOHTNode = an;
        }
        #endregion
        #region SetAccelerationTimeNode
        public void AddSetAccelerationTimeNode(double upadateTime, bool isUse)
        {
            var an = new SetAccelerationTimeNode(upadateTime, isUse);
            AddNode(an, "SetAccelerationNode", new PVector3(0, 0, 0));
            this.SetAccelerationTimeNode = an;
        }
        #endregion

        #region AccelerationTimeNode
        public void AddAccelerationTimeNode(double upadateTime, bool isUse)
        {
            var an = new MeasureAccelerationTimeNode(upadateTime, isUse);
            AddNode(an, "AccelerationTimeNode", new PVector3(0, 0, 0));
            _accelerationTimeNode = an;
        }
        #endregion

        #region ResultSaveNode
        public void AddResultSaveNode(double updateTime, bool isUse)
        {
            var an = new ResultSaveNode(updateTime, isUse);
            AddNode(an, "ResultSaveNode", new PVector3(0, 0, 0));
            _resultSaveNode = an;
        }
        #endregion

        #region EnginePauseNode
        /// <summary>
        /// This and the next two factories return the node without storing it in the control-node
        /// fields, so a caller that needs EnginePauseNode, EngineStopNode or EngineWarmUpNode set
        /// must assign the property.
        /// </summary>
        public EnginePauseNode AddEnginePauseNode(bool isUse)
        {
            EnginePauseNode node = new EnginePauseNode(isUse);
            AddNode(node, "EnginePauseNode", new PVector3(0, 0, 0));
            return node;
        }
        #endregion

        #region EngineStopNode
        public EngineStopNode AddEngineStopNode(bool isUse)
        {
            EngineStopNode node = new EngineStopNode(isUse);
            AddNode(node, "EngineStopNode", new PVector3(0, 0, 0));
            return node;
        }
        #endregion
        #region EngineWarmUpNode
        public EngineWarmUpNode AddEngineWarmUpNode(bool isUse)
        {
            EngineWarmUpNode node = new EngineWarmUpNode(isUse);
            AddNode(node, "EngineWarmUpNode", new PVector3(0, 0, 0));
            return node;
        }
        #endregion

        /// <summary>
        /// Registers a node under a fresh automatic ID and the given name, then sets its Name and
        /// position. Unlike AddNode(SimNode), it does not touch the coupled-model map, the factory
        /// equipment map or the floor update.
        /// </summary>
        public void AddNode(SimNode simNode, string name, PVector3 pos)
        {
            simNode.ID = GetNodeAbleID;
            _simNodes.Add(simNode.ID, simNode);
            _simNodesByName.Add(name, simNode);
            simNode.Name = name;
            simNode.PosVec3 = pos;
        }

        /// <summary>
        /// Registers a node under its own ID and Name. It then records coupled models, adds
        /// Equipment to FactoryManager.Instance.Eqps (which must exist) and calls UpdateFloor on TX
        /// nodes. A node whose ID is already present is not stored again by ID.
        /// </summary>
        public void AddNode(SimNode simNode)
        {
            if (SimNodesByName == null)
            {
                _simNodesByName = new Dictionary<string, SimNode>();
            }

            // When this block runs, it also indexes the name, so the block below then finds the
            // name present and does nothing.
            if (simNode != null && !_simNodes.ContainsKey(simNode.ID))
            {
                _simNodes.Add(simNode.ID, simNode);
                _simNodesByName.Add(simNode.Name, simNode);
                if (simNode is TXNode){
                    ((TXNode)simNode).UpdateFloor();
                }
                if (simNode is CoupledModel)
                {
                    if (!_dicCoupledModel.ContainsKey(simNode.ID))
                        _dicCoupledModel.Add(simNode.ID, simNode as CoupledModel);
                }
                if(simNode is Equipment)
                {
                    if (!FactoryManager.Instance.Eqps.ContainsKey(simNode.ID))
                        FactoryManager.Instance.Eqps.Add(simNode.ID, (Equipment)simNode);
                }
            }
            // Reached with effect only when the ID was already registered but the name was not. It
            // indexes that name and repeats the side registrations.
            if (!_simNodesByName.ContainsKey(simNode.Name))
            {
                _simNodesByName.Add(simNode.Name, simNode);
                if (simNode is TXNode){
                    ((TXNode)simNode).UpdateFloor();
                }
                if (simNode is CoupledModel)
                {
                    if (!_dicCoupledModel.ContainsKey(simNode.ID))
                        _dicCoupledModel.Add(simNode.ID, simNode as CoupledModel);
                }
                if (simNode is Equipment)
                {
                    if (!FactoryManager.Instance.Eqps.ContainsKey(simNode.ID))
                        FactoryManager.Instance.Eqps.Add(simNode.ID, (Equipment)simNode);
                }
            }
        }

        /// <summary>
        /// Removes a node by ID and returns false if it is absent. A TX node is first detached from
        /// every in and out neighbour on both sides, and a link first unconnects its from node from
        /// its to node when both still exist. The node is then cleared and dropped from the ID,
        /// name and coupled-model maps.
        /// </summary>
        public bool RemoveNode(uint id)
        {
            if (_simNodes.ContainsKey(id))
            {
                // LinkNode, OutLinkNode 초기화 부분
                if(_simNodes[id] is TXNode)
                {
                    TXNode txNode = _simNodes[id] as TXNode;
                    // Iterates over snapshot arrays because the loop bodies remove items from
                    // these same lists.
                    foreach (TXNode inLinkNode in txNode.InLinkNodes.ToArray())
                    {
                        txNode.InLinkNodes.Remove(inLinkNode);
                        inLinkNode.OutLinkNodes.Remove(txNode);
                    }
                    foreach (TXNode outLinkNode in txNode.OutLinkNodes.ToArray())
                    {
                        txNode.OutLinkNodes.Remove(outLinkNode);
                        outLinkNode.InLinkNodes.Remove(txNode);
                    }
                }
                else if (_simNodes[id] is Link)
                {
                    // Only links whose two ends are both still registered are unconnected;
                    // TransportPoint is checked before TXNode.
                    Link link = _simNodes[id] as Link;
                    if (_simNodes.ContainsKey(link.FromID) && _simNodes.ContainsKey(link.ToID))
                    {
                        if (_simNodes[link.FromID] is TransportPoint)
                        {
                            (_simNodes[link.FromID] as TransportPoint).UnconnectNode(_simNodes[link.ToID]);
                        }
                        else if(_simNodes[link.FromID] is TXNode)
                        {
                            (_simNodes[link.FromID] as TXNode).UnconnectNode(_simNodes[link.ToID]);
                        }
                    }
                }

                // The name is read through _simNodes[id], so the name removal must come before the
                // ID removal.
                _simNodes[id].Clear();
                _simNodesByName.Remove(_simNodes[id].Name);
                _simNodes.Remove(id);
                _dicCoupledModel.Remove(id);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes a node by reference, found by a linear scan over all values. Unlike the ID
        /// overload, it does not detach TX neighbours or unconnect link ends before clearing.
        /// </summary>
        public bool RemoveNode(SimNode simNode)
        {
            if (_simNodes.Values.ToList().Contains(simNode))
            {
                simNode.Clear();
                _simNodes.Remove(simNode.ID);
                _simNodesByName.Remove(simNode.Name);
                _dicCoupledModel.Remove(simNode.ID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown name.
        /// </summary>
        public SimNode GetNode(string name)
        {
            if (_simNodesByName.ContainsKey(name))
            {
                return _simNodesByName[name];
            }
            return null;
        }


        /// <summary>
        /// Membership is a reference check over every part, followed by removal by the part's
        /// current ID. The part counter is not changed.
        /// </summary>
        public bool RemovePart(Part part)
        {
            if (_parts.Values.ToList().Contains(part))
            {
                _parts.Remove(part.ID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the part under the current part counter and overwrites its ID, name and position.
        /// The counter is then advanced past IDs already in use. For example, with keys {1, 2, 4}
        /// and the counter at 3, the part gets 3 and the counter moves to 5. If the counter already
        /// names a stored part, Add throws ArgumentException.
        /// </summary>
        public void AddPart(Part part, string name, PVector3 pos)
        {
            _parts.Add(_curAblePartID, part);
            part.ID = _curAblePartID;
            part.Name = name;
            part.PosVec3 = pos;

            // The key snapshot is taken after the insert, so the skip loop sees the new part's ID
            // as well.
            List<uint> ids = _parts.Keys.ToList();
            _curAblePartID++;
            while (true)
            {
                if (ids.Contains(_curAblePartID))
                {
                    _curAblePartID++;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same ID assignment as AddPart, but it then fires GeneratePart and records a factory
        /// input entry carrying the simulation time, the entry node and the part's product.
        /// Exceptions are logged. When one occurs, the counter has already moved up by one, but the
        /// skip loop below has not run.
        /// </summary>
        public void AddPartWith3D(TXNode factoryInNode, Part part, string name, PVector3 pos)
        {
            try
            {
                _parts.Add(_curAblePartID, part);
                part.ID = _curAblePartID;
                part.Name = name;
                part.PosVec3 = pos;

                List<uint> ids = _parts.Keys.ToList();
                _curAblePartID++;
                // Part 이벤트 실행
                Instance.GeneratePart(part);

                // The entry node ID is converted to text and back to UInt32 before it goes into
                // the log record.
                FactoryInout factoryInout = new FactoryInout(SimEngine.Instance.SimDateTime, Convert.ToUInt32(factoryInNode.ID.ToString()), factoryInNode.Name, part.ID.ToString(), part.Name, "Input", part.ProductID, part.ProductName);
                Instance.SimResultDBManager.UploadFactoryInoutLog(factoryInout);

                while (true)
                {
                    if (ids.Contains(_curAblePartID))
                    {
                        _curAblePartID++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// Assigns each part the next free part ID in list order, leaving names and positions as
        /// they are, then fires GenerateParts once with the whole list. An exception midway leaves
        /// the earlier parts stored and skips the event.
        /// </summary>
        public void AddPartsWith3D(List<Part> parts)
        {
            try
            {
                for (int i = 0; i < parts.Count; ++i)
                {
                    var part = parts[i];
                    _parts.Add(_curAblePartID, part);
                    part.ID = _curAblePartID;

                    List<uint> ids = _parts.Keys.ToList();
                    _curAblePartID++;
                    while (true)
                    {
                        if (ids.Contains(_curAblePartID))
                        {
                            _curAblePartID++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Parts 이벤트 실행
                Instance.GenerateParts(parts);


            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Empties the collections in place rather than replacing them as init does. Both counters
        /// go to 0, so the next automatic node ID is 1 and the next part added gets ID 0.
        /// NetworkPoints, NetworkLines, ZCUs and Bays are not cleared here.
        /// </summary>
        public void ClearAllData()
        {
            this.Parts.Clear();
            this.SimEntities.Clear();
            this.SimNodes.Clear();
            this.SimNodesByName.Clear();
            this.DicCoupledModel.Clear();
            this._curAbleID = 0;
            this._curAblePartID = 0;
            // Vehicle types, bay information and part generation scenarios are reset with the
            // model, and sourceID is set to -1.
            ClearVehicleTypes(); // 앞서 연 모델의 차량 타입, 베이, 생성 시나리오, WIP 를 기록하는 소스도 비움
            this.BayToInformation.Clear();
            this.PartGenerationScenarios.Clear();
            this.sourceID = -1;
        }
        /// <summary>
        /// Concatenates every node's integrity entries, in the enumeration order of SimNodes.
        /// </summary>
        public List<SimNodeIntegrityLog> CheckIntegrities()
        {
            List<SimNodeIntegrityLog> logs = new List<SimNodeIntegrityLog>();
            foreach (SimNode node in this.SimNodes.Values)
            {
                logs.AddRange(node.CheckIntegrity());
            }
            return logs;
        }
        /// <summary>
        /// Accepts any object whose text is an unsigned integer. For example, "12" finds node 12,
        /// while null, "-1" or "abc" return null.
        /// </summary>
        public SimNode GetSimNodebyID(object ID)
        {
            if (ID == null)
                return null;
            if (!UInt32.TryParse(ID.ToString(), out uint result))
            {
                return null;
            }
            return GetSimNodebyID(result);
        }
        
        /// <summary>
        /// 모델 SimNode get
        /// </summary>
        public SimNode GetSimNodebyID(int ID)
        {
            // Negative values fail the unsigned parse and return null; for example, -5 gives null.
            if (!UInt32.TryParse(ID.ToString(), out uint result))
            {
                return null;
            }
            return GetSimNodebyID(result);
        }
        /// <summary>
        /// 모델 SimNode get
        /// </summary>
        public SimNode GetSimNodebyID(uint id)
        {
            // Returns null rather than throwing for an unknown ID.
            if (_simNodes.ContainsKey(id))
            {
                return _simNodes[id];
            }
            return null;
        }
    }
}
