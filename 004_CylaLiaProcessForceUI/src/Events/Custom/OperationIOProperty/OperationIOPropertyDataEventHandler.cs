/*
 * Guards and refreshes the data events of forms whose extended type is "DORBEFEN_OIOP_CODE".
 * Before an add or an update, it builds a fresh operation in/out property document from the form
 * and lets that document's validation decide whether the event continues. Before a delete, it asks
 * the document whether deletion is allowed. After a load, it writes the document back to the form
 * and locks or unlocks the operation code field. Each handler creates its own document, so no
 * state carries over between events.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    /// <summary>
    /// The form type here is the same string that HandleEvent compares with FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The document is created with an empty key and then filled from the form's current
            // values by LoadFromForm, so validation sees what the user entered.
            var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // The bubble result from validation decides whether the add proceeds; on an
                // exception the status bar message is set and the add is cancelled.
                this.SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            try
            {
                // This is the same flow as the add path, but it validates with
                // LoadToFormBeforeUpdate, and a thrown exception shows the update error text
                // instead.
                this.SetBubbleEvent((document as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one takes the application's active form rather than
            // businessObjectInfo.CurrentForm.
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            IOperationInOutProperty document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationInOutProperty);
            try
            {
                // The form stays frozen while it is read, and the finally block unfreezes it even
                // when loading or CanDelete throws.
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);

                if (!document.CanDelete())
                {
                    // A refused deletion cancels the event and reports the document's
                    // ErrorDescription; when CanDelete is true, the bubble state is left
                    // untouched.
                    this.SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctOperationInOutProperty) as IOperationInOutProperty;
            (document as UIUDOBean).LoadFromForm(form);
            (document as UIUDOBean).LoadToForm(form);

            // A form in view mode is left as it is; in any other mode it is reset to OK mode after
            // loading, so the reload does not count as an edit.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {	
                form.Mode = BoFormMode.fm_OK_MODE;
                // The operation code field is editable only when the document may be deleted, so
                // the code of a record that cannot be deleted cannot be changed.
                if (!document.CanDelete())
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx equals this exact, case-sensitive string are handled by
            // this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
