using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Data;

namespace Jalvatia.Model.Base
{
    /// <summary>Stop of the stocker crane on its rail, in front of a rack.</summary>
    public class StockerRailStation : LineStation
    {
        public StockerRailStation(uint id, string name, StockerRail line, PVector3 pos) : base(id, name, line)
        {
            PosVec3 = pos;
            Length = PVector3.Distance(line.StartPoint.PosVec3, pos);
        }

        /// <summary>For a DB load (ModelManager.LoadSimNodes): the line is joined in InitializeAfterLoad.</summary>
        public StockerRailStation(uint id, string name) : base(id, name, null)
        {
        }

        public new StockerRail Line { get { return base.Line as StockerRail; } }

        public static int LoadLevel = 3;

        /// <summary>
        /// 편집기 배치의 StockerRailStation 행 : 레일 (_line_id) 위의 정거장과 맡은 랙 (_rackIDText), 크기 설정이 없는 랙처럼 모든 파트를 받는다 (ALL)
        /// </summary>
        public static void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("StockerRailStation").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                var rail = (StockerRail)ModelManager.Instance.SimNodes[Convert.ToUInt32(row["_line_id"].ToString())];
                var station = new StockerRailStation(Convert.ToUInt32(row["_id"].ToString()), row["_name"].ToString(), rail, new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), rail.PosVec3.Z));
                station.RackIDs = row["_rackIDText"].ToString();
                station.PartTypeList.Add("ALL");
                station.LayerName = row["Node_Layer"].ToString();
                station.Layer = Convert.ToInt32(station.LayerName);
                rail.AddStation(station);
                ModelManager.Instance.AddNode(station);
            }
        }

        /// <summary>The rack the station serves.</summary>
        public string[] RackIDText { get; set; }

        /// <summary>For a DB load: RackIDText as one text, the rack IDs joined by ','.</summary>
        public string RackIDs { get => RackIDText == null ? null : string.Join(",", RackIDText); set => RackIDText = string.IsNullOrEmpty(value) ? null : value.Split(','); }

        /// <summary>The part types the rack takes.</summary>
        public List<string> PartTypeList { get; set; } = new List<string>();

        /// <summary>A part put on the in-port in front of the station, or at the home position of a conveyor linked to it (its ReadyToLeave's Request): the SCS has the crane fetch it.</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            if (port.PortType == (int)SimPort.PORT_TYPE.ARRIVE || port.PortType == (int)StockerRailPortTypes.Request)
                (CS as SCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
            else
                base.ExternalFunction(simTime, port);
        }

        /// <summary>A link from the station goes to the node itself (the crane unloads onto it), as ModelManager.ConLink joins the designer's links.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            ConnectStationItself(toNode);
        }
    }
}
