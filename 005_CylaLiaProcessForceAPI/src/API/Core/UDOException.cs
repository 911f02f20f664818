using System;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>A rule of a UDO object was broken; the add-on shows the message to the user.</summary>
    public class UDOException : Exception
    {
        public UDOException(string message) : base(message)
        {
        }

        /// <param name="source">What the message is about (an item code, an object name ...).</param>
        public UDOException(string message, string source) : base(message)
        {
            Source = source;
        }
    }
}
