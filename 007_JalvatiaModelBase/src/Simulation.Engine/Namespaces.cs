// Names imported by the callers (using / using static / alias) that carry no members they use.

namespace Simulation.Engine
{
    public static class SimHost
    {
    }
}

namespace Simulation.Engine.Point
{
    /// <summary>
    /// Declaring a type is what makes a namespace exist, so a using directive naming it compiles;
    /// this empty internal class does only that.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.Engine.Modeling.Logic.FMem
{
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.Engine.Modeling.Process.LT
{
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.Engine.Modeling.Process.STK
{
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.Model
{
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.Process
{
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.Utility.CustomRandom
{
    internal static class NamespaceMarker
    {
    }
}

namespace Simulation.UI.AnalysisUI
{
    /// <summary>
    /// NamespaceMarker can repeat in every namespace here because each declaration sits in its own
    /// namespace, so the names never clash.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
