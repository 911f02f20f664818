/*
 * These handlers run the inspector group business logic when the DORBEFEN_InspectorGrp form adds,
 * updates, deletes or loads data. Each handler creates an inspector group document through the
 * factory and fills it from the form's current values. The document then checks or writes back to
 * the form, and a false result or an exception cancels a before-event through SetBubbleEvent with
 * a translated message. An update spans two events: the before-handler leaves the form and
 * document in tempForm and tempUdo, and the after-handler uses and then releases them, so the two
 * must run in that order for the same form.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.Core.Exceptions;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The document is created with an empty key and filled by LoadFromForm. Only
                    // then does LoadToFormBeforeAdd see the form, and its false result cancels the
                    // add using the document's ErrorDescription.
                    IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, so a failure while building or checking
                    // the document never lets the add go through. The error is also registered and
                    // shown in a message box.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when loading or
                    // checking throws. The COM reference is released next, so the form must not be
                    // used after this method returns.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Keeps this form and document in tempForm and tempUdo because the after-update handler
        /// reuses both. The form is not unfrozen here, and released only when the update is
        /// cancelled, since it is still used after the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success tempForm and tempUdo stay set for OnFormDataUpdateAfter. On both
                // failure paths below, the form is released and tempForm cleared, while tempUdo
                // still holds the rejected document.
                var form = tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        // After a cancelled update no after-event uses the form, so it is released
                        // here and tempForm cleared.
                        Memory.ReleaseComObject(form);
                        tempForm = null;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                    Memory.ReleaseComObject(form);
                    tempForm = null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the stored form with
        /// LoadToForm, then unfreezes the form. The finally block releases and clears tempForm
        /// whether or not this succeeds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen on failure too, so it stays usable. This after-event
                    // reports the error on the status bar and registers it, rather than cancelling
                    // anything.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // Deletion is decided only by the document's CanDelete. A false result cancels
                    // it with a fixed message that carries no detail.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // After a load, a form in any mode other than view is set to OK mode, while a
                    // form in view mode keeps its mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // As in the update after-event, a load error is only shown on the status bar
                    // and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles only events from the DORBEFEN_InspectorGrp form type, which is the same id given in
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A case-sensitive ordinal comparison, so any other form type id returns false and
                // the handlers above are skipped.
                var val = businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
                return val;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
