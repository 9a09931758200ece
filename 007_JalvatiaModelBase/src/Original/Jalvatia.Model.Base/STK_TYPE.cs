using System;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Implicit values run 0 to 4 in listed order.
    /// </summary>
    public enum STK_TYPE
    {
        FSTK, // Front
        PSTK, // PortSTK
        BSTK, // Buffer STK
        CSTK, // Cluster STK
        MSTK, // Manual STK
    }
}
