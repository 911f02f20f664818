using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;

namespace CylaLia.ProcessForce.API.Scheduling
{
    public partial class MultiScheduleParameters
    {
        /// <summary>Adds the orders given, in their order, as Add adds one.</summary>
        public void AddRange(IEnumerable<IManufacturingOrder> mors)
        {
            foreach (IManufacturingOrder mor in mors)
            {
                Add(mor);
            }
        }
    }
}
