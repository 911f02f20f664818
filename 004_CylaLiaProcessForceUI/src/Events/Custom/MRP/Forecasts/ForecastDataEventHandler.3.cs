/*
 * Checks and saves forecast documents when a form of type DORBEFEN_Forecast is added, updated,
 * deleted or loaded. Each Before handler copies the form into a new forecast document object, runs
 * field checks and per-row checks through a ForecastDataManager, and cancels the event with a
 * translated message on the first failure. The TemporaryForm and TemporaryUdo members set in a
 * Before handler are read again by the matching After handler. That handler reports the outcome to
 * the document, unfreezes the form and releases its COM object. The load handler uses local
 * variables, so it does not touch the state shared by those pairs.
 */
using System;
using System.Data.SqlClient;

using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.MRP.PlannedOrder;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.Core.Controls;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.WinForm;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using LoadForm = CylaLia.Core.Controls.LoadForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler() { }

        /// <summary>
        /// Runs before the add is committed. A new forecast document is built on every call and
        /// kept in TemporaryUdo so that OnFormDataAddAfter can report the result to the same
        /// object.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.forecast);

            try
            {
                // The form stays frozen from here until the event is cancelled below or
                // OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                // The checks run in a fixed order: code, name, start date, end date, date order,
                // owner. The first failure unfreezes the form, cancels the event with its message
                // and returns, so later checks are not reached.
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

                // A date counts as missing when it is MinValue, MaxValue, or when its date part
                // is 30 December 1899, whatever the current culture.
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

                // The comparison is strict, so a start date equal to the end date passes. Only a
                // start date later than the end date is rejected.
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


                // The manager calls depend on this order. Initialize and UpdateRangeAndView set it
                // up from the document, LoadData reads the form, and only then can the row checks
                // and SaveData work on that data.
                ForecastDataManager Manager = new ForecastDataManager("");

                Manager.Initialize(TemporaryUdo);

                Manager.UpdateRangeAndView(TemporaryUdo);

                Manager.LoadData(TemporaryForm, true, true);

                // A return of -1 means every row passed. Any other value, for example 3, is
                // formatted into the translated message and the add is cancelled.
                int Revision = Manager.CheckRevisions();
                if (Revision != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", Revision));
                    return;
                }

                int Warehouse = Manager.CheckWarehouses();
                if (Warehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", Warehouse));
                    return;
                }

                // SaveData runs before the add is committed and only after both row checks return
                // -1. The document is then written back to the form for the add.
                Manager.SaveData(TemporaryUdo);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, and the exception text becomes the message
                // shown to the user.
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // When the event goes ahead, the form is neither released nor unfrozen here,
                // because OnFormDataAddAfter still uses it. It is released here only when the add
                // was cancelled.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the add outcome to the document kept by OnFormDataAddBefore. The finally block
        /// unfreezes and releases that handler's form whether or not AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
        /// Uses the same checks, manager sequence and form release rule as OnFormDataAddBefore. The
        /// only difference is that the document is written back with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.forecast);

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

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


                ForecastDataManager Manager = new ForecastDataManager("");

                Manager.Initialize(TemporaryUdo);

                Manager.UpdateRangeAndView(TemporaryUdo);

                Manager.LoadData(TemporaryForm, true, true);

                // A return of -1 means every row has a revision. Any other number goes into the
                // message and cancels the update.
                int Revision = Manager.CheckRevisions();
                if (Revision != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", Revision));
                    return;
                }

                int Warehouse = Manager.CheckWarehouses();
                if (Warehouse != -1)
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", Warehouse));
                    return;
                }

                // Data is saved only after every check has passed. Any exception before this point
                // leaves it unsaved.
                Manager.SaveData(TemporaryUdo);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update, refreshes the form from the stored document, resets the user data
        /// sources and reloads the forecast data by its code.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // The code is read before LoadToForm and the data-source changes, and is used
                // later to initialize a new manager.
                string ForecastCode = TemporaryUdo.Code;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                SAPbouiCOM.DataSource DataSources = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources UserDataSources = DataSources.UserDataSources;
                try
                {
                    // If "Percentage" cannot be read or set, the empty catch below ignores it and
                    // the rest of the refresh continues.
                    SAPbouiCOM.UserDataSource PercentageSource = UserDataSources.Item("Percentage");
                    try
                    {
                        PercentageSource.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(PercentageSource);
                    }
                }
                catch { }

                try
                {
                    try
                    {
                        // Sets "Load" to 1. If Item throws, the catch creates the source as a
                        // short number of size 5 and sets that to 1.
                        SAPbouiCOM.UserDataSource LoadSource = UserDataSources.Item("Load");
                        try
                        {
                            LoadSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(LoadSource);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource AddedLoadSource = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            AddedLoadSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(AddedLoadSource);
                        }
                    }
                }
                finally
                {
                    // Both collections are released even if adding "Load" throws. The exception
                    // then reaches the outer catch and is reported.
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(DataSources);
                }

                ForecastDataManager ForecastDataManager = new ForecastDataManager("");
                // Initialized by code, not from TemporaryUdo. This handler passes false as the
                // second LoadData argument, while the Before handlers pass true.
                ForecastDataManager.Initialize(ForecastCode);

                ForecastDataManager.LoadData(TemporaryForm, false, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form held since
                // then.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete when the document says it cannot be deleted. Otherwise it resets
        /// "Percentage" and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.forecast);

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // This branch does not unfreeze the form itself, because the finally block below
                // always does so for this handler.
                if (!TemporaryUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    return;
                }

                try
                {
                    // Errors while resetting "Percentage" are ignored by the empty catch and never
                    // cancel the delete.
                    SAPbouiCOM.DataSource DataSources = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources UserDataSources = DataSources.UserDataSources;
                    SAPbouiCOM.UserDataSource PercentageSource = UserDataSources.Item("Percentage");
                    try
                    {
                        PercentageSource.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(PercentageSource);
                        Memory.ReleaseComObject(UserDataSources);
                        Memory.ReleaseComObject(DataSources);
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike the add and update handlers, this one always unfreezes here. The form is
                // released only when the delete was cancelled, since OnFormDataDeleteAfter
                // releases it otherwise.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete outcome to the document kept by OnFormDataDeleteBefore, then unfreezes
        /// and releases that handler's form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);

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
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            // These locals hide the TemporaryForm and TemporaryUdo members, so a load never
            // replaces the state held between an add, update or delete Before handler and its
            // After handler.
            SAPbouiCOM.Form TemporaryForm = businessObjectInfo.CurrentForm;

            IForecast TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.forecast);

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // The code is read from the form data before LoadToFormAfterLoad writes back, and
                // it selects the data the manager loads.
                var Code = TemporaryUdo.Code;
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(TemporaryForm);
                ForecastDataManager ForecastDataManager = new ForecastDataManager("");
                ForecastDataManager.Initialize(Code);

                ForecastDataManager.LoadData(TemporaryForm, false, true);

                // Runs after LoadData, so the percentage is reset on the data just loaded.
                ForecastDataManager.ResetPercentage(TemporaryForm);

                // A form in view mode keeps that mode. Any other mode is set to OK mode after the
                // load.
                if (TemporaryForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    TemporaryForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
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
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events for the "DORBEFEN_Forecast" form type are processed by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
        }
    }
}
