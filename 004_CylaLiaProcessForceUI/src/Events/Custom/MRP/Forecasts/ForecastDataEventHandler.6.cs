/*
 * Event handler for the DORBEFEN_Forecast user-defined object form, reacting to add, update,
 * delete and load events. The Before handlers store the current form and a fresh Forecast UDO in
 * the shared TemporaryForm and TemporaryUdo fields. They freeze the form, copy its values into the
 * UDO and either refuse the action through SetBubbleEvent or let it continue. On refusal the
 * Before handler unfreezes and releases the form. Otherwise the frozen form is left for the
 * matching After handler, which passes the outcome to the UDO and then unfreezes and releases the
 * same form, so each Before call must be followed by its own After call before the next Before
 * overwrites the fields. Forecast grid data goes through ForecastDataManager, which is initialized
 * from the UDO or its code and then loads from or into the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.General;
using CylaLia.Core.SBOForms.Events;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Checks a new forecast before it is added, in a fixed order that stops at the first
        /// failure: code, name, start date, end date, date order, owner code, then per-row
        /// revisions and warehouses. When every check passes, it saves the grid data through the
        /// manager and pushes the UDO back into the form, leaving the form frozen for
        /// OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in the shared field so OnFormDataAddAfter can reach the same form and UDO
                // after the add finishes.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);
                try
                {
                    // Frozen while values are read and written. Every refusal branch below
                    // unfreezes before showing its message, while the success path stays frozen
                    // until the After handler.
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    // A date counts as not entered when it equals DateTime.MinValue,
                    // DateTime.MaxValue, or has the fixed 1899 date as its day part, so all three
                    // refuse the add with the matching "not defined" message.
                    if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                        // A refused add gets no After call to release the form, so each refusal
                        // branch releases it here.
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                    {
                        // Reached only when both dates are set and the start comes after the end.
                        // For example, a start of 1 March and an end of 28 February in the same
                        // year is refused here, while equal start and end dates pass.
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else
                    {
                        // The manager is initialized from the UDO, has its range and view updated
                        // from it, and loads the grid from the form, in this order. Only after
                        // that do the row checks run on its data.
                        ForecastDataManager manager = new ForecastDataManager("");
                        manager.Initialize(TemporaryUdo);
                        manager.UpdateRangeAndView(TemporaryUdo);
                        manager.LoadData(TemporaryForm, true, true);
                        // Check
                        int pos = manager.CheckRevisions();
                        // CheckRevisions and CheckWarehouses return -1 when no problem is found.
                        // Any other value is passed into the translated message as its argument.
                        if (pos != -1)
                        {
                            TemporaryForm.Freeze(false);
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", pos));
                            Memory.ReleaseComObject(TemporaryForm);
                        }
                        else
                        {
                            pos = manager.CheckWarehouses();
                            if (pos != -1)
                            {
                                TemporaryForm.Freeze(false);
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", pos));
                                Memory.ReleaseComObject(TemporaryForm);
                            }
                            else
                            {
                                // Save
                                manager.SaveData(TemporaryUdo);
                                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any exception during loading, checking or saving refuses the add with the
                    // exception text and releases the form, as the validation refusals do.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exc.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the inner block, such as from reading CurrentForm or creating
                // the UDO, are rethrown unchanged.
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Completes an add started by OnFormDataAddBefore by passing the result flag to the UDO.
        /// The finally block unfreezes and releases the form in every case, including when AfterAdd
        /// throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // Errors after the add are reported and shown, not rethrown, so the finally block
                // still runs and the form is always released.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same checks and save path as OnFormDataAddBefore. The one difference is that
        /// on success the UDO is written back with LoadToFormBeforeUpdate, and
        /// OnFormDataUpdateAfter is left to release the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                    else
                    {
                        // The grid data is saved through the manager before the update goes on, in
                        // the same order used for an add.
                        ForecastDataManager manager = new ForecastDataManager("");
                        manager.Initialize(TemporaryUdo);
                        manager.UpdateRangeAndView(TemporaryUdo);
                        manager.LoadData(TemporaryForm, true, true);
                        // Check
                        int pos = manager.CheckRevisions();
                        if (pos != -1)
                        {
                            TemporaryForm.Freeze(false);
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", pos));
                            Memory.ReleaseComObject(TemporaryForm);
                        }
                        else
                        {
                            pos = manager.CheckWarehouses();
                            if (pos != -1)
                            {
                                TemporaryForm.Freeze(false);
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", pos));
                                Memory.ReleaseComObject(TemporaryForm);
                            }
                            else
                            {
                                // Save
                                manager.SaveData(TemporaryUdo);
                                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exc.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Finishes an update: it passes the result flag to the UDO, reloads the form from the UDO,
        /// resets the Percentage and Load user data sources, and reloads the grid through a new
        /// manager built from the forecast code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code read here is used below to initialize the manager, after the user data
                // sources have been set.
                string Code = TemporaryUdo.Code;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = null;
                userDataSources = dataSource.UserDataSources;
                try
                {
                    // A failure while reading or setting Percentage, such as a missing item, is
                    // caught and ignored, so the rest of the refresh goes on.
                    SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Percentage");
                    try
                    {
                        userDataSource.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                }
                try
                {
                    try
                    {
                        // Load is set to "1" whether or not it already exists. If Item throws, the
                        // catch below adds it as a short number of size 5 and sets the same value.
                        SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource userDataSource;
                        userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // The COM references to the data source collections are released here, whether
                    // or not setting the values succeeded.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
                // LoadData is called with false as its second argument here, while the Before
                // handlers pass true.
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(Code);
                manager.LoadData(TemporaryForm, false, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even when the refresh above fails, so the frozen form from
                // OnFormDataUpdateBefore is always unfrozen and released.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Asks the UDO whether this forecast can be deleted and refuses the delete if not.
        /// Otherwise it tries to reset the Percentage user data source to "0", ignoring any
        /// failure. Unlike the add and update handlers, the form is always unfrozen here, and it is
        /// released only when the delete is refused.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Tracks whether this handler refused the delete, because only then is the form
                // released here and not in OnFormDataDeleteAfter.
                bool refused = false;
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                    // CanDelete makes the decision, and a false result stops the delete with a
                    // translated message.
                    if (!TemporaryUdo.CanDelete())
                    {
                        refused = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    }
                    else
                    {
                        try
                        {
                            // Percentage
                            SAPbouiCOM.DataSource dataSource;
                            dataSource = TemporaryForm.DataSources;
                            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                            SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Percentage");
                            try
                            {
                                userDataSource.ValueEx = "0";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSource);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception exc)
                {
                    // An exception while reading the form or checking CanDelete also refuses the
                    // delete, using the exception text.
                    refused = true;
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // On an accepted delete the form stays referenced for OnFormDataDeleteAfter,
                    // which releases it.
                    if (refused)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Passes the result of the delete to the UDO stored by OnFormDataDeleteBefore, then
        /// unfreezes and releases the shared form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Runs after a record is loaded into the form. It uses a local form and UDO instead of the
        /// shared fields, because no matching After call follows. It copies the record into the
        /// UDO, writes it back with LoadToFormAfterLoad, reloads the grid from the forecast code
        /// and resets the percentage.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                IForecast forecast = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)forecast).LoadFromForm(form);
                    string Code = forecast.Code;
                    (forecast as UIUDOBean).LoadToFormAfterLoad(form);
                    ForecastDataManager manager = new ForecastDataManager("");
                    manager.Initialize(Code);
                    manager.LoadData(form, false, true);
                    ForecastDataManager.ResetPercentage(form);
                    // Puts an editable form back into OK mode after the loading above, while a
                    // form in view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e1)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e1.Message, true, e1);
                }
                finally
                {
                    // Unfreezes and releases the form whether or not loading succeeded. Errors are
                    // reported in the catch above and not rethrown.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool IsOwn;
            try
            {
                // Only events from the DORBEFEN_Forecast form type are handled by this class; all
                // others return false.
                IsOwn = businessObjectInfo.FormTypeEx == Forms.Enumerations.Forms.DORBEFEN_Forecast.ToString();
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
            }
            return IsOwn;
        }
    }
}
