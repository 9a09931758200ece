/*
 * A simulation node that coordinates shuttles sharing one position, and loads its instances from
 * XML settings. Shuttles register through addShuttle. A shuttle asks CheckSharePosEmpty whether it
 * may proceed. On refusal it is held as the reserved shuttle until CompleteAvoid passes it to its
 * controller. LoadNode_xml builds one node per settings row and registers it with ModelManager.
 */
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;

namespace Jalvatia.Model.Base
{
    public class ReelSplitter : TXNode
    {
        static public int LoadLevel;
        /// <summary>
        /// Registered shuttles, kept without duplicates; CheckSharePosEmpty treats the first two as
        /// the sharing pair.
        /// </summary>
        List<Shuttle> _lstShuttle;
        /// <summary>
        /// Set only when CheckSharePosEmpty returns false, and cleared by CompleteAvoid.
        /// </summary>
        Shuttle _reservedShuttle = null;
        public Shuttle ReservedShuttle { get { return _reservedShuttle; } }

        [Category("Simulation Node Info"), ReadOnly(true)]
        public double ProcessingTime { get => processingTime; set => processingTime = value; }
        double processingTime = 5;
        public ReelSplitter(uint id, string name) : base(id, name)
        {
            _lstShuttle = new List<Shuttle>();
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
          
        }

        public void addShuttle(Shuttle shuttle)
        {
            if(!_lstShuttle.Contains(shuttle)) _lstShuttle.Add(shuttle);
        }
        /// <summary>
        /// Checks the partner shuttle, not the caller. With the list [A, B], caller A checks B,
        /// while B or any other caller checks A. At least one registered shuttle is needed, and two
        /// when the caller is the first.
        /// </summary>
        public bool CheckSharePosEmpty(Time simTime, Shuttle shuttle)
        {
            Shuttle shuttleEmpty = _lstShuttle[0];
            if(shuttle.ID == _lstShuttle[0].ID)
            {
                shuttleEmpty = _lstShuttle[1];
            }
            if (shuttleEmpty.CheckDuple(simTime))
            {
                return true;
            }
            // A refusal overwrites any earlier reservation.
            _reservedShuttle = shuttle;
            return false;
        }
        /// <summary>
        /// Must follow a false result from CheckSharePosEmpty, because it dereferences the
        /// reservation.
        /// </summary>
        public void CompleteAvoid(Time simTime)
        {
            (_reservedShuttle.CS as SHCS).processShuttle(simTime, _reservedShuttle);
            _reservedShuttle = null;
        }

        static public void LoadNode_xml()
        {
            try
            {
                DataTable dtShuttleSplitterSetting = XmlDB.Instance.GetDataTablebyNodeName("ReelSplitter");

                foreach (DataRow row in dtShuttleSplitterSetting.Rows)
                {
                    string name = row["_name"].ToString();
                    uint id = Convert.ToUInt32(row["_id"]);
                    string layerName = Convert.ToString(row["Node_Layer"]);
                    // "_direction" is expected as "x,y,z", so "1,0,0" gives (1, 0, 0); parsing
                    // follows the current culture.
                    double dirX = Convert.ToDouble(row["_direction"].ToString().Split(',')[0]);
                    double dirY = Convert.ToDouble(row["_direction"].ToString().Split(',')[1]);
                    double dirZ = Convert.ToDouble(row["_direction"].ToString().Split(',')[2]);
                    double processingTime = Convert.ToDouble(row["processingTime"].ToString());

                    double posX = Convert.ToDouble(row["Position"].ToString().Split(',')[0]);
                    double posY = Convert.ToDouble(row["Position"].ToString().Split(',')[1]);
                    double posZ = Convert.ToDouble(row["Position"].ToString().Split(',')[2]);

                    System.Drawing.Color color = System.Drawing.Color.Transparent;
                    if (dtShuttleSplitterSetting.Columns.Contains("Color"))
                    {
                        color = TXNode.ParseColorString(row["Color"].ToString());
                    }

                    PVector3 pos = new PVector3(posX, posY, posZ);

                    ReelSplitter pNode = new ReelSplitter(id, name);
                    pNode.ProcessingTime = processingTime;
                    pNode.LayerName = layerName;
                    // Layer is parsed from the same text as LayerName, so Node_Layer must hold an
                    // integer.
                    pNode.Layer = Convert.ToInt32(layerName);
                    pNode.MeshColor = color;
                    pNode.Direction = new PVector3(dirX, dirY, dirZ);
                    ModelManager.Instance.AddNodeWithID(pNode, name, pos);

                }

            }
            catch (Exception ex)
            {
                // An exception in any row ends the loop. Nodes added from earlier rows stay
                // registered.
                Logger.ErrorLogger.SaveLog(ex);
            }

        }
    }
}
