/*
 * Measures how fast simulated time runs against wall-clock time. At each update it divides the
 * update interval in seconds by the wall seconds since the previous update, and stores the ratio,
 * rounded to one decimal, in ModelManager.Instance.AccelerationRate.
 */
using Logger;
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Diagnostics;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MeasureAccelerationTimeNode : UpdateNode
    {
        [JsonIgnore]
        public Stopwatch stopwatch = new Stopwatch();
        public MeasureAccelerationTimeNode(double updateTime, bool isUse) : base(updateTime, isUse)
        {
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            stopwatch.Start();
        }
        protected override void UpdatingFunc(Time simTime)
        {
            CheckAccelerationTime();
        }

        private void CheckAccelerationTime()
        {
            try
            {
                stopwatch.Stop();
                // Example: UpdateTimeSec 1 with 5,000,000 elapsed ticks at a Frequency of
                // 10,000,000 (0.5 s) gives 2.0.
                double rate = Math.Round((UpdateTimeSec * Stopwatch.Frequency) / Convert.ToDouble(stopwatch.ElapsedTicks), 1);
                ModelManager.Instance.AccelerationRate = rate;

                // Restart zeroes and resumes the stopwatch, so each rate covers one update
                // interval; the first interval is timed from InitializeNode.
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
