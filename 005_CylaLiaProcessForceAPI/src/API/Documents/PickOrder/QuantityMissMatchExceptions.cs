using System;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    /// <summary>A line's serials do not add up to its quantity (the pick order screen then opens the serial selector).</summary>
    public class SerialNumberQuantityMissMatchException : Exception
    {
        public SerialNumberQuantityMissMatchException(string message) : base(message)
        {
        }
    }

    /// <summary>A line's batches do not add up to its quantity (the pick order screen then opens the batch selector).</summary>
    public class BatchNumberQuantityMissMatchException : Exception
    {
        public BatchNumberQuantityMissMatchException(string message) : base(message)
        {
        }
    }
}
