/*
 * Handles the add, update, delete and load data events for forms of type "DORBEFEN_MainOrdTmp".
 * Each Before handler stores the current form and a new maintenance order template document in the
 * TemporaryForm and TemporaryUdo members, freezes the form and loads the form's values into the
 * document. The matching After handler then uses those same members to report the outcome to the
 * document, refresh or clear form data, unfreeze the form and release it. For that reason a Before
 * handler must run before its After handler for the same operation. A failure in a Before handler
 * cancels the event through SetBubbleEvent(false, message).
 */
using CylaLia.Core.DI;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        public MaintenanceOrderTemplateDataEventHandler()
        {}

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in members because OnFormDataAddAfter reads both; that handler is the one that
            // unfreezes and releases the form on the normal path.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);

            try
            {
                // On success the freeze stays in place across the add and is lifted in
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);

                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

                // An hours-per-day value that fails the check is replaced with 8 hours (8:00:00)
                // before the document is written back to the form for saving.
                if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay))
                {
                    TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);
                }

                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception Exc)
            {
                // On failure the form is unfrozen, the add is cancelled with the exception text,
                // and the form reference is released here.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Exc.Message);
                Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Passes the add's success flag to the document created in OnFormDataAddBefore, then
        /// clears the material list sources and current tables and matrices on the same form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(TemporaryForm);
                MaintenanceOrderTemplateEventHandler.ClearCurrentTablesAndMatrixes(TemporaryForm);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataAddBefore and releases the stored form,
                // whether or not the steps above threw.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }


        }

        /// <summary>
        /// Same capture-and-load sequence as the add path, but it writes back through
        /// LoadToFormBeforeUpdate; the freeze lasts until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception Exc)
            {
                // Cancels the update with the exception text; the form reference is not released
                // on this path.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Exc.Message);
            }

        }

        /// <summary>
        /// Reports the update result to the stored document, reloads its values into the form, then
        /// sets the "Load" user data source to "11".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                DataSource formDS = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources uds = formDS.UserDataSources;
                try
                {
                    // Item("Load") throws when the source does not exist yet; the catch then
                    // creates it as a short number of length 5, so "11" is written in either case.
                    try
                    {
                        SAPbouiCOM.UserDataSource load = uds.Item("Load");
                        try
                        {
                            load.ValueEx = "11";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource load = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "11";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                }
                finally
                {
                    // Releases the COM collections obtained above, inner one first.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(formDS);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the stored form.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }

        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
            // Records whether the delete was vetoed; the form is released here only in that case,
            // because otherwise OnFormDataDeleteAfter still needs TemporaryForm and releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                // When the document refuses deletion, the event is cancelled with a translated
                // message carrying the template's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));
                    cancelled = true;
                }
            }
            catch (Exception Exc)
            {
                SetBubbleEvent(false, Exc.Message);
                cancelled = true;
            }
            finally
            {
                // Unlike add and update, the freeze ends here whatever the outcome, so
                // OnFormDataDeleteAfter runs on an unfrozen form.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            // Reports the delete result to the document stored in OnFormDataDeleteBefore.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses a local form and document instead of the shared members, so loading a record
            // leaves pending add, update or delete state untouched.
            Form form = businessObjectInfo.CurrentForm;

            IMaintenanceOrderTemplate temp = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
            try
            {
                form.Freeze(true);
                (temp as API.Core.UIUDOBean).LoadFromForm(form);
                (temp as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Empties the checklist, then resets material combo values, route material access
                // and several data tables so no rows from a previous record remain.
                ResetChecklist(form);
                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, temp);
                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                // Any mode other than view becomes OK mode, so the freshly loaded record is shown
                // as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                // Runs only for a record with a code; exceptions from SetCodeControl are ignored
                // so the load still completes.
                if (!string.IsNullOrEmpty(temp.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "JobScTbx");
                    }
                    catch{}
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to events from forms whose FormTypeEx is "DORBEFEN_MainOrdTmp".
            return  businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
        }

        /// <summary>
        /// Clears every row of the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// it, leaving the matrix empty; all COM objects acquired here are released in reverse
        /// order of acquisition.
        /// </summary>
        private void ResetChecklist(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items formItems = form.Items;
            SAPbouiCOM.Item checklistItem = formItems.Item("CheckMtx");
            SAPbouiCOM.Matrix checklistMatrix = checklistItem.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource formDS = form.DataSources;
            SAPbouiCOM.DataTables formDTs = formDS.DataTables;
            SAPbouiCOM.DataTable checkDT = formDTs.Item("Checklist");
            SAPbouiCOM.DataRows rows = checkDT.Rows;
            try
            {
                rows.Clear();
                checklistMatrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(checkDT);
                Memory.ReleaseComObject(formDTs);
                Memory.ReleaseComObject(formDS);
                Memory.ReleaseComObject(checklistMatrix);
                Memory.ReleaseComObject(checklistItem);
                Memory.ReleaseComObject(formItems);
            }
        }
    }
}
