/*
 * Handles the data events of the DORBEFEN_Forecast form: before an add or update it checks the
 * header fields, loads the rows into a ForecastDataManager, checks row revisions and warehouses,
 * and either refuses the action with a translated message or lets it go ahead. The Before handlers
 * store the form and a new forecast object in the TemporaryForm and TemporaryUdo fields. When a
 * Before handler lets the action through, the matching After handler reads those fields, finishes
 * the work, then unfreezes and releases the form. After a record loads, the row data is read back
 * onto the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.BubbleEventArgs;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Events.DataEvents;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Forecast")]
    internal partial class ForecastDataEventHandler : ApplicationDataEvent
    {

        public ForecastDataEventHandler()
        {

        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure: code, name, start date,
        /// end date, date order, owner, then the row checks through the manager. The save itself
        /// runs only when every check passes.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The form is frozen and kept on the instance; once the checks pass,
            // OnFormDataAddAfter unfreezes and releases it. Each early return below unfreezes first
            // so a refused save does not leave the form frozen.
            bool passed = false;
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new forecast object is created on each call and overwrites whatever the previous
            // event left in TemporaryUdo, so the After handler always sees the object from the
            // latest Before handler.
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ForecastUdo);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }

                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }

                // Rejects an unset start date: default MinValue, MaxValue, or the day-zero value
                // 1899-12-30 that the form can hand back for an empty date field. The day-zero
                // test compares the date part, so it holds under any culture format.
                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }

                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }

                // Equal dates pass this check. For example, a start and end of 1 March are
                // accepted, while a start of 2 March and an end of 1 March are refused.
                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }

                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }
                // The row checks run only after every header check has passed. The manager is
                // initialized from the forecast just read from the form, its range and view are
                // updated from it, and the form rows are then loaded into it.
                ForecastDataManager manager = new ForecastDataManager();
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);
                // CheckRevisions gives -1 when no row fails. Any other value is passed into the
                // translated message as the row that message refers to.
                int ind = manager.CheckRevisions();

                if (ind != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", ind));
                    return;
                }

                ind = manager.CheckWarehouses();
                if (ind != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", ind));
                    return;
                }

                // SaveData is given the forecast only after both row checks pass. The forecast is
                // then written back onto the form so its values are on the form before the add
                // goes ahead.
                manager.SaveData(TemporaryUdo);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                // Setting passed keeps the form referenced and frozen so OnFormDataAddAfter can
                // still use it.
                passed = true;
            }
            catch (System.Exception e)
            {
                // An exception anywhere in the checks or the save refuses the add and shows the
                // exception message. The finally block still releases the form because passed is
                // false.
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                // The form is released only when the add is refused; on success the release waits
                // for OnFormDataAddAfter.
                if (!passed)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess is passed to AfterAdd, so it is told whether the add actually
            // succeeded. In every case the finally block unfreezes and releases the form held
            // since OnFormDataAddBefore.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                return;
            }
            catch (System.Exception e)
            {
                // Errors here are logged and displayed rather than rethrown, because the add has
                // already run by this point.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs the same checks in the same order as OnFormDataAddBefore. It differs only in
        /// writing the forecast back with LoadToFormBeforeUpdate, and it leaves the form frozen and
        /// held for OnFormDataUpdateAfter when every check passes.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // False until every check and the save succeed; the finally block releases the form
            // only while it is false.
            bool passed = false;
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ForecastUdo);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    return;
                }

                if (string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                    return;
                }

                if (TemporaryUdo.U_StartDate == DateTime.MinValue || TemporaryUdo.U_StartDate == DateTime.MaxValue || TemporaryUdo.U_StartDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                    return;
                }

                if (TemporaryUdo.U_EndDate == DateTime.MinValue || TemporaryUdo.U_EndDate == DateTime.MaxValue || TemporaryUdo.U_EndDate.Date == new DateTime(1899, 12, 30))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                    return;
                }

                if (TemporaryUdo.U_StartDate > TemporaryUdo.U_EndDate)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                    return;
                }

                if (string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode))
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                    return;
                }
                ForecastDataManager manager = new ForecastDataManager();
                manager.Initialize(TemporaryUdo);
                manager.UpdateRangeAndView(TemporaryUdo);
                manager.LoadData(TemporaryForm, true, true);

                // As in the add path, -1 means no row failed, and any other value is placed in the
                // message.
                int ind = manager.CheckRevisions();

                if (ind != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", ind));
                    return;
                }

                ind = manager.CheckWarehouses();
                if (ind != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", ind));
                    return;
                }

                // As in the add path, SaveData runs only after both row checks pass, and the
                // forecast is then written back onto the form before the update goes ahead.
                manager.SaveData(TemporaryUdo);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                passed = true;
            }
            catch (System.Exception e)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                if (!passed)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After AfterUpdate runs, the code is read from the forecast object, and that object
            // is then written onto the form. The form's user data sources are then adjusted before
            // the rows are reloaded by code.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                string code = TemporaryUdo.Code;
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                DataSource source = TemporaryForm.DataSources;
                UserDataSources sources = source.UserDataSources;
                try
                {
                    // If the form has no Percentage data source, Item throws and the empty catch
                    // skips the reset, so a missing source does not stop the reload.
                    UserDataSource per = sources.Item("Percentage");
                    try
                    {
                        per.ValueEx = "0";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(per);
                    }
                }
                catch
                {
                }
                try
                {
                    try
                    {
                        // If Item throws because Load does not exist yet, the catch below creates
                        // it, so Load is set to 1 either way.
                        UserDataSource load = sources.Item("Load");
                        try
                        {
                            load.ValueEx = "1";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        // Creates Load as a short number of size 5 the first time this form
                        // reaches this point. Later updates on the same form find it through Item.
                        var load = sources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "1";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(load);
                        }
                    }
                }
                finally
                {
                    // Released whether or not Load had to be created, so the COM references to the
                    // data source collections do not outlive this block.
                    Core.DI.Tools.Memory.ReleaseComObject(sources);
                    Core.DI.Tools.Memory.ReleaseComObject(source);
                }

                // This manager is initialized from the saved code, not from the forecast object,
                // and loads its data after the Percentage and Load values are set.
                ForecastDataManager manager = new ForecastDataManager();
                manager.Initialize(code);
                manager.LoadData(TemporaryForm, false, true);
                return;
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return;
            }
            finally
            {
                // Runs after success or failure alike, ending the freeze begun in
                // OnFormDataUpdateBefore and releasing the form it stored.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// When the delete is allowed, the form is not released here; OnFormDataDeleteAfter
        /// releases it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            bool allowed = false;
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IForecast)UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ForecastUdo);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // A refusal here does not return early, so the finally block below still runs and
                // unfreezes the form.
                if (!TemporaryUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                }
                else
                {
                    // allowed is set before the Percentage reset, and that reset's empty catch
                    // swallows any error. A form without a Percentage source can therefore still
                    // be deleted.
                    allowed = true;
                    try
                    {
                        DataSource source = TemporaryForm.DataSources;
                        UserDataSources sources = source.UserDataSources;
                        UserDataSource per = sources.Item("Percentage");
                        try
                        {
                            per.ValueEx = "0";
                        }
                        finally
                        {
                            // The data source, the collection and the item are released together
                            // here. If Item throws, the empty catch is reached without releasing
                            // the data source and the collection fetched before it.
                            Core.DI.Tools.Memory.ReleaseComObject(per);
                            Core.DI.Tools.Memory.ReleaseComObject(sources);
                            Core.DI.Tools.Memory.ReleaseComObject(source);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions from LoadFromForm or CanDelete refuse the delete. allowed is still
                // false at that point, so the form is released in finally.
                this.SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                // Unlike the add and update paths, the form is unfrozen here on every outcome.
                // OnFormDataDeleteAfter unfreezes it again, and that has no further effect.
                TemporaryForm.Freeze(false);
                if (!allowed)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete is told through ActionSuccess whether the delete succeeded. The finally
            // block releases the form that OnFormDataDeleteBefore kept when the delete was
            // allowed.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                return;
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works on local variables only and never touches TemporaryForm or TemporaryUdo, so a
            // load does not disturb the state an add, update or delete is holding.
            var form = businessObjectInfo.CurrentForm;
            var temp = (IForecast)UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.ForecastUdo);
            try
            {
                form.Freeze(true);
                (temp as API.Core.UIUDOBean).LoadFromForm(form);
                // The code is taken from the form before LoadToFormAfterLoad, and the manager is
                // initialized from it to reload the rows of the record just opened.
                var code = temp.Code;
                (temp as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                ForecastDataManager manager = new ForecastDataManager();
                manager.Initialize(code);
                manager.LoadData(form, false, true);
                // Runs after LoadData, so the Percentage reset comes after the rows have been
                // loaded onto the form.
                ForecastDataManager.ResetPercentage(form);
                // A form in view mode keeps that mode. Any other mode is set to OK mode once the
                // values have been written, so the record just loaded is shown in OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                return;
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return;
            }
            finally
            {
                // The local form is always unfrozen and released here, whether the load succeeded
                // or an error was displayed.
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only the DORBEFEN_Forecast form type is handled; other forms raising data events are
        /// skipped.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }

}
