/*
 * Handles the label form's data events. Before add, update and delete, a label document is built
 * from the form through the factory and decides whether the operation may go on. When it refuses
 * or throws, an error is shown on the status bar and SetBubbleEvent(false) cancels the event.
 * Update stores its form and document in tempForm and tempUdo so that OnFormDataUpdateAfter can
 * write the same document back, which means the before handler must run first. Add, delete and
 * load freeze the form while they work and unfreeze it in finally, and HandleEvent limits all of
 * this to the "DORBEFEN_Label" form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools.Blob;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Label;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public LabelDataEventHandler()
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// The document reads the form's values, then LoadToFormBeforeAdd gives the verdict. A
        /// false result or any exception cancels the add and shows the document's error or the
        /// exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds redraw while the document reads and writes the form. The finally
                // block unfreezes it on success, refusal and exception alike.
                currentForm.Freeze(true);
                var currentObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (currentObject as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(currentObject as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", currentObject.ErrorDescription);
                    // Cancels the pending add, so no record is created.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs once the add has gone through. A failure here is only reported; the event is not
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Empties the FileNameDs user data source after the record is added.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = String.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are stored in fields, not locals, because
                // OnFormDataUpdateAfter reuses this exact document and form to write the result
                // back.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Label) as ILabel;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    // Cancels the update when LoadToFormBeforeUpdate returns false.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back to the same form. A failure
        /// is only shown on the status bar.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        /// <summary>
        /// The document is loaded from the form and then asked CanDelete. A refusal or exception
        /// cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);

                var currentObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (currentObject as API.Core.UIUDOBean).LoadFromForm(currentForm);
                // When deletion is refused the bubble is stopped and the file name is kept.
                if (!currentObject.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", currentObject.ErrorDescription);
                    SetBubbleEvent(false);
                    // The return still passes through finally, so the form is unfrozen.
                    return;
                }
                // Runs only when the delete was allowed.
                currentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = String.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// The label is read from the form and written straight back. The loaded record then shows
        /// whatever LoadToForm fills in.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);

                var currentObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (currentObject as API.Core.UIUDOBean).LoadFromForm(currentForm);
                (currentObject as API.Core.UIUDOBean).LoadToForm(currentForm);

                // Outside view mode, the form is set to OK mode, the mode with no pending changes.
                // Writing back to the form therefore does not leave the freshly loaded record
                // looking edited.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Label" are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }

        #endregion Public Methods
    }
}
