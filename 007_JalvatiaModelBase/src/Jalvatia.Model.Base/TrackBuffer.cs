/*
 * Buffers attached to a line station. A TrackBuffer sits at DistanceToLine from the line, defaults
 * to capacity 1, and can report an adjacent Equipment through its links. UTB extends it and, on
 * each animation update, recomputes its position and rotation from its station and the station's
 * line. Station and equipment references are stored as IDs for serialization and looked up again
 * in ModelManager.Instance.SimNodes after loading.
 */
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.ComponentModel;
using System.Linq;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TrackBuffer : Buffer, ILineStationComponent
    {
        [JsonIgnoreAttribute]
        private UInt32 _stationID;

        [JsonIgnoreAttribute]
        private Equipment _connectedEqp;

        public TrackBuffer()
        {
            // DistanceToLine starts at -500; UTB adds it to its station's Z coordinate.
            DistanceToLine = -500;
            Capa = 1;
        }

        public TrackBuffer(uint ID, string objName) : base(ID, objName)
        {
            DistanceToLine = -500;
            Capa = 1;
        }

        /// <summary>
        /// Capacity comes from the base constructor here, so it is not overridden afterwards.
        /// </summary>
        public TrackBuffer(uint ID, string objName, int capa) : base(ID, objName, capa)
        {
            DistanceToLine = -500;
        }

        public TrackBuffer(string objName, int capa) : base(objName, capa)
        {
            DistanceToLine = -500;
            Capa = capa;
        }

        [Storable(true)]
        public double DistanceToLine { get; set; }

        /// <summary>
        /// When a station is attached, its ID is returned; the stored value is returned only while
        /// LineStation is null.
        /// </summary>
        [Storable(true)]
        public UInt32 StationID
        {
            get
            {
                if (LineStation == null)
                {
                    return _stationID;
                }

                return LineStation.ID;
            }

            set
            {
                _stationID = value;
            }
        }

        [Browsable(false)]
        public LineStation LineStation
        {
            get;
            set;
        }

        /// <summary>
        /// Only a buffer with Port set reports equipment. With more than one in link, the first
        /// Equipment among the in links is returned; otherwise the first Equipment among the out
        /// links. Without a match, the result is null.
        /// </summary>
        [Browsable(false)]
        public Equipment ConnectedEqp
        {
            get
            {
                if (Port)
                {
                    if (InLinkCount > 1)
                    {
                        return InLinkNodes.FirstOrDefault(x => x is Equipment) as Equipment;
                    }

                    return OutLinkNodes.FirstOrDefault(x => x is Equipment) as Equipment;
                }

                return null;
            }

            set
            {
                _connectedEqp = value;
            }
        }

        /// <summary>
        /// Attaching to a parent also raises the inherited _loadLevel by 4.
        /// </summary>
        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);
            _loadLevel += 4;
        }

        public override void UpdateAnimationPos()
        {
            base.UpdateAnimationPos();
        }

        #region // engine operation
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
        }
        #endregion

        #region // load/unload from file
        /// <summary>
        /// Disconnects from the station in both directions and detaches from the parent before the
        /// base class clears the rest.
        /// </summary>
        public override void Clear()
        {
            if (LineStation != null)
            {
                LineStation.UnconnectNode(this);
                this.UnconnectNode(LineStation);
            }

            if (ParentNode != null)
            {
                ParentNode.RemoveChildNode(this);
            }

            base.Clear();
        }

        #region Serialization
        protected UInt32 LineStation4Serial;
        protected UInt32 ConnectedEqp4Serial;

        /// <summary>
        /// References become IDs before the base class runs, and they are restored only after the
        /// base class has been deserialized.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            if (LineStation != null)
            {
                LineStation4Serial = LineStation.ID;
                LineStation = null;
            }

            if (this.ConnectedEqp != null)
            {
                ConnectedEqp4Serial = this.ConnectedEqp.ID;
                ConnectedEqp = null;
            }

            base.PreprocessForSerialization();
        }

        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            // A stored ID that is not a node key, for example when no station was set, leaves the
            // reference unset.
            if (ModelManager.Instance.SimNodes.ContainsKey(LineStation4Serial))
            {
                LineStation = (LineStation)ModelManager.Instance.SimNodes[LineStation4Serial];
            }

            if (ModelManager.Instance.SimNodes.ContainsKey(ConnectedEqp4Serial))
            {
                this.ConnectedEqp = (Equipment)ModelManager.Instance.SimNodes[ConnectedEqp4Serial];
            }
        }
        #endregion
        #endregion
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class UTB : TrackBuffer, ILineStationComponent
    {
        public UTB()
        {
            DistanceToLine = -500;
            Capa = 1;
        }

        public UTB(uint ID, string objName) : base(ID, objName)
        {
            DistanceToLine = -500;
            Capa = 1;
        }

        public UTB(uint ID, string objName, int capa) : base(ID, objName, capa)
        {
            DistanceToLine = -500;
        }

        public UTB(string objName, int capa) : base(objName, capa)
        {
            DistanceToLine = -500;
            Capa = capa;
        }

        // UTB가 움직이는 거리
        public override void UpdateAnimationPos()
        {
            #region // ********************** UPDATE ANIMATION POSITION WAITING BUFFER # NEW
            // The current Height is copied into DistanceToLine, so Height decides the offset used
            // below.
            if (Height != DistanceToLine)
            {
                DistanceToLine = Height;
            }

            if (LineStation != null)
            {
                // The buffer is drawn DistanceToLine units along Z from its station. It is rotated
                // about Z by the angle, in radians, between +Y and the line's direction.
                PosVec3 = LineStation.PosVec3 + new PVector3(0, 0, DistanceToLine);
                var dirTo = new PVector3(LineStation.Line.Direction.X, LineStation.Line.Direction.Y, LineStation.Line.Direction.Z);
                double degree = PVector3.AngleRadian(new PVector3(0, 1, 0), dirTo, PVector3.Coordinate.Z);

                this.SetRotate(degree, PVector3.UnitZ);
            }
            base.UpdateAnimationPos();
            #endregion
        }
    }
}
