/*
 * Handles the data events of forms of type "DORBEFEN_Label". Before add, update and delete, it
 * creates a label document through UdoFactoryClass and loads it from the form. If a check fails or
 * an exception is thrown, it shows a status-bar error and cancels the operation with
 * SetBubbleEvent(false). After load and after update, it writes the document back onto the form.
 * The update pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm
 * and tempUdo, and OnFormDataUpdateAfter reuses them, so the before event must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Label;
using System;
using SAP = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Label
{
    [EnableEvent("DORBEFEN_Label")]
    partial class LabelDataEventHandler : ApplicationDataEvent
    {
        public LabelDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAP.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while values move between form and
                    // document; the finally block unfreezes it on every path, including the early
                    // returns.
                    form.Freeze(true);

                    // A new document is created on each call, so nothing from an earlier add
                    // carries over.
                    ILabel t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;

                    (t as UIUDOBean).LoadFromForm(form);
                    // A false result means the document rejected the form data; its
                    // ErrorDescription is shown and the add is cancelled.
                    if (!(t as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", t.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while loading is treated like a failed check, so the add is
                    // cancelled as well.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    SetBubbleEvent(false);
                    return;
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This runs only after the add, so a failure here just reports an error and cannot
                // cancel anything.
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
                // These fields carry the form and document over to OnFormDataUpdateAfter and are
                // overwritten on every update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike the add path, the form is not frozen here; on failure the update is
                // cancelled, but the fields still hold this form and document.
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
        /// Reapplies the document prepared in OnFormDataUpdateBefore to the same form; errors only
        /// reach the status bar.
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
                SAP.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ILabel t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                    (t as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the label may be removed; when it returns false,
                    // its ErrorDescription explains why and the delete is cancelled.
                    if (!t.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", t.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    // This line runs whether or not the delete was cancelled above, so the file
                    // name field is emptied in both cases.
                    form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = string.Empty;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    SetBubbleEvent(false);
                    return;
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
                SAP.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    ILabel t = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Label) as ILabel;
                    (t as UIUDOBean).LoadFromForm(form);
                    (t as UIUDOBean).LoadToForm(form);

                    // Unless the form is in view mode, it is set to OK mode after the reload, so
                    // the loaded record starts out unchanged.
                    if (form.Mode != SAP.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAP.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // A load failure is only reported; SetBubbleEvent is not called here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler acts only on forms whose type is "DORBEFEN_Label".
                return
                    businessObjectInfo.FormTypeEx == "DORBEFEN_Label";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
