using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// This class describes a scheduled Command for a <see cref="Transporter"/>
    /// </summary>
    public class ScheduledCommand :Command
    {
        /// <summary>
        /// Holds the time passed in as activateTime; the setter accepts any value without checks.
        /// </summary>
        private Time _reservedTime;
        /// <summary>
        /// The reserved time is a time and stands for transport order execution time.
        /// </summary>
        public Time ReservedTime
        {
            get
            {
                return _reservedTime;
            }
            set
            {
                _reservedTime = value;
            }
        }


        /// <summary>
        /// Creates a new instance of scheduled Command.
        /// </summary>
        /// <param name="activateTime">The reserved time is a time and stands for transport order execution time.</param>
        /// <param name="fromNode">The start station.</param>
        /// <param name="toNode">The target station.</param>
        /// <param name="ctrlSystem">The control system that handles the command.</param>
        public ScheduledCommand(Time activateTime, Station fromNode, Station toNode, SubCS ctrlSystem):base(ctrlSystem)
        {
            _reservedTime = activateTime;
            StartStation = fromNode;
            EndStation = toNode;
            // ctrlSystem must not be null, because its Name is read into CSName.
            SubCS = ctrlSystem;
            CSName = ctrlSystem.Name;
        }
    }
}
