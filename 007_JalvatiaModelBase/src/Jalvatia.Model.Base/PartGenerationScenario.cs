/*
 * Describes how parts are to be generated: which source pin receives them, the root part name, its
 * child parts as a tree of ChildPartConfig, how many to bundle, and when to create them through
 * TimeConfiguration. Both constructors give a new random scenario id and the same defaults:
 * interval mode, a start of 0, an interval of 3600 and a count of 1. Only the pin and root names
 * differ between them.
 */
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class PartGenerationScenario
    {
        private string _scenarioId;
        private string _sourcePinName; // 적용될 Port(Input/Source Pin) 이름
        private string _rootPartName; // 생성될 Root Part의 이름
        private string _childConfigPath; // 하위 구조 XML 파일 경로 또는 리스트
        private List<ChildPartConfig> _initialChildren; // Root Part 물 Hard Coding 할 하위 Part 파일 경로
        private TimeConfigMode _timeMode;
        private TimeConfiguration _timeConfig;
        private int _bundleCount;

        public string ScenarioId { get => _scenarioId; set => _scenarioId = value; }
        public string SourcePinName { get => _sourcePinName; set => _sourcePinName = value; }
        public string RootPartName { get => _rootPartName; set => _rootPartName = value; }
        public string ChildConfigPath { get => _childConfigPath; set => _childConfigPath = value; }
        public List<ChildPartConfig> InitialChildren { get => _initialChildren; set => _initialChildren = value; }
        public TimeConfigMode TimeMode { get => _timeMode; set => _timeMode = value; }
        public TimeConfiguration TimeConfig { get => _timeConfig; set => _timeConfig = value; }
        /// <summary>
        /// Values of zero or below are stored as 1, so setting -3 leaves a bundle count of 1. The
        /// constructors also start it at 1.
        /// </summary>
        public int BundleCount { get => _bundleCount; set => _bundleCount = value > 0 ? value : 1; }
        public PartGenerationScenario()
        {
            // Each instance gets a new GUID string, so two scenarios built the same way still have
            // different ids.
            _scenarioId = Guid.NewGuid().ToString();
            _initialChildren = new List<ChildPartConfig>();
            _timeConfig = new TimeConfiguration();
            _timeMode = TimeConfigMode.Interval; // 기본값 설정
            _bundleCount = 1; // 기본값
        }

        public PartGenerationScenario(string sourcePinName, string rootPartName)
        {
            _scenarioId = Guid.NewGuid().ToString();
            _sourcePinName = sourcePinName;
            _rootPartName = rootPartName;
            _initialChildren = new List<ChildPartConfig>();
            _timeConfig = new TimeConfiguration();
            _timeMode = TimeConfigMode.Interval; // 기본값 설정
            _bundleCount = 1; // 기본값
        }
    }

    public class TimeConfiguration
    {
        private double _startTime; // 시작 시간
        private double _interval; // 생성 간격 (초)
        private int _count; // 생성 횟수
        private Dictionary<DateTime, int> _manualTimes; // key : DateTime, value : Repeat Count

        public double StartTime { get => _startTime; set => _startTime = value; }
        public double Interval { get => _interval; set => _interval = value; }
        public int Count { get => _count; set => _count = value; }
        /// <summary>
        /// The setter accepts null, which replaces the empty dictionary the constructor creates.
        /// </summary>
        public Dictionary<DateTime, int> ManualTimes { get => _manualTimes; set => _manualTimes = value; }

        public TimeConfiguration()
        {
            _startTime = 0;
            _interval = 3600; // 1시간 기본값
            _count = 1;
            _manualTimes = new Dictionary<DateTime, int>();
        }
    }

    /// <summary>
    /// One node of a child-part tree: a part name, how many of that part, and its own children,
    /// each of which is again a ChildPartConfig.
    /// </summary>
    public class ChildPartConfig
    {
        private string _partName;
        private int _quantity;
        private List<ChildPartConfig> _children;

        public string PartName { get => _partName; set => _partName = value; }
        public int Quantity { get => _quantity; set => _quantity = value; }
        public List<ChildPartConfig> Children { get => _children; set => _children = value; }

        public ChildPartConfig()
        {
            // Quantity starts at 1 here, but the two-argument constructor stores whatever it is
            // given, including zero or negative values.
            _quantity = 1;
            _children = new List<ChildPartConfig>();
        }

        public ChildPartConfig(string partName, int quantity)
        {
            _partName = partName;
            _quantity = quantity;
            _children = new List<ChildPartConfig>();
        }
    }
}
