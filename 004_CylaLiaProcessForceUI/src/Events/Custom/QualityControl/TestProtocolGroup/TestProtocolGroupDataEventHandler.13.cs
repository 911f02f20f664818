/*
 * Reacts to SAP Business One data events on forms whose FormTypeEx is DORBEFEN_TestPrclGrp. Each
 * handler builds a new test protocol group document from UdoFactoryClass, fills it from the form,
 * and lets it validate or refresh the form. Before add, update and delete, a failed check or an
 * exception calls SetBubbleEvent(false) with a translated error. Update is split across two
 * events: the before handler stores the form and document in tempForm and tempUdo, and the after
 * handler reuses them, so it depends on the before handler having run first. Every caught
 * exception is also passed to ExceptionHandler.RegisterError.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.UI.Events;
using SAPbouiCOM;
using Exception = System.Exception;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repaints while the document reads and writes form fields, and the
                // finally block thaws the form even when loading throws.
                form.Freeze(true);
                ITestProtocolGroup testProtocolGroupObj =
                        (ITestProtocolGroup)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolGroupObject);
                (testProtocolGroupObj as UIUDOBean).LoadFromForm(form);

                // When LoadToFormBeforeAdd returns false, the document has rejected the data, and
                // its ErrorDescription is put into the add-error message.
                if (!(testProtocolGroupObj as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", testProtocolGroupObj.ErrorDescription));
                }
            }
            catch(Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are stored in tempForm and tempUdo so that
                // OnFormDataUpdateAfter can reload the form from this same document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ITestProtocolGroup)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolGroupObject);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so the form is thawed separately on the success
                // path and on the error path.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // No bubble flag is set here, so the error is shown only in the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup testProtocolGroupObj =
                        (ITestProtocolGroup)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolGroupObject);
                (testProtocolGroupObj as UIUDOBean).LoadFromForm(form);

                // CanDelete alone decides whether deletion goes ahead, and a refusal uses a fixed
                // message that carries no detail.
                if (!testProtocolGroupObj.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup testProtocolGroup = (ITestProtocolGroup)UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocolGroupObject);
                (testProtocolGroup as UIUDOBean).LoadFromForm(form);
                (testProtocolGroup as UIUDOBean).LoadToFormAfterLoad(form);
                // Once the document has written to the form, any mode other than view mode is
                // reset to OK mode, while view mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the id in the EnableEvent attribute are handled,
            // and events from all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
