/*
 * Validates and saves forecast entries when a user adds, updates or deletes them on the
 * "DORBEFEN_Forecast" form, and reloads the forecast grid after a load or an update. Each Before
 * handler stores the current form and a new forecast document in TemporaryForm and TemporaryUdo,
 * freezes the form and reads the form into the document. It then either refuses the action with a
 * translated message or leaves the form frozen for the matching After handler. The After handlers
 * pass the action's success to the document, then unfreeze and release the form, so they rely on
 * the Before handler having run and succeeded first on the same instance. HandleEvent reports true
 * only for that form type.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    internal partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        #region Add

        /// <summary>
        /// Does no setup; the shared fields are assigned per event by the Before handlers.
        /// </summary>
        public ForecastDataEventHandler()
        {
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure: code, name, start date,
        /// end date, start not after end, owner, then the per-row revision and warehouse checks.
        /// Only when every check passes is the grid data saved into the document and the document
        /// written back to the form. On success the form stays frozen and held in TemporaryForm for
        /// OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created on each call, so nothing from an earlier add, update
                // or delete carries over in TemporaryUdo.
                TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

                try
                {
                    // Each early return below unfreezes the form first, because a refused add
                    // never reaches OnFormDataAddAfter, which does the unfreeze on the success
                    // path.
                    TemporaryForm.Freeze(true);
                    // The true argument is passed here and in the update handler, while the delete
                    // and load handlers call LoadFromForm with the form only.
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);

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

                    // A start date is treated as missing if it is DateTime.MinValue,
                    // DateTime.MaxValue, or if its date part is 1899-12-30. The
                    // date test ignores the time of day and does not depend on the current
                    // culture.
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

                    // Compares the full DateTime values, so identical values pass, while a start
                    // one day after the end is refused.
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

                    // The manager is built per call and fed in this order: Initialize and
                    // UpdateRangeAndView with the document, then LoadData from the frozen form.
                    // The row checks below work on what these calls set up, so the order must be
                    // kept.
                    ForecastDataManager oForecastDataManager = new ForecastDataManager(String.Empty);

                    oForecastDataManager.Initialize(TemporaryUdo);
                    oForecastDataManager.UpdateRangeAndView(TemporaryUdo);
                    oForecastDataManager.LoadData(TemporaryForm, true, true);

                    // CheckRevisions returns -1 when no row fails; any other value is a row
                    // number, passed as the argument of the translated message so the user sees
                    // which row it refers to.
                    int iRow = oForecastDataManager.CheckRevisions();
                    if (iRow != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", iRow));
                        return;
                    }

                    // Runs only after the revision check has passed, so when both kinds of row
                    // fail, the user sees the revision error first.
                    iRow = oForecastDataManager.CheckWarehouses();
                    if (iRow != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", iRow));
                        return;
                    }

                    // SaveData is given the document before LoadToFormBeforeAdd writes the
                    // document back to the form; swapping the two would write the document to the
                    // form before the manager's data is saved into it.
                    oForecastDataManager.SaveData(TemporaryUdo);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    // Any exception from loading, checking or saving cancels the add with the raw
                    // exception text instead of a translated message.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // The form is released only when the add was refused; on success the same
                    // reference is still needed by OnFormDataAddAfter, which releases it.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so errors from reading the form or creating the document,
                // which happen before the inner try, reach the caller before anything is frozen.
                throw;
            }
        }

        /// <summary>
        /// Hands the add's success flag to the document, then always unfreezes and releases
        /// TemporaryForm; errors are shown to the user rather than thrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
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

        #endregion Add

        #region Update

        /// <summary>
        /// Repeats the checks of OnFormDataAddBefore in the same order and differs only in the
        /// final write-back, which uses LoadToFormBeforeUpdate; a change to one rule has to be made
        /// in both handlers to keep add and update consistent.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);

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

                    ForecastDataManager oForecastDataManager = new ForecastDataManager(String.Empty);

                    oForecastDataManager.Initialize(TemporaryUdo);
                    oForecastDataManager.UpdateRangeAndView(TemporaryUdo);
                    oForecastDataManager.LoadData(TemporaryForm, true, true);

                    int iRow = oForecastDataManager.CheckRevisions();
                    if (iRow != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", iRow));
                        return;
                    }

                    iRow = oForecastDataManager.CheckWarehouses();
                    if (iRow != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", iRow));
                        return;
                    }

                    oForecastDataManager.SaveData(TemporaryUdo);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // As in the add case, the form is released here only when the update was
                    // refused, and otherwise kept for OnFormDataUpdateAfter.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After the update result is passed to the document, the document is written back to the
        /// form, two user data sources are set, and the grid is reloaded from the stored forecast
        /// by its code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is read right after AfterUpdate, before LoadToForm, and is used later
                // for the reload.
                string code = TemporaryUdo.Code;

                TemporaryUdo.LoadToForm(TemporaryForm);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;

                // A missing Percentage data source is tolerated: the empty catch simply skips the
                // reset to 0.
                try
                {
                    UserDataSource oUserDataSource1 = userDataSources.Item("Percentage");
                    try
                    {
                        oUserDataSource1.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oUserDataSource1);
                    }
                }
                catch { }

                // If Item throws, the catch treats Load as missing and adds it as a short number
                // of length 5 before setting it to 1; the outer finally releases both data source
                // collections either way.
                try
                {
                    UserDataSource oUserDataSource2 = userDataSources.Item("Load");
                    try
                    {
                        oUserDataSource2.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oUserDataSource2);
                    }
                }
                catch
                {
                    UserDataSource oUserDataSource2 = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        oUserDataSource2.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oUserDataSource2);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }

                // Unlike the Before handlers, the manager is initialized from the code rather than
                // the document, and LoadData gets false as its first argument.
                ForecastDataManager oForecastDataManager = new ForecastDataManager(String.Empty);

                oForecastDataManager.Initialize(code);
                oForecastDataManager.LoadData(TemporaryForm, false, true);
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
        #endregion Update

        #region Delete

        /// <summary>
        /// Refuses the delete with a translated message when the document reports it cannot be
        /// deleted. When the delete is allowed, Percentage is reset to 0 and the form reference is
        /// kept for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);

                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    }
                    else
                    {
                        // Errors while resetting Percentage, including a missing data source, are
                        // swallowed, so they never block the delete.
                        try
                        {
                            var oDataSource = TemporaryForm.DataSources;
                            var oUserDataSources = oDataSource.UserDataSources;
                            UserDataSource oUserDataSource2 = oUserDataSources.Item("Percentage");
                            try
                            {
                                oUserDataSource2.ValueEx = "0";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(oUserDataSource2);
                                Memory.ReleaseComObject(oUserDataSources);
                                Memory.ReleaseComObject(oDataSource);
                            }
                        }
                        catch { }
                    }
                }
                catch (Exception e)
                {
                    // An exception from loading the form or from CanDelete refuses the delete with
                    // the raw exception text.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike add and update, this path unfreezes the form in a finally block. The
                    // form is released here only when the delete is refused; otherwise
                    // OnFormDataDeleteAfter releases TemporaryForm.
                    TemporaryForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete's success flag to the document, then unfreezes and releases the form
        /// kept by OnFormDataDeleteBefore. That handler already unfroze it, so the Freeze(false)
        /// call here repeats it.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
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

        #endregion Delete

        #region Load

        /// <summary>
        /// Uses local variables rather than TemporaryForm and TemporaryUdo, so it neither needs nor
        /// changes state from the Before handlers, and it always unfreezes and releases its own
        /// form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                IForecast oUdo = (IForecast)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Forecast);

                try
                {
                    oForm.Freeze(true);
                    oUdo.LoadFromForm(oForm);

                    // The code is taken from the loaded document before LoadToFormAfterLoad writes
                    // the document back, and is then used to fill the grid.
                    string code = oUdo.Code;
                    oUdo.LoadToFormAfterLoad(oForm);

                    ForecastDataManager oForecastDataManager = new ForecastDataManager(String.Empty);

                    oForecastDataManager.Initialize(code);
                    oForecastDataManager.LoadData(oForm, false, true);

                    // ResetPercentage is static and works on the form directly rather than through
                    // the manager instance.
                    ForecastDataManager.ResetPercentage(oForm);

                    // After the reload the form is put in OK mode, unless it is in view mode,
                    // which is left unchanged.
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                        oForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are shown to the user instead of thrown, and the finally block
                    // below still unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Load

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Handles only events from forms whose type is "DORBEFEN_Forecast", which matches the
                // EnableEvent attribute.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
