/*
 * Declares OUT_PORT as a class with no members.
 */
namespace Jalvatia.Model.Base
{
    public class OUT_PORT
    {
        #region Empty
        #endregion
    }
}
