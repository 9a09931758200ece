/*
 * Loads the shuttle rails and their points from XmlDB into ModelManager and lets a point act as
 * the station where parts arrive. A rail row names its end points by _fromPoint_ID and _toPoint_ID
 * and looks them up in ModelManager.SimNodes, so the points must be loaded before the rails. A
 * shuttle joins a rail through AddShuttle. A part arriving at a point is handed to the point's
 * control system, cast to SHCS.
 */
using Jalvatia.Database;
using Jalvatia.Geometry;
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Data;

namespace Jalvatia.Model.Base
{
    /// <summary>Rail of the shuttles (SHCS).</summary>
    public class ShuttleRailLine : GuidedLine
    {
        public static int LoadLevel = 4;

        public ShuttleRailLine() { }

        public ShuttleRailLine(uint id, string name) : base(id, name) { }

        public static void LoadNode_xml()
        {
            // Any exception, such as a malformed number or a missing column, is logged and ends
            // the loop. Rails added before the bad row stay in the model, and later rows are not
            // read.
            try
            {
                DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("ShuttleRailLine");
                // A model without this table loads no rails, and nothing is logged.
                if (dataTable == null)
                    return;

                foreach (DataRow row in dataTable.Rows)
                {
                    // _disable must read True or False; a disabled rail is never created, so no
                    // node gets its ID.
                    if (Convert.ToBoolean(row["_disable"].ToString()))
                        continue;

                    string[] pos = row["Position"].ToString().Split(',');
                    var line = new ShuttleRailLine(Convert.ToUInt32(row["_id"].ToString()), row["_name"].ToString());
                    line.IsTwoWay = Convert.ToBoolean(row["_isTwoWay"].ToString());
                    // The as casts give null for a node that is not a TransportPoint, and that
                    // null is passed on as the end point.
                    line.Initialize4StartEndPoint(ModelManager.Instance.SimNodes[Convert.ToUInt32(row["_fromPoint_ID"].ToString())] as TransportPoint,
                        ModelManager.Instance.SimNodes[Convert.ToUInt32(row["_toPoint_ID"].ToString())] as TransportPoint);
                    line.PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2]));
                    line.LayerName = row["Node_Layer"].ToString();
                    line.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    line.SetPathWeight(Convert.ToDouble(row["_pathWeight"].ToString()));
                    ModelManager.Instance.AddNode(line);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        public void AddShuttle(Shuttle shuttle)
        {
            // Checking EnteredEntities first keeps a shuttle from entering twice: a second call
            // for the same shuttle does nothing.
            if (!EnteredEntities.Contains(shuttle))
                EnterObject4Line(SimEngine.Instance.TimeNow, shuttle, shuttle.Distance, 0); // with TransportLine's index, as GuidedLine.AddVehicle: the line finds the shuttle when it leaves for the next
        }
    }

    public class ShuttleRailPoint : TransportPoint
    {
        public static int LoadLevel = 1;

        public ShuttleRailPoint() { }

        public ShuttleRailPoint(uint id, string name) : base(id, name) { }

        public static void LoadNode_xml()
        {
            // As for the rails, a failing row is only logged and stops the loading of the rows
            // after it; points already added stay.
            try
            {
                DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("ShuttleRailPoint");
                if (dataTable == null)
                    return;

                foreach (DataRow row in dataTable.Rows)
                {
                    string[] pos = row["Position"].ToString().Split(',');
                    var point = new ShuttleRailPoint(Convert.ToUInt32(row["_id"].ToString()), row["_name"].ToString());
                    point.PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2]));
                    // _isStartPort must parse as a boolean, while _genShuttleType is kept as the
                    // row's text.
                    point.StartPort = Convert.ToBoolean(row["_isStartPort"].ToString());
                    point.GenShuttleType = row["_genShuttleType"].ToString();
                    point.LayerName = row["Node_Layer"].ToString();
                    point.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    ModelManager.Instance.AddNode(point);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>A shuttle of this type is made here at the start (StartPort).</summary>
        public bool StartPort { get; set; }

        public string GenShuttleType { get; set; }

        /// <summary>The node (a ReelSplitter) the point belongs to.</summary>
        public uint ParentID { get; set; }

        /// <summary>A shuttle loads and unloads at the point itself (SHCS's stations are its points), not at its lines.</summary>
        public override void ConnectNode(SimNode toNode)
        {
            ConnectStationItself(toNode);
        }

        /// <summary>A part arrives at the point: SHCS asks MCS for its command.</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            // Only ARRIVE ports are handled. The port's object is passed as a Part and its sender
            // as a TXNode, each null when it is not of that type.
            if (port.PortType == (int)SimPort.PORT_TYPE.ARRIVE)
                (CS as SHCS).AlarmArriveEntity(simTime, this, port.Object as Part, port.FromNode as TXNode);
        }
    }
}
