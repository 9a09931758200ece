/*
 * Represents a stocker's storage rack as a node that holds RackBuffer entries by key and joins
 * itself to its parent Stocker. LoadNode_xml reads each rack row and finds the parent stocker by
 * _parentID. It fills the stocker's rack width and height if they are unset, registers the rack
 * and adds it to the stocker's LstRack. InitializeAfterLoad makes the same join for racks loaded
 * with only a StockerID. InitializeNode adds each RackBuffer's capacity into Capa, and RecordInObj
 * tracks the highest total of parts seen across the buffers.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using Newtonsoft.Json.Linq;
using Jalvatia.Database;
using Simulation.Engine;
using THREE;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalvatia.Geometry;
using Vector3 = THREE.Vector3;
using System.Windows.Forms;
using Color = THREE.Color;
using Guid = System.Guid;

namespace Jalvatia.Model.Base
{
    public class StockerRack : TXNode, IPlaybackSave
    {
        /// <summary>
        /// The parent stocker; once it is set, StockerID returns its ID.
        /// </summary>
        private Stocker _stocker;
        private int _width;
        /// <summary>
        /// These defaults match the fallbacks LoadNode_xml uses when the size columns are missing.
        /// </summary>
        private int _height, _width_Size = 1495, _depth_Size = 1630, _height_Size = 1310;

        private uint _default_Height;
        /// <summary>
        /// Rack.xml <sizeDepth> , 
        /// Rack.xml <sizeWidth> , 
        /// Rack.xml <sizeHeight> 의 데이터 변수이다
        /// </summary>
        /// <summary>
        /// Rack의 깊이, MeshUtil에서 메시 생성시 사용된다.
        /// </summary>
        public int Width_Size
        {
            get { return _width_Size; }
            set { _width_Size = value; }
        }

        /// <summary>
        /// Rack의 너비, MeshUtil에서 메시 생성시 사용된다.
        /// </summary>
        public int Depth_Size
        {
            get { return _depth_Size; }
            set { _depth_Size = value; }
        }

        /// <summary>
        /// Rack의 높이, MeshUtil에서 메시 생성시 사용된다.
        /// </summary>
        public int Height_Size
        {
            get { return _height_Size; }
            set { _height_Size = value; }
        }
        /// <summary>
        /// Starts at the origin; LoadNode_xml moves it by half the depth, together with PosVec3,
        /// for double-deep stockers.
        /// </summary>
        private PVector3 _rackPoint;
        public PVector3 RackPoint
        {
            get { return _rackPoint; }
        }
        /// <summary>
        /// RackBuffers keyed by string; InitializeNode sums their capacities and RecordInObj counts
        /// their parts.
        /// </summary>
        private Dictionary<string, RackBuffer> _rackList = new Dictionary<string, RackBuffer>();

        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public uint Default_Height
        {
            get { return _default_Height; }
            set { _default_Height = value; }
        }
        public Dictionary<string, RackBuffer> RackList
        {
            get
            {
                return _rackList;
            }
            set
            {
                _rackList = value;
            }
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

        /// <summary>
        /// LoadNode_xml sets this to true for every rack whose id differs from the stocker's
        /// LeftRackID.
        /// </summary>
        bool _isRight;

        public bool IsRight
        {
            get { return _isRight; }
            set { _isRight = value; }
        }

        bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }

        }
        public StockerRack(UInt32 id, string name, int width, int height) : base(id, name)
        {
            Width = width;
            Height = height;
            _dicStartTimebyPart = new Dictionary<uint, Time>();
        }
        /// <summary>For a DB load (ModelManager.LoadSimNodes): the rack's stocker, joined in InitializeAfterLoad as LoadNode_xml joins it.</summary>
        public uint StockerID { get => _stocker?.ID ?? _stockerID; set => _stockerID = value; }
        /// <summary>
        /// Holds the id given before a stocker is joined; once _stocker is set, StockerID returns
        /// the stocker's own ID instead.
        /// </summary>
        private uint _stockerID;

        /// <summary>
        /// Joins only when no stocker is set yet and the id is found in SimNodes. The explicit cast
        /// throws if that node is not a Stocker.
        /// </summary>
        public override void InitializeAfterLoad()
        {
            base.InitializeAfterLoad();
            if (_stocker == null && ModelManager.Instance.SimNodes.TryGetValue(StockerID, out SimNode stocker))
            {
                ConnectedStocker = (Stocker)stocker;
                ConnectedStocker.LstRack.Add(this);
            }
        }
        /// <summary>
        /// Stocker Rack의 전체 Capacity는 등록된 Rack의 전체 용량으로 한다.  
        /// 실제 Rack의 최대 용량과 상관없이 시뮬레이션을 하기 위함
        /// </summary>
        /// <param name="evtCal"></param>
        public override void InitializeNode(EventCalendar evtCal)
        {
            // Adds each buffer's capacity to Capa; for example, three buffers of capacity 10 add
            // 30.
            base.InitializeNode(evtCal);
            foreach (var item in RackList.Values)
            {
                Capa += item.Capa;
            }

        }
        /// <summary>
        /// Needs the parent Stocker to be in SimNodes already, because it is fetched by _parentID
        /// with the indexer, which throws for a missing key.
        /// </summary>
        public static void LoadNode_xml()
        {
            try
            {
                DataTable tempTable = XmlDB.Instance.GetDataTablebyNodeName("StockerRack");
                if (tempTable == null)
                {
                    return;
                }
                foreach (DataRow row in tempTable.Rows)
                {
                    UInt32 id = (UInt32)int.Parse(row["_id"].ToString());
                    int parentID = int.Parse(row["_parentID"].ToString());
                    int width = int.Parse(row["_width"].ToString());
                    // Width_Size is read from the _sizeDepth column and Depth_Size from
                    // _sizeWidth. Convert.ToInt16 limits these values to 32767.
                    int widthSize = tempTable.Columns.Contains("_sizeDepth") ? Convert.ToInt16(row["_sizeDepth"].ToString()) : 1495;
                    int depthSize = tempTable.Columns.Contains("_sizeWidth") ? Convert.ToInt16(row["_sizeWidth"].ToString()) : 1630;
                    int heightSize = tempTable.Columns.Contains("_sizeHeight") ? Convert.ToInt16(row["_sizeHeight"].ToString()) : 1310;

                    int height = int.Parse(row["_height"].ToString());
                    string name = row["_name"].ToString();
                    string[] pos = row["Position"].ToString().Split(',');
                    double posX = Convert.ToDouble(pos[0]);
                    double posY = Convert.ToDouble(pos[1]);
                    double posZ = Convert.ToDouble(pos[2]);
                    // When _sizeHeight is present, this parses the same column again as an
                    // unsigned value; otherwise it takes the 1310 default.
                    uint default_Height = tempTable.Columns.Contains("_sizeHeight") ? uint.Parse(row["_sizeHeight"].ToString()) : (uint)heightSize;
                    Stocker stocker = ModelManager.Instance.SimNodes[(uint)parentID] as Stocker;
                    // The first rack with a nonzero width or height sets the stocker's RackWidth
                    // or RackHeight, and later racks leave those values unchanged.
                    if (stocker.RackWidth == 0)
                    {
                        stocker.RackWidth = (uint)width;
                    }
                    if (stocker.RackHeight == 0)
                    {
                        stocker.RackHeight = (uint)height;
                    }
                    var rack = new StockerRack(id, name, width, height);
                    rack._rackPoint = new PVector3(0, 0, 0);
                    rack.PosVec3 = new PVector3(posX, posY, posZ);
                    rack.ID = id;
                    rack.Default_Height = default_Height;
                    rack.LayerName = row["Node_Layer"].ToString();
                    rack.Layer = Convert.ToInt32(row["Node_Layer"].ToString());
                    rack.Width_Size = widthSize;
                    rack.Depth_Size = depthSize;
                    rack.Height_Size = heightSize;
                    ModelManager.Instance.AddNode(rack);

                    // Any rack whose id is not the stocker's LeftRackID counts as a right rack.
                    if (stocker.LeftRackID != id)
                    {
                        rack.IsRight = true;
                    }

                    rack.ConnectedStocker = stocker;
                    stocker.LstRack.Add(rack);

                    // A double-deep rack gets twice the depth and shifts half a single depth along
                    // X, away from the crane. For example, depth 1630 gives Depth_Size 3260 and a
                    // shift of 815, positive when the rack lies at greater X than stocker.Crane
                    // and negative otherwise. stocker.Crane must be set.
                    if (stocker.IsDoubleDeep)
                    {
                        rack.Depth_Size = depthSize * 2;
                        if (rack.PosVec3.X - stocker.Crane.PosVec3.X > 0)
                        {
                            rack.PosVec3 += new PVector3((depthSize / 2), 0, 0);
                            rack._rackPoint += new PVector3(depthSize / 2, 0, 0);
                        }
                        else
                        {
                            rack.PosVec3 += new PVector3(-(depthSize / 2), 0, 0);
                            rack._rackPoint += new PVector3(-(depthSize / 2), 0, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// After the base recording, sums the parts in all RackBuffers and raises MaxInCnt if the
        /// total is a new high; buffers holding 2, 0 and 3 give 5.
        /// </summary>
        public override void RecordInObj(UInt32 id, Time simTime)
        {
            base.RecordInObj(id, simTime);

            int tCnt = 0;
            foreach (var row in RackList.Values.ToList().FindAll(x => x.EnteredEntities.Count != 0))
            {
                tCnt += row.EnteredEntities.Count;
            }

            if (tCnt > MaxInCnt)
            {
                MaxInCnt = (uint)tCnt;
            }
        }
        #region IPlayerbackSave
        /// <summary>
        /// Racks save nothing for playback.
        /// </summary>
        public void SaveFunction()
        {
        }
        #endregion
        public static int LoadLevel = 5;

    }


}
