/*
 * Handles SAP Business One UI data events for the defect group form by passing the form's contents
 * through a freshly created defect group UDO. Each before-event builds a UDO from the form and
 * runs its add, update or delete check. When that check fails or throws, the handler cancels the
 * event with a translated message. Update is split across two events: OnFormDataUpdateBefore
 * stores the form and UDO in fields and OnFormDataUpdateAfter reuses them, so the before handler
 * must run first on the same instance. After a load, the form is refreshed from the UDO and its
 * mode is reset.
 */
using System;

using CylaLia.Core.Attributes.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UDO.Sales;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.ProcessForce.API.QualityControl;
using CylaLia.ProcessForce.UI.Events.Forms;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// The attribute argument is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_DefectGrp")]
    internal class DefectGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }
        /// <summary>
        /// Holds the UDO built in OnFormDataUpdateBefore so that OnFormDataUpdateAfter writes back
        /// the state of that same object.
        /// </summary>
        IDefectGroup tempUdo;
        /// <summary>
        /// Set in OnFormDataUpdateBefore, then released and reset to null at the end of
        /// OnFormDataUpdateAfter.
        /// </summary>
        SAPbouiCOM.Form tempForm;

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the UDO reads the form; the finally block unfreezes
                // and releases the form COM object whether the check passes, fails or throws.
                form.Freeze(true);
                // A new UDO is created per event with an empty key and then filled from the form
                // by LoadFromForm.
                IDefectGroup udo = (IDefectGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otFaultGroupUDO);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add through SetBubbleEvent(false, ...) and shows the
                // UDO's ErrorDescription in the translated message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failed or crashed check never lets the
                // record be saved.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Form and UDO are kept in fields because OnFormDataUpdateAfter needs the same
                // pair to push the saved state back to the form; the form is released here only
                // when the update is cancelled.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otFaultGroupUDO) as IDefectGroup;
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
                // A false result cancels the update and releases the form at once, because
                // OnFormDataUpdateAfter will not be reached to release it.
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)this.tempUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreeze is repeated here because the try block may throw before reaching its
                // own Freeze(false).
                this.tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is released and the field cleared on every path, so each later update
                // has to pass through OnFormDataUpdateBefore again.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                this.tempForm = null;
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = (IDefectGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otFaultGroupUDO);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a fixed translated
                // message rather than the UDO's error description.
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the delete and is registered with the error handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = (IDefectGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otFaultGroupUDO);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view is forced to OK mode after loading, while a form in
                // view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors only go to the status bar; unlike the before-handlers, this handler
                // calls no SetBubbleEvent.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_DefectGrp are handled; all other data events pass through
            // untouched.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
