/*
 * Opens plant maintenance forms and inspection readings for a maintainable item. The report and
 * release helpers share one pattern: they copy their arguments into static External* fields on the
 * target form class, then load that form through FormDispatcher by its form type id. Those fields
 * must be set before LoadForm is called. InspectionReading looks up saved reading data for the
 * calling form and menu, then either creates a reading or opens an existing one.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        /// <summary>
        /// Sets the item code and name on the schedules report form class, then loads that form;
        /// only miCode and miName reach the form.
        /// </summary>
        internal static void PMSchedulesReportReport(string miCode, string miName, string pmScheduleCode = "", string pmScheduleLineCode = "", int pmScheduleLineId = 0)
        {
            try
            {
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport.PMSchedulesReportForm.ExternalMiCode = miCode;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.PMSchedulesReport.PMSchedulesReportForm.ExternalMiName = miName;
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_PMSchedReport").LoadForm();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Presets the release form with the item's code, class and category, and sets
        /// ExternalShowEntries to true before loading it.
        /// </summary>
        internal static void ReleaseMaintenanceOrders(string miCode, string miClass, string miCategory)
        {
            try
            {
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders.ReleaseMaintenanceOrdersForm.ExternalMiCode = miCode;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders.ReleaseMaintenanceOrdersForm.ExternalMiClass = miClass;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders.ReleaseMaintenanceOrdersForm.ExternalMiCategory = miCategory;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ReleaseMaintenanceOrders.ReleaseMaintenanceOrdersForm.ExternalShowEntries = true;
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_RelMainOrders").LoadForm();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the item code and name to the structure report form class before loading that
        /// form.
        /// </summary>
        internal static void MaintainableItemsStructureReport(string miCode, string miName)
        {
            try
            {
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport.MaintainableItemsStructureReportForm.ExternalMiCode = miCode;
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItemsStructureReport.MaintainableItemsStructureReportForm.ExternalMiName = miName;
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MIStructReport").LoadForm();
            }
            catch (Exception)
            {
                throw;
            }
        }

        internal static void InspectionReading(SAPbouiCOM.Form form, string menuUID, Dictionary<string, InspectionReadingData> inspectionReadingsData)
        {
            try
            {
                // The lookup key joins the form and menu ids with an underscore, so form "F_12"
                // and menu "M1" give "F_12_M1".
                var formUniqueID = string.Format("{0}_{1}", form.UniqueID, menuUID);
                // With a null dictionary or no entry for the key, nothing is opened and the method
                // just returns.
                if(inspectionReadingsData != null && inspectionReadingsData.ContainsKey(formUniqueID))
                {
                    var inspectionReadingData = inspectionReadingsData[formUniqueID];
                    // A reading is created when no inspection document number is stored yet or the
                    // stored reading was Rejected; in any other case the existing document is
                    // opened by its number.
                    if(string.IsNullOrWhiteSpace(inspectionReadingData.InspectionDocumentNumber) || inspectionReadingData.InspectionReadingStatus ==API.Documents.PlantMaintenance.Common.InspectionReadingStatus.Rejected)
                    {
                        CreateInspectionReading(inspectionReadingData);
                    }
                    else
                    {
                        OpenInspectionReading(inspectionReadingData.InspectionDocumentNumber);
                    }

                }

                return;


            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
