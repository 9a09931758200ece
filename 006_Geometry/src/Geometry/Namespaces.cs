// Namespaces the code imports with nothing used from them; a namespace reaches other assemblies only with a type in it.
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

namespace Geometry
{
    internal static class NamespaceMarker
    {
    }
}
