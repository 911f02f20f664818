/*
 * Handles SAP Business One form data events (add, update, delete and load) for one schedule form
 * type by driving a schedule document created through UdoFactoryClass. Each Before handler stores
 * the current form and a new document in TemporaryForm and TemporaryUdo, freezes the form and
 * loads the document from it. The matching After handler reuses those same members, finishes the
 * document, then unfreezes and releases the form, so every Before call must come before its After
 * call on the same instance. A failure inside a Before step cancels the event through
 * SetBubbleEvent, while After failures are only reported through ExceptionHandler.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// The form type here must match the string tested in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler()
        {
        }

        /// <summary>
        /// The freeze set here stays on when the step succeeds and is lifted only in
        /// OnFormDataAddAfter, so the form stays frozen across the whole add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfmtScheduleHead);

                try
                {
                    TemporaryForm.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // Unfreezing here is needed because no After event will lift the freeze once
                    // the add is cancelled.
                    TemporaryForm.Freeze(false);
                    // Passing false cancels the add and shows the exception message to the user.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                // Errors raised before the inner try, such as from CurrentForm or CreateDocument,
                // are not turned into a cancelled event and go straight to the caller.
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess on to the document so it can act on a failed add as well as a
        /// successful one, then empties the form's helper tables.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);

                    ScheduleEventHandler.ClearMaterialListData(TemporaryForm);

                    // Each call empties the named data table on the form, so the names must match
                    // data tables defined on it.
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
                    TemporaryForm.Freeze(false);
                    // After this release TemporaryForm must not be used again until the next
                    // Before handler assigns it.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, except that the document prepares the form through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfmtScheduleHead);

                try
                {
                    TemporaryForm.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reloads the form from the document after the update, then writes to the "Load" user data
        /// source, creating that source first if needed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);

                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);

                    var dataSources = TemporaryForm.DataSources;

                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        // Item throws when "Load" does not exist yet; the catch below handles that
                        // by adding it.
                        var load = userDataSources.Item("Load");
                        try
                        {
                            load.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        // Any exception from the lookup leads here, not only a missing source, and
                        // the new source is a short number of length 5.
                        var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "12";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    finally
                    {
                        // Both collections are released on every path, whether the source was
                        // found or created.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses LoadFromForm without the extra true argument, unlike the add and update handlers,
        /// then asks the document whether deletion is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfmtScheduleHead);

                try
                {
                    TemporaryForm.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                    // When CanDelete returns false the delete is cancelled with the document's
                    // ErrorDescription; otherwise the form stays frozen until
                    // OnFormDataDeleteAfter.
                    if (!((CylaLia.ProcessForce.API.Core.IUDOBean)TemporaryUdo).CanDelete())
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, ((CylaLia.ProcessForce.API.Core.IUDOBean)TemporaryUdo).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Ends the delete that OnFormDataDeleteBefore started, using the stored TemporaryUdo and
        /// TemporaryForm.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the other handlers it uses only local variables, so it does not depend on any
        /// earlier Before call.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                ISchedule temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.pfmtScheduleHead);

                try
                {
                    form.Freeze(true);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).LoadFromForm(form);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).LoadToFormAfterLoad(form);
                    // Empties the checklist before the material templates are loaded and the other
                    // helper tables are cleared.
                    ResetChecklist(form);
                    ScheduleEventHandler.LoadMaterialTemplates(form, temporaryUdo);

                    ScheduleEventHandler.ClearMaterialListData(form);

                    ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                    ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                    ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                    ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");
                    // View mode is kept; any other mode becomes OK mode, so the freshly loaded
                    // record shows as unmodified.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    // Control access is applied last, after the mode is final and every table has
                    // been reset.
                    PMScheduleTools.SetControlsAccess(form, temporaryUdo);
                    PMScheduleTools.SetAccessToCelservicedMiMatrix(form, temporaryUdo, 0);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An exact, case-sensitive match on FormTypeEx decides whether this handler
                // processes the event at all.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes every row from the "Checklist" data table and reloads the "CheckMtx" matrix from
        /// it, so the matrix shows no rows afterwards.
        /// </summary>
        private void ResetChecklist(Form form)
        {
            var items = form.Items;
            var checkMtx = items.Item("CheckMtx");
            var mtx = checkMtx.Specific as Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Checklist");
            var dataRows = dataTable.Rows;
            try
            {
                // Rows are cleared before the matrix reloads, because the matrix only shows what
                // the data table holds.
                dataRows.Clear();
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                // The COM objects are released in the reverse order of the calls that produced
                // them.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(checkMtx);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
