/*
 * Handles the data events of the "DORBEFEN_PMSchedule" form for add, update, delete and load. Each
 * Before handler stores the current form in TemporaryForm and a new schedule document in
 * TemporaryUdo, freezes the form and loads the document from it. The matching After handler passes
 * the outcome of the action to that same document, then unfreezes and releases the form, so an
 * After handler needs its Before handler to have run first. A failure in a Before handler cancels
 * the action through SetBubbleEvent with the exception message, while a failure in an After
 * handler is only registered and displayed. The load handler works on its own local form and
 * document: it resets the checklist, loads material templates, clears working tables and applies
 * access control.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    partial class ScheduleDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// LoadFromForm runs with true and then LoadToFormBeforeAdd runs; if either throws, the
        /// form is unfrozen here and the add is cancelled with the exception text. On success the
        /// form stays frozen until OnFormDataAddAfter unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document replaces whatever the previous event left in TemporaryUdo, and
            // OnFormDataAddAfter reads this same instance.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.utPF_Schedule);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }

        }

        /// <summary>
        /// ActionSuccess is forwarded so the document can react to whether the add went through.
        /// The material list and four data tables are then cleared, and each table name is passed
        /// as both arguments.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                #region Clear MaterialData
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
                #endregion
            }
            catch (Exception e)
            {
                // The action has already run at this point, so an error is only registered and
                // shown and nothing is cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Undoes the freeze set in OnFormDataAddBefore and releases the form, even when
                // AfterAdd or a clear throws.
                TemporaryForm.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same steps as the add path but uses LoadToFormBeforeUpdate, and on an
        /// exception it unfreezes the form and cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.utPF_Schedule);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document is written back to the form with LoadToForm, and then
        /// the "Load" user data source is set to "12".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                #region Clear MaterialData
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no "Load" source, and the catch below then
                        // adds it. Either way the source ends up holding "12".
                        var loadSource = userDataSources.Item("Load");
                        try
                        {
                            loadSource.ValueEx = "12";
                        }
                        finally
                        {
                            DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                    catch
                    {
                        // The source is created as a short number of length 5 and then gets the
                        // same value as in the try branch.
                        var loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadSource.ValueEx = "12";
                        }
                        finally
                        {
                            DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                }
                finally
                {
                    // The data source collections are released whether the value was written
                    // through the existing source or through a new one.
                    DI.Tools.Memory.ReleaseComObject(userDataSources);
                    DI.Tools.Memory.ReleaseComObject(dataSources);
                }
                #endregion
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // Releases the form captured in OnFormDataUpdateBefore on every path.
                DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// LoadFromForm is called without the second argument here, and only CanDelete decides
        /// whether the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.utPF_Schedule);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!(TemporaryUdo).CanDelete())
                {
                    // When CanDelete refuses, the form is unfrozen and released, and the delete is
                    // cancelled with the document's ErrorDescription.
                    TemporaryForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, (TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Passes the delete outcome to the document stored by OnFormDataDeleteBefore, then
        /// unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document instead of the shared members, so it does not depend on
        /// any Before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            API.Documents.PlantMaintenance.Schedule.ISchedule udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.utPF_Schedule);

            try
            {
                form.Freeze(true);

                // Load data.
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // The checklist is emptied and material templates are loaded after the document
                // has been written to the form. The working tables are cleared after that.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, udo);
                // Clear data.
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // After the writes above, any mode other than view is set to OK mode, and view
                // mode stays as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                // Set Access Control based User Role.
                PMScheduleTools.SetControlsAccess(form, udo);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, udo, 0);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx exactly equals "DORBEFEN_PMSchedule" are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }
    
        /// <summary>
        /// Deletes every row of the "Checklist" data table and reloads matrix "CheckMtx" from its
        /// data source so that the matrix shows no lines. Each COM object taken along the way is
        /// released in the finally block in reverse order, even if Clear or the reload throws.
        /// </summary>
        void ResetChecklist(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            var matrix = item.Specific as SAPbouiCOM.Matrix;
            var ds = form.DataSources;
            var dts = ds.DataTables;
            var dtChecklist = dts.Item("Checklist");
            var drChecklist = dtChecklist.Rows;
            try
            {
                drChecklist.Clear();
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(drChecklist);
                DI.Tools.Memory.ReleaseComObject(dtChecklist);
                DI.Tools.Memory.ReleaseComObject(dts);
                DI.Tools.Memory.ReleaseComObject(ds);
                DI.Tools.Memory.ReleaseComObject(matrix);
                DI.Tools.Memory.ReleaseComObject(item);
                DI.Tools.Memory.ReleaseComObject(items);
            }

        }
    }
}
