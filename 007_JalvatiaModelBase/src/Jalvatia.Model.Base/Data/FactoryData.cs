/*
 * Plain records and one message type for the factory side of the simulation. FactoryInout logs a
 * part entering or leaving at a node, with its product. FactoryIntegrityLog holds one integrity
 * error, whose text can come from IntegrityErrors.Details. MESData is one sensor scan of an
 * entity. MESPort is a SimPort whose extra fields carry a production request from a node.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>A part entering or leaving the factory.</summary>
    public class FactoryInout
    {
        /// <summary>
        /// Copies each argument into its property as given, with no checks, so null names and empty
        /// IDs are kept unchanged.
        /// </summary>
        public FactoryInout(DateTime inoutTime, uint nodeID, string nodeName, string partID, string partName, string state, uint productID, string productName)
        {
            InoutTime = inoutTime;
            NodeID = nodeID;
            NodeName = nodeName;
            PartID = partID;
            PartName = partName;
            State = state;
            ProductID = productID;
            ProductName = productName;
        }

        public DateTime InoutTime { get; set; }
        public uint NodeID { get; set; }
        public string NodeName { get; set; }
        public string PartID { get; set; }
        public string PartName { get; set; }
        public string State { get; set; }
        public uint ProductID { get; set; }
        public string ProductName { get; set; }
    }

    /// <summary>An integrity error of the factory data (steps, products, schedules); the sibling of SimNodeIntegrityLog.</summary>
    public class FactoryIntegrityLog
    {
        public string DataType { get; set; }
        public uint ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Details is keyed by the IntegrityErrors.Type member name, so an ErrorType set with
        /// Type.NO_STEP.ToString() finds its message there.
        /// </summary>
        public string ErrorType { get; set; }
        public string LogDetail { get; set; }
        public string ParentNodeName { get; set; }
        public string FloorName { get; set; }
    }

    public static class IntegrityErrors
    {
        /// <summary>
        /// Members take the default values 0 to 10 in declared order. Details uses their names, not
        /// these numbers, so reordering members keeps every message lookup working.
        /// </summary>
        public enum Type
        {
            LINK,
            INVALID_ZCU_TYPE,
            NO_ZCU,
            NO_STEP,
            NO_PRODUCT,
            NO_EQUIPMENT,
            STEP_DOES_NOT_ASSIGN_PRODUCT,
            STEP_DOES_NOT_ASSIGN_EQUIPMENT,
            PRODUCT_DOES_NOT_HAVE_STEP,
            PRODUCT_DOES_NOT_HAVE_SCHEDULE,
            EQUIPMENT_DOES_NOT_HAVE_STEP,
        }

        /// <summary>
        /// One entry per Type member, eleven in all, each keyed by the exact upper-case name from
        /// ToString(). A new member needs its own entry here, or indexing Details with its name
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> Details = new Dictionary<string, string>
        {
            { Type.LINK.ToString(), "The node is not connected to any node." },
            { Type.INVALID_ZCU_TYPE.ToString(), "The ZCU type is not valid." },
            { Type.NO_ZCU.ToString(), "No ZCU is set." },
            { Type.NO_STEP.ToString(), "No step data." },
            { Type.NO_PRODUCT.ToString(), "No product data." },
            { Type.NO_EQUIPMENT.ToString(), "No equipment." },
            { Type.STEP_DOES_NOT_ASSIGN_PRODUCT.ToString(), "The step has no product." },
            { Type.STEP_DOES_NOT_ASSIGN_EQUIPMENT.ToString(), "The step has no equipment." },
            { Type.PRODUCT_DOES_NOT_HAVE_STEP.ToString(), "The product has no step." },
            { Type.PRODUCT_DOES_NOT_HAVE_SCHEDULE.ToString(), "The product has no production schedule." },
            { Type.EQUIPMENT_DOES_NOT_HAVE_STEP.ToString(), "The equipment has no step." },
        };
    }

    /// <summary>A scan of an entity by a sensor, as the MES reports it.</summary>
    public class MESData
    {
        public string NodeName { get; set; }
        public DateTime ScanDate { get; set; }
        public uint EntityId { get; set; }
        public string SensorName { get; set; }
        public bool IsRightDirection { get; set; }
    }

    /// <summary>A message to the MES: make Qty parts of a product (each worth UnitValue) at the input node.</summary>
    public class MESPort : SimPort
    {
        /// <summary>
        /// portType and fromNode go to the SimPort base. The other four values only fill the
        /// properties. unitValue defaults to 1, so MESPort(t, 5, 10, 3, node) asks for 10 units of
        /// product 5 at input node 3, each worth 1.
        /// </summary>
        public MESPort(int portType, uint productID, uint qty, uint inputNodeID, SimNode fromNode, uint unitValue = 1)
            : base(portType, fromNode)
        {
            ProductID = productID;
            Qty = qty;
            InputNodeID = inputNodeID;
            UnitValue = unitValue;
        }

        public uint ProductID { get; set; }
        public uint Qty { get; set; }
        public uint InputNodeID { get; set; }
        public uint UnitValue { get; set; }
    }
}
