/*
 * Internal contract giving a component a length and the TransportLine it belongs to.
 */
using System;

namespace Jalvatia.Model.Base
{
    interface ILineComponent
    {
        Double Length { get; set; }
        TransportLine Line { get; set; }
    }
}
