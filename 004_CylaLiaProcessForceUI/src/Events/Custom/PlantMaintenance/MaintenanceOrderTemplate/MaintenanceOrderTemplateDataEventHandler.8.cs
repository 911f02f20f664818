/*
 * Runs the add, update, delete and load data events for forms of type DORBEFEN_MainOrdTmp, moving
 * values between the form and a maintenance order template document. Each Before handler stores
 * the current form and a newly created document in the shared fields TemporaryForm and
 * TemporaryUdo, freezes the form and loads the form's values into the document. The matching After
 * handler reuses those same fields, so a Before call must come first on the same instance. The
 * After handler then unfreezes and releases the form. A failure in a Before handler cancels the
 * event with the exception message, while a failure in an After handler is registered and shown in
 * a message box.
 */
using System;

using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using SAPbouiCOM;

using Form = SAPbouiCOM.Form;
using Tools = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        public MaintenanceOrderTemplateDataEventHandler() : base()
        {
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in the shared field so OnFormDataAddAfter can finish with, unfreeze and release
            // this same form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(T03090, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MainOrdTmp);

            try
            {
                // On success the form stays frozen until OnFormDataAddAfter. If this block fails,
                // the catch unfreezes it at once and cancels the add.
                TemporaryForm.Freeze(activate: true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, onlyCurrentChanged: true);

                // A value that fails the check is replaced before the add. For example, a rejected
                // hours-per-day value becomes 08:00:00, which LoadToFormBeforeAdd then writes back
                // to the form.
                if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay))
                {
                    TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);
                }

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Unfreezing here keeps the form from staying frozen when the add is cancelled.
                TemporaryForm.Freeze(activate: false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // These clean-up steps run whether or not the add succeeded, because ActionSuccess
                // is only passed on to AfterAdd.
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBoxShowNeeded: true, ex);
            }
            finally
            {
                // Runs even if AfterAdd or the clean-up throws, so the form frozen in
                // OnFormDataAddBefore is always unfrozen and released.
                TemporaryForm.Freeze(activate: false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(T03090, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MainOrdTmp);

            try
            {
                // Follows the same steps as the add path, but without the hours-per-day default.
                TemporaryForm.Freeze(activate: true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, onlyCurrentChanged: true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(activate: false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                // After the document is reloaded, the user data source "Load" is set to "11". Item
                // throws if the source does not exist yet, and the catch then creates it as a
                // short number of size 5 and sets the same value.
                DataSource ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;
                try
                {
                    UserDataSource loadUds = uds.Item("Load");
                    try
                    {
                        loadUds.ValueEx = "11";
                    }
                    finally
                    {
                        // The inner try/finally releases the data source whether or not setting
                        // ValueEx succeeds.
                        Tools.Memory.ReleaseComObject(loadUds);
                    }
                }
                catch
                {
                    UserDataSource loadUds = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadUds.ValueEx = "11";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(loadUds);
                    }
                }
                finally
                {
                    // Releases the collections in the reverse order from how they were obtained.
                    Tools.Memory.ReleaseComObject(uds);
                    Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBoxShowNeeded: true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(activate: false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(T03090, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MainOrdTmp);

            // Tracks whether the delete was refused or failed. Only then is the form released
            // here; otherwise it is kept for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(activate: true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // If CanDelete returns false, the delete is cancelled with a translated message
                // that includes the template code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike the add and update Before handlers, this one always unfreezes, whatever
                // the outcome.
                TemporaryForm.Freeze(activate: false);
                if (cancelled)
                {
                    Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBoxShowNeeded: true, ex);
            }
            finally
            {
                // The form held since OnFormDataDeleteBefore is released here whether or not
                // AfterDelete succeeds.
                TemporaryForm.Freeze(activate: false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses locals instead of the shared fields, so a load does not overwrite a form or
            // document still waiting for its After handler.
            Form form = businessObjectInfo.CurrentForm;
            IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument(T03090, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_MainOrdTmp);

            try
            {
                form.Freeze(activate: true);
                (udo as UIUDOBean).LoadFromForm(form);

                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Empties the checklist matrix, so no rows from a previously shown record remain.
                ResetChecklist(form);
                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, udo);

                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);
                // Clears four data tables, each passed in with the same name twice as the helper
                // expects.
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // A freshly loaded record is shown as unchanged (OK mode), but view mode is left
                // as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // Only runs for a record that has a code. Any exception from SetCodeControl is
                // swallowed so that the rest of the load is not aborted.
                if (!string.IsNullOrEmpty(udo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "JobScTbx");
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isMessageBoxShowNeeded: true, ex);
            }
            finally
            {
                // Unfreezes and releases the form on every path, including after a registered
                // error.
                form.Freeze(activate: false);
                Tools.Memory.ReleaseComObject(form);
            }

        }

        [LogException(LogLevel.Warning)]
        [LogMessage(LogLevel.Debug)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_MainOrdTmp are handled; for others this returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
        }

        /// <summary>
        /// Clears every row of the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// it, so the matrix shows no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            Items oItems = form.Items;
            Item oItem = oItems.Item("CheckMtx");
            Matrix oMtx = oItem.Specific as Matrix;
            DataSource oDataSources = form.DataSources;
            DataTables oDataTables = oDataSources.DataTables;
            DataTable oDataTable = oDataTables.Item("Checklist");
            DataRows oDataRows = oDataTable.Rows;

            try
            {
                // Rows are cleared before the matrix reloads from its data source, so the reload
                // shows the empty table.
                oDataRows.Clear();
                oMtx.LoadFromDataSourceEx(OptimizeColumnWidth: false);
            }
            finally
            {
                // Every COM object taken above is released in reverse order, even if clearing or
                // loading throws.
                Tools.Memory.ReleaseComObject(oDataRows);
                Tools.Memory.ReleaseComObject(oDataTable);
                Tools.Memory.ReleaseComObject(oDataTables);
                Tools.Memory.ReleaseComObject(oDataSources);
                Tools.Memory.ReleaseComObject(oMtx);
                Tools.Memory.ReleaseComObject(oItem);
                Tools.Memory.ReleaseComObject(oItems);
            }
        }
    }
}
