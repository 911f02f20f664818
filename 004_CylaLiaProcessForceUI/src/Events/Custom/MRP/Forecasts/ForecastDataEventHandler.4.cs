/*
 * Guards and completes the adding, updating and deleting of forecast records on the form type
 * matched in HandleEvent. Each "before" handler stores the current form and a new forecast object
 * in the shared TemporaryForm and TemporaryUdo members. It then freezes the form, copies the form
 * values into the object, and vetoes the action through SetBubbleEvent with a translated message
 * when a check fails. When the action is let through, the form stays unreleased, and the matching
 * "after" handler reports the outcome to that same object, unfreezes the form and releases it, so
 * a before handler must run ahead of its after handler. The load handler works only on local
 * objects and refreshes the forecast rows through ForecastDataManager.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Mapping;
using CylaLia.ProcessForce.API.Documents.MRP;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// The same form type string is tested again in HandleEvent, so both need to change together.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ForecastDataEventHandler() : base()
        {
        }


        /// <summary>
        /// Validates a new forecast before it is added and, when every check passes, saves the row
        /// data through ForecastDataManager and writes the object back to the form. Checks run in
        /// order: code, name, start date, end date, start not after end, owner, then per-row
        /// revision and warehouse. The first failure stops the method, and only its message is
        /// shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in the shared member so that OnFormDataAddAfter can unfreeze and release the
            // same form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", ObjectTypes.UdoForecast);         
            try
            {
                // On success the form stays frozen until the after handler runs, so each early
                // return below unfreezes it before vetoing.
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);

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
                // A start date equal to the minimum or maximum DateTime, or one falling on
                // 1899-12-30, counts as not entered.
                if (TemporaryUdo.U_StartDate == DateTime.MinValue
                    || TemporaryUdo.U_StartDate == DateTime.MaxValue 
                    || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue 
                    || TemporaryUdo.U_EndDate == DateTime.MaxValue
                    || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30) )
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                // Equal dates pass; only a start strictly later than the end is rejected, e.g.
                // start 10 March with end 9 March fails.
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
                // The manager is initialized from the object, its range and view are set from the
                // object, and the rows are loaded from the form before any row check runs.
                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(TemporaryUdo);              
                forecastDataManager.UpdateRangeAndView(TemporaryUdo);
                forecastDataManager.LoadData(TemporaryForm, true, true);
                // A value of -1 means every row passed; any other value becomes the argument of
                // the translated message.
                int revision = forecastDataManager.CheckRevisions();
                if (revision != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", revision));
                    return;
                }
                // Runs only after the revision check passed, and uses the same -1 convention.
                int warehouse = forecastDataManager.CheckWarehouses();
                if (warehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", warehouse));
                    return;
                }
                // Row data is saved first, and the header values are written back to the form only
                // after all checks passed.
                forecastDataManager.SaveData(TemporaryUdo);
                ((TemporaryUdo as UIUDOBean)).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the data manager, becomes a veto that carries
                // the exception's text.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is released here only when the action was vetoed; otherwise
                // OnFormDataAddAfter still needs it and releases it itself.
                if (!GetBubbleEvent())
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports whether the add succeeded to the object prepared in OnFormDataAddBefore; errors
        /// are logged and displayed instead of vetoing.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (((TemporaryUdo as UIUDOBean))).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataAddBefore, and runs even when AfterAdd
                // throws.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs the same checks and save as the add path but writes back through
        /// LoadToFormBeforeUpdate, handing TemporaryForm and TemporaryUdo on to
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", ObjectTypes.UdoForecast);
            try
            {
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm, true);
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
                // Uses the same placeholder-date rule as the add path.
                if (TemporaryUdo.U_StartDate == DateTime.MinValue
                    || TemporaryUdo.U_StartDate == DateTime.MaxValue
                    || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue
                    || TemporaryUdo.U_EndDate == DateTime.MaxValue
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
                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }
                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(TemporaryUdo);           
                forecastDataManager.UpdateRangeAndView(TemporaryUdo);
                forecastDataManager.LoadData(TemporaryForm, true, true);
                // A value of -1 means every row passed; any other value is shown in the message.
                int revision = forecastDataManager.CheckRevisions();
                if (revision != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", revision));
                    return;
                }
                int warehouse = forecastDataManager.CheckWarehouses();
                if (warehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", warehouse));
                    return;
                }
                forecastDataManager.SaveData(TemporaryUdo);
                ((TemporaryUdo as UIUDOBean)).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is kept for OnFormDataUpdateAfter unless the update was vetoed.
                if (!GetBubbleEvent())
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After an update, reports the outcome, writes the object back to the form, resets two
        /// user data sources and reloads the rows by forecast code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (((TemporaryUdo as UIUDOBean))).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is captured here for the row reload at the end of the method.
                string code = TemporaryUdo.Code;
                (((TemporaryUdo as UIUDOBean))).LoadToForm(TemporaryForm);

                //reset percentage on form
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // If the form has no Percentage data source, Item throws, and the empty
                        // catch skips the reset.
                        var userDataSource = userDataSources.Item("Percentage");
                        try
                        {
                            userDataSource.ValueEx = "0";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Unlike Percentage, a missing Load data source is created in the catch
                        // below as a short number of length 5 and then set to 1.
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        var userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // Both collections are released after the two data sources are handled, even
                    // if adding Load throws.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }


                // Reloads the rows by code with false as the first flag, while the before handlers
                // pass true.
                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(code);
                forecastDataManager.LoadData(TemporaryForm, false, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore, whether or not the reload
                // succeeded.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Vetoes deletion when CanDelete on the loaded object returns false; otherwise clears
        /// Percentage and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", ObjectTypes.UdoForecast);
            
            try
            {
                // Unlike add and update, the finally below always unfreezes, so the form is not
                // left frozen while waiting for OnFormDataDeleteAfter.
                TemporaryForm.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(TemporaryForm);
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        var dataSources = TemporaryForm.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        // A missing Percentage source makes Item throw, and the empty catch
                        // ignores that so the delete is not blocked.
                        var userDataSource = userDataSources.Item("Percentage");
                        try
                        {
                            userDataSource.ValueEx = "0";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                            Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // When the delete goes ahead, the form is kept for OnFormDataDeleteAfter, which
                // releases it.
                if (!GetBubbleEvent())
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports whether the delete succeeded to the object prepared in OnFormDataDeleteBefore,
        /// then unfreezes and releases the shared form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (((TemporaryUdo as UIUDOBean))).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Refreshes the forecast rows after a record is loaded into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // This local variable shadows the shared TemporaryUdo, so loading a record leaves the
            // object prepared by a pending before handler untouched.
            IForecast TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", ObjectTypes.UdoForecast);
            try
            {
                form.Freeze(true);
                ((TemporaryUdo as UIUDOBean)).LoadFromForm(form);
                var code = TemporaryUdo.Code;
                (((TemporaryUdo as UIUDOBean))).LoadToFormAfterLoad(form);
                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(code);
                forecastDataManager.LoadData(form, false, true);
                // Percentage is reset through the static helper only after the rows are loaded.
                ForecastDataManager.ResetPercentage(form);
                // A form in add, update or OK mode ends up in OK mode after the reload, while view
                // mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form comes from this call alone and is not shared with another handler, so
                // it is released here.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String equality is exact and case-sensitive, so events from any other form type are
            // not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }
}
