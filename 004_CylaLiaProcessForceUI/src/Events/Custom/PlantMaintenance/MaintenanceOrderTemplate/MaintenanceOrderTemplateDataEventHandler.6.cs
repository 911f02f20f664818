/*
 * Handles add, update, delete and load data events for forms of type "DORBEFEN_MainOrdTmp", moving
 * values between the form and a maintenance order template document object built by
 * UdoFactoryClass. Each Before handler stores the form and a new document in the shared fields
 * TemporaryForm and TemporaryUdo, freezes the form and loads form values into the document; the
 * matching After handler reuses those fields, so it depends on its Before handler having run
 * first. The After handlers unfreeze the form and release its COM reference. Failures in Before
 * handlers cancel the action through SetBubbleEvent(false, message); failures in After handlers
 * are only registered and displayed. The load handler uses local variables instead of the shared
 * fields.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        public MaintenanceOrderTemplateDataEventHandler() : base() { }

        /// <summary>
        /// On success the form is left frozen and TemporaryForm is not released here;
        /// OnFormDataAddAfter unfreezes and releases it. On any exception the form is unfrozen at
        /// once and the add is cancelled with the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMaintenanceOrderTemplate);
            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm, true);

                // When CheckHoursPerDayValue rejects the loaded hours per day, the value is
                // replaced by a default of 8 hours (TimeSpan 8:00:00) before the document is
                // written back to the form, so the saved record carries the default.
                if (!MaintenanceOrderTools.CheckHoursPerDayValue(this.TemporaryUdo.U_HoursPerDay))
                    this.TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (Exception exc)
            {
                this.TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
                return;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Both clear calls run only when AfterAdd does not throw; an exception skips them
                // but still reaches the finally block.
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs whether or not AfterAdd succeeded, so the freeze set in OnFormDataAddBefore
                // is always undone.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same sequence as the add path, but without the hours-per-day default; the form stays
        /// frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMaintenanceOrderTemplate);
            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
            }
            catch (Exception exc)
            {
                this.TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(this.TemporaryForm);

                // After the document is loaded back into the form, the user data source "Load" is
                // set to "11", creating it if the form has none.
                DataSource dataSource = this.TemporaryForm.DataSources;
                UserDataSources dataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no source named "Load" exists; the catch below handles
                        // that case.
                        UserDataSource src = dataSources.Item("Load");
                        try
                        {
                            src.ValueEx = "11";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(src);
                        }
                    }
                    catch
                    {
                        // Created as a short number of size 5 and given the same value as the
                        // branch above, so both branches end with "Load" set to "11".
                        UserDataSource newSrc = dataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            newSrc.ValueEx = "11";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newSrc);
                        }
                    }
                }
                finally
                {
                    // Inner objects are released before the DataSource they came from, whichever
                    // branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this handler unfreezes the form in its own finally block, and
        /// LoadFromForm is called without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMaintenanceOrderTemplate);
            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm);
                // When CanDelete returns false the delete is cancelled with a translated message
                // that includes the document Code; no return follows, but nothing else in the try
                // remains to run.
                if (!(TemporaryUdo as IUDOBean).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));

            }
            catch (Exception exc)
            {
                // The return still passes through the finally block, so the form is unfrozen on
                // this path too.
                SetBubbleEvent(false, exc.Message);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
            }
        }

        /// <summary>
        /// AfterDelete receives the action's success flag. TemporaryForm is then unfrozen again and
        /// released, so it is not reused after this call.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document, leaving TemporaryForm and TemporaryUdo untouched. The
        /// loaded record is passed through the document, the checklist and the route, material and
        /// tool tables are cleared, and the form mode is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMaintenanceOrderTemplate);
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                ResetChecklist(form);
                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, udo);

                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // A form in view mode keeps that mode; any other mode is set to OK mode after
                // loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                // SetCodeControl runs only for a record with a non-empty Code, and any exception
                // it throws is swallowed so the load still completes.
                if (!string.IsNullOrEmpty(udo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "JobScTbx");
                    }
                    catch { }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits handling to the same form type named in the EnableEvent attribute; any other
        /// FormTypeEx returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
        }

        /// <summary>
        /// Empties every row of the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// it, so the matrix shows no checklist lines. The finally block releases the COM objects
        /// in the reverse order of their acquisition, even when Clear or LoadFromDataSourceEx
        /// throws.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("CheckMtx");
            SAPbouiCOM.Matrix mtxControl = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource datasource = form.DataSources;
            SAPbouiCOM.DataTables tables = datasource.DataTables;
            SAPbouiCOM.DataTable table = tables.Item("Checklist");
            SAPbouiCOM.DataRows rows = table.Rows;
            try
            {
                rows.Clear();
                mtxControl.LoadFromDataSourceEx(false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(table);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtxControl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
