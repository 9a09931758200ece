/*
 * Runs the shared Simulator twice with one node that schedules itself every 60 s. SimEndEvt must
 * fire only when the clock reaches the end time, not when the run is stopped early, while the
 * toggle-switch event fires for both runs. The handlers are removed in finally, since the
 * Simulator is a singleton shared across the collection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Jalvatia.Simulation.UI;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Simulation
{
    [Collection("SimEngine")]
    public class SimulatorTests
    {
        private static readonly DateTime Start = new DateTime(2024, 1, 1, 8, 0, 0);

        /// <summary>Handles an event every minute; at stopAt seconds it stops the engine as the control panel's Stop does.</summary>
        private class TickNode : SimNode
        {
            private readonly double _stopAt;

            public TickNode(double stopAt) : base(1, "Tick")
            {
                _stopAt = stopAt;
            }

            public override void InitializeNode(EventCalendar evtCal)
            {
                base.InitializeNode(evtCal);
                // Seeds the first event at time 0; each handled event then schedules the next one
                // 60 s later on the same port.
                EvtCalendar.AddEvent(0, this, new SimPort(1));
            }

            public override void InternalFunction(Time simTime, SimPort port)
            {
                base.InternalFunction(simTime, port);
                // With double.MaxValue the node never stops, so the run ends at its one-hour limit
                // of 3600 s; with 600 it stops the engine on the tick at 600 s.
                if (simTime.TotalSeconds >= _stopAt)
                    SimEngine.Instance.EngineState = ENGINE_STATE.ENGINE_STOP;
                else
                    EvtCalendar.AddEvent(simTime + 60, this, port);
            }
        }

        [Fact]
        public async Task Run_RaisesSimEndOnlyWhenTheRunReachesItsEndTime()
        {
            int ended = 0, toggled = 0;
            EventHandler onEnd = (s, e) => ended++;
            EventHandler onToggle = (s, e) => toggled++;
            Simulator.Instance.SimEndEvt += onEnd;
            Simulator.Instance.ChangetoggleSwitchEvt += onToggle;
            try
            {
                // 3600 s is Start plus one hour, a whole number of 60 s ticks.
                await Simulator.Instance.Run(new List<SimNode> { new TickNode(double.MaxValue) }, Start, Start.AddHours(1));
                Assert.Equal(1, ended);
                Assert.Equal(3600.0, SimEngine.Instance.TimeNow.TotalSeconds);

                await Simulator.Instance.Run(new List<SimNode> { new TickNode(600) }, Start, Start.AddHours(1));
                // ended stays at 1 because the stopped run raised no SimEndEvt, and the clock is
                // left at 600 s, where the stop happened.
                Assert.Equal(1, ended);
                Assert.Equal(600.0, SimEngine.Instance.TimeNow.TotalSeconds);
                Assert.Equal(2, toggled);
            }
            finally
            {
                Simulator.Instance.SimEndEvt -= onEnd;
                Simulator.Instance.ChangetoggleSwitchEvt -= onToggle;
            }
        }
    }
}
