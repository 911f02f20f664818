/*
 * Validates and synchronizes SAP Business One Label forms around their add, update, delete and
 * load data events. Each handler builds an empty Label document from the factory, fills it from
 * the form with LoadFromForm, then either writes it back or asks it for a verdict; a failure shows
 * a status bar error and sets the bubble event to false so the action stops. The update pair
 * shares state: the before handler stores the form and document in tempForm and tempUdo, and the
 * after handler reuses them, so the two must run in that order. HandleEvent limits all of this to
 * the DORBEFEN_Label form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.Label;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    internal partial class LabelDataEventHandler : ApplicationDataEvent

    {
        public LabelDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)

        {
            // Taken before the try so the finally block can unfreeze the same form.
            Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while values are read and written; the
                // finally block always undoes it, even after an exception.
                CurrentForm.Freeze(true);
                // Created with an empty key, then populated entirely from the form's current
                // values on the next line.
                ILabel labelUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel;
                (labelUDO as UIUDOBean).LoadFromForm(CurrentForm);
                // A false result means the document rejected the form's data, and its
                // ErrorDescription holds the reason shown to the user.
                if (!(labelUDO as UIUDOBean).LoadToFormBeforeAdd(CurrentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", labelUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                // Any exception is treated like a failed check, so the add is stopped rather than
                // allowed through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", error.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the file name source after a successful add, so the next new record
                // starts with no file.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", error.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so OnFormDataUpdateAfter can write this same document back to the
                // same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on tempUdo and tempForm from OnFormDataUpdateBefore; no new document is
            // loaded here.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", error.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                CurrentForm.Freeze(true);
                ILabel labelUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel;
                (labelUDO as UIUDOBean).LoadFromForm(CurrentForm);

                // Unlike add and update, deletion asks the document itself whether it may be
                // removed.
                if (!labelUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", labelUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // Runs whether or not CanDelete passed, because the failed check does not leave
                // the try block.
                CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;

            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", error.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                CurrentForm.Freeze(true);

                ILabel labelUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otLabel) as ILabel;
                (labelUDO as UIUDOBean).LoadFromForm(CurrentForm);
                (labelUDO as UIUDOBean).LoadToForm(CurrentForm);

                // Resets the form to OK mode so a freshly loaded record shows as unchanged; a form
                // in view mode keeps that mode.
                if (CurrentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", error.Message);
            }
            finally
            {
                CurrentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_Label form type is handled; every other form's data events pass
            // this handler by.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
