/*
 * Lists booking states, from moving to equipment through shelf and inspection stages.
 */
namespace Jalvatia.Model.Base
{
    public enum BOOKING_TYPE
    {
        MovingToEQP,
        Working,
        MovingToShelf,
        InShelf,
        MovingToShelf_INSP,
        Inspection,
        Inspection_End,
        Dummy,
    }
}
