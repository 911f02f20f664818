/*
 * Handles SAP Business One form data events for the inspection level form. Before add, update and
 * delete, it builds an inspection level document from the form's contents and cancels the
 * operation when validation or the delete check fails. After load, the document writes its values
 * back to the form. HandleEvent limits all of this to forms whose FormTypeEx matches the same key
 * given to EnableEvent. Update is split across two calls: the before-update handler stores the
 * form and document in tempForm and tempUdo, and the after-update handler reuses and then releases
 * them, so those two calls must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using SapTools = CylaLia.Core.UI.Tools;
using Tools = CylaLia.Core.DI.Tools;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IInspectionLevel udo;
            try
            {
                form.Freeze(true);
                // A new document is created for every event and filled from the form, so no state
                // is carried over between adds.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptProcessType_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // Passing false to SetBubbleEvent cancels the add and shows the document's
                // ErrorDescription inside the translated message.
                if (false == (udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a record is never added after a failed
                // validation.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is unfrozen before its COM object is released, because the release
                // drops this handler's reference to it.
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The update pair shares state through tempForm and tempUdo so the after-update
                // step can reuse the same form and object; this form is released here only when the
                // update is refused, because OnFormDataUpdateAfter otherwise still needs it.
                tempForm = businessObjectInfo.CurrentForm;
                // The as-cast leaves tempUdo null if the factory returns another type, and the
                // following calls would then throw into the catch.
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptProcessType_InspectionLvl) as API.Documents.QualityControl.InspectionLevel.IInspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    // Refusing the update leaves tempForm released here, as the comment above
                    // explains.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The exception path releases the form too, matching the refusal path.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes the form, and the catch does the same, since the finally block only
                // releases it and the form would otherwise stay frozen after an error.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The form is unfrozen again here because the exception may have been thrown
                // before the unfreeze in the try block ran.
                tempForm.Freeze(false);
                // Unlike the before-handlers, errors here go to the status bar and do not call
                // SetBubbleEvent.
                SapTools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                // This releases the form stored by OnFormDataUpdateBefore and ends the shared
                // state of the update pair.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IInspectionLevel tempUdo;
            try
            {
                form.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptProcessType_InspectionLvl);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // Only CanDelete decides the outcome; when it returns true, the deletion goes
                // ahead.
                if (tempUdo.CanDelete() == false)
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted")); // data cannot be removed as it is used by other object
            }
            catch (Exception ex)
            {
                // An exception during the check blocks deletion instead of letting it through.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IInspectionLevel udo;
            try
            {
                form.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptProcessType_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view mode is set to OK mode, so a freshly loaded record
                // appears unchanged; view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only reported and logged, and the record stays loaded.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events for any other form type are ignored, even though the handler is registered.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }


}
