/*
 * Runs the data events of the defect group form by building a defect group UDO from the factory,
 * filling it from the form with LoadFromForm, and then calling the method for that stage. In the
 * before handlers, a false result or an exception calls SetBubbleEvent(false, …) with a translated
 * message, which stops the add, update or delete. Update is split across two calls that share
 * tempForm and tempUdo, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run.
 * HandleEvent limits handling to forms whose FormTypeEx equals the same string given to
 * EnableEvent.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using NLog;
using PostSharp.Patterns.Diagnostics;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Builds a new UDO from the current form contents and lets LoadToFormBeforeAdd work on the
        /// form. A false result cancels the add and shows the UDO's ErrorDescription inside the
        /// translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form UIForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while it is read and written back. The
                // finally block always unfreezes it, even if an exception is thrown.
                UIForm.Freeze(true);
                // A new UDO is created on every call, so nothing carries over from an earlier add
                // attempt.
                IDefectGroup UDO = (IDefectGroup)(ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptDefectGroup));
                ((ProcessForce.API.Core.UIUDOBean)UDO).LoadFromForm(UIForm, true);
                if (!((ProcessForce.API.Core.UIUDOBean)UDO).LoadToFormBeforeAdd(UIForm))
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)UDO).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and the error is passed to ExceptionHandler
                // with the exception attached.
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                UIForm.Freeze(false);
                // The finally block releases the COM form reference after both success and
                // failure. Nothing in this handler uses the form after this point.
                Core.DI.Tools.Memory.ReleaseComObject(UIForm);
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO are kept in fields rather than locals, so OnFormDataUpdateAfter
                // can push the same object back onto the form. For that reason the form is not
                // frozen here, and released only when the update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptDefectGroup) as IDefectGroup;
                ((ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The exception path releases the form, just as the refusal path above does.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Completes the update begun in OnFormDataUpdateBefore by reusing tempForm and tempUdo, so
        /// it depends on that handler having run first for the same form. Unlike the other
        /// handlers, this one never freezes the form itself.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Unfreezing in both try and catch clears any freeze left on the form, whether or
                // not LoadToForm succeeds.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // This is an after handler, so errors are shown on the status bar instead of going
                // through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This releases the form reference that OnFormDataUpdateBefore kept on a
                // successful update.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Deletion is allowed only if CanDelete on a UDO loaded from the current form returns
        /// true. A refusal shows a fixed message that gives no detail.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form UIForm = businessObjectInfo.CurrentForm;
            try
            {
                UIForm.Freeze(true);
                IDefectGroup udo = (IDefectGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptDefectGroup);
                ((ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(UIForm, true);
                if (!((ProcessForce.API.Core.IUDOBean)udo).CanDelete())
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the delete, and its message is included in the
                // translated delete error.
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                UIForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(UIForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form UIForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze covers both the read from the form and the write back to it made by
                // LoadToFormAfterLoad.
                UIForm.Freeze(true);
                IDefectGroup udo = (IDefectGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptDefectGroup);
                ((ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(UIForm, true);
                ((ProcessForce.API.Core.UIUDOBean)udo).LoadToFormAfterLoad(UIForm);
                // Writing to the form can change its mode. Resetting it to OK mode marks the
                // record as unchanged after loading, while a form in view mode keeps that mode.
                if(UIForm.Mode!= SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    UIForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only reported. The load itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                UIForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(UIForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A case-sensitive match against the same form type that is given to the EnableEvent
            // attribute on this class.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp");
        }
    }
}
