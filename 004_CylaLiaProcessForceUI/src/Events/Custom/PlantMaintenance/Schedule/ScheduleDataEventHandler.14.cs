/*
 * Handles the add, update, delete and load data events of the plant maintenance schedule form by
 * loading a schedule document from the form, letting it act on the form before the action and
 * telling it the outcome afterwards. Each Before handler stores the form and a newly created
 * document in the shared TemporaryForm and TemporaryUdo members and freezes the form; the matching
 * After handler reads those same members, so a Before call must come before its After. If a Before
 * handler fails, it unfreezes the form and calls SetBubbleEvent with false and the error text. The
 * After handlers unfreeze the form and release its COM reference in finally. The load handler
 * keeps its own local document and resets the checklist, material templates, data tables, mode and
 * control access.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.DataClasses;
using CylaLia.Core.DI.DataClasses.Filters;
using CylaLia.Core.DI.DataClasses.QueryObjects;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers.Conversions;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using Support=CylaLia.ProcessForce.API.Support;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule

{
    /// <summary>
    /// Only forms of type DORBEFEN_PMSchedule reach these handlers; HandleEvent applies the same check
    /// on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a member because OnFormDataAddAfter needs the same form and document to
            // finish the add, unfreeze and release.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.euotPMSchedule);
            try
            {
                // The freeze is not undone on success here; it stays on until the finally block of
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception exc)
            {
                // On failure the After handler may not run, so the freeze is undone here rather
                // than left for it.
                TemporaryForm.Freeze(false);
                // Same call the delete handler uses to cancel with an error text, here with the
                // exception message.
                SetBubbleEvent(false, exc.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Once the document has been told the result, the material list and four data
                // tables are emptied; each table is passed with the same name twice.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm,"RouteTasks","RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception exc)
            {
                // Failures after the action are only registered and shown, since the data action
                // has already happened.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs even when AfterAdd throws, balancing the Freeze(true) from
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Same pattern as the add path, but the document writes to the form through
            // LoadToFormBeforeUpdate.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.euotPMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception exc)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Both collections are COM objects and are released in the outer finally,
                // whichever branch below runs.
                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists, which sends control to the
                        // catch that creates it; either way the value ends up as "12".
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        // Created as a short number of length 5 only on the first update that
                        // finds no "Load" source.
                        var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition: the child collection before the
                    // DataSources it came from.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.euotPMSchedule);
            try
            {
                // Unlike add and update, LoadFromForm is called here without the second argument.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with the document's own
                // error text, and the freeze is undone here since the After handler may not run.
                if (!(TemporaryUdo as ISchedule).CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, (TemporaryUdo as ISchedule).ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
            }
        }

        /// <summary>
        /// The freeze and form were set by OnFormDataDeleteBefore; this handler only reports the
        /// outcome and cleans up.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {   
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A local document, so a load does not overwrite TemporaryUdo or TemporaryForm used by
            // the other handlers.
            ISchedule document = UdoFactoryClass.CreateDocument("", ObjectTypes.euotPMSchedule);
            try
            {
                form.Freeze(true);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToFormAfterLoad(form);
                // Clears the checklist before templates and other tables are refreshed.
                ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, document);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // A form in view mode keeps it; any other mode becomes OK mode after the load.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                // Control access is set only after the mode has been settled above.
                PMScheduleTools.SetControlsAccess(form, document);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(form, document as ISchedule, 0);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }


    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly "DORBEFEN_PMSchedule" are
            // handled; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

      /// <summary>
      /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from it, so the
      /// matrix shows no rows.
      /// </summary>
      private  void ResetChecklist(SAPbouiCOM.Form form)
        {
            var form_item  = form.Items;
            var check_item = form_item.Item("CheckMtx");
            var checkMtx =check_item.Specific as SAPbouiCOM.Matrix;
            var dataSorces = form.DataSources;
            var dataTables = dataSorces.DataTables;
            var checkList = dataTables.Item("Checklist");
            var checkRows = checkList.Rows;
            try
            {
                // Rows are cleared before LoadFromDataSourceEx, so the matrix reloads from the now
                // empty table.
                checkRows.Clear();
                checkMtx.LoadFromDataSourceEx(false);
            }
            finally
            {
               // Each COM object taken above is released, even when clearing or reloading throws,
               // in reverse order of acquisition.
               Memory.ReleaseComObject(checkRows);
               Memory.ReleaseComObject(checkList);
               Memory.ReleaseComObject(dataTables);
               Memory.ReleaseComObject(dataSorces);
                Memory.ReleaseComObject(checkMtx);
                Memory.ReleaseComObject(check_item);
                Memory.ReleaseComObject(form_item);
            }
        }

           
    }
}
