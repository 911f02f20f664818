using System;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>A resource of an operation (of an operation or of a routing) has a cycle value that is not valid; the operation and routing forms refuse the save with the message. Beside UDOException, which the same handlers catch next.</summary>
    public class OperationResourceInvalidCycleValueException : Exception
    {
        public OperationResourceInvalidCycleValueException(string message) : base(message)
        {
        }
    }
}
