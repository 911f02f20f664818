/*
 * Defines an exception type that holds no data of its own; its four constructors only pass a
 * message, an inner exception or serialization data on to the base Exception.
 */
using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    [Serializable]
    public class CannotChangeAllocationException : Exception
    {
        public CannotChangeAllocationException()
        {
        }
        public CannotChangeAllocationException(string message) : base(message)
        {
        }

        public CannotChangeAllocationException(string message, Exception inner) : base(message, inner)
        {
        }
        /// <summary>
        /// Used when an instance is deserialized.
        /// </summary>
        protected CannotChangeAllocationException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
