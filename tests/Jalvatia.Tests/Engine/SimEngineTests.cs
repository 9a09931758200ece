/*
 * Drives the SimEngine singleton with a recording node to check event order, the end time,
 * stopping while paused, removal of queued events, and Time arithmetic. RecordNode queues its
 * StartEvents when the engine initializes it, then logs the engine clock and port type for each
 * event it handles. After that it calls OnEvent, through which a test can queue, block or remove
 * events from inside the engine's run. Run starts the engine on one node from Start over the given
 * hours and fails the test if the returned task has not finished within ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Engine
{
    /// <summary>
    /// Tests in the same named collection never run at the same time, so they do not drive the
    /// singleton engine concurrently.
    /// </summary>
    [Collection("SimEngine")]
    public class SimEngineTests
    {
        private static readonly DateTime Start = new DateTime(2024, 1, 1, 8, 0, 0);

        /// <summary>Records (time, port type) of every event it handles; schedules its start events.</summary>
        private class RecordNode : SimNode
        {
            public List<Tuple<double, int>> Handled = new List<Tuple<double, int>>();
            public List<Tuple<double, int>> StartEvents = new List<Tuple<double, int>>();
            public Action<Time, SimPort> OnEvent;

            public RecordNode(uint id) : base(id, "Record" + id)
            {
            }

            public override void InitializeNode(EventCalendar evtCal)
            {
                // The base call comes first because the loop then queues through EvtCalendar; each
                // start event goes in at its time in seconds with a port of the given type.
                base.InitializeNode(evtCal);
                foreach (var item in StartEvents)
                    EvtCalendar.AddEvent(item.Item1, this, new SimPort(item.Item2));
            }

            public override void InternalFunction(Time simTime, SimPort port)
            {
                base.InternalFunction(simTime, port);
                // The logged time is the engine's TimeNow, not the simTime argument, so the
                // asserts check the clock the engine has reached.
                Handled.Add(Tuple.Create(SimEngine.Instance.TimeNow.TotalSeconds, port.PortType));
                OnEvent?.Invoke(simTime, port);
            }
        }

        private static void Run(SimNode node, double hours)
        {
            var task = SimEngine.Instance.Start(new[] { node }, Start, Start.AddHours(hours));
            Assert.True(task.Wait(10000));
        }

        [Fact]
        public void Run_HandlesEventsInTimeOrderAndFifoAtEqualTimes()
        {
            var node = new RecordNode(1);
            node.StartEvents.AddRange(new[] { Tuple.Create(30.0, 3), Tuple.Create(5.0, 1), Tuple.Create(double.PositiveInfinity, 8), Tuple.Create(19.99, 9), Tuple.Create(30.0, 4), Tuple.Create(5.0, 2) });
            // an event at an unreachable time never runs; one scheduled at the current time runs after those already waiting at it
            node.OnEvent = (t, port) =>
            {
                if (port.PortType == 1)
                    node.EvtCalendar.AddEvent(SimEngine.Instance.TimeNow, node, new SimPort(7));
            };

            Run(node, 1);

            // Trace: at 5 s ports 1 and 2 wait in the order queued; handling 1 queues 7 at 5 s
            // behind 2. Then 9 runs at 19.99 s, and 3 and 4 at 30 s in queue order, while 8 at
            // infinity lies past the one-hour end.
            Assert.Equal(new[] { 1, 2, 7, 9, 3, 4 }, node.Handled.Select(x => x.Item2));
            Assert.Equal(new[] { 5.0, 5.0, 5.0, 19.99, 30.0, 30.0 }, node.Handled.Select(x => x.Item1));
            Assert.Equal(ENGINE_STATE.ENGINE_END, SimEngine.Instance.EngineState);
        }

        [Fact]
        public void Run_SelfReschedulingNodeStopsAtSimEndTime()
        {
            var node = new RecordNode(2);
            node.StartEvents.Add(Tuple.Create(0.0, 1));
            // Each event queues the next one 1800 s later, so only the end time stops this chain.
            node.OnEvent = (t, port) => node.EvtCalendar.AddEvent(t + 1800, node, port);

            Run(node, 2);

            // Two hours is 7200 s: the event exactly at the end time still runs, the one it queues
            // for 9000 s does not, and the engine's date then equals Start plus two hours.
            Assert.Equal(new[] { 0.0, 1800, 3600, 5400, 7200 }, node.Handled.Select(x => x.Item1));
            Assert.Equal(7200.0, SimEngine.Instance.SimEndTime.TotalSeconds);
            Assert.Equal(Start.AddHours(2), SimEngine.Instance.SimDateTime);
            Assert.Equal(ENGINE_STATE.ENGINE_END, SimEngine.Instance.EngineState);
        }

        [Fact]
        public void Stop_WhilePaused_EmptiesCalendarAndNoLaterEventRuns()
        {
            bool isPause = true;
            var pausing = new ManualResetEventSlim();
            var node = new RecordNode(3);
            var stopNode = new RecordNode(4);
            // Ports 2 and 3 at 20 s and 500 s fall well inside the hour, so only the stop keeps
            // them from running.
            node.StartEvents.AddRange(new[] { Tuple.Create(10.0, 1), Tuple.Create(20.0, 2), Tuple.Create(500.0, 3) });
            // like EnginePauseNode: the handler holds the engine's thread while paused
            node.OnEvent = (t, port) =>
            {
                if (port.PortType != 1)
                    return;
                // Signals the test thread, then holds the engine's thread in this loop until
                // isPause is cleared.
                pausing.Set();
                while (isPause)
                    Thread.Sleep(5);
            };

            var task = SimEngine.Instance.Start(new SimNode[] { node, stopNode }, Start, Start.AddHours(1));
            Assert.True(pausing.Wait(10000));

            // as SimControlForm's stop button does
            SimEngine.Instance.EventCalender.AddEvent(SimEngine.Instance.TimeNow, stopNode, new SimPort(105));
            // The stop state is set before the handler is released and the calendar cleared. The
            // asserts then require that only port 1 ran, that the calendar stays empty and that
            // the clock stays at the 10 s of the paused event.
            SimEngine.Instance.EngineState = ENGINE_STATE.ENGINE_STOP;
            isPause = false;
            SimEngine.Instance.EventCalender.DicEvt.Clear();

            Assert.True(task.Wait(10000));
            Assert.Equal(new[] { 1 }, node.Handled.Select(x => x.Item2));
            Assert.Empty(SimEngine.Instance.EventCalender.DicEvt);
            Assert.Equal(ENGINE_STATE.ENGINE_STOP, SimEngine.Instance.EngineState);
            Assert.Equal(10.0, SimEngine.Instance.TimeNow.TotalSeconds);
        }

        [Fact]
        public void RemovedEventsNeverRun()
        {
            var node = new RecordNode(5);
            node.StartEvents.Add(Tuple.Create(0.0, 1));
            node.OnEvent = (t, port) =>
            {
                if (port.PortType != 1)
                    return;
                // AddEvent2 returns the queued Event, which RemoveEvent and the search below need;
                // port 3, queued with AddEvent at the same 25 s, is the only one of the three to
                // run.
                Event removed = node.EvtCalendar.AddEvent2(t + 25, node, new SimPort(2));
                node.EvtCalendar.AddEvent(t + 25, node, new SimPort(3));
                Event cut = node.EvtCalendar.AddEvent2(t + 39.5, node, new SimPort(4));
                node.EvtCalendar.RemoveEvent(removed);

                // as Machine.RemoveCurEvt does: find the event in its 10-second slot
                int idx = (int)(Math.Floor((float)((float)cut.Time / 10)));
                for (int i = node.EvtCalendar.DicEvt[idx].Count - 1; i >= 0; i--)
                {
                    if (node.EvtCalendar.DicEvt[idx][i].NodeCore.ID == cut.NodeCore.ID && node.EvtCalendar.DicEvt[idx][i].Time == cut.Time
                        && node.EvtCalendar.DicEvt[idx][i].Port.PortType == cut.Port.PortType)
                    {
                        node.EvtCalendar.DicEvt[idx].RemoveAt(i);
                        break;
                    }
                }
            };

            Run(node, 1);

            Assert.Equal(new[] { 1, 3 }, node.Handled.Select(x => x.Item2));
        }

        [Fact]
        public void Time_ArithmeticAndComparisonWithNumbers()
        {
            // Time is assigned from an int here and compared with ints, doubles and floats below,
            // so it mixes with plain numbers in arithmetic and comparison.
            Time t = 90;
            Assert.Equal(95.5, (t + 5.5).TotalSeconds);
            Assert.Equal(60.0, (t - 30).TotalSeconds);
            // Subtracting zero leaves 90 s, which is 1.5 minutes.
            Assert.Equal(1.5, (t - (Time)0.0).TotalMinutes);
            Assert.True(t < 100 && t > 5.0 && t >= 90 && t <= 90f && t == 90 && t != 91);
            // 270 / 90 gives 3, and below 90 / 10 gives 9 once Time is cast to float.
            double rate = 270.0 / t;
            Assert.Equal(3.0, rate);
            Assert.Equal(9, (int)((float)t / 10));
            // The TimeSpan from 8:00 to 9:00 casts to Time as 3600 seconds.
            Assert.Equal(3600.0, ((Time)(new DateTime(2024, 1, 1, 9, 0, 0) - Start)).ToSecond());
            // CompareTo gives -1 when the other time is later.
            Assert.Equal(-1, t.CompareTo(t + 1));
        }
    }
}
