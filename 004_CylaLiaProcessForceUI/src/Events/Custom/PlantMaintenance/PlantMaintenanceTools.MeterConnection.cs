/*
 * Opens meter reading forms prefilled from MeterReadingData, and links a physical meter to one
 * effective meter line of a maintainable item. CreateMeterReading fills a newly loaded reading
 * form through a meter reading document. OpenMeterReading shows a stored reading and rewrites its
 * checkpoint and follow-up fields only when it came from a printed work order.
 * PhysicalMeterConnection finds the data by form and menu, adds and updates a reading document,
 * writes the physical code back to the item form, saves that form with its OK button and opens the
 * new reading. Each form edit runs while the form is frozen, with the unfreeze in a finally block.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    internal partial class PlantMaintenanceTools
    {
        [ExtremelyVerbose()]
        private static void CreateMeterReading(MeterReadingData meterReadingData)
        {
            // The form is loaded before the try block, so if loading throws, the finally block
            // that unfreezes the form does not run.
            Form formMeter = FormDispatcher.Dispatch("DORBEFEN_MeterRead").LoadForm();
            try
            {
                formMeter.Freeze(true);

                // The document starts empty and is filled from the form first, so fields not
                // overwritten below keep the values the new form already holds.
                IMeterReading meterReading = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OMRI);
                meterReading.LoadFromForm(formMeter);

                meterReading.U_MaintenanceOrder = meterReadingData.MoDocEntry.ToString();
                meterReading.U_MaintenanceOrderCheckpointLineNum = meterReadingData.ChecklistLineNum;
                meterReading.U_MICode = meterReadingData.MiCode;
                meterReading.U_MeterType = meterReadingData.MeterType;
                meterReading.U_PhysicalMICode = meterReadingData.PhysicalMICode;
                meterReading.U_EntryType = meterReadingData.EntryType;
                meterReading.U_MeterUnit = meterReadingData.MeterUnit;
                meterReading.U_Remarks = meterReadingData.Remarks;
                meterReading.U_IsCorrection = meterReadingData.IsCorrection;
                // The meter kind follows the physical code: blank or whitespace gives Reference,
                // any other text gives Physical.
                meterReading.U_Meter = string.IsNullOrWhiteSpace(meterReading.U_PhysicalMICode) ? API.Documents.PlantMaintenance.MeterReading.Meter.Reference : API.Documents.PlantMaintenance.MeterReading.Meter.Physical;
                meterReading.U_CheckCode = meterReadingData.CheckpointCode;
                meterReading.U_CheckScope = meterReadingData.CheckScope;
                meterReading.U_Done = meterReadingData.Done;
                meterReading.U_RequiredEntry = meterReadingData.RequiredEntry;
                meterReading.U_FollowUp = meterReadingData.FollowUp;
                meterReading.U_SourceFollowUp = meterReadingData.SourceFollowUp;

                // With FollowUp No, pointResult is false and meterResult is true: the memo is
                // kept, the template order and priority are cleared and the status becomes no.
                // With Yes and source PointResult both flags are true and all fields are kept.
                // With Yes and source MeterReading only the memo is kept. With Yes and any other
                // source the memo is cleared too.
                var followUp = meterReading.U_FollowUp == API.Enumerators.YesNoType.Yes;
                var pointResult = followUp && meterReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.PointResult;
                var meterResult = !followUp || meterReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.PointResult || meterReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.MeterReading;

                meterReading.U_Memo = meterResult ? meterReading.U_Memo : "";
                meterReading.U_Remarks = meterReading.U_Remarks;
                meterReading.U_TemplateMainOrder = pointResult ? meterReading.U_TemplateMainOrder : "";
                meterReading.U_MainOrderStatus = pointResult ? meterReading.U_MainOrderStatus : API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.no;
                meterReading.U_MainOrderPriority = pointResult ? meterReading.U_MainOrderPriority : "";

                meterReading.U_CreatedFromType = meterReadingData.CreatedFrom;
                (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                meterReading.LoadToForm(formMeter);

                // Runs after LoadToForm, so the control setup uses both the filled form and the
                // document.
                API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(formMeter, meterReading);
            }
            finally
            {
                formMeter.Freeze(false);
            }
        }

        [ExtremelyVerbose()]
        private static void OpenMeterReading(MeterReadingData meterReadingData)
        {
           // The stored reading is found by ReadingDocEntry. For any origin other than
           // PrintWorkOrder the form is shown as stored, without changes.
           var formMeter = FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", meterReadingData.ReadingDocEntry, API.Core.ObjectTypes.DORBEFEN_OMRI);
            if (meterReadingData.CreatedFrom == API.Documents.PlantMaintenance.MeterReading.CreatedFromType.PrintWorkOrder)
            {
                try
                {
                    formMeter.Freeze(true);
                    IMeterReading meterReading = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OMRI);
                    meterReading.LoadFromForm(formMeter);

                    // Fewer fields are copied than on creation: MI code, meter type, units,
                    // remarks and the physical code stay as stored.
                    meterReading.U_MaintenanceOrder = meterReadingData.MoDocEntry.ToString();
                    meterReading.U_MaintenanceOrderCheckpointLineNum = meterReadingData.ChecklistLineNum;
                    meterReading.U_CheckCode = meterReadingData.CheckpointCode;
                    meterReading.U_CheckScope = meterReadingData.CheckScope;
                    meterReading.U_Done = meterReadingData.Done;
                    meterReading.U_RequiredEntry = meterReadingData.RequiredEntry;
                    meterReading.U_FollowUp = meterReadingData.FollowUp;
                    meterReading.U_SourceFollowUp = meterReadingData.SourceFollowUp;

                    // Same follow-up rules as on creation: the memo is kept unless follow-up is
                    // Yes from a source other than PointResult or MeterReading, and the order
                    // fields are kept only for follow-up Yes from PointResult.
                    var followUp = meterReading.U_FollowUp == API.Enumerators.YesNoType.Yes;
                    var pointResult = followUp && meterReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.PointResult;
                    var meterResult = !followUp || meterReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.PointResult || meterReading.U_SourceFollowUp == API.Documents.PlantMaintenance.Common.FollowUpSource.MeterReading;

                    meterReading.U_Memo = meterResult ? meterReading.U_Memo : "";
                    meterReading.U_Remarks = meterReading.U_Remarks;
                    meterReading.U_TemplateMainOrder = pointResult ? meterReading.U_TemplateMainOrder : "";
                    meterReading.U_MainOrderStatus = pointResult ? meterReading.U_MainOrderStatus : API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.no;
                    meterReading.U_MainOrderPriority = pointResult ? meterReading.U_MainOrderPriority : "";

                    meterReading.U_CreatedFromType = meterReadingData.CreatedFrom;
                    meterReading.LoadToForm(formMeter);
                }
                finally
                {
                    formMeter.Freeze(false);
                }
            }
        }

        [ExtremelyVerbose()]
        internal static void PhysicalMeterConnection(Form form, string menuUID, string physicalMICode, API.Documents.PlantMaintenance.MeterReading.EntryType entryType, Dictionary<string, MeterReadingData> meterReadingsData)
        {

            // The lookup key joins the form and the menu, e.g. form "F_5" and menu "M1" give
            // "F_5_M1".
            var uniqueKey = $"{form.UniqueID}_{menuUID}";
            // If the code is blank, the dictionary is null or the key is missing, the method
            // returns without doing anything.
            if (!string.IsNullOrWhiteSpace(physicalMICode) && meterReadingsData != null && meterReadingsData.ContainsKey(uniqueKey))
            {
                var mrd = meterReadingsData[uniqueKey];

                // This changes the entry held in the caller's dictionary, so the new physical code
                // and remarks stay there after the call.
                mrd.PhysicalMICode = physicalMICode;
                mrd.Remarks = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_PhysicalMeterConnectionRemarks", mrd.PhysicalMICode, mrd.MiCode, mrd.MeterType);

                IMeterReading meterReading = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OMRI);

                meterReading.U_MICode = mrd.MiCode;
                // The reading is always recorded as Physical, while the entryType argument is
                // written only to the effective meter line further down.
                meterReading.U_EntryType = API.Documents.PlantMaintenance.MeterReading.EntryType.Physical;
                meterReading.U_MeterType = mrd.MeterType;
                meterReading.U_PhysicalMICode = mrd.PhysicalMICode;
                meterReading.U_MeterUnit = mrd.MeterUnit;
                meterReading.U_Remarks = mrd.Remarks;
                meterReading.U_IsCorrection = mrd.IsCorrection;
                // The guard above ensures physicalMICode is not blank, so this picks Physical
                // here.
                meterReading.U_Meter = string.IsNullOrWhiteSpace(meterReading.U_PhysicalMICode) ? API.Documents.PlantMaintenance.MeterReading.Meter.Reference : API.Documents.PlantMaintenance.MeterReading.Meter.Physical;
                meterReading.U_CreatedFromType = mrd.CreatedFrom;
                (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                // Add and Update return 0 on success. On any other result the method stops: the
                // item form is left unchanged and no form is opened.
                if (meterReading.Add() == 0)
                {
                    // Reloads the record by the DocEntry that Add assigned, so SaveMeterData and
                    // CloseCheckPoint act on the stored document.
                    var key = meterReading.DocEntry;
                    meterReading.GetByKey(key.ToString());
                    (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).SaveMeterData();
                    (meterReading as API.Documents.PlantMaintenance.MeterReading.MeterReading).CloseCheckPoint();

                    // The stored reading is updated first; only after that is the maintainable
                    // item form changed.
                    if (meterReading.Update() == 0)
                    {
                        IMaintainableItem maintainableItem = (IMaintainableItem)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OMNT);
                        // The item is read from the current form, so unsaved edits on that form
                        // are carried through.
                        maintainableItem.LoadFromForm(form);

                        // RowNumber from the stored data selects which effective meter line gets
                        // the physical code and entry type.
                        maintainableItem.EffectiveMeters.SetCurrentLine(mrd.RowNumber);
                        var effMeter = maintainableItem.EffectiveMeters as API.Documents.PlantMaintenance.MaintainableItem.EffectiveMeter;
                        effMeter.U_PhysicalMICode = physicalMICode;
                        effMeter.U_EntryType = entryType;

                        maintainableItem.LoadToForm(form);

                        // Switching from OK mode to update mode lets the OK button click below
                        // save the change. In other modes the form mode is left as it is.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        // Refreshes which entry type cells can be edited, now that the line has a
                        // new entry type.
                        MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, maintainableItem);

                        MaintainableItemContextMenuEventHandler.ClickOkButton(form);

                        // After the item is saved, the new reading opens by its DocEntry so the
                        // user can see it.
                        FormOpener.OpenDocumentForm("DORBEFEN_MeterRead", meterReading.DocEntry.ToString(), API.Core.ObjectTypes.DORBEFEN_OMRI);
                    }                   
                }
            }

        }
    }
}
