/*
 * An AGV rail point node that keeps its linked control units (OCUs), its bay IDs and a flag that
 * skips goal syncing. LoadNode_xml reads every "AgvRailPoint" row from XmlDB and builds a point
 * for each one. It links the point both ways with OCU nodes that are already in
 * ModelManager.SimNodes, then sets color, position, bays and layer, and registers the point
 * through AddNode. Arrivals that reach ExternalFunction are handed straight to the owning ACS
 * according to the port type. LstSubGoalAgv reads the ACS's sub-goal dictionary, which is keyed by
 * this point's ID.
 */
using Jalvatia.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Jalvatia.Model.Base
{ 
    public  class AgvRailPoint : TransportPoint, IPlaybackSave, IAgvStation
    {
        public static int LoadLevel = 1;
        /// <summary>
        /// Starts empty in the constructor and is filled by LoadNode_xml; LstOCu and LstOCU() both
        /// return this same list.
        /// </summary>
        private List<OCU> _lstOcu;
        /// <summary>
        /// Set only by LoadNode_xml from the optional _noSendGoal column, and false when that
        /// column is missing.
        /// </summary>
        private bool _bNoSendGoal =false;

        /// <summary>
        /// 현재 해당 Station을 목표로 이동중인 VEHICLE
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public List<Agv> LstSubGoalAgv
        { 
            get {
                // Returns null while no CS is assigned; once one is assigned, it must be an ACS,
                // or the cast yields null and the lookup throws.
                if (CS != null)
                {
                    return (CS as ACS).DicSubGoalByStation[this.ID];
                }
                return null;
            }
        }

        public List<OCU> LstOCu
        {
            get { return this._lstOcu; }
        }

        /// <summary>
        /// AGV RailPoint의 경우 Agv 의 Position 을 Station 에 Sinc를 맞추지 않는다.
        /// 해당 플래그를 사용하여 체크한다.
        /// Subgoal -> Goal로 바꿀때 아까 이동 시킨 Position 으로 다시 세팅되기때문
        /// </summary>
        /// <returns></returns>
        public bool NoSendGoal() 
        {
            return _bNoSendGoal;
        }

        public List<OCU> LstOCU()
        {
            return this._lstOcu;
        }

        /// <summary>
        /// Both lists are created here so the loader can append OCUs and bays without null checks.
        /// </summary>
        public AgvRailPoint(uint id, string name, Enum PType) : base(id, name)
        {
            this._lstOcu = new List<OCU>();
            _lstBay = new List<string>();
            this._type = PType;
        }

        public override void SaveNode()
        {
            base.SaveNode();
        }

        /// <summary>
        /// Returns quietly when the table is missing. Each row is loaded inside its own try block,
        /// so a bad row is written to the console and skipped while later rows still load.
        /// </summary>
        public static new void LoadNode_xml()
        {
            try
            {
                DataTable dataTable = Jalvatia.Database.XmlDB.Instance.GetDataTablebyNodeName("AgvRailPoint");
                if (dataTable == null)
                {
                    return;
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {
                        // 기존 코드에서 코드 흐름 -> XML에서 데이터 읽기 -> 변수 할당 -> 객체 초기화 -> 객체 초기 설정(Position, MeshColor등) -> Modelmanager 추가 순으로 코드가 진행되므로 nullable 변수에 대한 처리는 하지 않는다.
                        uint _id = Convert.ToUInt32(row["_id"].ToString());
                        string _name = row["_name"].ToString();
                        // Position is comma-separated text, e.g. "1.5,2,0" gives x 1.5, y 2, z 0;
                        // fewer than three parts throws and the row is dropped.
                        string[] strPos = row["Position"].ToString().Split(',');
                        double _x = Convert.ToDouble(strPos[0]);
                        double _y = Convert.ToDouble(strPos[1]);
                        double _z = Convert.ToDouble(strPos[2]);                     
                        Enum _type = (STATION_TYPE)Convert.ToInt32(row["_type"].ToString());

                        string _strLoc = string.Empty;
                        string _strOcu = string.Empty;
                        bool _bNoSend = false;

                        List<OCU> _lstOcu = new List<OCU>();
                        List<string> _lstLoc = new List<string>();

                        // Optional columns fall back to their defaults: false for the flag, and
                        // empty text, meaning no bays or no OCUs.
                        if (dataTable.Columns.Contains("_noSendGoal"))
                        {
                            _bNoSend = Convert.ToBoolean(row["_noSendGoal"].ToString());
                        }

                        if (dataTable.Columns.Contains("_bayList_ID"))
                        {
                            _strLoc = row["_bayList_ID"].ToString();
                        }

                        if (dataTable.Columns.Contains("_OcuList_ID"))
                        {
                            _strOcu = row["_OcuList_ID"].ToString();
                        }

                        string _color = dataTable.Columns.Contains("Color") ? row["Color"].ToString() : string.Empty;
                        // The point is created before the OCU loop because each referenced OCU
                        // adds this object to its own LstStation.
                        AgvRailPoint obj = new AgvRailPoint(_id, _name, _type);

                        // Empty entries and "0" are skipped, so "5,0,7" links OCUs 5 and 7. Any
                        // referenced OCU must already be in SimNodes; otherwise an exception is
                        // thrown and the row is skipped.
                        foreach (string strID in _strOcu.Split(','))
                        {
                            if (!strID.Equals("") && !strID.Equals("0"))
                            {
                                _lstOcu.Add(ModelManager.Instance.SimNodes[uint.Parse(strID)] as OCU);
                                (ModelManager.Instance.SimNodes[uint.Parse(strID)] as OCU).LstStation.Add(obj);
                            }
                        }

                        // Empty entries are dropped, so "B1,,B2" yields the bays B1 and B2.
                        foreach (string strLoc in _strLoc.Split(','))
                        {
                            if (strLoc != string.Empty)
                            {
                                _lstLoc.Add(strLoc);
                            }
                        }

                        obj._bNoSendGoal = _bNoSend;
                        obj.MeshColor = BaseUtill.ConvertStringToColor(_color);
                        obj.PosVec3 = new PVector3(_x, _y, _z);
                        obj.LstBay.AddRange(_lstLoc);
                        obj.LstOCU().AddRange(_lstOcu);
                        // Display Option
                        obj.LayerName = row["Node_Layer"].ToString();
                        obj.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                        // A missing _bReverseReq column means false.
                        if (dataTable.Columns.Contains("_bReverseReq"))
                            obj.BReverseReq = Convert.ToBoolean(row["_bReverseReq"].ToString()); // 경로 생성 시 Reverse 경로 사용 여부
                        else
                            obj.BReverseReq = false; // 경로 생성 시 Reverse 경로 사용 여부

                        // The point is registered only after every field is set, so a row that
                        // fails earlier is never added.
                        ModelManager.Instance.AddNode(obj);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[AgvRailPoint.LoadNode_xml] Row Error: " + e.Message);
                    }

                }
            }
            catch (Exception e)
            {
                #region Logger
                // Catches errors from outside the row loop, such as fetching the table, and logs
                // them.
                Logger.ErrorLogger.SaveLog(e);
                #endregion
            }
        }
        /// <summary>
        /// 도착 처리는 CS로 직접처리
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="port"></param>
        public override void ExternalFunction(Simulation.Engine.Time simTime, Simulation.Engine.SimPort port)
        {
            // AGV RailPoint Network Node는 CS와 직접 연결 되있기 때문에 Port를 이용하지 않는다.
            switch (port.PortType)
            {
                // Port type 0 reports an entity arrival and 67 reports a stage-command arrival;
                // any other type is ignored.
                case 0:
                    (CS as ACS).AlarmArriveEntity(simTime, this, port.Object as Model.Base.Part, port.FromNode as TXNode);
                    break;

                case 67:
                    (CS as ACS).AlarmArriveStageCmd(simTime, this, port.Object as Model.Base.Part, port.FromNode as TXNode);
                    break;
            }
        }

        

        /// <summary>
        /// Playback saving is not supported for this node, so both methods throw
        /// NotSupportedException.
        /// </summary>
        public void SaveFunction()
        {
            throw new NotSupportedException();
        }

        public byte[] WriterFunction(ref int index)
        {
            throw new NotSupportedException();
        }

        public override List<TXNode> GetControlUnit()
        {
            // ConvertAll builds a new list, so changing the returned list leaves LstOCU unchanged.
            return LstOCU().ConvertAll<TXNode>(x => x);
        }

        /// <summary>
        /// 양방향 인지 체크한 후 양방향이 하나라도 있으면 TRUE 리턴
        /// </summary>
        /// <returns></returns>
        public bool HasTwoWayConnection()
        {
            // True if any inbound or outbound line is two-way; a point with no lines returns
            // false.
            return InLines.Concat(OutLines).ToList().Find(x => x.IsTwoWay) != null ? true : false;
        }

    }

   
}
