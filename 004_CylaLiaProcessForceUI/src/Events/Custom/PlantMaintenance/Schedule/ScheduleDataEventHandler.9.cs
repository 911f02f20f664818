/*
 * Handles the data events of the plant maintenance schedule form. Each Before handler for add,
 * update and delete stores the form and a new schedule document in the inherited TemporaryForm and
 * TemporaryUdo fields, freezes the form and loads the document from it. The matching After handler
 * reuses those fields, reports the outcome to the document, clears working tables, and then
 * unfreezes and releases the form. Before and After calls of one action must therefore pair up,
 * because a Before handler for another action would overwrite the shared fields. The load handler
 * works on its own local document, rebuilds the form's lists and access rules, and sets the form
 * mode.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// The attribute and HandleEvent name the same form type, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the schedule from the form with the flag set to true, then has it write values
        /// back to the form before the add. On success the form stays frozen until
        /// OnFormDataAddAfter unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // The document is created with the schedule object type.
            TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // Unfreezes before stopping the action with the error text, since only the success
                // path leaves the freeze for the After handler to end.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Passes whether the add succeeded to the document kept by OnFormDataAddBefore, then
        /// empties the material list and the four route, material and tool data tables.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even on error, so the freeze from the Before handler always ends. The form
                // is released here and must not be used until the next Before handler sets it
                // again.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            } 
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Follows the same sequence as the add path, but ends with the before-update load.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// After the update, the document both records the outcome and refreshes the form from its
        /// own values.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no user data source named Load. The catch
                        // then adds it as a short number of length 5 and sets the same value, so
                        // either path leaves Load holding "12".
                        var udsLoad = uds.Item("Load");
                        try
                        {
                            udsLoad.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsLoad);
                        }
                    }
                    catch
                    {
                        var udsLoad = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            udsLoad.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsLoad);
                        }
                    }
                }
                finally
                {
                    // These collections are released whichever inner path ran, including when the
                    // Add fallback itself fails.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Loads without the true flag used by add and update, then asks the document whether it
        /// may be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // If CanDelete is false, the delete is cancelled with the document's error text.
                // The form is unfrozen here, as no After handler follows.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Reports the delete outcome using TemporaryUdo and TemporaryForm as set by
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Uses a local schedule instead of the shared fields, so a load does not overwrite the
        /// document held between a Before and an After handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var schedule = (ISchedule) UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PMSchedule);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)schedule).LoadFromForm(form);
                ((UIUDOBean)schedule).LoadToFormAfterLoad(form);
                // The checklist is emptied and material templates are loaded from the schedule
                // before the working tables are cleared. Access rules come last, after the mode is
                // settled.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, schedule);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // A freshly loaded record has no pending edits, so any mode other than view
                // becomes OK mode; view mode is kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                PMScheduleTools.SetControlsAccess(form, schedule);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, 0);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form was taken from the event data, so it is released here even when loading
                // failed.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_PMSchedule are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        /// <summary>
        /// Empties the Checklist data table and reloads the CheckMtx matrix from it, leaving the
        /// matrix with no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var checkMtx = items.Item("CheckMtx");
            var mtx = checkMtx.Specific as Matrix;
            var ds = form.DataSources;
            var dts = ds.DataTables;
            var checklist = dts.Item("Checklist");
            var rows = checklist.Rows;
            try
            {
                rows.Clear();
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                // COM objects are released in reverse order of acquisition, and this happens even
                // when clearing or reloading throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(checklist);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(checkMtx);
                Memory.ReleaseComObject(items);
            }
        }

    }
}
