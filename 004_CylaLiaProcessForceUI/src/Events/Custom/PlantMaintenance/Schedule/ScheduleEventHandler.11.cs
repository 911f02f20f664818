/*
 * Recalculates and clears dependent fields on the plant-maintenance schedule form after edits, and
 * adjusts the form's layout after a resize. When a watched item's value changes, an empty schedule
 * document is filled from the form, a recalculation or field clearing is chosen by the item or
 * matrix column that changed, and the result is written back to the form. The form stays frozen
 * during this round trip and is unfrozen and released in a finally block. Resize handling is
 * passed to a restore-adjust helper and a resizer unless that helper turns it off.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Grid;
using CylaLia.Core.DI.Grid.Search;
using CylaLia.Core.DI.UDO;
using CylaLia.Core.DI.Utils;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Grid;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.Controls;
using DI = CylaLia.ProcessForce.API;
using System;
using System.Linq;
using Items = SAPbouiCOM.BoFormItemTypes;
using MSG = CylaLia.ProcessForce.Native.Languages.Labels;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Acts only when the value really changed and the item appears in ItemsToValidate;
            // otherwise nothing is frozen or loaded.
            if (itemEvent.ItemChanged == true && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form even if loading or a calculation
                    // throws.
                    form.Freeze(true);

                    // The document starts with an empty key and holds no data until LoadFromForm
                    // copies in the form's current values.
                    ISchedule schedule = DI.Core.Factory.UdoFactoryClass.CreateDocument("",
                        CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_PMSchedule);
                    var uid = itemEvent.ItemUID;
                    // For the serviced-lines matrix, the edited column decides which recalculation
                    // runs on the edited row.
                    if (uid == "DORBEFEN_PMS1")
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "ReqDate":
                            case "ReqTime":
                                ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                // Matrix rows are 1-based and the line collection is 0-based, so
                                // matrix row 3 selects line index 2; this must come after
                                // LoadFromForm so the calculation sees the loaded lines.
                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1 );
                                schedule.ServicedMIs.CalculateCurrentTriggerDate();
                                ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                break;
                            // Interval, warning or start changes recompute both the trigger and
                            // the required date, while a changed required date or time above
                            // recomputes only the trigger date.
                            case "PerfEvery":
                            case "FreqWarn":
                            case "StartDate":
                            case "StartTime":
                                ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                schedule.ServicedMIs.CalculateTriggerAndRequredDate(false);
                                ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                break;
                            case "ReqMetVal":
                                ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                schedule.ServicedMIs.CalculateCurrentTriggerMeterValue();
                                ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                break;
                            // The meter cases follow the same split as the date cases: a required
                            // meter value recomputes only the trigger value, while interval, start
                            // or warning changes recompute both values.
                            case "MeterInter":
                            case "StartVal":
                            case "MeterWarn":
                                ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                schedule.ServicedMIs.CalculateTriggerAndRequredMeterValue(false);
                                ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                break;
                            case "EMType":
                                {
                                    ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                    schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                    // An emptied type also empties the line's meter unit so no
                                    // unit is left without a type.
                                    if (String.IsNullOrEmpty(schedule.ServicedMIs.U_EMType))
                                        schedule.ServicedMIs.U_MeterUnit = "";
                                    ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                    // Cell access is reset after LoadToForm so it reflects the
                                    // written values; here the 1-based matrix row is passed
                                    // unchanged.
                                    PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, itemEvent.Row);
                                }
                                break;

                        }
                    }
                    else
                        switch (uid)
                        {
                            case "MiCodeTbx":
                                {
                                    ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                    // Clearing the code also blanks the meter unit, meter type and
                                    // name in one chained assignment.
                                    if (String.IsNullOrEmpty(schedule.U_MICode))
                                        schedule.U_MeterUnit
                                            = schedule.U_MeterType
                                            = schedule.U_MIName = "";
                                    ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                    break;
                                }
                            case "MetTypeTbx":
                                {
                                    ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                    if (String.IsNullOrEmpty(schedule.U_MeterType))
                                        schedule.U_MeterUnit = "";
                                    ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                    // Control access is refreshed after the write-back because it
                                    // depends on the meter type just cleared or kept.
                                    PMScheduleTools.SetControlsAccess(form, schedule);
                                    break;
                                }
                            // A plain round trip: nothing is changed, but the form is rewritten
                            // with the values as the document holds them.
                            case "CodeTbx":
                                ((DI.Core.UIUDOBean)schedule).LoadFromForm(form);
                                ((DI.Core.UIUDOBean)schedule).LoadToForm(form);
                                break;
                        }
                }
                finally
                {
                    form.Freeze(false);
                    // The form is not used after this point, so its COM reference is released
                    // here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }


        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // When the helper sets DisableEventAfterResize, both the restore adjustment and the
            // resize are skipped.
            if (!formRestoreAdjHelper.DisableEventAfterResize)
            {
                var form = application.Forms.Item(itemEvent.FormUID);
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Claims only events whose form type matches the one named in the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_PMSchedule";
        }
    }
}
