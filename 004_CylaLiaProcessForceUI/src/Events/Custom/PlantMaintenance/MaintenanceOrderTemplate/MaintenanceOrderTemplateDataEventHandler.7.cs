/*
 * Handles data events of the maintenance order template form by building a template document from
 * the form's contents and writing it back at each stage. Each before handler for add, update and
 * delete stores the form and a new document in the shared TemporaryForm and TemporaryUdo fields,
 * then freezes the form. The matching after handler finishes the action on that same document,
 * unfreezes the form and releases it, so each after call depends on its before call having run for
 * the same form. The load handler uses local variables instead, then resets the checklist and
 * clears the route, material and tool tables. Errors raised while reading or writing the form in a
 * before handler cancel the action with the message; errors in after handlers are registered and
 * shown instead of thrown.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using ItemEvent = SAPbouiCOM.ItemEvent;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    internal partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        public MaintenanceOrderTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a new template document and writes it back before the add. On
        /// success the form is left frozen and held in TemporaryForm, to be unfrozen and released
        /// by OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // The document is created outside the inner try, so a failure here reaches the
                // outer catch and is rethrown without cancelling the event.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    // An hours-per-day value that CheckHoursPerDayValue rejects is replaced by 8
                    // hours, so the saved template holds 08:00:00 instead.
                    if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay))
                    {
                        TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);
                    }
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // The success path leaves unfreezing and release to OnFormDataAddAfter, so on
                    // failure they happen here before the add is cancelled with the exception
                    // message.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Reports through AfterAdd whether the add succeeded, then clears the form's material list
        /// data sources and current tables and matrixes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Errors are displayed rather than thrown, so the finally block below always
                // unfreezes and releases the form frozen in OnFormDataAddBefore.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same steps as the add-before handler, without the hours-per-day check, and ending with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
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
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Reports through AfterUpdate whether the update succeeded, reloads the form from the
        /// document, then sets the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSource dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no "Load" user data source; the catch
                        // below then adds it as a short number of size 5, so the value 11 is
                        // written on either path.
                        UserDataSource loadSource = userDataSources.Item("Load");
                        try
                        {
                            loadSource.ValueEx = "11";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadSource);
                        }
                    }
                    catch
                    {
                        UserDataSource addedSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            addedSource.ValueEx = "11";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(addedSource);
                        }
                    }
                }
                finally
                {
                    // The collections are released after the inner blocks have released the data
                    // source taken from them.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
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
        /// Cancels the delete with a translated message naming the template Code when CanDelete
        /// returns false, or with the exception message when reading the form fails.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                // Records whether the delete was stopped, so the finally block knows whether to
                // release the form itself.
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
                    cancelled = true;
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here in every case.
                    // When the deletion is cancelled TemporaryForm is released here; otherwise
                    // OnFormDataDeleteAfter still unfreezes and releases it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports through AfterDelete whether the delete succeeded. The form was already unfrozen
        /// in OnFormDataDeleteBefore, so only the release here has a further effect.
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
        /// Uses its own local form and document rather than the shared fields, so a load does not
        /// overwrite the state an add, update or delete pair relies on.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var LoadForm = businessObjectInfo.CurrentForm;
                IMaintenanceOrderTemplate CurrentUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                try
                {
                    LoadForm.Freeze(true);
                    CurrentUdo.LoadFromForm(LoadForm);
                    CurrentUdo.LoadToFormAfterLoad(LoadForm);
                    ResetChecklist(LoadForm);
                    // The combo values are filled from CurrentUdo, which was read from the form
                    // above.
                    MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(LoadForm, CurrentUdo);
                    MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(LoadForm);
                    MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(LoadForm);
                    // Each call takes a name twice; the four calls here pass the same name in both
                    // places.
                    MaintenanceOrderTemplateEventHandler.ClearDataTable(LoadForm, "RouteTasks", "RouteTasks");
                    MaintenanceOrderTemplateEventHandler.ClearDataTable(LoadForm, "RouteCheck", "RouteCheck");
                    MaintenanceOrderTemplateEventHandler.ClearDataTable(LoadForm, "CurrMat", "CurrMat");
                    MaintenanceOrderTemplateEventHandler.ClearDataTable(LoadForm, "CurrTools", "CurrTools");
                    // A form in view mode keeps that mode; any other mode is set to OK mode after
                    // the clearing above.
                    if (LoadForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        LoadForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    // The code control is only set when a code was loaded, and any failure from
                    // SetCodeControl is ignored so the rest of the load still completes.
                    if(!string.IsNullOrEmpty(CurrentUdo.Code))
                    {
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(LoadForm, "CodeTbx", "JobScTbx");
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
                    LoadForm.Freeze(false);
                    Memory.ReleaseComObject(LoadForm);
                }
            }
            catch (Exception ex)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Only events from the form type "DORBEFEN_MainOrdTmp" are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Empties the rows of the "Checklist" data table, then reloads the "CheckMtx" matrix so it
        /// shows no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var matrixItem = items.Item("CheckMtx");
            var matrix = (matrixItem.Specific as Matrix);

            var datasource = form.DataSources;
            var dblist = datasource.DataTables;
            var dataTable = dblist.Item("Checklist");
            var rows = dataTable.Rows;
            try
            {
                rows.Clear();
                matrix.LoadFromDataSourceEx(false);

            }
            finally
            {
                // Each COM object taken above is released here, in reverse order of acquisition.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dblist);
                Memory.ReleaseComObject(datasource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
