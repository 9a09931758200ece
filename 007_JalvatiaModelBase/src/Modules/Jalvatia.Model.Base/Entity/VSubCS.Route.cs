namespace Jalvatia.Model.Base
{
    public partial class VSubCS
    {
        /// <summary>The shortest paths between the points of the controller's network.</summary>
        public CSharpDijkstra CSharpDijkstra { get; set; }
    }
}
