/*
 * Holds one value for a name, ID and time, with an optional node name.
 */
using System;
using DevExpress.XtraGrid;
using Jalvatia.Database;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public class PTypeRecipeViewModel
    {
        public string Name { get; set; }
        public string NodeName { get; set; }
        public int ID { get; set; }
        public DateTime ST { get; set; }
        public double Value { get; set; }
        /// <summary>
        /// nodeName defaults to an empty string, so NodeName is never null unless null is passed.
        /// </summary>
        public PTypeRecipeViewModel(string name , int iD , DateTime sT , double value, string nodeName = "")
        {
            Name = name;
            ID = iD;
            ST = sT;
            Value = value;
            NodeName = nodeName;
        }
        
    }
}
