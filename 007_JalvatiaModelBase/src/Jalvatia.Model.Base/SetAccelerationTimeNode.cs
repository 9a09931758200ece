/*
 * Throttles the simulation so that each update interval takes at least UpdateTimeSec divided by
 * ModelManager.Instance.AnimationSpeedRate seconds of wall time. At each update it compares that
 * target with the ticks stopwatch measured since the previous update and busy-waits any remainder.
 * Shortfall or overshoot is carried in Queue into the next interval. EnginePauseNode stops and
 * restarts stopwatch around a pause.
 */
using Logger;
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SetAccelerationTimeNode : UpdateNode
    {
        [JsonIgnore]
        public Stopwatch stopwatch;
        [JsonIgnore]
        public Stopwatch sleepStopwatch;
        long _queue;
        bool _changeRate = false;
        bool _restart = false;

        public SetAccelerationTimeNode(double updateTime, bool isUse) : base(updateTime, isUse)
        {
            stopwatch = new Stopwatch();
            sleepStopwatch = new Stopwatch();
        }

        public long Queue
        {
            get { return _queue; }
            set { _queue = value; }
        }

        public bool ChangeRate
        {
            get { return _changeRate; }
            set { _changeRate = value; }
        }

        public bool Restart
        {
            get { return _restart; }
            set { _restart = value; }
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
        }
        protected override void UpdatingFunc(Time simTime)
        {
            CheckSimulationTime();
        }

        private void CheckSimulationTime()
        {
            try
            {
                // Setting ChangeRate drops carried ticks, so lag built up under the old rate does
                // not shorten intervals at the new one.
                if (ChangeRate)
                {
                    Queue = 0;
                    ChangeRate = false;
                }

                stopwatch.Stop();
                // Example: UpdateTimeSec 1, AnimationSpeedRate 2 and Frequency 10,000,000 give a
                // target of 5,000,000 ticks. With 3,000,000 elapsed and Queue 0, calc is 2,000,000
                // ticks to wait. With 6,000,000 elapsed, calc is -1,000,000, which is kept in
                // Queue and taken off the next interval.
                long calc = (long)(UpdateTimeSec * Stopwatch.Frequency / ModelManager.Instance.AnimationSpeedRate - stopwatch.ElapsedTicks) + Queue;

                Queue = 0;
                if (calc < 0)
                    Queue = calc;
                else
                {
                    sleepStopwatch.Restart();
                    while (sleepStopwatch.ElapsedTicks < calc) { }
                    // Ticks spun past calc are subtracted, so the next interval is shortened by
                    // the overshoot.
                    Queue = Queue - (sleepStopwatch.ElapsedTicks - calc);
                    sleepStopwatch.Stop();
                }

                stopwatch.Restart();
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return;
            }
        }
    }
}
