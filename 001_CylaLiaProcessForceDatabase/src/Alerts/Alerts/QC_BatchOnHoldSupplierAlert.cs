/*
 * Describes the "Batch On Hold Supplier" alert of the "Process Force" category through property
 * values only; the class name carries a QC_ prefix that the alert name does not.
 */
using System;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.Alerts
{
     [Install]
    public class QC_BatchOnHoldSupplierAlert : Alert
    {
        public QC_BatchOnHoldSupplierAlert()

        {
            this.Active = false;
            this.AlertName = "Batch On Hold Supplier";
            this.CategoryName = "Process Force";
            this.QueryName = "Alert: Batch On Hold Supplier";
            this.Priority = AlertManagementPriorityEnum.atp_Normal;


            this.Param = string.Empty;
            this.DayOfExecution = 1;
            this.FrequencyInterval = 1;
            FrequencyType = AlertManagementFrequencyType.atfi_Hours;
            ExecutionTime = DateTime.Today.AddHours(8);
            // SaveHistory is tYES here as in every alert class beside it.
            SaveHistory = BoYesNoEnum.tYES;

        }

    }
}
