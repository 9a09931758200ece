// Names imported by the callers (using) that carry no members they use.

namespace Jalvatia.Common
{
    /// <summary>
    /// An empty internal static class is placed in each of these namespaces so that the namespace
    /// exists in this assembly and using directives naming it compile. The same class name can
    /// repeat because each full name differs.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Dock
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.UI.Forms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.UI.Simulation.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.UI.AnalysisUI.Form
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.MOM
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Simulation.DataInfo
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Simulation.UI.controlUI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Simulation.UI.Chart
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Simulation.Algorithms.Routing
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.Base.SimResult
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.Base.SimResults.TranportAnalyzer
{
    /// <summary>
    /// Only the name is declared here, so this namespace spelling has to match the using directives
    /// exactly.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.Base.SimResults.SimResultModelBase
{
    internal static class NamespaceMarker
    {
    }
}
