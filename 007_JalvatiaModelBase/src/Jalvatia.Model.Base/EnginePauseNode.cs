/*
 * Holds the simulation thread while a pause flag is set. When this setting node fires, it raises
 * PauseSetting if IsPause is still false, flushes the result logs and stops the
 * SetAccelerationTimeNode stopwatch. It then checks IsPause every 50 ms until another thread
 * clears it, and restarts that stopwatch.
 */
using Logger;
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Threading;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class EnginePauseNode : SettingNode
    {
        /// <summary>
        /// Read in a loop by Pausing; the calling thread stays blocked for as long as this is true.
        /// </summary>
        public bool IsPause;
        public bool CreatedPauseSetting;
        public event EventHandler PauseSetting;

        public EnginePauseNode(bool isUse) : base(isUse)
        {
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
        }
        protected override void SettingFunc(Time simTime)
        {
            PauseSim();
        }

        private void PauseSim()
        {
            Pausing();
        }

        private void Pausing()
        {
            try
            {
                if (PauseSetting != null && !IsPause)
                    PauseSetting(this, null);

                // Results are flushed before the wait, so the database holds everything logged up
                // to the pause.
                ModelManager.Instance.SimResultDBManager.UploadLogWithTransaction();
                // Stopping the pacing stopwatch keeps the paused wall time out of the next
                // CheckSimulationTime interval, where it would otherwise count as lag.
                ModelManager.Instance.SetAccelerationTimeNode.stopwatch.Stop();

                while (IsPause)
                {
                    Thread.Sleep(50);
                }

                ModelManager.Instance.SetAccelerationTimeNode.stopwatch.Start();
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return;
            }
        }
    }
}
