/*
 * Handles the SAP Business One form data events for the form type "DORBEFEN_PMSchedule". Each add,
 * update and delete has a Before handler and an After handler. The Before handler captures the
 * current form, creates a schedule UDO through UdoFactoryClass, freezes the form and loads the
 * form's data into the UDO. The After handler passes the action result to that same UDO, then
 * unfreezes and releases the form. Both handlers share TemporaryForm and TemporaryUdo, so each
 * After call depends on its matching Before having run. A load refreshes the checklist, material
 * templates and several data tables, and then sets control access.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Logger;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    partial class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler() : base()
        {
        }
        /// <summary>
        /// On success the form stays frozen until OnFormDataAddAfter unfreezes it. On any exception
        /// the form is unfrozen and SetBubbleEvent(false, message) cancels the add with the
        /// exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            // The UDO is stored in TemporaryUdo so the matching After handler can call AfterAdd on
            // the same instance.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);
                ((TemporaryUdo as UIUDOBean)).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Exceptions here are only displayed, because the add has already happened. The finally
        /// block always unfreezes and releases TemporaryForm, which closes the Freeze(true) from
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // After the add, the material list and the RouteTasks, RouteCheck, CurrMat and
                // CurrTools tables are emptied so their contents do not carry over to the next
                // record.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// This follows the same pattern as the add path, except that the UDO loads the form
        /// through LoadToFormBeforeUpdate. A failure cancels the update with the exception text.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, ex.Message);

            }
        }

        /// <summary>
        /// After AfterUpdate, LoadToForm writes the UDO back into the form. The form's "Load" user
        /// data source is then set to "12".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                
                var dataSrc = this.TemporaryForm.DataSources;
                var userDataSrc = dataSrc.UserDataSources;
                // If Item("Load") throws, the catch treats the source as absent and adds it as a
                // short number of size 5 before setting the same value.
                try
                {
                    var TriggerShortCut = userDataSrc.Item("Load");
                    try
                    {
                        TriggerShortCut.ValueEx = "12";
                    }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TriggerShortCut); }
                }
                catch
                {
                    var TriggerShortCut = userDataSrc.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        TriggerShortCut.ValueEx = "12";
                    }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TriggerShortCut); }
                }
                finally
                {
                    // Both data source objects are released on either path, whether the lookup or
                    // the add ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSrc);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSrc);
                }
                
                
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Unlike the add and update paths, LoadFromForm is called here without the second
        /// argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A schedule that may not be deleted cancels the delete with the UDO's own error
                // text and unfreezes the form. Otherwise the form stays frozen until
                // OnFormDataDeleteAfter runs.
                if (!TemporaryUdo.CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// AfterDelete receives the delete result. The form is unfrozen and released whatever the
        /// outcome.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// This handler uses a local UDO and its own form reference, not the shared fields, so it
        /// does not depend on any Before handler. It freezes and releases its form by itself.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ISchedule TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
            try
            {
                form.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(form);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // The order matters: the UDO is filled from the form first, so
                // LoadMaterialTemplates can read it. The cached tables are cleared afterwards.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, TemporaryUdo);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // A form in view mode keeps that mode. Any other mode is set to OK mode after the
                // load.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                // Control access is set last, after the mode change, based on the loaded UDO.
                PMScheduleTools.SetControlsAccess(form, TemporaryUdo);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, TemporaryUdo, 0);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// This returns true only when FormTypeEx equals "DORBEFEN_PMSchedule". Events from every
        /// other form are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            result = businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
            return result;
        }
        /// <summary>
        /// This empties the "Checklist" data table and reloads the CheckMtx matrix from it, so the
        /// matrix shows no rows.
        /// </summary>
        private void ResetChecklist(SAPbouiCOM.Form form)
        {            
            var items = form.Items;
            var routeTasksMtx = items.Item("CheckMtx");
            var mtx = routeTasksMtx.Specific as SAPbouiCOM.Matrix;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Checklist");
            var rows = dataTable.Rows;
            // Only the clear and reload are guarded. The finally block releases every COM object
            // obtained above, in reverse order of acquisition.
            try
            {
                rows.Clear();
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(routeTasksMtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
