/*
 * Builds two static lookup tables from the loaded model. The first holds, for each bay, the rail
 * station node IDs split into four quadrants around the centre of the bay's bounding box. The
 * second holds, for each tool group, the node IDs of its port equipment. Call Load_XML before
 * CreateConfig so that tool group names from the archive table are applied. If the table was never
 * loaded, only names already on the equipment are used. Each CreateConfig call replaces both
 * dictionaries, and VSubCS reads STBVectorConfig to count occupied buffers per quadrant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    public static class CommandConfigGenerator
    {
        /// <summary>
        /// Keyed by bay name; each array holds the station NodeIDs of one quadrant, de-duplicated
        /// and in ascending order. Stays null until CreateConfig runs.
        /// </summary>
        public static Dictionary<string, (uint[] S1, uint[] S2, uint[] S3, uint[] S4)> STBVectorConfig;
        /// <summary>
        /// Keyed by tool group name; each array holds the NodeIDs of that group's port equipment,
        /// with no duplicates and in no guaranteed order.
        /// </summary>
        public static Dictionary<string, uint[]> TGVectorConfig;

        /// <summary>
        /// Archive rows loaded by Load_XML; SetToolGroup reads them during CreateConfig.
        /// </summary>
        public static DataTable _dt;

        /// <summary>
        /// The order does not matter between the two builders, because CreateTGVector applies tool
        /// group names itself before grouping.
        /// </summary>
        public static void CreateConfig()
        {
            CreateSTBVector();
            CreateTGVector(); 
        }

        public static void Load_XML()
        {
            // Loads the rows of the node named after TABLE_TYPE.OHTARCHIVE.
            _dt = XmlDB.Instance.GetDataTablebyNodeName(TABLE_TYPE.OHTARCHIVE.ToString());
        }

        private static void CreateSTBVector()
        {
            STBVectorConfig = new Dictionary<string, (uint[] S1, uint[] S2, uint[] S3, uint[] S4)>();

            Dictionary<string, List<OhtRailLine>> dicBayToRailLines = new Dictionary<string, List<OhtRailLine>>();

            // Groups rail lines by bay, dropping lines that have no bay or no stations, so every
            // list built here holds at least one line.
            foreach (var ohtLine in ModelManager.Instance.SimNodes.Values.OfType<OhtRailLine>())
            {
                if (string.IsNullOrEmpty(ohtLine.Bay) || ohtLine.LineStations.Count == 0) continue;
                if (!dicBayToRailLines.ContainsKey(ohtLine.Bay))
                    dicBayToRailLines[ohtLine.Bay] = new List<OhtRailLine>();

                dicBayToRailLines[ohtLine.Bay].Add(ohtLine);
            }

            foreach (var kvp in dicBayToRailLines)
            {
                string bay = kvp.Key;
                List<OhtRailLine> railLines = kvp.Value;

                // The grouping above only creates a list when it adds a line, so this skip never
                // triggers for the lists it builds.
                if (railLines.Count == 0) continue;

                var allX = railLines.SelectMany(l => new[] { l.StartPoint.PosVec3.X, l.EndPoint.PosVec3.X });
                var allY = railLines.SelectMany(l => new[] { l.StartPoint.PosVec3.Y, l.EndPoint.PosVec3.Y });
                // The midpoint comes from the line endpoints, not the stations: endpoint X values
                // 0, 100 and 40 give midX (0 + 100) / 2 = 50.
                double midX = (allX.Min() + allX.Max()) / 2;
                double midY = (allY.Min() + allY.Max()) / 2;

                List<uint> s1 = new List<uint>();
                List<uint> s2 = new List<uint>();
                List<uint> s3 = new List<uint>();
                List<uint> s4 = new List<uint>();

                foreach (var railLine in railLines)
                {
                    foreach (var station in railLine.LineStations)
                    {
                        double x = station.PosVec3.X;
                        double y = station.PosVec3.Y;
                        uint nodeId = station.NodeID;

                        // Points exactly on a midline go to the >= side, so a station at (midX,
                        // midY) lands in S1 and one with x >= midX and y < midY falls through to
                        // S4.
                        if (x >= midX && y >= midY)
                            s1.Add(nodeId);
                        else if (x < midX && y >= midY)
                            s2.Add(nodeId);
                        else if (x < midX && y < midY)
                            s3.Add(nodeId);
                        else
                            s4.Add(nodeId);
                    }
                }

                // A station listed by two lines of the same bay is kept once.
                s1 = s1.Distinct().OrderBy(id => id).ToList();
                s2 = s2.Distinct().OrderBy(id => id).ToList();
                s3 = s3.Distinct().OrderBy(id => id).ToList();
                s4 = s4.Distinct().OrderBy(id => id).ToList();

                STBVectorConfig[bay] = (s1.ToArray(), s2.ToArray(), s3.ToArray(), s4.ToArray());
            }
        }

        private static void CreateTGVector()
        {
            // Tool group names from the archive table must be written onto the equipment before
            // grouping reads them.
            SetToolGroup();
            TGVectorConfig = new Dictionary<string, uint[]>();

            var dictTgToEqpIds = new Dictionary<string, HashSet<uint>>();

            // Only PortEquipment with a non-empty ToolGroupName is grouped; other equipment is
            // ignored.
            foreach (TXNode eqp in FactoryManager.Instance.MES.DicEquipments.Values)
            {
                if (eqp is PortEquipment p)
                {
                    if (string.IsNullOrEmpty(p.ToolGroupName)) continue;

                    if (!dictTgToEqpIds.TryGetValue(p.ToolGroupName, out var set))
                    {
                        set = new HashSet<uint>();
                        dictTgToEqpIds[p.ToolGroupName] = set;
                    }

                    // The HashSet keeps each equipment ID once per group.
                    set.Add(p.NodeID);
                }
            }

            foreach (var kvp in dictTgToEqpIds)
            {
                // Array order follows HashSet enumeration, not ID order.
                TGVectorConfig[kvp.Key] = kvp.Value.ToArray();
            }
        }

        private static void SetToolGroup()
        {
            // With no loaded table, equipment keeps whatever tool group names it already has.
            if (_dt == null) return;

            foreach (DataRow row in _dt.Rows)
            {
                // Convert.ToUInt32 throws when EQP_ID holds a non-numeric or out-of-range value.
                uint eqpId = Convert.ToUInt32(row["EQP_ID"]);
                string toolGroupName = row["TOOL_GROUP_NAME"].ToString();

                // Rows whose ID is unknown, or that point to non-port equipment, change nothing; a
                // later row for the same ID overwrites an earlier one.
                if (FactoryManager.Instance.MES.DicEquipments.TryGetValue(eqpId, out TXNode equipment))
                {
                    if (equipment is PortEquipment p)
                    {
                        p.ToolGroupName = toolGroupName;
                    }
                }
            }
        }
    }
}
