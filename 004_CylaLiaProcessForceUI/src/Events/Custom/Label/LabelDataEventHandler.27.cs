/*
 * Validates and syncs each add, update, delete and load on the label form through a label document
 * object built by UdoFactoryClass. Each handler builds the document and fills it from the form
 * with LoadFromForm, then checks it or writes values back. A failed check or an exception shows a
 * status-bar error, and the before-handlers also clear the bubble flag to stop the action. The
 * update pair shares tempForm and tempUdo: OnFormDataUpdateBefore sets them and
 * OnFormDataUpdateAfter reads them, so that order is required.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    /// <summary>
    /// The same key is matched in HandleEvent's form type check.
    /// </summary>
    [EnableEvent("DORBEFEN_Label")]
    class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its items,
                // and the finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Label) as CylaLia.ProcessForce.API.Documents.Label.ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the add, and
                // ErrorDescription then holds the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Clearing the bubble flag cancels the add, so the record is not saved.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add the file-name value is emptied, so the next new record
                // starts without the previous file name.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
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
                // Kept in fields so OnFormDataUpdateAfter can write this same document back to
                // this same form once the update has been saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Label) as CylaLia.ProcessForce.API.Documents.Label.ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Builds no new document; it reuses the one prepared in OnFormDataUpdateBefore, so values
        /// computed there reach the form after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Label) as CylaLia.ProcessForce.API.Documents.Label.ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the label may be removed, and on false the bubble flag
                // is cleared to block the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
                // Runs whether or not CanDelete blocked the delete.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Label) as CylaLia.ProcessForce.API.Documents.Label.ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Writing values back in LoadToForm can switch the form into update mode, so any
                // mode but view is reset to OK and a just-loaded record does not look edited.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only reported; this after-event clears no bubble flag.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match, so data events from any other form type are ignored
            // by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
