/*
 * Validates and saves the Forecast form's header and grid data around the add, update and delete
 * events of the SAP Business One UI, and reloads the grid after a load or update. Each Before
 * handler builds a new forecast object from the form and checks its header fields. For add and
 * update, a ForecastDataManager then checks and saves the row data. The form and object are kept
 * in TemporaryForm and TemporaryUdo, and the matching After handler reuses them to run the
 * object's after-action hook and then unfreezes and releases the form, so a Before handler must
 * run before its After partner. When a Before handler vetoes the event, it releases the form
 * itself.
 */
using System;
using System.Globalization;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// Handles data events for the DORBEFEN_Forecast form, pairing each Before handler with an
    /// After handler through the inherited TemporaryForm and TemporaryUdo members.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastDataEventHandler : ApplicationDataEvent
    {
        #region test_changes

        /// <summary>
        /// Checks the header in a fixed order and stops at the first failure, vetoing the add
        /// through SetBubbleEvent(false, message). If the header passes, it checks the grid rows,
        /// saves them, and writes the object back to the form so the add can go on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These members carry the form and object over to OnFormDataAddAfter, which reads them
            // without setting them again.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Forecast);
            try
            {
                // On the success path the form stays frozen after this method returns;
                // OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    // A start date counts as undefined when it equals DateTime.MinValue or
                    // DateTime.MaxValue, or when it formats to 1899-12-30 under the invariant
                    // culture. The end date below is checked the same way.
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    // Only a start date strictly later than the end date fails here; a start equal
                    // to the end passes.
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                // The manager is set up from the object, given its range and view, and filled from
                // the form's grid before any row check runs, because the checks read the data that
                // LoadData gathers.
                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(TemporaryUdo);
                forecastDataManager.UpdateRangeAndView(TemporaryUdo);
                forecastDataManager.LoadData(TemporaryForm, true, true);

                // A result of -1 means every row has a revision; any other value is passed into
                // the message. Revisions are checked before warehouses, so when both fail only the
                // revision error is shown.
                int rowWithWrongRevison = forecastDataManager.CheckRevisions();
                if (rowWithWrongRevison != -1)
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", rowWithWrongRevison));
                    return;
                }

                int rowWithWrongWarehouse = forecastDataManager.CheckWarehouses();
                if (rowWithWrongWarehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", rowWithWrongWarehouse));
                    return;
                }

                // The row data is saved into the object first, and the object is then written back
                // to the form so the add stores what was validated.
                forecastDataManager.SaveData(TemporaryUdo);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // Any exception vetoes the add, using the exception text as the message, and the
                // finally block then releases the form.
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // The form is released here only when the event was vetoed; otherwise
                // OnFormDataAddAfter still needs it and releases it there.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the add outcome to the object kept by OnFormDataAddBefore. Errors are reported
        /// instead of rethrown, and the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs the same header and row checks as OnFormDataAddBefore, in the same order and with
        /// the same messages, but ends with the write-back for an update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Forecast);
            try
            {
                // As with add, a successful pass leaves the form frozen until
                // OnFormDataUpdateAfter unfreezes it.
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(TemporaryUdo);
                forecastDataManager.UpdateRangeAndView(TemporaryUdo);
                forecastDataManager.LoadData(TemporaryForm, true, true);

                int rowWithWrongRevison = forecastDataManager.CheckRevisions();
                if (rowWithWrongRevison != -1)
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", rowWithWrongRevison));
                    return;
                }

                int rowWithWrongWarehouse = forecastDataManager.CheckWarehouses();
                if (rowWithWrongWarehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", rowWithWrongWarehouse));
                    return;
                }

                forecastDataManager.SaveData(TemporaryUdo);
                // The object is written back to the form before the update goes on, so the stored
                // record holds the saved row data.
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After an update it refreshes the form from the object, sets the Percentage and Load user
        /// data sources, and reloads the grid for the forecast's code. It then unfreezes and
        /// releases the form shared with OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is read before LoadToForm, and this saved value is what the grid reload
                // below uses.
                var code = TemporaryUdo.Code;
                TemporaryUdo.LoadToForm(TemporaryForm);

                var ds = TemporaryForm.DataSources;
                var userDs = ds.UserDataSources;

                try
                {
                    // Percentage is reset to "0". If the data source is missing, Item throws and
                    // the empty catch skips the reset.
                    var percentageDS = userDs.Item("Percentage");
                    try
                    {
                        percentageDS.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(percentageDS);
                    }
                }
                catch
                {
                }

                try
                {
                    try
                    {
                        // Load is set to "1". If Item throws, the catch adds Load as a short
                        // number of size 5 and sets it to "1", so after this block Load exists.
                        var loadDS = userDs.Item("Load");
                        try
                        {
                            loadDS.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDS);
                        }
                    }
                    catch
                    {
                        var loadDS = userDs.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadDS.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDS);
                        }
                    }
                }
                finally
                {
                    // The collections are released only after both Percentage and Load have been
                    // handled through them.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }

                ForecastDataManager forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(code);
                // Unlike the Before handlers, this reload passes false as the first flag.
                forecastDataManager.LoadData(TemporaryForm, false, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Vetoes the delete when the object reports it cannot be deleted; otherwise it resets
        /// Percentage to "0" and lets the delete go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Forecast);
            try
            {
                TemporaryForm.Freeze(true);
                // This overload is called without the extra true argument that the add and update
                // handlers pass.
                TemporaryUdo.LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    // The form is not unfrozen here, because the finally block below does it on
                    // every path.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    // Any failure while resetting Percentage, such as a missing data source, is
                    // swallowed, so it never blocks the delete.
                    try
                    {
                        var ds = TemporaryForm.DataSources;
                        var userDs = ds.UserDataSources;
                        var percentageDS = userDs.Item("Percentage");
                        try
                        {
                            percentageDS.ValueEx = "0";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(percentageDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen on every path. It is released only
                // on a veto, because OnFormDataDeleteAfter still needs it.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete outcome to the object kept by OnFormDataDeleteBefore, reports any
        /// error, and then unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After a record loads, it rebuilds the grid from a local form and object rather than the
        /// shared members, so it doesn't depend on any Before handler. The form is always unfrozen
        /// and released at the end.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var forecast = (IForecast)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Forecast);
            try
            {
                form.Freeze(true);
                forecast.LoadFromForm(form);
                // The code is read right after LoadFromForm and before LoadToFormAfterLoad, and
                // the grid reload below uses it.
                var code = forecast.Code;
                forecast.LoadToFormAfterLoad(form);
                var forecastDataManager = new ForecastDataManager("");
                forecastDataManager.Initialize(code);
                forecastDataManager.LoadData(form, false, true);
                // The percentage is reset only after the grid has been reloaded.
                ForecastDataManager.ResetPercentage(form);
                // Any mode other than view mode is set to OK mode, so loading a record does not
                // leave the form in a changed or add state; view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_Forecast are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
        #endregion
    }
}
