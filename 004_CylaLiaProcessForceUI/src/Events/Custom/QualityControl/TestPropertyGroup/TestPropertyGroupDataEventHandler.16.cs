/*
 * Checks and refreshes the test property group form around SAP Business One data events. Each
 * handler builds a document object from the form's contents and lets that object check or rewrite
 * the form. An add, update or delete is cancelled before it runs by calling SetBubbleEvent with
 * false and a translated message, whenever the document's check fails or throws. The update pair
 * shares state: the before handler stores the form and document in tempForm and tempUdo, and the
 * after handler writes that same document back to the form, so it relies on the before handler
 * having run first. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from repainting while the document reads and writes its
                // fields, and the finally block unfreezes it even when the check throws.
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPrpGrp);
                (udo as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the message
                // carries the document's ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is logged through ExceptionHandler as
                // well as being shown to the user.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields so OnFormDataUpdateAfter can reuse the same form and
                // document once the update has been written.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPrpGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing here calls SetBubbleEvent, so a failure only shows a status bar message.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPrpGrp);
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides from the loaded document, and false cancels the delete with a
                // fixed message that carries no error detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_TestPrpGrp);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // LoadToFormAfterLoad may have written to the form, so the form is reset to OK
                // mode afterwards, unless it is in view mode, which stays as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only shown in the status bar, and they are neither logged nor
                // used to cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches this string, compared case-sensitively,
            // reach the handlers above.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp");
        }
    }
}
