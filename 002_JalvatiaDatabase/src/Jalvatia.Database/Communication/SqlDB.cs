/*
 * Declares SqlDB, a public class that has no members at all.
 */
namespace Jalvatia.Communication
{
    public class SqlDB
    {
    }
}
