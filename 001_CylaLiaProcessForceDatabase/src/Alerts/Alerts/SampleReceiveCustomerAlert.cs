/*
 * Sets the defaults of the "Sample Receive Customer" alert under "Process Force": inactive, normal
 * priority, every 1 hour, history saved, and a query named from the alert name.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class SampleReceiveCustomerAlert : Alert
    {
        public SampleReceiveCustomerAlert()

        {
            this.Active = false;
            this.AlertName = "Sample Receive Customer";
            this.CategoryName = "Process Force";
            // Built as "Alert: " followed by the alert name, like the other alerts.
            this.QueryName = "Alert: Sample Receive Customer";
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
