/*
 * Reacts to combo-box changes and data-selector results on the plant maintenance schedule form. A
 * combo change does one of three things: it reloads the material and tool lists for the current
 * template line, it rechecks a serviced-line row and recalculates its dates, or it checks the
 * header frequency and warning constraints. Every branch freezes the form while it works and
 * unfreezes it in a finally block. A data-selector result copies the chosen template into a
 * schedule document read from the form and rebuilds the material list. It then writes the document
 * back, disposes the selector state and resets CurrentTemplateRowNo to -1. Both handlers log
 * unexpected exceptions and rethrow them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryManager;
using CylaLia.Core.DI.Database.ResultSetManagement;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Factory.ItemsGroups;
using CylaLia.ProcessForce.API.Core.Factory.PlantMaintenanceResources;
using CylaLia.ProcessForce.API.Core.MappingTables;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Documents.Resources;
using CylaLia.ProcessForce.Scheduling.Contracts;
using CylaLia.ProcessForce.UI.Forms.Resources;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Does nothing unless ItemChanged is set, so choosing the value that is already selected
        /// triggers no reload or recalculation.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This COM form reference is released in the outer finally on every path,
                // including when a branch throws.
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {

                    if (itemEvent.ItemChanged)
                    {
                        switch (itemEvent.ItemUID)
                        {
                            case "RTempMoCmb":
                                {
                                    try
                                    {
                                        // If either load throws, the finally still unfreezes the
                                        // form and the exception reaches the outer catch, which
                                        // logs it and rethrows it.
                                        form.Freeze(true);

                                        // The line number is read once so that materials and tools
                                        // are both loaded for the same template line.
                                        int currentLine = GetCurrentTemplateLineNo(form);
                                        LoadMaterial(form, currentLine);
                                        LoadTools(form, currentLine);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                    }
                                }
                                break;

                            // This is the serviced-lines matrix, and ColUID decides which column
                            // changed.
                            case "DORBEFEN_PMS1":
                                {
                                    switch (itemEvent.ColUID)
                                    {
                                        case "PeEveryTyp":
                                        case "FreqWarTyp":
                                            {
                                                form.Freeze(true);
                                                try
                                                {
                                                    // A new schedule document is filled from the form,
                                                    // so the checks see edits the user has not saved
                                                    // yet.
                                                    ISchedule schedule = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                                                    (schedule as UIUDOBean).LoadFromForm(form);
                                                    schedule.ServicedMIs.SetCurrentLine(itemEvent.Row - 1);
                                                    // A constraint violation throws here, which skips
                                                    // the date calculation and LoadToForm and leaves the
                                                    // form as it was.
                                                    schedule.ServicedMIs.CheckFrequencyWarningConstraints();
                                                    schedule.ServicedMIs.CalculateTriggerAndRequredDate(false);
                                                    (schedule as UIUDOBean).LoadToForm(form);
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Unlike the template combo branch, errors here are
                                                    // shown on the status bar and not rethrown.
                                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                                    SetBubbleEvent(false);
                                                }
                                                finally
                                                {
                                                    form.Freeze(false);
                                                }
                                            }
                                            break;

                                        default:
                                            break;
                                    }
                                }
                                break;

                            case "PEveryTCmb":
                            case "FWarnTCmb":
                                {
                                    form.Freeze(true);
                                    try
                                    {
                                        // The document is only checked and never written back, so
                                        // this branch changes nothing on the form.
                                        ISchedule schedule = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                                        (schedule as UIUDOBean).LoadFromForm(form);
                                        schedule.CheckFrequencyWarningConstraints();
                                    }
                                    catch (Exception ex)
                                    {
                                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                    }
                                    finally
                                    {
                                        form.Freeze(false);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                finally
                {

                    // Runs after every branch, including ones that rethrow.
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged only when warning logging is enabled; the bare throw
                // keeps the original stack trace.
                if (Log.extreeme.IsWarningEnabled)
                    Log.extreeme.Write(ex, "FormUID, itemEvent", FormUID, itemEvent);
                throw;
            }

        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Proceeds only while a data selector is registered in DataSelectorHolder.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    // Other forms also receive this event, so only the schedule form type is
                    // handled.
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_PMSchedule")
                    {
                        SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                        try
                        {
                            form.Freeze(true);
                            // Needs at least one returned row with at least one field and a
                            // template row chosen earlier. Only the row with the lowest key is
                            // used, because the list is sorted; for keys {2, 5}, data[2] is taken.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && CurrentTemplateRowNo >= 0)
                            {
                                ISchedule currentDocument = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                                (currentDocument as UIUDOBean).LoadFromForm(form);
                                // The "Code" field of that first row identifies the template to
                                // apply.
                                string Code = data[data.Keys[0]]["Code"].ToString();
                                // The template is merged into the document first, the old material
                                // rows are cleared next, and the materials are then loaded from
                                // the updated document before it is written back.
                                GetTemplateData(Code, currentDocument, CurrentTemplateRowNo);
                                ClearMaterialListData(form);
                                LoadMaterialTemplates(form, currentDocument);
                                (currentDocument as UIUDOBean).LoadToForm(form);
                                // Moving from OK to update mode marks the form as changed so the
                                // user has to save; other modes stay as they are.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is registered and not rethrown, so the cleanup below runs
                            // and the outer catch is not reached.
                            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        finally
                        {
                            // This cleanup also runs when the check above fails. Resetting
                            // CurrentTemplateRowNo to -1 makes the >= 0 check ignore later
                            // selections until a template row is chosen again.
                            form.Freeze(false);
                            Forms.Custom.DataSelector.DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                            Memory.ReleaseComObject(form);
                            CurrentTemplateRowNo = -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Log.extreeme.IsWarningEnabled)
                    Log.extreeme.Write(ex, "FormUid, data", FormUid, data);
                throw;
            }
        }
    }
}
