/*
 * Handles the data events of forms whose type is "DORBEFEN_Label". Before an add, update or
 * delete, each handler builds a Label document from the form's contents and lets it check or
 * adjust the form. When that check fails or throws, the handler shows a status-bar error and
 * cancels the action. After a load, it reads the document from the form and writes it back, then
 * shows an editable form as unchanged. The update handlers share tempForm and tempUdo, so the
 * after-update step reuses the document that the before-update step built.
 */
using System;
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
        public LabelDataEventHandler() { }

        /// <summary>
        /// Creates a new document for each add and reads the form into it. LoadToFormBeforeAdd then
        /// decides whether the add goes ahead; if it returns false, the document's ErrorDescription
        /// is shown and the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it.
                // The finally block unfreezes the form even when an exception is thrown, so it
                // never stays frozen.
                form.Freeze(true);
                // The factory gets an empty string and the Label object type. The result is cast
                // to ILabel and to UIUDOBean; if either cast gives null, the next call throws and
                // the catch cancels the add.
                ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the FileNameDs user data source once the add has gone through. A failure
                // here is only reported, because the record has already been added.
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
                // Kept in shared fields so that OnFormDataUpdateAfter can write this same document
                // back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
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
        /// Relies on the tempUdo and tempForm set by OnFormDataUpdateBefore. If they are missing,
        /// the exception is only shown on the status bar.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether the record may be removed; when it refuses, its
                // ErrorDescription is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                // This line runs whether or not the delete was cancelled above, so FileNameDs is
                // cleared in both cases.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After the document writes its values back, a form that is not in view mode is
                // set to OK mode, so the newly loaded record shows as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx is exactly "DORBEFEN_Label".
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
            return result;
        }
    }
}
