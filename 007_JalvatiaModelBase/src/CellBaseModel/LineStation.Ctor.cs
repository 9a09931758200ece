/*
 * Builds a station tied to a transport line with empty, key-sorted LeftSTBs and RightSTBs, and
 * after loading relinks it to its line.
 */
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public partial class LineStation
    {
        public LineStation(uint id, string name, TransportLine line)
            : base(id, name)
        {
            Line = line;

            LeftSTBs = new SortedDictionary<double, LeftSTB>();
            RightSTBs = new SortedDictionary<double, RightSTB>();
        }

        /// <summary>After a DB load (ModelManager.LoadSimNodes): back on its saved line.</summary>
        public override void InitializeAfterLoad()
        {
            base.InitializeAfterLoad();
            // Relinks only when Line is unset and LineID names a loaded node; a node that is not a
            // TransportLine leaves Line null.
            if (Line == null && ModelManager.Instance.SimNodes.ContainsKey(LineID))
            {
                Line = ModelManager.Instance.SimNodes[LineID] as TransportLine;
                Line?.AddStation(this);
            }
        }
    }
}
