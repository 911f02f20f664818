/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_InspectorGrp" form through an
 * inspector-group document. Each handler creates a fresh document from the factory, fills it from
 * the form, and lets it check the data or write values back. A failure in a before-event cancels
 * the event through SetBubbleEvent with a translated message and also registers the error. Update
 * is split across two calls that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore
 * must run before OnFormDataUpdateAfter for the same form. Most handlers freeze the form while
 * they work and release its COM object in finally.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler()
            : base() { }

        /// <summary>
        /// Checks a new record before it is saved: when LoadToFormBeforeAdd returns false, the add
        /// is cancelled and the document's ErrorDescription is shown.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try so that finally can always unfreeze and release it,
            // whether the work succeeds or throws.
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // A new document is built for each event, so no state carries over from one add to
                // the next.
                IInspectorGroup udoUI = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGroup);
                ((UIUDOBean)udoUI).LoadFromForm(currentForm, true);
                if (!((UIUDOBean)udoUI).LoadToFormBeforeAdd(currentForm))
                {
                    // SetBubbleEvent(false, ...) stops the add from going ahead and shows the
                    // message.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udoUI).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The error is registered as well as shown, so it is kept beyond the message.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                // Released after unfreezing; currentForm must not be used after this point.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// No work is done after an add.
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
                // The form and UDO are kept in fields, not locals, because OnFormDataUpdateAfter
                // reloads the same instance; that handler relies on this one having run first, and
                // the form is released here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // LoadToFormBeforeUpdate may write values back into the form; it returns false to
                // veto the update.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // tempForm can be null here if the exception came before it was assigned and the
                // last update had already cleared it.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document kept since OnFormDataUpdateBefore back into the form, so the
            // form shows the saved state.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Unfreezes on the error path too, since the try block may throw before its own
                // Freeze(false).
                tempForm.Freeze(false);
                // The save has already happened, so the error is only shown on the status bar and
                // nothing is cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releasing the form and clearing the field ends the update pair.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IInspectorGroup udoUI = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGroup);
                ((UIUDOBean)udoUI).LoadFromForm(currentForm, true);
                // If CanDelete returns false, the delete is cancelled with a fixed message that
                // gives no detail from the document.
                if (!((IUDOBean)udoUI).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IInspectorGroup udoUI = (IInspectorGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OInspectorGroup);
                ((UIUDOBean)udoUI).LoadFromForm(currentForm, true);
                ((UIUDOBean)udoUI).LoadToFormAfterLoad(currentForm);
                // A form in view mode is left as it is; any other mode becomes OK, so the newly
                // loaded record is shown as unchanged.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // This after-event does not call SetBubbleEvent; a failure is only reported.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for an exact, case-sensitive match on the form type, the same
            // string as the EnableEvent attribute; any other form is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
