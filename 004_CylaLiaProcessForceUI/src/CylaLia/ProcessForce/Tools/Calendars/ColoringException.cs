/*
 * Defines two exception types derived from ApplicationException, each built from a message alone
 * or from a message plus the exception that caused it.
 */
using System;

namespace CylaLia.ProcessForce.Tools.Calendars
{
    class ColoringException : ApplicationException
    {
        public ColoringException(string message) : base(message) { }
        /// <summary>
        /// The second argument becomes InnerException, so the original failure stays reachable.
        /// </summary>
        public ColoringException(string message, Exception ex) : base(message, ex) { }
    }

    class InvalidEmployeeException : ApplicationException
    {
        public InvalidEmployeeException(string message) : base(message) { }
        public InvalidEmployeeException(string message, Exception ex) : base(message, ex) { }
    }
}
