/*
 * Holds a statically built list of insert-tree entries for the designer.
 */
using Jalvatia.Designer.Include;
using System;
using System.Collections.Generic;

namespace Jalvatia.Designer.DataClass
{
    public class TempList
    {
        /// <summary>
        /// The list is created once, when the class is first used, and shared by all callers, so
        /// any change to it is seen everywhere. Its first six entries are made with a name and 0.
        /// The fourteen after them are made with a name, a number from 1 to 5, and 1.
        /// </summary>
        public static List<InsertTreeItem> InsertClassList = new List<InsertTreeItem>()
        {
              new InsertTreeItem("EQP",0),
              new InsertTreeItem("Single", 0),
              new InsertTreeItem("Group", 0),
              new InsertTreeItem("Lines", 0),
              new InsertTreeItem("Relation", 0),

                 new InsertTreeItem("CustomClass", 0),

              new InsertTreeItem("Equipment", 1,1),
              new InsertTreeItem("PortEquipment", 1,1),
              new InsertTreeItem("Source", 2,1),
              new InsertTreeItem("Sink", 2,1),
              new InsertTreeItem("Diverter", 2,1),
              new InsertTreeItem("Stocker", 3,1),
              new InsertTreeItem("Lifter", 3,1),
              new InsertTreeItem("BufferGroup", 3,1),
              new InsertTreeItem("ConveyorLines", 4,1),
              new InsertTreeItem("AgvRailLines", 4,1),
              new InsertTreeItem("OhtRailLines", 4,1),
              new InsertTreeItem("Station", 4,1),
              new InsertTreeItem("Link", 5,1),
                new InsertTreeItem("TwowayLink", 5,1),

        };

      

    }
}
