/*
 * Gives the "Closed NCMR" alert in the "Process Force" category its defaults: created with Active
 * false, normal priority, repeating every 1 hour, history saved.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class ClosedNCMRAlert : Alert
    {
        public ClosedNCMRAlert()

        {
            this.Active = false;
            this.AlertName = "Closed NCMR";
            this.CategoryName = "Process Force";
            // Follows the "Alert: " plus alert-name form shared by all the alert classes beside
            // it.
            this.QueryName = "Alert: Closed NCMR";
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
