/*
 * On each periodic update, flushes buffered simulation result logs to the result database through
 * UploadLogWithTransaction. An exception is written to the error log and swallowed, so the node
 * keeps firing and the next update tries again.
 */
using Logger;
using Newtonsoft.Json;
using Jalvatia.Database;
using Simulation.Engine;
using System;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ResultSaveNode : UpdateNode
    {
        public System.Data.SQLite.SQLiteTransaction transaction;
        private const int CommitThreshold = 100;
        public ResultSaveNode(double updateTime, bool isUse) : base(updateTime, isUse)
        {
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
        }
        protected override void UpdatingFunc(Time simTime)
        {
            try
            {
                ModelManager.Instance.SimResultDBManager.UploadLogWithTransaction();
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return;
            }
        }
    }
}
