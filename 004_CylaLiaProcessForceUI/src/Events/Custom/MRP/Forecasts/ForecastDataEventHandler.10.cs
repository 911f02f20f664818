/*
 * Validates and saves forecast documents on the DORBEFEN_Forecast form by handling that form's
 * add, update, delete and load data events. Each Before handler freezes the form, copies it into a
 * newly created forecast UDO and stores both in TemporaryForm and TemporaryUdo. When a Before
 * handler refuses the action, its finally releases the form itself. Otherwise the matching After
 * handler reports the outcome to that UDO, unfreezes the form and releases it. Add and update run
 * the same header checks, then pass the UDO to a ForecastDataManager that checks and saves the
 * rows before the UDO writes back to the form. Load works only on local variables, so it leaves
 * the shared pair untouched.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    internal class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add goes ahead. Checks run in a fixed order and the first failure wins:
        /// forecast code, name, start date, end date, start not after end, owner code, then row
        /// revisions and row warehouses. Each failure unfreezes the form, clears the bubble flag
        /// with a translated message and returns, and the return still passes through finally,
        /// which releases the form. On success the form stays frozen and is held in TemporaryForm
        /// for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // TemporaryUdo is replaced on every attempt, and OnFormDataAddAfter works on whatever
            // instance this leaves behind.
            TemporaryUdo = UdoFactoryClass.CreateDocument(ProcessForceUDO.DORBEFEN_Forecast_ObjectName, ObjectTypes.Forecast);
            try
            {
                // The freeze covers validation and saving; on success nothing here undoes it, so
                // the After handler has to.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                // Three values count as "no start date": DateTime.MinValue, DateTime.MaxValue, and
                // any value whose date part is 1899-12-30. The last test compares the date value
                // itself, so it does not depend on the current culture's formatting.
                if (TemporaryUdo.U_StartDate == System.DateTime.MinValue || TemporaryUdo.U_StartDate == System.DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new System.DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                // Same three-way empty-date test as the start date.
                if (TemporaryUdo.U_EndDate == System.DateTime.MinValue || TemporaryUdo.U_EndDate == System.DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new System.DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                // The comparison is strict, so a start equal to the end passes and only a start
                // later than the end is refused.
                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }
                // The manager is set up from the validated UDO first. LoadData then takes the
                // form, and only after that do the two row checks run on what it holds.
                var forecastDataManager = new ForecastDataManager();
                forecastDataManager.Initialize(TemporaryUdo);
                forecastDataManager.UpdateRangeAndView(TemporaryUdo);
                forecastDataManager.LoadData(TemporaryForm, true, true);
                // Any value other than -1 is treated as the offending row id and is put into the
                // translated message; the warehouse check below follows the same rule.
                int revisionMissingAtRowId = forecastDataManager.CheckRevisions();
                if (revisionMissingAtRowId != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", revisionMissingAtRowId));
                    return;
                }
                int warehouseMissingAtRowId = forecastDataManager.CheckWarehouses();
                if (warehouseMissingAtRowId != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", warehouseMissingAtRowId));
                    return;
                }
                // Saving happens only after both row checks pass. LoadToFormBeforeAdd then writes
                // the UDO back into the form before the add continues.
                forecastDataManager.SaveData(TemporaryUdo);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // An exception anywhere above refuses the add with its raw message; finally then
                // releases the form.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is released only on refusal, because on success OnFormDataAddAfter
                // still needs it and releases it there.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// ActionSuccess tells the UDO whether the add worked. Errors are registered and shown in a
        /// dialog instead of clearing a bubble flag. Finally unfreezes the form left frozen by
        /// OnFormDataAddBefore and releases it, even if AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, innerException: ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the same check sequence and refusal rules as OnFormDataAddBefore; only the
        /// write-back differs, through LoadToFormBeforeUpdate. On success OnFormDataUpdateAfter
        /// takes over the frozen form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ProcessForceUDO.DORBEFEN_Forecast_ObjectName, ObjectTypes.Forecast);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_StartDate == System.DateTime.MinValue || TemporaryUdo.U_StartDate == System.DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new System.DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == System.DateTime.MinValue || TemporaryUdo.U_EndDate == System.DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new System.DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }
                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }
                var forecastDataManager = new ForecastDataManager();
                forecastDataManager.Initialize(TemporaryUdo);
                forecastDataManager.UpdateRangeAndView(TemporaryUdo);
                forecastDataManager.LoadData(TemporaryForm, true, true);
                int revisionMissingAtRowId = forecastDataManager.CheckRevisions();
                if (revisionMissingAtRowId != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", revisionMissingAtRowId));
                    return;
                }
                int warehouseMissingAtRowId = forecastDataManager.CheckWarehouses();
                if (warehouseMissingAtRowId != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", warehouseMissingAtRowId));
                    return;
                }
                forecastDataManager.SaveData(TemporaryUdo);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update, the UDO is told the outcome and written back to the form, the
        /// Percentage and Load user data sources are set, and the rows are reloaded from the
        /// record's code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is read from the UDO before LoadToForm runs and is what the row reload
                // at the end is initialised with.
                var udoCode = TemporaryUdo.Code;
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                DataSource fdsform = TemporaryForm.DataSources;
                UserDataSources fdsuserm = fdsform.UserDataSources;
                // Percentage is set to "0" when it can be fetched; any failure, including from
                // Item, is swallowed by the empty catch, and the rest of the method still runs.
                try
                {
                    var fdscheck = fdsuserm.Item("Percentage");
                    try
                    {
                        fdscheck.ValueEx = "0";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(fdscheck);
                    }
                }
                catch
                {
                }
                try
                {
                    // If Item throws, the catch creates Load as a short number of length 5 and
                    // sets it there, so Load ends up as "1" either way unless Add also fails.
                    try
                    {
                        var FDS = fdsuserm.Item("Load");
                        try
                        {
                            FDS.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(FDS);
                        }
                    }
                    catch
                    {
                        var FDS = fdsuserm.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            FDS.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(FDS);
                        }
                    }
                }
                finally
                {
                    // The two collection objects are released here, before the reload, while
                    // TemporaryForm itself is kept until the outer finally.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(fdsuserm);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(fdsform);
                }
                // Unlike in the Before handlers, the manager is initialised from the code rather
                // than the UDO, and LoadData gets false as its second argument.
                var forecastDataManager = new ForecastDataManager();
                forecastDataManager.Initialize(udoCode);
                forecastDataManager.LoadData(TemporaryForm, false, true);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, innerException: ex);
            }
            finally
            {
                // This always runs, so the form frozen since OnFormDataUpdateBefore is unfrozen
                // and released even if AfterUpdate or the reload throws.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// The delete is refused when CanDelete returns false. Otherwise Percentage is reset to
        /// "0", and any failure in that reset is swallowed, so it cannot block the delete. No
        /// header or row checks apply, and LoadFromForm is called without the extra true argument
        /// that add and update pass.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ProcessForceUDO.DORBEFEN_Forecast_ObjectName, ObjectTypes.Forecast);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // The item, the user data source collection and the data sources are
                        // released in the inner finally, in reverse order of fetching.
                        var ds = TemporaryForm.DataSources;
                        var userDs = ds.UserDataSources;
                        var item = userDs.Item("Percentage");
                        try
                        {
                            item.ValueEx = "0";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                        }
                    }
                    catch { }
                }
            }
            catch (System.Exception ex)
            {
                // An exception from loading the UDO or from CanDelete refuses the delete with its
                // message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes in finally. Unless the delete is refused,
                // the form is released later, in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete outcome to the UDO and shows any error in a dialog. Freeze(false)
        /// repeats the unfreeze already done in OnFormDataDeleteBefore before the held form is
        /// released.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, innerException: ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and UDO instead of TemporaryForm and TemporaryUdo, so a load does not
        /// overwrite the pair that an add, update or delete keeps for its After handler. The header
        /// is read into the UDO and written back, then the rows are loaded for its code and the
        /// percentage is reset.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var temporaryUdo = UdoFactoryClass.CreateDocument(ProcessForceUDO.DORBEFEN_Forecast_ObjectName, ObjectTypes.Forecast);
            try
            {
                form.Freeze(true);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // The code is taken right after reading the form, before LoadToFormAfterLoad, and
                // it drives the row load below.
                var forecastCode = temporaryUdo.Code;

                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                var forecastDataManager = new ForecastDataManager();
                forecastDataManager.Initialize(forecastCode);
                forecastDataManager.LoadData(form, false, true);
                ForecastDataManager.ResetPercentage(form);
                // A freshly loaded record is put into OK mode, except that a form already in view
                // mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, showDialog: true, innerException: ex);
            }
            finally
            {
                // Unfreezes and releases in every case, because no After step follows a load to do
                // it.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// This handler only takes events whose form type is exactly "DORBEFEN_Forecast", the same
        /// name given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }
}
