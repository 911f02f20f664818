/*
 * Runs the business-object data events of forms whose FormTypeEx is "DORBEFEN_ComplaintGrp", as
 * HandleEvent filters them. For add, update and delete, a before-handler builds a ComplaintGroup
 * document from the form's current values. It then lets that document check or adjust the form,
 * and cancels the event through SetBubbleEvent(false, message) when the check fails or anything
 * throws. Update is split across two events that share tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form. Most handlers
 * freeze the form while working and release its COM reference afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    internal partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        public ComplaintGroupDataEventHandler()
        {
        }

        /// <summary>
        /// A false result from LoadToFormBeforeAdd cancels the add, and the document's
        /// ErrorDescription goes into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form and releases its COM reference on every
                // path, including a cancelled add or a thrown exception.
                frm.Freeze(true);

                // A new document is created for each event, so nothing read here carries over to
                // the after-event.
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);

                (udo as UIUDOBean).LoadFromForm(frm, true);

                if ((udo as UIUDOBean).LoadToFormBeforeAdd(frm) == false)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a failure while reading the form never
                // lets the record be added.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                frm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }
        /// <summary>
        /// After a successful add, the CustCbx, SuppCbx and IntCbx items are enabled again. There
        /// is no catch, so an exception propagates only after finally has unfrozen and released the
        /// form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm; ;
            try
            {
                frm.Freeze(true);

                frm.Items.Item("CustCbx").Enabled = true;
                frm.Items.Item("SuppCbx").Enabled = true;
                frm.Items.Item("IntCbx").Enabled = true;
            }
            finally { frm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm); }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so OnFormDataUpdateAfter can write the
                // checked values back; this form is released here only when the update is
                // cancelled, because otherwise the after-event still uses it.
                tempForm = businessObjectInfo.CurrentForm;

                // This document holds the values read before the save, and OnFormDataUpdateAfter
                // later writes them back onto the form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The form is released on the exception path as well, since a cancelled update
                // gets no after-event to release it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }
        /// <summary>
        /// Writes tempUdo's values back onto tempForm once the update is saved. The release sits
        /// outside the try, so it runs whether or not LoadToForm throws. Errors only reach the
        /// status bar because the update has already happened and cannot be cancelled.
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
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no detail argument.
                if (udo.CanDelete() == false)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { frm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm); }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(frm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);

                // After the write-back, any mode other than view is set to OK mode, while a form
                // in view mode keeps that mode.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors do not cancel anything; they are shown on the status bar and
                // registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { frm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm); }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact, case-sensitive match of the form type lets the handlers above run.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
