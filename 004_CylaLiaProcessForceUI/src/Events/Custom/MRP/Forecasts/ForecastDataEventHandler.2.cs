/*
 * Checks and saves forecast documents for the DORBEFEN_Forecast form when its data is added,
 * updated, deleted or loaded. Each Before handler freezes the form, builds a forecast document
 * from it and checks it. It keeps the form and document in TemporaryForm and TemporaryUdo so the
 * matching After handler can finish the document, unfreeze the form and release it. When a check
 * refuses the action, the Before handler releases the form itself. ForecastDataManager handles the
 * grid rows: it loads them from the form, checks them and saves them into the document.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using System;
using System.Globalization;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    internal partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler()
        {

        }

        /// <summary>
        /// Refuses the add with SetBubbleEvent(false, message) at the first failed check. The order
        /// is code, name, start date, end date, start not after end, owner, then row revisions and
        /// row warehouses. On success the rows are saved into the document and written back to the
        /// form, and the form stays frozen and held for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is created for each add, and OnFormDataAddAfter reads this same
            // instance through the field, so it must not be replaced between the two events.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ForecastObjectType);
            bool passed = false;
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                if(string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    // Each early return unfreezes the form first. A cancelled add fires no
                    // after-event, so the finally below releases the form.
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
                // A date counts as unset when it equals DateTime.MinValue or DateTime.MaxValue, or
                // when its date part is 1899-12-30. The string compare ignores the time, so
                // 1899-12-30 14:00 is refused too.
                if(TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if(TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }
                // Equal dates pass. Only a start strictly after the end is refused, e.g. start 2
                // March with end 1 March.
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
                // The manager is set up from the document and UpdateRangeAndView runs before
                // LoadData reads the form. CheckRevisions and CheckWarehouses work on what
                // LoadData loaded, so they must come after it.
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);
                // Each check returns -1 when it finds nothing wrong. Any other value is passed
                // into the translated message as its argument. Revisions are checked first, so
                // when both checks would fail, only the revision failure is reported.
                int i = manager.CheckRevisions();
                if (i != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", i));
                    return;
                }
                i = manager.CheckWarehouses();
                if (i != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", i));
                    return;
                }
                // Rows go into the document before LoadToFormBeforeAdd writes the document back to
                // the form, so the form carries the saved rows into the add.
                manager.SaveData(TemporaryUdo);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                // Set only as the very last step, so any early return or exception above leaves it
                // false and the finally releases the form.
                passed = true;
            }
            catch (System.Exception e)
            {
                // Any exception refuses the add with its own message. The form is released by the
                // finally, not here.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                if (!passed)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Runs whatever the outcome of the add; ActionSuccess passes that outcome to the document.
        /// The form frozen in OnFormDataAddBefore is unfrozen and released here in every case, and
        /// an error is shown instead of being rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses the same checks, in the same order, as OnFormDataAddBefore; only the final
        /// write-back (LoadToFormBeforeUpdate) differs. A change to one list of checks has to be
        /// made in the other as well.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ForecastObjectType);
            bool passed = false;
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
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }
                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30")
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
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);
                int i = manager.CheckRevisions();
                if (i != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", i));
                    return;
                }
                i = manager.CheckWarehouses();
                if (i != -1)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", i));
                    return;
                }
                manager.SaveData(TemporaryUdo);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                passed = true;
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                if (!passed)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// After the update, the document is written back to the form and the Percentage and Load
        /// user data sources are set. The grid is then reloaded from the stored forecast by its
        /// code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);

                // Code is read right after AfterUpdate, before LoadToForm, and this value drives
                // the reload at the end.
                string forecastCode = TemporaryUdo.Code;

                TemporaryUdo.LoadToForm(TemporaryForm);
                DataSource dataSource = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // If the form has no Percentage source, Item throws and the empty catch skips
                    // the reset, leaving the rest of this handler to run.
                    UserDataSource userDataSource = userDataSources.Item("Percentage");
                    try
                    {
                        userDataSource.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch { }
                try
                {
                    // If Load does not exist yet, Item throws and the catch adds it as a short
                    // number of size 5 before setting it. Either way Load ends up as 1.
                    UserDataSource load = userDataSources.Item("Load");
                    try
                    {
                        load.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    UserDataSource load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // This finally releases the collections on both paths, including the one that
                    // added Load.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
                ForecastDataManager manager = new ForecastDataManager("");
                // Initialized from the code string instead of the document, unlike the Before
                // handlers, and LoadData is called with false as its second argument.
                manager.Initialize(forecastCode);
                manager.LoadData(TemporaryForm, false, true);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Refuses the delete when CanDelete returns false; otherwise it sets the Percentage source
        /// to 0 and ignores a missing source. Unlike add and update, the form is unfrozen here in
        /// every case. It is released here only when the delete was refused or failed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ForecastObjectType);
            try
            {
                TemporaryForm.Freeze(true);
                // Uses the one-argument LoadFromForm, while add and update pass true as a second
                // argument.
                TemporaryUdo.LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    return;
                }
                else
                {
                    try
                    {
                        DataSource dataSource = TemporaryForm.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;

                        UserDataSource userDataSource = userDataSources.Item("Percentage");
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
                    catch { }
                }
            }
            catch (Exception exc)
            {
                // An exception refuses the delete, so the finally below releases the form.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // While bubbling is still allowed the delete goes ahead, so the form is kept for
                // OnFormDataDeleteAfter to release. A refused delete releases it now.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// The form of an allowed delete is released here, not in DeleteBefore, so it must stay valid until this event
        /// runs.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs whatever the outcome of the delete; ActionSuccess passes that outcome to
                // the document.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // DeleteBefore has already unfrozen the form, so this call only repeats the
                // unfreeze before the release.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document instead of the TemporaryForm and TemporaryUdo fields, so
        /// a Before/After pair still waiting to finish keeps its state. The grid is filled from the
        /// forecast's code and the percentage is reset.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.ForecastObjectType);
            try
            {
                form.Freeze(true);
                forecast.LoadFromForm(form);
                // The code is read from the form before LoadToFormAfterLoad runs, and the manager
                // loads rows by this value.
                string docEntry = forecast.Code;
                forecast.LoadToFormAfterLoad(form);
                ForecastDataManager manager = new ForecastDataManager("");
                manager.Initialize(docEntry);
                manager.LoadData(form, false, true);
                ForecastDataManager.ResetPercentage(form);
                // A form in view mode stays in view mode. Any other mode is set to OK mode after
                // the loading writes above.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                // Released in every case, because this handler takes the form from
                // businessObjectInfo and passes it to no After event.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Forecast" are handled. Every other
            // form's data events pass through untouched.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
            return result;
        }
    }
}
