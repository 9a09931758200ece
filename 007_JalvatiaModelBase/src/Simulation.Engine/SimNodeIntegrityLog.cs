/*
 * Carries one result of a node's integrity check: the error kind, the node's ID, name and type,
 * its parent and floor, and details.
 */
namespace Simulation.Engine
{
    /// <summary>
    /// SimNode.CheckIntegrity 결과
    /// </summary>
    public class SimNodeIntegrityLog
    {
        public string ErrorType { get; set; }
        public uint ID { get; set; }
        public string Name { get; set; }
        public string LogDetail { get; set; }
        public string ParentNodeName { get; set; }
        public string NodeType { get; set; }
        public string FloorName { get; set; }
    }
}
