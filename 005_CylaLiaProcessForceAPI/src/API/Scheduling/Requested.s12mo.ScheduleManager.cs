using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling.Helpers;

namespace CylaLia.ProcessForce.API.Scheduling
{
    public static partial class ScheduleManager
    {
        /// <summary>
        /// As the overload with the task statuses, reading them from the order's own time
        /// recordings first.
        /// </summary>
        public static bool FillReceiptedQtyOnMor(ref IManufacturingOrder mor)
        {
            return FillReceiptedQtyOnMor(ref mor, TaskStatusHelper.GetTaskStatusForMors(mor.Token, new List<int> { mor.DocEntry }));
        }
    }
}
