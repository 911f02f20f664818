/*
 * Handles mouse events on the preventive maintenance schedule form. Most handlers get a fresh
 * ISchedule object from UdoFactoryClass and call LoadFromForm, so they work on the values the form
 * holds at that moment, and some then call LoadToForm to write changes back. Each handler that
 * takes itemEvent.CurrentForm releases that COM form object before it ends. Where a handler
 * freezes the form, it unfreezes it in a finally block so that the form never stays frozen after
 * an exception. The two double-click handlers on the attachments matrix share the static
 * ScheduleForm.IsFileDialogDisplayed flag, so the Before handler must run before the After handler
 * for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.ProcessForceException;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Schedule;
using SAPbouiCOM;
using System;
using System.Linq;
using static System.String;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after an item is pressed. The finally block releases the form on every path,
        /// including each early return.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Called for every pressed item before any item check, so folder handling does not
                // depend on which item was pressed.
                ChangeFolder(form, itemEvent.ItemUID);
                switch (itemEvent.ItemUID)
                {
                    // The four schedule-type checkboxes share one path: the schedule is rebuilt
                    // from the form and PMScheduleTools.SetControlsAccess is called with it, then
                    // the handler returns without checking columns.
                    case "OutSrvCbx":
                    case "TimeBasCbx":
                    case "MetrBasCbx":
                    case "ManTrigCbx":
                        {
                            ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                            uiBean.LoadFromForm(form);
                            PMScheduleTools.SetControlsAccess(form, uiBean);
                            return;
                        }
                    // Only presses on the DORBEFEN_PMS1 matrix go on to the column switch below.
                    // Any other item returns at once.
                    case "DORBEFEN_PMS1":
                        break;
                    default:
                        return;
                }
                switch (itemEvent.ColUID)
                {
                    case "TimeBased":
                    {
                        ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                        uiBean.LoadFromForm(form);
                        if (uiBean.ServicedMIs.Count < itemEvent.Row)
                            return;
                        uiBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                        PMScheduleTools.SetAccessToCelservicedMiMatrix(form, uiBean, itemEvent.Row);
                        break;
                    }

                    case "MeterBased":
                    {
                        ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                        uiBean.LoadFromForm(form);
                        if (uiBean.ServicedMIs.Count < itemEvent.Row)
                            return;
                        uiBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                        PMScheduleTools.SetAccessToCelservicedMiMatrix(form, uiBean, itemEvent.Row);
                        // After access is set, a row marked meter based that has no U_EMType shows
                        // a short warning for that row number and MI code. Nothing blocks the
                        // user.
                        if (uiBean.ServicedMIs.U_MeterBased == CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes && IsNullOrEmpty(uiBean.ServicedMIs.U_EMType))
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ServicedMi_SelectEMType", itemEvent.Row,
                                    uiBean.ServicedMIs.U_MICode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        break;
                    }

                    case "OutService":
                    {
                        ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                        uiBean.LoadFromForm(form);
                        if (uiBean.ServicedMIs.Count < itemEvent.Row)
                            return;
                        uiBean.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                        PMScheduleTools.SetAccessToCelservicedMiMatrix(form, uiBean, itemEvent.Row);
                        break;
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clicks on the RowNo column of a matrix load the data for that row into the matrices that
        /// depend on it. The row is passed 0-based. The form stays frozen while the dependent
        /// matrices reload.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "DORBEFEN_PMS2":
                switch (itemEvent.ColUID)
                {
                    case "RowNo":
                    {
                        Form form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            LoadChecklist(form,itemEvent.Row - 1);
                        }
                        finally
                        {
                            form.Freeze(false);
                            Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                        break;
                    }
                }
                break;
                case "DORBEFEN_PMS4":
                    switch (itemEvent.ColUID)
                    {
                        case "RowNo":
                        {
                            Form form = itemEvent.CurrentForm;
                            try
                            {
                                form.Freeze(true);
                                LoadRouteTasks(form, itemEvent.Row - 1);
                                // After the route tasks for the chosen row are loaded, the route
                                // checklist is loaded with -1 instead of a row index.
                                LoadRouteChecklist(form, -1);
                            }
                            finally
                            {
                                form.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(form);
                            }
                            break;
                        }
                    }
                    break;
                case "RouteTasks":
                    switch (itemEvent.ColUID)
                    {
                        case "RowNo":
                        {
                            Form form = itemEvent.CurrentForm;
                            try
                            {
                                form.Freeze(true);
                                LoadRouteChecklist(form, itemEvent.Row - 1);
                            }
                            finally
                            {
                                form.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(form);
                            }
                            break;
                        }
                    }
                    break;
                // Runs the schedule on demand. The first block leaves early if the button is
                // disabled or the form is not in OK mode. In update mode it first shows a warning
                // that asks the user to save, so unsaved changes are never used for the run.
                case "RunBtn":
                    {
                        Form form = itemEvent.CurrentForm;
                        Items items = form.Items;
                        Item item = items.Item(itemEvent.ItemUID);
                        try
                        {
                            // Each early return releases the form itself, because the finally
                            // block below releases only item and items.
                            if (!item.Enabled)
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(form);
                                return; 
                            }
                            if (form.Mode == BoFormMode.fm_UPDATE_MODE )                            { 
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                       Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PMSchedule_SaveData"),
                                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                Core.DI.Tools.Memory.ReleaseComObject(form);
                                return;
                            } else
                                if (form.Mode != BoFormMode.fm_OK_MODE)
                                {
                                    Core.DI.Tools.Memory.ReleaseComObject(form);
                                    return;
                                }
                        }
                        finally
                        {
                            // The item and items objects are released here; the form is still
                            // needed and is released before each early return or in the later
                            // finally block.
                            Core.DI.Tools.Memory.ReleaseComObject(item, items);
                        }

                        // The second try block runs only when the form is in OK mode, and its
                        // finally block unfreezes and releases the form. This also covers the
                        // return taken when manual trigger is off.
                        try
                        {
                            form.Freeze(true);

                            ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                            uiBean.LoadFromForm(form); 
                            // Orders are generated only for schedules whose U_ManualTrigger is
                            // Yes. Any other value returns without running.
                            bool manualTrigger = uiBean.U_ManualTrigger == CylaLia.ProcessForce.API.Enumerators.YesNoType.Yes;
                            if (!manualTrigger)
                                return;

                            // The company's current date and time is used as the run date, not the
                            // local clock.
                            DateTime nextRunDate = Core.Connection.ConnectionHolder.GetCompanyDateTime();
                            bool nonOverlaping = true;
                            bool genConnectedMi = true;
                            string scheduleCode = uiBean.Code;
                            // The generator gets an empty first argument, the fixed true flags
                            // above, the company date and this schedule's Code, so it works on
                            // this one schedule.
                            CylaLia.Core.Exceptions.Result result = MaintenanceOrderGenerator.GenerateScheduledMaintainanceOrders("", nonOverlaping, genConnectedMi, nextRunDate, scheduleCode, manualTrigger);
                           
                            foreach (var error in result.Errors)
                            {
                                // Each reported error goes to the status bar. The third argument
                                // of SetStatusBarMessage is the error flag, so warnings are shown
                                // as non-errors.
                                CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(error.Message, BoMessageTime.bmt_Short, !error.IsWarning);
                            }

                            if (result.Success)
                            {
                                // Only after a successful run is the open schedule form with this
                                // Code found and refreshed from the DORBEFEN_OPMS table.
                                CylaLia.ProcessForce.API.UI.FormOpener.FindFormAndRefresh("DORBEFEN_PMSchedule", "@DORBEFEN_OPMS", "Code", scheduleCode, CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Core.DI.Tools.Memory.ReleaseComObject(form);
                            
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// A double-click on the Path column of the CT_PFPMS11 attachments matrix works in two
        /// steps with OnDoubleClickAfter. If the row already has a path, the cell is set to the
        /// full file path. If it has none, the shared flag is set so that the After handler treats
        /// the cell as filled by a file dialog.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CT_PFPMS11" && itemEvent.ColUID == "Path")
            { 
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                    uiBean.LoadFromForm(form, true); 
                    uiBean.Attachments.SetCurrentLine(itemEvent.Row-1);
                    if (!IsNullOrEmpty(uiBean.Attachments.U_Path))
                    {
                        // The folder and file name are joined into U_Path and written to the form,
                        // so the cell holds the full path. For example, "Docs" and "plan.pdf" give
                        // "Docs\plan.pdf". OnDoubleClickAfter later cuts this back to the folder.
                        uiBean.Attachments.U_Path = System.IO.Path.Combine(uiBean.Attachments.U_Path, uiBean.Attachments.U_FileName);
                        uiBean.LoadToForm(form);
                    } else { 
                    ScheduleForm.IsFileDialogDisplayed = true;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

        }

        /// <summary>
        /// Finishes the Path double-click. It reads the shared flag that OnDoubleClickBefore set,
        /// so the two handlers must run as a pair.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CT_PFPMS11" && itemEvent.ColUID == "Path")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISchedule uiBean = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_BasedPreventiveMaintenanceSchedule));
                    uiBean.LoadFromForm(form, true);
                    if (ScheduleForm.IsFileDialogDisplayed)
                    {
                        // The flag is cleared first so that it affects only this one double-click.
                        ScheduleForm.IsFileDialogDisplayed = false;
                        uiBean.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // A non-empty U_Path here is a full file path. It is split into folder and
                        // file name and dated today. For example, "Docs\plan.pdf" becomes U_Path
                        // "Docs" and U_FileName "plan.pdf". Forms not in add mode switch to update
                        // mode so the change can be saved.
                        if (!IsNullOrEmpty(uiBean.Attachments.U_Path))
                        {
                            string tmpPath = uiBean.Attachments.U_Path;
                            uiBean.Attachments.U_Path = System.IO.Path.GetDirectoryName(tmpPath);
                            uiBean.Attachments.U_AttDate = DateTime.Today;
                            uiBean.Attachments.U_FileName = System.IO.Path.GetFileName(tmpPath);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        // No flag means the Before handler joined the folder and file name for
                        // display. Cutting U_Path back to its folder restores the stored value, so
                        // "Docs\plan.pdf" becomes "Docs" again.
                        uiBean.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        uiBean.Attachments.U_Path = System.IO.Path.GetDirectoryName(uiBean.Attachments.U_Path);
                    }
                    // Both branches write the changed attachment line back to the form.
                    uiBean.LoadToForm(form);
                 }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }

        }
    }
}
