/*
 * Message passed to a node's ExternalFunction or InternalFunction. It carries an integer port type
 * saying what happened, plus an optional object, sending node, receiving node, time and free-form
 * parameters. The integer codes come from PORT_TYPE (0 to 3) and from the PORT_INT and PORT_EXT
 * constant sets. Before serialization, the carried object is replaced by its ID and type name.
 */
using System;

namespace Simulation.Engine
{
    /// <summary>
    /// 노드 사이(ExternalFunction) 또는 이벤트(InternalFunction)로 전달되는 메시지
    /// </summary>
    public class SimPort
    {
        /// <summary>
        /// TXNode 간 Entity 전달 절차
        /// </summary>
        public enum PORT_TYPE
        {
            /// <summary>
            /// Values run from 0 to 3 in declaration order; the PORT_INDEX constants below rely on
            /// these values.
            /// </summary>
            ARRIVE,
            ENTER,
            LEAVE,
            REQUEST,
        }

        public static class PORT_INT
        {
            /// <summary>
            /// These codes lie in the 1000 range, apart from PORT_TYPE's 0 to 3.
            /// </summary>
            public const int ARRIVE_SHUTTLE_GEN = 1001;
            public const int REQUEST_COMMAND = 1002;
            public const int REQUEST_SHUTTLE_MOVE = 1003;
            public const int ARRIVE_INLINE = 1004;
            public const int START_ASSEMBLY = 1005;
            public const int READY_TO_OUT = 1006;
        }

        public static class PORT_EXT
        {
            public const int START_SHUTTLE_MOVE = 2001;
            /// <summary>
            /// Its value is whatever GARDETRA_PortType.DATA_REQUEST holds, not a 2000-range literal
            /// like the constants around it.
            /// </summary>
            public const int REMOVE_COMMAND = Jalvatia.Model.Base.GARDETRA_PortType.DATA_REQUEST; // SHCS 의 명령 배차 : MCS_GARDETRA 가 명령을 넣고 보내는 DATA_REQUEST
            public const int ARRIVE_STORAGE = 2003;
            public const int LINEINFO_READY_SEND = 2004;
            public const int REQ_OUTLINE = 2005;
        }

        /// <summary>
        /// 차량(Oht)이 TXNode 절차로 쓰는 이름: RECEIVE 는 받는 노드의 ENTER (레일 진입, 내려놓기),
        /// LOAD 는 싣는 노드에 부품을 청하는 REQUEST (노드가 ENTER 로 넘김), PRESENT 는 내려놓을 노드에 도착 알림 ARRIVE
        /// </summary>
        public const int PORT_INDEX_RECEIVE = (int)PORT_TYPE.ENTER;
        public const int PORT_INDEX_LOAD = (int)PORT_TYPE.REQUEST;
        public const int PORT_INDEX_PRESENT = (int)PORT_TYPE.ARRIVE;

        private int _portType;
        private SimObj _object;
        private SimNode _fromNode;
        private SimNode _toNode;
        private Time _time;
        private object _params;
        private Tuple<uint, string> _obj4Serial;

        public int PortType { get => _portType; set => _portType = value; }

        public SimObj Object { get => _object; set => _object = value; }

        public SimNode FromNode { get => _fromNode; set => _fromNode = value; }

        public SimNode ToNode { get => _toNode; set => _toNode = value; }

        public Time Time { get => _time; set => _time = value; }

        /// <summary>
        /// Only the object-parameter constructor sets this; there is no setter.
        /// </summary>
        public object Params => _params;

        /// <summary>
        /// 직렬화 동안 Object 대신 (ID, 종류 이름)
        /// </summary>
        public Tuple<uint, string> Obj4Serial { get => _obj4Serial; set => _obj4Serial = value; }

        /// <summary>
        /// Every constructor chains to this one, so the port type is always set.
        /// </summary>
        public SimPort(int portType)
        {
            _portType = portType;
        }

        public SimPort(int portType, SimObj entity) : this(portType)
        {
            _object = entity;
        }

        public SimPort(int portType, SimNode fromNode) : this(portType)
        {
            _fromNode = fromNode;
        }

        public SimPort(int portType, SimObj entity, SimNode fromNode) : this(portType)
        {
            _object = entity;
            _fromNode = fromNode;
        }

        public SimPort(int portType, SimNode fromNode, SimNode toNode, SimObj entity) : this(portType)
        {
            _fromNode = fromNode;
            _toNode = toNode;
            _object = entity;
        }

        /// <summary>
        /// Overload resolution sends a SimNode argument to the fromNode overload and any other
        /// SimObj to the entity overload, so only other values end up in Params.
        /// </summary>
        public SimPort(int portType, object @params) : this(portType)
        {
            _params = @params;
        }

        /// <summary>
        /// In the default unchecked context, a code above int.MaxValue wraps to a negative int.
        /// </summary>
        public SimPort(uint portType) : this((int)portType)
        {
        }

        public SimPort(uint portType, SimObj entity) : this((int)portType, entity)
        {
        }

        public SimPort(uint portType, SimNode fromNode, SimNode toNode, SimObj entity) : this((int)portType, fromNode, toNode, entity)
        {
        }

        public void PreprocessForSerialization()
        {
            if (_object != null)
            {
                Type type = _object.GetType();
                // Walks up to the class directly derived from SimObj, or stops at SimObj itself.
                // For example, with C : B : SimObj, an object of type C records "B".
                while (type != typeof(SimObj) && type.BaseType != typeof(SimObj))
                    type = type.BaseType;

                _obj4Serial = new Tuple<uint, string>(_object.ID, type.Name);
                // Cleared so that the object itself is not serialized with the port.
                _object = null;
            }
        }

        public void PreprocessForDeserialization()
        {
        }
    }
}
