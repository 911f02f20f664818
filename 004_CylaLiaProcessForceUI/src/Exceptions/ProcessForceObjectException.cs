using System;

namespace CylaLia.ProcessForce.UI.Exceptions
{
    /// <summary>
    /// An add-on object (a choose-from-list, a user table's fields) could not be set up.
    /// </summary>
    public class ProcessForceObjectException : Exception
    {
        public ProcessForceObjectException(string message) : base(message)
        {
        }
    }
}
