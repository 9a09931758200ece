// Namespaces the files import (using) but take no type from.

namespace Jalvatia.Model.Structure
{
    /// <summary>
    /// This internal class is empty. It gives the namespace a declared type so that a using
    /// directive naming it compiles, and it adds nothing to the public surface.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.Base.TaskManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.Base.CurrentManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Model.Base
{
    /// <summary>Imported with using static; it holds nothing the importers use.</summary>
    public static class TXData
    {
    }
}

namespace Jalvatia.Model.Base.PlayBack
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Parser
{
    /// <summary>
    /// Namespaces outside Jalvatia.Model get the same marker. Each one is internal and sits in its
    /// own namespace, so markers with the same name do not collide.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Geometry.Core3D
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Geometry.Geometry3D
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Database.Models
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Database.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Jalvatia.Database.DB_Context
{
    internal static class NamespaceMarker
    {
    }
}
