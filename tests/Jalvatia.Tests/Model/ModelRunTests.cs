/*
 * Builds small models directly in ModelManager, runs the shared simulation engine for one
 * simulated minute, and checks when and where a part ends up. PartSource holds a part from
 * initialization and, at OfferTime, hands it as an ARRIVE to the node its link leads to. TimedSink
 * records the time of its Enter. RunThrough wires source, node and sink with links, connects them
 * and starts the engine. The remaining tests check node type discovery and integrity logs.
 */
using System;
using System.Linq;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Model
{
    using Link = Jalvatia.Model.Base.Link;

    /// <summary>
    /// The engine is one shared instance, so the tests that run it sit in one collection and run
    /// one at a time.
    /// </summary>
    [Collection("SimEngine")]
    public class ModelRunTests
    {
        private static readonly DateTime Start = new DateTime(2024, 1, 1, 8, 0, 0);

        /// <summary>Holds one part and offers it (ARRIVE) to the node it is linked to at OfferTime.</summary>
        private class PartSource : TXNode
        {
            public Part Part;
            public Time OfferTime;

            public PartSource(uint id) : base(id, "Source" + id)
            {
            }

            public override void InitializeNode(EventCalendar evtCal)
            {
                base.InitializeNode(evtCal);
                // Part must be set before the engine initializes the node; RunThrough assigns it
                // before Start.
                EnteredObjects.Add(Part);
                // Schedules the source's own event at OfferTime; the engine passes it back through
                // InternalFunction.
                EvtCalendar.AddEvent(OfferTime, this, new SimPort(999, Part, this));
            }

            public override void InternalFunction(Time simTime, SimPort port)
            {
                base.InternalFunction(simTime, port);
                // The next node is found through the links that ConnectLinks resolved, so a source
                // without an outgoing link has nowhere to offer its part.
                GetNextTXNode().ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ARRIVE, Part, this));
            }
        }

        /// <summary>Remembers when the part entered it.</summary>
        private class TimedSink : Complete
        {
            /// <summary>
            /// Stays -1 until the part enters, so a sink that was never reached can't pass for time
            /// 0.
            /// </summary>
            public double EnteredAt = -1;

            public TimedSink(uint id) : base(id, "Sink" + id)
            {
            }

            protected override void Enter(Time simTime, SimPort port)
            {
                base.Enter(simTime, port);
                EnteredAt = simTime;
            }
        }

        private static Link AddLink(ModelManager model, SimNode from, SimNode to)
        {
            // Only the end IDs are set here; ConnectLinks resolves them into nodes once everything
            // has been added.
            var link = new Link(model.GetNodeAbleID, "Link" + from.ID + "_" + to.ID) { FromID = from.ID, ToID = to.ID };
            model.AddNode(link);
            return link;
        }

        /// <summary>A source offers a Tray at 5 s to node, linked on to a sink; a minute's run.</summary>
        private static (TimedSink sink, Part part) RunThrough(ModelManager model, TXNode node)
        {
            var source = new PartSource(model.GetNodeAbleID) { OfferTime = 5 };
            var sink = new TimedSink(model.GetNodeAbleID);
            model.AddNode(node);
            model.AddNode(source);
            model.AddNode(sink);
            AddLink(model, source, node);
            AddLink(model, node, sink);
            model.ConnectLinks();
            source.Part = new Part("Tray");
            model.AddPart(source.Part, source.Part.Name, new PVector3(0, 0, 0));

            // Blocks for at most 10 s of real time while the 60 s run proceeds; the tests then
            // read EngineState and the sink.
            SimEngine.Instance.Start(model.SimNodes.Values.ToList(), Start, Start.AddSeconds(60)).Wait(10000);
            return (sink, source.Part);
        }

        [Fact]
        public void SourceConveyorSink_ThePartRunsTheBeltAtItsSpeed()
        {
            var model = new ModelManager();
            var start = new TransportPoint(model.GetNodeAbleID, "Start") { PosVec3 = new PVector3(0, 0, 0) };
            var end = new TransportPoint(model.GetNodeAbleID, "End") { PosVec3 = new PVector3(10000, 0, 0) };
            model.AddNode(start);
            model.AddNode(end);
            var conveyor = new Conveyor(model.GetNodeAbleID, "Conveyor", 10, start, end, CONVEYOR_TYPE.GENERAL, CONVEYOR_MOVE_TYPE.BELT,
                0, 0, 0, 0, 500, PART_ATTACHMENT.RIGID) { Speed = 1000 };

            var (sink, part) = RunThrough(model, conveyor);

            Assert.Equal(ENGINE_STATE.ENGINE_END, SimEngine.Instance.EngineState);
            // offered at 5 s, 10 m of belt at 1 m/s
            Assert.Equal(15, sink.EnteredAt);
            Assert.Same(sink, part.CurTXNode);
            // The part has left the belt and is held only by the sink.
            Assert.Empty(conveyor.EnteredObjects);
            Assert.Contains(part, sink.EnteredObjects);
        }

        [Fact]
        public void Stacker_HoldsThePartForItsBundleSettingsTimes()
        {
            var model = new ModelManager();
            var stacker = new Stacker(model.GetNodeAbleID, "Stacker");
            stacker.SplitBundleList("Tray,1,4,1.5,0.5,2.5"); // part, count, capacity, exit, ready and assemble time

            var sink = RunThrough(model, stacker).sink;

            // The part is offered at 5 s, then adds ready 0.5 s, assemble 2.5 s and exit 1.5 s,
            // giving 9.5 s.
            Assert.Equal(5 + 0.5 + 2.5 + 1.5, sink.EnteredAt);
        }

        [Fact]
        public void NodeTypes_AreFoundInModelBase_WithoutTheOptionalAssemblies()
        {
            var types = TypeDefine.SimNodeTypes;

            Assert.Contains(typeof(Complete), types);
            Assert.Contains(typeof(Link), types);
            // Part is not a node type, and SettingNode is not among the insertable types.
            Assert.DoesNotContain(typeof(Part), types);
            Assert.DoesNotContain(typeof(SettingNode), TypeDefine.InsertableSimNodeTypes);
        }

        [Fact]
        public void CheckIntegrities_FlagsOnlyTheUnlinkedNode()
        {
            var model = new ModelManager();
            // No part or offer time is needed, because this model is only checked, not run.
            var source = new PartSource(model.GetNodeAbleID);
            var sink = new Complete(model.GetNodeAbleID, "Sink");
            var lonely = new Complete(model.GetNodeAbleID, "Lonely");
            model.AddNode(source);
            model.AddNode(sink);
            model.AddNode(lonely);
            AddLink(model, source, sink);
            model.ConnectLinks();

            var logs = model.CheckIntegrities();

            // There is exactly one log: the source and sink are linked, so only Lonely lacks a
            // link.
            var log = Assert.Single(logs);
            Assert.Equal(lonely.ID, log.ID);
            Assert.Equal(IntegrityErrors.Type.LINK.ToString(), log.ErrorType);
        }
    }
}
