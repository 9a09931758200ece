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
                string[] pos = row["Position"].ToString().Split(',');
                ConveyorPoint point = new ConveyorPoint(Convert.ToUInt32(row["_id"].ToString()), row["_name"].ToString());
                point.PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2]));
                point.LayerName = row["Node_Layer"].ToString();
                point.Layer = Convert.ToInt32(point.LayerName);
                ModelManager.Instance.AddNode(point);
            }
        }
    }

    public class ConveyorStation : LineStation
    {
        public ConveyorStation() { }

        public new Conveyor Line { get { return base.Line as Conveyor; } set { base.Line = value; } }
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
