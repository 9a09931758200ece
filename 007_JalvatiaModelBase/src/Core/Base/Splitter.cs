/*
 * Models a pass-through node that holds at most one Part at a time. It moves the Part to this
 * node's position and forwards it at once to its first outgoing link, then lets the next waiting
 * entity in when the Part leaves. LoadNode_xml builds one Splitter per row of the Splitter table
 * and copies its processing time from the parent ReelSplitter named by _parentID, so those parents
 * must already be registered with ModelManager.
 */
using Logger;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Jalvatia.Model.Structure;
using Simulation.Engine;
using System;
using System.Drawing;
using System.Linq;

namespace Jalvatia.Model.Base
{
    public class Splitter : TXNode
    {
        private uint _buffer_ID;
        private double _sizeX;
        private double _sizeY;
        private double _sizeZ;
        private double _processingTime;
        /// <summary>
        /// Id of the parent ReelSplitter, read from the _parentID column; used while loading to
        /// copy that node's ProcessingTime.
        /// </summary>
        private uint _reelSpliterID;

        [System.ComponentModel.TypeConverter(typeof(TimeStringConverter))]
        public double ProcessingTime { get { return _processingTime; } set { _processingTime = value; } }
        public uint Buffer_ID { get { return _buffer_ID; } set { _buffer_ID = value; } }
        public double SizeX { get { return _sizeX; } set { _sizeX = value; } }
        public double SizeY { get { return _sizeY; } set { _sizeY = value; } }
        public double SizeZ { get { return _sizeZ; } set { _sizeZ = value; } }

        public Splitter(uint id, string name) : base(id, name)
        {
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);

            // The entity must be a Part: any other object leaves pt null and SetCurNode throws.
            Part pt = port.Object as Part;
            pt.SetCurNode(this);
            pt.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z);

            // Forwarded at the same simTime with port type 0, so the splitter adds no delay of its
            // own; First() throws if no outgoing link exists.
            SimPort port_next = new SimPort(0, pt, this);
            OutLinkNodes.First().ExternalFunction(simTime, port_next);
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);
            // Because IsEnter admits one entity at a time, a departure is when queued arrivals get
            // another chance to enter.
            if (ArrivedPorts.Count > 0)
            {
                Request2EnterArrivedEntities(simTime);
            }
        }

        /// <summary>
        /// Capacity is one regardless of the port: any entity still inside blocks entry.
        /// </summary>
        public override bool IsEnter(SimPort port = null)
        {
            if (EnteredEntities.Count > 0)
                return false;
            return true;
        }


        public static int LoadLevel = 3;

        /// <summary>
        /// Each row has its own try, so a malformed row is logged and skipped while the rest still
        /// load; the outer try covers failure to fetch or walk the table.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                System.Data.DataTable dt = Jalvatia.Database.XmlDB.Instance.GetDataTablebyNodeName("Splitter");

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    try
                    {
                        string name = row["_name"].ToString();
                        uint id = Convert.ToUInt32(row["_id"]);
                        uint BufferID = Convert.ToUInt32(row["_buffer_ID"]);
                        string layer = Convert.ToString(row["Node_Layer"]);
                        // Position is comma-separated x,y,z, e.g. "10,20,0" gives (10, 20, 0);
                        // fewer than three parts throws and the row is skipped.
                        string[] posString = row["Position"].ToString().Split(',');
                        double posX = Convert.ToDouble(posString[0]);
                        double posY = Convert.ToDouble(posString[1]);
                        double posZ = Convert.ToDouble(posString[2]);
                        double sizeX = Convert.ToDouble(row["_sizeX"]);
                        double sizeY = Convert.ToDouble(row["_sizeY"]);
                        double sizeZ = Convert.ToDouble(row["_sizeZ"]);
                        Color nodeColor = Color.Transparent;
                        // The Color column is optional; without it the node stays Transparent.
                        if (dt.Columns.Contains("Color"))
                        {
                            nodeColor = ParseColorString(row["Color"].ToString());
                        }

                        Splitter s = new Splitter(id, name);
                        s._reelSpliterID = Convert.ToUInt32(row["_parentID"]);
                        s.MeshColor = nodeColor;
                        s.Buffer_ID = BufferID;
                        s.LayerName = layer;
                        s.Layer = Convert.ToInt32(layer);
                        // Needs the parent to be registered already as a ReelSplitter; otherwise
                        // this line throws and the row is logged and dropped.
                        s.ProcessingTime = (ModelManager.Instance.SimNodes[s._reelSpliterID] as ReelSplitter).ProcessingTime;
                        s.PosVec3 = new PVector3(posX, posY, posZ);
                        s.SizeX = sizeX;
                        s.SizeY = sizeY;
                        s.SizeZ = sizeZ;

                        ModelManager.Instance.AddNode(s);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.SaveLog(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }
    }
}
