/*
 * Handles SAP Business One data events for the schedule form by moving values between the form and
 * a Schedule document object from UdoFactoryClass. Each before handler for add, update and delete
 * stores the form and a fresh document in TemporaryForm and TemporaryUdo, freezes the form and
 * loads the form values into the document. The matching after handler reuses those fields, passes
 * ActionSuccess to the document, then unfreezes and releases the form. A before call must
 * therefore come before its after call on the same instance. Load-after uses only locals: it
 * refreshes the document, resets the checklist and data tables, and sets control access.
 */
using CylaLia.Core.Controls;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Master;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields rather than locals because OnFormDataAddAfter reads both of them
            // later.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);

            try
            {
                // The form stays frozen until the after handler's finally block, or until the
                // catch below unfreezes it.
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);
                ((TemporaryUdo as UIUDOBean)).LoadToFormBeforeAdd(TemporaryForm);

            }
            catch (Exception e) { TemporaryForm.Freeze(false); SetBubbleEvent(false, e.Message); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as UIUDOBean)).AfterAdd(businessObjectInfo.ActionSuccess);
                // After an add, the material list and four data tables are emptied so no rows are
                // carried over from the saved document.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception exc) { ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc); }
            finally
            {
                // This runs even when AfterAdd or a clear step throws, so the freeze set before
                // the add is always lifted and the COM form is released.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as the add path, but calls LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);

            try
            {
                // If any step here throws, the catch unfreezes the form and cancels the update
                // with the exception message; the form is not released there.
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);
                ((TemporaryUdo as UIUDOBean)).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e) { TemporaryForm.Freeze(false); SetBubbleEvent(false, e.Message); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((TemporaryUdo as UIUDOBean)).LoadToForm(TemporaryForm);
                // After the document is written back to the form, the "Load" user data source is
                // set to "12".
                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;

                try
                {
                    try
                    {
                        // Item throws when "Load" does not exist yet, so the catch below creates
                        // it as a short number of size 5 and sets the same value.
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            // Each COM object is released in a finally block, so it is freed even
                            // when setting ValueEx fails.
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Released in the reverse order of acquisition, after the user data source
                    // itself.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }

            }
            catch (Exception e) { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }
            finally
            {
                // Whether or not the update steps succeed, the freeze from the before handler is
                // lifted here.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Only LoadFromForm is called here, without the second argument the add and update paths
        /// pass. If CanDelete refuses, the event is cancelled with the document's own error text,
        /// and the form is unfrozen and released here, as no after event follows.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);

            try
            {
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm);
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e) { TemporaryForm.Freeze(false); SetBubbleEvent(false, e.Message); }
        }

        /// <summary>
        /// AfterDelete receives ActionSuccess, so the document is told whether the delete actually
        /// happened.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((TemporaryUdo as UIUDOBean)).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc) { ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc); }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // This local shadows the TemporaryUdo field, so a load between a before and after pair
            // does not replace the document that the after handler uses.
            ISchedule TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
            try
            {
                form.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(form);
                ((TemporaryUdo as UIUDOBean)).LoadToFormAfterLoad(form);
                // The checklist is emptied before material templates are loaded and the remaining
                // tables are cleared.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, TemporaryUdo);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // Any mode other than view mode, such as find or update, is switched to OK mode;
                // view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                // Access is set last, after the mode change, using the document loaded from this
                // form.
                PMScheduleTools.SetControlsAccess(form, TemporaryUdo);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, TemporaryUdo, 0);
            }
            catch (Exception exc) { ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc); }
            finally
            {
                // The local form is unfrozen and released even if loading or access setup throws.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// Empties every row of the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// it, so the matrix shows no rows. All seven COM objects are released in reverse order of
        /// acquisition, even if Clear or the reload throws.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            var matrix = item.Specific as Matrix;
            var datasource = form.DataSources;
            var datatables = datasource.DataTables;
            var checklist = datatables.Item("Checklist");
            var datarows = checklist.Rows;

            try
            {
                datarows.Clear();
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(datarows);
                Memory.ReleaseComObject(checklist);
                Memory.ReleaseComObject(datatables);
                Memory.ReleaseComObject(datasource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx exactly equals this string are handled; the comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

    }
}
