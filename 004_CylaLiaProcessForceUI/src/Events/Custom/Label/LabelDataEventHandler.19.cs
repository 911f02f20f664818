/*
 * Validates and synchronises Label documents around SAP Business One form data events for the
 * DORBEFEN_Label form type. The before-add, before-update, before-delete and after-load handlers
 * each build an ILabel through UdoFactoryClass and fill it from the form with LoadFromForm. Each
 * then either checks the document or writes it back to the form. A failed check or a caught
 * exception shows a status bar error, and the before-handlers also call SetBubbleEvent(false).
 * Update is split across two calls that share the tempForm and tempUdo fields, so the after-update
 * handler relies on the before-update handler having stored them.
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
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a document from the current form and lets LoadToFormBeforeAdd decide whether the
        /// add goes ahead; its ErrorDescription supplies the message when it returns false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while it is read and rewritten; the
                    // finally block unfreezes it even when an exception is caught.
                    form.Freeze(true);
                    ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkOrderLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a successful add to clear the file name field. A failure here is only
        /// reported, because the record is already added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reloads this
                // same document into this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkOrderLabel) as ILabel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses the document loaded in OnFormDataUpdateBefore. If that handler never set tempUdo,
        /// the resulting exception is caught and shown as an update error.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkOrderLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete gives the verdict here, unlike add and update, which rely on
                    // LoadToForm calls.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    // Runs whether or not CanDelete passed. An exception on an earlier line skips
                    // it.
                    form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Round-trips freshly loaded data through the document so that LoadToForm can rewrite the
        /// form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ILabel udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkOrderLabel) as ILabel;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // A form in view mode keeps that mode. Any other mode, such as add or update,
                    // is set to OK after the data is rewritten.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx matches DORBEFEN_Label exactly. Any other
        /// type, or a different case, gives false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
