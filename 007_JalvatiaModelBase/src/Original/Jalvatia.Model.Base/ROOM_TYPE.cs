/*
 * Room categories that mix upper-case and mixed-case names, declared in alphabetical order
 * ignoring case, with each name a distinct value.
 */
namespace Jalvatia.Model.Base
{
    public enum ROOM_TYPE
    {
        BANK,
        CLEAN,
        CVD,
        DOPING,
        DRY,
        Ellipsometer,
        EV,
        EVEN,
        HRF,
        INSPECTION,
        MEASURE,
        Particle,
        PHOTO,
        PI,
        POLY,
        Repair,
        SPUTTER,
        STORAGE,
        THERMAL,
        TRANSPORT,
        WET,
    }
}
