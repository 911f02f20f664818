/*
 * Configures the "Move Batch to QC Whs" alert of the "Process Force" category by property
 * assignment alone, identical in schedule and priority to the other alert classes beside it.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class MoveBatchToQCWhsAlert : Alert
    {
        public MoveBatchToQCWhsAlert()

        {
            // With Active false the alert is defined but not switched on.
            this.Active = false;
            this.AlertName = "Move Batch to QC Whs";
            this.CategoryName = "Process Force";
            this.QueryName = "Alert: Move Batch to QC Whs";
            this.Priority = AlertManagementPriorityEnum.atp_Normal;


            this.Param = string.Empty;
            this.DayOfExecution = 1;
            this.FrequencyInterval = 1;
            FrequencyType = AlertManagementFrequencyType.atfi_Hours;
            ExecutionTime = DateTime.Today.AddHours(8);
            SaveHistory = BoYesNoEnum.tYES;

        }

    }
}
