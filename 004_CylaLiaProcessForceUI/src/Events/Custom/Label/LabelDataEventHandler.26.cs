/*
 * Handles the data events of one form type by building a label document through UdoFactoryClass,
 * filling it from the form and using it to check or refresh the form. Before add, update and
 * delete it validates the document and, on a failed check or any exception, shows a status-bar
 * error and cancels the event with SetBubbleEvent(false). After-events only report errors, because
 * there is nothing left to cancel. The update handlers share tempForm and tempUdo, so
 * OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run for the same update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    class LabelDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing suspends redraw while the document reads and rewrites the form, and the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                API.Documents.Label.ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as API.Documents.Label.ILabel;

                (udo as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription is shown as the reason.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", err.Message);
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
                // Clears the FileNameDs user data source once the add has gone through; a failure
                // here is only reported.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so OnFormDataUpdateAfter can reuse this form and document instead
                // of building new ones.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as API.Documents.Label.ILabel;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate cancels the update.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document kept by the before-update handler back onto the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                API.Documents.Label.ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as API.Documents.Label.ILabel;

                (udo as UIUDOBean).LoadFromForm(form);

                // A false result from CanDelete cancels the delete, and ErrorDescription is shown
                // as the reason.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }

                // Runs whether or not CanDelete refused, so FileNameDs is cleared in both cases.
                form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", err.Message);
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
                // Filling the document from the loaded form and then writing it back lets the
                // document refresh what the form shows.
                API.Documents.Label.ILabel udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as API.Documents.Label.ILabel);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // After this rewrite the form is set to OK mode so it does not count as changed,
                // but view mode is kept as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is DORBEFEN_Label are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
