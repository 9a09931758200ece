/*
 * Delegate signatures for alarms on part deletion and generation, single or batched, and for
 * simulation-end and failure callbacks.
 */
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public delegate void deleAlarmDeletePart(Part entity);
    public delegate void deleAlarmGeneratePart(Part entity);

    public delegate void deleAlarmGenerateParts(List<Part> entities);

    public delegate void deleSimulationEnd();
    public delegate void deleFaliSimulation();
}
