/*
 * Acts as a machine that can send a part to a nearby buffer when it cannot take the part itself.
 * FindInBuffer builds the candidate Buffers list. It keeps buffers on the same layer, ranked by
 * transport path length from each buffer's outbound station to this machine's inbound station.
 * CanImport_MES returns the machine, or a buffer picked by SelectBuffer, which also records on
 * that buffer which machine the part belongs to. Parts waiting in buffers are queued in
 * ArriveBuffers, and CheckCanArriveBufferPart releases them one at a time, front first.
 * FindInBuffer must run first, or SelectBuffer has no candidates and returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class BufferRoutingBase : Machine
    {
        public List<Buffer> Buffers
        {
            get { return _buffers; }
            set { _buffers = value; }
        }
        public List<(Buffer, Part)> ArriveBuffers
        {
            get { return _arriveBuffers; }
            set { _arriveBuffers = value; }
        }

        private List<(Buffer, Part)> _arriveBuffers = new List<(Buffer, Part)>();
        private List<Buffer> _buffers = new List<Buffer>();

        /// <summary>
        /// Chooses in CheckCanImport between entering arrived entities directly and notifying MES
        /// that the machine can process.
        /// </summary>
        protected bool _ispush;
        public BufferRoutingBase(uint id, string name) : base(id, name)
        {
            _arriveBuffers = new List<(Buffer, Part)>();
            _buffers = new List<Buffer>();
        }
        /// <summary>
        /// In this base class CanSendPart is always true, so the machine itself is returned.
        /// Subclasses that refuse parts fall through to a buffer, or to null when no buffer has
        /// room.
        /// </summary>
        public virtual TXNode CanImport_MES(Part part)
        {
            if (CanSendPart()) return this;

            Buffer buffer = SelectBuffer(part);
            if (buffer != null) return buffer;

            return null;
        }

        public void FindInBuffer(List<Buffer> nearbyBuffers = null)
        {
            // If there is no inbound link, or the first one is not a Station, the previous Buffers
            // list is left unchanged.
            if (InLinkNodes.Count == 0) return;
            var _eqpStation = InLinkNodes.FirstOrDefault() as Station;

            if (_eqpStation == null) return;


            List<Buffer> buffers;

            // A supplied list is only filtered by layer; otherwise every Buffer in the model on
            // this layer is considered.
            if (nearbyBuffers != null && nearbyBuffers.Count > 0)
            {
                buffers = nearbyBuffers.Where(x => x.Layer == this.Layer).ToList();
            }
            else
            {
                buffers = ModelManager.Instance.SimNodes.Values
                                        .OfType<Buffer>()
                                        .Where(x => x.Layer == this.Layer)
                                        .ToList();
            }


            var eqpStation = _eqpStation;


            if (buffers.Count == 0)
            {
                _buffers = new List<Buffer>();
                return;
            }
            var localResults = new ConcurrentBag<List<(Buffer buf, double dist)>>();

            // Each partition fills its own list and then adds it to the ConcurrentBag, so threads
            // never write to a shared list.
            Parallel.ForEach(
                Partitioner.Create(0, buffers.Count), // 스레드 당 범위 분할
                new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount },
                range =>
                {
                    var localList = new List<(Buffer, double)>(128); // 미리 용량 할당 (Heap 할당 최소화)

                    for (int i = range.Item1; i < range.Item2; i++)
                    {
                        var buffer = buffers[i];
                        var _station = buffer.OutLinkNodes.FirstOrDefault() as Station;
                        var retVal = (_station?.CS as OCS);

                        // Buffers whose first outbound node is not a Station controlled by an OCS
                        // are dropped from the candidates.
                        if (retVal != null)
                        {
                            double dist = 0;
                            List<TransportLine> RouteNode = new List<TransportLine>();
                            // Only the distance returned by reference is used; the route list is
                            // discarded.
                            retVal.FindPath(_station, eqpStation, ref RouteNode, ref dist);
                            localList.Add((buffer, dist));
                        }
                    }

                    localResults.Add(localList);
                }
            );

            // Final result after all parallel iterations
            var sortedByDistance = localResults
                                    .SelectMany(x => x)
                                    .OrderBy(x => x.Item2)
                                    .ThenBy(x => x.Item1.ID)
                                    .Take(50)
                                    .Select(x => x.Item1)
                                    .ToList();

            // Ordering by distance and then by ID gives the same result whatever order the
            // parallel partitions finish in, and only the 50 closest buffers are kept.
            _buffers = sortedByDistance;
        }

        public Buffer SelectBuffer(Part part)
        {
            // Tries buffers from least to most occupied and takes the first with free capacity.
            // The stable sort keeps distance order among ties. For example, occupancies 2, 0, 1
            // with capacity 1 pick the second buffer.
            Buffer buffer = Buffers.OrderBy(x => x.EnteredEntities.Count).ToList().Find(x => x.GetCapa() > x.EnteredEntities.Count);

            if (buffer != null)
                buffer.PartByEQP.Add(part.ID, this);
            return buffer;
        }


        public virtual void CheckClaimCnt()
        {
            return;
        }

        public virtual bool CanSendPart()
        {
            return true;
        }
        protected virtual void CheckCanImport(Time simTime)
        {
            if (_ispush)
            {
                Request2EnterArrivedEntities(simTime);
            }
            else
            {
                if (CanSendPart())
                {
                    FactoryManager.Instance.MES.AlarmCanProcess(simTime, this, "");
                }
            }
        }

        public virtual bool CheckCanArriveBufferPart(Simulation.Engine.Time simTime)
        {
            // Returns false when no buffered part is waiting.
            if (ArriveBuffers.Count == 0) return false;

            // Reads the front entry before it is removed. It sends the part toward this machine
            // through MCS from the buffer's outbound network node and counts the part as arriving
            // here.
            SimPort Port = new SimPort(58, ArriveBuffers[0].Item2, FactoryManager.Instance.MES.GetOutNWNode(ArriveBuffers[0].Item1));
            FactoryManager.Instance.MCS.ExternalFunction(simTime, Port);

            FactoryManager.Instance.MES.PlusEqpCommingNum(this.ID, ArriveBuffers[0].Item2);
            ArriveBuffers.RemoveAt(0);

            return true;
        }
    }
}
