/*
 * Handles the add, update, delete and load data events for forms whose type is "DORBEFEN_Trade",
 * moving values between the form and a Trade object made by UdoFactoryClass. Each "before" handler
 * for add, update and delete saves the form and a new Trade object in the shared TemporaryForm and
 * TemporaryUdo fields, and the matching "after" handler reads those fields, so the before call
 * must run first on the same instance. A failure in a before handler cancels the action through
 * SetBubbleEvent with the error message, while a failure in an after handler is registered and
 * displayed. For add and update, the form stays frozen from a successful before handler until the
 * after handler unfreezes and releases it.
 */
using System;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgument;
using CylaLia.ProcessForce.API.Concrete.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Factory.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [EnableEvent("DORBEFEN_Trade")]
    partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler() : base() { }

        /// <summary>
        /// Reads the form into a new Trade object, passing true as the second argument, and lets
        /// the object write back the values the add needs. On success the form is left frozen and
        /// unreleased, because OnFormDataAddAfter still uses it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new object is made for every add, replacing whatever the previous event left
                // in the field.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // The add is cancelled here with the message, so the form is unfrozen and
                    // released at once instead of in the after handler.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, so an error raised before the inner try, such as reading the
                // form or creating the object, reaches the caller with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Passes the add's outcome to the saved object. Whatever happens, the finally block
        /// unfreezes and releases the form that the before handler kept.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works the same way as the add-before handler, except that the object writes back values
        /// through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false,ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the update's outcome to the saved object. After a success it reloads the form
        /// from the object and marks the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The return still passes through the outer finally, so after a failed update
                    // the form is unfrozen and released without being reloaded.
                    if (!businessObjectInfo.ActionSuccess)
                        return;
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    var ds = TemporaryForm.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        // Item throws when the form has no "Load" source. The catch below then
                        // adds one as a short number of size 5 and sets the same value.
                        var dsItem = uds.Item("Load");
                        try
                        {
                            // Sets the "Load" user data source to "2" after a successful update, so
                            // that code reading the flag can tell a load caused by an update apart
                            // from other loads.
                            dsItem.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsItem);
                        }
                    }
                    catch
                    {
                        var dsItem = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dsItem.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsItem);
                        }
                    }
                    finally
                    {
                        // The data source collections are released even when setting the value
                        // fails.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete with a translated message that includes the object's Code when
        /// CanDelete returns false. Here LoadFromForm is called without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry",TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // The form is released only when the delete was cancelled. Otherwise it is
                    // kept for OnFormDataDeleteAfter, which releases it.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete's outcome to the object saved by the before handler, then unfreezes
        /// and releases the saved form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses local variables instead of the shared fields, so a load does not disturb an add,
        /// update or delete that is in progress. After the object writes its values back, the form
        /// is set to OK mode unless it is in view mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                ITrade tUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    form.Freeze(true);
                    (tUdo as UIUDOBean).LoadFromForm(form);
                    (tUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    if (form.Mode!=BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_Trade" exactly, the same name given
        /// in the EnableEvent attribute. The comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_Trade");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
