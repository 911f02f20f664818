using System;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    /// <summary>A resource of a routing operation has a cycle value that is not valid; the routing form refuses the save with the message.</summary>
    public class OperationResourceInvalidCycleValueException : Exception
    {
        public OperationResourceInvalidCycleValueException(string message) : base(message)
        {
        }
    }
}
