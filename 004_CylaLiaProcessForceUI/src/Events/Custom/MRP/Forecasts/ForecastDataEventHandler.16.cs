/*
 * Checks and saves Forecast documents in response to SAP Business One form data events for the
 * "DORBEFEN_Forecast" form type. Each Before handler (add, update, delete) reads the form into a
 * newly created forecast object held in the shared TemporaryForm and TemporaryUdo members. It then
 * checks that object and cancels the event through SetBubbleEvent when a check fails. The matching
 * After handler reuses those same members to finish the action and then releases the form, so a
 * Before call must come before its After call for the same event. OnFormDataLoadAfter uses locals
 * instead and reloads the form's row data through ForecastDataManager.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Tools.MRP.Forecast;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Runs before a new forecast is added. It fills TemporaryUdo from the form and checks
        /// header fields in a fixed order, so only the first failure is reported.
        /// ForecastDataManager then checks the rows and saves them into the object before the
        /// object is written back to the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stored in members so that OnFormDataAddAfter can reach the same form and object once
            // the add completes.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oForecast);
            // Becomes true only when every check passes and the object has been written back; the
            // finally block then leaves the form unreleased for OnFormDataAddAfter.
            bool passedToAdd = false;

            try
            {
                // On success the form stays frozen across the add, and OnFormDataAddAfter
                // unfreezes it; each failure path unfreezes it before cancelling.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                // Header checks run in this order: code, name, start date, end date, date order,
                // owner. A date equal to DateTime.MinValue or DateTime.MaxValue, or whose Date
                // part equals the fixed 1899 value tested here, counts as not set. The order check
                // compares full values, so a start one day after the end is refused even though
                // both dates are set.
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                }
                else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                }
                else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                }
                else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                }
                else
                {
                    // LoadData reads the rows from the form only after Initialize and
                    // UpdateRangeAndView have set the manager up from the header. This way the
                    // range and view match the dates just validated.
                    ForecastDataManager _dataManager = new ForecastDataManager("");
                    _dataManager.Initialize(TemporaryUdo);
                    _dataManager.UpdateRangeAndView(TemporaryUdo);
                    _dataManager.LoadData(TemporaryForm, true, true);
                    // CheckRevisions and CheckWarehouses return -1 when every row passes. Any
                    // other value is inserted into the message, so a return of 3 appears in the
                    // revision or warehouse message. The early return still runs the finally
                    // block, which releases the form because passedToAdd is still false.
                    int result = _dataManager.CheckRevisions();
                    if (result != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", result));
                        return;
                    }
                    result = _dataManager.CheckWarehouses();
                    if (result != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", result));
                        return;
                    }

                    // SaveData copies the checked rows into TemporaryUdo before
                    // LoadToFormBeforeAdd writes the object back, so the data the form adds
                    // includes them.
                    _dataManager.SaveData(TemporaryUdo);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                    passedToAdd = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown during loading, checking or saving cancels the add with the
                // exception's message instead of propagating.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                if (!passedToAdd)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Runs after the add attempt, and AfterAdd receives whether the add succeeded. The form is
        /// unfrozen and released here in every case, pairing with the freeze and the skipped
        /// release in OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the same checks and save sequence as OnFormDataAddBefore, ending with
        /// LoadToFormBeforeUpdate. There is no flag here, so whether the form is released depends
        /// on the bubble state when the method ends.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oForecast);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                }
                else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                }
                else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                }
                else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                }
                else
                {                    
                    ForecastDataManager _dataManager = new ForecastDataManager("");
                    _dataManager.Initialize(TemporaryUdo);
                    _dataManager.UpdateRangeAndView(TemporaryUdo);
                    _dataManager.LoadData(TemporaryForm, true, true);
                    int result = _dataManager.CheckRevisions();
                    if (result != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", result));
                        return;
                    }
                    result = _dataManager.CheckWarehouses();
                    if (result != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", result));
                        return;
                    }

                    _dataManager.SaveData(TemporaryUdo);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // A cancelled update releases the form here. When the update goes ahead,
                // OnFormDataUpdateAfter unfreezes and releases it instead.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After an update, the object is written back to the form and its rows are reloaded by
        /// code. The user data source Percentage is set to 0 and Load is set to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                // Code is read before LoadToForm so that the row reload below uses the identifier
                // of the object just updated.
                string udoId = TemporaryUdo.Code;

                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var ds = TemporaryForm.DataSources;
                var dsUser = ds.UserDataSources;
                // A missing Percentage data source is ignored: Item throws and the empty catch
                // swallows the exception.
                try
                {
                    UserDataSource Percentage = dsUser.Item("Percentage");
                    try { Percentage.ValueEx = "0"; }
                    finally { Memory.ReleaseComObject(Percentage); }
                }
                catch { }


                try
                {
                    // Load is set to 1. If Item throws because the source is absent, the source is
                    // added as a short number of size 5 and then set. The outer finally releases
                    // both data source collections either way.
                    try
                    {
                        UserDataSource Load = dsUser.Item("Load");
                        try { Load.ValueEx = "1"; }
                        finally { Memory.ReleaseComObject(Load); }
                    }
                    catch
                    {
                        UserDataSource Load = dsUser.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try { Load.ValueEx = "1"; }
                        finally { Memory.ReleaseComObject(Load); }
                    }
                }
                finally { Memory.ReleaseComObject(dsUser); Memory.ReleaseComObject(ds); }
                
                
                // Unlike in the Before handlers, the manager is initialised from the code rather
                // than the object, and LoadData receives false as its first argument.
                ForecastDataManager _dataManager = new ForecastDataManager("");
                _dataManager.Initialize(udoId);
                _dataManager.LoadData(TemporaryForm, false, true);
            }
            catch (Exception ex)
            { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Before a delete, loads the form into TemporaryUdo (here without the second argument to
        /// LoadFromForm) and refuses the delete when CanDelete returns false. On the allowed path
        /// it resets Percentage to 0, and any failure in doing so is ignored.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oForecast);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        var ds = TemporaryForm.DataSources;
                        var dsUser = ds.UserDataSources;
                        UserDataSource Percentage = dsUser.Item("Percentage");
                        try
                        {
                            Percentage.ValueEx = "0";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(Percentage);
                            Memory.ReleaseComObject(dsUser);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is unfrozen in all cases but is released here only for a refused
                // delete; otherwise OnFormDataDeleteAfter releases it.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete outcome to TemporaryUdo, then unfreezes and releases the form kept by
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

            }
            catch (Exception ex)
            { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs when a record is loaded into the form. It uses local variables rather than the
        /// shared members, so it leaves TemporaryForm and TemporaryUdo untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IForecast udo = (IForecast)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oForecast);

            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Code is captured before LoadToFormAfterLoad and then used to reload the rows
                // with LoadData(form, false, true), after which
                // ForecastDataManager.ResetPercentage is applied.
                string udoId = udo.Code;
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                ForecastDataManager _dataManager = new ForecastDataManager("");
                _dataManager.Initialize(udoId);
                _dataManager.LoadData(form, false, true);
                ForecastDataManager.ResetPercentage(form);

                // After the reload, any mode other than view mode is switched to OK mode; view
                // mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx is exactly "DORBEFEN_Forecast" are handled, using C# string
        /// equality, which is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }
}
