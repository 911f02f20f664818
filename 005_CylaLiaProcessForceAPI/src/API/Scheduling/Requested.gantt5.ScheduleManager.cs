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
        /// Schedules one order through the run of several orders (Schedule(MultiScheduleParameters)) with its
        /// rules: forward chooses the direction (forward from the planned start, else back from the planned end);
        /// a frozen order keeps its dates; a finished or closed order, or one with time recorded on a line, is
        /// refused (CannotRescheduleManufacturingOrderNotCorrectStatusesException). The callers write the order
        /// to their form themselves, so loadToForm changes nothing here.
        /// </summary>
        public void Schedule(IManufacturingOrder mor, bool forward = true, bool loadToForm = false)
        {
            var order = (ManufacturingOrder)mor;
            if (IsYes(order.FieldDictionary["U_Freeze"].Value))
                return;
            if (!CanReschedule(order))
                throw new CannotRescheduleManufacturingOrderNotCorrectStatusesException(mor.DocNum.ToString());
            ScheduleOrder(order, forward);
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
