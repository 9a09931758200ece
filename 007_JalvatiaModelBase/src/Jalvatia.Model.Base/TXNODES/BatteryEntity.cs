/*
 * A Part subtype with no members of its own. Both constructors pass straight through to Part.
 */
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class BatteryEntity : Part
    {
        public BatteryEntity(uint id, string name) : base(id, name)
        {
        }

        public BatteryEntity(string name) : base(name)
        {
        }
    }
}
