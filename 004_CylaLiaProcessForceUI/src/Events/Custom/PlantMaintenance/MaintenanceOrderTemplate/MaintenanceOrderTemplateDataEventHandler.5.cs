/*
 * Keeps a maintenance order template object in step with its form around add, update, delete and
 * load. Each Before handler stores the current form and a fresh template object in the
 * TemporaryForm and TemporaryUdo fields. It freezes the form, loads the form's values into the
 * object and writes them back. The matching After handler reuses those fields, passes the action's
 * success flag to the object, then unfreezes and releases the form. So each Before must run ahead
 * of its After. OnFormDataLoadAfter uses only locals, and HandleEvent limits processing to one
 * form type.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    internal partial class MaintenanceOrderTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Form Handling

        public MaintenanceOrderTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, writes the form's values back through the template object, with a default
        /// for hours per day. On success the form stays frozen. OnFormDataAddAfter later unfreezes
        /// and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			
			// Both values go into fields because OnFormDataAddAfter reads them instead of building
			// its own.
			TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(udoType: ObjectTypes.oPlantMaintenance_Order_Template);
            try
            {

                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                // If the check rejects the current hours-per-day value, it is set to 8:00:00
                // before being written back to the form.
                if (!MaintenanceOrderTools.CheckHoursPerDayValue(TemporaryUdo.U_HoursPerDay)) TemporaryUdo.U_HoursPerDay = new TimeSpan(8, 0, 0);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Only the failure path unfreezes here. The error text goes to SetBubbleEvent with
                // false.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }

        }

        /// <summary>
        /// Uses the object created in OnFormDataAddBefore and gives it the add's success flag. It
        /// then clears the material list data sources and the current tables and matrixes.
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
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even if AfterAdd or the clearing throws, so the form stored by the Before
                // handler is always unfrozen and released.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
            
        }

        /// <summary>
        /// Same pattern as the add path, but with no hours-per-day default. The values go back
        /// through LoadToFormBeforeUpdate instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(udoType: ObjectTypes.oPlantMaintenance_Order_Template);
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
        /// After an update, gives the stored object the success flag and reloads it into the form.
        /// It then makes sure the "Load" user data source holds "11".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                DataSource ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;
                try
                {
                    // If looking up or writing this source throws, the catch below adds it
                    // instead.
                    UserDataSource loadSource = uds.Item("Load");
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
                    // Creates the source as a short number of size 5 and writes the same value, so
                    // both paths end with "11" stored.
                    UserDataSource newLoadSource = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        newLoadSource.ValueEx = "11";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(newLoadSource);
                    }
                }
                finally
                {
                  
                    // Released in reverse order of retrieval: the user data sources first, then
                    // the data source collection.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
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
        /// Before a delete, loads the form into a fresh object and asks it whether the entry may be
        /// deleted. LoadFromForm is called without the extra argument used on add and update.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(udoType: ObjectTypes.oPlantMaintenance_Order_Template);
            try
            {
                
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    // The translated message receives the template's Code as its argument.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                
            }
            finally
            {
                // Unlike add and update, this unfreezes on every path. The form is still kept in
                // the field for OnFormDataDeleteAfter to release.
                TemporaryForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reports the delete's success flag to the object created in OnFormDataDeleteBefore, then
        /// unfreezes and releases the stored form.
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
        /// Runs after a record is shown in the form. It normalises the object's values into the
        /// form and empties the checklist and helper tables. It then fills the material template
        /// combo and sets the route material list access.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
			
			IMaintenanceOrderTemplate udo = UdoFactoryClass.CreateDocument(udoType: ObjectTypes.oPlantMaintenance_Order_Template);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                ResetChecklist(form);

                MaintenanceOrderTemplateEventHandler.LoadMaterialTemplatesComboValues(form, udo);
                MaintenanceOrderTemplateUITools.SetRouteMaterialListAccess(form);
                MaintenanceOrderTemplateEventHandler.ClearMaterialListDataSources(form);
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                MaintenanceOrderTemplateEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // Any mode other than view is forced to OK after loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                { form.Mode = BoFormMode.fm_OK_MODE; }

                // Only for a record that has a code. Any error from setting the code controls is
                // swallowed so it cannot abort the rest of the load.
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
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Always unfreezes and releases the form, even after an error was displayed.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion Form Handling

        #region Event Handling

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_MainOrdTmp are processed; this must match the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainOrdTmp";
        }

        /// <summary>
        /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from it, so the
        /// matrix shows no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var item = items.Item("CheckMtx");
            var matrix = item.Specific as Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Checklist");
            var dataRows = dataTable.Rows;

            try
            {
                dataRows.Clear();
                matrix.LoadFromDataSourceEx();
            }
            finally
            {
                // Every COM object fetched above is released in reverse order of retrieval,
                // whether or not the clear or reload threw.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        #endregion Event Handling
    }
}
