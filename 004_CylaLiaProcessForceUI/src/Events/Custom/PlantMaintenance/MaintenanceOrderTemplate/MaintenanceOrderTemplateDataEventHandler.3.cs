/*
 * Handles the SAP Business One data events of the "DORBEFEN_MainOrdTmp" form: add, update, delete
 * and load of a maintenance order template. Each Before handler freezes the form, builds a fresh
 * template document and fills it from the form. It keeps the form and document in the shared
 * TemporaryForm and TemporaryUdo members, and the matching After handler reads them back. So
 * Before must run first, and the After handler unfreezes and releases the COM form. The load
 * handler keeps its form and document in locals and refreshes combos, access rights and cached
 * data tables. HandleEvent limits all of this to the one form type.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.Core.Callbacks;
using CylaLia.Core.Converters.UI.Form.UDODataBrowse;
using CylaLia.Core.UI.DataBrowse;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.DataBrowse.FilterDefinitions;
using CylaLia.ProcessForce.UI.Events.Custom.PP.ProductionOrder;
using CylaLia.Core.UI.AddOnMenu;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.UDOExportImport;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.WorkOrder;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Form;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Wizard.PlantMaintenance;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        public MaintenanceOrderTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a new template document and writes adjusted values back before the
        /// add. The form is left frozen on success, and OnFormDataAddAfter later unfreezes and
        /// releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MaintenanceOrderTemplate);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                // When the hours-per-day value fails the check, it falls back to 8:00:00, for
                // example a rejected value is stored as a TimeSpan of 8 hours.
                if (MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay) == false)
                {
                    TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 00, 00);
                }
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, and the add is cancelled with
                // the exception text, because no After event is relied on to clean up.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore, and passes
        /// ActionSuccess so the document can react to a failed add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // The material lists and current tables are cleared whether or not the add
                // succeeded, unless AfterAdd throws first.
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataAddBefore and releases the form held since
                // then.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Fills the shared document from the form and writes back the values to save before the
        /// update. The frozen form is kept for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MaintenanceOrderTemplate);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the update is cancelled and the form unfrozen, but it is not released
                // in this handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// After the update, reloads the document into the form and sets the "Load" user data
        /// source to "11", creating that source when it is missing.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;

                try
                {
                    // Item throws when no "Load" data source exists yet, and the outer catch then
                    // adds one instead.
                    var userDS = userDataSources.Item("Load");

                    try
                    {
                        userDS.ValueEx = "11";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDS);
                    }
                }
                catch
                {
                    // Creates "Load" as a short number of length 5 before setting the same value.
                    var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                    try
                    {
                        userDataSource.ValueEx = "11";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // The collections are released whichever branch ran, while TemporaryForm
                    // itself is released in the outer finally.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete refuses the loaded document and shows a translated
        /// message with its Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MaintenanceOrderTemplate);
            // Records a refusal, so the finally block knows that no After event will follow to
            // release the form.
            bool cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));
                    cancelled = true;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here even when the delete goes
                // ahead.
                TemporaryForm.Freeze(false);
                // The form is released here only when CanDelete refused. Otherwise
                // OnFormDataDeleteAfter releases it.
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Reports the delete result to the document kept by OnFormDataDeleteBefore, then unfreezes
        /// and releases that form.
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
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Refreshes the form after a record is loaded. It uses a local form and document, so no
        /// Before handler has to run first.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IMaintenanceOrderTemplate document = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MaintenanceOrderTemplate);

            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToFormAfterLoad(form);
                // Empties the checklist grid, fills the material template combos from the loaded
                // document and sets route material list access.
                ResetChecklist(form);
                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, document);

                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);

                // Clears the four cached tables, each named the same as its data table and key, so
                // data from the earlier record is not shown.
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // A freshly loaded record is put in OK mode, while view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                if (!String.IsNullOrEmpty(document.Code))
                {
                    try
                    {
                        // Code controls are set only for a record with a Code, and any error from
                        // this is ignored so the rest of the load still completes.
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "JobScTbx");
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from the "DORBEFEN_MainOrdTmp" form type reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
        }

        /// <summary>
        /// Removes every row from the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// it, so the grid shows an empty checklist.
        /// </summary>
        void ResetChecklist(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            var matrix = item.Specific as SAPbouiCOM.Matrix;
            var dataSource = form.DataSources;
            var dataTable = dataSource.DataTables;
            var checklist = dataTable.Item("Checklist");
            var rows = checklist.Rows;
            try
            {
                rows.Clear();
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Every COM object taken along the way is released in reverse order, even when
                // clearing or reloading throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(checklist);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
