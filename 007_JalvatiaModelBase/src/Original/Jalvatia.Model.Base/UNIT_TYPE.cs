namespace Jalvatia.Model.Base
{
    public enum UNIT_TYPE
    {
        /// <summary>
        /// pcs
        /// </summary>
        COUNT,

        /// <summary>
        /// micrometer
        /// </summary>
        QUANTITY,
    }
}
