/*
 * Handles SAP Business One form data events (add, update, delete, load) for inspector group forms,
 * accepting only forms whose FormTypeEx is "DORBEFEN_InspectorGrp". Each handler gets an inspector
 * group document from UdoFactoryClass, fills it from the current form, and then either checks it
 * or writes it back to the form. A before-handler stops the operation by calling
 * SetBubbleEvent(false, message) with a translated error. The update path keeps tempForm and
 * tempUdo in fields between OnFormDataUpdateBefore and OnFormDataUpdateAfter, so the after-handler
 * depends on the before-handler having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler()
        {
        }
        
        /// <summary>
        /// Runs before a record is added. It copies the form into a new document object and lets
        /// LoadToFormBeforeAdd prepare the form; if that returns false, the add is cancelled and
        /// the document's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while data is copied in and out; the
                // finally block always unfreezes it, even when an exception is thrown.
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, autoSelect: true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception cancels the add, just as a failed check does, and the exception is
                // also logged.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form is released here because it is held only in a local variable.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add path, the form and document are stored in fields rather than locals, and
        /// nothing is frozen or released here, so that OnFormDataUpdateAfter can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, autoSelect: true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document prepared during OnFormDataUpdateBefore back to the form once the
        /// update has completed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both the success and the error branch, because this
                // handler has no finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // By this point the update has already happened, so an error is only shown on the
                // status bar and the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, autoSelect: true);
                // CanDelete decides whether the record may be removed; if it returns false, the
                // delete is cancelled with a translated message.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, this fills the form from the document through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, autoSelect: true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // A form left in view mode keeps it; any other mode is set to OK, which marks the
                // freshly loaded data as unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Limits all the handlers above to inspector group forms; the string here matches the one
        /// in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
