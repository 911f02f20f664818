/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_Label", sending add,
 * update, delete and load through a Label document object built by UdoFactoryClass from the form's
 * current values. Each before-event runs that object's check. On failure it shows a status bar
 * error and cancels the action with SetBubbleEvent(false). Update is split across two calls:
 * OnFormDataUpdateBefore stores the form and document object in instance fields, and
 * OnFormDataUpdateAfter later reads them, so the after handler depends on the before handler
 * having run first. HandleEvent limits all of this to forms whose type is "DORBEFEN_Label".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base() { }

        /// <summary>
        /// Builds a Label from the form and lets LoadToFormBeforeAdd decide whether the add goes
        /// ahead; a false result or any exception blocks it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repainting while values are read and written back; the finally
                // block unfreezes the form even when an exception is thrown.
                tempForm.Freeze(true);
                ILabel tempLabel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (tempLabel as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempLabel as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempLabel.ErrorDescription);
                    // Cancels the add so the record is not saved; the message text comes from the
                    // document object's ErrorDescription.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", E.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the FileNameDs user data source after a successful add so its value does
                // not carry over to the next record.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", E.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in instance fields rather than locals so OnFormDataUpdateAfter can reuse
                // this same form and document object.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back to the form, relying on the
        /// fields that handler set; any exception here only shows an error, since the update has
        /// already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", E.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ILabel tempLabel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (tempLabel as UIUDOBean).LoadFromForm(tempForm);
                // CanDelete decides whether the record may be removed; when it returns false, the
                // delete is cancelled and its ErrorDescription is shown.
                if (!tempLabel.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempLabel.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // Runs whether or not the delete was allowed, so FileNameDs is cleared in both
                // cases.
                tempForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", E.Message);
                SetBubbleEvent(false);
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
                ILabel tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // A form not in view mode is put into OK mode, so the values just written by
                // LoadToForm are not treated as unsaved changes.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception E)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", E.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type, the same string given to the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
