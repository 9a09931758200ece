/*
 * Base class for simulation nodes. A node keeps the calendar handed to it at initialization, its
 * parent coupled model together with that parent's ID, and a load level one deeper than the
 * parent's. It also has virtual hooks for messages, scheduled events, connections and
 * serialization, all of them empty here. SaveDB and SaveXMLDB write the node's storable values,
 * gathered by reflection in SimObj.GetSaveDatas, as one row under the node's runtime class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Database;

namespace Simulation.Engine
{
    /// <summary>
    /// 시뮬레이션 노드: 다른 노드의 메시지는 ExternalFunction, 예약한 이벤트는 InternalFunction으로 받음
    /// </summary>
    public class SimNode : SimObj
    {
        /// <summary>
        /// Not saved; InitializeNode sets it again at each engine start.
        /// </summary>
        [Storable(false)]
        private EventCalendar _evtCalendar;

        /// <summary>
        /// Not saved; the public ParentNodeID property carries the link into the saved data
        /// instead.
        /// </summary>
        [Storable(false)]
        private CoupledModel _parentNode;

        /// <summary>
        /// Zero when the node has no parent.
        /// </summary>
        protected uint _parentNodeID;

        /// <summary>
        /// 불러오는 순서 (작을수록 먼저): 상위 노드보다 크게
        /// </summary>
        [Storable(true)]
        protected uint _loadLevel;

        protected int _layer;

        public SimNode(uint id)
        {
            _id = id;
        }

        public SimNode(uint id, string name) : this(id)
        {
            _name = name;
        }

        public EventCalendar EvtCalendar { get => _evtCalendar; set => _evtCalendar = value; }

        public CoupledModel ParentNode { get => _parentNode; set => SetParentNode(value); }

        /// <summary>
        /// 상위 노드 ID (불러올 때 ParentNode를 찾는 데 씀)
        /// </summary>
        public uint ParentNodeID { get => _parentNodeID; set => _parentNodeID = value; }

        public uint LoadLevel => _loadLevel;

        public int Layer { get => _layer; set => _layer = value; }

        /// <summary>
        /// Sets the parent, its ID and the load level together, then registers this node as the
        /// parent's child. For example, a parent at load level 2 gives this node level 3. A null
        /// parent resets the ID and the level to 0 and registers nothing.
        /// </summary>
        protected virtual void SetParentNode(CoupledModel coupledModel)
        {
            _parentNode = coupledModel;
            _parentNodeID = coupledModel != null ? coupledModel.ID : 0;
            _loadLevel = coupledModel != null ? coupledModel.LoadLevel + 1 : 0;

            if (coupledModel != null)
                coupledModel.AddChildNode(this);
        }

        /// <summary>
        /// 시뮬레이션 시작 전 초기화
        /// </summary>
        public virtual void InitializeNode(EventCalendar evtCal)
        {
            // Keeps the calendar that SimEngine.Run passes in, so later scheduling by this node
            // goes to the engine's calendar.
            _evtCalendar = evtCal;
        }

        public virtual void InitializeAfterLoad()
        {
        }

        public virtual void ExternalFunction(Time simTime, SimPort port)
        {
        }

        public virtual void InternalFunction(Time simTime, SimPort port)
        {
        }

        public virtual void OutputFunction(Time simTime, SimPort port)
        {
        }

        public virtual void ConnectNode(SimNode toNode)
        {
        }

        public virtual void UnconnectNode(SimNode toNode)
        {
        }

        public virtual void UpdateAnimationPos()
        {
        }

        public virtual List<SimNodeIntegrityLog> CheckIntegrity()
        {
            // For the base node, an empty list means no integrity findings.
            return new List<SimNodeIntegrityLog>();
        }

        public virtual void PreprocessForSerialization()
        {
        }

        public virtual void PreprocessForDeserialization()
        {
        }

        public virtual void Clear()
        {
        }

        /// <summary>
        /// SQLite DB 저장: 클래스 이름의 테이블에 한 행 (테이블이 없으면 만듦)
        /// </summary>
        public void SaveDB(SimNode node)
        {
            // The table name is the runtime class name, so each subclass gets its own table.
            string tableName = node.GetType().Name;
            List<Tuple<string, string>> datas = GetSaveDatas(node);

            // The table is created from the first saved node's columns, all as TEXT; once the
            // table exists it is reused as it is.
            if (!SQLiteDB.Instance.IsExistDataTable(tableName))
                SQLiteDB.Instance.RunSQLQuery("CREATE TABLE [" + tableName + "] (" + string.Join(", ", datas.Select(x => "[" + x.Item1 + "] TEXT")) + ")");

            // Values are passed in the same order as the column names built from the same list
            // above.
            SQLiteDB.Instance.Insert(tableName, datas.Select(x => (object)x.Item2).ToList());
        }

        /// <summary>
        /// XML DB 저장
        /// </summary>
        public void SaveXMLDB(SimNode node)
        {
            // Writes the same name and value pairs as SaveDB, under the node's runtime class name.
            XmlDB.SaveInstance.InsertData(XML_ELEMENT.PARAM, node.GetType().Name, GetSaveDatas(node));
        }
    }
}
