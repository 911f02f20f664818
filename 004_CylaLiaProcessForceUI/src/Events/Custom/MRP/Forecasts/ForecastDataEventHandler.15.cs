/*
 * Validates, saves and reloads forecast documents when their form is added, updated, deleted or
 * loaded. Each Before handler stores the current form and a new forecast object in the shared
 * TemporaryForm and TemporaryUdo fields. It freezes the form, reads the header from it and either
 * cancels through SetBubbleEvent(false, message) or lets the action proceed. The matching After
 * handler reuses those two fields, so it relies on its Before handler having run first for the
 * same form. When a Before handler allows the action, the form stays frozen and referenced; the
 * After handler then unfreezes and releases it.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.UI.Events;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler()
        {
        }

#region OnFormDataAdd
        /// <summary>
        /// Runs before a forecast is added. The header fields are checked one at a time and the
        /// first failure cancels the add with its own translated message. The rows are then loaded
        /// through ForecastDataManager, their revisions and warehouses are checked, and the data is
        /// saved. Finally the object is written back to the form for the add to proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A fresh forecast object is created on every event, so no values carry over from an
            // earlier add on the same handler.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forecast);
            try
            {
                // On success the form is not unfrozen here; OnFormDataAddAfter unfreezes it. Every
                // cancelling branch below unfreezes it before returning.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                // U_StartDate counts as unset when it is DateTime.MinValue, DateTime.MaxValue, or
                // falls on 1899-12-30, whatever the current culture's date format.
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                // The manager must be initialized from the object, then given its range and view,
                // then loaded from the form, before the checks below can inspect the rows.
                var manager = new ForecastDataManager();
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);

                // -1 means every row passed; any other value is passed to the message as its
                // argument, so a result of 3 puts 3 into the translated text.
                var resultRevision = manager.CheckRevisions();
                if (resultRevision != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", resultRevision));
                    return;
                }

                var resultWarehouse = manager.CheckWarehouses();
                if (resultWarehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", resultWarehouse));
                    return;
                }

                // Saving happens only after both row checks pass, so a cancelled add never reaches
                // SaveData.
                manager.SaveData(TemporaryUdo);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // A cancelled add releases the form here. Otherwise the reference is kept for
                // OnFormDataAddAfter.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the outcome of the add to the object created in OnFormDataAddBefore. Any
        /// exception is shown to the user rather than rethrown. The finally always unfreezes and
        /// releases the form held since the Before handler.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // The add has already been attempted at this point, so errors are only registered
                // and displayed and cannot cancel anything.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
#endregion

#region OnFormDataUpdate
        /// <summary>
        /// Runs before a forecast is updated, with the same header checks, row checks and save
        /// steps as OnFormDataAddBefore. It differs only in writing the object back with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forecast);
            try
            {
                // On success the form stays frozen until OnFormDataUpdateAfter unfreezes it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                var manager = new ForecastDataManager();
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);

                // -1 means no row failed; any other value is placed in the message.
                var resultRevision = manager.CheckRevisions();
                if (resultRevision != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", resultRevision));
                    return;
                }

                var resultWarehouse = manager.CheckWarehouses();
                if (resultWarehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", resultWarehouse));
                    return;
                }
                // Reached only when every header and row check has passed.
                manager.SaveData(TemporaryUdo);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is released here only when the update is cancelled; otherwise
                // OnFormDataUpdateAfter releases it.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Refreshes the form after an update has been attempted. It reports the outcome to the
        /// object, copies the object back to the form, resets the Percentage user data source and
        /// sets Load to 1. It then reloads the rows from the stored document by code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is read before LoadToForm so the reload below uses the key of the
                // object that was just updated.
                var key = TemporaryUdo.Code;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;

                // If the Percentage user data source cannot be read or set, the exception is
                // swallowed and the refresh goes on.
                try
                {
                    var percentageCounter = userDataSources.Item("Percentage");
                    try
                    {
                        percentageCounter.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(percentageCounter);
                    }
                }
                catch { };
                try
                {
                    // If getting or setting Load throws, the catch creates Load as a short number
                    // of size 5 and sets it to 1 there, so Load ends at 1 either way.
                    try
                    {
                        var loadObject = userDataSources.Item("Load");
                        try
                        {
                            loadObject.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadObject);
                        }
                    }
                    catch
                    {
                        var loadObject = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadObject.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadObject);
                        }
                    }
                }
                finally
                {
                    // Both data source references are released here, after the Percentage and Load
                    // steps have run.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
                var manager = new ForecastDataManager();
                // Initializing by code instead of by object makes the manager read the stored
                // document, with useDocumentData true and outside add mode.
                manager.Initialize(key);
                manager.LoadData(TemporaryForm, isForAddMode: false, useDocumentData: true);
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
#endregion

#region OnFormDataDelete
        /// <summary>
        /// Runs before a forecast is deleted. It asks the object read from the form whether it may
        /// be deleted. When it may, it tries to reset Percentage to 0. Unlike the add and update
        /// handlers, the form is unfrozen in the finally on every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forecast);
            try
            {
                // LoadFromForm is called here without the second argument that the add and update
                // handlers pass as true.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete is false the delete is cancelled. The form is unfrozen and
                // released by the finally.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    // Any failure while resetting Percentage is swallowed, so it never cancels an
                    // allowed delete.
                    try
                    {
                        var dataSources = TemporaryForm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var percentageCounter = userDataSources.Item("Percentage");
                        try
                        {
                            percentageCounter.ValueEx = "0";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(percentageCounter);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch { };
                }
            }
            catch (Exception ex)
            {
                // An exception from CanDelete or from reading the form cancels the delete with the
                // exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the outcome of the delete to the object created in OnFormDataDeleteBefore. Errors
        /// are registered and displayed, not rethrown.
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
                // This releases the form captured in OnFormDataDeleteBefore, which that handler
                // left unreleased for an allowed delete.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
#endregion

#region OnData Load
        /// <summary>
        /// Runs after a record is loaded into the form. It uses its own local form and object
        /// instead of the shared fields, because there is no paired Before handler. It reads the
        /// code from the form, writes the object back, reloads the rows from the stored document
        /// and resets the percentage.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IForecast udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forecast);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // The code is taken before LoadToFormAfterLoad so the manager loads rows for the
                // record that was just read from the form.
                var key = udo.Code;
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                var manager = new ForecastDataManager();
                manager.Initialize(key);
                manager.LoadData(form, isForAddMode: false, useDocumentData: true);
                ForecastDataManager.ResetPercentage(form);

                // A form in view mode keeps that mode; any other form is set to OK mode, which SAP
                // Business One uses for a record with no pending changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unlike the Before handlers, this always unfreezes and releases the form, even
                // after an error.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
#endregion

#region OnHandle event
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Forecast form type are handled; every other form is
            // passed by.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
#endregion
    }
}
