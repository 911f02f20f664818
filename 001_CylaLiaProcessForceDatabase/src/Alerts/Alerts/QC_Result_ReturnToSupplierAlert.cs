/*
 * Configures the "QC Result (ReturnToSupplier)" alert in the "Process Force" category with the
 * same inactive, normal-priority, hourly defaults as the other alert classes beside it.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
    [Install]
    public class QC_Result_ReturnToSupplierAlert : Alert
    {
        public QC_Result_ReturnToSupplierAlert()

        {
            this.Active = false;
            this.AlertName = "QC Result (ReturnToSupplier)";
            this.CategoryName = "Process Force";
            this.QueryName = "Alert: QC Result (ReturnToSupplier)";
            this.Priority = AlertManagementPriorityEnum.atp_Normal;


            this.Param = string.Empty;
            this.DayOfExecution = 1;
            this.FrequencyInterval = 1;
            FrequencyType = AlertManagementFrequencyType.atfi_Hours;
            // DateTime.Today plus 8 hours yields 08:00 on whatever day the constructor runs.
            ExecutionTime = DateTime.Today.AddHours(8);
            SaveHistory = BoYesNoEnum.tYES;

        }

    }
}
