/*
 * Checks and syncs Inspector Group form data around add, update, delete and load events. Each
 * handler builds a new Inspector Group document from the factory, fills it from the form, and then
 * runs a check or writes values back to the form. In the before-events, a failed check or an
 * exception calls SetBubbleEvent(false, message), which cancels the action with a translated
 * message. Update is split across two events that share the tempForm and tempUdo fields, so
 * update-before must run before update-after.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectorGrp")]
    class InspectorGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Copies the form into a new document and passes the form to LoadToFormBeforeAdd. If that
        /// returns false, the add is cancelled with the document's ErrorDescription in the message.
        /// If it returns true, the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A fresh document is created for each event, so no document state carries over
                // from earlier events in this handler.
                IInspectorGroup InspectorGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InspectorGroup);
                (InspectorGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(InspectorGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", InspectorGroup.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and it is registered with ExceptionHandler
                // as well as being shown through the bubble-event message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is a local here, so it is unfrozen and released on every path, whether
                // the add succeeds, is cancelled or throws.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Builds the document from the form and runs LoadToFormBeforeUpdate. A false result
        /// cancels the update and reports the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals so the update-after
                // handler can reuse them. The form is released here only when the update is
                // cancelled, because that later handler still needs it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InspectorGroup);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update in the same way as a failed check.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The field is cleared after release, so update-after never receives a form that
                // has already been released here.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Writes the document kept by update-before back onto the form through LoadToForm, then
        /// unfreezes the form. The finally block releases tempForm and sets it to null on every
        /// path, while tempUdo is left as it is.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // This is an after-event, so an error is only shown on the status bar and
                // registered. No bubble event is set, and the update stays in place.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Fills a new document from the form and asks CanDelete. A false result cancels the delete
        /// with a fixed message that carries no detail from the document.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorGroup InspectorGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InspectorGroup);
                (InspectorGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!InspectorGroup.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // Unlike a refused delete, an exception puts its own message into the delete-error
                // text.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the form's values go into a document, and LoadToFormAfterLoad then
        /// writes the document back onto the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorGroup InspectorGroup = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.InspectorGroup);
                (InspectorGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (InspectorGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode, and any other mode becomes OK mode once the
                // load is finished.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered but not cancelled, because this is an
                // after-event.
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
            // Only forms of type DORBEFEN_InspectorGrp are handled here. The same string is used in
            // the EnableEvent attribute, and both must change together.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
