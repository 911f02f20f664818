/*
 * Handles data events of the label form: before add and before update it builds a label document
 * from the form and lets it check and write back, cancelling the event on failure. Before delete
 * it checks CanDelete, and after load it refreshes the form from a fresh document. The update path
 * is split across two calls that share the fields tempForm and tempUdo, so the after-update
 * handler depends on the before-update handler having run first. Errors are reported on the status
 * bar, and in the before handlers they also stop the event.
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
        /// <summary>
        /// Creates a new, empty label document from the factory on each call, fills it from the
        /// form, and lets LoadToFormBeforeAdd decide whether the add may proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends form redraw while the document reads and writes it; the
                    // finally block unfreezes it even when an exception is thrown.
                    form.Freeze(true);
                    var udoLabel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLabel) as ILabel;
                    (udoLabel as UIUDOBean).LoadFromForm(form);
                    // A false result shows the document's own ErrorDescription, and
                    // SetBubbleEvent(false) stops the add from going ahead.
                    if (!(udoLabel as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoLabel.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a half-prepared form is not saved.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only exceptions raised outside the inner handler land here, such as reading
                // CurrentForm or unfreezing; they are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Runs after the add has been saved, so failures here are only reported and the add
        /// stands.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Clears the FileNameDs user data source once the record exists.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Keeps the form and document in fields so OnFormDataUpdateAfter can write
                    // back from the same document that approved the update.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLabel) as ILabel;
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reuses tempUdo and tempForm from the before-update call rather than creating a new
        /// document; errors are only reported.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udoLabel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLabel) as ILabel;
                    (udoLabel as UIUDOBean).LoadFromForm(form);
                    // CanDelete false shows the document's ErrorDescription and cancels the
                    // delete.
                    if (!udoLabel.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoLabel.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    // Runs whether or not the delete was cancelled above.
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Fills a fresh document from the loaded form and writes it straight back.
                    var udoLabel = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoLabel) as ILabel;
                    (udoLabel as UIUDOBean).LoadFromForm(form);
                    (udoLabel as UIUDOBean).LoadToForm(form);
                    // Sets OK mode after the write-back so the form does not stay in the mode that
                    // writing left it in; view mode is kept unchanged.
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for the form type "DORBEFEN_Label", the same name given in
        /// EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
        }
    }
}
