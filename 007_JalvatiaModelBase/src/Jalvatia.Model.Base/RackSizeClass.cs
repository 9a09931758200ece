/*
 * Describes one rack area with a side, start and end cells, sizes, a part name and a colour, and
 * converts a list of these to and from one string. Each record is twelve comma-separated fields
 * closed by a semicolon, in the order GetValuesAsString writes them and SetValuesFromString reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Jalvatia.Model.Base.ModelManager;

namespace Jalvatia.Model.Base
{
    public class RackSizeClass
    {
        public string Side { get; set; }

        public int StartX { get; set; }

        public int StartY { get; set; }

        public int EndX { get; set; }

        public int EndY { get; set; }

        public System.Drawing.Color SetColor { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int RackWidth { get; set; }

        public int RackHeight { get; set; }

        public int RackDepth { get; set; }

        public string Part { get; set; }

        /// <summary>
        /// The defaults span the single cell 1,1 to 1,1, with zero sizes, part "None" and a
        /// transparent colour.
        /// </summary>
        public RackSizeClass()
        {
            Side = "Both";
            StartX = 1;
            StartY = 1;
            EndX = 1;
            EndY = 1;
            Width = 0;
            Height = 0;
            RackWidth = 0;
            RackHeight = 0;
            RackDepth = 0;
            Part = "None";
            SetColor = System.Drawing.Color.Transparent;

        }
        public static string GetValuesAsString(List<RackSizeClass> rackSizeList)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var rackSize in rackSizeList)
            {
                // The colour is written as its ARGB integer, which FromArgb turns back into the
                // same channels on reading.
                sb.Append($"{rackSize.Side},{rackSize.StartX},{rackSize.StartY},{rackSize.EndX},{rackSize.EndY},{rackSize.Width},{rackSize.Height},{rackSize.RackWidth},{rackSize.RackHeight},{rackSize.RackDepth},{rackSize.Part},{rackSize.SetColor.ToArgb()};");
            }
            return sb.ToString();
        }

        public static List<RackSizeClass> SetValuesFromString(string values)
        {
            List<RackSizeClass> rackSizeList = new List<RackSizeClass>();

            // Null, empty or blank input returns an empty list.
            if (!string.IsNullOrWhiteSpace(values))
            {
                foreach (var data in values.Split(';'))
                {
                    if (!string.IsNullOrWhiteSpace(data))
                    {
                        var parts = data.Split(',');
                        // Records with fewer than twelve fields are skipped without error. A field
                        // that does not parse as an integer throws and stops the whole call.
                        if (parts.Length >= 12)
                        {
                            // Rejoins every field between the tenth and the last, so a part name
                            // that holds commas survives. For example,
                            // "Left,1,1,2,2,0,0,10,20,30,A,B,-1" has 13 fields and gives part
                            // "A,B", with the last field used as the colour.
                            var part = string.Join(",", parts.Skip(10).Take(parts.Length - 11));
                            var rackSize = new RackSizeClass
                            {
                                Side = parts[0],
                                StartX = int.Parse(parts[1]),
                                StartY = int.Parse(parts[2]),
                                EndX = int.Parse(parts[3]),
                                EndY = int.Parse(parts[4]),
                                Width = int.Parse(parts[5]),
                                Height = int.Parse(parts[6]),
                                RackWidth = int.Parse(parts[7]), 
                                RackHeight = int.Parse(parts[8]), 
                                RackDepth = int.Parse(parts[9]),
                                Part = part,
                                SetColor = System.Drawing.Color.FromArgb(int.Parse(parts.Last()))
                            };
                            rackSizeList.Add(rackSize);
                        }
                    }
                }
            }
            return rackSizeList;
        }
    }
}
