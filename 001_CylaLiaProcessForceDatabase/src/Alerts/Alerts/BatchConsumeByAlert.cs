/*
 * Describes the "Batch Consume By" alert of the "Process Force" category entirely through property
 * values set on the Alert base, with no logic of its own.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class BatchConsumeByAlert : Alert
    {
        public BatchConsumeByAlert()

        {
            this.Active = false;
            this.AlertName = "Batch Consume By";
            this.CategoryName = "Process Force";
            this.QueryName = "Alert: Batch Consume By";
            this.Priority = AlertManagementPriorityEnum.atp_Normal;


            this.Param = string.Empty;
            this.DayOfExecution = 1;
            this.FrequencyInterval = 1;
            FrequencyType = AlertManagementFrequencyType.atfi_Hours;
            // Today is midnight of the day the object is built, so adding 8 hours gives 08:00 on
            // that day.
            ExecutionTime = DateTime.Today.AddHours(8);
            SaveHistory = BoYesNoEnum.tYES;

        }

    }
}
