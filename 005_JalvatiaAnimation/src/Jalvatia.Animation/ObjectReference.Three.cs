using Simulation.Engine;
using System.ComponentModel;

namespace Jalvatia.Animation
{
    /// <summary>
    /// ObjectReference: THREE 세대 (디자이너가 Core 없이 쓰는 ID, 이름)
    /// </summary>
    public partial class ObjectReference
    {
        // 마지막으로 쓴 ID (새 객체는 그 다음 ID)
        private static uint _lastID = 2; // 시뮬레이션 모델의 1, 2 는 MES, MCS (ModelManager.InitializeMESnMCS)

        [Storable(true)]
        protected uint _id;

        [Storable(true)]
        protected string _name = string.Empty;

        [Storable(false)]
        private THREE.Vector3 _position = new THREE.Vector3();

        [Browsable(false)]
        [Storable(true)]
        public THREE.Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        protected static uint NewID()
        {
            return ++_lastID;
        }

        public void SetID(uint id)
        {
            _id = id;

            if (id > _lastID)
                _lastID = id;
        }

        public void SetName(string name)
        {
            _name = name;
        }
    }
}
