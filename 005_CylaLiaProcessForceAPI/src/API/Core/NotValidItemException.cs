using System;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>An item set on a line of a UDO (a bill of materials or order component) is not valid there; the screens show the message and keep the line as it was.</summary>
    public class NotValidItemException : Exception
    {
        public NotValidItemException(string message) : base(message)
        {
        }
    }
}
