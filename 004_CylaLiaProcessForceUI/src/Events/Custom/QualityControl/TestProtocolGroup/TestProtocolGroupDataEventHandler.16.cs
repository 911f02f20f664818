/*
 * Checks and prepares the Test Protocol Group form's data around SAP form add, update, delete and
 * load events, and can stop the operation when a check fails. Each handler builds a fresh test
 * protocol group object from the factory, fills it from the current form, and asks it to validate
 * or rewrite the form. A failure cancels the action through SetBubbleEvent with a translated
 * message, and exceptions are also registered with the exception handler. The update pair shares
 * state: the before-update handler stores the form and object in class-level members, and the
 * after-update handler reuses them.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
    using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
    using CylaLia.ProcessForce.API.QualityControl.TestProtocol;
    using CylaLia.ProcessForce.API.QualityControl.TestProtocolGroup;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is saved: the form's current values are loaded into a new object, and
        /// LoadToFormBeforeAdd decides whether the add may continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops form redraws while the object rewrites fields, and the finally
                // block always unfreezes it, even after an exception.
                tempForm.Freeze(true);

                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument(TestProtocolGroupConsts.FormType, ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // A false result cancels the add, and the object's ErrorDescription becomes part
                // of the message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add, so a half-checked record is not saved.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, exception: e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add, this assigns the class-level tempForm and tempUdo rather than locals, so
        /// OnFormDataUpdateAfter can reuse the same object. This handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(TestProtocolGroupConsts.FormType, ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update and reports the
                // object's ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, exception: e);
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having run first for this form, because it reuses
        /// the object stored there and writes it back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path, because this
                // handler has no finally block.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // The update has already been saved at this point, so errors are only shown in the
                // status bar, not used to cancel anything.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, exception: e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument(TestProtocolGroupConsts.FormType, ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)udo).LoadFromForm(tempForm);

                // The object built from the form decides whether deletion is allowed, and a
                // refusal cancels the delete with a generic message.
                if (!((IUDOBean)udo).CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, exception: e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ITestProtocolGroup udo = UdoFactoryClass.CreateDocument(TestProtocolGroupConsts.FormType, ObjectTypes.TestProtocolGroup);
                ((UIUDOBean)udo).LoadFromForm(tempForm);

                ((UIUDOBean)udo).LoadToFormAfterLoad(tempForm);

                // A record that was just loaded is marked as unchanged (OK mode), but a form in
                // view mode keeps that mode.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load errors are only shown in the status bar, because the record has already
                // been read.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, exception: e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The exact form type string limits these handlers to the form type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
