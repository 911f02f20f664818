/*
 * Sets the properties of the "QC Result (ContinueProduction)" alert under "Process Force"; the
 * class holds no state beyond what its Alert base holds and runs no logic.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
    [Install]
    public class QCResult_ContinueProductionAlert : Alert
    {
        public QCResult_ContinueProductionAlert()

        {
            this.Active = false;
            this.AlertName = "QC Result (ContinueProduction)";
            this.CategoryName = "Process Force";
            // The text inside the parentheses has no space, matching AlertName exactly after the
            // "Alert: " prefix.
            this.QueryName = "Alert: QC Result (ContinueProduction)";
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
