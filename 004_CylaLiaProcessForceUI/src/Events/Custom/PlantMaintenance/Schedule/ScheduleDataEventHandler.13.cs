/*
 * Handles SAP Business One data events (add, update, delete, load) for the schedule form whose
 * FormTypeEx is "DORBEFEN_PMSchedule". Each Before handler freezes the form and builds a schedule
 * document from the factory. It loads that document from the form and keeps the form and document
 * in TemporaryForm and TemporaryUdo. The matching After handler reads those fields to finish the
 * operation, then unfreezes and releases the form, so each After relies on its Before having run
 * first. If a Before step fails, it unfreezes the form and cancels the event with the error text.
 * The load handler works only on locals: it refreshes access rules and clears the checklist and
 * side tables.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler()
        { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The shared field carries the form to OnFormDataAddAfter, which ends the freeze
                // begun here and releases the form.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new schedule document is built for every add. If it is not a UIUDOBean, the
                // `as` cast gives null and the next call throws into the inner catch, which
                // cancels the add.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.troSchedule);
                try
                {
                    // LoadFromForm is passed true here and on update, but not on delete or load.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception Ex)
                {
                    // The freeze is ended here because a cancelled add leaves no After handler to
                    // do it.
                    TemporaryForm.Freeze(false);
                    // Cancels the add and shows the exception message to the user.
                    SetBubbleEvent(false, Ex.Message);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // refresh tabs not refreshed after add
                    ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                    // The same four tables are cleared after a load. Each call passes the table
                    // name for both arguments.
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
                }
                catch (Exception Ex)
                {
                    // The add has already happened at this point, so errors are only registered
                    // and shown, never used to cancel.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
                }
                finally
                {
                    // The form is released but the field is not cleared, so the next Before
                    // handler must assign a fresh form before any reuse.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same preparation as on add, except that the document writes back through
                // LoadToFormBeforeUpdate.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.troSchedule);
                try
                {
                    // The freeze lasts until OnFormDataUpdateAfter or until the catch below.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception Ex)
                {
                    TemporaryForm.Freeze(false);
                    // Cancels the update and reports the exception text.
                    SetBubbleEvent(false, Ex.Message);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    // After AfterUpdate and LoadToForm, the user data source "Load" is set to
                    // "12". Every COM wrapper obtained on the way is released in a finally.
                    DataSource dataSource = TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when the form has no user data source named Load. The
                            // bare catch then adds it as a short number of length 5 and writes the
                            // same value, so Load ends up holding "12" either way.
                            UserDataSource loadSource = userDataSources.Item("Load");
                            try
                            {
                                loadSource.ValueEx = "12";
                            }
                            finally
                            {
                                // Released even if setting the value throws.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                            }
                        }
                        catch
                        {
                            UserDataSource addedSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                addedSource.ValueEx = "12";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(addedSource);
                            }
                        }
                    }
                    finally
                    {
                        // Released after the inner sources, in reverse order of retrieval.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                catch (Exception Ex)
                {
                    // Update errors are reported only, since the update is already done.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
                }
                finally
                {
                    // Ends the freeze from OnFormDataUpdateBefore and releases the form held in
                    // the shared field.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.troSchedule);
                try
                {
                    // Unlike add and update, the form data is loaded without the true flag before
                    // the CanDelete check.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    // A document that may not be deleted cancels the delete with the document's
                    // own error text and unfreezes the form, since the After handler does not run.
                    if (!TemporaryUdo.CanDelete())
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    }
                }
                catch (Exception Ex)
                {
                    // Any exception during the check also cancels the delete.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Ex.Message);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception Ex)
                {
                    // A failing AfterDelete is registered and shown; the delete is not undone.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
                }
                finally
                {
                    // Ends the freeze from OnFormDataDeleteBefore and releases the form.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses locals instead of the shared fields, so this handler needs no Before
            // counterpart and leaves TemporaryForm untouched.
            Form form = businessObjectInfo.CurrentForm;
            ISchedule temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.troSchedule);
            try
            {
                form.Freeze(true);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                // The checklist is emptied before templates are loaded and before the material and
                // route tables are cleared.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, temporaryUdo);
                ScheduleEventHandler.ClearMaterialListData(form);
                // clear route tasks table
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // A loaded record appears unchanged: every mode except view becomes OK mode, and
                // view mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                // Control access is applied last, after the form data and mode are settled.
                PMScheduleTools.SetControlsAccess(form, temporaryUdo);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, temporaryUdo, 0);
            }

            catch (Exception Ex)
            {
                // Load errors are shown to the user and not rethrown, so the record still opens.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                // Runs even on error, so the form is never left frozen after a load.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are processed; the string matches the one in the
            // class's EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        /// <summary>
        /// Clears every row of the "Checklist" data table and reloads the "CheckMtx" matrix, so the
        /// matrix shows an empty checklist. All objects are fetched before the try, so if a lookup
        /// throws, nothing is released and the exception reaches OnFormDataLoadAfter's catch.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("CheckMtx");
            Matrix gridtable = (Matrix)item.Specific;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable checklist = dataTables.Item("Checklist");
            DataRows dataRows = checklist.Rows;
            try
            {
                // Rows are cleared first, so LoadFromDataSourceEx refreshes the matrix from the
                // now-empty table.
                dataRows.Clear();
                gridtable.LoadFromDataSourceEx();
            }
            finally
            {
                // The COM wrappers are released in reverse order of retrieval; the form itself is
                // released by the caller.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checklist);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridtable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
