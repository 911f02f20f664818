// Written from its callers in this repo: the screens that fill a new manufacturing order from a bill of materials
// catch it and show its message (no file of the repo throws it).

using System;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A revision given to a manufacturing order is not valid; the screen shows the message.</summary>
    public class InvalidRevisionException : Exception
    {
    }
}
