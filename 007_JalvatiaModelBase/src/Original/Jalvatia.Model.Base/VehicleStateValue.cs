using System;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// The state of a vehicle. Each kind of vehicle keeps its own state enum (VEHICLE_STATE, PERSON_STATE, SIM_STATE,
    /// Status, StockerState as int, ...) in Vehicle.State: this holds any of them with its number and name.
    /// </summary>
    public struct VehicleStateValue
    {
        private readonly int _value;
        private readonly Enum _enum;

        private VehicleStateValue(int value, Enum state)
        {
            _value = value;
            _enum = state;
        }

        public static implicit operator VehicleStateValue(int value)
        {
            return new VehicleStateValue(value, null);
        }

        public static implicit operator VehicleStateValue(Enum state)
        {
            return new VehicleStateValue(Convert.ToInt32(state), state);
        }

        public static implicit operator VehicleStateValue(VEHICLE_STATE state)
        {
            return new VehicleStateValue((int)state, state);
        }

        public static implicit operator int(VehicleStateValue state)
        {
            return state._value;
        }

        public static implicit operator VEHICLE_STATE(VehicleStateValue state)
        {
            return (VEHICLE_STATE)state._value;
        }

        public static bool operator ==(VehicleStateValue state, Enum other)
        {
            return state._value == Convert.ToInt32(other);
        }

        public static bool operator !=(VehicleStateValue state, Enum other)
        {
            return !(state == other);
        }

        public override bool Equals(object obj)
        {
            return obj is VehicleStateValue && ((VehicleStateValue)obj)._value == _value;
        }

        public override int GetHashCode()
        {
            return _value;
        }

        public override string ToString()
        {
            return _enum != null ? _enum.ToString() : ((VEHICLE_STATE)_value).ToString();
        }
    }
}

namespace Jalvatia.Model.Base
{
    public static class VehicleStateName
    {
        extension(VEHICLE_STATE)
        {
            /// <summary>The name of the state a vehicle is in (VEHICLE_STATE.GetStateName(vehicle.State)).</summary>
            public static string GetStateName(VehicleStateValue state)
            {
                return state.ToString();
            }
        }
    }
}
