using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.Scheduling.Task;

namespace CylaLia.ProcessForce.API.Scheduling
{
    public partial class ScheduleManager
    {
        public ScheduleManager()
        {
        }

        public ScheduleManager(string token)
        {
            this.token = token;
        }

        /// <summary>
        /// Schedules one order (its operations' dates and times from its scheduling method). Its
        /// callers' flags (forward given as true whatever the order's method, loadToForm) and the
        /// anchor dates they set (a forward order's planned end from its required date) fit no rule
        /// of the run of several orders (Schedule(MultiScheduleParameters)), so this refuses, and
        /// the callers report the order as not created or not scheduled.
        /// </summary>
        public void Schedule(IManufacturingOrder mor, bool forward = true, bool loadToForm = false)
        {
            throw new System.NotSupportedException("The scheduling engine is not available.");
        }

        /// <summary>
        /// Writes onto each resource line of the order what its time recordings say: the receipted
        /// quantity and the status (partly completed once time is booked, closed once a recording
        /// closed the task). Answers whether any line of the order has recordings.
        /// </summary>
        public static bool FillReceiptedQtyOnMor(ref IManufacturingOrder mor, List<TaskStatusHelper> taskStatuses)
        {
            bool any = false;
            int docEntry = mor.DocEntry;
            foreach (ManufacturingOrderRoutingOperationResources line in mor.RoutingOperationResources)
            {
                int lineNum = line.U_LineNum;
                string rscCode = line.U_RscCode;
                var status = taskStatuses.FirstOrDefault(p => p.DocEntry == docEntry && p.LineNum == lineNum && p.RscCode == rscCode);
                if (status == null)
                {
                    line.ReceiptedQuantity = 0;
                    continue;
                }
                any = true;
                line.ReceiptedQuantity = status.ReceiptedQuantity;
                line.Status = status.Closed ? TaskStatus.Closed : TaskStatus.PartialyCompleted;
            }
            return any;
        }
    }
}
