/*
 * Records one part's pass through a process step with six stamps (WIP arrival, assignment,
 * track-in, step start, step end, track-out), each kept both as a simulation Time and as a
 * DateTime. The read-only duration properties subtract consecutive DateTime stamps, so each covers
 * one stage and together they chain from WipStartDateTime to TrackOutDateTime; the Time values
 * take no part in them.
 */
using System;
using System.ComponentModel;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class EqpPlan
    {
        public uint StepID { get; set; }
        public string StepName { get; set; }
        public uint EqpID { get; set; }
        public string EqpName { get; set; }
        public uint PartID { get; set; }
        public string PartName { get; set; }

        /// <summary>
        /// Overwritten on every TotalTime read, so it holds the unclamped result of the last read.
        /// </summary>
        public double _totalTime { get; set; }

        /// <summary>
        /// WIP 가 들어온 시간
        /// </summary>
        public Time WipStartTime { get; set; }
        public DateTime WipStartDateTime { get; set; }

        /// <summary>
        /// Assign 받은 시간
        /// </summary>
        public Time AssignedTime { get; set; }
        public DateTime AssignedDateTime { get; set; }
        public Time TrackInTime { get; set; }
        public DateTime TrackInDateTime { get; set; }

        /// <summary>
        /// Step Start Time
        /// </summary>
        public Time StepStartTime { get; set; }
        public DateTime StepStartDateTime { get; set; }

        /// <summary>
        /// Step End Time
        /// </summary>
        public Time StepEndTime { get; set; }
        public DateTime StepEndDateTime { get; set; }
        public Time TrackOutTime { get; set; }
        public DateTime TrackOutDateTime { get; set; }

        public EQP_PLAN_STATE State { get; set; }

        /// <summary>
        /// Rounds to a tenth of a second and clamps below at zero: an assignment 5.26 s after WIP
        /// start gives 5.3. A later stamp still at default(DateTime) while the earlier one is set
        /// makes the difference negative, so the property reads 0.
        /// </summary>
        [Browsable(true)]
        public double QueuedTime
        {
            get
            {
                double duration = Math.Round((AssignedDateTime - WipStartDateTime).TotalSeconds, 1);
                if (duration > 0)
                    return duration;
                else
                    return 0;
            }
        }
        [Browsable(true)]
        public double ImportingTime
        {
            get
            {
                // Same rounding and clamping as QueuedTime, over assignment to track-in.
                double duration = Math.Round((TrackInDateTime - AssignedDateTime).TotalSeconds, 1);
                if (duration > 0)
                    return duration;
                else
                    return 0;
            }
        }

        [Browsable(true)]
        public double StepWaitingTime
        {
            get
            {
                // Covers track-in to step start.
                double duration = Math.Round((StepStartDateTime - TrackInDateTime).TotalSeconds, 1);
                if (duration > 0)
                    return duration;
                else
                    return 0;
            }
        }
        [Browsable(true)]
        public double ProcessingTime
        {
            get
            {
                // Covers step start to step end.
                double duration = Math.Round((StepEndDateTime - StepStartDateTime).TotalSeconds, 1);
                if (duration > 0)
                    return duration;
                else
                    return 0;
            }
        }
        [Browsable(true)]
        public double ExportingTime
        {
            get
            {
                // Covers step end to track-out.
                double duration = Math.Round((TrackOutDateTime - StepEndDateTime).TotalSeconds, 1);
                if (duration > 0)
                    return duration;
                else
                    return 0;
            }
        }

        [Browsable(true)]
        [DisplayName("Total Time(s)")]
        public double TotalTime
        {
            get
            {
                // Not rounded, unlike the stage durations, so it can differ slightly from the sum
                // of the five rounded stages.
                _totalTime = (TrackOutDateTime - WipStartDateTime).TotalSeconds;
                if (_totalTime > 0)
                    return _totalTime;
                else
                    return 0;
            }
        }
        /// <summary>
        /// A plan made without equipment starts in WIP; EqpID stays 0 and EqpName null.
        /// </summary>
        public EqpPlan(uint stepID, string stepName, uint partID, string partName)
        {
            StepID = stepID;
            StepName = stepName;
            PartID = partID;
            PartName = partName;
            State = EQP_PLAN_STATE.WIP;
        }

        /// <summary>
        /// A plan made with equipment starts directly in ASSIGNED.
        /// </summary>
        public EqpPlan(uint stepID, string stepName, uint eqpID, string eqpName, uint partID, string partName)
        {
            StepID = stepID;
            StepName = stepName;
            EqpID = eqpID;
            EqpName = eqpName;
            PartID = partID;
            PartName = partName;
            State = EQP_PLAN_STATE.ASSIGNED;
        }
    }
}
