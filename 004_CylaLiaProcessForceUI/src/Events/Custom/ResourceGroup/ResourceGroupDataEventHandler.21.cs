/*
 * Handles data events for the form type "DORBEFEN_ResourceGroup" by copying the form's fields into
 * a resource-group document made by the factory and letting that document rule on the pending
 * operation. Each before-handler builds a fresh document, loads it from the form and uses its
 * result to allow or cancel the add, update or delete through SetBubbleEvent. After a record
 * loads, the document writes back to the form, and its CanDelete answer decides whether the
 * grpCodBox item is editable.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ttResourceGroup) as IResourceGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    // LoadToFormBeforeAdd returns the bubble flag directly. A false return cancels
                    // the add with no status bar text, while a thrown exception cancels it and
                    // shows a message.
                    SetBubbleEvent((doc as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception e)
                {
                    // A thrown validation error is shown on the status bar and cancels the add.
                    SetBubbleEvent(false);
                    // The message is the translated "DORBEFEN_AddError" text, a colon, then the
                    // exception's own message.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
            }
            catch (System.Exception)
            {
                // Failures outside the inner try, such as building the document or reading the
                // form, reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ttResourceGroup) as IResourceGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // LoadToFormBeforeUpdate's result becomes the bubble flag, just as on add.
                    SetBubbleEvent((doc as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception e)
                {
                    // As with add, an exception here reports on the status bar and cancels the
                    // update.
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this reads the application's active form instead of
                // businessObjectInfo.CurrentForm.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ttResourceGroup);
                try
                {
                    // The form stays frozen while it is read, and the finally block unfreezes it
                    // even when loading or CanDelete throws.
                    form.Freeze(true);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    // A refused delete is cancelled with the document's ErrorDescription. When
                    // CanDelete is true, SetBubbleEvent is not called here.
                    if (!((API.Core.IUDOBean)doc).CanDelete())
                        SetBubbleEvent(false, ((API.Core.IUDOBean)doc).ErrorDescription);
                }
                catch (System.Exception e)
                {
                    // A thrown error also cancels the delete, passing the exception message in
                    // place of ErrorDescription.
                    SetBubbleEvent(false, e.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IResourceGroup doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ttResourceGroup) as IResourceGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                (doc as API.Core.UIUDOBean).LoadToForm(form);

                // Both branches set grpCodBox explicitly, so moving from a record that cannot be
                // deleted to one that can unlocks the item again.
                if (!((API.Core.IUDOBean)doc).CanDelete())
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    return;
                }
                else
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive match on FormTypeEx, so events from any other
                // form are ignored by these handlers.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
