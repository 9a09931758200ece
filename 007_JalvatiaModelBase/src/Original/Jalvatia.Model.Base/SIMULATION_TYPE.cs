/*
 * Simulation modes: material handling, production, and a separate MHS_MODE value.
 */
namespace Jalvatia.Model.Base
{
    public enum SIMULATION_TYPE
    {
        MATERIAL_HANDLING,
        PRODUCTION,
        MHS_MODE,
    }
}
