/*
 * Checks and syncs test protocol group documents around form data events: before add, update and
 * delete, and after load. Each handler gets a new document from the factory, fills it from the
 * current form, and lets it either write values back or approve the action. On a refusal or an
 * exception, it cancels the event with a translated message. Update is split across two calls that
 * share the tempForm and tempUdo fields, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run first for the same form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
    using System;

    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
        {
        }

        /// <summary>
        /// If LoadToFormBeforeAdd returns false or anything throws, the add is stopped by passing
        /// false to SetBubbleEvent, with the document's ErrorDescription or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items. The finally block unfreezes it on every path, including the early return.
                currentForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTestProtocolGroup);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields, not locals, because OnFormDataUpdateAfter reuses
                // this same form and document to write values back after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for this form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so the form is unfrozen separately in the
                // success path and in the catch.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Here the error is only shown on the status bar and logged, and the bubble flag
                // is not set.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTestProtocolGroup);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);

                // A false result from CanDelete stops the delete with a fixed translated message
                // and no detail from the document.
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oTestProtocolGroup);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);

                (udo as UIUDOBean).LoadToFormAfterLoad(currentForm);

                // LoadToFormAfterLoad writes values into the form. Setting OK mode stops a freshly
                // loaded record from looking changed, while forms in view mode keep that mode.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors do not set the bubble flag; they are shown on the status bar and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match against the same form type named in the EnableEvent
            // attribute; any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
