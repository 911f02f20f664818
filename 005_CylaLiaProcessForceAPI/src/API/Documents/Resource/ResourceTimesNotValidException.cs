using System;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    /// <summary>The times of a resource do not fit together; the resource form refuses the save with the message.</summary>
    public class ResourceTimesNotValidException : Exception
    {
        public ResourceTimesNotValidException(string message) : base(message)
        {
        }
    }
}
