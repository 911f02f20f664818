/*
 * Handles the data events of one form type for supplier score cards. Before add, update and delete
 * it builds a score card object from the form and cancels the event with a translated message when
 * a check returns false or throws. After add, update and load it reruns the summary and details
 * queries through SupplierScoreCardEventHandler. An update spans two calls that share state:
 * OnFormDataUpdateBefore stores the form and score card in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them back, so it relies on the before call having run for the same
 * form. HandleEvent limits all of this to a single form type.
 */
using System;
using CylaLia.ProcessForce.API.Documents.Other.NonConformance;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.ServiceConnection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard

{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_SupplierSC")]
    internal partial class SupplierScoreCardDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        
        /// <summary>
        /// Fills a new score card from the form and lets LoadToFormBeforeAdd check it; a false
        /// result or an exception cancels the add, and the message carries the object's error
        /// description or the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block always unfreezes, so an exception here cannot leave the form
                // frozen.
                form.Freeze(true);

                ISupplierScoreCard udo = (ISupplierScoreCard)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.SupplierScoreCard);
                ((API.Core.UIUDOBean)(object)udo).LoadFromForm(form, true);
                if (!((API.Core.UIUDOBean)(object)udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));

            }
            catch (Exception ex)
            {
                // An exception gets the same translated add-error text as a failed check, and it
                // is also registered with the full exception.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Releases the COM form object, so the form must not be used after this block.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Has no try block, so an exception from the queries reaches the caller.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        /// <summary>
        /// Unlike add and delete, this handler neither freezes nor releases the form, because
        /// tempForm must stay usable in OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Shared fields keep the form and score card for the after-update handler.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ISupplierScoreCard)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.SupplierScoreCard);
                ((API.Core.UIUDOBean)(object)tempUdo).LoadFromForm(tempForm, true);
                if (!((API.Core.UIUDOBean)(object)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Works in two stages: it writes tempUdo back into tempForm and reruns the queries, then
        /// switches to OK mode and sets the "Load" data source when the update succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean)(object)tempUdo).LoadToForm(tempForm);

                // Queries run on businessObjectInfo.CurrentForm, not on tempForm.
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Only this error path unfreezes tempForm; the form is not released here.
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // When the update failed, the form mode and the "Load" value stay unchanged.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Any exception when reading "Load" is taken to mean the data source is
                        // missing, so the catch adds it as a short number of size 5 and sets the
                        // value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }

                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISupplierScoreCard udo = (ISupplierScoreCard)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.SupplierScoreCard);
                ((API.Core.UIUDOBean)(object)udo).LoadFromForm(form, true);
                // A false from CanDelete cancels the deletion with a fixed translated message.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Created outside the try, so a failure here is not caught and the form is never
            // frozen or released.
            ISupplierScoreCard udo = (ISupplierScoreCard)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.SupplierScoreCard);

            try
            {
                form.Freeze(true);
                ((API.Core.UIUDOBean)(object)udo).LoadFromForm(form, true);
                ((API.Core.UIUDOBean)(object)udo).LoadToFormAfterLoad(form);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // View mode is kept as it is; any other mode becomes OK after loading.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // An error here is shown on the status bar and does not cancel the event.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive comparison; every other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
