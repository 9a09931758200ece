/*
 * Represents a stop on an AGV rail line, positioned by its distance from the line's start point.
 * Stations are created from XML rows and register themselves with their line and with each listed
 * OCU. Arrivals reach the station through ExternalFunction, which forwards port types 0 and 67 to
 * the controlling ACS. A station loaded without a line is joined to it in InitializeAfterLoad
 * through the stored line ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class AgvRailLineStation : Station, IPlaybackSave, IAgvStation
    {
        private AgvRailLine _line;
        private List<OCU> _lstOcu;
        private bool _bNoSendGoal = false;

        public AgvRailLine Line { get => _line; set => _line = value; }

        /// <summary>For a DB load (ModelManager.LoadSimNodes): the station's line, joined in InitializeAfterLoad.</summary>
        public uint LineID { get => _line?.ID ?? _lineID; set => _lineID = value; }
        private uint _lineID;

        /// <summary>
        /// Null when no controller is set. Otherwise the ACS dictionary is indexed directly, so it
        /// must already hold this station's ID.
        /// </summary>
        public List<Agv> LstSubGoalAgv { get { return (CS != null) ? (CS as ACS).DicSubGoalByStation[ID] : null; } }

        public bool NoSendGoal()
        {
            return _bNoSendGoal;
        }
        
        public List<OCU> LstOCU()
        {
            return _lstOcu;
        }

        public AgvRailLineStation(uint id, string name, Enum type, AgvRailLine line, PVector3 pos) : base(id, name)
        {
            _lstOcu = new List<OCU>();
            _lstBay = new List<string>();
            Line = line;
            PosVec3 = pos;
            StationType = type;
            // Length is the straight-line distance from the line's current StartPoint, and
            // EnterCheck compares it against AGV positions. The station is registered on the line
            // immediately.
            this.Length = PVector3.Distance(line.StartPoint.PosVec3, PosVec3);
            line.AddStation(this);
        }
        public AgvRailLineStation(uint id, string name) : base(id, name)
        {
            _lstOcu = new List<OCU>();
            _lstBay = new List<string>();
        }
        public override void InitializeAfterLoad()
        {
            base.InitializeAfterLoad();
            // Only a station still without a line is joined, and only if a node with that ID
            // exists.
            if (_line == null && ModelManager.Instance.SimNodes.TryGetValue(LineID, out SimNode line))
            {
                Line = (AgvRailLine)line;
                Line.AddStation(this);
            }
        }

        /// <summary>
        /// Builds stations from the "AgvRailLineStation" table. Each row has its own try with an
        /// empty catch, so a row that fails is skipped silently and loading continues. The
        /// referenced line must already be in SimNodes.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                var data = XmlDB.Instance.GetDataTablebyNodeName("AgvRailLineStation");
                if (data == null) return;

                foreach (DataRow row in data.Rows)
                {
                    uint id = 0;
                    string name = string.Empty;
                    try
                    {

                        id = Convert.ToUInt32(row["_id"].ToString());
                        name = row["_name"].ToString();

                        var strPos = row["Position"].ToString().Split(',');
                        var posX = Convert.ToDouble(strPos[0]);
                        var posY = Convert.ToDouble(strPos[1]);
                        var posZ = Convert.ToDouble(strPos[2]);

                        uint lineID = Convert.ToUInt32(row["_lineID"].ToString());
                        bool noSendGoal = false;

                        var line = ModelManager.Instance.SimNodes[lineID] as AgvRailLine;

                        Enum type = (STATION_TYPE)Convert.ToInt32(row["_type"].ToString());

                        var strBayList = string.Empty;

                        var strOCUList = string.Empty;

                        var lstOCU = new List<OCU>();

                        var bayList = new List<string>();

                        // The station takes its height from the line, not from the stored
                        // position.
                        var loadLine = new AgvRailLineStation(id, name, type, line, new PVector3(posX, posY, line.PosVec3.Z));

                        if (data.Columns.Contains("_bayList_ID"))
                            strBayList = row["_bayList_ID"].ToString();
                        if (data.Columns.Contains("_OcuList_ID"))
                            strOCUList = row["_OcuList_ID"].ToString();
                        if(data.Columns.Contains("_noSendGoal"))
                            noSendGoal = Convert.ToBoolean(row["_noSendGoal"].ToString());

                        var strColor = (data.Columns.Contains("Color")) ? row["Color"].ToString() : string.Empty;
                        
                        foreach (var ocu in strOCUList.Split(','))
                        {
                            // Empty items and "0" in the OCU list mean no OCU. Every other ID must
                            // name an OCU node, and that OCU also receives this station.
                            if (ocu.Equals("") || ocu.Equals("0")) continue;
                            lstOCU.Add(ModelManager.Instance.SimNodes[uint.Parse(ocu)] as OCU);
                            (ModelManager.Instance.SimNodes[uint.Parse(ocu)] as OCU).LstStation.Add(loadLine);
                        }

                        foreach (var bay in strBayList.Split(',')) if (bay != string.Empty) bayList.Add(bay);

                        ModelManager.Instance.AddNode(loadLine);

                        if (bayList.Count > 1)
                            FactoryManager.Instance.SetNeighborBay(bayList);

                        loadLine.MeshColor = BaseUtill.ConvertStringToColor(strColor);
                        loadLine._bNoSendGoal = noSendGoal;
                        loadLine.LstBay.AddRange(bayList);

                        loadLine.LstOCU().AddRange(lstOCU);
                        loadLine.LayerName = row["Node_Layer"].ToString();
                        loadLine.Layer = Convert.ToInt32(row["Node_Layer"].ToString());

                        loadLine.BReverseReq = (data.Columns.Contains("_bReverseReq")) ? Convert.ToBoolean(row["_bReverseReq"].ToString()) : false;
                    }
                    catch { }
                }
            }
            catch (Exception ex) { Logger.ErrorLogger.SaveLog(ex); }
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            // Port type 0 reports an AGV arrival and port type 67 a stage command to the ACS.
            // Other port types are ignored, and CS must be an ACS.
            switch (port.PortType)
            {
                case 0:
                    {
                        (CS as ACS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);//Agv arrive request
                        break;
                    }
                case 67:
                    {
                        (CS as ACS).AlarmArriveStageCmd(simTime, this, port.Object as Part, port.FromNode as TXNode);//Agv arrive request
                        break;
                    }
            }
        }
        public void SaveFunction() { }
        public byte[] WriterFunction(ref int index)
        {
            return null;
        }
        public static int LoadLevel = 5;
    }
}
