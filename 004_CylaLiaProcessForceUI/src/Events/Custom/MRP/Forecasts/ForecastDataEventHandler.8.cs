/*
 * Checks and saves forecast documents around the add, update, delete and load data events of a
 * forecast form. Each Before handler reads the form into a new forecast document and validates it
 * in a fixed order. For add and update it then uses ForecastDataManager to load the grid rows,
 * check them and save them. The first failure cancels the action through SetBubbleEvent. The
 * Before handlers keep the form and document in TemporaryForm and TemporaryUdo. The matching After
 * handler reads those fields to finish the document, unfreeze the form and release it, so each
 * After relies on its Before having run first.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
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
    internal partial class ForecastDataEventHandler : ApplicationDataEvent
    {
        public ForecastDataEventHandler() :
            base()
        {
        }

        /// <summary>
        /// Runs these checks in order: code, name, start date, end date, start not after end, and
        /// owner. The first check that fails cancels the add with its own translated message, so
        /// only one problem is reported per attempt. If every check passes, the grid data is
        /// loaded, checked for revisions and then warehouses, and saved. On that path the form is
        /// left frozen, and OnFormDataAddAfter unfreezes it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field so that OnFormDataAddAfter can unfreeze and release the same
                // form object after the add.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new forecast document is created on every add, replacing whatever an earlier
                // event left in the field. OnFormDataAddAfter calls AfterAdd on this instance.
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(objectType: ObjectTypes.Forecast);

                try
                {
                    // The freeze stops redrawing while values are read and written back. On
                    // success it stays frozen until the After handler runs.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    if (!(string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode)))
                    {
                        if (!string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                        {
                            // A start date counts as not defined when it is MinValue, MaxValue or
                            // the fixed sentinel date. The sentinel is compared as invariant
                            // yyyy-MM-dd text, so the culture of the client cannot change the
                            // outcome.
                            if ((TemporaryUdo.U_StartDate != DateTime.MinValue && TemporaryUdo.U_StartDate != DateTime.MaxValue && TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) != "1899-12-30"))
                            {
                                // The end date uses the same three unset values as the start date,
                                // but reports a separate end-date message.
                                if (TemporaryUdo.U_EndDate != DateTime.MinValue && TemporaryUdo.U_EndDate != DateTime.MaxValue && TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) != "1899-12-30")
                                {
                                    // Equal dates pass, so a one-day forecast with start and end
                                    // on the same day is accepted. A start on the 10th with an end
                                    // on the 5th fails here with the StartDateIsInvalid message.
                                    if (TemporaryUdo.U_StartDate <= TemporaryUdo.U_EndDate)
                                    {
                                        if (!(string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode)))
                                        {

                                            // The manager is built with an empty string, then
                                            // given the document through Initialize and
                                            // UpdateRangeAndView before LoadData.
                                            // OnFormDataUpdateBefore uses the same sequence.
                                            var Manager = new ForecastDataManager("");
                                            Manager.Initialize(TemporaryUdo);
                                            Manager.UpdateRangeAndView(TemporaryUdo);
                                            // Both flags are true here. The load and update After
                                            // handlers pass false as the first flag.
                                            Manager.LoadData(TemporaryForm, true, true);
                                            // CheckRevisions returns -1 when every row is
                                            // acceptable; otherwise it returns the row that is put
                                            // into the message. Warehouses are checked only after
                                            // all revisions pass.
                                            var wrongRevisionRow = Manager.CheckRevisions();

                                            if (wrongRevisionRow == -1)
                                            {
                                                var WrongWarehouseRow = Manager.CheckWarehouses();
                                                if (WrongWarehouseRow == -1)
                                                {
                                                    // Saving the grid data comes first.
                                                    // LoadToFormBeforeAdd then writes the document back
                                                    // into the form before the add goes ahead.
                                                    Manager.SaveData(TemporaryUdo);
                                                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                                                }
                                                else
                                                {
                                                    // Each failing branch unfreezes the form itself,
                                                    // because a cancelled add never reaches
                                                    // OnFormDataAddAfter, where the unfreeze would
                                                    // otherwise happen.
                                                    TemporaryForm.Freeze(false);
                                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", WrongWarehouseRow));
                                                }
                                            }
                                            else
                                            {
                                                TemporaryForm.Freeze(false);
                                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", wrongRevisionRow));
                                            }
                                        }
                                        else
                                        {
                                            TemporaryForm.Freeze(false);
                                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                                        }
                                    }
                                    else
                                    {
                                        TemporaryForm.Freeze(false);
                                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                                    }
                                }
                                else
                                {
                                    TemporaryForm.Freeze(false);
                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                                }
                            }
                            else
                            {
                                TemporaryForm.Freeze(false);
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                            }
                        }
                        else
                        {
                            TemporaryForm.Freeze(false);
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                        }
                    }
                    else
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown inside the manager, cancels the add and
                    // shows the raw exception text instead of a translated message.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // A cancelled add raises no After event, so the form is released here.
                    if (!GetBubbleEvent())
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the same exception with its stack trace unchanged.
                throw;
            }
        }

        /// <summary>
        /// Finishes the document from the add with the success flag the event reports. Errors are
        /// registered and displayed rather than rethrown. The finally block always unfreezes and
        /// releases the form kept by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // The return inside the try still runs the finally block, so the form is
                    // released on this path too.
                    return;
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore check for check, with the same messages. Only the final
        /// write-back differs: it uses LoadToFormBeforeUpdate. On success the form stays frozen for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept for OnFormDataUpdateAfter, which reloads this same form and then releases
                // it.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(objectType: ObjectTypes.Forecast);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    if (!(string.IsNullOrEmpty(TemporaryUdo.U_ForecastCode)))
                    {
                        if (!string.IsNullOrEmpty(TemporaryUdo.U_ForecastName))
                        {
                            if ((TemporaryUdo.U_StartDate != DateTime.MinValue && TemporaryUdo.U_StartDate != DateTime.MaxValue && TemporaryUdo.U_StartDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) != "1899-12-30"))
                            {
                                if (TemporaryUdo.U_EndDate != DateTime.MinValue && TemporaryUdo.U_EndDate != DateTime.MaxValue && TemporaryUdo.U_EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) != "1899-12-30")
                                {
                                    if (TemporaryUdo.U_StartDate <= TemporaryUdo.U_EndDate)
                                    {
                                        if (!(string.IsNullOrEmpty(TemporaryUdo.U_OwnerCode)))
                                        {
                                            // Same manager sequence as for an add: initialise with
                                            // the document, update the range and view, load the
                                            // rows, check revisions and then warehouses.
                                            var Manager = new ForecastDataManager("");
                                            Manager.Initialize(TemporaryUdo);
                                            Manager.UpdateRangeAndView(TemporaryUdo);
                                            Manager.LoadData(TemporaryForm, true, true);
                                            var wrongRevisionRow = Manager.CheckRevisions();
                                            if (wrongRevisionRow == -1)
                                            {
                                                var WrongWarehouseRow = Manager.CheckWarehouses();
                                                if (WrongWarehouseRow == -1)
                                                {
                                                    // The grid rows are saved before the document is
                                                    // written back into the form for the update.
                                                    Manager.SaveData(TemporaryUdo);
                                                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                                                }
                                                else
                                                {
                                                    TemporaryForm.Freeze(false);
                                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastWarehouseForRowIsNotDefined", WrongWarehouseRow));
                                                }
                                            }
                                            else
                                            {
                                                TemporaryForm.Freeze(false);
                                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastRevisionForRowIsNotDefined", wrongRevisionRow));
                                            }
                                        }
                                        else
                                        {
                                            TemporaryForm.Freeze(false);
                                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastOwnerCodeIsNotDefined"));
                                        }
                                    }
                                    else
                                    {
                                        TemporaryForm.Freeze(false);
                                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsInvalid"));
                                    }
                                }
                                else
                                {
                                    TemporaryForm.Freeze(false);
                                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_EndDateIsNotDefined"));
                                }
                            }
                            else
                            {
                                TemporaryForm.Freeze(false);
                                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_StartDateIsNotDefined"));
                            }
                        }
                        else
                        {
                            TemporaryForm.Freeze(false);
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastNameIsNotDefined"));
                        }
                    }
                    else
                    {
                        TemporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Forecast_ForecastCodeIsNotDefined"));
                    }
                }
                catch (Exception ex)
                {
                    // An exception cancels the update with its raw message and unfreezes the form,
                    // which no After event will do.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // A cancelled update raises no After event, so the form is released here.
                    if (!GetBubbleEvent())
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the update the form is refreshed. The document completes with the success flag and
        /// is loaded back into the form. Percentage is set to 0 and Load to 1, and the grid rows
        /// are reloaded by document code. Errors are displayed, and the form is always unfrozen and
        /// released.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The code is read after AfterUpdate and before the form reload, and the grid
                    // reload further down uses it.
                    var Code = TemporaryUdo.Code;
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    var DataSources = TemporaryForm.DataSources;
                    var UserDataSources = DataSources.UserDataSources;
                    // If the Percentage data source cannot be found or set, the empty catch skips
                    // it and the rest of the refresh still runs.
                    try
                    {
                        var dataSource = UserDataSources.Item("Percentage");
                        try { dataSource.ValueEx = "0"; }
                        finally { Core.DI.Tools.Memory.ReleaseComObject(dataSource); }
                    }
                    catch { }
                    try
                    {
                        // If looking up Load throws, the handler adds it as a short number of size
                        // 5 and then sets it to 1. Either way Load holds 1 afterwards.
                        try
                        {
                            var Source = UserDataSources.Item("Load");
                            try { Source.ValueEx = "1"; }
                            finally { Core.DI.Tools.Memory.ReleaseComObject(Source); }
                        }
                        catch
                        {
                            var Source = UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                            try { Source.ValueEx = "1"; }
                            finally { Core.DI.Tools.Memory.ReleaseComObject(Source); }
                        }
                    }
                    finally
                    {
                        // The collection wrappers are released whichever branch set Load.
                        Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                    }

                    var Manager = new ForecastDataManager("");
                    // Here Initialize receives only the code rather than the whole document, and
                    // LoadData gets false as its first flag.
                    Manager.Initialize(Code);
                    Manager.LoadData(TemporaryForm, false, true);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Runs whether the refresh succeeded or not, ending the hold on the form that
                    // began in OnFormDataUpdateBefore.
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the form into a new document without the extra argument used for add and update,
        /// then asks it whether it can be deleted. If it can, Percentage is set to 0, with errors
        /// ignored, and the delete goes ahead. Otherwise the delete is cancelled with a translated
        /// message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(objectType: ObjectTypes.Forecast);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    // Deletion depends entirely on the document's CanDelete answer. No field
                    // checks like those for add or update are done here.
                    if ((TemporaryUdo as API.Core.IUDOBean).CanDelete())
                    {
                        try
                        {
                            var DataSources = TemporaryForm.DataSources;
                            var UserDataSources = DataSources.UserDataSources;
                            var dataSource = UserDataSources.Item("Percentage");
                            try
                            {
                                dataSource.ValueEx = "0";
                            }
                            finally
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                                Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                                Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // A refusal cancels the delete, and the finally block below then releases
                        // the form.
                        base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Forecast_CannotDeleteThisEntry"));
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the delete, using the raw exception message.
                    base.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, this handler unfreezes the form itself on every path.
                    // A refused delete raises no After event, so the form is released here;
                    // otherwise it is released later, in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Finishes the document from the delete with the success flag the event reports. Errors
        /// are displayed, not rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore; this call unfreezes
                    // it again before the release.
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses a local form and document instead of TemporaryForm and TemporaryUdo, so it neither
        /// needs nor changes what a Before handler stored.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                API.Documents.MRP.Forecast.IForecast temporarUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(objectType: ObjectTypes.Forecast);
                
                try
                {
                    form.Freeze(true);
                    temporarUDO.LoadFromForm(form);
                    // The code is taken from the form-loaded document before LoadToFormAfterLoad
                    // runs, and the grid data is then loaded for that code.
                    var DocumentCode = temporarUDO.Code;
                    temporarUDO.LoadToFormAfterLoad(form);

                    ForecastDataManager Manager = new ForecastDataManager("");
                    // Same reload as after an update: initialise by code, then load rows with
                    // false as the first flag.
                    Manager.Initialize(DocumentCode);
                    Manager.LoadData(form, false, true);
                    // Percentage is reset through the manager's static helper here. The update
                    // path sets the data source directly instead.
                    ForecastDataManager.ResetPercentage(form);
                    // After the grid rows are loaded, any form not in view mode is switched to OK
                    // mode. A form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is released here because no later event in this handler uses it.
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The == comparison is ordinal and case-sensitive, so a form type that differs only in
        /// letter case is not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_Forecast form type are handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Forecast";
            }
            catch (Exception ex)
            {
                // Any exception from reading the form type is rethrown unchanged.
                throw;
            }
        }
    }
}
