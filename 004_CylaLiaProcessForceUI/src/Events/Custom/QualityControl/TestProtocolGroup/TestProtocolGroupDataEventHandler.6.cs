/*
 * Handles the data events of the test protocol group form: before add, before update, after
 * update, before delete and after load. Each handler builds a test protocol group document from
 * the factory, fills it from the form, and asks it to validate the data or refill the form. When a
 * before handler gets a false result or an exception, it cancels the event through SetBubbleEvent
 * with a translated message. An update spans two calls: the before handler keeps the form and
 * document in shared members, and the after handler reuses them to reload the form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    #region Documentation

    /// <summary>
    /// UDO Code: DORBEFEN_TestPrclGrp
    /// UDO Name: Test Protocol Group
    ///
    /// Registered user events:
    /// OnFormDataAddBefore
    /// OnFormDataAddAfter
    /// OnFormDataUpdateBefore
    /// OnFormDataUpdateAfter
    /// OnFormDataDeleteBefore
    /// OnFormDataLoadAfter
    ///
    /// </summary>
    #endregion
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        #region Override methods

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so that the finally block can unfreeze it.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A new document is built for each event, so no state from an earlier event
                // affects this validation.
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TestPrclGrp);
                tempUdo.LoadFromForm(tempForm);
                // A false result stops the add, and the document's ErrorDescription is inserted
                // into the translated add error.
                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also blocks the add instead of letting the record be saved
                // unchecked.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing in finally runs on success, on failed validation and on exceptions
                // alike.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //not used here
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are shared members, not locals, because OnFormDataUpdateAfter reads the
                // same form and document after the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TestPrclGrp);
                tempUdo.LoadFromForm(tempForm);
                // A false result cancels the update and shows the document's ErrorDescription in
                // the update error message.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Relies on OnFormDataUpdateBefore having set both members for this form during
                // the same update.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // There is no finally block here, so the form is unfrozen in both the try and the
                // catch paths.
                tempForm.Freeze(false);
                // The event is not cancelled here; the error is only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TestPrclGrp);
                tempUdo.LoadFromForm(tempForm);
                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no detail from the document.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_TestPrclGrp);
                tempUdo.LoadFromForm(tempForm);

                // Lets the document adjust the form after a record is loaded.
                tempUdo.LoadToFormAfterLoad(tempForm);

                // A form in view mode keeps that mode. Any other mode is set to OK mode, which
                // marks the loaded record as having no pending changes.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load errors are only displayed, because the record has already been loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }        

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_TestPrclGrp are handled, so the data events above never run
            // for other forms.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
        #endregion
    }
}
