/*
 * Runs simulation work through the engine's event calendar, with two base node kinds that each
 * call a hook and three subclasses that fill those hooks. UpdateNode puts an event for itself on
 * the calendar, runs UpdatingFunc when the event fires and then books the next event UpdateTimeSec
 * later. The private flag keeps it to a single pending event at a time. SettingNode instead calls
 * SettingFunc on each event or message it gets while IsUse is on. The subclasses use these hooks
 * to refresh animation poses, stop the engine and end the warm-up.
 */
using Newtonsoft.Json;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// A node that runs UpdatingFunc every UpdateTimeSec seconds of simulated time while IsUse is on.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UpdateNode : SimNode
    {
        /// <summary>
        /// Set while an event for this node waits on the calendar, so OnEvent during that wait adds
        /// no second event.
        /// </summary>
        private bool _isScheduled;

        public UpdateNode(double updateTime, bool isUse) : base(ModelManager.Instance.GetNodeAbleID)
        {
            UpdateTimeSec = updateTime;
            InitializeUpdateTime = updateTime;
            IsUse = isUse;
        }

        /// <summary>
        /// Defaults to one update per simulated second.
        /// </summary>
        public UpdateNode(bool isUse) : this(1, isUse)
        {
        }

        public double UpdateTimeSec { get; set; }

        public double InitializeUpdateTime { get; set; }

        public bool IsUse { get; set; }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            // Cleared because the freshly initialized calendar holds none of the earlier events.
            _isScheduled = false;
            if (IsUse)
                Schedule(SimEngine.Instance.TimeNow);
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            // Cleared before Schedule below, which would otherwise return without booking the next
            // event.
            _isScheduled = false;
            if (!IsUse)
                return;

            UpdatingFunc(simTime);
            // With UpdateTimeSec 1 and SimEndTime 10, the event at 10 still runs, but no event at
            // 11 is booked.
            if (simTime + UpdateTimeSec <= SimEngine.Instance.SimEndTime)
                Schedule(simTime + UpdateTimeSec);
        }

        protected virtual void UpdatingFunc(Time simTime)
        {
        }

        public void OnEvent()
        {
            IsUse = true;
            // EvtCalendar is null before InitializeNode, which schedules the node itself when
            // IsUse is on.
            if (EvtCalendar != null)
                Schedule(SimEngine.Instance.TimeNow);
        }

        public void OffEvent()
        {
            // A pending event still fires once, returns at the IsUse check and books no further
            // event.
            IsUse = false;
        }

        private void Schedule(Time time)
        {
            if (_isScheduled)
                return;
            _isScheduled = true;
            EvtCalendar.AddEvent(time, this, new SimPort(0, this));
        }
    }

    /// <summary>
    /// A node that runs SettingFunc when an event or a message reaches it (pause, stop, end of warm-up).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SettingNode : SimNode
    {
        public SettingNode(bool isUse) : base(ModelManager.Instance.GetNodeAbleID)
        {
            IsUse = isUse;
        }

        public bool IsUse { get; set; }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            // Both handlers run SettingFunc, whether the node scheduled its own event or another
            // node sent it a message.
            if (IsUse)
                SettingFunc(simTime);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
            if (IsUse)
                SettingFunc(simTime);
        }

        protected virtual void SettingFunc(Time simTime)
        {
        }
    }

    /// <summary>Updates the positions of the animated nodes (ModelManager.UpdateAnimationPose) every UpdateTimeSec.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnimationNode : UpdateNode
    {
        public AnimationNode(double updateTime, bool isUse) : base(updateTime, isUse)
        {
        }

        protected override void UpdatingFunc(Time simTime)
        {
            ModelManager.Instance.UpdateAnimationPose();
        }
    }

    /// <summary>Stops the run: the stop event the UI sends at TimeNow reaches it.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EngineStopNode : SettingNode
    {
        public EngineStopNode(bool isUse) : base(isUse)
        {
        }

        protected override void SettingFunc(Time simTime)
        {
            SimEngine.Instance.EngineState = ENGINE_STATE.ENGINE_STOP;
        }
    }

    /// <summary>Warm-up: results are not recorded while IsWarmUp; its event ends the warm-up.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EngineWarmUpNode : SettingNode
    {
        public EngineWarmUpNode(bool isUse) : base(isUse)
        {
            // Warm-up applies only to a node in use.
            IsWarmUp = isUse;
        }

        public bool IsWarmUp { get; set; }

        protected override void SettingFunc(Time simTime)
        {
            IsWarmUp = false;
        }
    }
}
