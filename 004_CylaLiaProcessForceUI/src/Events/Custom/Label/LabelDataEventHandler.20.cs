/*
 * Handles SAP Business One data events for the label form by copying the form into a new label
 * document from the factory and calling that document's own checks. Before add, update and delete,
 * a failed check or an exception shows an error on the status bar and cancels the event. Update
 * spans two calls: the before handler stores the form and document in tempForm and tempUdo, and
 * the after handler writes that same document back to the form. After load, the document reads the
 * form and writes its values back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Label;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes it; the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                // If the factory result is not an ILabel, item is null and the next line throws,
                // which the catch reports as an add error and cancels.
                ILabel item = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (item as UIUDOBean).LoadFromForm(form);
                // A false result means the document refused the add, and ErrorDescription holds
                // the reason shown to the user.
                if (!(item as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", item.ErrorDescription);
                    // Turning off the bubble event cancels the add, so nothing is saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                SetBubbleEvent(false);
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
                // The FileNameDs user data source is not bound to the document, so it is emptied
                // by hand once the add has completed.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception exc)
            {
                // The add has already happened here, so an error is only reported and nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both fields are read back in OnFormDataUpdateAfter, which uses this document
                // rather than building a new one.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the form it was read
        /// from.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ILabel label = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (label as UIUDOBean).LoadFromForm(form);
                // The delete goes ahead only if the document reports that it can be deleted.
                if (!label.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", label.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // This runs whether or not the delete check passed.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                SetBubbleEvent(false);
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
                ILabel label = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Label) as ILabel;
                (label as UIUDOBean).LoadFromForm(form);
                (label as UIUDOBean).LoadToForm(form);
                // View mode is left alone; any other mode becomes OK mode, so writing the values
                // into the form does not leave it showing unsaved changes.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                // A load cannot be cancelled afterwards, so errors are only reported.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Label form type are handled; events from every other form
            // are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
