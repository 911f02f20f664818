/*
 * Runs the data events of forms of type "DORBEFEN_Trade" through a trade document for add, update,
 * delete and load. Each "Before" handler stores the current form in TemporaryForm and a new trade
 * document in TemporaryUdo, freezes the form and copies its data into the document. The matching
 * "After" handler uses those same fields, so it depends on its "Before" call having run first on
 * this instance. It reports the action's success to the document, then unfreezes and releases the
 * form. Errors before an action cancel it through SetBubbleEvent; errors after it are registered
 * and displayed, because the action has already happened.
 */
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_Trade")]
    internal class TradeDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public TradeDataEventHandler()
        {
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field so that OnFormDataAddAfter can unfreeze and release it,
            // since on success it stays frozen between the two calls.
            TemporaryForm = businessObjectInfo.CurrentForm;

            // A new document is created for each add, so no loaded state carries over from an
            // earlier action on this handler.
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pmTrade);
            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the add is cancelled, so the form is unfrozen and released here
                // instead of waiting for the after-add handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Errors here cannot cancel the add, which has already run, so they are only
                // registered and shown.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The finally block unfreezes and releases the form frozen in OnFormDataAddBefore,
                // even when AfterAdd throws.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Follows the same pattern as the add handler, but prepares the form with
            // LoadToFormBeforeUpdate.
            TemporaryForm = businessObjectInfo.CurrentForm;

            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pmTrade);
            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // After a failed update the document is told of the failure, but the form is not
                // refreshed and the "Load" value is not set.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                // The data source collections are held in variables so that each COM wrapper can
                // be released in the finally block.
                var dss = TemporaryForm.DataSources;
                var uds = dss.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no "Load" user data source yet, and the
                        // catch below then creates it.
                        var loadDS = uds.Item("Load");
                        try
                        {
                            loadDS.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDS);
                        }
                    }
                    catch
                    {
                        // Creates "Load" as a short number of size 5, then sets it to the same
                        // value as the branch above.
                        var loadDS = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadDS.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDS);
                        }
                    }
                }
                finally
                {
                    // The collections are released in the reverse order they were taken, whichever
                    // branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dss);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pmTrade);
            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // If the document refuses deletion, the delete is cancelled with a translated
                // message that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The delete handler unfreezes the form here in every case, unlike the add and
                // update handlers.
                TemporaryForm.Freeze(false);
                // The form is released only when the delete is cancelled. When the delete goes
                // ahead, it stays in TemporaryForm for OnFormDataDeleteAfter to release.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call leaves it
                // unchanged before the release.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load uses locals instead of the shared fields, because no paired before-load handler
            // sets them.
            Form oForm = businessObjectInfo.CurrentForm;
            ITrade oTempMach = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pmTrade);

            try
            {
                oForm.Freeze(true);

                (oTempMach as ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                (oTempMach as ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
                // After the document writes to the form, any form not in view mode is put back
                // into OK mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        [Log(LogLevel.Debug, MemberLogging = MemberLoggingOptions.All)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only form type "DORBEFEN_Trade" is handled, the same identifier given to the
            // EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Trade");
        }
    }
}
