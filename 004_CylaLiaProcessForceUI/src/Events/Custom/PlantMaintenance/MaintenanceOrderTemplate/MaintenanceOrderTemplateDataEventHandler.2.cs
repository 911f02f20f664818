/*
 * Handles the SAP Business One data events (add, update, delete, load) of the maintenance order
 * template form. Each Before handler freezes the form, builds a fresh template object from the
 * factory and fills it from the form into the shared TemporaryForm and TemporaryUdo. If that step
 * throws, the handler cancels the action through SetBubbleEvent with the error text. The matching
 * After handler reuses those two shared values, so it depends on its Before handler having run
 * first. It passes ActionSuccess to the template object, unfreezes the form and releases the
 * form's COM reference.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    /// <summary>
    /// Limits the handler to the template form type; HandleEvent below repeats the same form type
    /// check per event.
    /// </summary>
    [EnableEvent(IMaintenanceOrderTemplate._FormTypeEx)]
    internal class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        public MaintenanceOrderTemplateDataEventHandler()
        {

        }

        /// <summary>
        /// When this succeeds, the form is left frozen and held in TemporaryForm;
        /// OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceOrderTemplate);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                // If CheckHoursPerDayValue rejects the hours-per-day value, it becomes 8 hours
                // (08:00:00) before the data is written back to the form for saving.
                if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay))
                {
                    TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);
                }
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Reuses the template object built in OnFormDataAddBefore, so an add that never passed
        /// through that handler has no current object here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Clears the material list sources and the current tables and matrixes after every
                // add attempt, whether or not ActionSuccess is true.
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                // Runs even when AfterAdd throws, so the freeze set in the Before handler is
                // always lifted.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same preparation as the add path, minus the hours-per-day check. Success leaves the form
        /// frozen for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceOrderTemplate);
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
        /// Reloads the updated template into the form, then stores "11" in the user data source
        /// "Load".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var datasources = TemporaryForm.DataSources;
                var udatasources = datasources.UserDataSources;
                try
                {
                    // Item throws when "Load" does not exist yet, so the catch branch creates it
                    // as a short number of size 5 and sets the same value. Any other failure in
                    // the lookup also lands in that branch.
                    var ctrl = udatasources.Item("Load");
                    try { ctrl.ValueEx = "11"; }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ctrl); }
                }
                catch
                {
                    var ctrl = udatasources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try { ctrl.ValueEx = "11"; }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ctrl); }
                }
                finally
                {
                    // Releases the collection references after the value is set or after both
                    // attempts failed.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udatasources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                }
            }
            catch (Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// The cancelled flag decides whether this handler or OnFormDataDeleteAfter releases the
        /// form reference.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceOrderTemplate);
            var cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // CanDelete returning false cancels the delete with a translated message that
                // carries the template's Code.
                if (!TemporaryUdo.CanDelete())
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
                // Unlike the add and update paths, this handler always unfreezes the form itself,
                // even when the delete goes ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Reuses the object loaded in OnFormDataDeleteBefore and releases the form that handler
        /// kept when the delete was not cancelled.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses local variables rather than TemporaryForm and TemporaryUdo, so a load does not
        /// overwrite the shared pair used by the other handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IMaintenanceOrderTemplate temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceOrderTemplate);
            try
            {
                form.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Clears the checklist and the route, material and tool tables after the template
                // data is shown, so no rows from a previously shown record remain.
                ResetChecklist(form);
                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, temporaryUdo);
                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // Data loading can leave the form in another mode. This puts it back to OK, except
                // when it is in view mode, which stays unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // SetCodeControl runs only for a record that has a Code, and any error from it is
                // ignored so the rest of the load is kept.
                if (!string.IsNullOrEmpty(temporaryUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "JobScTbx");
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception er)
            {
                ExceptionHandler.RegisterErrorAndDisplay(er.Message, true, er);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when the event's FormTypeEx equals the template form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == IMaintenanceOrderTemplate._FormTypeEx;
        }

        /// <summary>
        /// Removes every row from the "Checklist" data table and reloads CheckMtx from that table,
        /// so the matrix shows no rows. The COM objects are released in the reverse order in which
        /// they were obtained.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            var matrix = item.Specific as Matrix;
            var dbs = form.DataSources;
            var dts = dbs.DataTables;
            var routeTable = dts.Item("Checklist");
            var rows = routeTable.Rows;
            try
            {
                rows.Clear();
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(routeTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
