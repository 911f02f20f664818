/*
 * Handles the after-event of a choose-from-list selection on the meter reading form. It builds a
 * meter reading document from the current form, copies values from the first selected row onto it
 * according to which list was used, and writes the document back to the form. Because the form is
 * loaded into the document first, fields that the chosen list does not touch keep their current
 * values. Each list branch that writes back also moves the form from OK to update mode. The form
 * is frozen while it is updated, and the COM objects taken from the event are released in nested
 * finally blocks.
 */
using System;
using System.Text;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Scrap;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MaintenanceOrders.Receipt;
using CylaLia.ProcessForce.API.Documents.MaintenanceOrders;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Production;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Checkpoint;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Checkpoint;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.AdvancedLogic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    partial class MeterReadingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user picks from a choose-from-list; the list's UID decides which document
        /// fields are filled.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                ChooseFromListEvent oCFLEv = (ChooseFromListEvent)(itemEvent.CFL_Event);
                DataTable oDataTable = oCFLEv.SelectedObjects;
                try
                {
                    // Does nothing in find mode or when the event carries no selection table, so
                    // no document values are pushed while the form is being used to search.
                    if (frm.Mode != BoFormMode.fm_FIND_MODE
                        && oDataTable != null)
                    {
                        DataRows rows = oDataTable.Rows;
                        try
                        {
                            // Only row 0 is read below, so with several rows selected only the
                            // first counts.
                            if (rows.Count > 0)
                            {
                                try
                                {
                                    // Freezing stops the form redrawing for each field written by
                                    // LoadToForm; the matching unfreeze is in the finally block so
                                    // an exception cannot leave the form frozen.
                                    frm.Freeze(true);
                                    // The document is created with an empty key and then filled
                                    // from the form, so LoadToForm later writes back the form's
                                    // own values plus only the fields set in the chosen branch.
                                    IMeterReading abstractForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                                    (abstractForm as UIUDOBean).LoadFromForm(frm);
                                    // A list UID not named in a case matches nothing, so the form
                                    // is frozen and unfrozen with no change.
                                    switch (oCFLEv.ChooseFromListUID)
                                    {
                                        case "CFLMICodes":
                                            var micode = oDataTable.GetValue("Code", 0).ToString();
                                            if (!string.IsNullOrEmpty(micode))
                                            {
                                                // After the meter code changes, LoadMeterReadingData
                                                // is called on the concrete MeterReading type before
                                                // the values go back to the form.
                                                abstractForm.U_MICode = micode;
                                                (abstractForm as global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                                                (abstractForm as UIUDOBean).LoadToForm(frm);
                                                // Only OK mode is changed; a form in add mode stays
                                                // in add mode, and one already in update mode is
                                                // left as is.
                                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        case "CFLMainOrders":
                                            // Maintenance orders are picked by DocEntry, while the
                                            // other lists here take the Code column.
                                            var moCode = oDataTable.GetValue("DocEntry", 0).ToString();
                                            if (!string.IsNullOrEmpty(moCode))
                                            {
                                                abstractForm.U_MaintenanceOrder = moCode;
                                                (abstractForm as UIUDOBean).LoadToForm(frm);
                                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        case "CFLPhsMICodes":
                                            var meterCode = oDataTable.GetValue("Code", 0).ToString();
                                            if (!string.IsNullOrEmpty(meterCode))
                                            {
                                                abstractForm.U_PhysicalMICode = meterCode;
                                                // Picking a physical meter code also sets the meter
                                                // kind to physical and resets the status to planned.
                                                abstractForm.U_Meter = Meter.PhysicalMeter;
                                                abstractForm.U_Status = MeterReadingStatus.Planned;
                                                (abstractForm as UIUDOBean).LoadToForm(frm);
                                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        case "CFLMeterTypes":
                                            var type = oDataTable.GetValue("Code", 0).ToString();
                                            if (!string.IsNullOrEmpty(type))
                                            {
                                                abstractForm.U_MeterType = type;
                                                // The unit comes from the same selected row as the
                                                // meter type.
                                                abstractForm.U_MeterUnit = oDataTable.GetValue("U_MeterUnit",0).ToString();
                                                (abstractForm as global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading).LoadMeterReadingData();
                                                (abstractForm as UIUDOBean).LoadToForm(frm);
                                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        case "CFLTempMainOrders":
                                            var tempMoCode = oDataTable.GetValue("Code", 0).ToString();
                                            if (!string.IsNullOrEmpty(tempMoCode))
                                            {
                                                abstractForm.U_TemplateMainOrder = tempMoCode;
                                                (abstractForm as UIUDOBean).LoadToForm(frm);
                                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                        case "CFLCheckpoints":
                                            var checkpoint = oDataTable.GetValue("Code", 0).ToString();
                                            // All checkpoint columns are read before the
                                            // empty-code check, so each of these column names must
                                            // exist in the list's table.
                                            var checkMore = oDataTable.GetValue("U_CheckScope", 0).ToString();
                                            var checkType = oDataTable.GetValue("U_Type",0).ToString();
                                            var entryType = oDataTable.GetValue("U_RequiredEntry", 0).ToString();
                                            var meterType = oDataTable.GetValue("U_MeterType", 0).ToString();
                                            var followUp = oDataTable.GetValue("U_FollowUp", 0).ToString();
                                            var sourceFollowUp = oDataTable.GetValue("U_SourceFollowUp", 0).ToString();
                                            var memoFollowUp = oDataTable.GetValue("U_MemoFollowUp", 0).ToString();
                                            var remarks = oDataTable.GetValue("U_Remarks", 0).ToString();
                                            var meterCod = oDataTable.GetValue("U_MICode", 0).ToString();
                                            if (!string.IsNullOrEmpty(checkpoint))
                                            {
                                                // GetCheckpointData is looked up by the checkpoint
                                                // code, and its Template, Status and Priority
                                                // entries fill the maintenance order fields below.
                                                var meterTemplate = GetCheckpointData(checkpoint);
                                                abstractForm.U_CheckCode = checkpoint;
                                                abstractForm.U_CheckScope = checkMore;
                                                // The checkpoint type is set to Meter whatever the
                                                // selected row holds.
                                                abstractForm.U_CheckpointType = CheckpointType.Meter;
                                                // Only the exact value "Y" maps to Yes; empty or any
                                                // other text gives No, for example "N" or "" both
                                                // give No.
                                                abstractForm.U_RequiredEntry = entryType == "Y" ? YesNoType.Yes : YesNoType.No;
                                                // A newly chosen checkpoint always starts as not
                                                // done.
                                                abstractForm.U_Done = YesNoType.No;
                                                abstractForm.U_MeterType = meterType;
                                                abstractForm.U_MICode = meterCod;
                                                abstractForm.U_FollowUp = followUp == "Y" ? YesNoType.Yes : YesNoType.No;
                                                // The source text is turned into a FollowUpSource
                                                // value by FollowUpSourceConverter.
                                                abstractForm.U_SourceFollowUp = (FollowUpSource)FollowUpSourceConverter.Convert(sourceFollowUp);
                                                abstractForm.U_Memo = memoFollowUp;
                                                abstractForm.U_Remarks = remarks;
                                                abstractForm.U_TemplateMainOrder = meterTemplate["Template"];
                                                abstractForm.U_MainOrderStatus = meterTemplate["Status"];
                                                abstractForm.U_MainOrderPriority = meterTemplate["Priority"];
                                                // The find code is cleared whenever a checkpoint is
                                                // chosen.
                                                abstractForm.U_FindCode = "";
                                                (abstractForm as UIUDOBean).LoadToForm(frm);
                                                if (frm.Mode == BoFormMode.fm_OK_MODE)
                                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                            break;
                                    }
                                }
                                finally
                                {
                                    // Runs whether or not the switch threw, so the form always
                                    // returns to normal redrawing.
                                    frm.Freeze(false);
                                }
                            }
                        }
                        finally
                        {
                            // The rows collection is released here, inside the outer try, before
                            // the table it came from.
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
                finally
                {
                    // The table, event and form are released in this finally, so they are freed
                    // even when an exception is rethrown.
                    Memory.ReleaseComObject(oDataTable);
                    Memory.ReleaseComObject(oCFLEv);
                    Memory.ReleaseComObject(frm);
                }

            }
            catch { throw; }
        }
    }
}
