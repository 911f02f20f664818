/*
 * Validates and saves forecast documents entered on the DORBEFEN_Forecast form, and refills the
 * form after load, add, update and delete data events. Each Before handler builds a fresh document
 * object from the form into TemporaryUdo, keeps the form in TemporaryForm and freezes it. For add
 * and update it then checks the header fields and the rows through a ForecastDataManager before
 * saving. The matching After handler reuses those two members, passes ActionSuccess to the
 * document, then unfreezes and releases the form, so each After depends on its Before having run
 * first. Validation failures and exceptions in Before handlers cancel the action through
 * SetBubbleEvent, while errors in After handlers are registered and displayed instead.
 */
using System;

using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.ProcessForce.API.Grids;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Callbacks;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent accepts, so keep the two
    /// strings equal when renaming the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler()
            : base()
        {

        }

        /// <summary>
        /// Runs before a new forecast is added. The order of checks decides which message the user
        /// sees first: code, name, start date, end date, start not after end, owner code, then row
        /// revisions and warehouses. Only when all of them pass are the rows saved into
        /// TemporaryUdo and copied back to the form, and passed set, which leaves the form frozen
        /// for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document object is created on every Before call and overwrites the one from
            // the previous event; the After handlers read this instance.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ForecastType);
            bool passed = false;
            try
            {
                // The form stays frozen when this handler succeeds. OnFormDataAddAfter is what
                // unfreezes it and releases the COM object. Every early return below therefore
                // unfreezes the form itself; the finally only releases the form when the add is cancelled.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                #region Validation

                if (String.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                if (String.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                // A date counts as unset when it is DateTime.MinValue or MaxValue, or when it
                // falls on 1899-12-30.
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue
                    || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue
                    || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                // The test is strictly greater, so equal start and end dates pass, while a start
                // one day after the end is rejected.
                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                if (String.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                // The manager is initialised from the document, then its range and view are
                // updated and the form data loaded, in this order, before the row checks run.
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);
                // Only -1 lets the add go on; any other value stops it and is passed as the
                // argument of the translated message.
                int result = manager.CheckRevisions();
                if (result != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", result));
                    return;
                }
                result = manager.CheckWarehouses();
                if (result != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", result));
                    return;
                }

                #endregion

                // Saving happens only after both row checks pass; LoadToFormBeforeAdd then copies
                // the document back onto the form before the add proceeds.
                manager.SaveData(TemporaryUdo);

                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                passed = true;
            }
            catch (Exception ex)
            {
                // An exception anywhere in the try, including inside the manager, cancels the add
                // with the exception text. The finally still releases the form because passed is
                // false.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                if (!passed)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryUdo and TemporaryForm were set by OnFormDataAddBefore. ActionSuccess is
            // passed on as it is, so AfterAdd also runs when the add failed.
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezes and releases the form held since the Before handler, even when
                // AfterAdd throws.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Applies the same checks in the same order as the add path, but ends with
        /// LoadToFormBeforeUpdate. The form stays frozen for OnFormDataUpdateAfter only when passed
        /// is set.
        /// </summary>
        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ForecastType);
            bool passed = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);

                #region Validation

                if (String.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                if (String.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue
                    || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue
                    || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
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
                if (String.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);
                int result = manager.CheckRevisions();
                if (result != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", result));
                    return;
                }
                result = manager.CheckWarehouses();
                if (result != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", result));
                    return;
                }

                #endregion

                manager.SaveData(TemporaryUdo);

                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);                
                passed = true;
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                if (!passed)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is taken from the document before LoadToForm and is used below to
                // initialise a fresh manager for the grid reload.
                string code = TemporaryUdo.Code;
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                
                #region Setting percentage to 0
                // dt and uDT stay open across both blocks and are released only in the finally of
                // the Load block, so that block has to remain the last user of them.
                DataSource dt = TemporaryForm.DataSources;
                UserDataSources uDT = dt.UserDataSources;
                // The empty catch means a form without a Percentage data source is skipped
                // silently.
                try
                {
                    UserDataSource pDT = uDT.Item("Percentage");
                    try
                    {
                        pDT.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(pDT);
                    }
                }
                catch { }

                #endregion

                #region Validation
                // Load ends as 1 whether or not the data source exists: when Item throws, Load is
                // added as a short number of length 5 and then set.
                try
                {
                    UserDataSource lDT = uDT.Item("Load");
                    try
                    {
                        lDT.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(lDT);
                    }
                }
                catch
                {
                    UserDataSource lDT = uDT.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        lDT.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(lDT);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(uDT);
                    Memory.ReleaseComObject(dt);
                }

                // A new manager loads the data for the saved code with false as the first flag,
                // unlike the true used in the Before handlers.
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(code);
                manager.LoadData(TemporaryForm, false, true);
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form in all
                // cases.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs before a forecast is deleted. Only CanDelete decides whether the delete may go on.
        /// When it may, Percentage is reset to 0 if present and passed is set, so the form object
        /// is kept for OnFormDataDeleteAfter.
        /// </summary>
        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ForecastType);
            bool passed = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);

                #region Validation
                // A refusal leaves passed false, so the finally releases the form right away.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        DataSource dt = TemporaryForm.DataSources;
                        UserDataSources uDT = dt.UserDataSources;
                        // pDT starts as null, so the finally releases it only when Item succeeded;
                        // uDT and dt are released either way.
                        UserDataSource pDT = null;
                        try
                        {
                            pDT = uDT.Item("Percentage");
                            pDT.ValueEx = "0";
                        }
                        finally
                        {
                            if (pDT != null)
                                Memory.ReleaseComObject(pDT);
                            Memory.ReleaseComObject(uDT);
                            Memory.ReleaseComObject(dt);
                        }
                    }
                    catch { }
                    // Errors in the Percentage reset are swallowed by the empty catch above, so
                    // they never block the delete.
                    passed = true;
                }
                #endregion
            }
            catch (Exception ex)
            {                
                // An exception cancels the delete. Because passed stays false, the form is
                // released in the finally.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes the form here in all cases. The form
                // object itself is released here when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (!passed)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete receives the ActionSuccess flag. The unfreeze in the finally repeats the
            // one already done in OnFormDataDeleteBefore.
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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
        /// Runs after a forecast is loaded into the form. It works on local form and document
        /// objects rather than TemporaryForm and TemporaryUdo, so it leaves alone the state held
        /// between a Before and After pair.
        /// </summary>
        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ForecastType);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)forecast).LoadFromForm(form);
                // The code is read before LoadToFormAfterLoad and then drives the manager that
                // refills the grid.
                string code = forecast.Code;
                ((UIUDOBean)forecast).LoadToFormAfterLoad(form);

                // The grid is refilled for the loaded code, and then ResetPercentage is called on
                // the same form.
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(code);
                manager.LoadData(form, false, true);
                ForecastDataManager.ResetPercentage(form);

                // View mode is left as it is; every other mode is set to OK mode after the refill.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form taken from businessObjectInfo is released here in all cases, because
                // this handler is its only user.
                Memory.ReleaseComObject(form);
            }
        }

        [Log(Level = LogLevel.Debug, TraceCallers = true)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Forecast are handled. Every other form's data events pass
            // through this handler untouched.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }
}
