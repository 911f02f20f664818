/*
 * Handles the data events of the supplier score card form. Before add, update and delete, it
 * builds an ISupplierScoreCard document from the form's contents and lets that document check or
 * prepare the form. When a check fails or throws, it calls SetBubbleEvent(false, ...) with a
 * translated message. After add, update and load, it runs
 * SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries on the form. The update pair
 * shares the tempForm and tempUdo fields, so the before handler must run first, and the after
 * handler clears tempForm. Most handlers freeze the form while they work and release the COM
 * reference in a finally block.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Documents.Other;
using CylaLia.ProcessForce.Models.Other;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes its fields, and the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                var supplierScoreCard = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSCO) as ISupplierScoreCard;
                // LoadFromForm has to run first so the document holds the entered data before
                // LoadToFormBeforeAdd checks it. On false, the document's ErrorDescription becomes
                // part of the add error message.
                supplierScoreCard.LoadFromForm(form);
                if (!supplierScoreCard.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", supplierScoreCard.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception is handled like a failed check, and it is also registered with the
                // message shown to the user.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, showMessage: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals so that
                // OnFormDataUpdateAfter can write this same document back. They are not released
                // here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSCO) as ISupplierScoreCard;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, showMessage: true, exception: e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document built in OnFormDataUpdateBefore back into the kept form,
                // then reruns the summary and detail queries.
                tempUdo.LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                // The form is unfrozen here because the exception skips the normal flow. Errors at
                // this stage are only shown on the status bar and registered, with no
                // SetBubbleEvent call.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showMessage: true, exception: e);
            }
            // As in the other handlers, this form reference and the kept form are passed to
            // Memory.ReleaseComObject once the update is finished.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the "Load" user
                // data source to "4".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // Item throws when no "Load" data source exists yet. Any exception from it
                        // is treated that way, so the source is created as a short number of size
                        // 5 and then set.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                // The null check and reset mean the kept form is released once, and a later update
                // cannot reuse a reference that has already been released.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);
                ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSCO) as ISupplierScoreCard;
                supplierScoreCard.LoadFromForm(form);

                // A false result from CanDelete cancels with a fixed translated message that does
                // not include ErrorDescription.
                if (!supplierScoreCard.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, showMessage: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OSCO) as ISupplierScoreCard;
            try
            {
                form.Freeze(true);
                supplierScoreCard.LoadFromForm(form);
                supplierScoreCard.LoadToFormAfterLoad(form);

                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // View mode is left as it is. Any other mode becomes OK mode after loading, so the
                // freshly loaded record counts as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are shown on the status bar and registered. The finally block still
                // unfreezes and releases the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, showMessage: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type is "DORBEFEN_SupplierSC" reach this handler, matching the
            // form the class is registered for.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SupplierSC";
        }
    }
}
