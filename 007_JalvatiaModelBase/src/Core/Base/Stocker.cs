/*
 * Holds the configuration of a stocker node: rack geometry and counts, double-deep mode, rack
 * usage, sync time, zone buffers, and the crane, rail and rack objects attached to it.
 * LoadNode_xml builds one Stocker per row of the Stocker table, fills missing optional columns
 * with defaults and registers each node with ModelManager. canImportPart decides whether a batch
 * of incoming parts can be stored. It reads the buffer list of the node's CS, which must be an
 * SCS, and the zone map in DicZoneBuffer, which must be assigned beforehand.
 */
using Jalvatia.Model.Structure;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Geometry;
using System.Drawing;
using Newtonsoft.Json;
using System.Data;

namespace Jalvatia.Model.Base
{
    public partial class Stocker : TXNode
    {
        private double                                                  _radian;
        private StockerCrane                                            _crane;
        private StockerRail                                             _rail;
        private List<StockerRack>                                       _lstStockerRack;
        private bool                                                    _isdoubleDeep;
        /// <summary>
        /// Kept as text and parsed by DoubleDeepType on every read, so text that is not a
        /// DOUBLEDEEP_TYPE name makes that getter throw.
        /// </summary>
        private string                                                  _doubleDeepType = DOUBLEDEEP_TYPE.LATE.ToString(); // LoadNode_xml 의 기본값
        private string                                                  _rackUsing = RACK_USING.BOTH.ToString();
        private uint                                                    _standardTime;
        private double                                                  _rackSizeHeight;
        private double                                                  _rackSizeWidth;
        private double                                                  _rackSizeDepth;
        private uint                                                    _rackHeight;
        private uint                                                    _rackWidth;
        private double                                                  _rackAisleWidth;
        private uint                                                    _leftRackID;
        private List<RackSizeClass>                                     _rackSetting = new List<RackSizeClass>();
        private Dictionary<string, List<Tuple<string,int,int,int,int,int,Color>>> _zonePartBuffer;
        /// <summary>
        /// Maps zone part-type keys to rack buffers; the constructor does not create it, so it
        /// stays null until assigned, and canImportPart reads its keys and count.
        /// </summary>
        private Dictionary<string, List<RackBuffer>>                    _dicZoneBuffer;
        public Dictionary<string, List<Tuple<string,int,int,int,int,int,Color>>> ZonePartBuffer { get { return _zonePartBuffer; } set { _zonePartBuffer = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Shape Info +")]
        [System.ComponentModel.TypeConverter(typeof(LengthStringConverter))]
        public double RackSizeHeight { get { return _rackSizeHeight; } set { _rackSizeHeight = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Shape Info +")]
        [System.ComponentModel.TypeConverter(typeof(LengthStringConverter))]
        public double RackSizeWidth { get { return _rackSizeWidth; } set { _rackSizeWidth = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Shape Info +")]
        [System.ComponentModel.TypeConverter(typeof(LengthStringConverter))]
        public double RackSizeDepth { get { return _rackSizeDepth; } set { _rackSizeDepth = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public uint RackHeight { get { return _rackHeight; } set { _rackHeight = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public uint RackWidth { get { return _rackWidth; } set { _rackWidth = value; } }
        public Dictionary<string, List<RackBuffer>> DicZoneBuffer { get { return _dicZoneBuffer; } set { _dicZoneBuffer = value; } }
        public StockerCrane Crane { get { return _crane; } set { _crane = value; } }
        public StockerRail Rail { get { return _rail; } set { _rail = value; } }
        public List<StockerRack> LstRack { get { return _lstStockerRack; } }
        public List<RackSizeClass> LstSizeSetting { get { return _rackSetting; } }
        public double Radian { get { return _radian; } set { _radian = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public bool IsDoubleDeep { get { return _isdoubleDeep; } set { _isdoubleDeep = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.TypeConverter(typeof(TimeStringConverter))]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public uint SyncDiffTime { get { return _standardTime; } set { _standardTime = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public string RackUsing { get { return _rackUsing; } set { _rackUsing = value; } }
        [System.ComponentModel.Browsable(true), System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Simulation Node Info +")]
        public DOUBLEDEEP_TYPE DoubleDeepType { get { return (DOUBLEDEEP_TYPE)Enum.Parse(typeof(DOUBLEDEEP_TYPE), _doubleDeepType); } set { _doubleDeepType = value.ToString(); } }
        public double RackAisleWidth { get { return _rackAisleWidth; } set { _rackAisleWidth = value; } }
        public uint LeftRackID { get { return _leftRackID; } set { _leftRackID = value; } }

        public Stocker(uint id, string name) : base(id, name)
        {
            _lstStockerRack = new List<StockerRack>();
        }
        /// <summary>
        /// Only _id, _name, Position, Node_Layer and _radian are required; every other column falls
        /// back to a default when it is absent. One try wraps the whole loop, so the first bad row
        /// stops loading and is logged, while stockers loaded before it stay registered.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                System.Data.DataTable dt = Jalvatia.Database.XmlDB.Instance.GetDataTablebyNodeName("Stocker");

                if (dt == null)
                    return;

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    uint id = uint.Parse(row["_id"].ToString());
                    string name = row["_name"].ToString();
                    // Position is comma-separated x,y,z, e.g. "5,0,2" gives (5, 0, 2).
                    string[] posString = row["Position"].ToString().Split(',');
                    double posX = Convert.ToDouble(posString[0]);
                    double posY = Convert.ToDouble(posString[1]);
                    double posZ = Convert.ToDouble(posString[2]);
                    int layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    double radian = Convert.ToDouble(row["_radian"].ToString());
                    string color = dt.Columns.Contains("Color") ? row["Color"].ToString() : string.Empty;
                    List<RackSizeClass> sizeSetting = new List<RackSizeClass>();
                    // _rackSizeString is parsed by RackSizeClass.SetValuesFromString; without that
                    // column the stocker gets no size settings.
                    sizeSetting = dt.Columns.Contains("_rackSizeString") ? RackSizeClass.SetValuesFromString(row["_rackSizeString"].ToString()) : new List<RackSizeClass>();
                    PVector3 pos = new PVector3(posX, posY, posZ);
                    Stocker s = new Stocker(id, name);
                    s.Radian = radian;
                    s.LayerName = row["Node_Layer"].ToString();
                    s.MeshColor = BaseUtill.ConvertStringToColor(color);
                    s.Layer = Convert.ToInt32(row["Node_Layer"].ToString());

                    s.IsDoubleDeep = dt.Columns.Contains("_isdoubleDeep") ? Convert.ToBoolean(row["_isdoubleDeep"]) : false;
                    // Defaults to 3 when the column is missing; it is scaled further down.
                    s.SyncDiffTime = (uint)(dt.Columns.Contains("_standardTime") ? Convert.ToUInt32(row["_standardTime"]) : 3);
                    s._doubleDeepType = dt.Columns.Contains("_doubleDeepType") ? row["_doubleDeepType"].ToString() : DOUBLEDEEP_TYPE.LATE.ToString();
                    s.RackSizeDepth = dt.Columns.Contains("_rackSizeDepth") ? Convert.ToDouble(row["_rackSizeDepth"].ToString()) : 0;
                    s.RackSizeWidth = dt.Columns.Contains("_rackSizeWidth") ? Convert.ToDouble(row["_rackSizeWidth"].ToString()) : 0;
                    s.RackSizeHeight = dt.Columns.Contains("_rackSizeHeight") ? Convert.ToDouble(row["_rackSizeHeight"].ToString()) : 0;
                    s.RackHeight = (uint)(dt.Columns.Contains("_rackHeight") ? Convert.ToUInt32(row["_rackHeight"].ToString()) : 0);
                    s.RackWidth = (uint)(dt.Columns.Contains("_rackWidth") ? Convert.ToUInt32(row["_rackWidth"].ToString()) : 0);
                    s.RackUsing = dt.Columns.Contains("_rackUsing") ? row["_rackUsing"].ToString() : RACK_USING.BOTH.ToString();
                    s.RackAisleWidth = dt.Columns.Contains("_rackAisleWidth") ? Convert.ToDouble(row["_rackAisleWidth"]) : 0;
                    s.LstSizeSetting.AddRange(sizeSetting);
                    // Multiplies by 3600, e.g. 3 becomes 10800; in an unchecked context, values
                    // above 1193046 wrap around the uint range.
                    s.SyncDiffTime = s.SyncDiffTime * 60 * 60;
                    s.LeftRackID = (uint)(dt.Columns.Contains("_leftRackId") ? Convert.ToUInt32(row["_leftRackId"]) : 0);
                    // The position is handed to the manager along with the node instead of being
                    // set on PosVec3 here.
                    ModelManager.Instance.AddNodeWithID(s, name, pos);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Answers whether the whole of lstCommingParts can be taken in, with pType choosing
        /// between a zone check and a general free-rack check. CS must be an SCS or the casts
        /// throw; the caller's list is not modified.
        /// </summary>
        public bool canImportPart(List<Part> lstCommingParts, string pType)
        {
            // This is a substring match: a zone key "AB" also matches a pType of "A".
            if (DicZoneBuffer.Keys.ToList().Find(x => x.Contains(pType)) != null)
            {
                // Collects the empty buffers whose zone type contains pType; the single &
                // evaluates both conditions.
                var zonelist = ((SCS)CS).LstBuffer.FindAll(x => x.ZonePType.Contains(pType) & x.EnteredEntities.Count == 0);
                int zoneCapa = zonelist.Count;
                if (zoneCapa > 0)
                {
                    List<Part> tempComingParts = new List<Part>(lstCommingParts);
                    // Each incoming part whose name occurs in a buffer's ZonePType uses one unit
                    // of capacity and is removed, so it counts against the first matching buffer
                    // only. E.g. 3 empty "A" buffers and 2 parts named "A" leave 1 and return
                    // true, while 3 such parts leave 0 and return false.
                    foreach (var item in zonelist)
                    {
                        List<Part> tempParts = new List<Part>();
                        foreach (var i in tempComingParts)
                        {
                            if (item.ZonePType.Contains(i.Name))
                            {
                                zoneCapa--;
                                tempParts.Add(i);
                            }
                        }
                        foreach (var i in tempParts)
                        {
                            tempComingParts.Remove(i);
                        }
                    }
                    return zoneCapa > 0 ? true : false;
                }
                else
                {
                    // With no empty zone buffer left, the check falls back to buffers with no zone
                    // type. E.g. 10 such racks with 7 occupied accept 2 parts (9 < 10) but not 3.
                    var singleRacks = ((SCS)CS).LstBuffer.FindAll(x => String.IsNullOrEmpty(x.ZonePType)).ToList();
                    int singleRackCount = singleRacks.FindAll(x => !x.IsEmpty()).Count;
                    return (singleRackCount + lstCommingParts.Count) < singleRacks.Count;
                }
            }
            else
            {
                if (DicZoneBuffer.Count == 0)
                {
                    // With no zones at all, occupied plus incoming must stay below the total
                    // buffer count, so the batch is accepted only if at least one rack stays free.
                    return (((SCS)CS).GetOccupiedRackNumber() + lstCommingParts.Count) < ((SCS)CS).LstBuffer.Count;
                }
                else
                {
                    var zonepart = new List<string>();
                    foreach (var v in DicZoneBuffer)
                        zonepart.Add(v.Key);
                    // Matching is exact here, unlike the substring test above: free racks outside
                    // every zone, minus incoming parts whose names are not zone keys, must leave
                    // at least one rack.
                    int freeRackCount = ((SCS)CS).LstBuffer.FindAll(x => !zonepart.Contains(x.ZonePType) & x.EnteredEntities.Count == 0).Count;
                    int nonZonePartCount = lstCommingParts.FindAll(x => !zonepart.Contains(x.Name)).Count;
                    return (freeRackCount - nonZonePartCount) > 0;
                }
            }
        }
    }
}
