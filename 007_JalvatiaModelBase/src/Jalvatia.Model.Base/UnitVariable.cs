/*
 * An attribute carrying one flag, isUnit, set by its constructor.
 */
using System;

namespace Jalvatia.Model.Base
{
    public class UnitVariable : Attribute
    {
        public bool isUnit;

        public UnitVariable(bool unit)
        {
            isUnit = unit;
        }
    }
}
