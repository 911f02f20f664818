/*
 * Defines the exception type for cost accounting errors, with the usual four constructors that
 * pass a message, an inner exception or serialization data straight to Exception.
 */
using System;
using System.Runtime.Serialization;


namespace CylaLia.ProcessForce.CostAccounting
{
    [Serializable]
    public class CostAccountingException : Exception
    {
        public CostAccountingException()
            : base()
        {

        }
         
        public CostAccountingException(string message) 
            : base(message)
        {

        }

        public CostAccountingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Together with [Serializable], this lets the exception be rebuilt from serialized data.
        /// </summary>
        protected CostAccountingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
