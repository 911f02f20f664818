/*
 * Handles context-menu actions on a plant-maintenance form: disconnecting a physical meter and
 * opening meter-reading and inspection reports. The first three methods look up a MeterReadingData
 * entry keyed by form unique ID and menu UID, and they do nothing if the dictionary is null or has
 * no such entry. The disconnection method adds a meter-reading document, reloads it and updates
 * it. Only when both writes return 0 does it change the effective-meter line on the form, save the
 * form and open the new reading. The report methods pass their filters through static fields on
 * the target form before loading it.
 */
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.EffectiveMeterReadingsHistory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MeterReadingReports.PhysicalMeterReadingsHistory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.InspectionResults;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    partial class PlantMaintenanceTools
    {
        internal static void PhysicalMeterDisconnection(SAPbouiCOM.Form form, string menuUID, Dictionary<string, MeterReadingData> meterReadingsData)
        {
            // The key joins the form and menu IDs with an underscore; form "F_5" and menu "M1"
            // give "F_5_M1".
            var formMenuUIDKey = string.Format("{0}_{1}", form.UniqueID, menuUID);
            if (meterReadingsData != null && meterReadingsData.ContainsKey(formMenuUIDKey))
            {
                IMeterReading meterReadingDocument = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.OT_METER_READING);
                var meterReadingData = meterReadingsData[formMenuUIDKey];
                meterReadingDocument.U_MICode = meterReadingData.MiCode;
                meterReadingDocument.U_EntryType = EntryType.PhysicalMeterDisconnection;
                meterReadingDocument.U_MeterType = meterReadingData.MeterType;
                meterReadingDocument.U_PhysicalMICode = meterReadingData.PhysicalMICode;
                meterReadingDocument.U_MeterUnit = meterReadingData.MeterUnit;
                meterReadingDocument.U_Remarks = meterReadingData.Remarks;
                meterReadingDocument.U_IsCorrection = meterReadingData.IsCorrection;
                // Runs after U_PhysicalMICode is copied, so an empty or whitespace physical code
                // marks the reading as LinkedMeter and any other value marks it as PhysicalMeter.
                meterReadingDocument.U_Meter = string.IsNullOrWhiteSpace(meterReadingDocument.U_PhysicalMICode) ? Meter.LinkedMeter : Meter.PhysicalMeter;
                meterReadingDocument.U_CreatedFromType = meterReadingData.CreatedFrom;
                (meterReadingDocument as API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                // All later steps depend on Add returning 0; any other result ends the method with
                // nothing further written.
                if (meterReadingDocument.Add() == 0)
                {
                    var docEntry = meterReadingDocument.DocEntry;
                    // Reloads the stored record by its DocEntry, so SaveMeterData and
                    // CloseCheckPoint act on the added document before Update writes it a second
                    // time.
                    meterReadingDocument.GetByKey(docEntry.ToString());
                    (meterReadingDocument as API.Documents.PlantMaintenance.MeterReading.MeterReading).SaveMeterData();
                    (meterReadingDocument as API.Documents.PlantMaintenance.MeterReading.MeterReading).CloseCheckPoint();
                    if (meterReadingDocument.Update() == 0)
                    {
                        // The item is rebuilt from the form's current values, so unsaved edits on
                        // the form are kept when it is written back.
                        IMaintainableItem maintainableItemDocument = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.OT_MAINTENANCE_ITEM);
                        maintainableItemDocument.LoadFromForm(form);
                        // RowNumber selects the effective-meter line that the menu was opened on;
                        // clearing its physical code detaches the meter from that line.
                        maintainableItemDocument.EffectiveMeters.SetCurrentLine(meterReadingData.RowNumber);
                        var effectiveMeter = (maintainableItemDocument.EffectiveMeters as EffectiveMeter);
                        effectiveMeter.U_PhysicalMICode = "";
                        effectiveMeter.U_EntryType = EntryType.PhysicalMeterDisconnection;
                        maintainableItemDocument.LoadToForm(form);
                        // The save is triggered through the OK button, which needs update mode to
                        // commit, so OK mode is switched; other modes are left unchanged.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        MaintainableItemContextMenuEventHandler.ClickOkButton(form);
                        // Shows the reading just created, looked up by the DocEntry from the add.
                        ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", meterReadingDocument.DocEntry.ToString(), ObjectTypes.OT_METER_READING);
                    }
                }
            }
        }


        internal static void EffectiveMeterReport(SAPbouiCOM.Form form, string menuUID, Dictionary<string, MeterReadingData> meterReadingsData)
        {
            var formMenuUIDKey = string.Format("{0}_{1}", form.UniqueID, menuUID);
            if (meterReadingsData != null && meterReadingsData.ContainsKey(formMenuUIDKey))
            {
                var meterReadingData = MaintainableItemContextMenuInitializer.MeterReadingsData[formMenuUIDKey];
                // These static fields act as the report's input and must be set before LoadForm
                // runs, or the report gets whatever values were left from an earlier call.
                EffectiveMeterReadingsForm.ExternalMiCode = meterReadingData.MiCode;
                EffectiveMeterReadingsForm.ExternalMeterType = meterReadingData.MeterType;
                FormDispatcher.Dispatch("DORBEFEN_EfMetReads").LoadForm(null); ;
            }
        }

        internal static void PhysicalMeterReport(SAPbouiCOM.Form form, string menuUID, Dictionary<string, MeterReadingData> meterReadingsData)
        {
            var formMenuUIDKey = string.Format("{0}_{1}", form.UniqueID, menuUID);
            if (meterReadingsData != null && meterReadingsData.ContainsKey(formMenuUIDKey))
            {
                var meterReadingData = MaintainableItemContextMenuInitializer.MeterReadingsData[formMenuUIDKey];
                PhysicalMeterReadingsForm.ExternalMiCode = meterReadingData.MiCode;
                PhysicalMeterReadingsForm.ExternalMeterType = meterReadingData.MeterType;
                // The physical report also filters on physical meter code and unit, which the
                // effective report does not use.
                PhysicalMeterReadingsForm.ExternalPhysicalMICode = meterReadingData.PhysicalMICode;
                PhysicalMeterReadingsForm.ExternalMeterUnit = meterReadingData.MeterUnit;
                FormDispatcher.Dispatch("DORBEFEN_PhMetReads").LoadForm(null); ;
            }
        }

        internal static void MaintenanceRegistry(string miCode, string miName)
        {
            // Works like the meter reports but takes its filters from the arguments rather than
            // from the dictionary, and also turns on ExternalShowEntries.
            InspectionResultsForm.ExternalMiCode = miCode;
            InspectionResultsForm.ExternalMiName = miName;
            InspectionResultsForm.ExternalShowEntries = true;
            FormDispatcher.Dispatch("DORBEFEN_InspectionResults").LoadForm(null);
        }
    }
}
