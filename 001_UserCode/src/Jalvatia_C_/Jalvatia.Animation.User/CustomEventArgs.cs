/*
 * Carry a rack size and its stocker as read-only event data, with one class for applying a size
 * and a matching one for deleting it; both values are set once in the constructor.
 */
using System;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    public class RackSizeApplyEventArgs : EventArgs
    {
        public RackSizeClass RackSize { get; }
        public RefStocker Stocker { get; }

        public RackSizeApplyEventArgs(RackSizeClass rackSize, RefStocker stocker)
        {
            RackSize = rackSize;
            Stocker = stocker;
        }
    }

    public class RackSizeDeleteEventArgs : EventArgs
    {
        public RackSizeClass RackSize { get; }
        public RefStocker Stocker { get; }

        public RackSizeDeleteEventArgs(RackSizeClass rackSize, RefStocker stocker)
        {
            RackSize = rackSize;
            Stocker = stocker;
        }
    }
}
