/*
 * Two event argument types of the same shape, each carrying one ZoneClass that is set in the
 * constructor and read-only afterwards.
 */
using System;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    public class ZoneApplyEventArgs : EventArgs
    {
        public ZoneClass Zone { get; }

        public ZoneApplyEventArgs(ZoneClass zone)
        {
            Zone = zone;
        }
    }

    public class ZoneDeleteEventArgs : EventArgs
    {
        public ZoneClass Zone { get; }

        public ZoneDeleteEventArgs(ZoneClass zone)
        {
            Zone = zone;
        }
    }
}
