/*
 * Validates and syncs test protocol group documents for SAP Business One forms of type
 * "DORBEFEN_TestPrclGrp". Before an add, update or delete, each handler gets a document from
 * UdoFactoryClass, fills it from the form, and cancels the operation with SetBubbleEvent(false,
 * message) when the document rejects it or an exception is thrown. Update is split across two
 * handlers: the before-handler stores the form and document in tempForm and tempUdo, and the
 * after-handler writes that same document back. After a load, the document refreshes the form and
 * the form's mode is reset. Every caught exception is also passed to
 * ExceptionHandler.RegisterError.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document reads from and writes to it, and the finally
        /// block unfreezes it on both the success and the error path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document exists only inside this call, so nothing from an earlier event
                // affects the check.
                ITestProtocolGroup dynamicUDO = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolGroup);
                ((dynamicUDO as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription becomes part of the translated message.
                if (!((dynamicUDO as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            (dynamicUDO as API.Core.IUDOBean).ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a failure while loading the form never
                // lets the record be added unchecked.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and document are kept in tempForm and tempUdo for OnFormDataUpdateAfter. Unlike
        /// add and delete, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolGroup);
                ((tempUdo as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!((tempUdo as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            (tempUdo as API.Core.IUDOBean).ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo set by OnFormDataUpdateBefore, so it depends on that
        /// handler having run first for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((tempUdo as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened, so the error is only shown on the status bar.
                // There is no operation left to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup dynamicUDO = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolGroup);
                ((dynamicUDO as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadFromForm(form, true);
                // A false result from CanDelete cancels the delete with a fixed message that gives
                // no detail from the document.
                if (!((dynamicUDO as API.Core.IUDOBean).CanDelete()))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The loaded record is read into a document, and that document then writes its values back
        /// into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TestProtocolGroup);
                ((udo as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadFromForm(form, true);
                ((udo as API.Core.UIUDOBean) as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Writing to the form can change its mode, so it is set back to OK. A form in view
                // mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors only appear on the status bar and do not cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is the same form type string as in the EnableEvent attribute, so the handlers
            // only run for that form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
