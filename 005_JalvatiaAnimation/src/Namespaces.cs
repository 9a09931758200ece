// Names imported by the callers (using) that carry no members they use.

namespace Jalvatia.Model.User
{
    internal static class NamespaceMarker
    {
    }
}
