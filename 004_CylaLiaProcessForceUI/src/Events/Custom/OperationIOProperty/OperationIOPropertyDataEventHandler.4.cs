/*
 * Handles the SAP Business One form data events for the DORBEFEN_OIOP_CODE form by routing each
 * one through a fresh operation in/out property document. Every handler asks the factory for a new
 * document, fills it from the form with LoadFromForm, and then lets that document decide the
 * outcome. Before add and update, the document's result sets the bubble flag. Before delete,
 * CanDelete does the same, with the form frozen while it runs. After load, the data is written
 * back and the code box is locked or unlocked; no state is kept between events.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public OperationIOPropertyDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // A new document is built for every add, so nothing carries over from earlier
                // events; LoadFromForm copies the form's current values into it before the check
                // runs.
                IOperationInOutProperty oprt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                (oprt as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The bool from LoadToFormBeforeAdd decides whether the add goes ahead. An
                    // exception here is shown on the status bar and cancels the add.
                    base.SetBubbleEvent((oprt as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // The message is a translated prefix followed by the exception text.
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    // Setting the flag to false after showing the error keeps the record from
                    // being added.
                    base.SetBubbleEvent(false);
                }
            }
            catch
            {
                // This catch only rethrows, so a failure in the factory or in LoadFromForm reaches
                // the caller rather than the status bar.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after a successful add.
            try { }
            catch { throw; }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                IOperationInOutProperty oprt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                (oprt as UIUDOBean).LoadFromForm(form);

                try
                {
                    // Same pattern as add: the document's bool decides whether the update goes
                    // ahead, and an exception cancels it.
                    base.SetBubbleEvent((oprt as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}",
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    base.SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after a successful update.
            try { }
            catch { throw; }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the active form here, not from
                // businessObjectInfo.CurrentForm as in the other handlers.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IOperationInOutProperty oprt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty);
                try
                {
                    // The finally block unfreezes the form even when LoadFromForm or CanDelete
                    // throws.
                    form.Freeze(true);
                    (oprt as UIUDOBean).LoadFromForm(form);
                    if (!oprt.CanDelete())
                    {
                        // The delete is cancelled with the document's ErrorDescription as the
                        // reason; when CanDelete is true the bubble flag is left unchanged.
                        SetBubbleEvent(false, oprt.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    // Any exception cancels the delete and uses its message as the reason.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The data is read from the form and then written straight back through
                // LoadToForm.
                IOperationInOutProperty oprt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty;
                (oprt as UIUDOBean).LoadFromForm(form);
                (oprt as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode; any other mode is reset to OK mode after
                // the load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // The oprCodBox field is made non-editable when the record cannot be deleted
                    // and editable when it can.
                    if (!oprt.CanDelete())
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events raised by the DORBEFEN_OIOP_CODE form type reach the handlers above.
                bool handled = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
                // Returning true means the event belongs to this handler.
                return handled;
            }
            catch
            {
                throw;
            }
        }
    }
}
