/*
 * Handles item events on the maintenance schedule form. After-press events on the schedule-type
 * checkboxes and on serviced-item matrix cells rebuild a schedule document from the form's current
 * values and then reset which controls or cells are editable. Before-click events on row-number
 * cells load the dependent checklist or route grids. The Run button generates maintenance orders
 * on demand. Every branch that takes the current form from the event releases that COM object, and
 * any others it fetched, in a finally block, including on early returns.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    partial class ScheduleEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Called with every pressed item UID before the switch, so folder tabs and all
                // other items alike pass through it.
                ChangeFolder(form, itemEvent.ItemUID);
                switch (itemEvent.ItemUID)
                {
                    case "OutSrvCbx":
                    case "TimeBasCbx":
                    case "MetrBasCbx":
                    case "ManTrigCbx":
                        // The four checkboxes switch the kind of schedule. The document is rebuilt
                        // from the form here instead of being cached, so the access rules see the
                        // value that was just toggled.
                        ISchedule schedule = UdoFactoryClass.CreateDocument("",
                            ObjectTypes.ProcessForceMaintenanceSchedule);
                        (schedule as UIUDOBean).LoadFromForm(form);

                        PMScheduleTools.SetControlsAccess(form, schedule);
                        break;
                    case "DORBEFEN_PMS1":
                        switch (itemEvent.ColUID)
                        {
                            case "TimeBased":
                                schedule = UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.ProcessForceMaintenanceSchedule);
                                (schedule as UIUDOBean).LoadFromForm(form);
                                // The event row is 1-based and the serviced-item lines are
                                // 0-based. With 2 lines, a press on row 3 returns here (2 < 3),
                                // while row 2 selects line index 1.
                                if (schedule.ServicedMIs.Count < itemEvent.Row)
                                    return;

                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                // Gets the 1-based matrix row, while the document's current line
                                // was set with the 0-based index just above.
                                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, itemEvent.Row);
                                break;
                            case "MeterBased":

                                schedule = UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.ProcessForceMaintenanceSchedule);
                                (schedule as UIUDOBean).LoadFromForm(form);
                                if (schedule.ServicedMIs.Count < itemEvent.Row)
                                    return;

                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);

                                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, itemEvent.Row);

                                // Only a status bar warning is shown when a meter-based line has
                                // no EM type yet; the checkbox change itself is not undone.
                                if (schedule.ServicedMIs.U_MeterBased == YesNoType.Yes &&
                                    string.IsNullOrEmpty(schedule.ServicedMIs.U_EMType))
                                    ConnectionHolder.Application.StatusBar.SetText(
                                        Translation.GetTranslatedMessage("DORBEFEN_ServicedMi_SelectEMType",
                                            itemEvent.Row, schedule.ServicedMIs.U_MICode),
                                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                break;
                            // Handled the same way as the time-based column, without the extra
                            // meter-type warning.
                            case "OutService":
                                schedule = UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.ProcessForceMaintenanceSchedule);
                                (schedule as UIUDOBean).LoadFromForm(form);
                                if (schedule.ServicedMIs.Count < itemEvent.Row)
                                    return;

                                schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, itemEvent.Row);
                                break;
                        }

                        break;
                }
            }
            finally
            {
                // Runs on the early returns for out-of-range rows as well, so the form reference
                // is always released.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clicking a row-number cell selects a detail row, and each branch converts the 1-based
        /// event row to the 0-based index the loaders take. Folder changes and control access are
        /// handled in the after-press handler instead.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "DORBEFEN_PMS2" when itemEvent.ColUID == "RowNo":
                {
                    var schedule = itemEvent.CurrentForm;
                    try
                    {
                        // The form stays frozen while the grid reloads, and the finally unfreezes
                        // it before the release, even if loading throws.
                        schedule.Freeze(true);
                        LoadChecklist(schedule, itemEvent.Row - 1);
                    }
                    finally
                    {
                        schedule.Freeze(false);
                        Memory.ReleaseComObject(schedule);
                    }

                    break;
                }
                case "DORBEFEN_PMS4" when itemEvent.ColUID == "RowNo":
                {
                    var schedule = itemEvent.CurrentForm;
                    try
                    {
                        schedule.Freeze(true);
                        LoadRouteTasks(schedule, itemEvent.Row - 1);
                        // A newly chosen route reloads its tasks, so the route checklist is loaded
                        // with index -1 instead of a task row, since no task of that route has
                        // been clicked yet.
                        LoadRouteChecklist(schedule, -1);
                    }
                    finally
                    {
                        schedule.Freeze(false);
                        Memory.ReleaseComObject(schedule);
                    }

                    break;
                }
                case "RouteTasks" when itemEvent.ColUID == "RowNo":
                {
                    var schedule = itemEvent.CurrentForm;
                    try
                    {
                        schedule.Freeze(true);
                        // Only the checklist of the clicked route task is reloaded; the route
                        // tasks grid itself is left as it is.
                        LoadRouteChecklist(schedule, itemEvent.Row - 1);
                    }
                    finally
                    {
                        schedule.Freeze(false);
                        Memory.ReleaseComObject(schedule);
                    }

                    break;
                }
                case "RunBtn":
                {
                    var form = itemEvent.CurrentForm;
                    var items = form.Items;
                    // The button item is fetched only to read its Enabled state. The item, the
                    // Items collection and the form are all released together at the end.
                    var item = items.Item(itemEvent.ItemUID);
                    try
                    {
                        // A disabled Run button does nothing. Here the button item and the form are
                        // released by the outer finally.
                        if (!item.Enabled)
                            return;
                        switch (form.Mode)
                        {
                            // In update mode the form holds unsaved edits, so the user is asked to
                            // save first and no orders are generated.
                            case BoFormMode.fm_UPDATE_MODE:
                                ConnectionHolder.Application.StatusBar.SetText(
                                    Translation.GetTranslatedMessage("DORBEFEN_PMSchedule_SaveData"),
                                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                return;
                            // Only OK mode generates orders. Any other mode falls through without
                            // action, and the form is released by the outer finally.
                            case BoFormMode.fm_OK_MODE:
                                try
                                {
                                    form.Freeze(true);
                                    ISchedule schedule =
                                        UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceMaintenanceSchedule);
                                    (schedule as UIUDOBean).LoadFromForm(form);
                                    // The manual trigger flag is read from the form values, and
                                    // the same flag is passed on to the generator below.
                                    var manualTrigger = schedule.U_ManualTrigger == YesNoType.Yes;
                                    // Orders are generated on demand only for schedules flagged as
                                    // manually triggered. Other schedules return early, and the
                                    // inner finally still unfreezes the form.
                                    if (!manualTrigger)
                                        return;
                                    
                                    // The company's current date and time is the reference date
                                    // for order generation.
                                    var currentDate = ConnectionHolder.GetCompanyDateTime("");
                                    // Both options are fixed to true for a manual run: working
                                    // time tables and holidays are considered, and the schedule's
                                    // own settings decide how many orders are made.
                                    var considerWorkingTimeTableAndHolidays = true;
                                    var useScheduleSettingsToDefineMaintenanceOrdersCount = true;
                                    var scheduleCode = schedule.Code;
                                    var result =
                                        MaintenanceOrderGenerator.GenerateScheduledMaintainanceOrders(
                                            "",
                                            considerWorkingTimeTableAndHolidays,
                                            useScheduleSettingsToDefineMaintenanceOrdersCount, currentDate,
                                            scheduleCode, manualTrigger);
                                    // Errors without a code go to the status bar, marked as errors
                                    // unless flagged as warnings. Errors that carry a code are
                                    // registered with the exception handler instead.
                                    foreach (var error in result.Errors)
                                    {
                                        if (!error.Code.HasValue)
                                            ConnectionHolder.Application.SetStatusBarMessage(error.Message,
                                                BoMessageTime.bmt_Short, !error.IsWarning);
                                        else
                                            ExceptionHandler.RegisterError(error.Message, true);
                                    }

                                    // After a successful run, the open schedule form is located by
                                    // table and code and refreshed, so it shows data changed by
                                    // the generation. Errors reported in the loop above still show
                                    // before this refresh happens.
                                    if (result.Success)
                                        FormOpener.FindFormAndRefresh("DORBEFEN_PMSchedule", "@DORBEFEN_OPMS", "Code", scheduleCode, ObjectTypes.ProcessForceMaintenanceSchedule);
                                }
                                finally
                                {
                                    form.Freeze(false);
                                }

                                break;
                        }
                    }
                    finally
                    {
                        // One call releases the item, the collection and the form, whether the
                        // branch returned early or completed.
                        Memory.ReleaseComObject(new object[] { item, items, form });
                    }

                    break;
                }
            }
        }
    }
}
