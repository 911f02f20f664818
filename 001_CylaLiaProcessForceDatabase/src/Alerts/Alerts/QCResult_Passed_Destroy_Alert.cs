/*
 * Holds the defaults of the "QC Result (Passed/ Destroy)" alert in the "Process Force" category:
 * built inactive at normal priority, repeating hourly with interval 1, first run at 08:00.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class QCResult_Passed_Destroy_Alert : Alert
    {
        public QCResult_Passed_Destroy_Alert()

        {
            this.Active = false;
            this.AlertName = "QC Result (Passed/ Destroy)";
            this.CategoryName = "Process Force";
            // Keeps the space after the slash so it matches AlertName behind the "Alert: " prefix.
            this.QueryName = "Alert: QC Result (Passed/ Destroy)";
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
