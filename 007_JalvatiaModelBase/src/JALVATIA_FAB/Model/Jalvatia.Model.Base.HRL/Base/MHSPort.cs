/*
 * Port that keeps the scheduled command it was created for and records the node it leads from.
 */
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class MHSPort : SimPort
    {
        private ScheduledCommand _scmd;
        public ScheduledCommand Scmd => _scmd;

        public MHSPort(int portType, ScheduledCommand scmd, SimNode fromNode) : base(portType)
        {
            _scmd = scmd;
            FromNode = fromNode;
        }
    }
}
