/*
 * Checks and refreshes a supplier score card form around SAP Business One data events for add,
 * update, delete and load. Each before-handler builds a score card document from the factory and
 * fills it from the form. It cancels the event through SetBubbleEvent with a translated message
 * when the document's check fails or an exception is thrown. Update is split across two calls:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it depends on the before-handler having run first. After
 * add, update and load, the summary and detail queries of SupplierScoreCardEventHandler are rerun
 * on the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads the form; the finally block
                // unfreezes and releases the form COM object whether the add goes on or is
                // cancelled.
                form.Freeze(true);
                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_SupplierScoreCard);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // own ErrorDescription becomes the message text.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reruns the summary and detail queries on the form once the add has been processed.
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter reads them back, so the form is not released in this
                // handler.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_SupplierScoreCard);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // Errors here only go to the status bar and the error log instead of cancelling,
                // as this handler runs after the update.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The form is put back in OK mode and the "Load" user data source set to "4" only
                // when the update succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when "Load" does not exist yet, so the catch first creates
                        // it as a short number of size 5 and then writes the value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch (System.Exception)
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                // Releases the tempForm stored by OnFormDataUpdateBefore along with the current
                // form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_SupplierScoreCard);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false CanDelete cancels the delete with a fixed message, while unexpected
                // errors cancel it with the exception text.
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created before the try block, so only the later steps fall under its
            // error handling.
            ISupplierScoreCard udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForce_SupplierScoreCard);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // A form in view mode keeps that mode; any other mode is reset to OK after the
                // load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown on the status bar and logged, but the load itself is not
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_OIOP_CODE" are handled; all others pass
            // through untouched.
            bool handled = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
            return handled;
        }
    }
}
