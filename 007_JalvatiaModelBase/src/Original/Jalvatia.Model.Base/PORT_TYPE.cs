namespace Jalvatia.Model.Base
{
    public enum PORT_TYPE
    {
        SINGLE,
        BOTH,
    }
}
