/*
 * Runs the form's own checks and data transfer when an SAP Business One form of type
 * DORBEFEN_TestPrclGrp adds, updates, deletes or loads a record. Each handler creates a fresh test
 * protocol group document from the factory, fills it from the form, and then asks it to validate
 * or to write values back. A failed check or an exception calls SetBubbleEvent(false, ...) with a
 * translated message, which stops the action. The update handlers run in a fixed order: the before
 * handler stores the form and document in the tempForm and tempUdo fields, and the after handler
 * reads them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Language;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    [LogExceptions]
    [TraceLogged]
    [ExcludeFromTrace]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing the form stops it from redrawing while the document reads from and
                // writes to it; the finally block unfreezes it on every path.
                form.Freeze(true);

                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oDocumentTestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // LoadToFormBeforeAdd returns false when the document rejects the data, and its
                // ErrorDescription is added to the message. Setting bubble to false cancels the
                // add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (tempUdo as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                // An exception also cancels the add, and it is logged as well as shown to the
                // user.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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

                // These go into fields rather than locals so that OnFormDataUpdateAfter can work
                // on the same form and document once the update is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oDocumentTestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result cancels the update, and the document's ErrorDescription is shown,
                // just as in the add handler.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription));
                }

            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempUdo and tempForm for this form earlier
        /// in the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing here and again in the catch block does the work of a finally block,
                // so the form does not stay frozen after a failure.
                tempForm.Freeze(false);

            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // The update has already happened by now, so a failure is only shown in the status
                // bar and the action is not cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oDocumentTestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides whether the group may be removed, and a false result cancels
                // the delete with a fixed message.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning here still runs the finally block, so the form is unfrozen.
                    return;
                }
            }

            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oDocumentTestProtocolGroup);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // After the loaded values are written back, the mode is reset to OK so the form
                // does not show the record as changed, but a form opened in view mode keeps that
                // mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }

            catch (System.Exception e)
            {
                // A load cannot be cancelled at this point, so the error only goes to the status
                // bar.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this exact type reach the handlers above; every other form is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
