/*
 * Handles the SAP Business One form data events (add, update, delete, load) for the PM schedule
 * form by routing them through a schedule document created by UdoFactoryClass. Each Before handler
 * stores the current form and a new document in TemporaryForm and TemporaryUdo, freezes the form
 * and loads the form data into the document. The matching After handler reuses those two fields,
 * passes on ActionSuccess, then unfreezes and releases the form. Before and After must therefore
 * run in that order on the same instance. Load handling uses only locals: it resets the checklist
 * and data tables and sets control access.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using  CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// Keep this form type string equal to the one compared in HandleEvent.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Plain string equality, so the match is exact and case-sensitive, and every other
            // form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields so OnFormDataAddAfter works on the same form and document; on success
            // the form is released there, not here.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OScheduleDoc);
            try
            {
                // On success the freeze is left on on purpose; OnFormDataAddAfter lifts it in its
                // finally block.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen at once, the add is stopped through
                // SetBubbleEvent(false, ...) with the exception text, and the form reference is
                // released.
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                // The same material list and four data tables are also cleared after a load, so
                // add and load leave the form in matching states.
                ScheduleEventHandler.ClearMaterialListData(this.TemporaryForm);
                ScheduleEventHandler.ClearDataTable(this.TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(this.TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(this.TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(this.TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex, null);
            }
            finally
            {
                // Runs even when AfterAdd or a clear throws, so the freeze from
                // OnFormDataAddBefore never stays on.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same capture as the add path; OnFormDataUpdateAfter depends on these two fields.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OScheduleDoc);
            try
            {
                // As with add, a successful path keeps the form frozen until
                // OnFormDataUpdateAfter.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeUpdate(this.TemporaryForm);
            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)this.TemporaryUdo).LoadToForm(this.TemporaryForm);
                // Sets the user data source "Load" to "12". If Item throws, the source is taken as
                // missing and is added as a short number of length 5. If Item works but the
                // assignment throws, the inner catch tries Add with the same name. If that Add
                // throws, the error goes to the outer catch.
                DataSource dataSources = this.TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    UserDataSource userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "12";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch (Exception)
                {
                    UserDataSource userDataSource2 = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource2.ValueEx = "12";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource2);
                    }
                }
                finally
                {
                    // Both collection references are released whether the existing source was used
                    // or a new one was added.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex, null);
            }
            finally
            {
                // Unfreezes and releases whether the update follow-up worked or failed.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OScheduleDoc);
            try
            {
                // Unlike add and update, LoadFromForm is called here without the second argument.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm);
                // When the document refuses deletion, the delete is stopped with the document's
                // own ErrorDescription. The form is then unfrozen and released, as on the add and
                // update failure paths.
                if (
                    !((IUDOBean)this.TemporaryUdo).CanDelete())
                {
                    this.TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, ((IUDOBean)this.TemporaryUdo).ErrorDescription);
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                // On an exception the delete is stopped with the exception text. This path does
                // not release the form, so the reference stays in TemporaryForm.
                this.TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex, null);
            }
            finally
            {
                // Always unfreezes and releases the form captured in OnFormDataDeleteBefore, even
                // if AfterDelete throws.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Unlike the other handlers, this one uses a local form and document, so it does not
            // touch TemporaryForm or TemporaryUdo.
            ISchedule schedule = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OScheduleDoc);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)schedule).LoadFromForm(form);
                ((UIUDOBean)schedule).LoadToFormAfterLoad(form);
                // First the checklist is emptied. Material templates are then loaded from the
                // schedule, and the material list and the four data tables are cleared.
                this.ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, schedule);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // View mode is kept. Any other mode, for example add or update mode, is set to OK
                // mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // Access is set after the mode change.
                PMScheduleTools.SetControlsAccess(form, schedule);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schedule, 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex, null);
            }
            finally
            {
                // Runs on success and failure, so the form is always unfrozen and released.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Clears every row of the "Checklist" data table and reloads matrix "CheckMtx" from it,
        /// leaving the matrix empty. If the item is not a Matrix, the as cast gives null and
        /// LoadFromDataSourceEx throws. That exception reaches the catch in OnFormDataLoadAfter.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            Matrix matrix = item.Specific as Matrix;

            var dataSources = form.DataSources;
            var dataTable = dataSources.DataTables;
            var dataTableItem = dataTable.Item("Checklist");
            var dataRows = dataTableItem.Rows;
            try
            {
                // Rows must be cleared before the matrix reload, or the old checklist lines would
                // show again.
                dataRows.Clear();
                matrix.LoadFromDataSourceEx(false);

            }
            finally
            {
                // COM references are released in the reverse order of acquisition, even when Clear
                // or the reload throws.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTableItem);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
