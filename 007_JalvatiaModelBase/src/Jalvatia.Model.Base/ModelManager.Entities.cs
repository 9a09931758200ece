using Jalvatia.Geometry;
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// ModelManager members of the later version the nodes, the designer and the simulation window are written against:
    /// the entities (parts) with their 3D side, the model-wide settings and data, and the UI callbacks.
    /// The callbacks are no-ops until a window sets them.
    /// </summary>
    public partial class ModelManager
    {
        #region Settings
        public bool IsSaveKPI { get; set; }
        public bool IsScriptMode { get; set; }
        public bool IsAILogistics { get; set; }
        public DISPATCHING ACS_Dispatching { get; set; }
        public double ACS_Interval { get; set; } = 1; // 분 : 0 이면 교착 검사가 같은 시각에 되풀이되어 시간이 멈춤
        public double ACS_Standard { get; set; } = 5;
        public double ACS_SearchArea { get; set; } = 3000;
        public double StartDistance_BothArm { get; set; }
        public double EndDistance_BothArm { get; set; }
        /// <summary>Only parts of this source are counted (-1: all sources).</summary>
        public int sourceID = -1;
        public JobStealInfo JobStealInfo { get; set; }
        #endregion

        #region Model data
        public Dictionary<uint, Link> Links { get { return _simNodes.Values.OfType<Link>().ToDictionary(x => x.ID); } }
        public Dictionary<string, VehicleTypeSpec> AGV_TypeList { get; set; } = new Dictionary<string, VehicleTypeSpec>();
        public Dictionary<string, VehicleTypeSpec> OHT_TypeList { get; set; } = new Dictionary<string, VehicleTypeSpec>();
        /// <summary>The designer's name of OHT_TypeList.</summary>
        public Dictionary<string, VehicleTypeSpec> Oht_TypeList { get { return OHT_TypeList; } set { OHT_TypeList = value; } }
        public Dictionary<string, VehicleTypeSpec> Person_TypeList { get; set; } = new Dictionary<string, VehicleTypeSpec>();
        public Dictionary<string, VehicleTypeSpec> Shuttle_TypeList { get; set; } = new Dictionary<string, VehicleTypeSpec>();
        public Dictionary<string, VehicleTypeSpec> DualArmAgv_TypeList { get; set; } = new Dictionary<string, VehicleTypeSpec>();
        public Dictionary<string, VehicleTypeSpec> Crane_TypeList { get; set; } = new Dictionary<string, VehicleTypeSpec>();
        public List<BayInformation> BayToInformation { get; set; } = new List<BayInformation>();
        /// <summary>Lifter groups: group name and the IDs of its lifters.</summary>
        public Dictionary<string, List<int>> LifterGroup { get; set; } = new Dictionary<string, List<int>>();
        public List<PartData> LstPartData { get; set; } = new List<PartData>();
        public List<PartHierarchy> LstPartHierarchies { get; set; } = new List<PartHierarchy>();
        public Dictionary<string, List<PartGenerationScenario>> PartGenerationScenarios { get; set; } = new Dictionary<string, List<PartGenerationScenario>>();
        public Dictionary<string, PartDetailInfo> _dicPartDetail = new Dictionary<string, PartDetailInfo>();
        /// <summary>Planned input times of the sources.</summary>
        public List<DateTime> LstPlan { get; set; } = new List<DateTime>();
        #endregion

        #region UI callbacks
        [JsonIgnore]
        public Action<SimObj> AddAniObj = delegate { };
        [JsonIgnore]
        public Action<Part, Part> RefreshEntity = delegate { };
        [JsonIgnore]
        public Action<Part> RemoveEntity = delegate { };
        [JsonIgnore]
        public Action<Command> VehicleCommand = delegate { };
        [JsonIgnore]
        public Action<List<SimNode>> CompleteGenAgv = delegate { };
        [JsonIgnore]
        public Action<List<SimNode>> CompleteGenPerson = delegate { };
        [JsonIgnore]
        public Action<Shuttle> CompleteGenShuttle = delegate { };
        [JsonIgnore]
        public Action<Agv> agvSubGoal = delegate { };
        #endregion

        /// <summary>The parts of the run, by ID: the later version's name of Parts.</summary>
        public SortedDictionary<uint, Part> SimEntities { get { return _parts; } }

        /// <summary>The smallest ID no node has.</summary>
        public uint GetNodeAbleMinID
        {
            get
            {
                uint id = 1;
                while (_simNodes.ContainsKey(id))
                    id++;
                return id;
            }
        }

        public void AddNodeWithID(SimNode simNode, string name, PVector3 pos)
        {
            simNode.Name = name;
            simNode.PosVec3 = pos;
            AddNode(simNode);
        }

        public void AddEntity(Part part, string name, PVector3 pos)
        {
            AddPart(part, name, pos);
        }

        public void AddEntityWith3D(Part part, string name, PVector3 pos, int index)
        {
            AddEntity(part, name, pos);
            GeneratePart?.Invoke(part);
        }

        public void removeEntity(uint id)
        {
            _parts.Remove(id);
        }
    }
}
