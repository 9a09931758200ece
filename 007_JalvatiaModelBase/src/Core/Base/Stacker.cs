/*
 * Models a stacking station that builds bundles of same-named Parts through a chain of internal
 * events. An entering part waits its bundle ReadyTime (event 164), is placed on top of the node
 * and waits AssembleTime (event 162), and is then added to the stack for its name. When that stack
 * holds PartCnt parts, event 166 fires after ExitTime, sends the bottom part to the first outgoing
 * link and empties the stack. Bundle timings come from SplitBundleList, which must run before
 * parts arrive; part names with no setting get zero delays and are not stacked.
 */
using Logger;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Geometry;
using Jalvatia.Model.Structure;

namespace Jalvatia.Model.Base
{
    public class Stacker : TXNode
    {
        public uint ProcessingCapa { get { return _processingCapa; } set { _processingCapa = value; } }
        public Stacker(uint id, string name) : base(id, name)
        {
            _nowPartList = new Dictionary<string, List<Part>>();
            _bundleSetting = new Dictionary<string, BundlerSetting>();
        }

        /// <summary>
        /// Defaults to 2; LoadNode_xml overwrites it from the _processingCapa column.
        /// </summary>
        private uint _processingCapa = 2;
        private Dictionary<string, BundlerSetting> _bundleSetting;
        /// <summary>
        /// Parts gathered so far for each part name, bottom part first; emptied when the bundle
        /// leaves.
        /// </summary>
        Dictionary<string, List<Part>> _nowPartList;

        /// <summary>
        /// Expects entries "name,count,capa,exit,ready,assemble" separated by ';', e.g.
        /// "A,3,2,5,1,2" gives PartCnt 3, ExitTime 5, ReadyTime 1, AssembleTime 2. Null or empty
        /// input leaves the current settings as they are; any other input clears them first, and a
        /// repeated name or a short or non-numeric entry throws part way through.
        /// </summary>
        public void SplitBundleList(string _bundlerString)
        {
            if (string.IsNullOrEmpty(_bundlerString))
                return;
            var cellList = _bundlerString.Split(';');
            _bundleSetting.Clear();

            for (int i = 0; i < cellList.Length; i++)
            {
                var cells = cellList[i].Split(',');
                var data = new BundlerSetting()
                {
                    PartName = cells[0],
                    PartCnt = Convert.ToUInt32(cells[1]),
                    Capa = Convert.ToUInt32(cells[2]),
                    ExitTime = Convert.ToDouble(cells[3]),
                    ReadyTime = Convert.ToDouble(cells[4]),
                    AssembleTime = Convert.ToDouble(cells[5])
                };
                _bundleSetting.Add(data.PartName, data);
            }
        }

        double _stackingTime;
        public static void LoadNode_xml()
        {
            try
            {
                System.Data.DataTable dt = Jalvatia.Database.XmlDB.Instance.GetDataTablebyNodeName("Stacker");

                if (dt == null)
                    return;

                // There is no per-row try here: the first bad row ends the loop and the error is
                // logged, while rows already loaded stay registered.
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    string name = row["_name"].ToString();
                    string[] posString = Convert.ToString(row["Position"]).Split(',');
                    double posX = Convert.ToDouble(posString[0]);
                    double posY = Convert.ToDouble(posString[1]);
                    double posZ = Convert.ToDouble(posString[2]);
                    double size = Convert.ToDouble(row["_size"]);
                    Stacker b = new Stacker(Convert.ToUInt32(row["_id"]), name);
                    b._stackingTime = 0.0;
                    b.PosVec3 = new PVector3(posX, posY, posZ);
                    b.LayerName = row["Node_Layer"].ToString();
                    b.Layer = int.Parse(b.LayerName);
                    b.ProcessingCapa = Convert.ToUInt32(row["_processingCapa"]);
                    // _size gives a cube; half its height is used later to place parts on top.
                    b.Size = new PVector3(size, size, size);
                    ModelManager.Instance.AddNode(b);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            // This override does not call base.Leave; it only asks queued arrivals to try entering
            // again.
            Request2EnterArrivedEntities(simTime);
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);

            double bundleReadyTime = 0;
            Part pt = port.Object as Part;

            if (_bundleSetting.ContainsKey(pt.Name))
            {
                bundleReadyTime = _bundleSetting[pt.Name].ReadyTime;
            }

            SimPort port2 = new SimPort(164, pt, this);
            // E.g. with ReadyTime 1 at simTime 10, event 164 is scheduled at 11; with AssembleTime
            // 2, event 162 follows at 13.
            EvtCalendar.AddEvent(simTime + bundleReadyTime, this, port2);
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);

