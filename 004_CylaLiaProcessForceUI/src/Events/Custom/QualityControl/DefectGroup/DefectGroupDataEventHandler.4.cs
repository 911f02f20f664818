/*
 * Handles SAP Business One data events for the defect group form by passing each add, update,
 * delete and load through a defect group UDO bean from the factory. Each handler reads the current
 * form into a fresh bean, then lets the bean check or fill the form. The before-events cancel the
 * action through SetBubbleEvent with a translated message when the bean refuses or an exception
 * occurs. Update runs in two steps that share the instance fields tempForm and tempUdo, so
 * OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having set them first. HandleEvent
 * limits all of this to one form type.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.UDO.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Carries the same form type string that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {

        }
        /// <summary>
        /// Runs before an add. The bean is filled from the form, and LoadToFormBeforeAdd decides
        /// whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            IDefectGroup tempUdo = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while the bean works on the form, and the finally
                    // block unfreezes it on every path.
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IDefectGroup) as IDefectGroup;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // A false result cancels the add and shows the bean's ErrorDescription in the
                    // translated add-error message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
                catch (Exception ex)

                {
                    // An exception also cancels the add and is registered rather than propagated.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    // The COM reference is released only after the unfreeze, because Freeze still
                    // needs it.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this stores the form and bean in fields so that
                // OnFormDataUpdateAfter can write the saved data back to the same form. The form
                // is released here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IDefectGroup) as IDefectGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update with the bean's ErrorDescription, and the
                // stored form is released at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);

            }
        }
        /// <summary>
        /// Runs after the update is saved. It writes the bean held from OnFormDataUpdateBefore back
        /// into the stored form, then unfreezes the form.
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
                // The save has already happened, so errors here are only shown on the status bar
                // and registered, with no cancellation.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form kept in the field since OnFormDataUpdateBefore, on both
                // success and failure.
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Runs before a delete. The bean loaded from the form decides through CanDelete, and a
        /// refusal cancels with a fixed translated message that carries no bean error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            IDefectGroup tempUdo = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IDefectGroup) as IDefectGroup;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs after a record loads. The bean is filled from the form and then writes its derived
        /// values back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            IDefectGroup tempUdo = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IDefectGroup) as IDefectGroup;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // Unless the form is read-only, it is put back in OK mode so the values the
                    // bean just wrote do not leave it marked as changed.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load failures are only reported and registered. The loaded record stays on
                    // the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the defect group form type. Any other FormTypeEx gives false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
        /// <summary>
        /// Shared by the two update handlers only. The other handlers declare locals with the same
        /// names that hide these fields.
        /// </summary>
        Form tempForm;
        IDefectGroup tempUdo;
    }
}
