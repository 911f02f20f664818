/*
 * Checks and recalculates the serviced-item rows and header fields of forms whose type is
 * "DORBEFEN_PMSchedule". Before validation, it parses the duration and hours-per-day cells, runs
 * the meter and frequency warning checks, and cancels the event when a value is rejected. After a
 * changed item is validated, it recalculates dependent trigger dates, meter values and cleared
 * fields. Almost every path follows the same order: freeze the form, create an ISchedule through
 * UdoFactoryClass, LoadFromForm, select the row with SetCurrentLine, modify or check, LoadToForm,
 * and unfreeze in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before a value is accepted, dispatching on item and column; any path that calls
        /// SetBubbleEvent(false) keeps the edited value from being accepted, and each freeze is
        /// paired with an unfreeze in finally so an exception cannot leave the form frozen.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Both nullables start empty and are filled by ConvertStringAsTimeSpan through ref;
            // each is read only after that call returns true.
            System.TimeSpan? timeSpan = null;
            TimeSpan? hoursPerDay = null;
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                // The serviced-item matrix; its columns are validated one row at a time, using
                // itemEvent.Row.
                case "DORBEFEN_PMS1":
                    {
                        switch (itemEvent.ColUID)
                        {
                            case "MODuration":
                                {
                                    // Freezing suppresses redraw while the cell is read and the
                                    // document may be written back to the form.
                                    form.Freeze(true);
                                    // Each intermediate COM object is kept in its own variable so
                                    // that the finally block can release every one of them.
                                    SAPbouiCOM.Items items = form.Items;
                                    SAPbouiCOM.Item item = items.Item(itemEvent.ItemUID);
                                    SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                                    SAPbouiCOM.Columns columns = matrix.Columns;
                                    SAPbouiCOM.Column column = columns.Item(itemEvent.ColUID);
                                    SAPbouiCOM.Cells cells = column.Cells;
                                    SAPbouiCOM.Cell cell = cells.Item(itemEvent.Row);
                                    SAPbouiCOM.EditText editText = cell.Specific as SAPbouiCOM.EditText;
                                    try
                                    {
                                        // An unparsable duration resets the cell to zero and
                                        // rejects the edit instead of storing a partial value.
                                        if (!MaintenanceOrderTools.ConvertStringAsTimeSpan(editText.Value, ref timeSpan))
                                        {
                                            editText.Value = "0:00:00";
                                            SetBubbleEvent(false);
                                            // This break leaves the column switch from inside the
                                            // try; the finally block still runs, so the form is
                                            // unfrozen and the COM objects are released.
                                            break;
                                        }

                                        // The schedule is rebuilt from the current form contents
                                        // so the new duration lands on the matching line, and
                                        // LoadToForm then pushes the whole document back.
                                        ISchedule Schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                                        Schedule.LoadFromForm(form, true);
                                        Schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        Schedule.ServicedMIs.U_MODuration = timeSpan.Value;
                                        Schedule.LoadToForm(form);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Any failure while loading or writing the document
                                        // rejects the edit and shows the error in the status bar.
                                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        // The edit is rejected here as well, so a value that could
                                        // not be written to the document is not kept in the cell.
                                        SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                        // Releases the objects in the reverse order they were
                                        // obtained, from the cell editor back to the items
                                        // collection.
                                        Memory.ReleaseComObject(editText, cell, cells, column, columns, matrix, item, items);
                                    }
                                    break;
                                }
                            // Same cell lookup and release pattern as the duration column, but the
                            // parsed value must also pass CheckHoursPerDayValue.
                            case "HrsPerDay":
                                {
                                    form.Freeze(true);
                                    SAPbouiCOM.Items items1 = form.Items;
                                    SAPbouiCOM.Item item1 = items1.Item(itemEvent.ItemUID);
                                    SAPbouiCOM.Matrix matrix1 = item1.Specific as SAPbouiCOM.Matrix;
                                    SAPbouiCOM.Columns columns1 = matrix1.Columns;
                                    SAPbouiCOM.Column column1 = columns1.Item(itemEvent.ColUID);
                                    SAPbouiCOM.Cells cells1 = column1.Cells;
                                    SAPbouiCOM.Cell cell1 = cells1.Item(itemEvent.Row);
                                    SAPbouiCOM.EditText editText1 = cell1.Specific as SAPbouiCOM.EditText;
                                    try
                                    {
                                        // The && short-circuits, so CheckHoursPerDayValue runs
                                        // only on a value that parsed; a failure of either check
                                        // takes the else branch.
                                        if (MaintenanceOrderTools.ConvertStringAsTimeSpan(editText1.Value, ref hoursPerDay) && MaintenanceOrderTools.CheckHoursPerDayValue(hoursPerDay))
                                        {
                                            ISchedule Schedule1 = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                                            Schedule1.LoadFromForm(form, true);
                                            Schedule1.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                            Schedule1.ServicedMIs.U_HoursPerDay = hoursPerDay.Value;
                                            Schedule1.LoadToForm(form);
                                        }
                                        else
                                        {
                                            // A rejected entry is replaced with 8:00:00 and the
                                            // restriction message is shown by its resource key
                                            // before the event is cancelled.
                                            editText1.Value = "8:00:00";
                                            CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_MaintenanceOrderTemplate_HoursPerDayRestriction");
                                            SetBubbleEvent(false);
                                        }
                                    }
                                    catch (Exception exception1)
                                    {
                                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception1.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                        Memory.ReleaseComObject(editText1, cell1, cells1, column1, columns1, matrix1, item1, items1);
                                    }
                                    break;
                                }
                            // Meter interval and meter warning cells are only checked, not written
                            // back; the form keeps the typed value unless the check throws.
                            case "MeterInter":
                            case "MeterWarn":
                                {
                                    // No cell objects are fetched in this case, so the finally
                                    // block only unfreezes the form.
                                    form.Freeze(true);
                                    try
                                    {
                                        ISchedule Schedule2 = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                                        // Only the current line's meter interval and warning
                                        // values are passed to the constraint check after
                                        // SetCurrentLine selects the row.
                                        Schedule2.LoadFromForm(form);
                                        Schedule2.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        // Any exception from the constraint check reaches the
                                        // catch below, which shows its message and rejects the
                                        // edit.
                                        Schedule2.ServicedMIs.CheckMeterWarningConstraints();
                                    }
                                    catch (Exception exception2)
                                    {
                                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception2.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                    }
                                    break;
                                }
                            // Frequency columns mirror the meter case: load, select the row, run
                            // CheckFrequencyWarningConstraints, and reject on exception.
                            case "PerfEvery":
                            case "FreqWarn":
                                {
                                    form.Freeze(true);
                                    try
                                    {
                                        ISchedule Schedule3 = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                                        Schedule3.LoadFromForm(form);
                                        Schedule3.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                        Schedule3.ServicedMIs.CheckFrequencyWarningConstraints();
                                    }
                                    catch (Exception exception3)
                                    {
                                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception3.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                    }
                                    break;
                                }
                        }
                        // Leaves the outer switch after any column, including columns that match
                        // no case and are accepted unchanged.
                        break;
                    }
                // Header text boxes for frequency values run the document-level frequency check
                // instead of a per-line check, so no row is selected.
                case "PEveryTbx":
                case "FWarnTbx":
                    {
                        form.Freeze(true);
                        try
                        {
                            ISchedule Schedule4 = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                            Schedule4.LoadFromForm(form);
                            // As in the matrix cases, nothing is written back; the check only
                            // decides whether the event is cancelled.
                            Schedule4.CheckFrequencyWarningConstraints();
                        }
                        catch (Exception exception4)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception4.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                // Header meter interval and warning boxes get the document-level meter check, with
                // the same reject-on-exception handling.
                case "MetIntTbx":
                case "MetWrnTbx":
                    {
                        form.Freeze(true);
                        try
                        {
                            ISchedule Schedule5 = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                            Schedule5.LoadFromForm(form);
                            Schedule5.CheckMeterWarningConstraints();
                        }
                        catch (Exception exception5)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception5.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs after a value has been accepted, recomputing fields that depend on it and writing
        /// the whole schedule back to the form.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Items that did not change, or that are not listed in ItemsToValidate, skip all work,
            // including the freeze and the document creation.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // One schedule instance serves every branch; an item or column with no case
                    // below freezes and unfreezes the form without loading anything.
                    ISchedule Schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                    switch (itemEvent.ItemUID)
                    {
                        case "DORBEFEN_PMS1":
                            {
                                switch (itemEvent.ColUID)
                                {
                                    // A changed required date or time recomputes only the current
                                    // trigger date of that row.
                                    case "ReqDate":
                                    case "ReqTime":
                                        {
                                            Schedule.LoadFromForm(form, true);
                                            Schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                            Schedule.ServicedMIs.CalculateCurrentTriggerDate();
                                            Schedule.LoadToForm(form);
                                            break;
                                        }
                                    // Changing a start value or the frequency recomputes both the
                                    // trigger and the required date; SetInitDate is passed false
                                    // for all four columns.
                                    case "StartDate":
                                    case "StartTime":
                                    case "PerfEvery":
                                    case "FreqWarn":
                                        {
                                            Schedule.LoadFromForm(form, true);
                                            Schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                            Schedule.ServicedMIs.CalculateTriggerAndRequredDate(SetInitDate: false);
                                            Schedule.LoadToForm(form);
                                            break;
                                        }
                                    // A changed required meter value recomputes only the current
                                    // trigger meter value of that row.
                                    case "ReqMetVal":
                                        {
                                            Schedule.LoadFromForm(form, true);
                                            Schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                            Schedule.ServicedMIs.CalculateCurrentTriggerMeterValue();
                                            Schedule.LoadToForm(form);
                                            break;
                                        }
                                    // Start value, meter interval and meter warning changes
                                    // recompute both the trigger and the required meter value,
                                    // with SetInitValue false.
                                    case "StartVal":
                                    case "MeterInter":
                                    case "MeterWarn":
                                        {
                                            Schedule.LoadFromForm(form, true);
                                            Schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                            Schedule.ServicedMIs.CalculateTriggerAndRequredMeterValue(SetInitValue: false);
                                            Schedule.LoadToForm(form);
                                            break;
                                        }
                                    // Clearing the type on a row also clears its meter unit.
                                    case "EMType":
                                        {
                                            Schedule.LoadFromForm(form, true);
                                            Schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                            if (string.IsNullOrEmpty(Schedule.ServicedMIs.U_EMType)) { Schedule.ServicedMIs.U_MeterUnit = ""; }
                                            Schedule.LoadToForm(form);
                                            // Cell access is adjusted after LoadToForm, so it
                                            // applies to the refreshed row; this call receives the
                                            // matrix row number itself, not Row - 1.
                                            PMScheduleTools.SetAccessToCelservicedMiMatrix(form, Schedule, itemEvent.Row);
                                            break;
                                        }
                                }
                                break;
                            }
                        // Emptying the header code clears the dependent name, meter type and meter
                        // unit together in one chained assignment.
                        case "MiCodeTbx":
                            {
                                Schedule.LoadFromForm(form, true);
                                if (string.IsNullOrEmpty(Schedule.U_MICode)) { Schedule.U_MIName = Schedule.U_MeterType = Schedule.U_MeterUnit = ""; }
                                Schedule.LoadToForm(form);
                                break;
                            }
                        // Emptying the header meter type clears the meter unit, after which
                        // control access is set from the updated schedule.
                        case "MetTypeTbx":
                            {
                                Schedule.LoadFromForm(form, true);
                                if (string.IsNullOrEmpty(Schedule.U_MeterType)) { Schedule.U_MeterUnit = ""; }
                                Schedule.LoadToForm(form);
                                // SetControlsAccess runs after LoadToForm, so it sees the form
                                // with the cleared unit already in place.
                                PMScheduleTools.SetControlsAccess(form, Schedule);
                                break;
                            }
                        // A code change is round-tripped through the document, so its LoadFromForm
                        // and LoadToForm refresh the form without extra logic.
                        case "CodeTbx":
                            {
                                Schedule.LoadFromForm(form, true);
                                Schedule.LoadToForm(form);
                                break;
                            }
                    }
                }
                finally
                {
                    form.Freeze(false);
                    // Unlike the before-validation handler, this path also releases the form COM
                    // object once the frozen state has been cleared.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Returns at once while the restore helper's DisableEventAfterResize flag is set;
        /// otherwise the helper processes the resize before the resizer lays out the form.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            // The form is looked up again by its UID through the application, and the reference is
            // passed by ref to the resizer.
            var form = this.application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            this.formresizer.Resize(ref form);
        }

        /// <summary>
        /// Restricts this handler to events whose FormTypeEx is exactly "DORBEFEN_PMSchedule";
        /// events from any other form type return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_PMSchedule";
        }
    }
}
