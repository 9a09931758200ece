/*
 * On each update, walks every vehicle of every VCS in FactoryManager.Instance.MCS.DicVSubCs. For a
 * vehicle not marked IsStoped whose last movement segment ended more than 15 time units before the
 * engine's current time, it delivers an external event through a SimPort built with port number 25
 * at the current simulation time.
 */
using Simulation.Engine;
using System.Linq;

namespace Jalvatia.Model.Base
{
    public class UpdateActivateStopOHTNode : UpdateNode
    {
        /// <summary>
        /// The default of 15 is replaced by the constructor's updateTime.
        /// </summary>
        public double InitializeUpdateTime = 15;

        public UpdateActivateStopOHTNode(double updateTime, bool isUse) : base(updateTime, isUse)
        {
            InitializeUpdateTime = updateTime;
        }

        protected override void UpdatingFunc(Time simTime)
        {
            ActivateStopOHT(simTime);
        }

        private void ActivateStopOHT(Time simTime)
        {
            foreach (var sub in FactoryManager.Instance.MCS.DicVSubCs.Values)
            {
                var vcs = sub as VCS;
                if (vcs == null)
                    continue;

                foreach (var vehicle in vcs.Vehicles)
                {
                    // Last throws InvalidOperationException if a vehicle has no PosDatas.
                    PosData posData = vehicle.PosDatas.Last();

                    if (SimEngine.Instance.TimeNow - 15 > posData._endTime && !vehicle.IsStoped)
                    {
                        SimPort port = new SimPort(25, vehicle);
                        port.Time = simTime;
                        vehicle.ExternalFunction(simTime, port);
                    }
                }
            }
        }
    }
}
