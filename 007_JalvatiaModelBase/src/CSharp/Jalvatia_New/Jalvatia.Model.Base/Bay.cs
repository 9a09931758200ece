/*
 * Models one bay of a transport network. It keeps the bay's transport lines, neighbouring bays,
 * bumping stations and port buffers, the vehicles currently bumping into it, and idle-vehicle
 * thresholds used by the relocation checks. Both constructors go through Initialize, which creates
 * empty collections and collects this bay's port buffers from FactoryManager. AddBumpingVehicle
 * and RemoveBumpingVehicle maintain the bumping-vehicle map across all bays. Saving is two-phase:
 * PreprocessForSerialization swaps object links for IDs or bay names and nulls them, and
 * PreprocessForDeserialization rebuilds the links from the ModelManager and FactoryManager
 * registries, which must already hold those objects.
 */
using Newtonsoft.Json;
using Jalvatia.Database;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Bay
    {
        [Storable(true)]
        protected string _bayName = string.Empty;
        [Storable(true)]
        protected string _bayType = string.Empty;
        [Storable(true)]
        protected string _subcsName = string.Empty;
        [Storable(true)]
        protected uint _subcsID = 0;

        /// <summary>
        /// Keyed by vehicle name and filled by AddBumpingVehicle; it is not among the fields
        /// swapped for IDs by the serialization steps.
        /// </summary>
        protected Dictionary<string, bool> bumpingVehicles;

        [JsonIgnore]
        protected List<TransportLine> innerLines;
        [JsonIgnore]
        protected List<TransportLine> fromLines;
        [JsonIgnore]
        protected List<TransportLine> toLines;
        [JsonIgnore]
        protected List<Bay> neighborBay;
        /// <summary>
        /// Not created by Initialize and has no public property, so it stays null unless a derived
        /// class sets it; both preprocess methods skip it while null.
        /// </summary>
        [JsonIgnore]
        protected List<Bay> preBays;
        [JsonIgnore]
        protected Dictionary<LineStation, LineStation> bumpingStations;
        [JsonIgnore]
        protected List<LineStation> fromBumpingStations;
        [JsonIgnore]
        protected List<LineStation> toBumpingStations;
        [JsonIgnore]
        protected List<Buffer> portBuffers;

        #region value for Relocation
        /// <summary>
        /// Upper bound read by IsOverBumping and IsMaxBumping; Initialize sets it to 13 and sets
        /// the average and minimum to 0.
        /// </summary>
        protected int idleVehicleMaxCount;
        protected int idleVehicleAvgCount;
        protected int idleVehicleMinCount;
        #endregion

        /// <summary>
        /// These fields hold the IDs, or bay names for the bay lists, that stand in for the live
        /// references between PreprocessForSerialization and PreprocessForDeserialization; each
        /// call fills one side of every pair and nulls the other.
        /// </summary>
        private List<uint> _transportLines4Serial;
        private List<uint> _fromLines4Serial;
        private List<uint> _toLines4Serial;
        private List<string> _neighborBay4Serial;
        private List<string> _preBays4Serial;
        /// <summary>
        /// Maps the key station's ID to the value station's ID, mirroring bumpingStations entry for
        /// entry.
        /// </summary>
        private Dictionary<uint, uint> _bumpingStations4Serial;
        private List<uint> _fromBumpingStationsSerial;
        private List<uint> _toBumpingStations4Serial;
        private List<uint> _portBuffers4Serial;
  
        public string Name { get { return _bayName; } }
        public string SubCSName { get { return _subcsName; } set { _subcsName = value; } }
        public uint SubCSID { get { return _subcsID; } set { _subcsID = value; } }

        public Dictionary<string, bool> BumpingVehicles { get { return bumpingVehicles; } set { bumpingVehicles = value; } }

        public List<TransportLine> InnerLines { get { return innerLines; } set { innerLines = value; } }
        public List<TransportLine> ToLines { get { return toLines; } set { toLines = value; } }
        public List<TransportLine> FromLines { get { return fromLines; } set { fromLines = value; } }
        public List<Bay> NeighborBay { get { return neighborBay; } set { neighborBay = value; } }
        public Dictionary<LineStation, LineStation> BumpingStations { get { return bumpingStations; } set { bumpingStations = value; } }

        public List<LineStation> FromBumpingStations { get { return fromBumpingStations; } set { fromBumpingStations = value; } }
        public List<LineStation> ToBumpingStations { get { return toBumpingStations; } set { toBumpingStations = value; } }
        public List<Buffer> PortBuffers { get { return portBuffers; } set { portBuffers = value; } }
        /// <summary>
        /// Shared by both constructors; the name is passed in and the constructors set _bayName
        /// first.
        /// </summary>
        protected void Initialize(string name)
        {
            bumpingVehicles = new Dictionary<string, bool>();
            bumpingStations = new Dictionary<LineStation, LineStation>();

            InnerLines = new List<TransportLine>();
            toLines = new List<TransportLine>();
            fromLines = new List<TransportLine>();
            toBumpingStations = new List<LineStation>();
            fromBumpingStations = new List<LineStation>();
            neighborBay = new List<Bay>();

            // Keeps only buffers that are TrackBuffer and whose station's line has this bay's
            // name. FactoryManager.Instance.PortBuffers must already be filled when a Bay is
            // built, because the list is taken once here and not refreshed.
            portBuffers = FactoryManager.Instance.PortBuffers.Values.Where(x => x is TrackBuffer && (x as TrackBuffer).LineStation.Line.BayName == name).ToList();

            idleVehicleMaxCount = 13;
            idleVehicleAvgCount = 0;
            idleVehicleMinCount = 0;
        }

        
        /// <summary>
        /// Leaves the sub-CS name empty and the sub-CS ID at 0.
        /// </summary>
        public Bay(string name)
        {
            _bayName = name;
            Initialize(name);
        }

        public Bay(string name, string subcsName, uint subcsID)
        {
            _bayName = name;
            _subcsName = subcsName;
            _subcsID = subcsID;
            Initialize(name);
        }

        /// <summary>
        /// Records a vehicle as bumping into this bay and takes it out of every other bay's map, so
        /// a vehicle added only through this method appears in at most one bay.
        /// </summary>
        public void AddBumpingVehicle(string vehicleName, VEHICLE_STATE ohtState)
        {
            try
            {
                // A vehicle already listed here is left as it is, even when the state is BUMPING.
                if (bumpingVehicles.ContainsKey(vehicleName) == false)
                {
                    // Any state other than BUMPING changes nothing.
                    if (ohtState == VEHICLE_STATE.BUMPING)
                    {
                        var bayList = FactoryManager.Instance.Bays.Values.Where(x => x.BumpingVehicles.ContainsKey(vehicleName)).ToList(); // vehicle 별 bumping 상황 업데이트

                        // 기존에 차량이 있는 Bay에서 해당 차량을 지워줌
                        foreach (var bay in bayList)
                        {
                            bay.bumpingVehicles.Remove(vehicleName);
                        }
                        // Every new entry starts with the value false.
                        bumpingVehicles.Add(vehicleName, false);                  
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller gets no sign that the update
                // failed.
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// A name that is not in the map is a no-op; other bays are not touched.
        /// </summary>
        public void RemoveBumpingVehicle(string vehicleName)
        {
            try
            {
                if (bumpingVehicles.ContainsKey(vehicleName))
                {
                    bumpingVehicles.Remove(vehicleName);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        public int IdleVehicleMaxCount { get { return idleVehicleMaxCount; } set { idleVehicleMaxCount = value; } }
        public int IdleVehicleAvgCount { get { return idleVehicleAvgCount; } set { idleVehicleAvgCount = value; } }
        public int IdleVehicleMinCount { get { return idleVehicleMinCount; } set { idleVehicleMinCount = value; } }

        /// <summary>
        /// True only when the count is strictly above the maximum; with the default maximum of 13,
        /// a count of 14 gives true and 13 gives false.
        /// </summary>
        public bool IsOverBumping(int bumpingCount)
        {
            if (bumpingCount > idleVehicleMaxCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for counts in the range (average, maximum]; with the defaults 0 and 13, counts 1 to
        /// 13 give true, while 0 and 14 give false.
        /// </summary>
        public bool IsMaxBumping(int bumpingCount)
        {
            if (bumpingCount <= idleVehicleMaxCount && bumpingCount > idleVehicleAvgCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Must run before this bay is serialized. Afterwards the link properties return null until
        /// PreprocessForDeserialization runs.
        /// </summary>
        public void PreprocessForSerialization()
        {
            if(innerLines != null)
            {
                _transportLines4Serial = new List<uint>();
                foreach(var line in innerLines)
                {
                    _transportLines4Serial.Add(line.ID);
                }
                // Lines are stored by their ID and bays by Name; nulling each live list is what
                // marks which side currently holds the data.
                innerLines = null;
            }

            if(fromLines != null)
            {
                _fromLines4Serial = new List<uint>();
                foreach (var line in fromLines)
                {
                    _fromLines4Serial.Add(line.ID);
                }
                fromLines = null;
            }

            if (toLines != null)
            {
                _toLines4Serial = new List<uint>();
                foreach (var line in toLines)
                {
                    _toLines4Serial.Add(line.ID);
                }
                toLines = null;
            }

            if (neighborBay != null)
            {
                _neighborBay4Serial = new List<string>();
                foreach(var bay in neighborBay)
                {
                    _neighborBay4Serial.Add(bay.Name);
                }
                neighborBay = null;
            }

            if (preBays != null)
            {
                _preBays4Serial = new List<string>();
                foreach (var bay in preBays)
                {
                    _preBays4Serial.Add(bay.Name);
                }
                preBays = null;
            }

            if (bumpingStations != null)
            {
                _bumpingStations4Serial = new Dictionary<uint, uint>();
                foreach(var pair in bumpingStations)
                {
                    // Two key stations with the same ID would make Add throw ArgumentException.
                    _bumpingStations4Serial.Add(pair.Key.ID, pair.Value.ID);
                }
                bumpingStations = null;
            }

            if (fromBumpingStations != null)
            {
                _fromBumpingStationsSerial = new List<uint>(); 
                foreach (var station in fromBumpingStations)
                {
                    _fromBumpingStationsSerial.Add(station.ID);
                }
                fromBumpingStations = null;
            }

            if (toBumpingStations != null)
            {
                _toBumpingStations4Serial = new List<uint>();
                foreach (var station in toBumpingStations)
                {
                    _toBumpingStations4Serial.Add(station.ID);
                }
                toBumpingStations = null;
            }

            if (portBuffers != null)
            {
                _portBuffers4Serial = new List<uint>();
                foreach(var buffer in portBuffers)
                {
                    _portBuffers4Serial.Add(buffer.ID);
                }
                portBuffers = null;
            }
        }

        /// <summary>
        /// Reverses PreprocessForSerialization. Lines and stations are looked up by ID in
        /// ModelManager.Instance.SimNodes and bays by name in FactoryManager.Instance.Bays, so
        /// every referenced object must be registered before this runs. Each ID list is cleared
        /// once it has been used.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            if (_transportLines4Serial != null)
            {
                innerLines = new List<TransportLine>();
                foreach (var line in _transportLines4Serial)
                {
                    // The node is cast through object to TransportLine; a node of another type
                    // fails the cast.
                    innerLines.Add((TransportLine)(object)ModelManager.Instance.SimNodes[line]);
                }
                _transportLines4Serial = null;
            }

            if (_fromLines4Serial != null)
            {
                fromLines = new List<TransportLine>();
                foreach (var line in _fromLines4Serial)
                {
                    fromLines.Add((TransportLine)(object)ModelManager.Instance.SimNodes[line]);
                }
                _fromLines4Serial = null;
            }

            if (_toLines4Serial != null)
            {
                toLines = new List<TransportLine>();
                foreach (var line in _toLines4Serial)
                {
                    toLines.Add((TransportLine)(object)ModelManager.Instance.SimNodes[line]);
                }
                _toLines4Serial = null;
            }

            if (_neighborBay4Serial != null)
            {
                neighborBay = new List<Bay>();
                foreach(var bay in _neighborBay4Serial)
                {
                    // Bays are resolved by the names saved from Bay.Name, so renaming a bay
                    // between save and load breaks this lookup.
                    neighborBay.Add(FactoryManager.Instance.Bays[bay]);
                }
                _neighborBay4Serial = null;
            }

            if (_preBays4Serial != null)
            {
                preBays = new List<Bay>();
                foreach (var bay in _preBays4Serial)
                {
                    preBays.Add(FactoryManager.Instance.Bays[bay]);
                }
                _preBays4Serial = null;
            }

            if(_bumpingStations4Serial != null)
            {
                bumpingStations = new Dictionary<LineStation, LineStation>();
                foreach(var pair in _bumpingStations4Serial)
                {
                    bumpingStations.Add((LineStation)(object)ModelManager.Instance.SimNodes[pair.Key], (LineStation)(object)ModelManager.Instance.SimNodes[pair.Value]);
                }
                _bumpingStations4Serial = null;
            }

            if (_fromBumpingStationsSerial != null)
            {
                fromBumpingStations = new List<LineStation>();
                foreach (var station in _fromBumpingStationsSerial)
                {
                    fromBumpingStations.Add((LineStation)(object)ModelManager.Instance.SimNodes[station]);
                }
                _fromBumpingStationsSerial = null;
            }

            if (_toBumpingStations4Serial != null)
            {
                toBumpingStations = new List<LineStation>();
                foreach (var station in _toBumpingStations4Serial)
                {
                    toBumpingStations.Add((LineStation)(object)ModelManager.Instance.SimNodes[station]);
                }
                _toBumpingStations4Serial = null;
            }

            if (_portBuffers4Serial != null)
            {
                portBuffers = new List<Buffer>();
                foreach (var buffer in _portBuffers4Serial)
                {
                    // A linear search over all port buffers for each ID; First throws
                    // InvalidOperationException if no buffer has that ID.
                    portBuffers.Add(FactoryManager.Instance.PortBuffers.Values.First(x => x.ID == buffer));
                }
                _portBuffers4Serial = null;
            }
        }
    }
}
