/*
 * Represents the end points of a StockerRail, loaded from the StockerRailPoint table and
 * registered with ModelManager so that rail loading can find them by id. StockerRail.LoadNode_xml
 * sets each point's ConnectLine.
 */
using Newtonsoft.Json.Linq;
using Jalvatia.Database;
using System;
using System.Data;
using Jalvatia.Geometry;
using Vector3 = THREE.Vector3;
using Guid = System.Guid;

namespace Jalvatia.Model.Base
{
    public class StockerRailPoint : TransportPoint
    {
        /// <summary>
        /// The rail that uses this point as its start or end; null until such a rail is loaded.
        /// </summary>
        private StockerRail _connectLine;
        public StockerRail ConnectLine
        {
            get
            {
                return _connectLine;
            }
            set
            {
                _connectLine = value;
            }
        }
        public StockerRailPoint(UInt32 id, string name) : base(id, name)
        {
        }
        /// <summary>
        /// Creates one point for each row, placed at the x, y, z Position. An exception is logged
        /// and leaves all later rows unloaded.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                DataTable tempTable = XmlDB.Instance.GetDataTablebyNodeName("StockerRailPoint");
                if (tempTable == null)
                {
                    return;
                }
                foreach (DataRow row in tempTable.Rows)
                {
                    // The id is parsed as a signed int before the cast, so text above int.MaxValue
                    // fails to parse.
                    UInt32 id = (UInt32)int.Parse(row["_id"].ToString());
                    string name = row["_name"].ToString();
                    string[] pos = row["Position"].ToString().Split(',');
                    double posX = Convert.ToDouble(pos[0]);
                    double posY = Convert.ToDouble(pos[1]);
                    double posZ = Convert.ToDouble(pos[2]);
                    StockerRailPoint railPoint = new StockerRailPoint(id, name);
                    railPoint.PosVec3 = new PVector3(posX, posY, posZ);
                    railPoint.ID = id;
                    railPoint.LayerName = row["Node_Layer"].ToString();
                    railPoint.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    ModelManager.Instance.AddNode(railPoint);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        public static int LoadLevel = 1;
    }
}
