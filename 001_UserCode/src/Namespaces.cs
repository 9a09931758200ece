// Names imported by the callers (using / using static) that carry no members they use.

namespace Jalvatia.UI
{
    /// <summary>
    /// Empty class so that this namespace exists in the assembly and a using directive naming it
    /// compiles; each NamespaceMarker below does the same.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.UI.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Util
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.VirtualCamera
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Database.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.ProcessLib
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.LogicModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.Core.OHT.Parts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.Core.OCS.Parts
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.User.SyntheticData
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.User.SubView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Animation.DockWindow
{
    /// <summary>
    /// RefINIT, MainForm and GlobalVariables are empty too. Being types, they let using static
    /// directives that name them compile, while adding no members.
    /// </summary>
    internal static class RefINIT
    {
    }
}

namespace Jalvatia.Animation
{
    internal static class MainForm
    {
    }
}

namespace Jalvatia.Model.Base
{
    internal static class GlobalVariables
    {
    }
}
