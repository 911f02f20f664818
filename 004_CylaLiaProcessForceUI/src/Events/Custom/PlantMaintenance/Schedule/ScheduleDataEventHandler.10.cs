/*
 * Runs schedule document logic around the data events of the form type "DORBEFEN_PMSchedule". Each
 * add, update and delete is split into a Before handler and an After handler. The Before handler
 * stores the form and a new schedule object in TemporaryForm and TemporaryUdo, freezes the form
 * and loads the object from it. The After handler then reuses those same stored objects, so it
 * relies on the matching Before having run first. Load-after uses its own local objects, and COM
 * references are released in finally blocks.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using DI = CylaLia.Core.DI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is stored in a member, not a local, because OnFormDataAddAfter unfreezes
            // and releases this same reference.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument(nameof(Schedule), ObjectTypes.DORBEFEN_TPickingList);
            try
            {
                // When this succeeds, the form stays frozen until the finally block of
                // OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the After handler may not run to unfreeze the form, so it is unfrozen
                // here. SetBubbleEvent then receives false together with the error text.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess is passed on so the schedule object can respond to both a
                // successful and a failed add.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                // After the add, the material list and four data tables are emptied. Each table is
                // named twice with the same string, as ClearDataTable receives it.
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The freeze from OnFormDataAddBefore ends here, whatever the outcome, and the
                // stored form reference is released.
                TemporaryForm.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as the add pair, except that the form is prepared with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument(nameof(Schedule), ObjectTypes.DORBEFEN_TPickingList);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // After the update, the document is written back to the form before the "Load"
                // user data source is set.
                TemporaryUdo.LoadToForm(TemporaryForm);
                SAPbouiCOM.DataSource DataSources = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources UserDataSources = DataSources.UserDataSources;
                try
                {
                    // Item throws when no "Load" data source exists yet. The catch then creates it
                    // as a short number of size 5 and writes the same "12".
                    SAPbouiCOM.UserDataSource Item = UserDataSources.Item("Load");
                    try
                    {
                        Item.ValueEx = "12";
                    }
                    finally
                    {
                        DI.Tools.Memory.ReleaseComObject(Item);
                    }
                }
                catch
                {
                    SAPbouiCOM.UserDataSource Item = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        Item.ValueEx = "12";
                    }
                    finally
                    {
                        DI.Tools.Memory.ReleaseComObject(Item);
                    }
                }
                finally
                {
                    // These are released only after either branch has finished with the Item.
                    DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    DI.Tools.Memory.ReleaseComObject(DataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezes and releases the form stored by OnFormDataUpdateBefore, even if the
                // code above threw.
                TemporaryForm.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stores the form and the schedule object for OnFormDataDeleteAfter, as in the add and
            // update paths.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument(nameof(Schedule), ObjectTypes.DORBEFEN_TPickingList);
            try
            {
                TemporaryForm.Freeze(true);
                // Unlike the add and update paths, LoadFromForm is called here without a second
                // argument.
                TemporaryUdo.LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the form is unfrozen, the object's
                // ErrorDescription goes to SetBubbleEvent with false, and the form reference is
                // released. When it returns true, the form stays frozen for OnFormDataDeleteAfter.
                if (!TemporaryUdo.CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterDelete receives ActionSuccess, so it also runs when the delete failed.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works only with locals, so it neither reads nor changes TemporaryForm or
            // TemporaryUdo.
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            ISchedule schedule = (ISchedule)UdoFactoryClass.CreateDocument(nameof(Schedule), ObjectTypes.DORBEFEN_TPickingList);
            try
            {
                currentForm.Freeze(true);
                schedule.LoadFromForm(currentForm);
                schedule.LoadToFormAfterLoad(currentForm);
                // Empties the checklist before the material templates load and the other tables
                // are cleared, so no rows from a previously shown record remain.
                this.ResetChecklist(currentForm);
                ScheduleEventHandler.LoadMaterialTemplates(currentForm, schedule);
                ScheduleEventHandler.ClearMaterialListData(currentForm);
                ScheduleEventHandler.ClearDataTable(currentForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(currentForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(currentForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(currentForm, "CurrTools", "CurrTools");
                // View mode is left as it is. Any other mode is set to OK mode, because the
                // freshly loaded record has no unsaved edits.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                // Control access is set only after the mode change, using the schedule object that
                // was just loaded.
                PMScheduleTools.SetControlsAccess(currentForm, schedule);
                PMScheduleTools.SetAccessToCelservicedMiMatrix(currentForm, schedule, 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Passes only events from "DORBEFEN_PMSchedule" forms to the handlers, the same form type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";

        /// <summary>
        /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from it, so the
        /// matrix shows no rows. Each COM object in the chain from form.Items down to Rows is
        /// released in its own finally block, in reverse order of acquisition.
        /// </summary>
        private void ResetChecklist(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items Items = form.Items;
            try
            {
                SAPbouiCOM.Item Item = Items.Item("CheckMtx");
                try
                {
                    SAPbouiCOM.Matrix Specific = Item.Specific as SAPbouiCOM.Matrix;
                    SAPbouiCOM.DataSource DataSources = form.DataSources;
                    try
                    {
                        SAPbouiCOM.DataTables DataTables = DataSources.DataTables;
                        try
                        {
                            SAPbouiCOM.DataTable DataTable = DataTables.Item("Checklist");
                            try
                            {
                                SAPbouiCOM.DataRows Rows = DataTable.Rows;
                                try
                                {
                                    // The rows must be cleared before LoadFromDataSourceEx runs,
                                    // otherwise the matrix would load the old rows again.
                                    Rows.Clear();
                                    Specific.LoadFromDataSourceEx(false);
                                }
                                finally
                                {
                                    DI.Tools.Memory.ReleaseComObject(Rows);
                                }
                            }
                            finally
                            {
                                DI.Tools.Memory.ReleaseComObject(DataTable);
                            }
                        }
                        finally
                        {
                            DI.Tools.Memory.ReleaseComObject(DataTables);
                        }
                    }
                    finally
                    {
                        // The matrix obtained through Item.Specific is released here, next to
                        // DataSources, before its Item is released.
                        DI.Tools.Memory.ReleaseComObject(DataSources);
                        DI.Tools.Memory.ReleaseComObject(Specific);
                    }
                }
                finally
                {
                    DI.Tools.Memory.ReleaseComObject(Item);
                }
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(Items);
            }
        }
    }
}
