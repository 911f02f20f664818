/*
 * Handles the reason-group form's data events. Before an add, update or delete, it builds a
 * reason-group document from the factory, fills it from the form and lets it check the data. If
 * that check fails or anything throws, it cancels the form action with a translated message. An
 * update spans two events: the before handler keeps the form and document in tempForm and tempUdo,
 * and the after handler writes the document back and releases the form, so the two must run in
 * that order on the same instance. After a load, the document refreshes the form, which is then
 * put in OK mode unless it is in view mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public ReasonGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Adding record to database.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try block so the finally block can unfreeze and release
            // it however the body ends.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads its items; the
                // finally block unfreezes it even after an exception.
                form.Freeze(true);
                // The cast to IReasonGroup throws if the factory returns another type, and the
                // catch block turns that into a cancelled add.
                IReasonGroup udo = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add through
                // SetBubbleEvent(false), showing the document's ErrorDescription inside the
                // translated add-error text.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception cancels the add the same way a failed check does, with the
                // exception message in place of ErrorDescription.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, exception: ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Adding data after.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Updating data in database.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success tempForm is not released here, because OnFormDataUpdateAfter reuses
                // it and releases it there.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // When the check fails, the update is cancelled, so the form is released and
                    // tempForm cleared right away.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The null check covers an exception thrown before tempForm was assigned.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, exception: ex);
            }
        }

        /// <summary>
        /// Updating data after.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // tempUdo holds the document filled in OnFormDataUpdateBefore; LoadToForm writes its
            // values back into the form once the update has run.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is never frozen in the update handlers, so this Freeze(false) pairs
                // with no Freeze(true) shown here. The form is released in the finally block, as in
                // the add, delete and load handlers.
                tempForm.Freeze(false);
            }

            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, exception: ex);
            }
            finally
            {
                // Releasing the form and clearing tempForm here means the next update does not
                // start with an old form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Deleting data in database.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides from the data loaded from the form; a false result cancels the
                // delete with a fixed translated message that carries no detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, exception: ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form; errors go to the status bar instead of
        /// SetBubbleEvent.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // OK mode marks the loaded form as unchanged after LoadToFormAfterLoad has written
                // to it; a form in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                { form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE; }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessage: true, exception: ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for this exact form type string, compared case-sensitively.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp");
        }
    }
}
