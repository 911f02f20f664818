/*
 * Handles SAP Business One form data events for the preventive-maintenance schedule form: add,
 * update, delete and load all pass through a schedule UDO object built by UdoFactoryClass. Each
 * Before handler stores the current form and a fresh UDO in TemporaryForm and TemporaryUdo,
 * freezes the form, and loads the UDO from the form; the matching After handler reuses those two,
 * reports the outcome to the UDO, unfreezes the form and releases its COM reference. A Before call
 * must therefore come before its After call on the same instance. Load-after works on local
 * variables only. Errors in Before handlers cancel the action with the message; errors in After
 * handlers are registered and shown.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    using API.Core;
    using API.Core.Factory;
    using API.Documents.PlantMaintenance.Schedule;
    using CylaLia.Core.DI.Database;
    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Patterns.Diagnostics.Backends.NLog;
    using SAPbouiCOM;
    using System;

    /// <summary>
    /// The form type given here is the same string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PMSchedule")]
    [Log]
    [ExtremeBackend(typeof(NLogBackend))]
    class ScheduleDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ScheduleDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new UDO from the form and lets it write its prepared values back before the add
        /// is committed.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            // A new UDO is created on every Before event, so no state carries over from an earlier
            // add, update or delete.
            this.TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_PMSchedule);
            try
            {
                // On success the form stays frozen through the add itself and is unfrozen only in
                // the finally block of OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                ((API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // SetBubbleEvent(false) cancels the add, so the freeze is lifted here rather than
                // left to the After handler.
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// ActionSuccess is passed on, so AfterAdd runs whether or not the add succeeded. The
        /// material list and the four working tables are cleared after it.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even when AfterAdd throws, so the freeze taken in OnFormDataAddBefore is
                // always lifted and the stored form reference is released.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same sequence as the add path, but the UDO prepares the form through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Reports the update result, reloads the form from the UDO, and sets the user data source
        /// "Load" to "12".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // UserDataSources.Item throws when no source named "Load" exists, so the catch
                    // block creates it instead.
                    try
                    {
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        // Creates the source as dt_SHORT_NUMBER with length 5 and then sets the
                        // same value as the existing-source branch.
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "12";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Released in the reverse order of acquisition, after the inner releases of
                    // the single data source.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Asks the UDO whether the schedule may be deleted. Unlike add and update, LoadFromForm is
        /// called here without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;

            this.TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_PMSchedule);
            try
            {
                TemporaryForm.Freeze(true);
                ((API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // When CanDelete is false, the delete is cancelled with the UDO's own error text.
                // The form is unfrozen here because a cancelled delete may not reach the After handler.
                if (!((API.Core.IUDOBean)TemporaryUdo).CanDelete())
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, ((API.Core.IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Only notifies the UDO of the delete result; no working tables are cleared on this path.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and UDO instead of TemporaryForm and TemporaryUdo, so a load does not
        /// overwrite the state of a pending Before/After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var schUDO = (ISchedule)UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_T_PMSchedule);
            try
            {
                form.Freeze(true);
                (schUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (schUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // The checklist is reset before material templates are loaded and the working
                // tables are cleared.
                this.ResetChecklist(form);
                ScheduleEventHandler.LoadMaterialTemplates(form, schUDO);
                ScheduleEventHandler.ClearMaterialListData(form);
                ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                // View mode is kept as it is. Any other mode is set to OK mode, so the reload and
                // table clearing do not leave the form marked as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                // Access to controls is set last, after the mode is final and the UDO holds the
                // loaded data.
                API.Documents.PlantMaintenance.Common.PMScheduleTools.SetControlsAccess(form, schUDO);
                API.Documents.PlantMaintenance.Common.PMScheduleTools.SetAccessToCelservicedMiMatrix(form, schUDO, 0);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on FormTypeEx. Events from any other form type are not
        /// handled here.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
        }

        /// <summary>
        /// Empties the "Checklist" data table and refreshes the "CheckMtx" matrix, so the matrix
        /// shows no rows.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            Items items = form.Items;
            Item Item = items.Item("CheckMtx");
            Matrix checkMtx = Item.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("Checklist");
            DataRows dataRows = dataTable.Rows;
            try
            {
                // The rows must be cleared before LoadFromDataSourceEx, because the matrix reloads
                // whatever the table holds at that moment.
                dataRows.Clear();
                checkMtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Every COM object taken from the form is released in the reverse order it was
                // obtained.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkMtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
