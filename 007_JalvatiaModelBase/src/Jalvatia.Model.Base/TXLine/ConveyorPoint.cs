/*
 * Reads the editor's ConveyorPoint and ConveyorStation rows from XmlDB into model nodes and
 * registers each with ModelManager. A station row names its conveyor by _lineID, so the station
 * loader looks that conveyor up in ModelManager.SimNodes and needs it loaded first. It then adds
 * the station to the conveyor as well as to the model. GuidedLineStation and TeleportStation add
 * nothing to LineStation but their own type.
 */
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Data;

namespace Jalvatia.Model.Base
{
    public class ConveyorPoint : TransportPoint
    {
        public static int LoadLevel = 1;

        public ConveyorPoint() { }

        public ConveyorPoint(uint id, string name) : base(id, name) { }

        /// <summary>
        /// 편집기 배치의 ConveyorPoint 행 (Conveyor.LoadNode_xml 이 시작/끝 점으로 찾는다)
        /// </summary>
        public static void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("ConveyorPoint").Rows)
            {
                // Position holds comma-separated x,y,z, and only the first three parts are read.
                string[] pos = row["Position"].ToString().Split(',');
                ConveyorPoint point = new ConveyorPoint(Convert.ToUInt32(row["_id"].ToString()), row["_name"].ToString());
                point.PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2]));
                point.LayerName = row["Node_Layer"].ToString();
                // Node_Layer must be an integer string: LayerName keeps the text, Layer its parsed
                // value, and Convert throws on anything else.
                point.Layer = Convert.ToInt32(point.LayerName);
                ModelManager.Instance.AddNode(point);
            }
        }
    }

    public class ConveyorStation : LineStation
    {
        public static int LoadLevel = 5;

        public ConveyorStation() { }

        public new Conveyor Line { get { return base.Line as Conveyor; } set { base.Line = value; } }

        /// <summary>
        /// 편집기 배치의 ConveyorStation 행 (스토커 레일이나 IROCV 와 링크된 컨베이어의 스테이션) : 그 컨베이어 (_lineID) 위에
        /// </summary>
        public static void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("ConveyorStation").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                var line = (Conveyor)ModelManager.Instance.SimNodes[Convert.ToUInt32(row["_lineID"].ToString())];
                var station = new ConveyorStation { ID = Convert.ToUInt32(row["_id"].ToString()), Name = row["_name"].ToString(), Line = line };
                // The station takes x and y from its row but z from its conveyor, so it sits at
                // the conveyor's height whatever the row says.
                station.PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), line.PosVec3.Z);
                // Length is the straight-line distance from the conveyor's start point to the
                // station, e.g. a start at (0,0,2) and a station at (3,4,2) give 5.
                station.Length = PVector3.Distance(line.StartPoint.PosVec3, station.PosVec3);
                station.LayerName = row["Node_Layer"].ToString();
                station.Layer = Convert.ToInt32(station.LayerName);
                // The station is registered twice: in its conveyor's station list and as a model
                // node.
                line.AddStation(station);
                ModelManager.Instance.AddNode(station);
            }
        }

        /// <summary>A link from the station goes to the node itself (the stocker rail's station, the IROCV), which reads the station back as its in-link.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            ConnectStationItself(toNode);
        }
    }

    public class GuidedLineStation : LineStation
    {
        public GuidedLineStation() { }
    }

    public class TeleportStation : LineStation
    {
        public TeleportStation() { }
    }
}
