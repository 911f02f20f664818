/*
 * Handles the data events of the maintenance order template form, identified by form type
 * "DORBEFEN_MainOrdTmp". Each add, update and delete runs in two phases: the Before handler stores
 * the current form and a fresh maintenance order template document in the shared TemporaryForm and
 * TemporaryUdo members, freezes the form and copies the form into the document. The matching After
 * handler reads those members, runs the document's after-action step, unfreezes the form and
 * releases its COM object, so a Before call must precede its After call. Data load is handled in a
 * single method that uses only local objects.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    #region EventHandler
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    internal partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {

        public MaintenanceOrderTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a new template document with item validation, applies the
        /// hours-per-day default, then writes the document back to the form before it is saved. The
        /// form stays frozen on success and is unfrozen in OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These two members carry state to OnFormDataAddAfter, so they must be set before
            // anything can throw.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MaintenanceOrderTemplate);
            try
            {
                TemporaryForm.Freeze(true);
                var uio = TemporaryUdo as UIUDOBean;
                uio.LoadFromForm(TemporaryForm, validateItems: true);

                // If CheckHoursPerDayValue rejects the loaded value, U_HoursPerDay becomes 8 hours
                // (08:00:00), and that value is what LoadToFormBeforeAdd writes back to the form.
                if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay))                
                    TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 00, 00);

                uio.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // The form is unfrozen only on failure, because on success the After handler
                // unfreezes it. SetBubbleEvent(false, …) passes the exception text on with the
                // bubble flag cleared.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Passes the add result to the document's AfterAdd, then clears the material list data
        /// sources and the current tables and matrixes on the stored form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var uio = TemporaryUdo as UIUDOBean;
                uio.AfterAdd(businessObjectInfo.ActionSuccess);

                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not the After steps threw, undoing the freeze from
                // OnFormDataAddBefore and releasing the stored form.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same sequence as the add path, without the hours-per-day default, ending in
        /// LoadToFormBeforeUpdate. The form stays frozen for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MaintenanceOrderTemplate);
            try
            {
                TemporaryForm.Freeze(true);
                var uio = TemporaryUdo as UIUDOBean;
                uio.LoadFromForm(TemporaryForm, validateItems: true);
                uio.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, reloads the form from the document and sets the "Load" user data
        /// source to "11".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var uio = TemporaryUdo as UIUDOBean;
                uio.AfterUpdate(businessObjectInfo.ActionSuccess);

                uio.LoadToForm(TemporaryForm);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item("Load") is expected to throw when the data source does not exist yet.
                    // The catch then creates it as a short number of size 5 and sets the same
                    // value.
                    try
                    {
                        var loadDataSource = userDataSources.Item("Load");
                        try
                        {
                            loadDataSource.ValueEx = "11";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadDataSource);
                        }
                    }
                    catch
                    {
                        var addedLoadDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            addedLoadDataSource.ValueEx = "11";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(addedLoadDataSource);
                        }
                    }
                }
                finally
                {
                    // The collections are released here, whatever happened while setting the
                    // value.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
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
        /// Loads the form into a new document without item validation and asks CanDelete. On
        /// refusal, the bubble flag is cleared with a translated message that includes the
        /// document's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MaintenanceOrderTemplate);
            try
            {
                TemporaryForm.Freeze(true);
                var uio = TemporaryUdo as UIUDOBean;
                uio.LoadFromForm(TemporaryForm);

                if(!((IUDOBean)TemporaryUdo).CanDelete())                
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));
                
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here in every case, but it is still
                // stored in TemporaryForm for OnFormDataDeleteAfter to release.
                TemporaryForm.Freeze(false);
            }

        }

        /// <summary>
        /// Passes the delete result to the stored document's AfterDelete, then unfreezes and
        /// releases the form stored by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var uio = TemporaryUdo as UIUDOBean;

                uio.AfterDelete(businessObjectInfo.ActionSuccess);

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
        /// After a record loads, syncs the form through a local document. It then empties the
        /// checklist, fills the material template combo values, sets route material list access,
        /// and clears the material sources and four data tables.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            IMaintenanceOrderTemplate uio = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UDO_MaintenanceOrderTemplate);
            try
            {
                currentForm.Freeze(true);

                var _uio = uio as UIUDOBean;
                _uio.LoadFromForm(currentForm);
                _uio.LoadToFormAfterLoad(currentForm);

                ResetChecklist(currentForm);
                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(currentForm, uio);
                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(currentForm);

                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(currentForm);

                // Each call passes the same name twice, once as the table argument and once as the
                // second argument.
                MaintenanceOrderTemplateEventHandler.ClearDataTable(currentForm, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(currentForm, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(currentForm, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(currentForm, "CurrTools", "CurrTools");

                // View mode is left as it is. Any other mode becomes OK mode after the reload.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)                   
                    currentForm.Mode = BoFormMode.fm_OK_MODE;                   
                // The code controls are set only when the loaded document has a Code. Any
                // exception from SetCodeControl is caught and ignored, so the rest of the load
                // still completes.
                if (!string.IsNullOrEmpty(uio.Code))                
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(currentForm, "CodeTbx", "JobScTbx");
                    }
                    catch
                    {

                    }
                       
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }



        /// <summary>
        /// Restricts these handlers to events from forms of type "DORBEFEN_MainOrdTmp".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
        }

        /// <summary>
        /// Empties the rows of the "Checklist" data table, then reloads the "CheckMtx" matrix so it
        /// shows the empty table.
        /// </summary>
        private void ResetChecklist(global::SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var itemCheckMtx = items.Item("CheckMtx");
            var matrixCheck = itemCheckMtx.Specific as SAPbouiCOM.Matrix;

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var checklistTable = dataTables.Item("Checklist");
            var checklistTableRows = checklistTable.Rows;
            try
            {
                checklistTableRows.Clear();
                matrixCheck.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Every COM object obtained above is released, in reverse order, even if clearing
                // or reloading throws.
                Memory.ReleaseComObject(checklistTableRows);
                Memory.ReleaseComObject(checklistTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrixCheck);
                Memory.ReleaseComObject(itemCheckMtx);
                Memory.ReleaseComObject(items);
            }
        }
    }
    #endregion
}
