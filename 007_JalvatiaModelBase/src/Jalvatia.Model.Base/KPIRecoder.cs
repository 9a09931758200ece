/*
 * Abstract base that holds an owner id and a default threshold of 1000; subclasses implement Flush
 * for a given enum value.
 */
using Jalvatia.Database;
using Jalvatia.Geometry;
using System;

namespace Jalvatia.Model.Base
{
    public abstract class KPIRecoder
    {
        protected uint ID;

        protected abstract void Flush(Enum type);

        protected double _threshold = 1000;

        public KPIRecoder(uint id)
        {
            this.ID = id;
        }
    }
}
