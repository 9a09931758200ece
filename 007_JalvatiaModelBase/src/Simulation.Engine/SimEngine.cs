/*
 * Runs a discrete-event simulation through one process-wide instance. Start resets the clock,
 * clears the calendar and sets RUNNING on the caller's thread. Run then works on a long-running
 * task: it initializes every node, then repeatedly takes the earliest event up to the end time,
 * sets TimeNow to it and calls that event's node. The loop ends when another thread sets
 * ENGINE_STOP, or when the calendar yields nothing, which moves the clock to the end time and
 * marks ENGINE_END. Exceptions from initialization or event handling are logged, and the run goes
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Simulation.Engine
{
    public enum ENGINE_STATE
    {
        ENGINE_STOP,
        RUN,
        /// <summary>
        /// RUNNING is an alias of RUN, so the two names compare equal.
        /// </summary>
        RUNNING = RUN,
        ENGINE_END,
    }

    /// <summary>
    /// 이산 사건 시뮬레이션 엔진
    /// 가장 이른 이벤트부터 (같은 시간이면 등록 순서로) node.InternalFunction(time, port)를 호출
    /// </summary>
    public class SimEngine
    {
        private static readonly SimEngine _instance = new SimEngine();

        public static SimEngine Instance => _instance;

        private EventCalendar _eventCalender = new EventCalendar();
        private Time _timeNow;
        private Time _simEndTime;
        /// <summary>
        /// Marked volatile so that a stop set from another thread is read fresh by the run loop on
        /// its next pass.
        /// </summary>
        private volatile ENGINE_STATE _engineState = ENGINE_STATE.ENGINE_STOP;

        public EventCalendar EventCalender => _eventCalender;

        /// <summary>
        /// 현재 시뮬레이션 시간 (초)
        /// </summary>
        public Time TimeNow => _timeNow;

        /// <summary>
        /// 시뮬레이션 종료 시간 (초): 이 시간을 넘는 이벤트는 처리하지 않음
        /// </summary>
        public Time SimEndTime => _simEndTime;

        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        /// <summary>
        /// Gives the calendar date of the current simulation time; for example, a start of 08:00
        /// and a TimeNow of 90 give 08:01:30.
        /// </summary>
        public DateTime SimDateTime => StartDateTime.AddSeconds(_timeNow.TotalSeconds);

        public ENGINE_STATE EngineState
        {
            get { return _engineState; }
            set { _engineState = value; }
        }

        /// <summary>
        /// 시뮬레이션 시작: 달력을 비우고 작업 스레드에서 nodes를 초기화(InitializeNode)한 뒤 이벤트를 처리
        /// ENGINE_STOP이 되면 멈추고, 이벤트가 없거나 종료 시간을 넘으면 ENGINE_END
        /// </summary>
        public Task Start(IEnumerable<SimNode> nodes, DateTime startDateTime, DateTime endDateTime)
        {
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            // The end time is the span's TotalSeconds; a one-day span gives 86400.
            _simEndTime = (Time)(endDateTime - startDateTime);
            _timeNow = 0;
            _eventCalender.Clear();
            _engineState = ENGINE_STATE.RUNNING;

            // Copied into a list before the task starts, so the caller's sequence is enumerated
            // once, on the caller's thread.
            List<SimNode> lstNode = nodes.ToList();
            return Task.Factory.StartNew(() => Run(lstNode), TaskCreationOptions.LongRunning);
        }

        private void Run(List<SimNode> nodes)
        {
            foreach (var node in nodes)
            {
                try
                {
                    node.InitializeNode(_eventCalender);
                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }

            while (_engineState != ENGINE_STATE.ENGINE_STOP)
            {
                Event evt = _eventCalender.NextEvent(_simEndTime);
                if (evt == null)
                {
                    // Checked again so that a stop requested while NextEvent ran is not
                    // overwritten by ENGINE_END.
                    if (_engineState != ENGINE_STATE.ENGINE_STOP)
                    {
                        _timeNow = _simEndTime;
                        _engineState = ENGINE_STATE.ENGINE_END;
                    }
                    break;
                }

                // Set before the call, so the node sees TimeNow equal to the time of the event it
                // is handling.
                _timeNow = evt.Time;
                try
                {
                    evt.NodeCore.InternalFunction(evt.Time, evt.Port);
                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }
        }
    }
}
