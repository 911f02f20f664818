/*
 * Validates and refreshes the test protocol group form around its data events. Before add, update
 * and delete, it builds a fresh test protocol group document from the form's contents and lets
 * that document check or refill the form. When the document refuses, the event is cancelled with a
 * translated message. After load, it refills the form from a document built the same way. Update
 * is split across two events: the before handler stores the document and form in instance fields,
 * and the after handler reuses them, so it depends on an earlier before call on this same handler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
        { }
        /// <summary>
        /// If LoadToFormBeforeAdd returns false, the add is cancelled and the document's
        /// ErrorDescription is shown. Exceptions in the inner block are turned into a cancelled
        /// event plus a registered error instead of propagating.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the document reads and writes its fields, and
                    // the finally block unfreezes it even when a step throws.
                    form.Freeze(true);
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.otDORBEFEN_TestProtocolGroup);
                    (udo as UIUDOBean).LoadFromForm(form, filter: true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception exc)
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // This is reached only when something outside the inner catch fails, such as
                // reading CurrentForm or the Freeze call in finally. The event is cancelled with
                // an empty message and the exception is rethrown.
                this.SetBubbleEvent(false, "");
                throw exc;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }
        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter; it carries the document
        /// between the two update events.
        /// </summary>
        ITestProtocolGroup tempUdo;
        /// <summary>
        /// The form captured by the same before event, used again by the after event for reloading
        /// and unfreezing.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.otDORBEFEN_TestProtocolGroup);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, filter: true);
                // A false result cancels the update with the document's ErrorDescription. This
                // handler does not freeze the form, but the after handler unfreezes it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
        /// <summary>
        /// Writes the stored document back to the stored form, then unfreezes it on both the
        /// success and the error path. Failures go to the status bar and the error handler; the
        /// event's bubble flag is not changed here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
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
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.otDORBEFEN_TestProtocolGroup);
                    (udo as UIUDOBean).LoadFromForm(form, filter: true);
                    // A false result from CanDelete blocks the delete with a fixed message that
                    // carries no detail from the document.
                    if (!udo.CanDelete())
                    {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception exc)
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, "");
                throw exc;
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
                    ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.otDORBEFEN_TestProtocolGroup);
                    (udo as UIUDOBean).LoadFromForm(form, filter: true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view is set to OK mode after the document fills the
                    // form; a form in view mode stays as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exc)
                {
                    // Load failures are only reported and registered; nothing is cancelled.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and it uses the same identifier as the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
