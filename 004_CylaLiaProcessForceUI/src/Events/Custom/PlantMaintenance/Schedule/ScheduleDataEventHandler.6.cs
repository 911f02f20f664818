/*
 * Runs the schedule form's document logic around SAP Business One data events (add, update, delete
 * and load) for the "DORBEFEN_PMSchedule" form type. Each Before handler stores the current form
 * and a new schedule document in the TemporaryForm and TemporaryUdo members, freezes the form and
 * loads the document from it. The matching After handler reuses those members, then unfreezes and
 * releases the form in its finally block, so a Before call must come first on the same instance.
 * Errors in Before handlers cancel the action through SetBubbleEvent, while errors in After
 * handlers are only reported through ExceptionHandler. The load handler uses locals only,
 * refilling the form, emptying its grids and setting control access.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// HandleEvent below checks the same form type string, so the attribute and that check must be
    /// changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler() : base()
        {
        }
        
        /// <summary>
        /// On success the form stays frozen after this handler returns, and OnFormDataAddAfter
        /// unfreezes it in its finally block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.SCHEDULE);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                // Passing false cancels the add and shows the exception message, so no frozen form
                // is left behind.
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// ActionSuccess is passed on so the document can react to whether the add really
        /// succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // After an add, the material list and the four data tables are emptied so rows
                // from the saved document do not remain on the form.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs even if AfterAdd throws, so the freeze from OnFormDataAddBefore is
                // always undone and the stored form reference is released.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as the add path, but calls LoadToFormBeforeUpdate, and
        /// OnFormDataUpdateAfter undoes the freeze.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.SCHEDULE);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Unlike the add path, the updated document is loaded back onto the form and the data
        /// tables are left as they are.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // The "Load" user data source is set to "12". If Item throws because the source
                // does not exist, the catch creates it as a short number of size 5 and sets the
                // same value.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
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
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Releases the collections in reverse order of acquisition, whether the value
                    // could be set or not.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// A delete can be refused in two ways, by CanDelete returning false or by an exception,
        /// and both unfreeze the form and cancel the event.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.SCHEDULE);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    // The document's ErrorDescription becomes the message the user sees for the
                    // refused delete.
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the delete, so the form is unfreezed here, as it is above
                // when CanDelete refuses.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// Only notifies the document of the result, and then undoes the freeze and releases the
        /// form stored by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Works only on the local form and document, so it does not read or change TemporaryForm
        /// or TemporaryUdo.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ISchedule temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.SCHEDULE);
            try
            {
                form.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // The checklist is emptied before the material templates load, and the grids are
                // cleared after them.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, temporaryUdo);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // View mode is kept as it is, and any other mode is set to OK mode once the form
                // has been refilled.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // Control access is set last, after the mode change, and uses the document that
                // was just loaded from the form.
                PMScheduleTools.SetControlsAccess(form, temporaryUdo);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, temporaryUdo, 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // This releases the form object taken from businessObjectInfo, even when a step
                // above threw.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for this one form type, and false for every other form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }
        /// <summary>
        /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from its data
        /// source, so the matrix shows no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var checkMatItem = items.Item("CheckMtx");
            var checkMat = checkMatItem.Specific as Matrix;

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Checklist");
            var dataRows = dataTable.Rows;

            try
            {
                dataRows.Clear();
                checkMat.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Each COM object taken above is released in the reverse order of acquisition,
                // even if Clear or the reload throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkMat);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkMatItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
