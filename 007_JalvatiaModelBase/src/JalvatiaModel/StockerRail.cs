/*
 * Represents a stocker's crane track as a TransportLine between two StockerRailPoints. The crane
 * is held as the sole entry of the line's entered entities, and Crane reads it back from there.
 * LoadNode_xml builds each rail from its start and end point ids, points both points back at the
 * rail and joins the parent stocker. InitializeAfterLoad makes the same stocker and crane joins
 * for rails loaded with only ids.
 */
using Newtonsoft.Json.Linq;
using Jalvatia.Database;
using Simulation.Engine;
using THREE;
using System;
using System.Data;
using System.Linq;
using Jalvatia.Geometry;
using Vector3 = THREE.Vector3;
using Guid = System.Guid;
using System.Runtime;

namespace Jalvatia.Model.Base
{
    public class StockerRail : TransportLine, IPlaybackSave
    {
        private Stocker _stocker;
        /// <summary>
        /// First() throws on an empty list, so a crane must be added before this property is read.
        /// </summary>
        public StockerCrane Crane
        {
            get { return _lstEnteredEntities.First() as StockerCrane; }
        }
        public Stocker ConnectedStocker
        {
            get
            {
                return _stocker;
            }
            set
            {
                _stocker = value;
            }
        }
        public StockerRail(UInt32 id, string name) : base(id, name)
        {
        }
        /// <summary>For a DB load (ModelManager.LoadSimNodes): the stocker and the crane, joined in InitializeAfterLoad.</summary>
        public uint StockerID { get => _stocker?.ID ?? _stockerID; set => _stockerID = value; }
        /// <summary>
        /// Returns the held crane's ID once a crane is added; otherwise returns the stored id.
        /// </summary>
        public uint CraneID { get => _lstEnteredEntities.FirstOrDefault()?.ID ?? _craneID; set => _craneID = value; }
        private uint _stockerID, _craneID;

        /// <summary>
        /// Each join happens only if it is not made yet and the id exists in SimNodes. The crane
        /// join also sets the stocker's Crane, so it relies on the stocker join having found the
        /// stocker.
        /// </summary>
        public override void InitializeAfterLoad()
        {
            base.InitializeAfterLoad();
            if (_stocker == null && ModelManager.Instance.SimNodes.TryGetValue(StockerID, out SimNode stocker))
            {
                ConnectedStocker = (Stocker)stocker;
                ConnectedStocker.Rail = this;
            }
            if (_lstEnteredEntities.Count == 0 && ModelManager.Instance.SimNodes.TryGetValue(CraneID, out SimNode crane))
            {
                AddCrane((StockerCrane)crane);
                ConnectedStocker.Crane = Crane;
            }
        }
        public StockerRail(UInt32 id, string name, StockerRailPoint start, StockerRailPoint end) : base(id, name, start, end)
        {
        }
        /// <summary>
        /// Adds only when the list is empty, so the first crane stays and any later one is ignored.
        /// </summary>
        public void AddCrane(StockerCrane crane)
        {
            if (_lstEnteredEntities.Count == 0)
            {
                _lstEnteredEntities.Add(crane);
            }
        }
        /// <summary>
        /// Needs both rail points to be in SimNodes already, because they are fetched with the
        /// indexer, which throws for a missing id.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                DataTable tempTable = XmlDB.Instance.GetDataTablebyNodeName("StockerRail");
                if (tempTable == null)
                {
                    return;
                }
                foreach (DataRow row in tempTable.Rows)
                {
                    UInt32 id = Convert.ToUInt32(row["_id"].ToString());
                    int parentID = int.Parse(row["_parentID"].ToString());
                    string name = row["_name"].ToString();
                    string[] pos = row["Position"].ToString().Split(',');
                    double posX = Convert.ToDouble(pos[0]);
                    double posY = Convert.ToDouble(pos[1]);
                    double posZ = Convert.ToDouble(pos[2]);

                    uint startPoint_id = 0;
                    uint endPoint_id = 0;
                    // Tables use either _startPoint_id and _endPoint_id or _fromPoint_ID and
                    // _toPoint_ID; when neither column is present, the id stays 0.
                    if (tempTable.Columns.Contains("_startPoint_id"))
                    {
                        startPoint_id = Convert.ToUInt32(row["_startPoint_id"].ToString());
                    }
                    else if (tempTable.Columns.Contains("_fromPoint_ID"))
                    {
                        startPoint_id = Convert.ToUInt32(row["_fromPoint_ID"].ToString());
                    }
                    if (tempTable.Columns.Contains("_endPoint_id"))
                    {
                        endPoint_id = Convert.ToUInt32(row["_endPoint_id"].ToString());
                    }
                    else if (tempTable.Columns.Contains("_toPoint_ID"))
                    {
                        endPoint_id = Convert.ToUInt32(row["_toPoint_ID"].ToString());
                    }

                    // Both end points get this rail as their ConnectLine, so each point can reach
                    // its track.
                    var line = new StockerRail(id, name, ModelManager.Instance.SimNodes[startPoint_id] as StockerRailPoint,
                        ModelManager.Instance.SimNodes[endPoint_id] as StockerRailPoint);
                    (ModelManager.Instance.SimNodes[startPoint_id] as StockerRailPoint).ConnectLine = line;
                    (ModelManager.Instance.SimNodes[endPoint_id] as StockerRailPoint).ConnectLine = line;

                    line.PosVec3 = new PVector3(posX, posY, posZ);
                    line.ID = id;
                    line.LayerName = row["Node_Layer"].ToString();
                    line.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    ModelManager.Instance.AddNode(line);
                    // Without a parent stocker node, the rail is still registered but is joined to
                    // no stocker.
                    if (ModelManager.Instance.GetSimNodebyID(parentID) != null)
                    {
                        var stocker = ModelManager.Instance.GetSimNodebyID(parentID) as Stocker;
                        line.ConnectedStocker = stocker;

                        stocker.Rail = line;
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        public static int LoadLevel = 2;

    }

}
