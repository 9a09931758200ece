// Namespaces the code imports with nothing used from them.
namespace Jalvatia.Geometry.Core3D
{
}

namespace Jalvatia.Geometry.Geometry3D
{
}

namespace Geometry
{
}
