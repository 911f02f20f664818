/*
 * Handles SAP data events for operation property forms. Each handler builds a new operation
 * property document from the factory and fills it from the form, and the document's answer decides
 * whether the event goes on. Before add and update, it runs the document's pre-save step. Before
 * delete, it asks CanDelete. After load, it writes the document back into the form and makes the
 * code field editable only when deletion is allowed. Errors cancel the event through
 * SetBubbleEvent(false), and no state is kept between events.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DB;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Documents.OperationProperty;
using CylaLia.ProcessForce.UI.Documents.OperationProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationProperty
{
    [EnableEvent("DORBEFEN_OperationProp")]
    internal class OperationPropertyDataEventHandler : ApplicationDataEvent
    {
        public OperationPropertyDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // A fresh document is made for each event, and LoadFromForm copies the current form
            // values into it, so the check works on what the form holds right now.
            IOperationProperty uo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UTBOperationProperties) as IOperationProperty;
            (uo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The result of the pre-add step decides whether the add goes on; if it throws,
                // the error goes to the status bar and the add is cancelled.
                SetBubbleEvent((uo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                // The message and the cancel on the next line do separate jobs: the translated
                // prefix plus the exception text tell the user why, and the false stops the add.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IOperationProperty uo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UTBOperationProperties) as IOperationProperty;
            (uo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // Same flow as the add handler, but with the pre-update step and the update error
                // text.
                SetBubbleEvent((uo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Unlike the other handlers, the form is taken from the application's active form
            // rather than from businessObjectInfo.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IOperationProperty opp = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UTBOperationProperties);
            try
            {
                // Freezing keeps the form from redrawing while LoadFromForm reads it.
                form.Freeze(true);
                (opp as API.Core.UIUDOBean).LoadFromForm(form);
                if (!opp.CanDelete())
                {
                    // The document's ErrorDescription travels with the cancel, so the user sees
                    // why deletion was refused.
                    SetBubbleEvent(false, (opp as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // An exception while loading or checking also refuses the delete, carrying its
                // message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Placed in finally so the form is unfrozen even when loading or the check throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IOperationProperty uo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UTBOperationProperties) as IOperationProperty;
            (uo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            (uo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // Outside view mode the form is set to OK mode after the write-back, and then the
                // code field is locked or unlocked.
                form.Mode = BoFormMode.fm_OK_MODE;
                if (!uo.CanDelete())
                {
                    // When CanDelete is false the operation code box is made non-editable; the
                    // else branch makes it editable again, so a lock set for an earlier record
                    // does not carry over to one that can be deleted.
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
            // Returns false for every form type other than this exact string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OperationProp";
        }
    }
}
