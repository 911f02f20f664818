using System;

namespace CylaLia.ProcessForce.API.Assigners.Base
{
    /// <summary>A document operation (a pick receipt's picked lines' generation) failed; the cause is the inner exception.</summary>
    public class OperationFailedException : Exception
    {
        public OperationFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
