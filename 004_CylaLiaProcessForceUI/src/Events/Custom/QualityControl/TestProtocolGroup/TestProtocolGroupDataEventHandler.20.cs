/*
 * Handles SAP Business One form data events (add, update, delete and load) for test protocol group
 * forms. Each handler asks UdoFactoryClass for a new test protocol group document and fills it
 * from the current form with LoadFromForm. The document then validates the data or writes values
 * back to the form. On failure the event is cancelled through SetBubbleEvent with a translated
 * message, and the error is registered. Update is split across two events: the before handler
 * stores the form and document in tempForm and tempUdo, and the after handler reuses them, so it
 * relies on the before handler having run first for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    /// <summary>
    /// UI event handler for the Test Protocol Group form.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Runs before the record is added; a false result from LoadToFormBeforeAdd cancels the add
        /// and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _businessform = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its
                // fields; the finally block unfreezes it even when an exception cancels the add.
                _businessform.Freeze(true);
                ITestProtocolGroup _ticket = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (_ticket as UIUDOBean).LoadFromForm(_businessform, true);
                if (!(_ticket as UIUDOBean).LoadToFormBeforeAdd(_businessform))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", _ticket.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also sets the bubble event to false, so the add does not go ahead
                // after a failure in this handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _businessform.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No post-add logic required.
        }

        #region -UpdateData-

        /// <summary>
        /// Stores the form and document in the shared fields so OnFormDataUpdateAfter can push the
        /// document's data back once the update is done; each update overwrites them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Works on the tempForm and tempUdo left by OnFormDataUpdateBefore, so the two handlers
        /// must run in that order for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen both here and in the catch, so either path leaves it
                // unfrozen.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened, so errors are only shown on the status bar and
                // registered, not used to cancel the event.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #endregion

        #region -DeleteData-

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _businessform = businessObjectInfo.CurrentForm;
            try
            {
                _businessform.Freeze(true);
                ITestProtocolGroup _testProtocolGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (_testProtocolGroup as UIUDOBean).LoadFromForm(_businessform, true);
                // CanDelete alone decides whether the delete may go ahead; a refusal shows a fixed
                // translated message without the document's error description.
                if (!_testProtocolGroup.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _businessform.Freeze(false);
            }
        }

        #endregion

        #region -LoadData-

        /// <summary>
        /// After a record is loaded, LoadToFormAfterLoad writes values based on the document's data
        /// back onto the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _businessform = businessObjectInfo.CurrentForm;
            try
            {
                _businessform.Freeze(true);
                ITestProtocolGroup _testProtocolGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocolGroup);
                (_testProtocolGroup as UIUDOBean).LoadFromForm(_businessform, true);
                (_testProtocolGroup as UIUDOBean).LoadToFormAfterLoad(_businessform);
                // Writing fields can move the form out of OK mode, so it is reset to OK so the
                // freshly loaded record counts as unchanged; a form in view mode is left
                // read-only.
                if (_businessform.Mode != BoFormMode.fm_VIEW_MODE)
                    _businessform.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                _businessform.Freeze(false);
            }
        }

        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison; "DORBEFEN_TestPrclGrp"
            // returns true, and any other form type, including a different case, returns false.
            var isHandled = businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
            return isHandled;
        }
    }
}
