/*
 * Handles SAP Business One data events for the plant maintenance schedule form by moving form
 * contents into a schedule document object around add, update, delete and load. Each Before
 * handler stores the current form and a new schedule document in the shared TemporaryForm and
 * TemporaryUdo members, freezes the form and loads the document from it. The matching After
 * handler reads those same members, so a Before call must come first. When Before succeeds, the
 * form stays frozen until the After handler's finally block unfreezes and releases it. Load
 * handling uses only local variables.
 */
using CylaLia.Core.DI.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Recordset;
using CylaLia.Core.DI.Interfaces;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
using System;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleDataEventHandler : ApplicationDataEvent
    {
        public ScheduleDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a fresh schedule document, with true as the second argument, and
        /// then lets the document write its pre-add values back into the form. On any error the
        /// freeze is lifted and the add is refused with the exception text. On success the form
        /// stays frozen for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // If the created document is not a UIUDOBean, the `as` casts below yield null and
                // the resulting exception is handled by the inner catch, which refuses the add.
                TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PMSchedule);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    // A false bubble flag stops SAP Business One from carrying out the pending
                    // action.
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception exception)
            {
                // Errors from reading CurrentForm or creating the document reach the caller
                // unchanged; `throw;` keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Passes the add's success flag to the document stored by OnFormDataAddBefore, so AfterAdd
        /// runs whether or not the save worked.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // These clearing calls run only if AfterAdd did not throw, but the finally
                    // block below still unfreezes the form.
                    ScheduleEventHandler.ClearMaterialListData(TemporaryForm);
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteTasks", "RouteTasks");
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "RouteCheck", "RouteCheck");
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrMat", "CurrMat");
                    ScheduleEventHandler.ClearDataTable(TemporaryForm, "CurrTools", "CurrTools");
                }
                catch (Exception e)
                {

                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // After this release TemporaryForm must not be used until the next Before
                    // handler assigns it again.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore but calls LoadToFormBeforeUpdate, and leaves the form frozen
        /// for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PMSchedule);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After the document's update step, the document is written back into the form and the
        /// "Load" user data source is set to "12".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    #region Unmark Needs Update
                    // The data source objects are kept in variables so each COM reference can be
                    // released in the finally block below.
                    var dataSources = TemporaryForm.DataSources;
                    var udsCollection = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when no "Load" data source exists, and that exception
                            // sends control to the catch below.
                            var udsItem = udsCollection.Item("Load");
                            try
                            {
                                udsItem.ValueEx = "12";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(udsItem);
                            }
                        }
                        catch
                        {
                            // Any failure of the lookup is treated as a missing source, which is
                            // added as a short number with size 5 and then given the same value.
                            var udsItem = udsCollection.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                udsItem.ValueEx = "12";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(udsItem);
                            }
                        }
                    }
                    finally
                    {
                        // Runs whether the value was set through the lookup or through Add.
                        Memory.ReleaseComObject(udsCollection);
                        Memory.ReleaseComObject(dataSources);
                    }
                    #endregion
                }
                catch (Exception e)
                {

                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the form into the document without the second argument used for add and update,
        /// then asks the document whether deletion is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ISchedule)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PMSchedule);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    // When CanDelete is false the document's ErrorDescription becomes the refusal
                    // message; otherwise the form stays frozen until OnFormDataDeleteAfter.
                    if (!((API.Core.IUDOBean)TemporaryUdo).CanDelete())
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, ((API.Core.IUDOBean)TemporaryUdo).ErrorDescription);
                    }
                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete's success flag to the document prepared in OnFormDataDeleteBefore,
        /// then always unfreezes and releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses local variables instead of TemporaryForm and TemporaryUdo, so an add or update
        /// still waiting for its After event keeps its stored form and document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                ISchedule udo = (ISchedule)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PMSchedule);

                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    // The document first reads the loaded record from the form and then writes its
                    // post-load values back, so both steps see the same record.
                    udo.LoadToFormAfterLoad(form);

                    #region additional settings implemented
                    // Empties the checklist, loads material templates from the document, and
                    // clears the material list and the four route and current-item tables, so that
                    // no rows from an earlier record remain.
                    ResetChecklist(form);
                    ScheduleEventHandler.LoadMaterialTemplates(form, udo);
                    ScheduleEventHandler.ClearMaterialListData(form);
                    ScheduleEventHandler.ClearDataTable(form, "RouteTasks", "RouteTasks");
                    ScheduleEventHandler.ClearDataTable(form, "RouteCheck", "RouteCheck");
                    ScheduleEventHandler.ClearDataTable(form, "CurrMat", "CurrMat");
                    ScheduleEventHandler.ClearDataTable(form, "CurrTools", "CurrTools");

                    // View mode is left alone; any other mode, including one changed by the edits
                    // above, becomes OK mode so the loaded record counts as unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                    // Control access is applied after the mode is set.
                    PMScheduleTools.SetControlsAccess(form, udo);
                    PMScheduleTools.SetAccessToCelservicedMiMatrix(form, udo);
                    #endregion
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to data events from the DORBEFEN_PMSchedule form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive string comparison on the form type.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PMSchedule";
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the "Checklist" data table and reloads the "CheckMtx" matrix from it, so the
        /// matrix shows no rows.
        /// </summary>
        private void ResetChecklist(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var checkboxesItem = items.Item("CheckMtx");
            var checkboxesMatrix = checkboxesItem.Specific as SAPbouiCOM.Matrix;
            var ds = form.DataSources;
            var dts = ds.DataTables;
            var dt = dts.Item("Checklist");
            var rows = dt.Rows;
            try
            {
                rows.Clear();
                // The matrix is reloaded after the rows are cleared; reversing these two calls
                // would leave the old rows on screen.
                checkboxesMatrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases every COM object obtained above, innermost first, even if clearing or
                // reloading throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(checkboxesMatrix);
                Memory.ReleaseComObject(checkboxesItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
