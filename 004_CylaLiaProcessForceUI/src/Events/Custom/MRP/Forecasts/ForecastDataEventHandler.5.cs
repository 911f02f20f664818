/*
 * Runs the add, update, delete and load data events of the forecast form. The add and update
 * Before handlers read the form into a new forecast UDO and check its header fields in a fixed
 * order. They then build a ForecastDataManager from the form, check each row's revision and
 * warehouse, and save the rows into the UDO before writing it back to the form. The Before
 * handlers store the form and the UDO in TemporaryForm and TemporaryUdo, and the matching After
 * handler reads both, so each After call relies on the Before call that came just before it. On
 * success the form stays frozen and unreleased until the After handler unfreezes and releases it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    internal class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Any failed check cancels the add through SetBubbleEvent(false, message) and returns, so
        /// only the first failure is reported. The checks run in this order: code, name, start
        /// date, end date, date order, owner. If every check passes, the bubble flag is left as it
        /// was and the form stays frozen for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new UDO is created on each call and replaces the one kept from any earlier event,
            // so the After handler always sees the UDO from the latest Before call.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TForecast_HEAD);
            try
            {
                // Each failing branch unfreezes the form itself, because the finally block below
                // releases the form but does not unfreeze it.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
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
                // A date counts as unset when it is DateTime.MinValue, DateTime.MaxValue, or its
                // date part is 30 December 1899, whatever the current culture.
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                // End date uses the same three unset values as the start date.
                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                // Only a start strictly later than the end fails; equal start and end dates pass.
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
                
                // Calls run as Initialize from the UDO, then UpdateRangeAndView, then LoadData
                // from the form, the same order the update path uses, so the row checks below run
                // on grid rows read from this form.
                var x = new ForecastDataManager("");
                x.Initialize(TemporaryUdo);
                x.UpdateRangeAndView(TemporaryUdo);
                x.LoadData(TemporaryForm, true, true);
                // A result of -1 means every row passed; any other value is passed to the message
                // as its format argument. For example, y = 3 yields the revision message built
                // with 3.
                int y = x.CheckRevisions();
                if (y != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", y));
                    return;
                }
                y = x.CheckWarehouses();
                if (y != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", y));
                    return;
                }
                // Rows reach the UDO only after both row checks pass, and LoadToFormBeforeAdd then
                // writes the UDO back onto the form.
                x.SaveData(TemporaryUdo);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception Ex)
            {
                // An exception also cancels the add, and the user sees the exception text as the
                // message.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                // The form is released here only when the add was cancelled; on success
                // OnFormDataAddAfter releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the UDO kept by OnFormDataAddBefore, then always unfreezes and
        /// releases the shared form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception Ex)
            {
                // Errors here are logged and shown instead of being returned through the bubble
                // flag.
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {                    
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same validation and row handling as OnFormDataAddBefore; the one difference is
        /// LoadToFormBeforeUpdate. A change to the checks must be made in both methods.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TForecast_HEAD);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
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

                var x = new ForecastDataManager("");
                x.Initialize(TemporaryUdo);
                x.UpdateRangeAndView(TemporaryUdo);
                x.LoadData(TemporaryForm, true, true);
                int y = x.CheckRevisions();
                if (y != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", y));
                    return;
                }
                y = x.CheckWarehouses();
                if (y != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", y));
                    return;
                }
                x.SaveData(TemporaryUdo);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception Ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After AfterUpdate, reloads the UDO onto the form, sets the Percentage user data source
        /// to 0 and Load to 1, then rebuilds the grid from the stored code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is read before LoadToForm, and the grid is later rebuilt from it.
                var code = TemporaryUdo.Code;
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // If Percentage is missing or setting it fails, the outer empty catch skips it
                    // without stopping the update.
                    var Percentage = userDataSources.Item("Percentage");
                    try
                    {
                        Percentage.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Percentage);
                    }
                }
                catch { }
                // When Item("Load") throws because the source is absent, the catch adds Load as a
                // short number of size 5 and sets it to 1, so Load ends up 1 either way.
                try
                {
                    try
                    {
                        var Load = userDataSources.Item("Load");
                        try
                        {
                            Load.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load);
                        }
                    }
                    catch
                    {
                        var Load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            Load.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load);
                        }
                    }
                }
                finally
                {
                    // Both data source wrappers are released even when Add throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }

                // This passes false as LoadData's first flag, unlike the Before handlers, which
                // pass true. OnFormDataLoadAfter makes the same call.
                var udoDataSource = new ForecastDataManager("");
                udoDataSource.Initialize(code);
                udoDataSource.LoadData(TemporaryForm, false, true);

            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reads the form with the one-argument LoadFromForm and cancels when CanDelete is false.
        /// Unlike the add and update Before handlers, the finally block always unfreezes, and it
        /// releases the form only on cancel.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TForecast_HEAD);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // No unfreeze is needed in this branch, because the finally block always
                // unfreezes.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    return;
                }
                else
                {
                    try
                    {
                        // Resets Percentage to 0 before the delete, and the empty catch keeps any
                        // failure here from cancelling it.
                        var dataSources = TemporaryForm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        SAPbouiCOM.UserDataSource Percentage = null;
                        try
                        {
                            Percentage = userDataSources.Item("Percentage");
                            Percentage.ValueEx = "0";
                        }
                        finally
                        {
                            // Percentage stays null when Item throws, so it is released only when
                            // it was obtained.
                            if (Percentage != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Percentage);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch { }                    
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the UDO kept by OnFormDataDeleteBefore, then unfreezes and
        /// releases the shared form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);

            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and UDO instead of TemporaryForm and TemporaryUdo, so loading a record
        /// does not disturb state kept between a Before and After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            SAPbouiCOM.Form pBusinessForm = businessObjectInfo.CurrentForm;

            IForecast tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TForecast_HEAD);
            
            try
            {
                pBusinessForm.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(pBusinessForm);
                // Code is read from the UDO loaded from the form, and the grid is rebuilt from it
                // below.
                string docEntry = tempUdo.Code;

                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(pBusinessForm);

                var x = new ForecastDataManager("");
                x.Initialize(docEntry);
                x.LoadData(pBusinessForm, false, true);

                // After the grid is loaded, the mode becomes OK unless the form is in view mode,
                // which is left unchanged.
                ForecastDataManager.ResetPercentage(pBusinessForm);
                if (pBusinessForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) pBusinessForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are logged and shown, and the finally block still unfreezes and
                // releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                pBusinessForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pBusinessForm);
            }
        }

        /// <summary>
        /// Events are handled only for the DORBEFEN_Forecast form type, the same value given to
        /// EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison against FormTypeEx; any other form type returns
            // false.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
            return result;
        }
    }
}
