/*
 * Handles SAP Business One data events for the plant maintenance schedule form by pairing each
 * add, update and delete Before step with its After step. Each Before handler stores the current
 * form and a newly created schedule document in the shared TemporaryForm and TemporaryUdo fields,
 * freezes the form and loads the form values into the document. The matching After handler reads
 * those same fields, passes the action result to the document, then unfreezes and releases the
 * form, so Before must run before After for the same operation. Load-after works on local objects
 * only: it resets the checklist and several data tables, fixes the form mode and sets control
 * access. Errors in Before steps cancel the action through SetBubbleEvent, while errors in After
 * steps are registered and displayed.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against, so a change to one
    /// should be made in both places.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : ApplicationDataEvent
    {
        #region DataEvents

        /// <summary>
        ///     Rise at form add before.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a field so that OnFormDataAddAfter can finish with the same form and release
            // it in its finally block.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new schedule document is created on every add and replaces any TemporaryUdo left
            // by an earlier operation.
            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
            TemporaryUdo = schedule;
            try
            {
                #region code

                // On success the form stays frozen here and is only unfrozen in the finally block
                // of OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);

                #endregion
            }
            catch (Exception ex)
            {
                // Unfreezing happens here because the add is cancelled below and so no After step
                // will unfreeze it.
                TemporaryForm.Freeze(false);
                // Passing false cancels the add and shows the exception message to the user.
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        ///     Rise at form add after.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryUdo and TemporaryForm were set by OnFormDataAddBefore; this handler relies
            // on that earlier call.
            try
            {
                #region code

                (this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // After the add, the material list and four data tables are emptied; each table is
                // passed the same name twice.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This finally block ends the freeze that OnFormDataAddBefore began, whether the
                // add succeeded or not.
                TemporaryForm.Freeze(false);
                // After this release TemporaryForm must not be used again until a Before handler
                // assigns a new form.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        ///     Rise at form update before.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same capture as in the add path, because OnFormDataUpdateAfter reads these fields.
            TemporaryForm = businessObjectInfo.CurrentForm;
            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
            TemporaryUdo = schedule;
            try
            {
                #region code

                // Stays frozen until the finally block of OnFormDataUpdateAfter, unless the catch
                // below unfreezes it.
                TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
                #endregion
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        ///     Rise at form update after.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After the update, the document is reloaded onto the form, and then the user data
            // source "Load" is set to "12".
            try
            {
                #region code

                (this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.TemporaryUdo as UIUDOBean).LoadToForm(this.TemporaryForm);
                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                try
                {
                    // Item throws when the form has no "Load" user data source, which sends
                    // control to the catch block that creates it.
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "12";
                    }
                    finally
                    {
                        // Each COM object taken from the form is released in its own finally
                        // block, whether the assignment succeeds or not.
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    // Creates "Load" as a short number with size 5 and then writes the same value
                    // as in the try branch.
                    var ds = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        ds.ValueEx = "12";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(ds);
                    }
                }
                finally
                {
                    // Runs after whichever branch took place, releasing the collections fetched
                    // before the lookup.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form captured
                // there.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        ///     Rise at form delete before.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Captured for OnFormDataDeleteAfter, which releases it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
            TemporaryUdo = schedule;
            try
            {
                #region code

                // Unlike add and update, LoadFromForm is called here without the second argument.
                TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm);
                // A failed CanDelete cancels the delete through the bubble event, and the form is
                // unfrozen here because a cancelled delete has no After step to do it.
                if (!TemporaryUdo.CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // A thrown exception cancels the delete in the same way as a failed CanDelete.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        ///     Rise at form delete after.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Depends on TemporaryUdo and TemporaryForm set by OnFormDataDeleteBefore.
            try
            {
                #region code

                (this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataDeleteBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        ///     Rise at after form load.
        /// </summary>
        /// <param name="businessObjectInfo">reference to PBusinessObjectInfo struct. All changes by this reference will be propagated to SAP.</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Local variables are used here instead of the shared fields, so loading a record does
            // not overwrite state that a pending add, update or delete still needs.
            var frm = businessObjectInfo.CurrentForm;
            ISchedule scheduleObj = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
            try
            {
                #region code
                frm.Freeze(true);
                (scheduleObj as UIUDOBean).LoadFromForm(frm);
                (scheduleObj as UIUDOBean).LoadToFormAfterLoad(frm);
                // Order matters: the checklist is emptied and material templates are loaded from
                // the document before the material list and route tables are cleared.
                ResetChecklist(frm);
                ScheduleEventHandler.LoadMaterialTemplates(frm, scheduleObj);
                ScheduleEventHandler.ClearMaterialListData(frm);
                ScheduleEventHandler.ClearDataTable(frm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(frm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(frm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(frm, "CurrTools", "CurrTools");
                // Any mode other than view mode is set to OK mode after the data sources above
                // were written; view mode is left unchanged.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;
                // Control access is set last, after the mode has been fixed.
                PMScheduleTools.SetControlsAccess(frm, scheduleObj);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(frm, scheduleObj, 0);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is always unfrozen and released, even when loading failed and the error
                // was only displayed.
                frm.Freeze(false);
                Memory.ReleaseComObject(frm);
            }
        }
        #endregion

        /// <summary>
        /// Returns true only for the schedule form type, so other forms do not reach these
        /// handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        /// <summary>
        /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from it, so the
        /// matrix shows no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            var matrix = item.Specific as Matrix;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dbl = dataTables.Item("Checklist");
            var rows = dbl.Rows;
            try
            {
                // The rows must be cleared before LoadFromDataSourceEx runs; otherwise the matrix
                // would still display the old checklist.
                rows.Clear();
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases each COM object in the reverse order in which it was obtained.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dbl);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
