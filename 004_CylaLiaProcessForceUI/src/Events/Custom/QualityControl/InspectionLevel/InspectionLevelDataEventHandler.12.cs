/*
 * Handles SAP Business One form data events for the inspection level form: before add, before and
 * after update, before delete, and after load. Most handlers build a fresh inspection level bean
 * from the UDO factory, fill it from the form, and ask it to check the data or write values back.
 * A refused check or an exception calls SetBubbleEvent(false) with a translated message. Update is
 * split across two events that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore
 * must run before OnFormDataUpdateAfter. HandleEvent selects events by the form's FormTypeEx.
 */
using CylaLia.Core.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.FlawInventory;
using PostSharp;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    [EnableEvent("DORBEFEN_InspectionLvl")]
    partial class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {
        }
        /// <summary>
        /// Builds a bean from the form and lets LoadToFormBeforeAdd check or adjust it. A false
        /// result cancels the add and shows the bean's ErrorDescription inside the translated
        /// add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A null info object stops the event at once, without touching any form.
            if (businessObjectInfo == null) { SetBubbleEvent(false); return; }
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing holds back screen redraws while the bean reads and writes the form.
                    // The finally block unfreezes and releases the COM form on every path, so a
                    // failure cannot leave the form frozen or held.
                    form.Freeze(true);

                    API.Documents.QualityControl.InspectionLevel.IInspectionLevel tempUdo;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Insp_Lvl);

                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception both cancels the add with its message and is registered with
                    // the exception handler.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Has no work beyond the null check, which is the only way this handler can stop the
        /// event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo == null) { SetBubbleEvent(false); return; }
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Keeps the form and the bean in fields tempForm and tempUdo so that OnFormDataUpdateAfter
        /// can reuse them. Nothing here freezes the form, or releases it unless the update is
        /// refused.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo == null) { SetBubbleEvent(false); return; }
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Insp_Lvl) as API.Documents.QualityControl.InspectionLevel.IInspectionLevel;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // If the check is refused or an exception occurs, tempForm is released here.
                    // On success the form stays held in tempForm and is released by
                    // OnFormDataUpdateAfter.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes the bean kept by OnFormDataUpdateBefore back into the kept form, then releases
        /// tempForm in the finally block in every case. It relies on both fields having been set by
        /// the before-update handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo == null) { SetBubbleEvent(false); return; }
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // Errors here are shown on the status bar and registered with the exception
                    // handler. SetBubbleEvent is not called in this handler.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Asks a bean built from the form whether the record may be deleted. If CanDelete returns
        /// false, the delete is cancelled with a fixed translated message that carries no detail.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo == null) { SetBubbleEvent(false); return; }
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    API.Documents.QualityControl.InspectionLevel.IInspectionLevel tempUdo;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Insp_Lvl);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    // The form stays frozen through the CanDelete check, and the finally block
                    // unfreezes and releases it whether or not the delete is refused.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// After a record loads, the bean reads the form and LoadToFormAfterLoad writes its values
        /// back into it. Load errors reach only the status bar and the error register, and the
        /// event is not stopped.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo == null) { SetBubbleEvent(false); return; }
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    API.Documents.QualityControl.InspectionLevel.IInspectionLevel tempUdo;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Insp_Lvl);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Writing values back can change the form's mode, so any mode other than view
                    // is reset to OK. View mode is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            try
            {
                // Returns true only when the form type is exactly "DORBEFEN_InspectionLvl". A null
                // businessObjectInfo throws a NullReferenceException, which the catch block
                // rethrows.
                result = businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
    }
}
