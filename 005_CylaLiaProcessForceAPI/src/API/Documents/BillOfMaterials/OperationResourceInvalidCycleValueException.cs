using System;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>A resource of an operation (of an operation or of a routing) has a cycle value that is not valid; the operation and routing forms refuse the save with the message. Its namespace is the one a manufacturing order handler names it under (API.Documents.BillOfMaterials), which the operation and routing handlers import.</summary>
    public class OperationResourceInvalidCycleValueException : Exception
    {
        public OperationResourceInvalidCycleValueException(string message) : base(message)
        {
        }
    }
}
