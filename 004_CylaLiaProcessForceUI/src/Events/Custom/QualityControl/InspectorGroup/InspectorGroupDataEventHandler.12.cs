/*
 * Checks and refreshes the inspector group form around SAP Business One data events. Before an
 * add, update or delete, it builds an inspector group document from the form's values and cancels
 * the action through SetBubbleEvent(false, message) when validation fails or an exception occurs.
 * After a load, it writes the document's state back to the form. Add, delete and load each use
 * their own form and document and release the form in finally. Update spans two events that share
 * tempForm and tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the
 * same form.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items, and the finally block undoes it on every path.
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // LoadToFormBeforeAdd returns false to veto the add, and the message then carries
                // the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a half-read form is never saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form came from businessObjectInfo.CurrentForm as a COM object and is not
                // used after this point, so its reference is released here.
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
                // These go into the shared fields instead of locals so that OnFormDataUpdateAfter
                // can reuse the same form and document. For the same reason the form is not
                // released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs after the save and refreshes the form from the document stored by the update-before
        /// handler.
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
                // The save has already happened and cannot be vetoed, so an error here is only
                // shown on the status bar.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // CanDelete alone decides whether the delete may go ahead. A refusal shows a fixed
                // message with no ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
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
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // LoadToFormAfterLoad writes to the form, which can mark it as changed. Resetting
                // to OK mode clears that, and view mode is left as it is so the form stays
                // read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled, so the error is only reported.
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
            // Limits this handler to the form type named in the EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp");
        }
    }
}
