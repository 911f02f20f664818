/*
 * Runs the add, update, delete and load data events of the PM schedule form, keeping form and
 * business document in step. Each before-handler stores the form in TemporaryForm, creates a
 * schedule document in TemporaryUdo, freezes the form and fills the document from it. The matching
 * after-handler then uses those two members to run the post-action hook, clean up, unfreeze and
 * release the form, so a before-handler must run first. The load handler instead works only with
 * local variables. A failure in a before-handler goes to SetBubbleEvent(false, message), and a
 * failure in an after-handler is registered and displayed.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Fills a new schedule document from the form and lets it write its pre-add values back
        /// before the add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a member so OnFormDataAddAfter can reach the same form and document.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule) as ISchedule;
            try
            {
                // On success the form stays frozen through the add and is unfrozen only in
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the form is unfrozen here, then the error message goes to
                // SetBubbleEvent with false.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document's AfterAdd hook, then empties the material list and
        /// four data tables on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (System.Exception ex)
            {
                // After-handlers do not use SetBubbleEvent; errors are registered and displayed
                // with the exception attached.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The finally block unfreezes and releases the form even when AfterAdd or a
                // clearing call throws.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore, but ends with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule) as ISchedule;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// Runs AfterUpdate, reloads the document into the form and sets the "Load" user data
        /// source to "12".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Each COM collection is held in a variable so the finally block below can release
                // it.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // If looking up "Load" throws, the catch block adds it as a short-number
                    // source of size 5 and sets the same value.
                    var loadDs = userDataSources.Item("Load");
                    try
                    {
                        loadDs.ValueEx = "12";
                    }
                    finally
                    {
                        // The inner finally releases the data source whether or not setting
                        // ValueEx succeeds.
                        Memory.ReleaseComObject(loadDs);
                    }
                }
                catch
                {
                    var loadDs = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadDs.ValueEx = "12";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDs);
                    }
                }
                finally
                {
                    // The collections are released in reverse order of acquisition.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Loads the document from the form without the second argument used by add and update,
        /// then asks CanDelete before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule) as ISchedule;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A refusal passes the document's ErrorDescription to SetBubbleEvent instead of an
                // exception message.
                if (!TemporaryUdo.CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterDelete, then unfreezes and releases the form stored by the
        /// before-handler.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document, so it does not depend on or change TemporaryForm and
        /// TemporaryUdo.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ISchedule schedule = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule) as ISchedule;
            try
            {
                form.Freeze(true);
                (schedule as UIUDOBean).LoadFromForm(form);
                (schedule as UIUDOBean).LoadToFormAfterLoad(form);
                // The checklist and the grids below are emptied after the document has written its
                // values to the form.
                ResetChecklist(form);
                // Material templates are loaded from the new document before the material list
                // data is cleared.
                ScheduleEventHandler.LoadMaterialTemplates(form, schedule);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // A loaded record is put in OK mode unless the form is in view mode, which is left
                // unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                // Control and matrix access are set last, once the form mode is final.
                PMScheduleTools.SetControlsAccess(form, schedule);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, 0);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        /// <summary>
        /// Empties every row of the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// its data source, so the matrix shows no rows.
        /// </summary>
        private void ResetChecklist(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var checkItem = items.Item("CheckMtx");
            var checklist = checkItem.Specific as SAPbouiCOM.Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Checklist");
            var dataSource = dataTable.Rows;
            try
            {
                dataSource.Clear();
                checklist.LoadFromDataSourceEx();
            }
            finally
            {
                // The finally block releases each COM object in reverse order of acquisition, even
                // if Clear or the reload throws.
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(checklist);
                Memory.ReleaseComObject(checkItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
