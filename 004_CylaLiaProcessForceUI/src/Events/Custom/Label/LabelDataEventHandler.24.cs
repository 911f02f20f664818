/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_Label by passing the form's
 * data through a label document created by the factory. Before an add or update, the form is read
 * into a new document and checked by its LoadToFormBeforeAdd or LoadToFormBeforeUpdate step.
 * Before a delete, the document's CanDelete check decides. Any failure shows a status bar error
 * and cancels the event. The update is split across two events that share the tempForm and tempUdo
 * fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having set them for the same
 * update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        /// <summary>
        /// A new document is created on each call, so no state carries over from earlier events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempform;
            ILabel tempUdo;
            tempform = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze stops the form redrawing while the document reads and writes it, and the
                // finally block unfreezes it even when an exception escapes.
                tempform.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempform);
                // A false result means the document rejected the data; its ErrorDescription is
                // shown and bubbling is turned off, which cancels the add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempform))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a record that could not be read is never
                // added unchecked.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempform.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add, the FileNameDs user data source is emptied.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This assigns the shared fields, not locals, and OnFormDataUpdateAfter reuses
                // these same objects, so this step must run first.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back onto the form without
        /// loading a new one, so the form shows that object's state.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempform;
            ILabel tempudo;
            tempform = businessObjectInfo.CurrentForm;
            try
            {
                tempform.Freeze(true);
                tempudo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Label) as ILabel;
                (tempudo as UIUDOBean).LoadFromForm(tempform);
                // When CanDelete returns false, its ErrorDescription is shown and
                // SetBubbleEvent(false) cancels the delete.
                if (!tempudo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempudo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // FileNameDs is emptied on this path whether or not the delete was cancelled
                // above.
                tempform.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempform.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The record is read from the form into the document and then written back,
                // refreshing the form through the document.
                var label = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Label) as ILabel;
                (label as UIUDOBean).LoadFromForm(tempForm);
                (label as UIUDOBean).LoadToForm(tempForm);
                // After the refresh, the form is put in OK mode unless it is in view mode, which
                // is left unchanged.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported, because there is no pending action to cancel
                // after a load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }


        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Label form type are handled; all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
