/*
 * Runs the Trade bean's checks and side effects around add, update, delete and load of
 * DORBEFEN_Trade forms. Each Before handler stores the form and a fresh Trade bean in
 * TemporaryForm and TemporaryUdo, freezes the form, and lets the bean read it. On success the form
 * stays frozen and held, so the matching After handler can pass ActionSuccess to the same bean and
 * then unfreeze and release the form. A failing Before handler cancels the event with a message.
 * Load uses its own local bean and finishes within one call.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    /// <summary>
    /// Handles data events for forms of type DORBEFEN_Trade; HandleEvent applies the same type filter.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Trade")]
    class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The form and bean are kept in shared fields because OnFormDataAddAfter works on
            // both, so this handler must run before its After counterpart.
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_Trade);

            try
            {
                // On success the form remains frozen, and OnFormDataAddAfter unfreezes it.
                // LoadFromForm takes the extra true argument here and in the update handler, but
                // not in delete or load.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);

            }
            catch (Exception ex)
            {
                // On failure this handler unfreezes and releases the form itself and cancels the
                // add with the exception text.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            // AfterAdd receives ActionSuccess whether the add worked or not. Errors are shown
            // rather than rethrown, and the finally always unfreezes and releases the form.
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_Trade);

            try
            {
                // This follows the same pattern as add: the form stays frozen on success and is
                // released by OnFormDataUpdateAfter.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// After a successful update, the bean refreshes the form and sets the "Load" user data
        /// source to 2.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // After a failed update nothing is reloaded, but the finally below still unfreezes
                // and releases the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;

                try
                {
                    try
                    {
                        // If Item throws, the catch creates Load as a short number of size 5 and
                        // sets the same value, so either path ends with Load holding 2.
                        var ads = uds.Item("Load");
                        try
                        {
                            ads.ValueEx = "2";
                        }
                        finally
                        {
                            // Each data source wrapper is released in its own finally, innermost
                            // first.
                            Memory.ReleaseComObject(ads);
                        }

                    }
                    catch
                    {
                        var ads = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            ads.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ads);
                        }

                    }
                }
                finally
                {
                    // The collections are released after the data source obtained from them.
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete uses the same shared fields so OnFormDataDeleteAfter can reach the bean and
            // form.
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_Trade);

            try
            {
                // Unlike add and update, LoadFromForm is called here without the extra flag.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // When the bean refuses deletion, the event is cancelled with a translated message
                // that includes the record's Code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is always unfrozen, but it is released here only when the delete was
                // cancelled. A delete that goes ahead keeps the form for OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete gets ActionSuccess, and then the form is unfrozen and released, ending
            // the hold that began in OnFormDataDeleteBefore.
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var SAPForm = businessObjectInfo.CurrentForm;
            // Load uses a local bean instead of the shared fields, since no later handler reads
            // it.
            ITrade UDOBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_Trade);

            try
            {

                SAPForm.Freeze(true);
                ((UIUDOBean)UDOBean).LoadFromForm(SAPForm);
                ((UIUDOBean)UDOBean).LoadToFormAfterLoad(SAPForm);
                // View mode is left as it is; any other mode is switched to OK mode after the bean
                // has filled the form.
                if (SAPForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    SAPForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are displayed rather than rethrown, and the form is still unfrozen
                // and released below.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                SAPForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(SAPForm);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly equals DORBEFEN_Trade are handled; the
            // comparison is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";

        }
    }
}
