/*
 * Holds the settings of the "Batch Inspection Date" alert in the "Process Force" category; the
 * constructor only assigns values and computes nothing except the execution time.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class BatchInspectionDateAlert : Alert
    {
        public BatchInspectionDateAlert()

        {
            this.Active = false;
            this.AlertName = "Batch Inspection Date";
            this.CategoryName = "Process Force";
            this.QueryName = "Alert: Batch Inspection Date";
            this.Priority = AlertManagementPriorityEnum.atp_Normal;


            this.Param = string.Empty;
            this.DayOfExecution = 1;
            this.FrequencyInterval = 1;
            FrequencyType = AlertManagementFrequencyType.atfi_Hours;
            // The time comes from DateTime.Today, so it is 08:00 on the day of construction, not a
            // fixed date.
            ExecutionTime = DateTime.Today.AddHours(8);
            SaveHistory = BoYesNoEnum.tYES;

        }

    }
}
