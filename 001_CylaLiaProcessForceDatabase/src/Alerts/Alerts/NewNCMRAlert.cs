/*
 * Defines the "New NCMR" alert in the "Process Force" category as values on the Alert base:
 * inactive, normal priority, hourly interval 1, execution at 08:00, with history.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class NewNCMRAlert : Alert
    {
        public NewNCMRAlert()

        {
            this.Active = false;
            this.AlertName = "New NCMR";
            this.CategoryName = "Process Force";
            this.QueryName = "Alert: New NCMR";
            this.Priority = AlertManagementPriorityEnum.atp_Normal;


            this.Param = string.Empty;
            this.DayOfExecution = 1;
            this.FrequencyInterval = 1;
            // With atfi_Hours, the interval of 1 set above counts in hours.
            FrequencyType = AlertManagementFrequencyType.atfi_Hours;
            ExecutionTime = DateTime.Today.AddHours(8);
            SaveHistory = BoYesNoEnum.tYES;

        }

    }
}
