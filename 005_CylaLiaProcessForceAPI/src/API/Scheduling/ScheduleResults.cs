using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.API.Scheduling
{
    /// <summary>
    /// The manufacturing orders a scheduling run hands to the scheduling board (written from its
    /// callers: the MOR selector, the order recommendation and the sales order fill it, the board's
    /// model reads it).
    /// </summary>
    public class ScheduleResults
    {
        public List<IManufacturingOrder> Results { get; set; } = new List<IManufacturingOrder>();
    }
}