            switch (port.PortType)
            {
                case 164:
                    {
                        Part pt = port.Object as Part;
                        pt.SetCurNode(this);
                        // Raises the part by half the node height so it sits on the top face.
                        pt.PosVec3 = new PVector3(PosVec3.X, PosVec3.Y, PosVec3.Z + Size.Z / 2);
                        SimPort port2 = new SimPort(162, pt, this);
                        double assembleTime = _bundleSetting.ContainsKey(pt.Name) ? _bundleSetting[pt.Name].AssembleTime : 0;
                        EvtCalendar.AddEvent(simTime + assembleTime, this, port2);
                    }
                    break;
                case 162:
                    {
                        Part pt = port.Object as Part;
                        if (_bundleSetting.ContainsKey(pt.Name))
                        {
                            if (!_nowPartList.ContainsKey(pt.Name))
                            {
                                _nowPartList.Add(pt.Name, new List<Part>());
                            }

                            if (_nowPartList[pt.Name].Count > 0)
                            {
                                // Links the previous top part to the new one, so the first part of
                                // the list heads an AbovePart chain through the whole bundle.
                                _nowPartList[pt.Name][_nowPartList[pt.Name].Count - 1].AbovePart = pt;
                            }
                            _nowPartList[pt.Name].Add(pt);
                        }

                        // Only the arrival that brings the count to exactly PartCnt schedules the
                        // departure; with PartCnt 3, the third part triggers event 166 at its own
                        // time plus ExitTime.
                        if (_bundleSetting.ContainsKey(pt.Name) && _nowPartList[pt.Name].Count == _bundleSetting[pt.Name].PartCnt)
                        {
                            // Only the bottom part is sent on; the other parts hang from it
                            // through the AbovePart chain.
                            SimPort port2 = new SimPort(166, _nowPartList[pt.Name].First(), this);
                            EvtCalendar.AddEvent(simTime + _bundleSetting[pt.Name].ExitTime, this, port2);
                        }
                    }
                    break;
                case 166:
                    {
                        Part pt = port.Object as Part;
                        SimPort port2 = new SimPort(0, pt, this);
                        OutLinkNodes.First().ExternalFunction(simTime, port2);

                        _nowPartList[pt.Name].Clear();
                    }
                    break;
                // Port types 163 and 165 need no action.
                case 163:
                case 165:
                    break;
            }
        }

        /// <summary>
        /// Reads data as alternating key/value pairs, since i also advances inside the body; e.g.
        /// ["A","3","B","x"] yields {A:3}. A non-numeric value, a trailing key with no value or a
        /// repeated key throws inside the try and is silently skipped, so the first value of a key
        /// wins.
        /// </summary>
        public Dictionary<string, int> SetCntByModel(string[] data)
        {
            var dicPartCnt = new Dictionary<string, int>();
            for (int i = 0; i < data.Length; i++)
            {
                try
                {
                    var key = data[i++];
                    var val = Convert.ToInt32(data[i]);
                    dicPartCnt.Add(key, val);
                }
                catch
                {

                }
            }
            return dicPartCnt;
        }
    }
}
