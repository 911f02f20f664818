/*
 * Declares six exception types that differ only by name, so callers can tell failures apart by
 * catching the specific type. Each derives directly from ApplicationException and passes its
 * message, and optionally an inner exception, unchanged to the base constructor.
 */
using System;

namespace CylaLia.ProcessForce.Tools.Calendars
{
    /// <summary>
    /// With no access modifier these classes are internal, so code outside this assembly can catch
    /// them only as ApplicationException.
    /// </summary>
    class InitializationException : ApplicationException
    {
        public InitializationException(string message) : base(message) { }
        /// <summary>
        /// Passing the caught exception here keeps it as InnerException, so its stack trace and
        /// message survive the wrap.
        /// </summary>
        public InitializationException(string message, Exception ex) : base(message, ex) { }
    }
    class InvalidDateException : ApplicationException
    {
        public InvalidDateException(string message) : base(message) { }
        public InvalidDateException(string message, Exception ex) : base(message, ex) { }
    }
    class InvalidCalendarDataException : ApplicationException
    {
        public InvalidCalendarDataException(string message) : base(message) { }
        public InvalidCalendarDataException(string message, Exception ex) : base(message, ex) { }
    }
    class CalendarDataNotFoundException : ApplicationException
    {
        public CalendarDataNotFoundException(string message) : base(message) { }
        public CalendarDataNotFoundException(string message, Exception ex) : base(message, ex) { }
    }
    class InvalidResourceException : ApplicationException
    {
        public InvalidResourceException(string message) : base(message) { }
        public InvalidResourceException(string message, Exception ex) : base(message, ex) { }
    }
    class InvalidFormException : ApplicationException
    {
        public InvalidFormException(string message) : base(message) { }
        public InvalidFormException(string message, Exception ex) : base(message, ex) { }
    }
}
