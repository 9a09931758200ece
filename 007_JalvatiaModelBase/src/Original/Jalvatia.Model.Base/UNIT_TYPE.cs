/*
 * Units paired with product counts in the step input and output maps. COUNT is 0 and QUANTITY is
 * 1, and spellings such as MILLI and Millimeter are separate values.
 */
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
        CART,
        None,
        MILLI,
        CENTI,
        MICRO,
        KILO,
        INCH,
        FOOT,
        MILE,
        Millimeter,
        Centimeter,
        Micrometer,
        Meter,
        Kilometer,
        Inch,
        Foot,
        Feet,
        Mile,
    }
}
