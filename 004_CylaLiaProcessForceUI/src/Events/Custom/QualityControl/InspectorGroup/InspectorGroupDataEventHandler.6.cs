/*
 * Handles data events for the inspector group form. Before an add, update or delete, it builds an
 * inspector group document from the form's current values and lets that document validate,
 * cancelling the event with a translated message when validation fails or throws. After a load, it
 * passes the form through the document again and leaves the form in OK mode unless it is in view
 * mode. The update handlers share a form and a document held on the instance: the before-update
 * handler sets them and the after-update handler reuses them, so update-after relies on
 * update-before having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    [Log]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freeze stops redraws while the document reads and rewrites the form; the finally block
        /// unfreezes and releases the COM form even when validation throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.qualityControlInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false return cancels the add through SetBubbleEvent(false, ...) and shows the
                // document's ErrorDescription inside the translated add-error message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a record is not added when validation
                // could not finish; the error is both shown and registered.
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept on the instance rather than in locals, and the form is not
                // released here, because OnFormDataUpdateAfter reads the same form and document
                // after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.qualityControlInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Uses the tempForm and tempUdo set by OnFormDataUpdateBefore to write the document's
        /// values back onto the form. Errors only go to the status bar because nothing is cancelled
        /// here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.qualityControlInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // CanDelete alone decides; a false result cancels the delete with a fixed message
                // that carries no error description.
                if (!tempUdo.CanDelete())
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true); 
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.qualityControlInspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Any mode other than view is reset to OK, marking the freshly loaded record as
                // unmodified; view mode is left alone.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the same form type as the EnableEvent attribute; any other form returns
            // false and its events are not handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";

        }
    }
}
