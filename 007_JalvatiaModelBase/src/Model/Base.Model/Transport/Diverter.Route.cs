using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Data;

namespace Jalvatia.Model.Base
{
    public partial class Diverter
    {
        public DIVERTER_TYPE TYPE { get; set; } = DIVERTER_TYPE.DEFAULT;

        /// <summary>The controller has chosen the out node of the part: the diverter turns to it and offers the part.</summary>
        public void SendDirectionDecision(Time simTime, Part part, TXNode outNode)
        {
            toNode = outNode;
            outNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ARRIVE, part, this));
        }

        /// <summary>The designer's diverters (Diverter rows: Draw > Diverter), turning at their _anglerVelocity_Sec (degree/s).</summary>
        public static void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("Diverter").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                ModelManager.Instance.AddNode(new Diverter(Convert.ToUInt32(row["_id"]), row["_name"].ToString())
                {
                    TYPE = (DIVERTER_TYPE)Convert.ToInt32(row["_diverterType"]),
                    TurnSpeed = Convert.ToDouble(row["_anglerVelocity_Sec"]) * Math.PI / 180,
                    PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2])),
                    LayerName = row["Node_Layer"].ToString(),
                });
            }
        }
    }
}
