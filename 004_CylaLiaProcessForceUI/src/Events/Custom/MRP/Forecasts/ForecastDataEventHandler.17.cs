/*
 * Checks and saves forecast documents on the "DORBEFEN_Forecast" form by hooking its data add,
 * update, delete and load events. Each Before handler stores the current form and a new forecast
 * UDO in the shared TemporaryForm and TemporaryUdo members, freezes the form and loads the UDO
 * from it. It then either cancels the event through SetBubbleEvent or, on success, leaves the form
 * for the matching After handler. That After handler passes ActionSuccess to the UDO, unfreezes
 * the form and releases its COM reference, so it depends on the members its Before handler set;
 * another Before call in between would overwrite them. The load handler uses only local variables
 * and cleans up by itself.
 */
using CylaLia.Core.DI.UDO;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        #region Adds
        /// <summary>
        /// Rejects the add at the first failed check, in this order: code, name, start date, end
        /// date, date order, owner, then revisions and warehouses. Only that first failure's
        /// message reaches the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These two members are read later by OnFormDataAddAfter, so they must be set before
            // any early return.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

            // When the add is refused the finally block releases the form, since the After handler
            // does not run then. Each failing check unfreezes it before cancelling, so the form is
            // not left frozen when the add is refused.
            bool accepted = false;
            try
            {
                // The form stays frozen while the UDO reads from it and writes back to it. On
                // acceptance it stays frozen until the After handler runs.
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm, true);

                if (string.IsNullOrEmpty(this.TemporaryUdo.U_ForecastCode))
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }

                if (string.IsNullOrEmpty(this.TemporaryUdo.U_ForecastName))
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }

                // A start date equal to DateTime.MinValue, DateTime.MaxValue or one whose text
                // begins with "1899-12-30" counts as not defined. The text test compares the first
                // ten characters of the date formatted as year-month-day in the invariant
                // culture.
                if (this.TemporaryUdo.U_StartDate == DateTime.MinValue || this.TemporaryUdo.U_StartDate == DateTime.MaxValue || this.TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture).Substring(0, 10) == "1899-12-30")
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }

                // Uses the same test as the start date. A default or empty date stored on the form
                // fails here rather than reaching the range check below.
                if (this.TemporaryUdo.U_EndDate == DateTime.MinValue || this.TemporaryUdo.U_EndDate == DateTime.MaxValue || this.TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture).Substring(0, 10) == "1899-12-30")
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }

                // Only a start strictly after the end is refused. Equal start and end dates pass,
                // giving a one-day forecast.
                if (this.TemporaryUdo.U_StartDate > this.TemporaryUdo.U_EndDate)
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }

                if (string.IsNullOrEmpty(this.TemporaryUdo.U_OwnerCode))
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                // Runs only after every header check has passed. The calls go in this order:
                // initialise the manager from the UDO, update its range and view from the UDO,
                // then load data with the form. CheckRevisions and CheckWarehouses work on what
                // LoadData produced, so they must come after it.
                ForecastDataManager forecastDataManager = new ForecastDataManager(string.Empty);
                forecastDataManager.Initialize(this.TemporaryUdo);
                forecastDataManager.UpdateRangeAndView(this.TemporaryUdo);
                forecastDataManager.LoadData(this.TemporaryForm, true, true);
                // CheckRevisions returns -1 when no row fails. Any other value is a row index that
                // is passed into the translated message, so the user sees which row lacks a
                // revision.
                int index = forecastDataManager.CheckRevisions();
                if (index != -1)
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", index));
                    return;
                }

                // Uses the same convention as CheckRevisions: -1 means every row passed, otherwise
                // the index names the first failing row.
                index = forecastDataManager.CheckWarehouses();
                if (index != -1)
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", index));
                    return;
                }

                // Reached only when every check passed. SaveData is given the UDO, and
                // LoadToFormBeforeAdd then writes the UDO back onto the form, so the add uses the
                // form content after both calls.
                forecastDataManager.SaveData(this.TemporaryUdo);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);
                // Marks the add as accepted, which keeps the finally block from releasing the
                // form. The form remains frozen and referenced for OnFormDataAddAfter.
                accepted = true;
            }
            catch (Exception ex)
            {
                // Any exception from loading, checking or saving cancels the add with the
                // exception text. The finally block then releases the form because accepted is
                // still false.
                this.TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                if (!accepted)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        /// <summary>
        /// Runs after the add with the UDO stored by OnFormDataAddBefore. ActionSuccess tells the
        /// UDO whether the add actually succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors are logged and shown, not rethrown, so the finally block always runs.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataAddBefore and drops the stored form's COM
                // reference. This runs whether AfterAdd succeeded or threw.
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        #endregion

        #region Updates
        /// <summary>
        /// Mirrors OnFormDataAddBefore, with the same checks in the same order. It differs only in
        /// calling LoadToFormBeforeUpdate, and its After handler also reloads the form data.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Follows the same rule as the add path: when accepted stays false, the finally block
            // releases the form because no After handler will use it.
            bool accepted = false;
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm, true);

                if (string.IsNullOrEmpty(this.TemporaryUdo.U_ForecastCode))
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }

                if (string.IsNullOrEmpty(this.TemporaryUdo.U_ForecastName))
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }

                // Uses the same undefined-date test as the add path: MinValue, MaxValue, or text
                // beginning with "1899-12-30".
                if (this.TemporaryUdo.U_StartDate == DateTime.MinValue || this.TemporaryUdo.U_StartDate == DateTime.MaxValue || this.TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture).Substring(0, 10) == "1899-12-30")
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }

                if (this.TemporaryUdo.U_EndDate == DateTime.MinValue || this.TemporaryUdo.U_EndDate == DateTime.MaxValue || this.TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture).Substring(0, 10) == "1899-12-30")
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }

                if (this.TemporaryUdo.U_StartDate > this.TemporaryUdo.U_EndDate)
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }

                if (string.IsNullOrEmpty(this.TemporaryUdo.U_OwnerCode))
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }

                ForecastDataManager forecastDataManager = new ForecastDataManager(string.Empty);
                forecastDataManager.Initialize(this.TemporaryUdo);
                forecastDataManager.UpdateRangeAndView(this.TemporaryUdo);
                forecastDataManager.LoadData(this.TemporaryForm, true, true);
                int index = forecastDataManager.CheckRevisions();
                if (index != -1)
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", index));
                    return;
                }

                index = forecastDataManager.CheckWarehouses();
                if (index != -1)
                {
                    this.TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", index));
                    return;
                }

                // On success the form stays frozen and referenced for OnFormDataUpdateAfter.
                forecastDataManager.SaveData(this.TemporaryUdo);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
                accepted = true;
            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                if (!accepted)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        /// <summary>
        /// After the update, tells the UDO the outcome and reloads it onto the form. It then sets
        /// "Percentage" to "0" and "Load" to "1", and rebuilds the manager's data from the document
        /// code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is captured after AfterUpdate and before LoadToForm. The manager is
                // initialised from this string rather than from the UDO.
                string code = this.TemporaryUdo.Code;
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(this.TemporaryForm);

                DataSource dataSources = this.TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                // If the "Percentage" user data source does not exist, Item throws. The empty
                // catch skips the reset and carries on with the reload.
                try
                {
                    UserDataSource dataSource = userDataSources.Item("Percentage");
                    try
                    {
                        dataSource.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                catch { }

                try
                {
                    try
                    {
                        // Item throws when "Load" is not yet on the form. The catch then creates
                        // it as a short number of length 5 and sets it to "1".
                        UserDataSource dataSource = userDataSources.Item("Load");
                        try
                        {
                            dataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                    catch
                    {
                        UserDataSource dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dataSource.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                finally
                {
                    // Releases both collection wrappers after both data sources have been handled,
                    // including when creating "Load" throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }

                // A new manager is built from the code and loads with different flags from the
                // Before handler. The grid is refreshed from the saved document, not from the UDO
                // instance.
                ForecastDataManager forecastDataManager = new ForecastDataManager(string.Empty);
                forecastDataManager.Initialize(code);
                forecastDataManager.LoadData(this.TemporaryForm, false, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        #endregion

        #region Deletes
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stores the form and UDO for OnFormDataDeleteAfter. This method unfreezes the form;
            // releasing the COM form is left to the After handler unless the delete is refused.
            bool accepted = false;
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.TemporaryForm);

                // A refused delete needs no explicit unfreeze here, because the finally block
                // unfreezes on every path.
                if (!this.TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    return;
                }

                // A missing "Percentage" data source or a failed reset is swallowed. The delete is
                // still accepted in that case.
                try
                {
                    DataSource dataSources = this.TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        UserDataSource dataSource = userDataSources.Item("Percentage");
                        try
                        {
                            dataSource.ValueEx = "0";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch { }
                // Acceptance keeps the form referenced for OnFormDataDeleteAfter. Here, unlike add
                // and update, the freeze itself is already lifted.
                accepted = true;
            }
            catch (Exception ex)
            {
                // An exception cancels the delete with its message, and the finally block releases
                // the form.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                if (!accepted)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        /// <summary>
        /// Passes the delete outcome to the UDO stored by OnFormDataDeleteBefore, then releases the
        /// stored form. Errors are only logged and displayed.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// Unlike the other handlers, this one uses local form and UDO variables and no Before
        /// counterpart. It freezes, fills and releases the form within a single call.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IForecast iForecast = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

            try
            {
                form.Freeze(true);
                (iForecast as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // The code is read before LoadToFormAfterLoad, and the manager is later
                // initialised from this value.
                string code = iForecast.Code;
                (iForecast as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                ForecastDataManager forecastDataManager = new ForecastDataManager(string.Empty);
                forecastDataManager.Initialize(code);
                forecastDataManager.LoadData(form, false, true);
                // After the data load, the form's percentage is reset through the static helper.
                // The other handlers set the "Percentage" data source to "0" directly instead.
                ForecastDataManager.ResetPercentage(form);

                // Filling the form can put it into update mode. Setting OK mode, except when the
                // form is in view mode, shows the freshly loaded record as unchanged.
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
                // Released here because no later handler uses this form reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        #endregion

        /// <summary>
        /// Compares FormTypeEx by exact, case-sensitive string equality.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the "DORBEFEN_Forecast" form type is handled, so other forms on the same object
            // pass through untouched.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }
}
