/*
 * Runs the data events of the form type "DORBEFEN_InspectorGrp" through an inspector-group
 * document object before add, update and delete, and after load. Each handler gets a new document
 * from the factory and fills it from the form. It then runs the step for that event. A false
 * result or an exception cancels the event through SetBubbleEvent with a translated message.
 * Update is split in two: the before handler stores the form and document in members, and the
 * after handler reuses them, so it depends on the before handler having run for the same form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen inside try, and the finally block unfreezes it and releases the COM
        /// reference on every path, including failed validation and exceptions.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false return means the document rejected the data; its ErrorDescription goes
                // into the translated add error, and the add is stopped.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is registered with ExceptionHandler as
                // well as being shown.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                // These assign members, not locals, so OnFormDataUpdateAfter can reach the same
                // form and document; for the same reason nothing is released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// After the update, the stored document writes its values back into the form, and the form
        /// is unfrozen on both the success and the failure path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Errors here go to the status bar rather than through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // CanDelete returning false cancels the delete with a fixed message that takes no
                // argument.
                if (!((IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // After loading, any mode other than view is reset to OK mode, so a form opened in
                // view mode keeps that mode.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms with exactly this type string reach the handlers above; the
            // == comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
