/*
 * Validates and saves forecast documents on one SAP Business One form type by handling its add,
 * update, delete and load data events. Each Before handler stores the current form and a new
 * forecast UDO in the shared TemporaryForm and TemporaryUdo fields and fills the UDO from the
 * form. It then either cancels the action through SetBubbleEvent or saves the forecast grid
 * through ForecastDataManager and writes the UDO back to the form. The matching After handler
 * reads those same two fields to run the UDO's post-action step, unfreeze the form and release its
 * COM reference. The load handler works only on locals and reloads the grid for the shown code.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// The handler is bound to the DORBEFEN_Forecast form type. HandleEvent repeats that check on
    /// FormTypeEx for each event.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler(): base()
        {

        }
        /// <summary>
        /// Header checks run in a fixed order: code, name, start date, end date, start not after
        /// end, then owner. The first failure cancels the add with its translated message, and
        /// later checks are skipped. Grid checks run only when every header check passes.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
                // Kept in a shared field so that OnFormDataAddAfter can unfreeze and release this
                // same form after the add.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.boyp_Forecast);
                // Set only after the grid is saved and written back. While it is false, the
                // finally block releases the form, because this handler is the last one to hold
                // it.
                bool accepted = false;
                try
                {
                    // Each rejecting branch unfreezes the form itself. On success the form stays
                    // frozen until OnFormDataAddAfter unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    // A date counts as undefined when it equals DateTime.MinValue or
                    // DateTime.MaxValue, or falls on 30 Dec 1899, the date DateTime.FromOADate(0)
                    // returns. The same rule applies to both start and end.
                    if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    }
                    else if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName)) {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    }
                    else if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30)) {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    }
                    else if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30)) {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    }
                    else if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate) {
                        // Equal start and end dates pass. Only a start strictly later than the end
                        // is refused, for example 2 March to 1 March.
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    }
                    else if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    }
                    else {
                        // The manager is built with an empty string and bound to the UDO just
                        // loaded from the form.
                        ForecastDataManager manager = new ForecastDataManager("");
                        manager.Initialize(TemporaryUdo);

                        int rowNr;

                        // The revision and warehouse checks read what LoadData pulled from the
                        // form, so these two calls must come before them.
                        manager.UpdateRangeAndView(TemporaryUdo);
                        manager.LoadData(TemporaryForm, true, true);

                        // CheckRevisions returns -1 when every row passes, and otherwise a row
                        // number that goes into the message. This return still runs the finally
                        // block, which releases the form because accepted is false.
                        rowNr = manager.CheckRevisions();
                        if (rowNr != -1)
                        {
                            TemporaryForm.Freeze(false);
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", rowNr));
                            return;
                        }

                        // Revisions are checked first, so a row missing both a revision and a
                        // warehouse reports only the revision.
                        rowNr = manager.CheckWarehouses();
                        if(rowNr != -1)
                        {
                            TemporaryForm.Freeze(false);
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", rowNr));
                            return;
                        }

                        // SaveData runs before the UDO is written back to the form. An exception
                        // from either call skips accepted and lands in the catch, which cancels
                        // the add.
                        manager.SaveData(TemporaryUdo);
                        (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                        accepted = true;
                    }
                }
                catch (Exception e)
                {
                    // Any exception cancels the add and shows its raw, untranslated message.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // On success the form is not released here, because OnFormDataAddAfter still
                    // uses TemporaryForm.
                    if (!accepted)
                        Memory.ReleaseComObject(TemporaryForm);
                }
        }

        /// <summary>
        /// Errors from AfterAdd are shown to the user and not rethrown. The finally block always
        /// ends the Before/After pair by unfreezing and releasing the form stored by
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer try only rethrows, so an exception thrown inside the finally block, for
            // example by Freeze, still reaches the caller.
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception E)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch {
                throw;
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore check for check, with the same freeze and release rules.
        /// Only the final write-back call differs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.boyp_Forecast);
            bool accepted = false;
            try
            {
                // On success the form stays frozen until OnFormDataUpdateAfter unfreezes and
                // releases it.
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
                    ForecastDataManager manager = new ForecastDataManager("");
                    manager.Initialize(TemporaryUdo);

                    int rowNr;

                    manager.UpdateRangeAndView(TemporaryUdo);
                    // The checks below read the rows loaded here, so the order matters.
                    manager.LoadData(TemporaryForm, true, true);
                    
                    rowNr = manager.CheckRevisions();
                    if (rowNr != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", rowNr));
                        return;
                    }

                    rowNr = manager.CheckWarehouses();
                    if (rowNr != -1)
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", rowNr));
                        return;
                    }

                    // The grid is saved before LoadToFormBeforeUpdate, and accepted is set only
                    // after both calls succeed.
                    manager.SaveData(TemporaryUdo);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);                    
                    accepted = true;
                }
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                if (!accepted)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update, the UDO is written back to the form and two user data sources are
        /// reset. The grid is then reloaded from the saved code, and the form is always unfrozen
        /// and released.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The code is read after AfterUpdate and used below with the string overload
                    // of Initialize.
                    string cd = TemporaryUdo.Code;
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    DataSource d = TemporaryForm.DataSources;
                    UserDataSources s = d.UserDataSources;
                    // If Percentage does not exist, the exception from Item is swallowed and the
                    // value is left unset.
                    try
                    {
                        UserDataSource usd = s.Item("Percentage");
                        try
                        { usd.ValueEx = "0"; }
                        finally { Memory.ReleaseComObject(usd); }
                    }
                    catch { }
                    try
                    {
                        // Unlike Percentage, a missing Load source is created in the catch as a
                        // short number of size 5 and then set to "1". If Add also fails, its
                        // exception reaches the outer catch and is shown.
                        UserDataSource usds = s.Item("Load");
                        try
                        {
                            usds.ValueEx = "1";
                        }
                        finally { Memory.ReleaseComObject(usds); }
                    }
                    catch
                    {
                        UserDataSource usd = s.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try { usd.ValueEx = "1"; }
                        finally { Memory.ReleaseComObject(usd); }
                    }
                    finally { Memory.ReleaseComObject(s); Memory.ReleaseComObject(d); }

                    // The grid is reloaded with false as the first LoadData flag, where the Before
                    // handlers pass true.
                    ForecastDataManager manager = new ForecastDataManager("");
                    manager.Initialize(cd);
                    manager.LoadData(TemporaryForm, false, true);
                }
                catch (Exception E)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
                }
                finally
                {
                    // Runs whether or not the update succeeded, which closes the pair begun by
                    // OnFormDataUpdateBefore.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete refuses it. Otherwise it clears Percentage on a
        /// best-effort basis. The form is unfrozen in every path; it is released here only when the
        /// delete is refused, and otherwise the After handler releases it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.boyp_Forecast);
            // Only a refusal from CanDelete sets this flag. Without it the form stays referenced
            // for OnFormDataDeleteAfter.
            bool refused = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    refused = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    // Any failure while clearing Percentage, including a missing data source, is
                    // swallowed and does not block the delete.
                    try
                    {
                        DataSource d = TemporaryForm.DataSources;
                        UserDataSources s = d.UserDataSources;
                        try
                        {
                            UserDataSource usd = s.Item("Percentage");
                            try
                            { usd.ValueEx = "0"; }
                            finally { Memory.ReleaseComObject(usd); }
                        }
                        finally { Memory.ReleaseComObject(s); Memory.ReleaseComObject(d); }
                    }
                    catch { }
                }
            }
            catch (Exception e) {
                // An exception while loading or checking the UDO cancels the delete with its raw
                // message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (refused)
                    Memory.ReleaseComObject(TemporaryForm);
            }
            
        }

        /// <summary>
        /// AfterDelete receives ActionSuccess, and its errors are displayed, not rethrown. The form
        /// stored by OnFormDataDeleteBefore is unfrozen and released in every path.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception E)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses a local form and UDO rather than the shared fields, so it does not depend on any
        /// Before handler. It reads the code from the form, writes the UDO back, reloads the grid
        /// for that code and resets the percentage.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form Current = businessObjectInfo.CurrentForm;
                IForecast TempUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.boyp_Forecast);
                try
                {
                    Current.Freeze(true);
                    (TempUDO as UIUDOBean).LoadFromForm(Current);
                    // The code is captured before LoadToFormAfterLoad and then used to bind the
                    // manager.
                    string cd = TempUDO.Code;
                    (TempUDO as UIUDOBean).LoadToFormAfterLoad(Current);
                    ForecastDataManager manager = new ForecastDataManager("");
                    manager.Initialize(cd);
                    manager.LoadData(Current, false, true);

                    ForecastDataManager.ResetPercentage(Current);

                    // Any mode other than view is forced to OK mode after the grid reload, while
                    // view mode is left unchanged.
                    if (Current.Mode != BoFormMode.fm_VIEW_MODE)
                        Current.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (Exception E)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);
                }
                finally
                {
                    Current.Freeze(false);
                    // Released here because no After counterpart holds this form.
                    Memory.ReleaseComObject(Current);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for events whose FormTypeEx exactly matches this form type, compared
        /// case-sensitively.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast");
        }
    }
}
