/*
 * Handles the SAP Business One data events of the reason group form. Each handler builds a reason
 * group UDO through the factory, fills it from the form, and then either checks it before an add,
 * update or delete, or writes values back to the form after a load. When a check fails or a step
 * throws, the before-handlers call SetBubbleEvent(false) with a translated message and register
 * the exception. An update spans two calls that share the tempForm and tempUdo fields:
 * OnFormDataUpdateBefore keeps them on success, and OnFormDataUpdateAfter writes the UDO back to
 * the form and then releases and clears both. HandleEvent limits all of this to forms whose
 * FormTypeEx is DORBEFEN_ReasonGrp.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The finally block releases this form on every path, so it must not be used after the
            // method returns.
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the UDO reads it and is unfrozen in finally, even if
                // the factory or the load throws.
                tempForm.Freeze(true);
                IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result means the add check failed, and the UDO's ErrorDescription
                // becomes part of the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also sets the bubble event to false, in addition to being
                // registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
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
                // These are class fields, not locals, so on success the form and UDO stay alive
                // for OnFormDataUpdateAfter, which releases them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On a failed check the form is released and the field cleared here, since the
                    // after-handler will not get this form to release.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }

            catch (System.Exception ex)
            {

                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The field may be null here, so the form is released only if one is held.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on OnFormDataUpdateBefore having set tempForm and tempUdo during the same
            // update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and error paths, since this method's
                // finally block only releases the form.
                tempForm.Freeze(false);
            }

            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Clearing the field keeps a released form from being carried into the next
                // update.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A refused delete gets a fixed message with no detail from the UDO.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IReasonGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // After the load, the form is set to OK mode unless it is in view mode, which is
                // left unchanged.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // This is an after-event, so the error is shown on the status bar instead of
                // through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the form type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
        }
    }
}
