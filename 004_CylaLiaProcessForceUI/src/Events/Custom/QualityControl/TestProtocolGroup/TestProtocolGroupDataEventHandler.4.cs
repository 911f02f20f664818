/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_TestPrclGrp" form through a
 * test protocol group document. Each handler creates the document from the factory and fills it
 * from the form with LoadFromForm. It then runs that event's check or refresh, and cancels the
 * event with SetBubbleEvent(false, message) when the check fails or throws. Update is split over
 * two calls that share the tempForm and tempUdo fields: the before-handler stores the form and
 * document, and the after-handler writes the document back to that form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the document reads it and LoadToFormBeforeAdd checks it. A false
        /// result cancels the add and shows the document's ErrorDescription in the translated add
        /// error.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The inner try turns any failure into a cancelled add plus a logged error. The
                // outer catch only rethrows, so a failure while reading CurrentForm goes to the
                // caller unchanged.
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            ex.Message));
                    ExceptionHandler.RegisterError(message: ex.Message, addToLogConsole: true, exception: ex);
                }
                finally
                {
                    // Unfreezes in finally, so the form is released whether the check passed,
                    // failed or threw.
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Stores the form and document in fields instead of locals, because OnFormDataUpdateAfter
        /// reuses the same document to write its values back. A false result from
        /// LoadToFormBeforeUpdate cancels the update with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(message: ex.Message, addToLogConsole: true, exception: ex);
            }
        }

        /// <summary>
        /// Expects OnFormDataUpdateBefore to have filled tempForm and tempUdo for this update. It
        /// unfreezes the form on success and on failure alike.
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
                // This is an after-event, so a failure is shown on the status bar and logged, and
                // the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(message: ex.Message, addToLogConsole: true, exception: ex);
            }
        }

        /// <summary>
        /// Asks the document, filled from the form, whether the record may be deleted. A false
        /// result cancels the delete with a message that carries no detail, while a thrown
        /// exception cancels it with the exception text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            ex.Message));
                    ExceptionHandler.RegisterError(message: ex.Message, addToLogConsole: true, exception: ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the document reads the form and then writes its own values
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProtocolGroup) as ITestProtocolGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Those writes may change the form's mode, so every mode except view mode is
                    // set back to OK mode. View mode is kept unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // A load failure is reported and logged only, and the already loaded record
                    // stays on the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(message: ex.Message, addToLogConsole: true, exception: ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to events whose form type matches the same id given in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
