/*
 * Sets up the "Batch Expiry Date" alert under "Process Force" as plain property values: inactive,
 * normal priority, hourly with an interval of 1, and history kept.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class BatchExpiryDateAlert : Alert
    {
        public BatchExpiryDateAlert()

        {
            this.Active = false;
            this.AlertName = "Batch Expiry Date";
            this.CategoryName = "Process Force";
            // The query name is the alert name with "Alert: " in front, the same pattern every
            // alert class here follows.
            this.QueryName = "Alert: Batch Expiry Date";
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
